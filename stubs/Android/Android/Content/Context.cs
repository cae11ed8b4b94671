// Stand-in for Android (Mono.Android): Android.Content.Context and ContextWrapper.
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Content
{
    [Flags]
    public enum Bind
    {
        None = 0,
        AutoCreate = 1
    }

    public abstract class Context : Java.Lang.Object
    {
        public const string ClipboardService = "clipboard";
        public const string ConnectivityService = "connectivity";
        public const string FingerprintService = "fingerprint";
        public const string InputMethodService = "input_method";
        public const string KeyguardService = "keyguard";
        public const string LayoutInflaterService = "layout_inflater";
        public const string LocationService = "location";
        public const string NotificationService = "notification";
        public const string WindowService = "window";

        private static readonly List<KeyValuePair<BroadcastReceiver, IntentFilter>> Receivers = new List<KeyValuePair<BroadcastReceiver, IntentFilter>>();
        private readonly Dictionary<string, Java.Lang.Object> services = new Dictionary<string, Java.Lang.Object>();

        protected Context()
        {
        }

        protected Context(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public virtual Context ApplicationContext
        {
            get { return Android.App.Application.Context; }
        }

        public virtual Android.Content.PM.ApplicationInfo ApplicationInfo
        {
            get { return new Android.Content.PM.ApplicationInfo { PackageName = PackageName, DataDir = Android.App.Application.DataFolder }; }
        }

        public virtual Android.Content.Res.AssetManager Assets
        {
            get { return Android.Content.Res.AssetManager.Instance; }
        }

        public virtual Android.Content.Res.Resources Resources
        {
            get { return Android.Content.Res.Resources.System; }
        }

        public virtual Android.Content.Res.Resources.Theme Theme
        {
            // A new Theme is returned on every get in this stub; Android returns the context's own
            // theme object.
            get { return new Android.Content.Res.Resources.Theme(); }
        }

        public virtual ContentResolver ContentResolver
        {
            get { return ContentResolver.Instance; }
        }

        public virtual Android.Content.PM.PackageManager PackageManager
        {
            get { return Android.Content.PM.PackageManager.Instance; }
        }

        public virtual string PackageName
        {
            get { return Android.Content.PM.PackageManager.PackageNameValue; }
        }

        public virtual Android.OS.Looper MainLooper
        {
            get { return Android.OS.Looper.MainLooper; }
        }

        public virtual Java.IO.File FilesDir
        {
            get { return Folder("files"); }
        }

        public virtual Java.IO.File CacheDir
        {
            get { return Folder("cache"); }
        }

        public virtual Java.IO.File DataDir
        {
            get { return Folder(); }
        }

        public virtual Java.IO.File GetExternalFilesDir(string type)
        {
            return string.IsNullOrEmpty(type) ? Folder("external", "files") : Folder("external", "files", type);
        }

        public virtual Java.IO.File[] GetExternalFilesDirs(string type)
        {
            // Always a single folder here; Android returns one entry per storage volume.
            return new[] { GetExternalFilesDir(type) };
        }

        public virtual bool DeleteFile(string name)
        {
            return new Java.IO.File(FilesDir, name).Delete();
        }

        private static Java.IO.File Folder(params string[] parts)
        {
            string path = Android.App.Application.DataFolder;
            foreach (var part in parts)
            {
                path = System.IO.Path.Combine(path, part);
            }
            System.IO.Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            if (name == null)
            {
                return null;
            }
            lock (services)
            {
                if (services.TryGetValue(name, out Java.Lang.Object service))
                {
                    return service;
                }
                service = CreateSystemService(name);
                if (service != null)
                {
                    services[name] = service;
                }
                return service;
            }
        }

        public Java.Lang.Object GetSystemService(Java.Lang.Class serviceClass)
        {
            // In this stub, only these nine services can be found, and probing creates and caches
            // each service before the match; Android maps the class straight to its service.
            foreach (var name in new[] { InputMethodService, WindowService, LayoutInflaterService, KeyguardService, FingerprintService, NotificationService, LocationService, ClipboardService, ConnectivityService })
            {
                var service = GetSystemService(name);
                if (service != null && serviceClass.Type.IsInstanceOfType(service))
                {
                    return service;
                }
            }
            return null;
        }

        protected virtual Java.Lang.Object CreateSystemService(string name)
        {
            switch (name)
            {
                case InputMethodService:
                    return Android.Views.InputMethods.InputMethodManager.Instance;
                case WindowService:
                    return Android.Views.WindowManagerImpl.Instance;
                case LayoutInflaterService:
                    return new Android.Views.LayoutInflater(this);
                case KeyguardService:
                    return new Android.App.KeyguardManager();
                case FingerprintService:
                    return Android.Hardware.Fingerprints.FingerprintManager.Instance;
                case NotificationService:
                    return Android.App.NotificationManager.Instance;
                case LocationService:
                    return Android.Locations.LocationManager.Instance;
                case ClipboardService:
                    return Android.Content.ClipboardManager.Instance;
                case ConnectivityService:
                    return Android.Net.ConnectivityManager.Instance;
                default:
                    return null;
            }
        }

        public virtual Android.Content.PM.Permission CheckSelfPermission(string permission)
        {
            return Android.Content.PM.PackageManager.Instance.CheckPermission(permission, PackageName);
        }

        public virtual void StartActivity(Intent intent)
        {
            Android.App.ActivityStack.Start(this, intent, -1, null);
        }

        public virtual void StartActivity(Intent intent, Android.OS.Bundle options)
        {
            // The options bundle is ignored here; Android applies it to the launch.
            StartActivity(intent);
        }

        public void StartActivity(Type type)
        {
            StartActivity(new Intent(this, type));
        }

        public virtual ComponentName StartService(Intent service)
        {
            Android.App.Service.StartFromIntent(this, service);
            return service?.Component;
        }

        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            if (receiver != null)
            {
                lock (Receivers)
                {
                    Receivers.Add(new KeyValuePair<BroadcastReceiver, IntentFilter>(receiver, filter));
                }
            }
            // Always null in this stub; Android returns the current sticky broadcast that matches
            // the filter, if there is one.
            return null;
        }

        public virtual void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (Receivers)
            {
                // An unregistered receiver is silently ignored here; Android throws
                // IllegalArgumentException.
                Receivers.RemoveAll(pair => ReferenceEquals(pair.Key, receiver));
            }
        }

        /// <summary>Delivers a broadcast on the main queue to each registered receiver whose filter matches.</summary>
        public static void SendBroadcastFrom(Context context, Intent intent)
        {
            List<KeyValuePair<BroadcastReceiver, IntentFilter>> targets;
            lock (Receivers)
            {
                targets = new List<KeyValuePair<BroadcastReceiver, IntentFilter>>(Receivers);
            }
            foreach (var pair in targets)
            {
                if (pair.Value == null || pair.Value.Matches(intent))
                {
                    var receiver = pair.Key;
                    Android.OS.MainThreadQueue.Post(() => receiver.OnReceive(context ?? Android.App.Application.Context, intent));
                }
            }
        }

        public string GetString(int resId)
        {
            return Resources.GetString(resId);
        }

        public string GetString(int resId, params Java.Lang.Object[] formatArgs)
        {
            return Resources.GetString(resId, formatArgs);
        }

        public Java.Lang.ICharSequence GetText(int resId)
        {
            return new Java.Lang.String(GetString(resId));
        }

        public int GetColor(int id)
        {
            return Resources.GetColor(id, Theme);
        }

        public Android.Content.Res.ColorStateList GetColorStateList(int id)
        {
            return Resources.GetColorStateList(id, Theme);
        }

        public Android.Graphics.Drawables.Drawable GetDrawable(int id)
        {
            return Resources.GetDrawable(id, Theme);
        }
    }

    public class ContextWrapper : Context
    {
        private Context baseContext;

        public ContextWrapper()
        {
        }

        public ContextWrapper(Context @base)
        {
            baseContext = @base;
        }

        protected ContextWrapper(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public virtual Context BaseContext
        {
            // With no base this stub returns the wrapper itself; Android returns null.
            get { return baseContext ?? this; }
        }
    }
}
