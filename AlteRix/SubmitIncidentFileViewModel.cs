/*
 * Defines ImageData, the in-memory form of one attachment (file bytes, name, MIME type, extension,
 * title, URL) that the media upload reads. SetMimeTypeForExtension fills Mime from a file
 * extension. SubmitIncidentFileViewModel is a plain set of properties describing a file linked to
 * an incident.
 */
using System;
using System.IO;
using System.Linq;
using AlteRix.Models;
using AlteRix.Services;

namespace AlteRix
{
    public class ImageData
    {
        public string Name { get; set; }
        public byte[] Stream { get; set; }
        public string Mime { get; set; }
        public string Extension { get; set; }
        public string Title { get; set; }
       
        public string Url { get; set; }
       

        public void SetMimeTypeForExtension(string extensionStr)
        {
            string mimeType = string.Empty;
            string extension = string.Empty;

            // Every dot is removed, not just a leading one: ".jpg" becomes "jpg", and "tar.gz"
            // becomes "targz".
            if (extensionStr.Contains("."))
            {
                extension = extensionStr.Replace(".", "");
            }
            else
            {
                extension = extensionStr;
            }

            // Matching ignores case, so "JPG", "Png", "mov" and "mp4" are all recognised.
            if (extension.Equals("jpeg", StringComparison.OrdinalIgnoreCase) || extension.Equals("jpg", StringComparison.OrdinalIgnoreCase))
            {
                mimeType = "image/jpeg";
            }
            else if (extension.Equals("png", StringComparison.OrdinalIgnoreCase))
            {
                mimeType = "image/png";
            }
            else if (extension.Equals("MOV", StringComparison.OrdinalIgnoreCase))
            {
                mimeType = "video/quicktime";
            }
            else if (extension.Equals("MP4", StringComparison.OrdinalIgnoreCase))
            {
                mimeType = "video/mp4";
            }


            // Mime is always overwritten; an unrecognised extension sets it to an empty string.
            Mime = mimeType;
        }
    }


    public class SubmitIncidentFileViewModel
    {
        public int IncidentId { get; set; }
        public string ContentType { get; set; }
        public string FileName { get; set; }
        public string Title { get; set; }
        public string FilePath { get; set; }
        public bool IsEntropyUpdate { get; set; }
    }
}
