/*
 * Reads the picture's bytes on a background thread, from a path on disk, a file URI or an
 * http/https address, and decodes them into the Syncfusion editor. Save is enabled only after a
 * picture loaded. Saving cancels the editor's own save and copies the result into a memory stream.
 * That stream goes, on the UI thread, to the static listener along with this screen's Intent and
 * instance. The caller must register the listener before opening the editor; with no listener,
 * saving just closes the screen.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using SYDALIX.Controller.Incident;
using AlteRix;
using Syncfusion.SfImageEditor.Android;

namespace SYDALIX.Controller.BaseActivity
{
    /// <summary>
    /// Opens a picture (the "imagePath" extra: a file on the device or an address) in the image editor.
    /// Saving hands the edited picture, with the intent that opened the screen, to the listener that the
    /// calling screen registered with addListener; the listener closes the screen with PopView.
    /// </summary>
    [Activity(Label = "CameraEdit", ScreenOrientation = ScreenOrientation.Portrait)]
    public class CameraEdit : Activity
    {
        #region Variable declaration

        /// <summary>
        /// Static, so it is shared by every CameraEdit instance and outlives a single screen; the
        /// last addListener call wins until removeListener clears it.
        /// </summary>
        private static EventImageActionListener listener;

        private SfImageEditor imageEditor;
        private RelativeLayout editorContainer;
        private Button saveButton;
        private Button cancelButton;
        /// <summary>
        /// Blocks repeated Save taps from starting a second save; reset once the picture has been
        /// handed on.
        /// </summary>
        private bool isSaving;

        #endregion

        #region Listener

        /// <summary>
        /// Registers the screen that receives the edited picture.
        /// </summary>
        public static void addListener(EventImageActionListener imageActionListener)
        {
            listener = imageActionListener;
        }

        /// <summary>
        /// Forgets the registered screen.
        /// </summary>
        public static void removeListener()
        {
            listener = null;
        }

        #endregion

        #region ViewLifeCycle

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.CameraEdit);

            editorContainer = FindViewById<RelativeLayout>(Resource.Id.cameraEditContainer);
            saveButton = FindViewById<Button>(Resource.Id.cameraEditSave);
            cancelButton = FindViewById<Button>(Resource.Id.cameraEditCancel);

            saveButton.Text = DisplayStrings.Common.Save.Localised();
            cancelButton.Text = DisplayStrings.Common.Cancel.Localised();
            saveButton.ContentDescription = "btnSave";
            cancelButton.ContentDescription = "btnCancel";
            // Stays disabled until LoadImage has decoded a picture into the editor.
            saveButton.Enabled = false;

            imageEditor = new SfImageEditor(this);
            // Intercepting this event lets the picture be returned to the caller instead of being
            // stored by the editor.
            imageEditor.ImageSaving += ImageEditor_ImageSaving;
            editorContainer.AddView(imageEditor);

            saveButton.Click += SaveButton_Click;
            cancelButton.Click += CancelButton_Click;

            // A missing extra gives null, which ReadImage turns into the can't-open alert.
            LoadImage(Intent.GetStringExtra("imagePath"));
        }

        public override void OnBackPressed()
        {
            PopView();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Closes the editor.
        /// </summary>
        public void PopView()
        {
            Finish();
        }

        private async void LoadImage(string imagePath)
        {
            byte[] imageBytes = null;
            try
            {
                // Reading may touch the disk or the network, so it runs off the UI thread; any
                // exception leaves imageBytes null.
                imageBytes = await Task.Run(() => ReadImage(imagePath));
            }
            catch (Exception)
            {
            }

            RunOnUiThread(() =>
            {
                // Null or empty bytes (no path, unreadable file, failed download) show an error
                // whose dismissal closes the screen.
                if (imageBytes == null || imageBytes.Length == 0)
                {
                    CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Error.Localised(), DisplayStrings.Common.CantOpenFile.Localised(), PopView, null, false);
                    return;
                }
                imageEditor.Bitmap = BitmapFactory.DecodeByteArray(imageBytes, 0, imageBytes.Length);
                saveButton.Enabled = true;
            });
        }

        private static byte[] ReadImage(string imagePath)
        {
            if (string.IsNullOrEmpty(imagePath))
            {
                return null;
            }
            if (System.IO.File.Exists(imagePath))
            {
                return System.IO.File.ReadAllBytes(imagePath);
            }
            if (Uri.TryCreate(imagePath, UriKind.Absolute, out Uri uri) && uri.IsFile && System.IO.File.Exists(uri.LocalPath))
            {
                return System.IO.File.ReadAllBytes(uri.LocalPath);
            }
            // uri is null when TryCreate failed, such as for a relative path not found on disk,
            // and the method falls through to null.
            if (uri != null && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                using (var client = new HttpClient())
                {
                    var request = new HttpRequestMessage(HttpMethod.Get, uri);
                    var session = SharedAppManager.Instance;
                    // The session headers are sent only when an access token is present; otherwise
                    // the request goes out without them.
                    if (!string.IsNullOrEmpty(session.AccessToken))
                    {
                        request.Headers.TryAddWithoutValidation("Authorization", session.AccessToken);
                        request.Headers.TryAddWithoutValidation("CustomerLicenseId", session.CustomerLicenseId);
                        request.Headers.TryAddWithoutValidation("userName", session.UserName);
                        request.Headers.TryAddWithoutValidation("Platform", "Mobile");
                    }
                    var response = client.SendAsync(request).Result;
                    // A non-success status falls through to null like any other unreadable source.
                    if (response.IsSuccessStatusCode)
                    {
                        return response.Content.ReadAsByteArrayAsync().Result;
                    }
                }
            }
            return null;
        }

        private void SaveButton_Click(object sender, EventArgs e)
        {
            if (isSaving)
            {
                return;
            }
            isSaving = true;
            // Save raises ImageSaving, where the result is taken over.
            imageEditor.Save();
        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
            PopView();
        }

        private void ImageEditor_ImageSaving(object sender, ImageSavingEventArgs e)
        {
            // The picture goes back to the calling screen, not to the device's gallery.
            e.Cancel = true;
            // The bytes are copied into a separate stream and rewound so the listener reads from
            // the start; with no editor stream the listener gets an empty one.
            var stream = new MemoryStream();
            if (e.Stream != null)
            {
                e.Stream.CopyTo(stream);
                stream.Position = 0;
            }

            // isSaving is reset before the listener runs, so Save works again if the screen stays
            // open.
            RunOnUiThread(() =>
            {
                isSaving = false;
                if (listener != null)
                {
                    // Passing the opening Intent and this instance lets the listener read the
                    // original extras and close the editor with PopView.
                    listener.Edited_img_to_save(stream, Intent, this);
                }
                else
                {
                    // With no registered listener the edited picture is dropped and the editor
                    // just closes.
                    PopView();
                }
            });
        }

        #endregion
    }
}
