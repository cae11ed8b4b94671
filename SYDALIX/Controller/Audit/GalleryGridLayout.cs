/*
 * Shows a portrait grid of media items from a gallery view model and sends each tap either to a
 * full-screen image carousel or into a selection set. OnCreate calls Initialize, which reads the
 * view model as JSON and a size limit from the launching intent. It then fills the view model on a
 * worker thread whose callback, LoadGallery, builds the grid adapter on the UI thread. The Done
 * button either offers a gallery-or-camera choice that leads to permission requests, or opens the
 * carousel with the selected media. Carousel launches pass their data through the static
 * ImageCarousalActivity.ViewModel, which is set before each StartActivity call, and
 * OnActivityResult size-checks picked or captured files before handing them to the carousel or the
 * image editor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Database;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using SYDALIX.Controller.BaseActivity;
using SYDALIX.Controller.Gallery;
using SYDALIX.Controller.Incident;
using SYDALIX.ReusableListAdapter;
using SYDALIX.Utility;
using SYDALIX.Views;
using SYDALIX.Views.Gallery;
using SYDALIX.Views.Home;
using AlteRix;
using Java.IO;
using Newtonsoft.Json;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using static Android.Provider.MediaStore;

namespace SYDALIX.Controller.Audit
{
    /// <summary>
    /// Runs as an activity locked to portrait orientation. It acts as the delegate for the
    /// carousels it opens, and from OnStart onward it is also registered as a CameraEdit listener.
    /// </summary>
    [Activity(Label = "GalleryGridLayout", ScreenOrientation = ScreenOrientation.Portrait)]
    public class GalleryGridLayout : BaseActivity.BaseActivity, IImageViewerDelegate, EventImageActionListener
    {

        #region -------------------Attributes----------------
        /// <summary>
        /// Size limit read from the "filemaxsize" intent extra, which becomes 0 when the extra is
        /// absent. It is passed unchanged to every FileSizeHelper check in OnActivityResult.
        /// </summary>
        long filemaxsize;
        Button Done;
        TextView Header;
        TextView nodataTV;
        ImageButton Back;
        GridView ImagesGridview;

        /// <summary>
        /// This attribut defines if multi select is allowed while adding media
        /// </summary>
        bool canMultiSelect;
        #endregion

        #region -------------------Public Attributes--------------

        /// <summary>
        /// Deserialized in Initialize from the "GalleryViewModel" string extra. It holds the media
        /// list, the selected set and the audit, question and action-finding IDs that every
        /// carousel launch copies.
        /// </summary>
        public GalleryViewModel GalleryViewModel;
        #endregion

        #region -------------------Private Attributes--------------
        /// <summary>
        /// Created only in LoadGallery, and only when the media list is non-empty. It calls
        /// SelectMedia on each tile tap and is told whether multi-select is on.
        /// </summary>
        GridViewAdapter<ImageData, GridItemImageView> gridAdapter;

        /// <summary>
        /// Completion handler executes when user confirms to delete images from gallery
        /// </summary>
        public static Action<AuditDetailAttachments> ImageCarousal;

        #endregion

        #region -------------------Life Cycle Methods--------------
        protected override void OnCreate(Bundle savedInstanceState)
        {

            // The layout has to be set before Initialize runs, because Initialize looks up every
            // view by ID from it.
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.GalleryGridLayout);
            this.Initialize();
        }
        protected override void OnStart()
        {
            base.OnStart();
            // Registers this activity with CameraEdit each time it starts, not only once on
            // creation.
            CameraEdit.addListener(this);
        }

        #endregion

        #region -------------------Private Methods--------------

        /// <summary>
        /// Used to initialise view elements
        /// </summary>
        private void Initialize()
        {
            Done = FindViewById<Button>(Resource.Id.doneButton);
            Header = FindViewById<TextView>(Resource.Id.tittleTextView);
            nodataTV = FindViewById<TextView>(Resource.Id.noDataTV);
            nodataTV.Text = AlteRix.DisplayStrings.Gallery.NoMedia.Localised();
            Back = FindViewById<ImageButton>(Resource.Id.btnBck);
            ImagesGridview = FindViewById<GridView>(Resource.Id.imagesGridview);
            //- Fetch arguments and decode model accordingly
            var viewModelData = this.Intent.GetStringExtra("GalleryViewModel");
            // A missing extra yields a limit of 0.
            filemaxsize = this.Intent.GetLongExtra("filemaxsize", 0);
            try
            {
                // If parsing throws, the exception is discarded and GalleryViewModel keeps
                // whatever value it already had.
                GalleryViewModel = JsonConvert.DeserializeObject<GalleryViewModel>(viewModelData);
            }
            catch (Exception e)
            {
                //- Ignore
            }
            //- Determine if multisleect option should be given to user while adding media
            // GalleryVieModel.IsACtionSheet will tell if action sheet was not curreently launched when user tried to add media form App
            canMultiSelect = GalleryViewModel.IsActionSheet ? false : GalleryViewModel.opType == GalleryMediaOpType.Editable;

            //- Fatch media assets
            var thread = new Thread(() =>
            {
                // GetDataSource runs off the UI thread and receives LoadGallery as its completion
                // callback. LoadGallery switches back with RunOnUiThread before it touches any
                // views.
                GalleryViewModel.GetDataSource(this, LoadGallery);
            });
            // Initialize keeps configuring the buttons and header while the fetch runs, so the
            // grid can be filled after the rest of the screen is already set up.
            thread.Start();

            // Done is shown only for Editable galleries, so in any other op type Done_Click cannot
            // be reached from the button.
            Done.Visibility = (this.GalleryViewModel.opType == GalleryMediaOpType.Editable) ? ViewStates.Visible : ViewStates.Gone;
            // In action-sheet mode the button reads Add and opens the gallery-or-camera choice.
            // Otherwise it reads Done and opens the carousel with the current selection.
            Done.Text = GalleryViewModel.IsActionSheet ? AlteRix.DisplayStrings.Common.Add.Localised() : AlteRix.DisplayStrings.Common.Done.Localised();
            Done.Click += Done_Click;

            Back.Click += Back_Click;
            Back.ContentDescription = "btnBack";
            Done.ContentDescription = "btnSubmit";
            
            Header.Text = AlteRix.DisplayStrings.MediaAttachments.Title.Localised();
        }
        /// <summary>
        /// Method to load grid view
        /// </summary>
        private void LoadGallery()
        {
            // The whole body runs inside RunOnUiThread because this method is invoked from the
            // worker thread started in Initialize.
            RunOnUiThread(() =>
            {
                // To set view for local Media
                // Check if data is available if data is not available then show NoData Alert
                Title = AlteRix.DisplayStrings.MediaAttachments.Title.Localised();
                // A null or empty media list shows the no-data text and leaves gridAdapter unset,
                // so no tile tap can reach SelectMedia.
                if (GalleryViewModel.mediaList == null || GalleryViewModel.mediaList.Count == 0)
                {
                    ImagesGridview.Visibility = Android.Views.ViewStates.Gone;
                    nodataTV.Visibility = Android.Views.ViewStates.Visible;
                    return;
                }
                // The adapter gets SelectMedia as its tap callback, and gets canMultiSelect so
                // tiles know whether a tap toggles selection.
                gridAdapter = new GridViewAdapter<ImageData, GridItemImageView>(ImagesGridview.Context, GalleryViewModel.mediaList, Resource.Layout.LatestAuditTileImageGridItem, SelectMedia, canMultiSelect);
                ImagesGridview.Adapter = gridAdapter;

                nodataTV.Visibility = Android.Views.ViewStates.Gone;
                ImagesGridview.Visibility = Android.Views.ViewStates.Visible;
            });
        }

        /// <summary>
        /// Method to select particular image
        /// </summary>
        /// <param name="data"></param>
        /// <param name="args"></param>
        private void SelectMedia(ImageData data, ListAdapterClickEventArgs args)
        {
            //  Streches to image viewer if user is selecting media for viewing instead of submitting
            if (canMultiSelect == false)
            {
                // The static carousel model is cleared before the new one is built, so no model
                // from an earlier launch stays in place.
                ImageCarousalActivity.ViewModel = null;
                //on cell item click, open questionList to allow selection
                var viewModel = new ImageViewerViewModel(GalleryViewModel.MediaAttachementList, ImageAccessType.Fetching, GalleryViewModel.screenType, GalleryViewModel.AuditID, GalleryViewModel.QuestionID, GalleryViewModel.ActionFindingInternalID, args.Position);
                viewModel.ImageViewerDelegate = this;
                Intent imageCarousal = new Intent(this, typeof(ImageCarousalActivity));

                // In view mode the carousel opens in Fetching mode over the whole
                // MediaAttachementList and starts at the tapped tile. For example, tapping the
                // third tile passes args.Position 2.
                ImageCarousalActivity.ViewModel = viewModel;
                // This is a plain StartActivity, so no result code comes back here. The public
                // DisplayImageViewer differs: it uses request code 2001.
                this.StartActivity(imageCarousal);
                return;
            }

            // In multi-select mode a tap toggles membership. A tile already in Selected is
            // removed, and any other tile is added.
            if (GalleryViewModel.Selected.IndexOf(data) != -1)
            {
                GalleryViewModel.RemoveAssetIfExists(data);
            }
            else
            {
                GalleryViewModel.AddAsset(data);
            }
        }

        /// <summary>
        /// Method to request permission and decide behaviour
        /// </summary>
        /// <param name="option">Index of option selected from action sheet</param>
        /// <param name="questionId">Id of question for which media will be added</param>
        private void SelectedAction(int option, int questionId)
        {
            // Permission request in each option of alert
            switch (option)
            {
                // The option indexes follow the order of the options array built in Done_Click: 0
                // is gallery and 1 is camera. Any other index requests nothing.
                case 0:
                    {
                        // Request code 0 is matched in OnRequestPermissionsResult, which then
                        // calls FetchGallery(false).
                        RequestPermissions(new string[] { Manifest.Permission.ReadExternalStorage }, 0);

                        break;
                    }
                case 1:
                    {
                        // Code 1 asks for camera, write-storage and capture-output permissions
                        // together, and OnRequestPermissionsResult answers it by calling
                        // MediaCapture.
                        RequestPermissions(new string[] { Manifest.Permission.Camera, Manifest.Permission.WriteExternalStorage, Manifest.Permission.CaptureVideoOutput }, 1);

                        break;
                    }
            }
        }
        /// <summary>
        /// Method to display image viewer
        /// </summary>
        /// <param name="dataArray">Array of type AuditDetailAttachments</param>

        private void DisplayImageViewer(List<AuditDetailAttachments> dataArray, int questionID, int actionFindingID, ScreenType screenType, bool isFromCamera = false)
        {
            ImageCarousalActivity.ViewModel = null;
            var auditId = GalleryViewModel.AuditID;
            // This overload opens the carousel in Attaching mode at index 0, using the screen type
            // the caller passes, and it is launched without a result code.
            var viewModel = new ImageViewerViewModel(dataArray, ImageAccessType.Attaching, screenType, auditId, questionID, actionFindingID, 0, isFromCamera);
            viewModel.ImageViewerDelegate = this;
            Intent imageCarousal = new Intent(this, typeof(ImageCarousalActivity));

            ImageCarousalActivity.ViewModel = viewModel;
            this.StartActivity(imageCarousal);
        }
        #endregion
        #region -------------------Event Methods--------------

        /// <summary>
        /// Override method to execute when back button is pressed
        /// </summary>
        /// <param name="sender">Object sender</param>
        /// <param name="e">Instace of EventArgs class</param>
        private void Back_Click(object sender, EventArgs e)
        {
            // Goes through the same path as the hardware back button.
            this.OnBackButtonPressed();
        }

        /// <summary>
        /// Event handler to complete addition of media assets selected by user if multiselect is supported
        /// In case of not supported multiselect we will display image carosual
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Done_Click(object sender, EventArgs e)
        {
            //- This case is handled to response what user clicks Add icon. If the gallery was opened in editing mode previous because
            //- which is not and action sheet is does not neccessiate the multimedia dispaly, enable multmedia editing and display the action sheets
            //- by adding a few default properties.
            if (this.GalleryViewModel.IsActionSheet)
            {
                // The order of these two entries fixes the indexes that SelectedAction switches
                // on.
                string[] options = {AlteRix.DisplayStrings.Gallery.ChooseFromGallery.Localised(),
                    AlteRix.DisplayStrings.Gallery.OpenCamera.Localised(),
                };
                // args.Which is the index of the tapped row, so it is forwarded directly as the
                // option.
                CommonFunctionality.ShowAlertListDialog(this, options, "", (senderAlert, args) =>
                {
                    SelectedAction(args.Which, GalleryViewModel.QuestionID);
                });
            }
            else
            {
                //- Execute this only if floder has media else ignores
                if (GalleryViewModel.ShouldShowLocalImages())
                {
                    // This runs only when ShouldShowLocalImages returns true; otherwise Done does
                    // nothing. The literal 0 matches the int selectedIndex parameter exactly, so
                    // the call resolves to the public overload, which starts at index 0 and
                    // expects result code 2001.
                    DisplayImageViewer(GalleryViewModel.GetUserSelectedMedia(), this.GalleryViewModel.QuestionID, this.GalleryViewModel.ActionFindingInternalID, 0);
                }
            }
        }


        /// <summary>
        /// Method to display image viewer
        /// </summary>
        /// <param name="dataArray">Array of type AuditDetailAttachments</param>
        public void DisplayImageViewer(List<AuditDetailAttachments> dataArray, int questionID, int actionFindingID, int selectedIndex = 0, bool isFromCamera = false)
        {
            var auditId = GalleryViewModel.AuditID;
            ImageCarousalActivity.ViewModel = null;
            // Unlike the private overload, this one takes the screen type from the view model and
            // lets the caller choose the starting index.
            ImageCarousalActivity.ViewModel = new ImageViewerViewModel(dataArray, ImageAccessType.Attaching, GalleryViewModel.screenType, auditId, questionID, actionFindingID, selectedIndex, isFromCamera);
            ImageCarousalActivity.ViewModel.ImageViewerDelegate = this;
            Intent imageCarousal = new Intent(this, typeof(ImageCarousalActivity));
            // Because request code 2001 is used, an Ok result from the carousel makes
            // OnActivityResult call Finish, which closes this grid as well.
            this.StartActivityForResult(imageCarousal, 2001);
        }

        /// <summary>
        /// Method to update Media Attachment
        /// </summary>
        /// <param name="mediaAttachment"></param>
        public void UpdateMediaAttachment(AuditDetailAttachments mediaAttachment)
        {
            // Invokes the static ImageCarousal handler and then leaves this screen. The handler
            // must be assigned before this runs.
            ImageCarousal(mediaAttachment);
            this.OnBackButtonPressed();
        }

        /// <summary>
        /// Method to display the edited image
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="intent"></param>
        /// <param name="cameraEdit"></param>
        public void Edited_img_to_save(System.IO.Stream stream, Intent intent, CameraEdit cameraEdit)
        {
            // A null stream skips the display step, but PopView still runs, so the editor is
            // dismissed in either case.
            if (stream != null)
            {
                Bitmap bitmap = BitmapFactory.DecodeStream(stream);
                // Missing extras default to position 0, not a new image and not picked from the
                // camera.
                int position = intent.GetIntExtra("Position", 0);
                bool isEditNewImage = intent.GetBooleanExtra("NewImage", false);
                bool isFromCamera = intent.GetBooleanExtra("CamaraPicked", false);
                Displayeditedimg(bitmap, position, isEditNewImage, isFromCamera);
            }
            cameraEdit.PopView();
        }

        /// <summary>
        /// Method to open the image viewer with an edited image
        /// </summary>
        /// <param name="bitmap"></param>
        public void Displayeditedimg(Bitmap bitmap, int position, bool isEditNewImage, bool isFromCamera, bool isVideo = false)
        {
            //-- Convert bitmap to Byte Array
            var stream = new MemoryStream();
            // Re-encodes the bitmap as JPEG at quality 100 into memory, so that
            // GetImageListFromByteArray can build the attachment list from raw bytes.
            bitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, stream);
            // Passing a ScreenType value selects the private DisplayImageViewer overload, so the
            // carousel opens at index 0 with no result code.
            var bitmapdata = stream.ToArray();

            //-- Convert array to list
            DisplayImageViewer(SYDALIX.GalleryViewModel.GetImageListFromByteArray(bitmapdata, isVideo), this.GalleryViewModel.QuestionID, this.GalleryViewModel.ActionFindingInternalID, this.GalleryViewModel.screenType, isFromCamera);


        }
        #endregion

        /// <summary>
        /// Method to get result after intent
        /// </summary>
        /// <param name="requestCode"></param>
        /// <param name="resultCode"></param>
        /// <param name="data"></param>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            
            // Any exception from any branch below is caught here and discarded.
            try
            {
                switch (requestCode)
                {
                    // Request 1001 has two paths. A result carrying a data URI is treated as a
                    // picked file; otherwise the file at currentPhotoPath is checked.
                    case 1001:
                        if (resultCode == Result.Ok)
                        {
                            if (data != null && data.Data != null)
                            {
                                var tempUri = data.Data;
                                try
                                {
                                    var fileMaxSizeExceeded = false;
                                    var getfilepath = FileUtils.getPath(this, tempUri);
                                    // IsFileSizeExceeded returns a message string. A null or empty
                                    // result means the file is within the limit, and any other
                                    // text is shown as the warning.
                                    var fileSize = FileSizeHelper.IsFileSizeExceeded(new Java.IO.File(getfilepath), filemaxsize);
                                    if (!string.IsNullOrEmpty(fileSize))
                                    {
                                        fileMaxSizeExceeded = true;
                                    }

                                    if (fileMaxSizeExceeded)
                                    {
                                        CommonFunctionality.alertDialogShow(this, AlteRix.DisplayStrings.Common.Warning.Localised(), fileSize,
                                                                            null, null, true, null, null);
                                    }
                                    else
                                    {
                                        // A file within the limit is turned into an attachment
                                        // list by videoThumbnail. The ScreenType argument picks
                                        // the private overload, so no result code comes back.
                                        DisplayImageViewer(GalleryViewModel.videoThumbnail(this, tempUri, true), GalleryViewModel.QuestionID, GalleryViewModel.ActionFindingInternalID, GalleryViewModel.screenType);
                                    }

                                    // This break leaves the switch after the URI path. If the try
                                    // throws, control instead reaches the break that follows the
                                    // if/else.
                                    break;
                                }
                                catch (Exception e)
                                {
                                    //- Ignore
                                }
                            }
                            else
                            {
                                try
                                {
                                    var fileMaxSizeExceeded = false;
                                    // The camera path checks the file at currentPhotoPath against
                                    // the same limit.
                                    var fileSize = FileSizeHelper.IsFileSizeExceeded(new Java.IO.File(currentPhotoPath), this.filemaxsize);
                                    if (!string.IsNullOrEmpty(fileSize))
                                    {
                                        fileMaxSizeExceeded = true;
                                    }

                                    if (fileMaxSizeExceeded)
                                    {
                                        CommonFunctionality.alertDialogShow(this,
                                            AlteRix.DisplayStrings.Common.Warning.Localised(),
                                            fileSize,
                                            null,
                                            null,
                                            true,
                                            null,
                                            null);
                                    }
                                    else
                                    {
                                        // A camera file within the limit goes to CameraEdit. The
                                        // extra keys NewImage and CamaraPicked are the same keys
                                        // that Edited_img_to_save reads.
                                        Intent intent = new Intent(this, typeof(CameraEdit));
                                        intent.PutExtra("imagePath", currentPhotoPath);
                                        intent.PutExtra("NewImage", true);
                                        intent.PutExtra("CamaraPicked", true);
                                        this.StartActivity(intent);
                                    }
                                }
                                catch (Exception e)
                                {

                                }
                            }
                            break;

                        }
                        break;
                    // Request 1111 handles a multi-item gallery pick.
                    case 1111:
                        {
                            if (resultCode == Result.Ok)
                            {
                                if (data != null)
                                {
                                    var fileMaxSizeExceeded = "";
                                    try
                                    {
                                        // If this check throws, the message stays empty and the
                                        // media is accepted as within the limit.
                                        fileMaxSizeExceeded = FileSizeHelper.checkIfFileSizeisMoreThanLimit(filemaxsize, data, this);
                                    }
                                    catch 
                                    {
                                    }
                                    if (!string.IsNullOrEmpty(fileMaxSizeExceeded))
                                    {
                                        CommonFunctionality.alertDialogShow(this,
                                            AlteRix.DisplayStrings.Common.Warning.Localised(),
                                            fileMaxSizeExceeded,
                                            null,
                                            null,
                                            true,
                                            null,
                                            null);
                                    }
                                    else
                                    {
                                        // Handle Media Gallery
                                        var viewModel = new GalleryViewModel(
                                                                   this.GalleryViewModel.AuditID,
                                                                   this.GalleryViewModel.QuestionID,
                                                                   this.GalleryViewModel.ActionFindingInternalID,
                                                                   this.GalleryViewModel.MediaAttachementList,
                                                                   ScreenType.Global,
                                                                   GalleryMediaOpType.Editable,
                                                                   false);

                                        // A fresh Editable view model for ScreenType.Global copies
                                        // this one's IDs and attachment list and collects the
                                        // picked media. Its callback then opens the carousel with
                                        // that selection.
                                        viewModel.GetSelectedMediaFromGallery(BaseContext, data, () =>
                                        {
                                            try
                                            {
                                                // The literal 0 resolves to the public overload, so
                                                // the carousel starts at index 0 and reports back
                                                // under code 2001.
                                                DisplayImageViewer(viewModel.GetUserSelectedMedia(), this.GalleryViewModel.QuestionID, GalleryViewModel.ActionFindingInternalID, 0);
                                            }
                                            catch (Exception e)
                                            {
                                            }


                                        });

                                    }
                                }
                            }
                            break;
                        }
                    // 2001 is the code the public DisplayImageViewer uses. An Ok result closes
                    // this grid, and any other result leaves it open.
                    case 2001:
                        if (resultCode == Result.Ok)
                        {
                            Finish();
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                //- Ignore
            }
        }
        /// <summary>
        /// Method to get permission after intent
        /// </summary>
        /// <param name="requestCode"></param>
        /// <param name="permissions"></param>
        /// <param name="grantResults"></param>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Dispatches on the codes that SelectedAction sends. Any other code is ignored.
            switch (requestCode)
            {
                case 0: // Gallery Access for folder
                    {
                        FetchGallery(false);
                        break;
                    }
                case 1: // Take Camera Image for folder
                    {
                        MediaCapture();
                        break;
                    }
            }

        }

    }

}
