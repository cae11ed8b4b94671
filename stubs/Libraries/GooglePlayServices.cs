// Stand-in for the Xamarin.GooglePlayServices packages (Android.Gms.Common, Android.Gms.Tasks,
// Android.Gms.Extensions, Android.Gms.Gcm): Play services are reported available; a Gms task is already complete.
using System;
using Android.Content;
using Android.OS;

namespace Android.Gms.Common
{
    /// <summary>
    /// Result codes of the Play services check.
    /// </summary>
    public class ConnectionResult : Java.Lang.Object
    {
        public const int Success = 0;
        public const int ServiceMissing = 1;
        public const int ServiceVersionUpdateRequired = 2;
        public const int ServiceDisabled = 3;
    }

    /// <summary>
    /// The Play services availability check. The device answers <see cref="Availability"/> (Success unless the Device or a test sets another code).
    /// </summary>
    public class GoogleApiAvailability : Java.Lang.Object
    {
        private static readonly GoogleApiAvailability instance = new GoogleApiAvailability();

        public static GoogleApiAvailability Instance
        {
            get
            {
                return instance;
            }
        }

        public static int Availability { get; set; }

        public virtual int IsGooglePlayServicesAvailable(Context context)
        {
            return Availability;
        }

        public virtual bool IsUserResolvableError(int errorCode)
        {
            return errorCode == ConnectionResult.ServiceMissing
                || errorCode == ConnectionResult.ServiceVersionUpdateRequired
                || errorCode == ConnectionResult.ServiceDisabled;
        }
    }
}

namespace Android.Gms.Tasks
{
    /// <summary>
    /// A Play services task; the stand-in's tasks are complete when made.
    /// </summary>
    public abstract class Task : Java.Lang.Object
    {
        public abstract bool IsCanceled { get; }

        public abstract Java.Lang.Object Result { get; }

        public abstract Java.Lang.Exception Exception { get; }

        public static Task FromResult(Java.Lang.Object result)
        {
            return new CompletedTask(result, null);
        }

        public static Task FromException(Java.Lang.Exception exception)
        {
            return new CompletedTask(null, exception);
        }

        private sealed class CompletedTask : Task
        {
            private readonly Java.Lang.Object result;
            private readonly Java.Lang.Exception exception;

            public CompletedTask(Java.Lang.Object result, Java.Lang.Exception exception)
            {
                this.result = result;
                this.exception = exception;
            }

            public override bool IsCanceled
            {
                get
                {
                    return false;
                }
            }

            public override Java.Lang.Object Result
            {
                get
                {
                    if (exception != null)
                    {
                        throw exception;
                    }
                    return result;
                }
            }

            public override Java.Lang.Exception Exception
            {
                get
                {
                    return exception;
                }
            }
        }
    }
}

namespace Android.Gms.Extensions
{
    /// <summary>
    /// Awaiting a Play services task.
    /// </summary>
    public static class TasksExtensions
    {
        public static System.Threading.Tasks.Task<TResult> AsAsync<TResult>(this Android.Gms.Tasks.Task task)
            where TResult : class
        {
            if (task.Exception != null)
            {
                return System.Threading.Tasks.Task.FromException<TResult>(task.Exception);
            }
            return System.Threading.Tasks.Task.FromResult(task.Result as TResult);
        }

        public static System.Threading.Tasks.Task AsAsync(this Android.Gms.Tasks.Task task)
        {
            if (task.Exception != null)
            {
                return System.Threading.Tasks.Task.FromException(task.Exception);
            }
            return System.Threading.Tasks.Task.CompletedTask;
        }
    }
}

namespace Android.Gms.Gcm
{
    /// <summary>
    /// Result codes a GcmTaskService returns.
    /// </summary>
    public class GcmNetworkManager : Java.Lang.Object
    {
        public const int ResultSuccess = 0;
        public const int ResultFailure = 2;
    }

    /// <summary>
    /// The parameters of a scheduled task.
    /// </summary>
    public class TaskParams : Java.Lang.Object
    {
        public TaskParams(string tag)
            : this(tag, null)
        {
        }

        public TaskParams(string tag, Bundle extras)
        {
            Tag = tag;
            Extras = extras ?? new Bundle();
        }

        public string Tag { get; private set; }

        public Bundle Extras { get; private set; }
    }

    /// <summary>
    /// A service that runs the tasks GcmNetworkManager schedules. Play services start it with ServiceActionExecuteTask,
    /// the task's tag and a "callback" ResultReceiver; OnRunTask runs on a worker thread and its result goes to the callback.
    /// </summary>
    public abstract class GcmTaskService : Android.App.Service
    {
        public const string ServiceActionExecuteTask = "com.google.android.gms.gcm.ACTION_TASK_READY";

        public abstract int OnRunTask(TaskParams taskParams);

        public override Android.App.StartCommandResult OnStartCommand(Intent intent, Android.App.StartCommandFlags flags, int startId)
        {
            var callback = intent?.GetParcelableExtra("callback") as ResultReceiver;
            string tag = intent?.GetStringExtra("tag");
            System.Threading.Tasks.Task.Run(() => callback?.Send(OnRunTask(new TaskParams(tag)), null));
            return Android.App.StartCommandResult.NotSticky;
        }
    }
}
