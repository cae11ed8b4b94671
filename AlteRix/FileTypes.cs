using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace AlteRix
{
    /// <summary>
    /// Checks of the files a user attaches: allowed types (<see cref="FileTypesValue"/>) and size
    /// </summary>
    public static class FileTypes
    {
        /// <summary>
        /// Largest file that may be attached, in bytes
        /// </summary>
        public const long MaxFileSizeInBytes = 10 * 1024 * 1024;

        static readonly string[] AllowedTypes =
        {
            FileTypesValue.pdf, FileTypesValue.png, FileTypesValue.jpg, FileTypesValue.jpeg, FileTypesValue.doc,
            FileTypesValue.docx, FileTypesValue.xls, FileTypesValue.xlsx, FileTypesValue.gif, FileTypesValue.zip,
            FileTypesValue.txt, FileTypesValue.bmp, FileTypesValue.ppt, FileTypesValue.pptx
        };

        static readonly Dictionary<string, string> MimeTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "application/pdf", "pdf" },
            { "image/png", "png" },
            { "image/jpeg", "jpg" },
            { "image/gif", "gif" },
            { "image/bmp", "bmp" },
            { "application/msword", "doc" },
            { "application/vnd.openxmlformats-officedocument.wordprocessingml.document", "docx" },
            { "application/vnd.ms-excel", "xls" },
            { "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", "xlsx" },
            { "application/vnd.ms-powerpoint", "ppt" },
            { "application/vnd.openxmlformats-officedocument.presentationml.presentation", "pptx" },
            { "text/plain", "txt" },
            { "application/zip", "zip" }
        };

        /// <summary>
        /// The file type (extension without dot, lower case) of an extension, a file name or a MIME type
        /// </summary>
        public static string GetFileTypes(string type)
        {
            if (string.IsNullOrWhiteSpace(type))
            {
                // The empty result is not in AllowedTypes, so the check fails.
                return "";
            }
            type = type.Trim();
            // Look up MIME types before splitting on dots, or a type like the wordprocessingml one
            // would come out as "document".
            if (MimeTypes.TryGetValue(type, out var extension))
            {
                return extension;
            }
            // A file name keeps only its last extension, so "report.tar.PDF" gives "pdf". A
            // trailing dot gives "", which is not allowed.
            return type.Contains(".") ? type.Split('.').Last().ToLowerInvariant() : type.ToLowerInvariant();
        }

        /// <summary>
        /// Whether a file of this extension may be attached
        /// </summary>
        public static bool CheckValidFileType(string extension)
        {
            var type = GetFileTypes(extension);
            return AllowedTypes.Any(x => string.Equals(x, type, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Whether a file of this size ("12.34 KB", "2.00 MB", or a number of bytes) may be attached
        /// </summary>
        public static bool CheckValidFileSize(string size)
        {
            if (string.IsNullOrWhiteSpace(size))
            {
                return false;
            }
            var parts = size.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // Try the invariant culture first so "12.34" parses the same on every machine. Fall
            // back to the current culture only if that fails.
            if (!double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var number)
                && !double.TryParse(parts[0], NumberStyles.Any, CultureInfo.CurrentCulture, out number))
            {
                return false;
            }
            var units = new[] { "BYTES", "KB", "MB", "GB", "TB", "PB", "EB", "ZB", "YB" };
            // A bare number counts as bytes. An unknown unit returns -1 and is rejected.
            var unit = parts.Length > 1 ? Array.IndexOf(units, parts[1].ToUpperInvariant()) : 0;
            if (unit < 0)
            {
                return false;
            }
            // The unit's index is the power of 1024. For example, "2.00 MB" is 2 × 1024² =
            // 2,097,152 bytes, within the 10,485,760 limit.
            return number * Math.Pow(1024, unit) <= MaxFileSizeInBytes;
        }
    }
}
