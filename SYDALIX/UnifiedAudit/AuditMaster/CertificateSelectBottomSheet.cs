/*
 * Presents a bottom sheet with three ways to pick an attachment (camera, gallery, file manager)
 * and reports the outcome through public delegates. When the view is created, the sheet requests
 * storage and camera permissions. Each button then checks its permission through
 * Plugin.Permissions before starting a system intent tagged with its own request code.
 * OnActivityResult uses that code to read the returned image or file, derives a name and
 * extension, and validates type and size with AlteRix.FileTypes. It then hands a filled
 * AuditDetailAttachments plus pos to action, an error code to erroraction, or null to cancle.
 * Content-resolver helpers supply the path, display name, size and bytes used along the way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Google.Android.Material.BottomSheet;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using static Android.Views.View;
using static AlteRix.DisplayStrings;
using static AlteRix.DisplayStrings.Common;
using DialogOnShowListener = Android.Content.IDialogInterfaceOnShowListener;


namespace SYDALIX.UnifiedAudit.AuditMaster
{
    /// <summary>
    /// The sheet builds one AuditDetailAttachments per successful result, and the host receives it
    /// only through the callbacks. The host must assign action, cancle, erroraction and
    /// OnCancelBottomSheet before the sheet is used, because each is invoked without a null check.
    /// </summary>
    class CertificateSelectBottomSheet : BottomSheetDialogFragment
    {
        TextView captureButton, galaryButton, fileManagerTV, selectTV, cancelTV;

        /// <summary>
        /// A fresh object is created on every OK result, so an attachment already handed to action
        /// is not overwritten by a later pick.
        /// </summary>
        AlteRix.AuditDetailAttachments auditDetailAttachments;

        /// <summary>
        /// action receives pos and the completed attachment. cancle receives pos and null when the
        /// user backs out or an exception is caught while processing a result.
        /// </summary>
        public Action<int, AlteRix.AuditDetailAttachments> action, cancle;
        /// <summary>
        /// Receives 300 when the extension fails CheckValidFileType, 200 when no bytes were read,
        /// and 100 when CheckValidFileSize rejects the formatted size.
        /// </summary>
        public Action<int> erroraction;
        /// <summary>
        /// Passed back unchanged as the first argument of action and cancle, and never read or
        /// modified otherwise in this class.
        /// </summary>
        public int pos;
        public Action OnCancelBottomSheet;

        /// <summary>
        /// The three request codes are matched against requestCode in OnActivityResult to pick the
        /// branch that parses the returned Intent, so they must stay distinct.
        /// </summary>
        private const int REQUEST_IMAGE_CAPTURE = 1;
        private const int REQUEST_GALARY_CONTENT = 2;
        private const int REQUEST_FILE_MANGER = 3;

        /// <summary>
        /// Requested together from OnViewCreated with request code 0. The button handlers later
        /// check Camera or Storage status individually.
        /// </summary>
        readonly string[] permissionGroup = {
                                       Android.Manifest.Permission.ReadExternalStorage,
                                       Android.Manifest.Permission.WriteExternalStorage,
                                       Android.Manifest.Permission.Camera
                                    };

        /// <summary>
        /// Creates the fragment with an empty argument Bundle, since all configuration arrives
        /// through the public fields after construction.
        /// </summary>
        public static CertificateSelectBottomSheet newInstance()
        {
            var fragment = new CertificateSelectBottomSheet();
            var args = new Bundle();
            fragment.Arguments = args;
            return fragment;
        }


        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.item_certificate_option, container, false);
        }
        /// <summary>
        /// Finds the five text views, sets their text from localised strings and wires the click
        /// handlers. It then asks for every permission in permissionGroup as soon as the sheet
        /// appears.
        /// </summary>
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            captureButton = view.FindViewById<TextView>(Resource.Id.button_first);
            galaryButton = view.FindViewById<TextView>(Resource.Id.button_second);
            fileManagerTV = view.FindViewById<TextView>(Resource.Id.button_fileManager);
            selectTV = view.FindViewById<TextView>(Resource.Id.option_select_TV);
            cancelTV = view.FindViewById<TextView>(Resource.Id.button_cancel);
            captureButton.Text = AlteRix.StringExtensionClass.Localised(Common.OpenCamera);
            galaryButton.Text = AlteRix.StringExtensionClass.Localised(Common.OpenGallery);
            fileManagerTV.Text = AlteRix.StringExtensionClass.Localised(Common.OpenFileManager);
            selectTV.Text = AlteRix.StringExtensionClass.Localised(Common.Select);
            cancelTV.Text = AlteRix.StringExtensionClass.Localised(Common.Cancel);
             
            captureButton.Click += CaptureButton_Click;
            galaryButton.Click += GalaryButton_Click;
            fileManagerTV.Click += OpenFileManager_Click;
            cancelTV.Click += Cancel_Click;

            // The answer arrives in OnRequestPermissionsResult, which forwards it to both
            // permission libraries used by this class.
            RequestPermissions(permissionGroup, 0);

        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Initialises Xamarin.Essentials with the host Activity before any view is created.
            Xamarin.Essentials.Platform.Init(Activity, savedInstanceState);
        }

        /// <summary>
        /// Passes the permission result to Xamarin.Essentials, the base fragment and
        /// Plugin.Permissions, so that pending permission requests made through either library
        /// receive the answer.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);


        }

        /// <summary>
        /// Closes the sheet first, then notifies the host through OnCancelBottomSheet. The cancle
        /// delegate is not called on this path.
        /// </summary>
        void Cancel_Click(object sender, EventArgs e)
        {
            Dismiss();
            OnCancelBottomSheet();
        }

        /// <summary>
        /// Lets the host close the sheet without triggering any callback.
        /// </summary>
        public void DismissDialog()
        {
            Dismiss();
        }

        void GalaryButton_Click(object sender, EventArgs e)
        {
            OpenGalary();
        }

        void OpenFileManager_Click(object sender, EventArgs e)
        {
            OpenFileManager();
        }

        void CaptureButton_Click(object sender, EventArgs e)
        {
            dispatchTakePictureIntent();
        }


        /// <summary>
        /// This is async void because it awaits the permission check and is started from a click
        /// handler. If Camera status is anything other than Granted, a localised warning dialog is
        /// shown instead of opening the camera.
        /// </summary>
        async void dispatchTakePictureIntent()
        {
            var status = await PermissionsImplementation.Current.CheckPermissionStatusAsync(Permission.Camera);

            if (status == PermissionStatus.Granted)
            {
                // No output URI is supplied, so the camera app is expected to return a small
                // bitmap in the result extras under "data". The camera branch of OnActivityResult
                // reads that bitmap.
                Intent takePictureIntent = new Intent(Android.Provider.MediaStore.ActionImageCapture);
                try
                {
                    // A failure to start the camera activity is swallowed, so the sheet simply
                    // stays open with no callback.
                    StartActivityForResult(takePictureIntent, REQUEST_IMAGE_CAPTURE);
                }
                catch (Exception)
                { }
            }
            else
            {
                CommonFunctionality.alertDialogWithOkButtonShow(Context, AlteRix.StringExtensionClass.Localised(Common.Warning), AlteRix.StringExtensionClass.Localised(Common.CameraPermissionRequired), () => { });
            }
        }

        /// <summary>
        /// Any non-OK result leads to cancle(pos, null). Inside the OK path, each branch ends in
        /// exactly one of action, erroraction or cancle, except a camera result without extras,
        /// which only dismisses. A null data Intent on an OK result throws when dereferenced and is
        /// caught by the outer handler, which calls cancle and dismisses.
        /// </summary>
        public override void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            try
            {
                if (resultCode == (int)Result.Ok)
                {
                    Bitmap sourceBitmap = null;
                    auditDetailAttachments = new AlteRix.AuditDetailAttachments();
                    switch (requestCode)
                    {
                        case REQUEST_IMAGE_CAPTURE:
                            // For camera results, the bitmap is first inserted into MediaStore by
                            // GetImageUri. The resulting content URI then provides both a file
                            // path (through the "_data" column) and the bytes that are stored.
                            var extras = data.Extras;
                            if (extras != null)
                            {
                                sourceBitmap = (Bitmap)extras.Get("data");

                                try
                                {
                                    Android.Net.Uri uri = GetImageUri(this.Context, sourceBitmap);
                                    var contentUrl = GetRealPathFromURI(uri);
                                    var file = new Java.IO.File(contentUrl);
                                    var bytes = GetByteArrayFromURI(uri);
                                    var splitedName = file.AbsolutePath;

                                    // The name is the text after the last slash and the extension
                                    // is the text after the last dot. For example,
                                    // "/storage/Pictures/1699.jpg" gives the name "1699.jpg" and
                                    // the extension "jpg". A name without a dot yields the whole
                                    // name as its extension.
                                    var filename = splitedName.Substring(splitedName.LastIndexOf("/") + 1);
                                    var extesion = filename.Split(".").Last();
                                    var validFile = AlteRix.FileTypes.CheckValidFileType(extesion);
                                    if (validFile)
                                    {
                                        var data1 = bytes;
                                        if (data1 != null)
                                        {
                                            // The byte count is first formatted by
                                            // GetFileSize(int), such as "1.50 KB", and that string
                                            // is what CheckValidFileSize judges.
                                            var validfilesize = AlteRix.FileTypes.CheckValidFileSize(GetFileSize(data1.Length));
                                            if (validfilesize)
                                            {
                                                auditDetailAttachments.FileType = "." + extesion;
                                                auditDetailAttachments.Title = filename;
                                                auditDetailAttachments.Size = GetFileSize(data1.Length);
                                                auditDetailAttachments.FileData = data1;
                                                auditDetailAttachments.FileSize = GetFileSize((int)data1.Length);
                                                auditDetailAttachments.FileExtension = "." + extesion;
                                                auditDetailAttachments.FileName = filename;
                                                auditDetailAttachments.DisplayNameAttribute = filename + "  " + auditDetailAttachments.Size;
                                                auditDetailAttachments.FilePath = splitedName;
                                                auditDetailAttachments.FileFrom = "Camera";
                                                action(pos, auditDetailAttachments);

                                            }
                                            else
                                            {
                                                erroraction(100);
                                            }
                                        }
                                        else
                                        {
                                            erroraction(200);
                                        }
                                    }
                                    else
                                    {
                                        erroraction(300);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Any exception while saving or reading the captured image is
                                    // reported as a cancellation rather than an error code.
                                    cancle(pos, null);
                                }

                                break;
                            }
                            // Reached only when extras is null, so no callback is invoked for that
                            // result.
                            break;
                        case REQUEST_GALARY_CONTENT:

                            Android.Net.Uri selectedImage = data.Data;

                            // GetPath returns null when no row or "_data" value exists, and ""
                            // when the query throws. Both cases fall back to the provider's
                            // display name through IsNullOrEmpty.
                            var fileName = GetPath(selectedImage);
                            // When a real path exists, the name is its last segment, for example
                            // "/sdcard/DCIM/a.png" gives "a.png".
                            var filename1 = string.IsNullOrEmpty(fileName) ? GetFileName(selectedImage) : fileName.Substring(fileName.LastIndexOf("/") + 1);
                            var extesion1Chec = filename1.Split(".").Last();

                            var validFile1 = AlteRix.FileTypes.CheckValidFileType(extesion1Chec);
                            if (validFile1)
                            {
                                // The bitmap is decoded here but sourceBitmap is not read
                                // afterwards in this branch. Only the raw bytes from
                                // GetByteArrayFromURI are stored.
                                sourceBitmap = Android.Provider.MediaStore.Images.Media.GetBitmap(this.Context.ContentResolver, data.Data);
                                var data_1 = GetByteArrayFromURI(selectedImage);
                                // When the provider exposed no filesystem path, the bytes are
                                // written to the app cache directory under the display name, so
                                // FilePath still points at a real file.
                                if (data_1 != null && string.IsNullOrEmpty(fileName))
                                {
                                    // Path.Combine places the copy at CacheDir/filename1. A second
                                    // pick with the same display name overwrites the earlier copy,
                                    // since WriteAllBytes replaces existing files.
                                    fileName = System.IO.Path.Combine(this.Context.CacheDir.AbsolutePath, filename1);
                                    System.IO.File.WriteAllBytes(fileName, data_1);
                                }

                                if (data_1 != null)
                                {
                                    var validfilesize = AlteRix.FileTypes.CheckValidFileSize(GetFileSize(data_1.Length));
                                    if (validfilesize)
                                    {
                                        auditDetailAttachments.Title = filename1;
                                        auditDetailAttachments.FileType = "." + extesion1Chec;
                                        auditDetailAttachments.Size = GetFileSize(data_1.Length);
                                        auditDetailAttachments.FileData = data_1;
                                        auditDetailAttachments.FileSize = GetFileSize((int)data_1.Length);
                                        auditDetailAttachments.FileExtension = "." + extesion1Chec;
                                        auditDetailAttachments.FileName = filename1;
                                        auditDetailAttachments.DisplayNameAttribute = filename1 + "  " + auditDetailAttachments.Size;
                                        auditDetailAttachments.FilePath = fileName;
                                        auditDetailAttachments.FileFrom = "Gallery";
                                        action(pos, auditDetailAttachments);
                                    }
                                    else
                                    {
                                        erroraction(100);
                                    }
                                }
                                else
                                {
                                    erroraction(200);
                                }

                            }
                            else
                            {
                                erroraction(300);
                            }

                            break;
                        case REQUEST_FILE_MANGER:
                            // For file-manager results, the display name comes from the provider's
                            // "_display_name" column. pathroot is the absolute form of the URI's
                            // own path component, which is what ends up in FilePath.
                            Android.Net.Uri selectedImage1 = data.Data;
                            var selectedFile = new Java.IO.File(selectedImage1.Path);
                            var pathroot = selectedFile.AbsolutePath;
                            var selectedFileName = pathroot.Substring(pathroot.LastIndexOf("/") + 1);

                            String name = GetFileName(selectedImage1);
                            var size = GetFileSize(selectedImage1);

                            var extension = "";
                            // When the name has a dot, only the text after the last dot goes to
                            // GetFileTypes. Otherwise the whole name is passed, and the result is
                            // then checked by CheckValidFileType.
                            if (name.Contains("."))
                            {
                                extension = AlteRix.FileTypes.GetFileTypes(name.Split(".").Last());
                            }
                            else
                            {
                                extension = AlteRix.FileTypes.GetFileTypes(name);
                            }
                            var validFile2 = AlteRix.FileTypes.CheckValidFileType(extension);
                            if (validFile2)
                            {
                                var data2 = GetByteArrayFromURI(selectedImage1);
                                if (data2 != null)
                                {
                                    var validfileSize = AlteRix.FileTypes.CheckValidFileSize(GetFileSize(data2.Length));
                                    if (validfileSize)
                                    {
                                        // extension here is the value returned by GetFileTypes,
                                        // not the raw suffix of the name, so FileType and
                                        // FileExtension use that mapped form.
                                        auditDetailAttachments.FileType = "." + extension;
                                        auditDetailAttachments.Title = name;
                                        auditDetailAttachments.FileData = data2;
                                        auditDetailAttachments.Size = GetFileSize(data2.Length);
                                        auditDetailAttachments.FileSize = GetFileSize((int)data2.Length);
                                        auditDetailAttachments.FileExtension = "." + extension;
                                        auditDetailAttachments.FileName = name;
                                        auditDetailAttachments.DisplayNameAttribute = name + "  " + auditDetailAttachments.Size;
                                        auditDetailAttachments.FilePath = pathroot;
                                        auditDetailAttachments.FileFrom = "FileManager";
                                        action(pos, auditDetailAttachments);

                                    }

                                    else
                                    {
                                        erroraction(100);
                                    }
                                }
                                else
                                {
                                    erroraction(200);
                                }
                            }
                            else
                            {
                                erroraction(300);
                            }

                            break;
                    }
                    // Each OK result closes the sheet once its callback has been invoked.
                    Dismiss();
                }
                else
                {
                    // RESULT_CANCELED or any other non-OK code reaches the host as a cancellation
                    // with a null attachment.
                    cancle(pos, null);
                }
                Dismiss();
            }
            catch (Exception ex)
            {
                // This also catches exceptions thrown inside the host's own action or erroraction
                // delegates, which are then reported as a cancellation.
                cancle(pos, null);
                Dismiss();
            }
        }

        /// <summary>
        /// Queries the URI and returns the "_size" column of the first row as a string, such as
        /// "20480", with no unit formatting. It returns "" when there is no ContentResolver or the
        /// query returns no cursor.
        /// </summary>
        public string GetFileSize(Android.Net.Uri uri)
        {
            string filePath = "";
            if (this.Context.ContentResolver != null)
            {
                var cursor = this.Context.ContentResolver.Query(uri, null, null, null, null);
                if (cursor != null)
                {
                    cursor.MoveToFirst();
                    int data = cursor.GetColumnIndex("_size");
                    filePath = cursor.GetString(data);
                    cursor.Close();
                }
            }
            return filePath;
        }

        /// <summary>
        /// Returns the "_display_name" column of the first row, which is the name the provider
        /// shows for the item. It returns "" when no ContentResolver or cursor is available.
        /// </summary>
        string GetFileName(Android.Net.Uri uri)
        {
            string filePath = "";
            if (this.Context.ContentResolver != null)
            {
                var cursor = this.Context.ContentResolver.Query(uri, null, null, null, null);
                if (cursor != null)
                {
                    int data = cursor.GetColumnIndex("_display_name");
                    cursor.MoveToFirst();
                    filePath = cursor.GetString(data);
                    cursor.Close();
                }
            }
            return filePath;
        }

        /// <summary>
        /// Inserts the bitmap into the device's MediaStore images with the title "Title" and parses
        /// the returned content URI string. The inserted image therefore persists in the shared
        /// media collection after the sheet closes.
        /// </summary>
        public Android.Net.Uri GetImageUri(Context inContext, Bitmap inImage)
        {
            var bytes = new System.IO.MemoryStream();
            inImage.Compress(Bitmap.CompressFormat.Jpeg, 100, bytes);
            return Android.Net.Uri.Parse(Android.Provider.MediaStore.Images.Media.InsertImage(inContext.ContentResolver, inImage, "Title", null));
        }

        /// <summary>
        /// Reads the "_data" column of the first row, which MediaStore fills with a filesystem
        /// path. It returns "" when no ContentResolver or cursor is available.
        /// </summary>
        public string GetFileRealPathFromURI(Android.Net.Uri uri)
        {
            string filePath = "";
            if (this.Context.ContentResolver != null)
            {
                var cursor = this.Context.ContentResolver.Query(uri, null, null, null, null);
                if (cursor != null)
                {
                    cursor.MoveToFirst();
                    int data = cursor.GetColumnIndex("_data");
                    filePath = cursor.GetString(data);
                    cursor.Close();
                }
            }
            return filePath;
        }

        /// <summary>
        /// Same query and column as GetFileRealPathFromURI. It is the one used by the camera branch
        /// to turn the MediaStore URI into a path.
        /// </summary>
        public string GetRealPathFromURI(Android.Net.Uri uri)
        {
            string filePath = "";
            if (this.Context.ContentResolver != null)
            {
                var cursor = this.Context.ContentResolver.Query(uri, null, null, null, null);
                if (cursor != null)
                {
                    cursor.MoveToFirst();
                    int data = cursor.GetColumnIndex("_data");
                    filePath = cursor.GetString(data);
                    cursor.Close();
                }
            }
            return filePath;
        }

        /// <summary>
        /// Copies the whole provider stream into memory and returns it as an array. The result's
        /// length is the byte count that is validated and formatted as the attachment size.
        /// </summary>
        public byte[] GetByteArrayFromURI(Android.Net.Uri uri)
        {
            var stream = this.Context.ContentResolver.OpenInputStream(uri);
            byte[] byteArray;
            using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream())
            {
                stream.CopyTo(memoryStream);
                byteArray = memoryStream.ToArray();
            }
            return byteArray;
        }

        /// <summary>
        /// Builds a non-cancelable dialog with a translated message and a translated OK button. The
        /// button lambda captures alertDiaInvalidCred, which is assigned by Create before Show, so
        /// the reference is set by the time the button can be tapped.
        /// </summary>
        public void Alert(string msg)
        {
            UIStyles uIStyles = new UIStyles();
            var alert = new AlertDialog.Builder(this.Context);
            AlertDialog alertDiaInvalidCred = null;
            alert.SetMessage(uIStyles.AddLangStringsMessage(msg));
            alert.SetCancelable(false);
            alert.SetPositiveButton(uIStyles.AddLangStringsMessageTimeout("MobileApp:OK"), (senderAlert, args) =>
                                    {
                                        alertDiaInvalidCred.Dismiss();
                                    });
            alertDiaInvalidCred = alert.Create();
            alertDiaInvalidCred.Show();
        }

        /// <summary>
        /// Unix time in whole seconds as a string. The long division by 1000 truncates, so
        /// 1700000000999 ms gives "1700000000".
        /// </summary>
        string GetTimeStamp()
        {
            return (Java.Lang.JavaSystem.CurrentTimeMillis() / 1000).ToString();
        }

        /// <summary>
        /// Divides by 1024 while the value is strictly greater than 1024 and counts the steps to
        /// choose the unit. For example, 1536 becomes 1.5 with index 1, giving "1.50 KB". Exactly
        /// 1024 stays at index 0, giving "1,024.00 bytes" in cultures that group thousands with
        /// commas. An exception yields "".
        /// </summary>
        string GetFileSize(int fileLength)
        {
            try
            {
                float num = fileLength;
                int num2 = 0;
                string[] array = new string[9]
                {
                    "bytes",
                    "KB",
                    "MB",
                    "GB",
                    "TB",
                    "PB",
                    "EB",
                    "ZB",
                    "YB"
                };
                while (num > 1024f)
                {
                    num = (float)((double)num / 1024.0);
                    num2++;
                }
                // The N2 format always shows two decimals and applies the current culture's digit
                // grouping and decimal separator.
                return $"{num:N2} {array[num2]}";
            }
            catch (Exception e)
            {
                return "";
            }
        }




        /// <summary>
        /// Reads a file path in 1024-byte chunks until Read returns -1 and returns the accumulated
        /// bytes. It returns null if opening or reading the file throws.
        /// </summary>
        public byte[] getByteArray(string path)
        {

            Java.IO.File file = new Java.IO.File(path);

            byte[] data=null;
            try
            {
                Java.IO.ByteArrayOutputStream bos = new Java.IO.ByteArrayOutputStream();
                Java.IO.FileInputStream fis = new Java.IO.FileInputStream(file);

                 byte[] buffer = new byte[1024];
                int len;
                while (-1 != (len = fis.Read(buffer)))
                {


                    bos.Write(buffer, 0, len);
                }
                data = bos.ToByteArray();
            }
            catch (Exception e)
            {
            }

            return data;
        }




        /// <summary>
        /// Projects only the "_data" column, so index 0 is that column. It returns null when the
        /// cursor is null or empty, and "" when the query throws. Callers such as the gallery
        /// branch must treat both as "no path".
        /// </summary>
        public string GetPath(Android.Net.Uri uri)
        {
            try
            {
                string path = null;
                string[] projection = new[] { "_data" };

                var cursor = this.Context.ContentResolver.Query(uri, projection, null, null, null);
                if (cursor != null)
                {
                    try
                    {
                        // MoveToFirst returns false for an empty result, which leaves path null
                        // instead of reading from an invalid row.
                        if (cursor.MoveToFirst())
                        {
                            path = cursor.GetString(0);
                        }
                    }
                    finally
                    {
                        // The cursor is closed in finally, so a failing GetString still releases
                        // it before the outer catch returns "".
                        cursor.Close();
                    }
                }
                return path;
            }
            catch (Exception e)
            {
                return "";
            }
        }

        /// <summary>
        /// Checks Storage permission, then opens a chooser over ACTION_GET_CONTENT limited to
        /// openable documents. If permission is not granted, a localised warning is shown instead.
        /// </summary>
        async void OpenFileManager()
        {
            var status = await PermissionsImplementation.Current.CheckPermissionStatusAsync(Permission.Storage);
            if (status == PermissionStatus.Granted)
            {
                try
                {
                    string[] mimeTypes =
                    {
                    "application/msword",
                    "application/vnd.openxmlformats-officedocument.wordprocessingml.document", // .doc & .docx
                    "application/vnd.ms-powerpoint",
                    "application/vnd.openxmlformats-officedocument.presentationml.presentation", // .ppt & .pptx
                    "application/vnd.ms-excel",
                    "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", // .xls & .xlsx
                    "text/plain",
                    "application/pdf",
                    "application/zip"
                    };
                    Intent intent = new Intent(Intent.ActionGetContent);
                    intent.AddCategory(Intent.CategoryOpenable);
                    if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Kitkat)
                    {
                        intent.SetType(mimeTypes.Length == 1 ? mimeTypes[0] : "*/*");
                        if (mimeTypes.Length > 0)
                        {
                            intent.PutExtra(Intent.ExtraMimeTypes, mimeTypes);
                        }
                    }
                    else
                    {
                        string mimeTypesStr = "";
                        foreach (String mimeType in mimeTypes)
                        {
                            mimeTypesStr += mimeType + "|";
                        }
                        intent.SetType(mimeTypesStr.Substring(0, mimeTypesStr.Length - 1));
                    }


                    // The chooser title "ChooseFile" is passed as a literal and is not localised.
                    // The result returns with REQUEST_FILE_MANGER.
                    StartActivityForResult(
                      Intent.CreateChooser(intent, "ChooseFile"), REQUEST_FILE_MANGER);
                }
                catch (Exception e)
                {
                }
            }
            else
            {
                CommonFunctionality.alertDialogWithOkButtonShow(Context, AlteRix.StringExtensionClass.Localised(Common.Warning), AlteRix.StringExtensionClass.Localised(Common.FileManagerPermissionRequired), () => { });
            }
        }
        /// <summary>
        /// Checks Storage permission, then starts ACTION_PICK for any image type. The result
        /// returns with REQUEST_GALARY_CONTENT, and a failure to start the picker is swallowed.
        /// </summary>
        async void OpenGalary()
        {
            var status = await PermissionsImplementation.Current.CheckPermissionStatusAsync(Permission.Storage);
            if (status == PermissionStatus.Granted)
            {
                try
                {
                    Intent i = new Intent(Intent.ActionPick);
                    //sets the type of data picked, here it is image so "image/*"
                    i.SetType("image/*");
                    StartActivityForResult(i, REQUEST_GALARY_CONTENT);
                }
                catch (Exception e)
                {
                }
            }
            else
            {
                CommonFunctionality.alertDialogWithOkButtonShow(Context, AlteRix.StringExtensionClass.Localised(Common.Warning), AlteRix.StringExtensionClass.Localised(Common.GallaryPermissionRequired), () => { });
            }
        }



    }
}
