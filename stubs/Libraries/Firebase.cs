// Stand-in for the Xamarin.Firebase packages (Firebase.Common, Firebase.Iid, Firebase.Analytics):
// FirebaseApp.InitializeApp, the instance-id token (FirebaseInstanceId, FirebaseInstanceIdService) and
// FirebaseAnalytics, which records the logged events instead of sending them.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;

namespace Firebase
{
    /// <summary>
    /// The default Firebase app.
    /// </summary>
    public class FirebaseApp : Java.Lang.Object
    {
        private static FirebaseApp instance;

        private FirebaseApp(Context context)
        {
            ApplicationContext = context;
        }

        public Context ApplicationContext { get; private set; }

        public static FirebaseApp Instance
        {
            get
            {
                return instance;
            }
        }

        public static FirebaseApp InitializeApp(Context context)
        {
            if (instance == null)
            {
                instance = new FirebaseApp(context);
            }
            return instance;
        }
    }
}

namespace Firebase.Iid
{
    using Android.Gms.Tasks;

    /// <summary>
    /// The result of GetInstanceId: the instance id and its token.
    /// </summary>
    public interface IInstanceIdResult : Android.Runtime.IJavaObject, IDisposable
    {
        string Id { get; }

        string Token { get; }
    }

    internal sealed class InstanceIdResult : Java.Lang.Object, IInstanceIdResult
    {
        public InstanceIdResult(string id, string token)
        {
            Id = id;
            Token = token;
        }

        public string Id { get; private set; }

        public string Token { get; private set; }
    }

    /// <summary>
    /// The app instance's id and push token. The token is made once per run unless the Device or a test sets it.
    /// </summary>
    public class FirebaseInstanceId : Java.Lang.Object
    {
        private static readonly FirebaseInstanceId instance = new FirebaseInstanceId();
        private static string token = "stand-in-token-" + Guid.NewGuid().ToString("N");
        private static readonly string id = Guid.NewGuid().ToString("N").Substring(0, 11);

        public static FirebaseInstanceId Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// The device's push token (settable by the Device and the tests).
        /// </summary>
        public static string DeviceToken
        {
            get
            {
                return token;
            }
            set
            {
                token = value;
            }
        }

        public string Token
        {
            get
            {
                return token;
            }
        }

        public string Id
        {
            get
            {
                return id;
            }
        }

        public Task GetInstanceId()
        {
            return Task.FromResult(new InstanceIdResult(id, token));
        }
    }

    /// <summary>
    /// The service that Firebase calls when the token changes: started with the instance-id event that carries the new
    /// token ("token"), it keeps the token and calls OnTokenRefresh on a worker thread, as Firebase does.
    /// </summary>
    public class FirebaseInstanceIdService : Android.App.Service
    {
        public virtual void OnTokenRefresh()
        {
        }

        public override Android.App.StartCommandResult OnStartCommand(Intent intent, Android.App.StartCommandFlags flags, int startId)
        {
            FirebaseInstanceId.DeviceToken = intent?.GetStringExtra("token") ?? FirebaseInstanceId.DeviceToken;
            System.Threading.Tasks.Task.Run(OnTokenRefresh);
            return Android.App.StartCommandResult.NotSticky;
        }
    }
}

namespace Firebase.Analytics
{
    /// <summary>
    /// Analytics: events are recorded in <see cref="LoggedEvents"/>, nothing is sent.
    /// </summary>
    public sealed class FirebaseAnalytics : Java.Lang.Object
    {
        private static FirebaseAnalytics instance;
        private static readonly List<KeyValuePair<string, Bundle>> loggedEvents = new List<KeyValuePair<string, Bundle>>();

        private FirebaseAnalytics()
        {
        }

        public static IList<KeyValuePair<string, Bundle>> LoggedEvents
        {
            get
            {
                lock (loggedEvents)
                {
                    return loggedEvents.ToArray();
                }
            }
        }

        public static FirebaseAnalytics GetInstance(Context context)
        {
            if (instance == null)
            {
                instance = new FirebaseAnalytics();
            }
            return instance;
        }

        public void LogEvent(string name, Bundle parameters)
        {
            lock (loggedEvents)
            {
                loggedEvents.Add(new KeyValuePair<string, Bundle>(name, parameters));
            }
        }

        public static class Event
        {
            public const string Login = "login";
            public const string ScreenView = "screen_view";
            public const string Search = "search";
            public const string SelectContent = "select_content";
            public const string SelectItem = "select_item";
        }

        public static class Param
        {
            public const string ContentType = "content_type";
            public const string ItemId = "item_id";
            public const string Method = "method";
            public const string ScreenName = "screen_name";
            public const string Value = "value";
        }
    }
}
