/*
 * Logs screen views and generic category, action, label and value events to Firebase Analytics
 * through one shared FirebaseAnalytics instance that is created lazily. Both tracking methods
 * create that instance on first use if InitFirebaseAnalytics has not run, so callers need no
 * set-up order.
 */
using Android.OS;
using Firebase.Analytics;
using Android.App;

namespace SYDALIX
{
    public static class AnalyticsManager
    {

       #region Private variables

      
        /// <summary>
        /// Shared by every caller and null until the first init or tracking call.
        /// </summary>
        private static FirebaseAnalytics firebaseAnalytics;
 
        #endregion

        #region Public methods

        public static void InitFirebaseAnalytics()
        {
            // Obtain the FirebaseAnalytics instance.
            if (firebaseAnalytics == null)
            {
                firebaseAnalytics = FirebaseAnalytics.GetInstance(Application.Context);
            }
        }

      
        public static void TrackScreen(ScreenName screen)
        {

            if (firebaseAnalytics == null)
            {
                InitFirebaseAnalytics();
            }
            var param = new Bundle();
            param.PutString(FirebaseAnalytics.Param.ScreenName, screen.ToString());
            // The null-conditional call skips logging while the field is still null.
            firebaseAnalytics?.LogEvent(FirebaseAnalytics.Event.ScreenView, param);
        }

        internal static void TrackEvents(string eventCategory, string EventToTrack, string label = "", int value = 0)
        {
                       
            if (firebaseAnalytics == null)
            {
                InitFirebaseAnalytics();
            }

            var param = new Bundle();
            param.PutString("category", eventCategory);
            param.PutString("action", EventToTrack);
            param.PutString("label", label);
            // An omitted label and value are still sent as empty and zero, so every event carries
            // all four parameters.
            param.PutInt("value", value);

            firebaseAnalytics?.LogEvent(FirebaseAnalytics.Event.SelectContent, param);
        }

        #endregion
    }
}
