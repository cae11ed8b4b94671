// Stand-in for Android (Mono.Android): Android.App.Application, Service and Result.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        Ok = -1,
        FirstUser = 1
    }

    public class Application : ContextWrapper
    {
        private static string dataFolder;
        private static Application current;
        private static readonly object Gate = new object();

        public Application()
        {
        }

        public Application(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>The app's data folder (files, shared_prefs, databases, external...). Settable; default a folder under the temp folder.</summary>
        public static string DataFolder
        {
            get
            {
                lock (Gate)
                {
                    if (dataFolder == null)
                    {
                        dataFolder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "mono-android-standin", "data");
                    }
                    System.IO.Directory.CreateDirectory(dataFolder);
                    return dataFolder;
                }
            }
            set
            {
                lock (Gate)
                {
                    dataFolder = value;
                }
                SharedPreferences.ResetCache();
            }
        }

        /// <summary>The running Application object (stand-in helper); set by <see cref="Create"/> or by the constructor of the first one.</summary>
        public static Application Current
        {
            get { return current; }
            set { current = value; }
        }

        /// <summary>Android's global application context.</summary>
        public static Context Context
        {
            get
            {
                lock (Gate)
                {
                    if (current == null)
                    {
                        // With no Create call, a bare Application is made on first use; in
                        // Android, the application context is the process's Application object,
                        // set up before any activity runs.
                        current = new Application();
                    }
                    return current;
                }
            }
        }

        public static readonly List<IActivityLifecycleCallbacks> LifecycleCallbacks = new List<IActivityLifecycleCallbacks>();

        /// <summary>Creates the app's Application subclass, makes it current and calls OnCreate (what Android does at process start).</summary>
        public static Application Create(Type applicationType)
        {
            if (MainThreadQueue.MainThread == null)
            {
                MainThreadQueue.BindToCurrentThread();
            }
            Application app;
            var ctor = applicationType.GetConstructor(new[] { typeof(IntPtr), typeof(JniHandleOwnership) });
            if (ctor != null)
            {
                app = (Application)ctor.Invoke(new object[] { IntPtr.Zero, JniHandleOwnership.DoNotTransfer });
            }
            else
            {
                app = (Application)Activator.CreateInstance(applicationType, true);
            }
            current = app;
            if (Android.Content.Res.ResourceTable.AppAssembly == null || applicationType.Assembly != typeof(Application).Assembly)
            {
                Android.Content.Res.ResourceTable.AppAssembly = applicationType.Assembly;
            }
            app.OnCreate();
            return app;
        }

        public override Context ApplicationContext
        {
            get { return this; }
        }

        public virtual void OnCreate()
        {
        }

        public virtual void OnTerminate()
        {
        }

        public interface IActivityLifecycleCallbacks : IJavaObject, IDisposable
        {
            void OnActivityCreated(Activity activity, Android.OS.Bundle savedInstanceState);

            void OnActivityDestroyed(Activity activity);

            void OnActivityPaused(Activity activity);

            void OnActivityResumed(Activity activity);

            void OnActivitySaveInstanceState(Activity activity, Android.OS.Bundle outState);

            void OnActivityStarted(Activity activity);

            void OnActivityStopped(Activity activity);
        }
    }

    public enum StartCommandResult
    {
        StickyCompatibility = 0,
        Sticky = 1,
        NotSticky = 2,
        RedeliverIntent = 3
    }

    [Flags]
    public enum StartCommandFlags
    {
        None = 0,
        Redelivery = 1,
        Retry = 2
    }

    public abstract class Service : ContextWrapper
    {
        private static readonly Dictionary<Type, Service> Running = new Dictionary<Type, Service>();
        private static int startId;

        protected Service()
        {
        }

        protected Service(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public Application Application
        {
            get { return Application.Current ?? (Application)Application.Context; }
        }

        public virtual void OnCreate()
        {
        }

        /// <summary>
        /// The default here is NotSticky; Android's default OnStartCommand returns Sticky (or
        /// StickyCompatibility for very old target versions).
        /// </summary>
        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            return StartCommandResult.NotSticky;
        }

        internal static void StartFromIntent(Context context, Intent intent)
        {
            Type type = intent?.ComponentType;
            if (type == null || !typeof(Service).IsAssignableFrom(type) || type.IsAbstract)
            {
                return;
            }
            Android.OS.MainThreadQueue.Post(() =>
            {
                Service service;
                bool created = false;
                lock (Running)
                {
                    if (!Running.TryGetValue(type, out service))
                    {
                        service = (Service)Activator.CreateInstance(type, true);
                        Running[type] = service;
                        created = true;
                    }
                }
                if (created)
                {
                    service.OnCreate();
                }
                // The returned StartCommandResult is ignored here; Android uses it to decide
                // whether to restart the service after its process is killed.
                service.OnStartCommand(intent, StartCommandFlags.None, ++startId);
            });
        }
    }
}
