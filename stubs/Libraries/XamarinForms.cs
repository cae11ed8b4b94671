// Stand-in for the Xamarin.Forms package: only Forms.Init, which the app calls from a fragment.
using Android.Content;
using Android.OS;

namespace Xamarin.Forms
{
    /// <summary>
    /// Xamarin.Forms start-up on Android.
    /// </summary>
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        public static Context Context { get; private set; }

        /// <summary>
        /// This stub only keeps the context and sets the flag, while Xamarin.Forms' own Init also
        /// sets up its platform services.
        /// </summary>
        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            IsInitialized = true;
        }
    }
}
