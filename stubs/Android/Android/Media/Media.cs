// Stand-in for Android (Mono.Android): Android.Media (ThumbnailUtils, ExifInterface, MediaScannerConnection).
using System;
using Android.Content;
using Android.Graphics;

namespace Android.Media
{
    public static class ThumbnailUtils
    {
        public static Bitmap CreateVideoThumbnail(string filePath, Android.Provider.ThumbnailKind kind)
        {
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

    public class ExifInterface : Java.Lang.Object
    {
        public ExifInterface(string filename)
        {
        }

        public ExifInterface(System.IO.Stream stream)
        {
        }
    }

    public static class MediaScannerConnection
    {
    }

    public class MediaPlayer : Java.Lang.Object
    {
        public void Prepare()
        {
        }

        public void Start()
        {
        }

        public void Stop()
        {
        }

        public void Release()
        {
        }
    }
}
