// Stand-in for the Syncfusion packages: Syncfusion.Licensing (RegisterLicense records the string it is given; it checks
// nothing and makes no key) and the image editor view Syncfusion.SfImageEditor.Android.SfImageEditor (holds a Bitmap;
// Save hands the picture as a PNG stream to ImageSaving and, unless cancelled, writes it to the app's Pictures folder).
using System;
using System.Collections.Generic;
using System.IO;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace Syncfusion.Licensing
{
    /// <summary>
    /// Licence registration.
    /// </summary>
    public static class SyncfusionLicenseProvider
    {
        private static readonly List<string> registered = new List<string>();

        public static void RegisterLicense(string licenseKey)
        {
            lock (registered)
            {
                registered.Add(licenseKey);
            }
        }
    }
}

namespace Syncfusion.SfImageEditor.Android
{
    /// <summary>
    /// Arguments of ImageSaving: the picture to save; set Cancel to keep the editor from saving it.
    /// </summary>
    public class ImageSavingEventArgs : EventArgs
    {
        public ImageSavingEventArgs(Stream stream)
        {
            Stream = stream;
        }

        public bool Cancel { get; set; }

        public Stream Stream { get; private set; }
    }

    /// <summary>
    /// Arguments of ImageSaved: where the picture was written.
    /// </summary>
    public class ImageSavedEventArgs : EventArgs
    {
        public ImageSavedEventArgs(string location)
        {
            Location = location;
        }

        public string Location { get; private set; }
    }

    /// <summary>
    /// The image editor view. No editing tools run here: the picture is kept as it was given.
    /// </summary>
    public class SfImageEditor : FrameLayout
    {
        public SfImageEditor(Context context)
            : base(context)
        {
        }

        public SfImageEditor(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        protected SfImageEditor(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public Bitmap Bitmap { get; set; }

        public event EventHandler<ImageSavingEventArgs> ImageSaving;

        public event EventHandler<ImageSavedEventArgs> ImageSaved;

        public void Save()
        {
            Save(".png", null);
        }

        public void Save(string fileType, object size)
        {
            var data = new MemoryStream();
            if (Bitmap != null)
            {
                Bitmap.Compress(fileType == ".jpg" || fileType == ".jpeg" ? Bitmap.CompressFormat.Jpeg : Bitmap.CompressFormat.Png, 100, data);
            }
            data.Position = 0;
            var args = new ImageSavingEventArgs(data);
            ImageSaving?.Invoke(this, args);
            if (args.Cancel)
            {
                return;
            }
            var folder = Context?.GetExternalFilesDir(global::Android.OS.Environment.DirectoryPictures)?.AbsolutePath
                ?? System.IO.Path.Combine(System.IO.Path.GetTempPath(), "Pictures");
            Directory.CreateDirectory(folder);
            string path = System.IO.Path.Combine(folder, "ImageEditor_" + DateTime.Now.Ticks + (fileType ?? ".png"));
            File.WriteAllBytes(path, data.ToArray());
            ImageSaved?.Invoke(this, new ImageSavedEventArgs(path));
        }
    }
}
