/*
 * Shows a set of media attachments from the static ViewModel as a swipeable full-width preview
 * strip above a small thumbnail strip, with a description box for the current item. Both strips
 * bind the same MediaAttachementList, and ViewModel.SelectedIndex is the shared cursor. Scrolling
 * the preview, tapping a thumbnail or opening an image for editing moves it, and SetImageFromList
 * keeps the title, the description and the other strip in step. Image edits open CameraEdit, and
 * OnStart registers this activity with it; Edited_img_to_save stores an edited image back into the
 * list. The Add button checks titles, then hands the media to a new action finding, saves it
 * offline or uploads it, and leaves the screen.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using AlteRix;
using SYDALIX.Controller.Audit;
using SYDALIX.Controller.BaseActivity;
using System;
using System.IO;
using Android.Net;
using SYDALIX.ReusableListAdapter;
using SYDALIX.Controller.Incident;
using System.Linq;

using Android.Util;
using Android.Runtime;
using SYDALIX.Views.Audit;
using SYDALIX.Views.Incident;
using SYDALIX.Utility;

namespace SYDALIX.Controller.Gallery
{
    /// <summary>
    /// Portrait-only activity that also acts as the scroll listener of the preview strip and as the
    /// CameraEdit listener.
    /// </summary>
    [Activity(Label = "ImageCarousalActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ImageCarousalActivity : BaseActivity.BaseActivity, View.IOnScrollChangeListener, EventImageActionListener
    {
        #region Properties

        ImageButton Back;
        Button AddImage;
        EditText ImageDescription;
        TextView Header;
        TextView NavigationTitle;
        /// <summary>
        /// Static, so a caller must assign it before this activity starts; OnCreate reads it
        /// straight away through Initialize and LoadImages. ConfirmOfflineSave and Upload pass this
        /// same instance on to AuditCreateActivity.
        /// </summary>
        public static ImageViewerViewModel ViewModel;
        RecyclerView SelectedImageRecycler;
        RecyclerView ImageRecycler;
        LinearLayoutManager ImageRecyclerLayoutManager;
        LinearLayoutManager ImageGridLayoutManager;
        /// <summary>
        /// Both adapters wrap the same MediaAttachementList, so a change to that list needs
        /// NotifyDataSetChanged on both, as Edited_img_to_save does.
        /// </summary>
        ListAdapter<AuditDetailAttachments, AuditPhotoViewHolder> ImageAdapter, ImageGridAdapter;
        /// <summary>
        /// Invoked with true after an offline save made because there is no connection; when it is
        /// null nothing is called.
        /// </summary>
        public static Action<bool> offlineSaveAction;
        /// <summary>
        /// Time of the last accepted preview tap, in SystemClock.ElapsedRealtime milliseconds; taps
        /// within 1000 ms of it are ignored.
        /// </summary>
        long LastButtonClickTime;
        #endregion

        #region Activity Methods

        /// <summary>
        /// Initialize must run before LoadImages, because LoadImages writes to the views and layout
        /// managers that Initialize looks up and creates.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.ImageCarousal);
            Initialize();
            LoadImages();
        }

        protected override void OnStart()
        {
            base.OnStart();

            // Clears any listener CameraEdit holds and registers this activity in its place; this
            // runs on every start, including when returning from the editor.
            CameraEdit.removeListener();
            CameraEdit.addListener(this);
        }

        private void Initialize()
        {

            var container = FindViewById<RelativeLayout>(Resource.Id.mainContainer);
            // The loading overlay is added to the root container so it can cover the screen while
            // Upload runs.
            container.AddView(Loader, Parameters);
            // Tapping empty background dismisses the soft keyboard.
            container.Click += onHideKeyBoard;

            Header = FindViewById<TextView>(Resource.Id.Header);

            AddImage = FindViewById<Button>(Resource.Id.AddImage);
            Back = FindViewById<ImageButton>(Resource.Id.Back);
            NavigationTitle = FindViewById<TextView>(Resource.Id.NavigationTitle);
            ImageRecycler = FindViewById<RecyclerView>(Resource.Id.ImageRecycler);
            ImageDescription = FindViewById<EditText>(Resource.Id.ImageDescription);
            SelectedImageRecycler = FindViewById<RecyclerView>(Resource.Id.SelectedImageRecycler);

            Back.Click += Back_Click;
            AddImage.Click += AddImage_Click;
            ImageDescription.TextChanged += ImageDescription_TextChanged;

            // Read mode shows a plain header; Add and Edit show the same title with a red asterisk
            // after it.
            if (ViewModel.OpType() == ImageAccessType.Read)
            {
                Header.SetText(DisplayStrings.ImageViewer.Title.Localised(), TextView.BufferType.Normal);
            }
            else
            {
                var text = DisplayStrings.ImageViewer.Title.Localised() + " *";
                var sb = new SpannableString(text);
                // The span covers only the final character, the asterisk: for a 5-character title
                // the text is 7 characters and the span runs from 6 to 7.
                sb.SetSpan(new ForegroundColorSpan(Helper.GetColor(this, Resource.Color.red)), text.Length - 1, text.Length, default(SpanTypes));
                Header.SetText(sb, TextView.BufferType.Spannable);
            }


            // Snapping makes the preview settle on one item at a time, which is what
            // OnScrollChange relies on when it takes the first visible position as the selection.
            new LinearSnapHelper().AttachToRecyclerView(ImageRecycler);
            ImageRecycler.Click += HideKeyBoard;
            ImageRecyclerLayoutManager = new LinearLayoutManager(this, LinearLayoutManager.Horizontal, false);

            ImageRecycler.SetLayoutManager(ImageRecyclerLayoutManager);
            ImageRecycler.SetOnScrollChangeListener(this);

            ImageGridLayoutManager = new LinearLayoutManager(this, LinearLayoutManager.Horizontal, false);
            SelectedImageRecycler.SetLayoutManager(ImageGridLayoutManager);
            // Gap of 10 dp between thumbnails, converted to pixels for this screen.
            var spaceItemDecoration = new GridSpaceItemDecoration(CalculatePaddingInDp(10));
            SelectedImageRecycler.AddItemDecoration(spaceItemDecoration);
            SetAutomationId();
        }
        void SetAutomationId()
        {
            // Content descriptions are set to fixed identifiers with btn or lbl prefixes for UI
            // automation.
            Back.ContentDescription = "btnBack";
            AddImage.ContentDescription = "btnSubmit";
            ImageDescription.ContentDescription = "txtImageDescription";
            NavigationTitle.ContentDescription = $"lbl{NavigationTitle.Text}";
            Header.ContentDescription = $"lbl{DisplayStrings.Attachments.Title.Localised()}";
        }
        /// <summary>
        /// Treats px as a dp value and returns pixels: ApplyDimension with Dip multiplies by the
        /// display density, so 10 at density 2.0 gives 20.
        /// </summary>
        public int CalculatePaddingInDp(int px)
        {
            DisplayMetrics metrics = new DisplayMetrics();
            GetSystemService(Context.WindowService).JavaCast<IWindowManager>().DefaultDisplay.GetMetrics(metrics);
            var padding = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, px, metrics);
            return padding;
        }
        #endregion

        #region Class Methods

        /// <summary>
        /// Loads the images.
        /// </summary>
        private void LoadImages()
        {

            // Title, description and edit controls are set for the current item, and that item is
            // marked selected, before either adapter binds.
            NavigationTitle.Text = ViewModel.GetTitle();

            ConfigureView(ViewModel.OpType());
            ViewModel.UpdateImageSelectedStatus(ViewModel.SelectedIndex, true);
            // Adapters are built once and reused; a later call only refreshes them.
            if (ImageAdapter == null)
            {
                ImageAdapter = new ListAdapter<AuditDetailAttachments, AuditPhotoViewHolder>(
                   ViewModel.MediaAttachementList,
                   (media, holder) =>
                   {
                       // SelectedIndex is switched to this row's position only while SetMedia runs
                       // and then restored, so binding a row leaves the user's current selection
                       // unchanged.
                       var currentSelectedIndex = ViewModel.SelectedIndex;
                       ViewModel.SelectedIndex = holder.AdapterPosition;
                       holder.EditAction = UpdateImage;
                       // Edit controls are enabled only when the media did not come from the
                       // camera and the mode is Edit.
                       holder.SetMedia(ViewModel, RecyclerType.Preview, (!ViewModel.IsFromCamera() && ViewModel.OpType() == ImageAccessType.Edit), true);
                       ViewModel.SelectedIndex = currentSelectedIndex;
                   },
                   Resource.Layout.Photo, SelectedImage, false);
                ImageRecycler.SetAdapter(ImageAdapter);
            }
            else
            {
                ImageAdapter.NotifyDataSetChanged();
            }
            // Both strips open scrolled to the selected item.
            ImageRecyclerLayoutManager.ScrollToPosition(ViewModel.SelectedIndex);

            if (ImageGridAdapter == null)
            {
                ImageGridAdapter = new ListAdapter<AuditDetailAttachments, AuditPhotoViewHolder>(ViewModel.MediaAttachementList,
                  (media, holder) =>
                  {
                      // Thumbnails are bound at a fixed size of 60 by 60.
                      holder.SetSize(60, 60);
                      holder.SetMedia(ViewModel, RecyclerType.Grid, true, false);
                  },
                  Resource.Layout.Photo, SelectedGrid, false);
                SelectedImageRecycler.SetAdapter(ImageGridAdapter);
            }
            else
            {
                ImageGridAdapter.NotifyDataSetChanged();
            }
            ImageGridLayoutManager.ScrollToPosition(ViewModel.SelectedIndex);

        }

        /// <summary>
        /// Hides the soft keyboard for the focused view; if nothing has focus, CurrentFocus is null
        /// and the exception is written to the console instead of propagating.
        /// </summary>
        public void onHideKeyBoard(object sender, EventArgs e)
        {
            try
            {
                var imm = (Android.Views.InputMethods.InputMethodManager)GetSystemService(Android.Content.Context.InputMethodService);
                imm.HideSoftInputFromWindow(CurrentFocus.WindowToken, Android.Views.InputMethods.HideSoftInputFlags.NotAlways);
            }
            catch (Exception ex)
            {
                System.Console.Write(ex);
            }
        }

        /// <summary>
        /// Opens CameraEdit on the tapped item's URL as an existing image, not a new or
        /// camera-picked one.
        /// </summary>
        private void UpdateImage(BottomItem item, int position)
        {
            // Recorded so that Edited_img_to_save later writes the edited bytes to this same item.
            ViewModel.SelectedIndex = position;
            var selectedMedia = ViewModel.MediaAttachementList[position];
            var intent = new Android.Content.Intent(this, typeof(CameraEdit));
            intent.PutExtra("imagePath", selectedMedia.Url);
            intent.PutExtra("NewImage", false);
            intent.PutExtra("CamaraPicked", false);
            StartActivity(intent);
        }
        /// <summary>
        /// A thumbnail tap makes that item current and scrolls the preview strip to it.
        /// </summary>
        private void SelectedGrid(AuditDetailAttachments attachment, ListAdapterClickEventArgs args)
        {
            ViewModel.SelectedIndex = args.Position;
            SetImageFromList(RecyclerType.Grid);
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Cleared on every resume so the first tap after returning is never dropped by the
            // 1000 ms guard.
            LastButtonClickTime = 0;
        }

        private void SelectedImage(AuditDetailAttachments attachment, ListAdapterClickEventArgs args)
        {
            // Debounce: a tap at 5000 ms followed by one at 5600 ms gives a gap of 600, below
            // 1000, so the second tap does nothing.
            if (Android.OS.SystemClock.ElapsedRealtime() - LastButtonClickTime < 1000)
            {
                return;
            }
            LastButtonClickTime = Android.OS.SystemClock.ElapsedRealtime();

            try
            {
                HideKeyBoard(null, null);
                // Only videos react beyond hiding the keyboard; a tapped image is left alone.
                if (ViewModel.IsVideo(args.Position))
                {
                    string url = ViewModel.GetURL(args.Position);
                    if (url != null)
                    {
                        try
                        {
                            // The file name is the text after the last slash, so a URL ending in
                            // /media/clip.mov gives clip.mov for the MIME lookup.
                            string fileName = url.Substring(url.LastIndexOf("/") + 1);
                            string mimeType = "video/mp4";
                            if (fileName != null)
                            {
                                mimeType = MediaUploadManager.GettMimeTypeFromExtension(fileName);
                            }

                            // When the extension gives no MIME type, the video is still opened as
                            // video/mp4.
                            if (mimeType == null)
                            {
                                mimeType = "video/mp4";
                            }

                            // An ActionView intent hands the video URL to whatever app can play
                            // that MIME type.
                            Intent intent = new Intent(Intent.ActionView);

                            var uri = Android.Net.Uri.Parse(url);
                            intent.SetDataAndType(uri, mimeType);
                            StartActivity(intent);
                        }
                        catch (Exception exception)
                        {

                        }

                    }
                }
            }
            catch (Exception ex)
            {

            }

        }

        /// <summary>
        /// Stores the media on the device, then returns to the caller with an OK result.
        /// </summary>
        private void ConfirmOfflineSave()
        {
            ViewModel.SaveMediaLocally();
            // For project creation, task edit and NCR edit screens the view model itself is handed
            // back through AuditCreateActivity's static field and this activity finishes.
            if (ViewModel.GetScreenType() == ScreenType.ProjectCreationScreen ||
                ViewModel.GetScreenType() == ScreenType.TaskEditScreen ||
                ViewModel.GetScreenType() == ScreenType.NCREditScreen)
            {
                // Shared static handoff: the caller reads the updated view model from this field
                // rather than from the result intent, which carries no extras.
                AuditCreateActivity.imageViewerViewModel = ViewModel;
                Android.Content.Intent intent = new Android.Content.Intent();
                SetResult(Result.Ok, intent);
                Finish();
            }
            else
            {
                // Other screens get an OK result and the activity leaves through the back
                // handling.
                Intent resultIntent = new Intent();
                SetResult(Result.Ok, resultIntent);
                NavigateToGallery();
            }
        }
        /// <summary>
        /// For the same three screens as ConfirmOfflineSave nothing is uploaded here; the view
        /// model is handed back and the activity finishes. Other screens upload with a loading
        /// overlay shown.
        /// </summary>
        private void Upload()
        {
            if (ViewModel.GetScreenType() == ScreenType.ProjectCreationScreen ||
                ViewModel.GetScreenType() == ScreenType.TaskEditScreen ||
                ViewModel.GetScreenType() == ScreenType.NCREditScreen)
            {
                AuditCreateActivity.imageViewerViewModel = ViewModel;
                Android.Content.Intent intent = new Android.Content.Intent();
                SetResult(Result.Ok, intent);
                Finish();
            }
            else
            {
                ShowLoading();
                // The callback reports overall success and, on failure, an optional list of
                // per-file errors.
                ViewModel.UploadMediaFiles((success, errorList) =>
                {
                    HideLoading();
                    if (success)
                    {
                        // Navigation is posted to the UI thread because the callback may not run
                        // on it.
                        RunOnUiThread(() =>
                       {
                           NavigateToGallery();
                       });
                    }
                    else
                    {
                        // Without an error list a generic error message is shown.
                        if (errorList == null)
                        {
                            CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Error.Localised(), DisplayStrings.Common.GeneralError.Localised(), null, null, true, null, null);
                        }
                        else
                        {
                            // Errors are numbered from 1 and joined by newlines, so two errors
                            // give "1. first" then "2. second", with no trailing newline.
                            string errorMsg = "";
                            for (int i = 0; i < errorList.Count; i++)
                            {

                                errorMsg += (i + 1).ToString() + ". " + errorList[i].Message;
                                if (i < errorList.Count - 1)
                                    errorMsg += "\n";
                            }
                            CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Error.Localised(), errorMsg, () =>
                            {
                                RunOnUiThread(() =>
                                {
                                    HideLoading();
                                });
                            }, null, true, null, null);
                        }
                    }
                });
            }

        }

        /// <summary>
        /// Leaving for the gallery is the same as pressing back.
        /// </summary>
        private void NavigateToGallery()
        {
            OnBackButtonPressed();
        }
        /// <summary>
        /// Read and Add show a read-only description and no Add button; Edit shows the button and
        /// makes the description editable over several lines.
        /// </summary>
        public void ConfigureView(ImageAccessType type)
        {
            ImageDescription.Hint = DisplayStrings.Common.TypeHere.Localised();
            switch (type)
            {
                case ImageAccessType.Read:
                case ImageAccessType.Add:
                    AddImage.Visibility = ViewStates.Gone;
                    ImageDescription.Text = ViewModel.GetDescription();
                    // InputTypes.Null stops the keyboard from editing the description.
                    ImageDescription.InputType = Android.Text.InputTypes.Null;
                    break;
                case ImageAccessType.Edit:
                    AddImage.Visibility = ViewStates.Visible;
                    AddImage.Text = DisplayStrings.Common.Add.Localised();
                    // An empty description is prefilled with the file name.
                    ImageDescription.Text = ViewModel.GetDescription() == "" ? ViewModel.GetFileName() : ViewModel.GetDescription();
                    ImageDescription.InputType = Android.Text.InputTypes.TextFlagMultiLine;
                    break;
            }
        }
        /// <summary>
        /// Refreshes the title and description for SelectedIndex, then scrolls only the strip that
        /// did not cause the change, so a Grid tap moves the preview and a Preview scroll moves the
        /// thumbnails.
        /// </summary>
        public void SetImageFromList(RecyclerType recyclerType)
        {
            ViewModel.UpdateImageSelectedStatus(ViewModel.SelectedIndex, true);
            NavigationTitle.Text = ViewModel.GetTitle();
            // Setting this text fires ImageDescription_TextChanged, whose equality check keeps the
            // view model from being rewritten with the same value.
            ImageDescription.Text = ViewModel.GetDescription();

            if (recyclerType == RecyclerType.Grid)
            {
                ImageRecyclerLayoutManager.ScrollToPosition(ViewModel.SelectedIndex);
            }
            else if (recyclerType == RecyclerType.Preview)
            {
                ImageGridLayoutManager.ScrollToPosition(ViewModel.SelectedIndex);
            }
        }
        /// <summary>
        /// Encodes the bitmap as JPEG at quality 100 and returns the whole encoded buffer.
        /// </summary>
        public byte[] Displayeditedimg(Bitmap bitmap, int position, bool isEditNewImage, bool isVideo = false)
        {
            MemoryStream stream = new MemoryStream();
            bitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, stream);
            return stream.ToArray();
        }

        /// <summary>
        /// Called with the edited image stream; a null stream changes nothing.
        /// </summary>
        public void Edited_img_to_save(System.IO.Stream stream, Android.Content.Intent intent, CameraEdit cameraEdit)
        {
            if (stream != null)
            {
                int position = intent.GetIntExtra("Position", 0);
                var byteArrayImage = Displayeditedimg(BitmapFactory.DecodeStream(stream), position, false);

                // The edited bytes replace the item at SelectedIndex, which UpdateImage set when
                // the editor was opened.
                ViewModel.UpdateImageByteArray(ViewModel.SelectedIndex, byteArrayImage);
                cameraEdit.PopView();
                // Both strips are refreshed because they show the same list.
                ImageAdapter.NotifyDataSetChanged();
                ImageGridAdapter.NotifyDataSetChanged();
            }
        }

        /// <summary>
        /// Checks run in a fixed order: every image must have a title, then a new action finding
        /// takes the media directly, then the connection decides between offline save and upload.
        /// </summary>
        private void AddImage_Click(object sender, EventArgs e)
        {
            if (!ViewModel.IsTitleAddedToAllImages())
            {
                string contentSting = $"{DisplayStrings.Common.DataNotEntered.Localised()} {DisplayStrings.ImageViewer.Title.Localised()}." +
                    $" {DisplayStrings.Common.PleaseComplete.Localised()} {DisplayStrings.ImageViewer.Title.Localised()} {DisplayStrings.Common.ToProceed.Localised()}.";

                CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Error.Localised(), contentSting, null, null, true, null, null);
                return;
            }

            if (ViewModel.IsNewActionFinding())
            {
                ViewModel.AddMediaToNewActionFidning();

                NavigateToGallery();
                return;
            }

            // With no connection the media is saved locally and offlineSaveAction is told that
            // happened.
            if (!Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                ConfirmOfflineSave();
                offlineSaveAction?.Invoke(true);
            }
            else
            {
                Upload();
            }
        }

        private void ImageDescription_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            // The trimmed text is stored only when it differs from the current description.
            var content = ImageDescription.Text.Trim();
            if (ViewModel.GetDescription() != content)
            {
                ViewModel.SetDescription(content);
            }
        }

        private void Back_Click(object sender, EventArgs e)
        {
            OnBackButtonPressed();
        }

        public void OnScrollChange(View v, int scrollX, int scrollY, int oldScrollX, int oldScrollY)
        {
            // The first visible preview item becomes the current one, and the thumbnail strip and
            // labels follow it.
            ViewModel.SelectedIndex = ImageRecyclerLayoutManager.FindFirstVisibleItemPosition();
            SetImageFromList(RecyclerType.Preview);
        }
        #endregion
    }
}
