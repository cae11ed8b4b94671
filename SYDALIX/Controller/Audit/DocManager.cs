using System.IO;
using Android.Content;
using AlteRix;

namespace SYDALIX.Controller.Audit
{
    /// <summary>
    /// Keeps downloaded reference documents in the app's attachments folder, one folder per record.
    /// </summary>
    public class DocManager
    {
        private readonly Context context;

        public DocManager(Context context)
        {
            this.context = context;
        }

        /// <summary>
        /// Saves the document's bytes under its name in the record's folder and returns the saved file.
        /// </summary>
        public Java.IO.File ReceiveAttachment(byte[] data, string fileName, string recordId)
        {
            // A null recordId places the file directly in the attachments folder. CreateDirectory
            // does nothing when the folder already exists.
            var folder = Path.Combine(context.GetExternalFilesDir(null).AbsolutePath, Constants.AttachmentsLocDir, recordId ?? string.Empty);
            Directory.CreateDirectory(folder);
            // GetFileName keeps only the last path segment, so "a/b.pdf" is saved as "b.pdf"
            // inside the record folder. A file with the same name is overwritten.
            var filePath = Path.Combine(folder, Path.GetFileName(string.IsNullOrEmpty(fileName) ? "Docs" : fileName));
            // Null data writes an empty file.
            System.IO.File.WriteAllBytes(filePath, data ?? new byte[0]);
            return new Java.IO.File(filePath);
        }
    }
}
