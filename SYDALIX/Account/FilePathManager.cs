/*
 * Turns a picked media or document Uri into a file-system path string, using ContentResolver
 * queries. GetMediaFilePath takes a media ID from the text after the last colon in the Uri's first
 * column. On API 29 and above it looks that ID up in the MediaStore images or video table to read
 * the _data path; below API 29 it returns the ID itself. GetMediaFilePath2 branches on the
 * document provider's authority (external storage, downloads, media) or on a plain content or file
 * scheme. Most branches reach the _data column through getDataColumn, and cases that match no
 * branch return null.
 */
using System;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Database;
using Android.Provider;
using Uri = Android.Net.Uri;

namespace SYDALIX.Account
{
    static class FilePathManager
    {
        /// <summary>
        /// These authority strings are compared exactly with Uri.Authority by the is* helpers
        /// below.
        /// </summary>
        const string ExternalStorageDocument = "com.android.externalstorage.documents";
        const string DownloadsDocument = "com.android.providers.downloads.documents";
        const string MediaDocument = "com.android.providers.media.documents";
        const string GooglePhotosUri = "com.google.android.apps.photos.content";
        public static string GetMediaFilePath(Context context, Uri uri ,bool isVideo)
        {
            string mediaId = "";
            //for getting via MediaProvider, fetch the selected media ID
            using (var cursor = context.ContentResolver.Query(uri, null, null, null, null))
            {
                // Reads column 0 of the first row. For a value "image:42" the ID becomes "42"; a
                // value with no colon gives LastIndexOf -1, so the whole string is kept.
                cursor.MoveToFirst();
                var media = cursor.GetString(0);
                mediaId = media.Substring(media.LastIndexOf(":") + 1);
            }

            // The check is SdkInt > 28, which means API 29 (Android 10) and above.
            if ((int)Android.OS.Build.VERSION.SdkInt > 28)
            {
                //for android 10 and above using unique ID to find the media file via ContentResolver
                string path = null;
                // Builds the selection "_id =? ", with mediaId as its only argument, against the
                // video or images table chosen by isVideo.
                var selection = (isVideo ? MediaStore.Video.Media.InterfaceConsts.Id : MediaStore.Images.Media.InterfaceConsts.Id) + " =? ";
                using (var cursor = context.ContentResolver.Query(isVideo ? MediaStore.Video.Media.ExternalContentUri : MediaStore.Images.Media.ExternalContentUri, null, selection, new string[] { mediaId }, null))
                {
                    if (cursor == null) return path;

                    var columnIndex = cursor.GetColumnIndexOrThrow(isVideo ? MediaStore.Video.Media.InterfaceConsts.Data : MediaStore.Images.Media.InterfaceConsts.Data);
                    cursor.MoveToFirst();
                    try
                    {
                        // If reading the column throws, for example when no row matched, the media
                        // ID is returned in place of a path.
                        path = cursor.GetString(columnIndex);
                    }
                    catch (System.Exception)
                    {
                        return mediaId;
                    }
                }

                return path;
            }
            else
            {
                //for Android 9 and below using media's actual File path
                return mediaId;
            }
        }

        /// <summary>
        /// Returns null when no branch applies, including document Uris from other authorities and
        /// non-primary external storage volumes.
        /// </summary>
        public static string GetMediaFilePath2(Context context, Uri uri,bool isVideo)
        {
            

            if (Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat && DocumentsContract.IsDocumentUri(context,uri))
            {
                if (isExternalStorageDocument(uri))
                {
                    string docId = DocumentsContract.GetDocumentId(uri);
                    // For docId "primary:DCIM/a.jpg" the split gives ["primary", "DCIM/a.jpg"] and
                    // the result is the external storage directory plus "/DCIM/a.jpg".
                    string[] split = docId.Split(':');
                    if (split.Length >= 1)
                    {
                        string type =split[0];
                        if ("primary".Equals(type, StringComparison.OrdinalIgnoreCase))
                            return Android.OS.Environment.ExternalStorageDirectory + "/" + split[1];
                    }
                }
                else if (isDownloadsDocument(uri))
                {
                    string Id = DocumentsContract.GetDocumentId(uri);
                    // A "raw:" ID carries the path directly; Substring(4) drops just that prefix,
                    // so "raw:/storage/x" yields "/storage/x". An ID that is neither raw nor
                    // numeric gives null.
                    if (Id.StartsWith("raw:", StringComparison.OrdinalIgnoreCase))
                        return Id.Substring(4);
                    long downloadId;
                    if (!long.TryParse(Id, out downloadId))
                        return null;
                    // The download ID is appended to a base content Uri read from the app's string
                    // resources, and the _data column is then read from that Uri.
                    Uri contentUri = ContentUris.WithAppendedId(Uri.Parse(Android.App.Application.Context.Resources.GetString(Resource.String.download_content_path)), downloadId);
                    return getDataColumn(context, contentUri, null, null);
                }
                else if (isMediaDocument(uri))
                {
                    string docId = DocumentsContract.GetDocumentId(uri);
                    string[] split = docId.Split(':');
                    if (split.Length >= 1)
                    {
                        string type = split[0];
                        Uri contentUri = null;
                        // The type test is case-sensitive and maps only image, video and audio to
                        // a MediaStore table; any other type leaves contentUri null.
                        if ("image" .Equals(type))
                        {
                            contentUri = MediaStore.Images.Media.ExternalContentUri;
                        }
                        else if ("video".Equals(type))
                        {
                            contentUri = MediaStore.Video.Media.ExternalContentUri;
                        }
                        else if ("audio".Equals(type))
                        {
                            contentUri = MediaStore.Audio.Media.ExternalContentUri;
                        }

                        string selection = "_id=?";
                        // split[1] is the row ID within the chosen table, for example "57" from
                        // "image:57".
                        string[] selectionArgs = new string[] { split[1] };

                        return getDataColumn(context, contentUri, selection, selectionArgs);
                    }
                    return null;
                }
            }
            else
            {
                // Non-document Uris: content Uris are resolved by authority, and file Uris already
                // hold the path.
                if ("content".Equals(uri.Scheme, StringComparison.OrdinalIgnoreCase))
                {
                    if (isGooglePhotosUri(uri))
                        return uri.LastPathSegment;
                    else
                        return getDataColumn(context, uri, null, null);
                }
                else if ("file".Equals(uri.Scheme,StringComparison.OrdinalIgnoreCase))
                {
                    return uri.Path;
                }
            }
            return null;
         }

        /// <summary>
        /// Queries only the _data column and returns its value from the first row, or null when
        /// there is no cursor or no row. The finally block closes the cursor even when the query
        /// throws, and the exception still reaches the caller.
        /// </summary>
        public static string getDataColumn(Context context, Uri uri, string selection, string[] selectionArgs)
        {
            ICursor cursor = null;
            string column =  "_data";
            string[] projection = { column };

            try
            {
                cursor = context.ContentResolver.Query(uri, projection, selection, selectionArgs, null);
                if (cursor != null && cursor.MoveToFirst())
                {
                    int index = cursor.GetColumnIndexOrThrow(column);
                    return cursor.GetString(index);
                }
            }finally
            {
                if (cursor != null)
                    cursor.Close();
            }
            return null;
        }

        /// <summary>
        /// A null authority makes Equals return false, so the Uri is not matched to this provider.
        /// </summary>
        public static bool isExternalStorageDocument(Uri uri)
        {
            return ExternalStorageDocument.Equals(uri.Authority);
        }

        public static bool isDownloadsDocument(Uri uri)
        {
            return DownloadsDocument.Equals(uri.Authority);
        }

        public static bool isMediaDocument(Uri uri)
        {
            return MediaDocument.Equals(uri.Authority);
        }

        public static bool isGooglePhotosUri(Android.Net.Uri uri)
        {
            return GooglePhotosUri.Equals(uri.Authority);
        }




    }
}
