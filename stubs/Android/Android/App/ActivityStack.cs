// Stand-in for Android (Mono.Android): the activity back stack (what Android's activity manager does), driven through the main queue.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Android.App
{
    /// <summary>An intent that no activity of the app handles (camera, gallery, browser, speech...): the Device answers it.</summary>
    public sealed class ExternalActivityRequest
    {
        internal ExternalActivityRequest(Activity caller, Intent intent, int requestCode, Action<int, Result, Intent> callback)
        {
            Caller = caller;
            Intent = intent;
            RequestCode = requestCode;
            Callback = callback;
        }

        public Activity Caller { get; }

        public Intent Intent { get; }

        public int RequestCode { get; }

        internal Action<int, Result, Intent> Callback { get; }

        public bool IsCompleted { get; private set; }

        /// <summary>Finishes the outside activity: the caller comes back and gets OnActivityResult (when it asked for a result).</summary>
        public void Complete(Result resultCode, Intent data)
        {
            if (IsCompleted)
            {
                return;
            }
            IsCompleted = true;
            ActivityStack.CompleteExternal(this, resultCode, data);
        }
    }

    /// <summary>
    /// The back stack. StartActivity/StartActivityForResult/Finish post here; the transitions run when the main queue is pumped:
    /// the caller is paused, the target type (Intent.ComponentType) is created and gets OnCreate, OnStart, OnResume, then the caller is stopped.
    /// Finish pauses, hands the result to the caller (OnActivityResult before its OnResume), then stops and destroys.
    /// </summary>
    public static class ActivityStack
    {
        private static readonly List<Activity> Stack = new List<Activity>();
        private static readonly List<ExternalActivityRequest> External = new List<ExternalActivityRequest>();

        /// <summary>Raised after each transition.</summary>
        public static event EventHandler Changed;

        /// <summary>Asked first for an outside intent; return true when it completed (or will complete) the request.</summary>
        public static Func<ExternalActivityRequest, bool> ExternalHandler { get; set; }

        /// <summary>Answers permission requests; null means the PackageManager's granted state.</summary>
        public static Func<string, bool> PermissionAnswer { get; set; }

        public static IList<Activity> Activities
        {
            get
            {
                lock (Stack)
                {
                    return new List<Activity>(Stack);
                }
            }
        }

        public static Activity Top
        {
            get
            {
                lock (Stack)
                {
                    return Stack.Count == 0 ? null : Stack[Stack.Count - 1];
                }
            }
        }

        /// <summary>Outside intents waiting for an answer (oldest first).</summary>
        public static IList<ExternalActivityRequest> PendingExternal
        {
            get
            {
                lock (External)
                {
                    return External.FindAll(r => !r.IsCompleted);
                }
            }
        }

        public static bool CanHandleExternally(Intent intent)
        {
            // Always true, so no implicit intent is ever reported as unresolvable, unlike Android,
            // where an intent that no activity resolves cannot be started.
            return true;
        }

        /// <summary>Forgets every activity and request (for a fresh start).</summary>
        public static void Reset()
        {
            lock (Stack)
            {
                Stack.Clear();
            }
            lock (External)
            {
                External.Clear();
            }
        }

        public static void Start(Context source, Intent intent, int requestCode, Action<int, Result, Intent> resultCallback)
        {
            if (intent == null)
            {
                throw new Java.Lang.NullPointerException("intent");
            }
            var caller = source as Activity;
            // An intent with no component never fails here: it becomes an outside request for the
            // Device to answer, whereas Android throws ActivityNotFoundException when no installed
            // activity resolves it.
            if (intent.ComponentType == null)
            {
                var request = new ExternalActivityRequest(caller, new Intent(intent), requestCode, resultCallback);
                MainThreadQueue.Post(() => StartExternal(request));
                return;
            }
            if (!typeof(Activity).IsAssignableFrom(intent.ComponentType) || intent.ComponentType.IsAbstract)
            {
                throw new ActivityNotFoundException("Unable to find explicit activity class {" + intent.ComponentType.FullName + "}");
            }
            var copy = new Intent(intent);
            MainThreadQueue.Post(() => Launch(caller, copy, requestCode, resultCallback));
        }

        /// <summary>Creates and shows an activity at once (used by the Device for the launcher and `am start`).</summary>
        public static Activity Launch(Activity caller, Intent intent, int requestCode, Action<int, Result, Intent> resultCallback)
        {
            if (MainThreadQueue.MainThread == null)
            {
                MainThreadQueue.BindToCurrentThread();
            }
            var flags = intent.Flags;
            Activity existing = null;
            lock (Stack)
            {
                existing = Stack.FindLast(a => a.GetType() == intent.ComponentType && !a.IsFinishing);
            }
            if (existing != null && (flags & ActivityFlags.ReorderToFront) != 0)
            {
                var prev = Top;
                lock (Stack)
                {
                    Stack.Remove(existing);
                    Stack.Add(existing);
                }
                if (prev != null && prev != existing && prev.State == ActivityState.Resumed)
                {
                    prev.PerformPause();
                }
                existing.Intent = intent;
                existing.PerformNewIntent(intent);
                existing.PerformStart();
                existing.PerformResume();
                if (prev != null && prev != existing)
                {
                    prev.PerformStop();
                }
                RaiseChanged();
                return existing;
            }
            if ((flags & ActivityFlags.ClearTask) != 0 && (flags & ActivityFlags.NewTask) != 0)
            {
                foreach (var a in Activities)
                {
                    Remove(a, false);
                }
            }
            else if (existing != null && (flags & ActivityFlags.ClearTop) != 0)
            {
                var all = Activities;
                int index = all.IndexOf(existing);
                if ((flags & ActivityFlags.SingleTop) != 0)
                {
                    for (int i = all.Count - 1; i > index; i--)
                    {
                        Remove(all[i], false);
                    }
                    existing.Intent = intent;
                    existing.PerformNewIntent(intent);
                    if (existing.State != ActivityState.Resumed)
                    {
                        existing.PerformStart();
                        existing.PerformResume();
                    }
                    RaiseChanged();
                    return existing;
                }
                for (int i = all.Count - 1; i >= index; i--)
                {
                    Remove(all[i], false);
                }
            }
            var previous = Top;
            if (previous != null && previous.State == ActivityState.Resumed)
            {
                previous.PerformPause();
            }
            var activity = (Activity)Activator.CreateInstance(intent.ComponentType, true);
            activity.Intent = intent;
            activity.ResultTo = requestCode >= 0 ? caller : null;
            activity.ResultRequestCode = requestCode;
            activity.ResultCallback = requestCode >= 0 ? resultCallback : null;
            lock (Stack)
            {
                Stack.Add(activity);
            }
            if (Android.Content.Res.ResourceTable.AppAssembly == null)
            {
                Android.Content.Res.ResourceTable.AppAssembly = activity.GetType().Assembly;
            }
            try
            {
                // Saved state is always null here, while Android passes the previously saved
                // bundle to OnCreate when it recreates an activity.
                activity.PerformCreate(null);
                if (!activity.IsFinishing)
                {
                    activity.PerformStart();
                }
                if (!activity.IsFinishing)
                {
                    activity.PerformResume();
                }
            }
            finally
            {
                if (previous != null && Top != previous && previous.State == ActivityState.Paused)
                {
                    previous.PerformStop();
                }
                RaiseChanged();
            }
            return activity;
        }

        /// <summary>Starts the activity type at once, with no caller (the Device's `start`).</summary>
        public static Activity Launch(Type activityType, Intent intent = null)
        {
            var i = intent ?? new Intent();
            i.SetClass(Application.Context, activityType);
            return Launch(null, i, -1, null);
        }

        internal static void RequestFinish(Activity activity)
        {
            MainThreadQueue.Post(() => FinishNow(activity));
        }

        /// <summary>Finishes the activity at once (Finish posts this).</summary>
        public static void FinishNow(Activity activity)
        {
            Remove(activity, true);
        }

        private static void Remove(Activity activity, bool deliverResult)
        {
            bool wasTop;
            lock (Stack)
            {
                if (!Stack.Contains(activity))
                {
                    return;
                }
                wasTop = Top == activity;
                Stack.Remove(activity);
            }
            if (activity.State == ActivityState.Resumed)
            {
                activity.PerformPause();
            }
            var next = Top;
            if (deliverResult && activity.ResultRequestCode >= 0 && (activity.ResultTo != null || activity.ResultCallback != null))
            {
                if (activity.ResultTo != null && activity.ResultTo == next && next.State == ActivityState.Stopped)
                {
                    next.PerformStart();
                }
                Deliver(activity.ResultTo, activity.ResultCallback, activity.ResultRequestCode, activity.ResultCode, activity.ResultData);
            }
            if (wasTop && next != null && next.State != ActivityState.Resumed && !next.IsFinishing)
            {
                if (next.State != ActivityState.Started)
                {
                    next.PerformStart();
                }
                next.PerformResume();
            }
            if (activity.State == ActivityState.Paused || activity.State == ActivityState.Started || activity.State == ActivityState.Created)
            {
                activity.PerformStop();
            }
            activity.PerformDestroy();
            RaiseChanged();
        }

        private static void Deliver(Activity target, Action<int, Result, Intent> callback, int requestCode, Result resultCode, Intent data)
        {
            if (callback != null)
            {
                callback(requestCode, resultCode, data);
            }
            else if (target != null && target.State != ActivityState.Destroyed)
            {
                target.PerformActivityResult(requestCode, resultCode, data);
            }
        }

        internal static void FinishAffinity(Activity activity)
        {
            var all = Activities;
            int index = all.IndexOf(activity);
            // Every activity at or below the caller is finished, whatever its affinity; Android
            // finishes only the activities immediately below it in the task that share the
            // caller's affinity.
            for (int i = index; i >= 0; i--)
            {
                var a = all[i];
                if (!a.IsFinishing)
                {
                    a.Finish();
                }
            }
        }

        internal static void FinishActivity(Activity caller, int requestCode)
        {
            foreach (var a in Activities)
            {
                if (a.ResultTo == caller && a.ResultRequestCode == requestCode)
                {
                    a.Finish();
                }
            }
        }

        private static void StartExternal(ExternalActivityRequest request)
        {
            lock (External)
            {
                External.Add(request);
            }
            var caller = request.Caller;
            if (caller != null && caller.State == ActivityState.Resumed)
            {
                caller.PerformPause();
            }
            RaiseChanged();
            ExternalHandler?.Invoke(request);
        }

        internal static void CompleteExternal(ExternalActivityRequest request, Result resultCode, Intent data)
        {
            MainThreadQueue.Post(() =>
            {
                lock (External)
                {
                    External.Remove(request);
                }
                var caller = request.Caller;
                if (caller != null && caller.State == ActivityState.Destroyed)
                {
                    return;
                }
                if (caller != null && caller.State == ActivityState.Stopped)
                {
                    caller.PerformStart();
                }
                if (request.RequestCode >= 0)
                {
                    Deliver(caller, request.Callback, request.RequestCode, resultCode, data);
                }
                if (caller != null && Top == caller && caller.State != ActivityState.Resumed && !caller.IsFinishing)
                {
                    caller.PerformResume();
                }
                RaiseChanged();
            });
        }

        /// <summary>Answers a permission request on the main queue through OnRequestPermissionsResult (or the callback).</summary>
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode, Action<int, string[], Permission[]> callback)
        {
            // The request code is not checked here; Android's RequestPermissions throws
            // IllegalArgumentException when it is negative.
            var asked = permissions == null ? new string[0] : (string[])permissions.Clone();
            MainThreadQueue.Post(() =>
            {
                var results = new Permission[asked.Length];
                for (int i = 0; i < asked.Length; i++)
                {
                    bool granted = PermissionAnswer != null ? PermissionAnswer(asked[i]) : PackageManager.PermissionState(asked[i]) == Permission.Granted;
                    if (granted && PermissionAnswer != null)
                    {
                        lock (PackageManager.GrantedPermissions)
                        {
                            PackageManager.GrantedPermissions.Add(asked[i]);
                        }
                    }
                    results[i] = granted ? Permission.Granted : Permission.Denied;
                }
                if (callback != null)
                {
                    callback(requestCode, asked, results);
                }
                else if (activity != null && activity.State != ActivityState.Destroyed)
                {
                    activity.OnRequestPermissionsResult(requestCode, asked, results);
                }
            });
        }

        private static void RaiseChanged()
        {
            Changed?.Invoke(null, EventArgs.Empty);
        }
    }
}
