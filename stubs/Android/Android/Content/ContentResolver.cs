// Stand-in for Android (Mono.Android): Android.Content.ContentResolver, ContentUris, ClipData, clipboard, dialog interfaces.
using System;
using System.Collections.Generic;
using Android.Database;
using Android.Runtime;

namespace Android.Content
{
    /// <summary>Resolves file:// URIs and content:// URIs that carry a file (Uri.FilePath) to the files on disk.</summary>
    public class ContentResolver : Java.Lang.Object
    {
        public const string SchemeFile = "file";

        internal static readonly ContentResolver Instance = new ContentResolver();

        /// <summary>Where a content:// URI (by its string) points on disk; the Device and FileProvider add here.</summary>
        public static readonly Dictionary<string, string> ContentFiles = new Dictionary<string, string>();

        public static void RegisterContentFile(Android.Net.Uri uri, string path)
        {
            lock (ContentFiles)
            {
                ContentFiles[uri.ToString()] = path;
            }
            uri.FilePath = path;
        }

        public static string FilePathOf(Android.Net.Uri uri)
        {
            if (uri == null)
            {
                return null;
            }
            if (uri.FilePath != null)
            {
                return uri.FilePath;
            }
            lock (ContentFiles)
            {
                if (ContentFiles.TryGetValue(uri.ToString(), out string path))
                {
                    return path;
                }
            }
            if (uri.Scheme == null || uri.Scheme == SchemeFile)
            {
                return uri.Path;
            }
            return null;
        }

        public System.IO.Stream OpenInputStream(Android.Net.Uri uri)
        {
            string path = FilePathOf(uri);
            if (path == null || !System.IO.File.Exists(path))
            {
                throw new Java.IO.FileNotFoundException("No content provider: " + uri);
            }
            return System.IO.File.OpenRead(path);
        }

        public string GetType(Android.Net.Uri uri)
        {
            string path = FilePathOf(uri) ?? uri?.Path;
            string ext = System.IO.Path.GetExtension(path ?? string.Empty).TrimStart('.');
            // The MIME type comes from the file extension of the mapped path; Android asks the
            // content provider that owns the URI.
            return Android.Webkit.MimeTypeMap.Singleton.GetMimeTypeFromExtension(ext);
        }

        /// <summary>
        /// In this stub, selection, selectionArgs and sortOrder are ignored, there is at most one
        /// row, and date_added is a fixed 0; Android passes these arguments to the URI's content
        /// provider.
        /// </summary>
        public ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            var columns = new[] { "_id", "_data", "_display_name", "_size", "mime_type", "title", "date_added", "document_id" };
            var cursor = new MatrixCursor(projection ?? columns);
            string path = FilePathOf(uri);
            if (path != null && System.IO.File.Exists(path))
            {
                var row = new Dictionary<string, object>
                {
                    { "_id", 1L },
                    { "_data", path },
                    { "_display_name", System.IO.Path.GetFileName(path) },
                    { "title", System.IO.Path.GetFileNameWithoutExtension(path) },
                    { "_size", new System.IO.FileInfo(path).Length },
                    { "mime_type", GetType(uri) },
                    { "date_added", 0L },
                    { "document_id", path }
                };
                cursor.AddRow(row);
            }
            return cursor;
        }

        /// <summary>
        /// The mapped file is deleted straight from disk and the where arguments are ignored;
        /// Android hands the delete to the content provider.
        /// </summary>
        public int Delete(Android.Net.Uri uri, string where, string[] selectionArgs)
        {
            string path = FilePathOf(uri);
            if (path != null && System.IO.File.Exists(path))
            {
                System.IO.File.Delete(path);
                return 1;
            }
            return 0;
        }
    }

    public static class ContentUris
    {
        public static Android.Net.Uri WithAppendedId(Android.Net.Uri contentUri, long id)
        {
            return Android.Net.Uri.Parse(contentUri.ToString().TrimEnd('/') + "/" + id);
        }
    }

    public class ClipData : Java.Lang.Object, Android.OS.IParcelable
    {
        private readonly List<Item> items = new List<Item>();

        /// <summary>
        /// The mimeTypes are dropped in this stub; Android keeps them in the clip's
        /// ClipDescription.
        /// </summary>
        public ClipData(string label, string[] mimeTypes, Item item)
        {
            Label = label;
            items.Add(item);
        }

        public string Label { get; }

        public int ItemCount
        {
            get { return items.Count; }
        }

        public Item GetItemAt(int index)
        {
            return items[index];
        }

        public void AddItem(Item item)
        {
            items.Add(item);
        }

        public static ClipData NewPlainText(string label, string text)
        {
            return new ClipData(label, new[] { "text/plain" }, new Item(text));
        }

        public class Item : Java.Lang.Object
        {
            public Item(string text)
            {
                Text = text;
            }

            public Item(Android.Net.Uri uri)
            {
                Uri = uri;
            }

            public string Text { get; }

            public Android.Net.Uri Uri { get; }

            public Intent Intent { get; set; }
        }
    }

    public class ClipboardManager : Java.Lang.Object
    {
        internal static readonly ClipboardManager Instance = new ClipboardManager();

        public ClipData PrimaryClip { get; set; }

        public string Text
        {
            get { return PrimaryClip?.ItemCount > 0 ? PrimaryClip.GetItemAt(0).Text : null; }
            set { PrimaryClip = ClipData.NewPlainText("text", value); }
        }
    }

    public interface IDialogInterface : IJavaObject, IDisposable
    {
        void Cancel();

        void Dismiss();
    }

    public interface IDialogInterfaceOnClickListener : IJavaObject, IDisposable
    {
        void OnClick(IDialogInterface dialog, int which);
    }

    public interface IDialogInterfaceOnShowListener : IJavaObject, IDisposable
    {
        void OnShow(IDialogInterface dialog);
    }

    public interface IDialogInterfaceOnDismissListener : IJavaObject, IDisposable
    {
        void OnDismiss(IDialogInterface dialog);
    }

    public interface IDialogInterfaceOnCancelListener : IJavaObject, IDisposable
    {
        void OnCancel(IDialogInterface dialog);
    }

    public static class DialogInterface
    {
        public const int ButtonPositive = -1;
        public const int ButtonNegative = -2;
        public const int ButtonNeutral = -3;
    }

    public enum DialogButtonType
    {
        Negative = -2,
        Neutral = -3,
        Positive = -1
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }
}
