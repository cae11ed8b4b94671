/*
 * Checks selected files against a byte limit and classifies extensions as video. A check returns a
 * string: empty when the file is acceptable, otherwise a localized message for display.
 * checkIfFileSizeisMoreThanLimit resolves each picked URI to a file path and passes it to
 * IsFileSizeExceeded.
 */
using System;
using Android.Content;
using AlteRix;

namespace SYDALIX.Utility
{
    public static class FileSizeHelper
    {
        public static string IsFileSizeExceeded(Java.IO.File fileAttribute, long FileSize = 0)
        {
            try
            {
                // A limit of 0 selects the default of 20971520 bytes. The loop below divides by
                // 1024 while the value exceeds 1024: 20971520 becomes 20480 and then 20, with
                // order 2, so the message shows "20.0 MB".
                long maximumfilesizedefault = FileSize == 0 ? 20971520L : FileSize;
                float sizeLimit = Convert.ToSingle(maximumfilesizedefault);
                int order = 0;
                while (sizeLimit > 1024)
                {
                    sizeLimit = (float)(sizeLimit / 1024.0);
                    order++;
                }
                String[] sizeSuffixes = { "bytes", "KB", "MB", "GB", "TB", "PB", "EB", "ZB", "YB" };
                long fileSize = 0;
                fileSize = fileAttribute.Length();

                // An empty file returns the general error rather than passing, as does any
                // exception raised during the check.
                if (fileSize == 0)
                {

                    return DisplayStrings.Common.GeneralError.Localised();
                }
                else if (fileSize > maximumfilesizedefault)
                {
                    string sizeValidationLimit = string.Format("{0:N1} {1}", sizeLimit, sizeSuffixes[order]);
                    return string.Format(DisplayStrings.Common.ExceededFileSize.Localised(), sizeValidationLimit);
                }
                else
                {
                    return "";
                }
            }
            catch (System.Exception)
            {

                return DisplayStrings.Common.GeneralError.Localised();
            }
        }

        public static bool IsVideoFileExtension(string extension)
        {
            // Matching uses Contains and is case-sensitive, so "MP4" is not matched, while any
            // string that contains one of these fragments, such as ".mpeg", is.
            if (extension.Contains("mp4") || extension.Contains("mov") || extension.Contains("flv") || extension.Contains("m4a") || extension.Contains("3gp") || extension.Contains("asf") || extension.Contains("avi") || extension.Contains("m4u") || extension.Contains("m4v") || extension.Contains("wmv") || extension.Contains("mpe") || extension.Contains("mpeg") || extension.Contains("mpg") || extension.Contains("mpg4") || extension.Contains("mkv") || extension.Contains("webm"))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public static String checkIfFileSizeisMoreThanLimit(long FileSize, Intent data, Context context)
        {
            var errorMessage = "";


            var clipData = data.ClipData;

            // When several files are picked, ClipData holds them all, and the first file that
            // fails stops the loop and its message is returned.
            if (clipData != null)
            {
                for (int i = 0; i < clipData.ItemCount; i++)
                {
                    var selectedfile = clipData.GetItemAt(i);
                    var Uri = selectedfile.Uri;
                    errorMessage = IsFileSizeExceeded(new Java.IO.File(SYDALIX.Views.FileUtils.getPath(context, Uri)), FileSize);
                    if (!string.IsNullOrEmpty(
                     errorMessage)) break;
                }
                return errorMessage;
            }
            else
            {
                var selectedfile = data.Data;

                var Uri = selectedfile;
                errorMessage = IsFileSizeExceeded(new Java.IO.File(SYDALIX.Views.FileUtils.getPath(context, Uri)), FileSize);
                return string.IsNullOrEmpty(
                    errorMessage) ? errorMessage : errorMessage;
            }
        }
    }
}
