// Stand-in for the Xamarin.Essentials package: Platform (Init, OnRequestPermissionsResult, CurrentActivity)
// and MainThread (BeginInvokeOnMainThread posts to the Android stand-in's main-thread queue).
using System;
using Android.App;
using Android.OS;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Platform hooks that an Android app calls from its activities.
    /// </summary>
    public static class Platform
    {
        /// <summary>
        /// The activity handed to the last Init.
        /// </summary>
        public static Activity CurrentActivity { get; private set; }

        public static void Init(Activity activity, Bundle bundle)
        {
            CurrentActivity = activity;
        }

        public static void Init(Application application)
        {
        }

        /// <summary>
        /// Essentials completes its own pending permission requests here; the stand-in has none.
        /// </summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
        }
    }

    /// <summary>
    /// Runs code on the main thread.
    /// </summary>
    public static class MainThread
    {
        public static bool IsMainThread
        {
            get
            {
                return MainThreadQueue.IsMainThread;
            }
        }

        /// <summary>
        /// Posts the action to the main-thread queue (it runs when the queue is pumped).
        /// </summary>
        public static void BeginInvokeOnMainThread(Action action)
        {
            MainThreadQueue.Post(action);
        }
    }
}
