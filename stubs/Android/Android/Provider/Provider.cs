// Stand-in for Android (Mono.Android): Android.Provider (MediaStore, DocumentsContract, Settings).
using System;
using Android.Content;
using Android.Graphics;

namespace Android.Provider
{
    public enum ThumbnailKind
    {
        MiniKind = 1,
        FullScreenKind = 2,
        MicroKind = 3
    }

    public static class MediaStore
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
        public const string ActionVideoCapture = "android.media.action.VIDEO_CAPTURE";
        public const string ExtraOutput = "output";
        public const string ExtraDurationLimit = "android.intent.extra.durationLimit";
        public const string Authority = "media";

        public static class IOpenableColumns
        {
            public const string DisplayName = "_display_name";
            public const string Size = "_size";
        }

        public static class Images
        {
            public static class Media
            {
                public static readonly Android.Net.Uri ExternalContentUri = Android.Net.Uri.Parse("content://media/external/images/media");

                public static class InterfaceConsts
                {
                    public const string Id = "_id";
                    public const string Data = "_data";
                    public const string DisplayName = "_display_name";
                    public const string Size = "_size";
                    public const string Title = "title";
                }

                public static Bitmap GetBitmap(ContentResolver cr, Android.Net.Uri url)
                {
                    using (var stream = cr.OpenInputStream(url))
                    {
                        return BitmapFactory.DecodeStream(stream);
                    }
                }

                /// <summary>Writes the bitmap into the phone's pictures folder and returns its content URI string.</summary>
                public static string InsertImage(ContentResolver cr, Bitmap source, string title, string description)
                {
                    string folder = System.IO.Path.Combine(Android.App.Application.DataFolder, "sdcard", "Pictures");
                    System.IO.Directory.CreateDirectory(folder);
                    string path = System.IO.Path.Combine(folder, (title ?? "image") + "_" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".jpg");
                    using (var stream = System.IO.File.Create(path))
                    {
                        source.Compress(Bitmap.CompressFormat.Jpeg, 100, stream);
                    }
                    var uri = Android.Net.Uri.Parse(ExternalContentUri + "/" + Math.Abs(path.GetHashCode()));
                    ContentResolver.RegisterContentFile(uri, path);
                    return uri.ToString();
                }
            }
        }

        public static class Video
        {
            public static class Media
            {
                public static readonly Android.Net.Uri ExternalContentUri = Android.Net.Uri.Parse("content://media/external/video/media");

                public static class InterfaceConsts
                {
                    public const string Id = "_id";
                    public const string Data = "_data";
                    public const string DisplayName = "_display_name";
                    public const string Size = "_size";
                    public const string Duration = "duration";
                }
            }
        }

        public static class Audio
        {
            public static class Media
            {
                public static readonly Android.Net.Uri ExternalContentUri = Android.Net.Uri.Parse("content://media/external/audio/media");

                public static class InterfaceConsts
                {
                    public const string Id = "_id";
                    public const string Data = "_data";
                }
            }
        }

        public static class Files
        {
            public static Android.Net.Uri GetContentUri(string volumeName)
            {
                return Android.Net.Uri.Parse("content://media/" + volumeName + "/file");
            }
        }
    }

    public interface IOpenableColumns
    {
        public const string DisplayName = "_display_name";
        public const string Size = "_size";
    }

    public static class DocumentsContract
    {
        /// <summary>A URI made by the documents provider: content://com.android.*.documents/document/&lt;id&gt;.</summary>
        public static bool IsDocumentUri(Context context, Android.Net.Uri uri)
        {
            return uri != null && uri.Scheme == "content" && uri.PathSegments.Count >= 2 && uri.PathSegments[0] == "document";
        }

        public static string GetDocumentId(Android.Net.Uri documentUri)
        {
            var segments = documentUri.PathSegments;
            if (segments.Count < 2 || segments[0] != "document")
            {
                throw new Java.Lang.IllegalArgumentException("Invalid URI: " + documentUri);
            }
            return segments[1];
        }

        public static class Document
        {
        }
    }

    public static class Settings
    {
        public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";
        public const string ActionApplicationDetailsSettings = "android.settings.APPLICATION_DETAILS_SETTINGS";

        public static class Secure
        {
            public const string AndroidId = "android_id";

            public static string GetString(ContentResolver resolver, string name)
            {
                // Gives a fixed id for android_id and null for every other name, ignoring the
                // resolver; Android reads the device's stored secure settings.
                return name == AndroidId ? "standin0000000001" : null;
            }
        }

        public static class System
        {
            public static string GetString(ContentResolver resolver, string name)
            {
                // Always null in this stub, whatever the name; Android returns the stored system
                // setting.
                return null;
            }
        }
    }
}
