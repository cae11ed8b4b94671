// Stand-in for Android (Mono.Android): Android.App system services (keyguard, notifications) and PendingIntent.
using System;
using System.Collections.Generic;
using Android.Content;

namespace Android.App
{
    public class KeyguardManager : Java.Lang.Object
    {
        /// <summary>Whether the phone has a lock screen set (the Device may change it).</summary>
        public static bool Secure { get; set; } = true;

        public bool IsKeyguardSecure
        {
            // In this stub the answer is a static flag, true by default, that any code may set;
            // Android reports whether the device really has a secure lock screen.
            get { return Secure; }
        }
    }

    public enum NotificationImportance
    {
        Unspecified = -1000,
        None = 0,
        Min = 1,
        Low = 2,
        Default = 3,
        High = 4,
        Max = 5
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, Java.Lang.ICharSequence name, NotificationImportance importance)
        {
            Id = id;
            Name = name?.ToString();
            Importance = importance;
        }

        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        public string Id { get; }

        public string Name { get; }

        public string Description { get; set; }

        public NotificationImportance Importance { get; set; }
    }

    public class Notification : Java.Lang.Object
    {
        public string Title { get; set; }

        public string Text { get; set; }
    }

    /// <summary>Keeps posted notifications so the Device can show them.</summary>
    public class NotificationManager : Java.Lang.Object
    {
        internal static readonly NotificationManager Instance = new NotificationManager();

        public static readonly Dictionary<int, Notification> Posted = new Dictionary<int, Notification>();
        public static readonly List<NotificationChannel> Channels = new List<NotificationChannel>();

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            lock (Channels)
            {
                Channels.Add(channel);
            }
        }

        public void Notify(int id, Notification notification)
        {
            lock (Posted)
            {
                Posted[id] = notification;
            }
        }

        public void Notify(string tag, int id, Notification notification)
        {
            // The tag is ignored here, so only the id identifies a notification; in Android the
            // tag and id together identify one.
            Notify(id, notification);
        }

        public void Cancel(int id)
        {
            lock (Posted)
            {
                Posted.Remove(id);
            }
        }

        public bool AreNotificationsEnabled()
        {
            // Always true in this stub; Android returns false when the user has blocked
            // notifications for the app.
            return true;
        }
    }
}
