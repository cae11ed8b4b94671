// Stand-in for Android (Mono.Android): Android.Preferences.PreferenceManager.
using Android.Content;

namespace Android.Preferences
{
    public static class PreferenceManager
    {
        public static ISharedPreferences GetDefaultSharedPreferences(Context context)
        {
            // A null context falls back to a fixed package name in this stub, where Android throws
            // NullPointerException.
            return SharedPreferences.Get((context?.PackageName ?? Android.Content.PM.PackageManager.PackageNameValue) + "_preferences");
        }
    }
}
