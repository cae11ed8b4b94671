/*
 * Turns a picker or share intent into a list of attachment records. getUrisFromIntent clears
 * FileReferences, pulls one or more content URIs from the intent's data, clip data or stream
 * extras, and passes each one to GetFileDetails. That method works out a name, an extension and a
 * formatted size, and copies the content into the app's external files folder, under the record id
 * or a temporary folder. It then appends an AuditDetailAttachments entry. The size checks compare
 * the file against the view model's limit and report an overflow through AlertFileReferenceAction
 * or through a returned message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Android.Content;
using Android.Database;
using Java.IO;
using AlteRix;

namespace SYDALIX
{
    public class DocumentPicker
    {
        readonly Context _context;
        public Action<List<AuditDetailAttachments>> selectedFilesAction;
        /// <summary>
        /// Receives the localised over-limit warning raised by GetFileSize; if it is null, the
        /// warning is not shown.
        /// </summary>
        public Action<string> AlertFileReferenceAction;
        private AuditReferenceModel ViewModel;
        /// <summary>
        /// Because this field is static, every instance shares it. It is set on each copy to the
        /// attachments folder of the current record.
        /// </summary>
        public static string folderPath = "";
        /// <summary>
        /// The same list is reused between calls: getUrisFromIntent clears it and returns it again,
        /// so a caller holding an earlier result sees that result change.
        /// </summary>
        public List<AuditDetailAttachments> FileReferences = new List<AuditDetailAttachments>();
        public DocumentPicker(Context context, AuditReferenceModel viewModel)
        {
            _context = context;
            ViewModel = viewModel;

        }

        /// <summary>
        /// Data is checked before clip data, and clip data before the stream extras, so only the
        /// first source present is read; an intent with both Data and ClipData yields only the Data
        /// file.
        /// </summary>
        public List<AuditDetailAttachments> getUrisFromIntent(Intent intent)
        {
            if(FileReferences != null)
            {
                FileReferences.Clear();
            }

            if (intent.Data != null)
            {
                var file = Views.FileUtils.getFile(_context, intent.Data);
                GetFileDetails(file, intent.Data);
            }
            else if (intent.ClipData != null)
            {
                for (int i = 0; i < intent.ClipData.ItemCount; i++)
                {
                    var uri = intent.ClipData.GetItemAt(i).Uri;
                    var file = Views.FileUtils.getFile(_context, uri);
                    GetFileDetails(file, uri);
                }
            }
            else if (intent.Action == null)
            {
                if (intent.HasExtra(Intent.ExtraStream))
                {
                    var uri = intent.GetParcelableExtra(Intent.ExtraStream) as Android.Net.Uri;
                    var file = Views.FileUtils.getFile(_context, uri);
                    if (uri != null)
                    {
                        GetFileDetails(file, uri);
                    }
                }
            }
            else if (intent.Action.Equals(Intent.ActionSend))
            {
                if (intent.HasExtra(Intent.ExtraStream))
                {
                    var uri = intent.GetParcelableExtra(Intent.ExtraStream) as Android.Net.Uri;
                    var file = Views.FileUtils.getFile(_context, uri);
                    if (uri != null)
                    {
                        GetFileDetails(file, uri);
                    }
                }
            }
            else if (intent.Action.Equals(Intent.ActionSendMultiple) && intent.HasExtra(Intent.ExtraStream))
            {
                var list = intent.GetParcelableArrayListExtra(Intent.ExtraStream);
                if (list != null)
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        var uri = list[i] as Android.Net.Uri;
                        var file = Views.FileUtils.getFile(_context, uri);
                        GetFileDetails(file, uri);
                    }
                }
            }
            return FileReferences;
        }

        /// <summary>
        /// Reads the file one byte at a time into an in-memory buffer; any exception leaves the
        /// result null.
        /// </summary>
        private byte[] GetFileData(Java.IO.File file)
        {
            byte[] bFile = null;
            try
            {
                FileInputStream fileInputStream = new FileInputStream(file);
                ByteArrayOutputStream byteArrayOutputStream = new ByteArrayOutputStream();
                int i = fileInputStream.Read();
                while (i != -1)
                {
                    byteArrayOutputStream.Write(i);
                    i = fileInputStream.Read();
                }
                bFile = byteArrayOutputStream.ToByteArray();
            }
            catch (Exception ex)
            {
            }
            return bFile;
        }

        /// <summary>
        /// Falls back to the File's own name when the content resolver gives no display name.
        /// </summary>
        void GetFileDetails(Java.IO.File file, Android.Net.Uri uri)
        {
            string fileName = SYDALIX.Views.FileUtils.getfileName(_context, uri);
            if (string.IsNullOrEmpty(fileName))
            {
                fileName = file.Name;
            }

            long _fileSize = 0;

            try
            {
                // A missing or non-numeric size column leaves 0. GetFileSize then relies only on
                // the File's own length.
                _fileSize = long.Parse(GetFileSize(uri));
            }
            catch(Exception ex)
            {

            }


            // This check only raises an alert; the file is still copied and added below.
            string fileSize = GetFileSize(file, _fileSize);

            string fileExtenstion = SYDALIX.Views.FileUtils.getfileExtension(_context, uri);

            // Appends the extension when the name lacks it, so "report" with "pdf" becomes
            // "report.pdf"; an empty extension always matches, so nothing is added.
            if (!fileName.EndsWith(fileExtenstion))
            {
                fileName = fileName + "." + fileExtenstion;
            }

            #region CheckDir
            string path = ((Java.IO.File)Android.App.Application.Context.GetExternalFilesDir(null)).ToString();
            // GetFileName strips any directory parts that the name carries.
            string fileName2 = System.IO.Path.GetFileName(fileName ?? "");
            // Record id 0 selects the temporary attachments folder; any other id names the folder,
            // so 42 gives a folder called "42".
            string attachmentName = ViewModel.RecordId == 0 ? Constants.RecordTempAttachmentsDir : string.Format("{0}", ViewModel.RecordId);
            string destinationPath = "";
            try
            {
                folderPath = System.IO.Path.Combine(path, Constants.AttachmentsLocDir, attachmentName);
                destinationPath = System.IO.Path.Combine(path, Constants.AttachmentsLocDir, attachmentName, fileName2);
                Java.IO.File folder = new Java.IO.File(folderPath);
                if (!folder.Exists())
                {
                    folder.Mkdirs();
                }

                Java.IO.File destinationFile = new Java.IO.File(destinationPath);
                // Canonical paths resolve ".." segments and links, and the destination must sit
                // strictly inside the folder; a name that escapes it throws, and the catch below
                // drops the file.
                if (!destinationFile.CanonicalPath.StartsWith(folder.CanonicalPath + Java.IO.File.Separator, StringComparison.Ordinal))
                {
                    throw new System.IO.IOException("Invalid attachment file name.");
                }

                // The whole content is buffered in memory before the write, so the copy needs as
                // much memory as the file is large.
                Stream input = _context.ContentResolver.OpenInputStream(uri);
                byte[] inputContent;
                using (var memoryStream = new MemoryStream())
                {
                    input.CopyTo(memoryStream);
                    inputContent = memoryStream.ToArray();
                }
                FileOutputStream outputStream = new FileOutputStream(destinationFile);

                outputStream.Write(inputContent);
                outputStream.Flush();
                outputStream.Close();
            }
            catch (Exception ex)
            {
                // A failure in folder creation, in the path check or in the copy returns without
                // adding a record, so that file is absent from the returned list.
                return;
            }
            #endregion

            // FilePath keeps the original File path, FileUrl points at the copy in the app folder
            // and DocPath at that folder.
            AuditDetailAttachments model = new AuditDetailAttachments
            {
                Type = "File",
                FileName = fileName,
                Title = System.IO.Path.GetFileNameWithoutExtension(fileName),
                FileSize = fileSize,
                FilePath = file.Path,
                DocPath = folderPath,
                FileExtension = fileExtenstion,
                FileUrl = destinationPath,
                Detail = new AuditReferencesResponseModel
                {
                    FileSize = fileSize,
                    FileName = fileName,
                },
                IsOffline = true,
                IsCopiedToAppFolder = true,
                QuestionId = ViewModel.QuestionId,
            };

            FileReferences.Add(model);
        }



        /// <summary>
        /// Reads the provider's _size column from the first row; the string stays empty when the
        /// resolver or the cursor is null.
        /// </summary>
        public string GetFileSize(Android.Net.Uri uri)
        {
            string fileSize = "";
            if (_context.ContentResolver != null)
            {
                ICursor cursor = _context.ContentResolver.Query(uri, null, null, null, null);
                if (cursor != null)
                {
                    cursor.MoveToFirst();
                    int index = cursor.GetColumnIndex("_size");
                    fileSize = cursor.GetString(index);
                    cursor.Close();
                }
            }
            return fileSize;
        }


        /// <summary>
        /// Scales the limit and the size by 1024 until each is at most 1024, then compares the unit
        /// index first and the scaled value second. A limit of 3,145,728 bytes becomes 3 at index
        /// 2, and a 2,500,000-byte file becomes about 2.38 at index 2, so there is no alert and
        /// "2.38 MB" is returned.
        /// </summary>
        public string GetFileSize(Java.IO.File fileAttribute, long mFileSize = 0)
        {
            try
            {
                // A limit of 0 from the view model is replaced by the built-in default.
                float filesizemax = System.Convert.ToSingle(ViewModel.GetFileSizeInBytes() == 0 ? 20971520: ViewModel.GetFileSizeInBytes());
                var suffixIndex = 0;
                while (filesizemax > 1024)
                {
                    filesizemax = (float)(filesizemax / 1024);
                    suffixIndex++;
                }

                long _fileSize = fileAttribute.Length();
                // A zero length from the File falls back to the size passed in from the resolver.
                if (_fileSize == 0 && mFileSize != 0)
                    _fileSize = mFileSize;
                float filesize = _fileSize;
                var suffixIndex2 = 0;
                string[] suffix = { "bytes", "KB", "MB", "GB", "TB", "PB", "EB", "ZB", "YB" };
                while (filesize > 1024)
                {
                    filesize = (float)(filesize / 1024);
                    suffixIndex2++;
                }
                if (suffixIndex2 > suffixIndex || (suffixIndex2 == suffixIndex && filesize > filesizemax))
                {
                    string maxSizeValue = string.Format("{0:N1} {1}", filesizemax, suffix[suffixIndex]);
                    string exceedsMaxSizeWarningMessage = string.Format( StringExtensionClass.Localised(DisplayStrings.Common.ExceededFileSize), maxSizeValue);
                    this.AlertFileReferenceAction?.Invoke(exceedsMaxSizeWarningMessage);
                }

                return string.Format("{0:N2} {1}", filesize, suffix[suffixIndex2]);
            }
            catch(Exception ex)
            {
                // Any exception yields an empty size string and no alert.
                return "";
            }
        }

        /// <summary>
        /// Uses the same comparison as GetFileSize, but only on the File's own length. It returns
        /// the localised warning when the file is over the limit, and an empty string otherwise or
        /// on error.
        /// </summary>
        public string IsFileSizeExceeded(Java.IO.File fileAttribute)
        {
            try
            {
                float filesizemax = System.Convert.ToSingle(ViewModel.GetFileSizeInBytes() == 0 ? 20971520 :  ViewModel.GetFileSizeInBytes());
                var suffixIndex = 0;
                while (filesizemax > 1024)
                {
                    filesizemax = (float)(filesizemax / 1024);
                    suffixIndex++;
                }

                float filesize = fileAttribute.Length();
                var suffixIndex2 = 0;
                string[] suffix = { "bytes", "KB", "MB", "GB", "TB", "PB", "EB", "ZB", "YB" };
                while (filesize > 1024)
                {
                    filesize = (float)(filesize / 1024);
                    suffixIndex2++;
                }
                if (suffixIndex2 > suffixIndex || (suffixIndex2 == suffixIndex && filesize > filesizemax))
                {
                    string maxSizeValue = string.Format("{0:N1} {1}", filesizemax, suffix[suffixIndex]);
                    string exceedsMaxSizeWarningMessage = string.Format(StringExtensionClass.Localised(DisplayStrings.Common.ExceededFileSize), maxSizeValue);
                    return exceedsMaxSizeWarningMessage;
                }
                return "";
            }
            catch (Exception ex)
            {
                return "";
            }
        }
    }
}
