/*
 * Shows the media attachments of the static PreviewViewModel as a two-column grid, lets the user
 * remove them, and lets the user add new ones from the gallery or the camera. The Done button
 * opens an option dialog, then a permission request, then OnRequestPermissionsResult continues to
 * FetchGallery or MediaCapture, and OnActivityResult size-checks the result against filemaxsize.
 * New media then goes either to ImageCarousalActivity or to the CameraEdit editor. Edited images
 * come back through Edited_img_to_save, and UpdateMediaAttachment writes an attachment to disk and
 * adds it to PreviewViewModel. PreviewViewModel and GalleryViewModel are static and must be
 * assigned before this activity starts, because OnCreate and the handlers read them directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using AndroidX.RecyclerView.Widget;
using Android.Views;
using Android.Widget;
using SYDALIX.Controller.Gallery;
using SYDALIX.Controller.Incident;
using SYDALIX.ReusableListAdapter;
using SYDALIX.Utility;
using SYDALIX.Views.Incident;
using SYDALIX.Controller.BaseActivity;
using AlteRix;
using Java.IO;

namespace SYDALIX.Controller.ActionFindings
{
    /// <summary>
    /// Portrait-only activity. It is handed to each carousel view model as its ImageViewerDelegate,
    /// and OnStart registers it with CameraEdit as a listener, which gives the other screens a way
    /// back into it.
    /// </summary>
    [Activity(Label = "ShortformPreviewGallary", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ShortformPreviewGallary : BaseActivity.BaseActivity, IImageViewerDelegate, EventImageActionListener
    {
        /// <summary>
        /// The request code of a camera capture result.
        /// </summary>
        private const int CameraResultCode = 1001;

        /// <summary>
        /// The request code of a gallery pick result.
        /// </summary>
        private const int GalleryResultCode = 1111;

        /// <summary>
        /// The filemaxsize.
        /// </summary>
        private long filemaxsize;

        /// <summary>
        /// The Done.
        /// </summary>
        private ImageButton Done;

        /// <summary>
        /// The Header.
        /// </summary>
        private TextView Header;

        /// <summary>
        /// The nodata tv.
        /// </summary>
        private TextView nodataTV;

        /// <summary>
        /// The Back.
        /// </summary>
        private ImageButton Back;

        /// <summary>
        /// The images gridview.
        /// </summary>
        private RecyclerView ImagesGridview;

        /// <summary>
        /// The preview view model.
        /// </summary>
        public static PreviewViewModel PreviewViewModel;

        /// <summary>
        /// The gallery view model.
        /// </summary>
        public static GalleryViewModel GalleryViewModel;

        /// <summary>
        /// The layout manager.
        /// </summary>
        public GridLayoutManager LayoutManager;

        /// <summary>
        /// The list adapter.
        /// </summary>
        public ListAdapter<AuditDetailAttachments, PhotoViewHolder> ListAdapter;

        /// <summary>
        /// The add image.
        /// </summary>
        public static Action<AuditDetailAttachments> AddImage;

        /// <summary>
        /// The remove image.
        /// </summary>
        public static Action<AuditDetailAttachments> RemoveImage;

        /// <summary>
        /// The image path stream.
        /// </summary>
        public Stream ImagePathstream;

        /// <summary>
        /// Ons the start.
        /// </summary>
        protected override void OnStart()
        {
            // Clears the current CameraEdit registration before adding this activity, so each
            // return to the foreground registers it afresh. OnDestroy clears the registration
            // again.
            base.OnStart();
            CameraEdit.removeListener();
            CameraEdit.addListener(this);
        }

        /// <summary>
        /// Ons the create.
        /// </summary>
        /// <param name="savedInstanceState">Saved instance state.</param>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.ShortformpreviewGrid);
            // Order matters here. The layout must be set before Initialize looks up views and
            // reads filemaxsize, and LoadGallary needs the grid and empty-state views that
            // Initialize found.
            Initialize();
            GetIntent();
            LoadGallary();
        }

        /// <summary>
        /// Loads the gallary.
        /// </summary>
        private void LoadGallary()
        {
            // A null MediaAttachments makes the ?. expression null, and null > 0 is false. A null
            // list and an empty list both end in the "no media" state.
            if (PreviewViewModel.MediaAttachments?.Count > 0)
            {
                // The adapter is built once and then only refreshed. Callers that add or remove
                // items (ItemInteracted, UpdateMediaAttachment) set ListAdapter to null first,
                // which forces a rebuild over the current collection.
                if (ListAdapter == null)
                {
                    this.LayoutManager = new GridLayoutManager(this, 2);
                    this.ImagesGridview.SetLayoutManager(this.LayoutManager);

                    // The RecyclerView survives adapter rebuilds. Without this check, every
                    // rebuild would add another 8-unit spacing decoration, and the gaps would keep
                    // growing.
                    if (this.ImagesGridview.ItemDecorationCount == 0)
                    {
                        GridSpaceItemDecoration dividerItemDecoration = new GridSpaceItemDecoration(8);
                        this.ImagesGridview.AddItemDecoration(dividerItemDecoration);
                    }

                    // Each cell is bound to a PhotoViewHolder, whose remove action is routed to
                    // ItemInteracted. Tapping a cell opens the carousel over the whole attachment
                    // list in read-only mobile access, starting at the tapped position.
                    ListAdapter = new ListAdapter<AuditDetailAttachments, PhotoViewHolder>(PreviewViewModel.MediaAttachments, (media, holder) =>
                    {
                        holder.ItemInteracted = this.ItemInteracted;
                        holder.SetData(media, false, true);
                    }, Resource.Layout.GalleryImageItemView, (attachment, args) =>
                    {
                        // Clearing ViewModel Before assigning because when new object created the old object is not getting cleared.
                        ImageCarousalActivity.ViewModel = null;
                        // The carousel gets the full list plus args.Position. For example, tapping
                        // the third cell opens the viewer on index 2.
                        var viewModel = new ImageViewerViewModel(PreviewViewModel.MediaAttachments, ImageAccessType.AccessTypeMobile, GalleryViewModel.screenType, GalleryViewModel.AuditID, GalleryViewModel.QuestionID, GalleryViewModel.ActionFindingInternalID, args.Position)
                        {
                            ImageViewerDelegate = this
                        };
                        var imageCarousalIntent = new Intent(this, typeof(ImageCarousalActivity));
                        // The view model reaches the carousel through this static property rather
                        // than through the Intent, so it must be assigned before StartActivity.
                        ImageCarousalActivity.ViewModel = viewModel;
                        this.StartActivity(imageCarousalIntent);
                    });
                    ImagesGridview.SetAdapter(ListAdapter);
                }
                else
                {
                    // The existing adapter is refreshed in place, for example when LoadGallary
                    // runs again while the list still has items.
                    this.ListAdapter.NotifyDataSetChanged();
                }

                nodataTV.Visibility = Android.Views.ViewStates.Gone;
                ImagesGridview.Visibility = Android.Views.ViewStates.Visible;

            }
            else
            {
                ImagesGridview.Visibility = Android.Views.ViewStates.Gone;
                nodataTV.Visibility = Android.Views.ViewStates.Visible;
            }
        }

        /// <summary>
        /// Items the interacted.
        /// </summary>
        /// <param name="item">Item.</param>
        /// <param name="args">Arguments.</param>
        private void ItemInteracted(BottomItem item, ListAdapterClickEventArgs args)
        {
            // Only the remove action is handled. Any other BottomItem value is ignored.
            if (item == BottomItem.RemoveImage)
            {
                // The removal runs only inside the confirmation callback. Cancelling the dialog
                // leaves the lists untouched.
                CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Confirm.Localised(), DisplayStrings.Common.FileDelete.Localised(), () =>
                {
                    // The tapped position indexes a snapshot of the collection. For example,
                    // position 1 removes the second attachment shown.
                    var selectedAttachment = PreviewViewModel.MediaAttachments.ToList().ElementAt(args.Position);
                    // The attachment's IsOffline flag is passed along, so RemoveMedia can treat
                    // locally saved items differently from uploaded ones.
                    PreviewViewModel.RemoveMedia(selectedAttachment, selectedAttachment.IsOffline);
                    // The null-conditionals allow a missing GalleryViewModel or list. In that case
                    // only the preview model loses the item.
                    GalleryViewModel?.MediaAttachementList?.Remove(selectedAttachment);
                    this.ListAdapter = null;
                    this.LoadGallary();
                });
            }
        }

        /// <summary>
        /// Gets the intent.
        /// </summary>
        private void GetIntent()
        {
        }

        /// <summary>
        /// Initialize this instance.
        /// </summary>
        private void Initialize()
        {
            ImagesGridview = FindViewById<RecyclerView>(Resource.Id.Records);
            Done = FindViewById<ImageButton>(Resource.Id.DoneClick);
            Header = FindViewById<TextView>(Resource.Id.Header);
            Header.Text = (DisplayStrings.MediaAttachments.Title).Localised();
            nodataTV = FindViewById<TextView>(Resource.Id.nodataTV);
            nodataTV.Text = (DisplayStrings.Gallery.NoMedia).Localised();
            Back = FindViewById<ImageButton>(Resource.Id.imgMenu);

            // Back closes the screen, and Done opens the add-media options. Initialize then reads
            // filemaxsize from the launching Intent, which defaults to 0 when the extra is absent,
            // and that value is handed to every FileSizeHelper check.
            Back.Click += Back_Click;
            Done.Click += Add_Click;

            // intent method
            filemaxsize = Intent.GetLongExtra("filemaxsize", 0);
        }

        /// <summary>
        /// Add image button clicked.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event args.</param>
        private void Add_Click(object sender, EventArgs e)
        {
            // The order of this array fixes the indices SelectedAction switches on: 0 is the
            // gallery and 1 is the camera.
            string[] options = new string[] { DisplayStrings.Gallery.ChooseFromGallery.Localised(), DisplayStrings.Gallery.OpenCamera.Localised() };

            CommonFunctionality.ShowAlertListDialog(this, options, "", (senderAlert, args) =>
            {
                // args.Which is the index of the tapped option in the array above.
                this.SelectedAction(args.Which, GalleryViewModel.QuestionID);
            });
        }

        /// <summary>
        /// Shows the edited image and closes the editor.
        /// </summary>
        /// <param name="stream">Stream.</param>
        /// <param name="intent">Intent.</param>
        /// <param name="cameraEdit">Camera edit.</param>
        public void Edited_img_to_save(System.IO.Stream stream, Intent intent, CameraEdit cameraEdit)
        {
            // A null stream skips the display step, but the editor is still popped below.
            if (stream != null)
            {
                this.ImagePathstream = stream;
                // The Position, NewImage and CamaraPicked extras default to 0, false and false
                // when the Intent lacks them. These are the extra names OnActivityResult puts on
                // the CameraEdit intent.
                this.Displayeditedimg(BitmapFactory.DecodeStream(stream), intent.GetIntExtra("Position", 0), intent.GetBooleanExtra("NewImage", false), intent.GetBooleanExtra("CamaraPicked", false));
            }

            // PopView runs whether or not an image came back, so the editor always closes.
            cameraEdit.PopView();
        }

        /// <summary>
        /// Displayeditedimgs the specified bitmap.
        /// </summary>
        /// <param name="bitmap">Bitmap.</param>
        /// <param name="position">Position.</param>
        /// <param name="isEditNewImage">If set to <c>true</c> is edit new image.</param>
        /// <param name="isFromCamera">If set to <c>true</c> is from camera.</param>
        public void Displayeditedimg(Bitmap bitmap, int position, bool isEditNewImage, bool isFromCamera, bool isVideo = false)
        {
            // The bitmap is re-encoded as JPEG at quality 100, and GalleryViewModel turns the
            // resulting bytes into an attachment list. The carousel then opens on index 0 of that
            // list, with the camera flag passed through.
            var stream1 = new MemoryStream();
            bitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, stream1);

            byte[] Media = stream1.ToArray();

            DisplayImageViewer(GalleryViewModel.GetImageListFromByteArray(Media, isVideo), GalleryViewModel.QuestionID, GalleryViewModel.ActionFindingInternalID, 0, isFromCamera);
        }

        /// <summary>
        /// Ons the destroy.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Removes the CameraEdit registration that OnStart added, once the activity is gone.
            CameraEdit.removeListener();
        }

        /// <summary>
        /// Selecteds the action.
        /// </summary>
        /// <param name="option">Option.</param>
        /// <param name="questionId">Question identifier.</param>
        private void SelectedAction(int option, int questionId)
        {
            // The option index chooses which permissions to ask for and which RequestCode to tag
            // the request with. Indices other than 0 and 1 do nothing.
            switch (option)
            {
                case 0:
                    /// Select Image from Gallery
                    RequestPermissions(new string[] { Android.Manifest.Permission.ReadExternalStorage }, (int)RequestCode.ChooseFromGallery);
                    break;
                case 1:
                    /// Open the Camera
                    RequestPermissions(new string[] { Android.Manifest.Permission.Camera, Android.Manifest.Permission.WriteExternalStorage, Android.Manifest.Permission.CaptureVideoOutput }, (int)RequestCode.Camera);
                    break;
            }
        }

        /// <summary>
        /// Raises the request permissions result event.
        /// </summary>
        /// <param name="requestCode">Request code.</param>
        /// <param name="permissions">Permissions.</param>
        /// <param name="grantResults">Grant results.</param>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            // The continuation is chosen only from the request code that SelectedAction attached.
            // Request codes that are not listed are ignored.
            switch (requestCode)
            {
                case (int)RequestCode.ChooseFromGallery:
                    FetchGallery(true);
                    break;
                case (int)RequestCode.Camera:
                    MediaCapture();
                    break;
            }
        }

        /// <summary>
        /// Raises the activity result event.
        /// </summary>
        /// <param name="requestCode">Request code.</param>
        /// <param name="resultCode">Result code.</param>
        /// <param name="data">Data.</param>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // Every branch runs inside this try, so a failure while handling any result ends
            // quietly without changing the grid.
            try
            {
                switch (requestCode)
                {
                    // A camera result with a content Uri is treated as picked or recorded media:
                    // its path is resolved, its size is checked, and its thumbnail list opens in
                    // the carousel. Without a Uri, the captured photo is read from
                    // currentPhotoPath instead.
                    case CameraResultCode:
                        if (resultCode == Result.Ok)
                        {
                            if (data != null
                                && data.Data != null)
                            {
                                Android.Net.Uri selectedImage = data.Data;

                                try
                                {
                                    bool isFileSizeException = false;

                                    // IsFileSizeExceeded returns a non-empty message when the file
                                    // is over filemaxsize. That message becomes the warning text,
                                    // and the media is dropped.
                                    string message = FileSizeHelper.IsFileSizeExceeded(new Java.IO.File(Views.FileUtils.getPath(this, selectedImage)), filemaxsize);

                                    if (!string.IsNullOrEmpty(message))
                                    {
                                        isFileSizeException = true;
                                    }

                                    if (isFileSizeException)
                                    {
                                        CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Warning.Localised(), message);
                                    }
                                    else
                                    {
                                        DisplayImageViewer(GalleryViewModel.videoThumbnail(this, selectedImage, true), GalleryViewModel.QuestionID, GalleryViewModel.ActionFindingInternalID, 0, false);
                                    }
                                }
                                catch (Exception ex)
                                {
                                }
                            }
                            else
                            {
                                try
                                {
                                    bool isFileSizeException = false;

                                    string message = FileSizeHelper.IsFileSizeExceeded(new Java.IO.File(currentPhotoPath), filemaxsize);

                                    if (!string.IsNullOrEmpty(message))
                                    {
                                        isFileSizeException = true;
                                    }

                                    if (isFileSizeException)
                                    {
                                        CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Warning.Localised(), message);
                                    }
                                    else
                                    {
                                        // The photo at currentPhotoPath opens in the CameraEdit
                                        // editor. NewImage and CamaraPicked are set to true so
                                        // that Edited_img_to_save can read them back.
                                        Intent intent = new Intent(this, typeof(CameraEdit));
                                        intent.PutExtra("imagePath", currentPhotoPath);
                                        intent.PutExtra("NewImage", true);
                                        intent.PutExtra("CamaraPicked", true);
                                        this.StartActivity(intent);
                                    }
                                }
                                catch (Exception ex)
                                {
                                }
                            }
                        }

                        break;
                    // A gallery pick is checked against the limit using the returned Intent. If
                    // the check throws, message stays empty and the media is handled as if it were
                    // within the limit.
                    case GalleryResultCode:
                        if (resultCode == Result.Ok)
                        {
                            if (data != null)
                            {
                                string message = "";

                                try
                                {
                                    message = FileSizeHelper.checkIfFileSizeisMoreThanLimit(filemaxsize, data, this);
                                }
                                catch (Exception ex)
                                {
                                }

                                if (!string.IsNullOrEmpty(message))
                                {
                                    CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Warning.Localised(), message);
                                }
                                else
                                {
                                    // A temporary GalleryViewModel is built in editable short-form
                                    // mode. It uses the static model's audit, question and
                                    // action-finding IDs and the same attachment list.
                                    var gVmodel = new GalleryViewModel(GalleryViewModel.AuditID, GalleryViewModel.QuestionID, GalleryViewModel.ActionFindingInternalID, GalleryViewModel.MediaAttachementList, ScreenType.ShortformPreview, GalleryMediaOpType.Editable, false);

                                    // The callback opens the carousel on the media that the
                                    // temporary model collected from the Intent, starting at index
                                    // 0.
                                    gVmodel.GetSelectedMediaFromGallery(BaseContext, data, () =>
                                    {
                                        try
                                        {
                                            DisplayImageViewer(gVmodel.GetUserSelectedMedia(), GalleryViewModel.QuestionID, GalleryViewModel.ActionFindingInternalID, 0, false);
                                        }
                                        catch (Exception ex)
                                        {
                                        }
                                    });
                                }
                            }
                        }

                        break;
                    default:
                        break;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Displaies the image viewer.
        /// </summary>
        /// <param name="dataArray">Data array.</param>
        /// <param name="questionID">Question I.</param>
        /// <param name="actionFindingID">Action finding I.</param>
        /// <param name="selectedIndex">Selected index.</param>
        /// <param name="isFromCamera">If set to <c>true</c> is from camera.</param>
        public void DisplayImageViewer(List<AuditDetailAttachments> dataArray, int questionID, int actionFindingID, int selectedIndex = 0, bool isFromCamera = false)
        {
            // Unlike a grid tap, which uses AccessTypeMobile, new media opens with the editable
            // short-form access type, and the camera flag is passed on to the viewer.
            var auditID = GalleryViewModel.AuditID;

            // Clearing ViewModel Before assigning because when new object created the old object is not getting cleared.
            ImageCarousalActivity.ViewModel = null;

            var viewModel = new ImageViewerViewModel(dataArray, ImageAccessType.AccessTypeEditableShortFormPreview, GalleryViewModel.screenType, auditID, questionID, actionFindingID, selectedIndex, isFromCamera)
            {
                ImageViewerDelegate = this
            };
            Intent intent = new Intent(this, typeof(ImageCarousalActivity));

            ImageCarousalActivity.ViewModel = viewModel;
            StartActivity(intent);
        }

        /// <summary>
        /// Static, so it is shared by every instance. It holds the folder of the last attachment
        /// that UpdateMediaAttachment wrote.
        /// </summary>
        public static string documentPath = "";

        /// <summary>
        /// Writes an attachment's bytes under the app's external files directory, adds an offline
        /// copy of it to PreviewViewModel, and rebuilds the grid. For example, FileName "a/b.jpg"
        /// with RecordId "42" is written to &lt;extDir&gt;/&lt;AttachmentsLocDir&gt;/42/a-b.jpg.
        /// </summary>
        public void UpdateMediaAttachment(AuditDetailAttachments auditDetailAttachments)
        {
            var orgFileName = auditDetailAttachments.FileName;
            var extDir = Android.App.Application.Context.GetExternalFilesDir(null).ToString();
            if (orgFileName == null) { orgFileName = ""; }
            // Slashes are replaced so that the file name cannot create extra subfolders under the
            // record folder.
            var info = orgFileName.Replace("/", "-");

            // A non-empty RecordId picks that record's folder. Otherwise the shared temporary
            // attachments folder is used.
            var questionID = !string.IsNullOrEmpty(PreviewViewModel.RecordId) ? PreviewViewModel.RecordId ?? "" : Constants.RecordTempAttachmentsDir;

            var path = "";
            var local_NAme = "";

            try
            {
                path = System.IO.Path.Combine(extDir, Constants.AttachmentsLocDir, questionID, info);

                documentPath = System.IO.Path.Combine(extDir, Constants.AttachmentsLocDir, questionID);

                local_NAme = path;
                Java.IO.File check_Fol = new Java.IO.File(documentPath);
                // Mkdirs creates the whole folder chain when it is missing, so the write below has
                // a parent directory.
                if (!check_Fol.Exists())
                    check_Fol.Mkdirs();

                //Get Byte Array

                Stream sr = null;
                byte[] contents;
                // When Url is set, the bytes are read from that file path through the
                // ContentResolver. Otherwise the bytes already held in MediaData are used.
                if (auditDetailAttachments.Url != null)
                {
                    sr = ContentResolver.OpenInputStream(Android.Net.Uri.FromFile(new Java.IO.File(auditDetailAttachments.Url)));
                    using (var memoryStream = new System.IO.MemoryStream())
                    {
                        sr.CopyTo(memoryStream);
                        contents = memoryStream.ToArray();
                    }
                }
                else
                {
                    contents = auditDetailAttachments.MediaData;
                }

                // FileOutputStream replaces any existing file with the same name, so saving the
                // same attachment twice keeps one file with the latest bytes.
                FileOutputStream fop1 = new FileOutputStream(new Java.IO.File(local_NAme));
                fop1.Write(contents);
                fop1.Flush();
                fop1.Close();
            }
            catch (Exception ex1)
            {
                // Any failure while building the path or writing the file returns before the
                // attachment is added. The grid therefore gains only entries whose write finished.
                return;
            }

            // The copy is marked offline with type "File", and FileData is set to MediaData.
            // FileSize is computed from MediaData's length, which counts as 0 when MediaData is
            // null, not from the bytes just written.
            AuditDetailAttachments attachment = new AuditDetailAttachments()
            {
                Url = auditDetailAttachments.Url,
                ThumbnailUrl = auditDetailAttachments.ThumbnailUrl,
                FileExtension = auditDetailAttachments.FileExtension,
                ThumbnailData = auditDetailAttachments.ThumbnailData,
                MediaData = auditDetailAttachments.MediaData,
                FileName = auditDetailAttachments.FileName?.Replace("/", "-"),
                IsOffline = true,
                Type = "File",
                FileData = auditDetailAttachments.MediaData,
                Title = auditDetailAttachments.Title,
                FileSize = GetFileSize(auditDetailAttachments.MediaData?.Length ?? 0)
            };
            PreviewViewModel.AddMedia(attachment);
            // The adapter is cleared so that LoadGallary rebuilds it over the list that now
            // includes the new item.
            this.ListAdapter = null;
            this.LoadGallary();
        }

        /// <summary>
        /// Formats a byte count with two decimals and a unit. The value is divided by 1024 while it
        /// is strictly greater than 1024, so 1536 gives "1.50 KB" and 1024 stays "1,024.00 bytes".
        /// The exact separators follow the current culture.
        /// </summary>
        private string GetFileSize(int fileLength)
        {
            try
            {
                float value = fileLength;
                int index = 0;

                string[] suffix = { "bytes", "KB", "MB", "GB", "TB", "PB", "EB", "ZB", "YB" };
                // An int is at most about 2.1 billion, so the loop runs at most three times and
                // ends at the GB suffix.
                while (value > 1024)
                {
                    value = (float)(value / (double)1024);
                    index++;
                }
                return String.Format("{0:N2} {1}", value, suffix[index]);
            }

            catch (System.Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Back_s the click.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private void Back_Click(object sender, EventArgs e)
        {
            // Finish closes the screen and returns to the previous activity. OnDestroy then drops
            // the CameraEdit registration.
            Finish();
        }
    }
}
