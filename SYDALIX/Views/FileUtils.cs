using System;
using Android.Content;
using Android.Database;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Text;
using Android.Webkit;
using Java.IO;

namespace SYDALIX.Views
{
    public class FileUtils
    {
        /// <summary>
        /// When true, getDataColumn dumps the cursor rows before reading the column.
        /// </summary>
        private static bool DEBUG = false;
         
        /// <summary>
        /// The constructor is private because every member is static.
        /// </summary>
        FileUtils()
        {
        }

        /** URI is a file. */
        public static bool isLocal(string url)
        {
            if (url != null && !url.StartsWith("http://") && !url.StartsWith("https://"))
            {
                return true;
            }
            return false;
        }

        /**
         * @param uri The Uri to check.
         * @return Whether the Uri authority is ExternalStorageProvider.
         */
        public static bool isExternalStorageDocument(Android.Net.Uri uri)
        {
            return "com.android.externalstorage.documents".Equals(uri.Authority);
        }

        /**
         * @param uri The Uri to check.
         * @return Whether the Uri authority is DownloadsProvider.
         */
        public static bool isDownloadsDocument(Android.Net.Uri uri)
        {
            return "com.android.providers.downloads.documents".Equals(uri.Authority);
        }

        /**
         * @param uri The Uri to check.
         * @return Whether the Uri authority is MediaProvider.
         */
        public static bool isMediaDocument(Android.Net.Uri uri)
        {
            return "com.android.providers.media.documents".Equals(uri.Authority);
        }

        /**
         * @param uri The Uri to check.
         * @return Whether the Uri authority is Google Photos.
         */
        public static bool isGooglePhotosUri(Android.Net.Uri uri)
        {
            return "com.google.android.apps.photos.content".Equals(uri.Authority);
        }

        public static bool isGoogleDrivePhotos(Android.Net.Uri uri)
        {
            return "com.google.android.apps.docs.storage".Equals(uri.Authority) || "com.google.android.apps.docs.storage.legacy".Equals(uri.Authority);
        }

        /**
         * Get the value of the data column for this Uri. This is useful for
         * MediaStore Uris, and other file-based ContentProviders.
         *
         * @param context The context.
         * @param uri The Uri to query.
         * @param selection (Optional) Filter used in the query.
         * @param selectionArgs (Optional) Selection arguments used in the query.
         * @return The value of the _data column, which is typically a file path.
         */
        public static string getDataColumn(Context context, Android.Net.Uri uri, string selection, string[] selectionArgs)
        {
            ICursor cursor = null;
            string column = "_data";
            string[] projection = {
            column
    };
            // Queries only the _data column and returns its value from the first row, or null when
            // there is no cursor or no row; the finally block closes the cursor even when
            // GetColumnIndexOrThrow throws.
            try
            {
                cursor = context.ContentResolver.Query(uri, projection, selection, selectionArgs, null);
                if (cursor != null && cursor.MoveToFirst())
                {
                    if (DEBUG)
                        DatabaseUtils.DumpCursor(cursor);
                    int index = cursor.GetColumnIndexOrThrow(column);
                    return cursor.GetString(index);
                }
            }
            finally
            {
                if (cursor != null)
                    cursor.Close();
            }
            return null;
        }

        /**
         * Get a file path from a Uri. This will get the the path for Storage Access
         * Framework Documents, as well as the _data field for the MediaStore and
         * other file-based ContentProviders.<br>
         * <br>
         * Callers should check whether the path is local before assuming it
         * represents a local file.
         *
         * @param context The context.
         * @param uri The Uri to query.
         * @see #isLocal(String)
         * @see #getFile(Context, Uri)
         */
        public static string getPath(Context context, Android.Net.Uri uri)
        {
            // DocumentsContract exists from API level 19; on older devices, or for non-document
            // Uris, control goes straight to the scheme checks.
            if ((int)Build.VERSION.SdkInt >= 19 && DocumentsContract.IsDocumentUri(context, uri))
            {
                if (isExternalStorageDocument(uri))
                {
                    var docId = DocumentsContract.GetDocumentId(uri);
                    // External storage document ids have the form volume:relativePath;
                    // primary:DCIM/a.jpg gives the external storage directory plus /DCIM/a.jpg,
                    // while any other volume reaches the GetDocumentId return at the end.
                    var split = docId.Split(":");
                    var type = split[0];
                    if ("primary".Equals(type))
                    {
                        return Android.OS.Environment.ExternalStorageDirectory + "/" + split[1];
                    }
                }
                else if (isDownloadsDocument(uri))
                {

                    // On API 23 and above the display name is tried first and joined to the
                    // Download folder, e.g. report.pdf gives the external storage directory plus
                    // /Download/report.pdf.
                    if ((int)Build.VERSION.SdkInt >= 23)
                    {

                        ICursor cursor = null;
                        try
                        {
                            cursor = context.ContentResolver.Query(uri, new string[] { IOpenableColumns.DisplayName }, null, null, null);
                            if (cursor != null && cursor.MoveToFirst())
                            {
                                String fileName = cursor.GetString(0);
                                String path1 = Android.OS.Environment.ExternalStorageDirectory + "/Download/" + fileName;
                                if (!TextUtils.IsEmpty(path1))
                                {
                                    return path1;
                                }
                            }
                        }
                        finally
                        {
                            if (cursor != null)
                                cursor.Close();
                        }

                        // Without a display name the document id is used: a raw: id carries a path
                        // after the prefix, and a numeric id is appended to each downloads content
                        // Uri in turn until one yields a _data value.
                        var id = DocumentsContract.GetDocumentId(uri);
                        var contentUriPrefixesToTry = new string[]{
                                    "content://downloads/public_downloads",
                                    "content://downloads/my_downloads",
                                    "content://downloads/all_downloads"
                                };

                        if (id.StartsWith("raw:"))
                        {
                            return id.Replace("raw:", "");
                        }

                        foreach (string contentUriPrefix in contentUriPrefixesToTry)
                        {
                            try
                            {
                                var contentUri = ContentUris.WithAppendedId(Android.Net.Uri.Parse(contentUriPrefix), long.Parse(id));
                                // A failing query for one prefix is swallowed so the next prefix
                                // is tried; if all three fail, control reaches the GetDocumentId
                                // return at the end.
                                try
                                {
                                    var path = getDataColumn(context, contentUri, null, null);
                                    if (path != null)
                                    {
                                        return path;
                                    }
                                }
                                catch (Exception exc)
                                {

                                }

                            }
                            catch (FormatException /*e*/)
                            {
                                // long.Parse throws FormatException for a non-numeric id, which
                                // ends the search and returns a path built from uri.Path.
                                return uri.Path.Replace("^/document/raw:", "").Replace("^raw:", "");
                            }
                        }

                    }
                    else
                    {
                        // Below API 23 only public_downloads is tried, with the same raw: and
                        // non-numeric id handling.
                        var id = DocumentsContract.GetDocumentId(uri);

                        if (id.StartsWith("raw:"))
                        {
                            return id.Replace("raw:", "");
                        }
                        try
                        {
                            Android.Net.Uri contentUri = ContentUris.WithAppendedId(Android.Net.Uri.Parse("content://downloads/public_downloads"), long.Parse(id));
                            try
                            {
                                var path = getDataColumn(context, contentUri, null, null);
                                if (path != null)
                                {
                                    return path;
                                }
                            }
                            catch (Exception exc)
                            {

                            }
                        }
                        catch (FormatException /*e*/)
                        {
                            return uri.Path.Replace("^/document/raw:", "").Replace("^raw:", "");
                        }
                        }
                    }


                else if (isMediaDocument(uri))
                {
                    // Media document ids have the form type:number; e.g. image:42 selects the
                    // MediaStore images table and queries it for _id 42.
                    var docId = DocumentsContract.GetDocumentId(uri);
                    var split = docId.Split(":");
                    var type = split[0];

                    Android.Net.Uri contentUri = null;
                    if ("image".Equals(type))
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
                    else if ("document".Equals(type))
                    {
                        // The document type returns the Uri path without any query.
                        return uri.Path;
                    }

                    var selection = "_id=?";
                    var selectionArgs = new string[] {
                            split[1]
        };

                    return getDataColumn(context, contentUri, selection, selectionArgs);
                }
            }
            else if ("content".Equals(uri.Scheme))
            {
                // Google Photos content Uris return their last path segment instead of being
                // queried.
                if (isGooglePhotosUri(uri))
                {
                    return uri.LastPathSegment;
                }
                return getDataColumn(context, uri, null, null);
            }
            else if ("file".Equals(uri.Scheme))
            {
                return uri.Path;
            }

            // Reached by document Uris that no branch resolved and by Uris with any other scheme;
            // returns the document id itself.
            return DocumentsContract.GetDocumentId(uri);


        }
        /// <summary>
        /// Maps the ContentResolver's MIME type to an extension through MimeTypeMap, which returns
        /// it without a leading dot (e.g. pdf) or null for an unknown type. On API 24 and above the
        /// two MIME types checked are mapped to .pub, the only result here with a dot.
        /// </summary>
        public static string getfileExtension(Context context, Android.Net.Uri uri)
        {
            string file_type;
            var cr = context.ContentResolver;
            var mime = MimeTypeMap.Singleton;
            if ((int)Build.VERSION.SdkInt >= 24)
            {
                if ("application/x-tika-msoffice".Equals(cr.GetType(uri)) || "application/octet-stream".Equals(cr.GetType(uri)))
                {
                    file_type = ".pub";
                }
                else
                {
                    file_type = mime.GetExtensionFromMimeType(cr.GetType(uri));
                }
            }
            else
            {
                file_type = mime.GetExtensionFromMimeType(cr.GetType(uri));
            }
            return file_type;
        }
        /// <summary>
        /// Reads the display name column from the first row of an unprojected query; an empty
        /// string is returned when the query gives no cursor or anything throws.
        /// </summary>
        public static string getfileName(Context context, Android.Net.Uri uri)
        {
            var filename = "";
            try
            {
                ICursor mCursor = context.ContentResolver.Query(uri, null, null, null, null);
                if (mCursor != null)
                {
                    mCursor.MoveToFirst();

                    int mIndex = mCursor.GetColumnIndex(IOpenableColumns.DisplayName);
                    filename = mCursor.GetString(mIndex);
                    mCursor.Close();
                    return filename;
                }
                else
                {
                    return filename;
                }
            }
            catch (Exception ex)
            {
                return filename;
            }

        }
        public static File getFile(Context context, Android.Net.Uri uri)
        {
            if (uri != null)
            {
                string path = getPath(context, uri);
                if (path != null && isLocal(path))
                {
                    return new File(path);
                }
            }
            return null;
        }
    }
}
