// Stand-in for Android (Mono.Android): Android.Media (ThumbnailUtils).
using System;
using Android.Content;
using Android.Graphics;

namespace Android.Media
{
    public static class ThumbnailUtils
    {
        public static Bitmap CreateVideoThumbnail(string filePath, Android.Provider.ThumbnailKind kind)
        {
            // Any existing file yields a blank 96x96 bitmap, not a video frame as on Android.
            return System.IO.File.Exists(filePath) ? Bitmap.CreateBitmap(96, 96, Bitmap.Config.Argb8888) : null;
        }
    }

    public enum Orientation
    {
        Undefined = 0,
        Normal = 1,
        Rotate180 = 3,
        Rotate90 = 6,
        Rotate270 = 8
    }
}
