/*
 * Shows a preview form of detail fields for a static `PreviewViewModel` and lets the user edit
 * dates, pick lists, category, cause, organisation and management-system values, attach media,
 * dictate text, and save or create the record. `OnCreate` wires the views in `Initialize`, then
 * `LoadAuditFields` binds the view model's data fields to a recycler adapter. Cell taps go through
 * `SelectedItem`, which either opens an in-screen picker or starts another activity under a
 * request code. `OnActivityResult` writes those results back into `ViewModel` and refreshes the
 * adapter. `ViewModel` must be assigned before the activity starts; when it is null, only basic
 * views are wired and no list is loaded. The header Add button runs `Done_Click`, which passes
 * `ViewModel` to its `Delegate` to create or save, depending on `segementedType`.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Android.Speech;
using Android.Graphics;
using Android.Net;
using AndroidX.Core.Widget;
using AndroidX.Core.App;
using AndroidX.RecyclerView.Widget;
using SYDALIX;
using SYDALIX.Controller.Audit;
using SYDALIX.Controller.BaseActivity;
using SYDALIX.Controller.Findings;
using SYDALIX.Controller.Gallery;
using SYDALIX.Controller.Incident;
using SYDALIX.ReusableListAdapter;
using SYDALIX.Utility;
using SYDALIX.Views;
using SYDALIX.Views.ActionFindings;
using SYDALIX.Views.Audit;
using AlteRix;
using AlteRix.Models;
using AndroidX.Fragment.App;
using Newtonsoft.Json;
using static SYDALIX.Utility.Helper;
using Android.Graphics.Drawables;
using File = Java.IO.File;
using Android.Media;
using Plugin.Connectivity;

namespace SYDALIX.Controller.ActionFindings
{    
    /// <summary>
    /// Locked to portrait. Implements the image-viewer, camera-edit, touch and popup delegate
    /// interfaces so the screens it opens can call back into it; most state is shared through
    /// static view models rather than intent extras.
    /// </summary>
    [Activity(Label = "ShortformPreview", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ShortformPreview : BaseActivity.BaseActivity, IImageViewerDelegate, IAddActionToUnsavedFindingDelegate, EventImageActionListener, View.IOnTouchListener, PreviewViewModelPopUpDelegate, FindingsActionChooseModel
    {
        /// <summary>
        /// Upper file-size limit read from the "filemaxsize" extra, 0 when absent. It is passed to
        /// the `FileSizeHelper` checks for camera, video and gallery results and forwarded to the
        /// short-form gallery screen.
        /// </summary>
        long filemaxsize;
        /// <summary>
        /// Static, so other classes can read it after `CreateFile` has run; `CreateFile` sets it to
        /// the folder where the current record's attachments are written.
        /// </summary>
        public static string documentPath = "";

        /// <summary>
        /// Request code for the management-system list opened from `SelectedItem`; its result is
        /// handled by case 2020 in `OnActivityResult`.
        /// </summary>
        protected readonly int ManagementItem = 2020;
        /// <summary>
        /// Request code shared by both organisational-scope pickers; case 4040 writes the result
        /// through `UpdateCategoryValues`.
        /// </summary>
        protected readonly int OrganisationalScopeOthersItem = 4040;
        /// <summary>
        /// Request code used for both category and cause pickers, so both results are written
        /// through `UpdateCategoryValues` in case 1012.
        /// </summary>
        protected readonly int CategoryItem = 1012;
        /// <summary>
        /// Request code for `ManagementSystemView`; case 1011 reads "Index" and
        /// "ManagementSystemList" from its result.
        /// </summary>
        private readonly int SELECT_MANAGEMENT_SYSTEM = 1011;
        /// <summary>
        /// Requested under code 1010 before an attachment is opened; `OnRequestPermissionsResult`
        /// checks both grant entries in this order (read, then write).
        /// </summary>
        private readonly string[] permissionGroup = {
            Manifest.Permission.ReadExternalStorage,
            Manifest.Permission.WriteExternalStorage };

        ImageButton CloseIcon, Add;
        protected View HeaderBar, V_View;
        LinearLayoutManager ListLayoutManager;
        /// <summary>
        /// Static and shared with the screens this activity opens; the caller assigns it before
        /// starting the activity, and its `Delegate` receives create, save and reload calls.
        /// </summary>
        public static PreviewViewModel ViewModel;
        TextView Heading, Action, Media, ViewActionFinding;
        protected RecyclerView ListRecycler, DropDownRecycler;
        /// <summary>
        /// Taken from the "OpType" extra: 0 or a missing extra gives ReadOnly, and any other value
        /// gives Editable.
        /// </summary>
        public ActionFindingsOpType opType;
        ListAdapter<DetailFieldOptionsModel, ListAdapterViewHolder> DropDownListAdapter;
        ListAdapter<DetailFieldsModel, PreviewDetailViewHolder> FindingsDetailsListAdapter;
        /// <summary>
        /// Row of the CAP attachment field last tapped. `UpdateMediaAttachment` uses it to store
        /// the returned attachment in that row.
        /// </summary>
        AuditCreateActivity.NSIndexPath nSIndexPath;
        LinearLayout DropDownLL;
        /// <summary>
        /// Row last chosen for speech input. Case 10 of `OnActivityResult` and
        /// `UpdateSelectedStringField` read it back when recognition returns.
        /// </summary>
        int position;
        /// <summary>
        /// Attachment waiting to be opened, kept so the permission callback for code 1010 can retry
        /// its download after the user grants access.
        /// </summary>
        DataFieldCAPAttachmentListItem dataFieldCAPAttachmentListItem;
        LinearLayout ActionsLayout, MediaLayout;
        public Stream ImagePathstream;
        /// <summary>
        /// True while the pick-list overlay is open. The media click handlers return early so the
        /// gallery and camera chooser cannot open over it. `SelectedOption` and `CloseIcon_Click`
        /// reset it.
        /// </summary>
        bool DropDownTaped = false;
        NestedScrollView nestedScrollViewAF;
        /// <summary>
        /// Options of the choose-action bottom sheet currently shown; the sheet's apply handler and
        /// `DoneEnable` read their `IsSelected` flags.
        /// </summary>
        FiltersSectionList filtersSectionList1;
        protected BottomSheetFragment<FilterOption, SortItemViewHolder> UpdatetoWebDialogFragment;

        /// <summary>
        /// `Initialize` must run before `LoadAuditFields`, because the latter sets its adapter on
        /// `ListRecycler`, which `Initialize` finds and gives a layout manager.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // AdjustResize shrinks the layout when the keyboard appears, so focused entry fields
            // stay reachable instead of being covered.
            Window.SetSoftInputMode(SoftInput.AdjustResize);
            SetContentView(Resource.Layout.IsoPreview);
            Initialize();
            LoadAuditFields();

        }

        /// <summary>
        /// Re-registers this activity with `CameraEdit` each time it becomes visible, so edited
        /// images come back through `Edited_img_to_save` here.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            CameraEdit.removeListener();
            CameraEdit.addListener(this);
        }
        private void Nsv_ScrollChange(object sender, NestedScrollView.ScrollChangeEventArgs e)
        {
        }

        void Initialize()
        {

            // Adds the base activity's loader view on top of the content, so `ShowLoading` and
            // `HideLoading` can cover the form during network calls.
            this.FindViewById<RelativeLayout>(Resource.Id.contents).AddView(Loader, Parameters);
            nestedScrollViewAF = FindViewById<NestedScrollView>(Resource.Id.nestedScrollViewAF);
            nestedScrollViewAF.ScrollChange += Nsv_ScrollChange;
            DropDownLL = FindViewById<LinearLayout>(Resource.Id.DropDownLL);
            HeaderBar = FindViewById(Resource.Id.headerBar);
            var backButton = (ImageButton)HeaderBar.FindViewById(Resource.Id.backButton);
            backButton.Click += BackButton_Click;
            Heading = (TextView)HeaderBar.FindViewById(Resource.Id.Heading);
            string HeadingText = Intent.GetStringExtra("Title");
            // Any non-zero "OpType" makes the screen editable. The Add button, date picker, speech
            // input and picker editability below all check this value.
            opType = Intent.GetIntExtra("OpType", 0) == 0 ? ActionFindingsOpType.ReadOnly : ActionFindingsOpType.Editable;
            Heading.Text = HeadingText;
            filemaxsize = Intent.GetLongExtra("filemaxsize", 0);

            Add = (ImageButton)HeaderBar.FindViewById(Resource.Id.addButton);
            // Invisible rather than Gone, so the header keeps its layout when the screen is
            // read-only.
            Add.Visibility = opType == ActionFindingsOpType.Editable ? ViewStates.Visible : ViewStates.Invisible;

            var bottomToolTab = FindViewById<View>(Resource.Id.BottomToolTab);
            V_View = bottomToolTab.FindViewById<View>(Resource.Id.v_view);
            Action = bottomToolTab.FindViewById<TextView>(Resource.Id.Action);
            Media=  bottomToolTab.FindViewById<TextView>(Resource.Id.Media);
            ViewActionFinding = bottomToolTab.FindViewById<TextView>(Resource.Id.ViewActionFinding);
            ActionsLayout = bottomToolTab.FindViewById<LinearLayout>(Resource.Id.ActionsLayout);
            MediaLayout = bottomToolTab.FindViewById<LinearLayout>(Resource.Id.MediaLayout);

            DropDownRecycler = FindViewById<RecyclerView>(Resource.Id.DropDownRecycler);
            var _DropDownLayoutManager = new LinearLayoutManager(this);
            DropDownRecycler.SetLayoutManager(_DropDownLayoutManager);

            ListRecycler = (RecyclerView)FindViewById(Resource.Id.listRecycler);
            ListLayoutManager=  new LinearLayoutManager(this);
            ListRecycler.SetLayoutManager(ListLayoutManager);
            // The touch listener hides the keyboard whenever the list is touched (see `OnTouch`).
            ListRecycler.SetOnTouchListener(this);

            backButton.ContentDescription = "btnBack";

            CloseIcon =  FindViewById<ImageButton>(Resource.Id.CloseIcon);
            CloseIcon.Click += CloseIcon_Click;

            // Without a view model the screen stops here: only the back and close buttons are
            // wired, and `LoadAuditFields` also returns early.
            if (ViewModel == null) return;
            // Registers this activity as the popup delegate, so the view model's action choice is
            // shown through `ShowActionView`.
            if(ViewModel != null)
                ViewModel.PreviewViewModelPopUpDelegate= this;

            // The bottom media tab appears only for create or view activities whose `SubTypeName`
            // is "Action" or "Actions". A null subtype hides it; any other subtype leaves the
            // layout's default visibility.
            if (ViewModel.segementedType == SegementedType.CreateActivity || ViewModel.segementedType == SegementedType.ViewActivity)
            {
                if (ViewModel.SubTypeName == null) bottomToolTab.Visibility = ViewStates.Gone;

                else if (ViewModel.SubTypeName == "Action" || ViewModel.SubTypeName == "Actions")
                {
                    bottomToolTab.Visibility = ViewStates.Visible;
                    ActionsLayout.Visibility = ViewStates.Gone;
                    // For Action subtypes, the media tab opens the existing attachments through
                    // `Media_Click` instead of going straight to the camera and gallery chooser.
                    MediaLayout.Click += Media_Click;
                }
            }
            else
            {
                 bottomToolTab.Visibility = ViewStates.Gone;
            }

            // The view-action link is hidden in view mode and shown otherwise; the view-mode block
            // below attaches its click handler.
            ViewActionFinding.Visibility = ViewModel.segementedType == SegementedType.ViewActivity ? ViewStates.Gone : ViewStates.Visible;
            if (ViewModel.segementedType == SegementedType.ViewActivity)
            {
                V_View.Visibility = ViewStates.Invisible;
                ViewActionFinding.Click += ViewActionFinding_Click;
                
                // A view activity with an Action subtype has already attached `Media_Click` above.
                // Removing it before adding it keeps one subscription, so a tap does not open the
                // gallery twice.
                if (ViewModel.SubTypeName == "Action" || ViewModel.SubTypeName == "Actions")
                {
                    MediaLayout.Click -= Media_Click;
                    MediaLayout.Click += Media_Click;
                }
                else
                {
                    // In view mode with other subtypes, the media tab goes straight to the gallery
                    // and camera chooser.
                    MediaLayout.Click += MediaLayout_Click;
                }
                ActionsLayout.Click += ActionsLayout_Click;

            }
            Add.Click += Done_Click;
            // Shows the attachment count; with no attachment list, the null-conditional gives a
            // null string and the label is empty.
            Media.Text = ViewModel.MediaAttachments?.Count.ToString();
        }

        /// <summary>
        /// Redraws one row only, so the other rows keep their scroll position and focus.
        /// </summary>
        void ReloadData(int index)
        {
            FindingsDetailsListAdapter.NotifyItemChanged(index);
        }

        /// <summary>
        /// The first call builds the adapter from `GetDataFields`. The bind lambda re-attaches the
        /// delete, open and cell-action callbacks to each holder every time it binds, because
        /// holders are recycled between rows. Later calls only refresh the existing adapter.
        /// </summary>
        void LoadAuditFields()
        {
            if (ViewModel == null) return;
            if (FindingsDetailsListAdapter == null)
            {
                var detailsModels = ViewModel.GetDataFields();
                FindingsDetailsListAdapter = new ListAdapter<DetailFieldsModel, PreviewDetailViewHolder>(detailsModels, (field, holder) =>
                {
                    holder.DeleteListener = DeleteListner;
                    holder.ItemViewListener = ItemLister;
                    holder.CellSelected = CellSelected;
                    // The last argument lets each cell show edit controls only when the screen is
                    // editable.
                    holder.SetDataFields(field, ViewModel, opType == ActionFindingsOpType.Editable);
                }, Resource.Layout.IsoPreviewDetailsCell, SelectedItem);
                ListRecycler.SetAdapter(FindingsDetailsListAdapter);
            }
            else
            {
                FindingsDetailsListAdapter.NotifyDataSetChanged();
            }
        }

        /// <summary>
        /// Opening an attachment needs both storage permissions. When either is missing, the item
        /// is stored and permission is requested under code 1010, and `OnRequestPermissionsResult`
        /// later downloads it.
        /// </summary>
        void ItemLister(DataFieldCAPAttachmentListItem dataFieldCAPAttachmentListItem,int pos)
        {
            this.dataFieldCAPAttachmentListItem = dataFieldCAPAttachmentListItem;
            int readpermission = (int)this.CheckSelfPermission(Manifest.Permission.WriteExternalStorage);
            if (readpermission != (int)Permission.Granted || (int)this.CheckSelfPermission(Manifest.Permission.ReadExternalStorage) != (int)Permission.Granted)
            {
                ActivityCompat.RequestPermissions(this, permissionGroup, 1010);
                return;
            }
            // An online item that has `FileContent` is opened from its URI directly; if that
            // throws, it is downloaded instead. An online item without content is always
            // downloaded first. `OpenFile` handles a missing viewer itself, so only other
            // exceptions reach this fallback.
            if (!dataFieldCAPAttachmentListItem.IsOffline)
            {
                if(!string.IsNullOrEmpty(dataFieldCAPAttachmentListItem.FileContent))
                {
                    try{OpenFile(dataFieldCAPAttachmentListItem.AttachmentURI);}
                    catch(Exception ex){
                        RequestFileDownload(dataFieldCAPAttachmentListItem);
                    }
                }
                else
                {
                    RequestFileDownload(dataFieldCAPAttachmentListItem);
                }
            }
            else
            {
                // Offline items are already on the device, so they are opened from their stored
                // URI; an item without a URI does nothing.
                if (dataFieldCAPAttachmentListItem.AttachmentURI != null)
                    OpenFile(dataFieldCAPAttachmentListItem.AttachmentURI);
            }
        }

        /// <summary>
        /// Shows the loader and starts a download that uses the item's `Description` as the file
        /// name and its URI converted by `GetImageUrl` as the source. `OnFileDownloaded` hides the
        /// loader and opens the result; `ActionCallBack` reports a save error.
        /// </summary>
        private void RequestFileDownload(DataFieldCAPAttachmentListItem dataFieldCAPAttachmentListItem)
        {
            ShowLoading();
            AndroidDownloader Downloader = new AndroidDownloader();
            Downloader.action += ActionCallBack;
            Downloader.DownloadFileWithCredientails(dataFieldCAPAttachmentListItem.Description, dataFieldCAPAttachmentListItem.AttachmentURI.GetImageUrl(), "SCS");
            Downloader.OnFileDownloaded += OnFileDownloaded;
        }

        /// <summary>
        /// Called by the downloader when it cannot save the file; it shows the localised file-save
        /// error.
        /// </summary>
        private void ActionCallBack()
        { 
            CommonFunctionality.alertDialogWithOkButtonShow(this, DisplayStrings.Common.Error.Localised(), DisplayStrings.Common.FileSaveError.Localised());
        }

        /// <summary>
        /// Hides the loader started in `RequestFileDownload`. A saved file is opened only when its
        /// path is non-empty; a failed save shows the general error alert.
        /// </summary>
        private void OnFileDownloaded(object sender, DownloadEventArgs e)
        {
            HideLoading();
            if (e.FileSaved)
            {
                if (e.Filepath.Length > 0)
                    OpenFile(e.Filepath);
            }
            else
            {
                CommonFunctionality.alertDialogWithOkButtonShow(this, DisplayStrings.Common.Error.Localised(), DisplayStrings.Common.GeneralError.Localised());
            }
        }

        /// <summary>
        /// Asks the user to confirm leaving with unsaved changes; confirming finishes the activity
        /// without saving anything.
        /// </summary>
        void ShowUserSaveAlert()
        {
            CommonFunctionality.alertDialogShow(this, "", DisplayStrings.Common.SaveAlert.Localised(), () => {
                Finish();

            }, null, true);
        }

        /// <summary>
        /// Builds an ACTION_VIEW intent for the file. The MIME type comes from the path's extension
        /// in lower case; for example, "report.PDF" gives "pdf" and then "application/pdf". A
        /// `FileProvider` content URI with a read grant lets the receiving app read a private file
        /// that a plain file URI would not expose.
        /// </summary>
        void OpenFile(string filePath)
        {
            try
            {
                File file = new File(filePath);

                Intent intent = new Intent();
                intent.AddFlags(ActivityFlags.NewTask);
                intent.SetAction(Intent.ActionView);

                String extension = MimeTypeMap.GetFileExtensionFromUrl(filePath);
                String mimeType = MimeTypeMap.Singleton.GetMimeTypeFromExtension(extension.ToLower());

                Android.Net.Uri apkURI = AndroidX.Core.Content.FileProvider.GetUriForFile(this, "com.norlania.connect.provider", file);
                intent.AddFlags(ActivityFlags.GrantReadUriPermission);
                intent.SetDataAndType(apkURI, mimeType);
                StartActivity(intent);
            }
            catch (ActivityNotFoundException)
            {
                CommonFunctionality.alertDialogWithOkButtonShow(this, DisplayStrings.Common.Error.Localised(), DisplayStrings.Common.CantOpenFile.Localised());
            }


        }

        /// <summary>
        /// The completion is posted to the UI thread because adapter notifications must run there,
        /// and it redraws only the affected row.
        /// </summary>
        void DeleteListner(DataFieldCAPAttachmentListItem DataFieldCAPAttachmentListItem, ListAdapterClickEventArgs args,int pos)
        {
            DeleteItem(DataFieldCAPAttachmentListItem, args, pos, () => {
                RunOnUiThread(() => {
                    FindingsDetailsListAdapter.NotifyItemChanged(pos);
                });
            });
        }
        /// <summary>
        /// Deletes the CAP attachment at section 0, row `pos`. A null item returns without calling
        /// the view model.
        /// </summary>
        void DeleteItem(DataFieldCAPAttachmentListItem DataFieldCAPAttachmentListItem, ListAdapterClickEventArgs args,  int pos, Action action)
        {
            try
            {
                if (DataFieldCAPAttachmentListItem == null)
                    return;

                ViewModel.DeleteSelectedCAPAttachment(new CIndexPath(0, pos), DataFieldCAPAttachmentListItem, action);
            }
            catch (Exception exc)
            { }
        }

        /// <summary>
        /// `STT` starts speech input only when the screen is editable. It records the row, marks it
        /// selected, scrolls to it and puts the cursor at the end of its text. `RemoveItem` removes
        /// the value whose index arrives boxed in `obj`.
        /// </summary>
        void CellSelected(BottomItem item, int position, object obj)
        {
            switch (item)
            {
                case BottomItem.STT:
                    if (opType == ActionFindingsOpType.Editable)
                    {
                        this.position = position;
                        try
                        {
                            FindingsDetailsListAdapter.selectedPosition = position;
                            // `FindViewHolderForAdapterPosition` returns null for a row that is
                            // not laid out. The empty catch still lets speech input start in that
                            // case; only the focus step is skipped.
                            EditText v = this.ListRecycler.FindViewHolderForAdapterPosition(position).ItemView.FindViewById<EditText>(Resource.Id.valueEntry);
                            ListRecycler.SmoothScrollToPosition(position);
                            v.RequestFocus();
                            v.SetSelection(v.Text.Length);
                        }
                        catch { }

                        StartMicRecording(position);
                    }
                    break;
                case BottomItem.RemoveItem:
                    // The completion refreshes the whole list once the view model has removed the
                    // value, and the row is redrawn at once as well.
                    ViewModel.DeleteSelectedValue(new CIndexPath(0, position), (int)obj, FindingsDetailsListAdapter.NotifyDataSetChanged);
                    FindingsDetailsListAdapter.NotifyItemChanged(position);
                    break;
            }
        }

        /// <summary>
        /// The option index comes from the chooser built in `MediaLayout_Click`: 0 is the gallery
        /// and 1 is the camera. `OnRequestPermissionsResult` continues with `FetchGallery` or
        /// `MediaCapture` under the matching `MediaOptions` code.
        /// </summary>
        void SelectedAction(int option)
        {
            switch (option)
            {
                case 0:

                    RequestPermissions(new string[] { Manifest.Permission.ReadExternalStorage, Manifest.Permission.WriteExternalStorage }, (int)MediaOptions.PhotoGallery);
                    break;
                case 1:
                    RequestPermissions(new string[] { Manifest.Permission.Camera, Manifest.Permission.WriteExternalStorage, Manifest.Permission.CaptureVideoOutput, Manifest.Permission.ReadExternalStorage}, (int)MediaOptions.Camera);
                    break;
            }
        }

        /// <summary>
        /// Sends a tapped cell to an editor according to its field type. Some types open in-screen
        /// pickers; others start selector activities whose results return through
        /// `OnActivityResult` under the request code used here.
        /// </summary>
        void SelectedItem(DetailFieldsModel dataField, ListAdapterClickEventArgs args)
        {

            switch (dataField.FieldType)
            {
                case FindingsViewModel.DataFieldDateTime:
                    {
                        // Date fields do nothing when the view model blocks interaction or the
                        // field is read-only, and the picker opens only on an editable screen.
                        if (!ViewModel.IsUserInteractionEnabled() || dataField.ReadOnly)
                            return;

                        HideKeyBoard(dataField, args);
                        if (opType == ActionFindingsOpType.Editable)
                        {
                            string s = ViewModel.GetSelectedDateForPicker(new CIndexPath(0, args.Position));
                            OpenDateComponent(s,args.Position);
                        }
                        break;
                    }
                // Unit-of-measure and HTML cells handle their own input or are display-only, so a
                // tap does nothing here.
                case FindingsViewModel.DataFieldUnitOfMeasure:
                    break;
                case FindingsViewModel.DataFieldHtml:
                    break;
                case FindingsViewModel.DataFieldPickList:
                    {
                        if (!ViewModel.IsUserInteractionEnabled() || dataField.ReadOnly)
                            return;
                        // The flag is set before the read-only check, so the media handlers stay
                        // blocked until the overlay is closed or an option is chosen.
                        DropDownTaped = true;
                        HideKeyBoard(dataField, args);
                        if (opType == ActionFindingsOpType.ReadOnly) return;

                        DropDownLL.Visibility = ViewStates.Visible;
                        DropDownRecycler.Visibility = ViewStates.Visible;
                        // Opens the drop-down overlay with this field's options. The field's row
                        // index is passed as `selectedIndex`, so `SelectedOption` knows which
                        // field to update.
                        LoadPickList(ViewModel.GetDataFields()[args.Position].Options.MSCategoryList.ToList(), args.Position);
                    }
                    break;
                case FindingsViewModel.DataFieldCategory:
                    {
                        HideKeyBoard(dataField, args);
                        // `MultiSelectViewPager` reads its view model and `selectedCreateIndex`
                        // from static fields, so the old model is cleared before the new one is
                        // built. Selection is allowed only when the field is not read-only and the
                        // screen is editable. The result comes back under `CategoryItem`.
                        MultiSelectViewPager.ViewModel = null;
                        var intent = new Intent(this, typeof(MultiSelectViewPager));
                        var DisplaName = dataField.DisplayName;
                        List<string> dd = new List<string>();
                        dd.Add("Categories");
                        var list = ViewModel.GetCategoriesValue(new CIndexPath(0, args.Position));
                        MultiSelectViewPager.ViewModel = new BreadCrumTabViewModel(DisplaName, dd, list, (dataField.ReadOnly || opType != ActionFindingsOpType.Editable) ? false : true, dataField.AllowMultiple, 0, null, true)
                        { Title = dataField.DisplayName };

                        MultiSelectViewPager.selectedCreateIndex = new CIndexPath(0, args.Position);
                        intent.PutExtra("doneVisible", opType == ActionFindingsOpType.Editable ? true : false);
                        StartActivityForResult(intent, CategoryItem);
                    }
                    break;
                case FindingsViewModel.DataFieldCause:
                    {
                        // Same flow as categories but with the "Causes" tab and cause values. It
                        // reuses the `CategoryItem` request code, so the result also goes through
                        // `UpdateCategoryValues`.
                        HideKeyBoard(dataField, args);
                        MultiSelectViewPager.ViewModel = null;
                        var intent = new Intent(this, typeof(MultiSelectViewPager));
                        var DisplaName = dataField.DisplayName;
                        List<string> dd = new List<string>();
                        dd.Add("Causes");
                        var list = ViewModel.GetCausesValue(new CIndexPath(0, args.Position));
                        MultiSelectViewPager.ViewModel = new BreadCrumTabViewModel(DisplaName, dd, list, (dataField.ReadOnly || opType != ActionFindingsOpType.Editable) ? false : true, dataField.AllowMultiple, 0, null, true)
                    { Title = dataField.DisplayName };

                        MultiSelectViewPager.selectedCreateIndex = new CIndexPath(0, args.Position);
                        intent.PutExtra("doneVisible", opType == ActionFindingsOpType.Editable ? true : false);
                        StartActivityForResult(intent, CategoryItem);
                    }
                    break;
                // Organisation units, private groups and management-system categories share one
                // handler. The branches are tried in order: location-scope names, then "Others" or
                // any node type that has locations in the stored tree, then an options list, and
                // otherwise an empty-options alert.
                case FindingsViewModel.DataFieldOrganisationUnit:
                case DatafieldType.PrivateGroup:
                case FindingsViewModel.DataFieldManagementSystemCategory:
                    {
                        HideKeyBoard(dataField, args);
                        // True when the tree response stored under `GetTreeTag` has at least one
                        // location entry for this field's node type. This sends such fields to the
                        // tree picker even when they are not the "Others" scope.
                        bool isLocationDisplay = RealmManager.GetObject<GetTreeResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.GetTreeTag)).ConvertTolocationsDetail(dataField.NodeType).Count > 0;
                        if (dataField.Name == DatafieldName.OrganisationalScopeLocations ||
                                            dataField.Name == DatafieldName.OrganisationalScopeLocationsInternal ||
                                            dataField.Name == DatafieldName.OrganisationalScopeLocationsExternal)
                        {
                            var intent = new Intent(this, typeof(MultiSelectViewPager));
                            MultiSelectViewPager.ViewModel = null;
                            var DisplaName = dataField.DisplayName;
                            List<string> dd = new List<string>();
                            dd.Add("LocationType");
                            // Location scopes always open on a single "LocationType" tab, unlike
                            // the branch below, which uses the field's own node type as the tab.
                            var list = ViewModel.GetOrganisationstructureValues(new CIndexPath(0, args.Position), "LocationType");
                            var crumViewmodel = new BreadCrumTabViewModel(DisplaName, dd, list, (dataField.ReadOnly || opType != ActionFindingsOpType.Editable) ? false : true, dataField.AllowMultiple, ViewModel.GetVersionItemId(), dataField.Name, true) { Title = dataField.DisplayName };
                            MultiSelectViewPager.selectedCreateIndex = new CIndexPath(0, args.Position);
                            MultiSelectViewPager.ViewModel = crumViewmodel;
                            intent.PutExtra("doneVisible", opType == ActionFindingsOpType.Editable ? true : false);
                            StartActivityForResult(intent, OrganisationalScopeOthersItem);
                        }
                        else if(dataField.Name == DatafieldName.OrganisationalScopeOthers || isLocationDisplay)
                        {
                            var intent = new Intent(this, typeof(MultiSelectViewPager));
                            MultiSelectViewPager.ViewModel = null;
                            var DisplaName = dataField.DisplayName;
                            List<string> dd = new List<string>();
                            dd.Add(dataField.NodeType);
                            var list = ViewModel.GetOrganisationstructureValues(new CIndexPath(0, args.Position), dataField.NodeType);
                            var crumViewmodel = new BreadCrumTabViewModel(DisplaName, dd, list, (dataField.ReadOnly || opType != ActionFindingsOpType.Editable) ? false : true, dataField.AllowMultiple, ViewModel.GetVersionItemId(), dataField.Name, true) { Title = dataField.DisplayName };
                            MultiSelectViewPager.selectedCreateIndex = new CIndexPath(0, args.Position);
                            MultiSelectViewPager.ViewModel = crumViewmodel;
                            intent.PutExtra("doneVisible", opType == ActionFindingsOpType.Editable ? true : false);
                            StartActivityForResult(intent, OrganisationalScopeOthersItem);
                        }
                        else if (dataField.Options.MSCategoryList.Count() > 0)
                        {
                            // Before the management list opens, each option whose Id matches a
                            // saved value is marked checked. The change is wrapped in
                            // `RealmManager.Update` because the options are stored objects.
                            // `First` throws when no option matches, and the catch skips that
                            // value.
                            if (dataField.Value != null)
                            {
                                foreach (var _field in dataField.Value.ValueList)
                                {
                                    try
                                    {
                                        var selectedField = dataField.Options.MSCategoryList.Where(i => i.Id == _field.Id).First();
                                        if (selectedField != null)
                                            RealmManager.Update(new Action(() =>
                                            {
                                                selectedField.IsChecked = true;
                                            }));
                                    }
                                    catch(Exception ex) { }
                                }
                            }
                            ManagementSystemViewActivity.ManagementOwnerViewModel = null;
                            var intent = new Intent(this, typeof(ManagementSystemViewActivity));

                            
                            // Each option is cast to `RecordOptions`, the type
                            // `ManagementOwnerViewModel` takes.
                            var data = dataField.Options.MSCategoryList.ToList().ConvertAll((arg) => (RecordOptions)arg);
                            var viewModel = new ManagementOwnerViewModel(data, (dataField.ReadOnly || opType != ActionFindingsOpType.Editable) ? false : true);
                            viewModel.SelectedIndex = args.Position;
                            MultiSelectViewPager.selectedCreateIndex = new CIndexPath(0, args.Position);
                            // The management screen's mode depends only on the field's read-only
                            // flag, while the view model's editable flag above also requires an
                            // editable screen.
                            ManagementSystemViewActivity.opType = (ActionFindingsOpType)(dataField.ReadOnly ? ActionFindingsOpType.ReadOnly : ActionFindingsOpType.Editable);
                            ManagementSystemViewActivity.ManagementOwnerViewModel = viewModel;
                            var CIndexPath = new CIndexPath(0, args.Position);
                            
                            intent.PutExtra("Title", dataField.DisplayName);
                            intent.PutExtra("Index", args.Position);
                            // The row index is sent as JSON; case 2020 reads it back from the
                            // "SelectedCIndex" extra.
                            intent.PutExtra("CIndexPath", JsonConvert.SerializeObject(CIndexPath).ToString());
                            intent.PutExtra("doneVisible", opType == ActionFindingsOpType.Editable ? true : false);
                            StartActivityForResult(intent, ManagementItem);
                        }
                        else
                        {
                            // Reached when the field has no options to choose from.
                            CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.OptionsEmptyAlert.Localised(), "");
                        }
                    }
                    break;
                case FindingsViewModel.DataFieldCAPAttachment:
                    {
                        if (!ViewModel.IsUserInteractionEnabled() || dataField.ReadOnly)
                            return;
                        HideKeyBoard(dataField, args);
                        // Remembers the CAP attachment row before the chooser opens, so
                        // `UpdateMediaAttachment` can later place the new file in this field.
                        nSIndexPath = new AuditCreateActivity.NSIndexPath(0, args.Position);
                        MediaLayout_Click(null, null);
                    }
                    break;

            }
        }


        /// <summary>
        /// Marks the row as selected in the adapter, then starts recognition under request code 10,
        /// which `OnActivityResult` handles. Devices without a microphone feature get an alert
        /// instead.
        /// </summary>
        void StartMicRecording(int position)
        {
            if (FindingsDetailsListAdapter != null)
            {
                FindingsDetailsListAdapter.selectedPosition = position;
            }
            if (PackageManager.HasSystemFeature(PackageManager.FeatureMicrophone) == false)
            {
                CommonFunctionality.alertDialogShow(this, "", DisplayStrings.MicroPhone.NoMicrophone.Localised(), () =>
                {
                    return;
                }, null);
            }
            else
            {
                try
                {
                    StartMicRecordingActivity(10);
                }
                catch (Exception ex) { }
            }
        }

        /// <summary>
        /// A non-null string from the mandatory-field check is the message to show, and saving
        /// stops. Otherwise the loader is shown, and the view model's delegate creates a new record
        /// or saves an existing one, depending on the segment type.
        /// </summary>
        void Done_Click(object sender, EventArgs e)
        {
            
            var emptyMandatoryFields = ViewModel.CheckIfMandatoryFieldsFilled();
            if (emptyMandatoryFields != null)
            {
                CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Error.Localised(), emptyMandatoryFields);
                return;
            }
            ShowLoading();
            if (ViewModel.segementedType == SegementedType.CreateActivity)
            {
                ViewModel?.Delegate?.CreateRecordAsync(ViewModel, (errorList) =>
                {
                    HideLoading();
                    // A null error list means success: the parent screen is reloaded and this
                    // activity closes.
                    if (errorList == null)
                    {
                        ViewModel.Delegate.ReloadParentView();
                        Finish();
                        return;
                    }
                    else if (errorList != null && errorList?.Count > 0 && errorList[0].Message == DisplayStrings.Common.Offline.Localised())
                    {
                        if (ViewModel.dataSource?.GetModel() is ActionShortFormModel)
                        {
                            Finish();
                            return;
                        }
                    }
                    // Numbers the messages and joins them with newlines; for example, errors "A"
                    // and "B" become "1. A\n2. B", with no trailing newline.
                    var errorMessage = "";
                    for (var i = 0; i < errorList.Count; i++)
                    {
                        errorMessage += (i + 1) + ". " + errorList[i].Message;
                        if (i < errorList.Count - 1)
                            errorMessage += "\n";
                    }
                    CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Error.Localised(), errorMessage);
                });
            }
            else if (ViewModel.segementedType == SegementedType.ViewActivity)
            {
                // In view mode with no connection, the parent is reloaded and the screen closes
                // without calling save.
                if (!CrossConnectivity.Current.IsConnected)
                {
                    ViewModel?.Delegate?.ReloadParentView();
                    Finish();
                    return;
                }
                ViewModel?.Delegate?.SaveRecordAsync(ViewModel, (shouldNavigateback, errorList) =>
                {
                    HideLoading();
                    if (errorList == null)
                    {
                        // A successful save closes the screen only when the delegate reports
                        // `shouldNavigateback`.
                        if (shouldNavigateback)
                        {
                            ViewModel.Delegate.ReloadParentView();
                            Finish();
                        }
                    }
                    else
                    {
                        // A no-content error is shown without a title, then an Ok result is set
                        // and the screen closes once the user dismisses it.
                        if (errorList.IsNoContentError())
                        {
                            ShowResponseWithoutTitle(this, errorList, false, () =>
                            {
                                var intent = new Intent();
                                SetResult(Result.Ok, intent);
                                Finish();
                            });
                            return;
                        }
                        var errorMessage = "";
                        for (var i = 0; i < errorList.Count; i++)
                        {
                            errorMessage += (i + 1) + ". " + errorList[i].Message;
                            if (i < errorList.Count - 1)
                                errorMessage += "\n";
                        }
                        CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Error.Localised(), errorMessage);
                    }
                });
            }
        }

        void ViewActionFinding_Click(object sender, EventArgs e)
        {

        }
        void ActionsLayout_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Returns early while the pick list is open. With existing attachments, it opens the
        /// short-form gallery, identified by `RecordId` in view mode and `ParentRecordId`
        /// otherwise, both parsed as integers. Without attachments it falls back to the camera and
        /// gallery chooser.
        /// </summary>
        void Media_Click(object sender, EventArgs e)
        {
            if(DropDownTaped)
                return;
            
            if (ViewModel.MediaAttachments != null && ViewModel.MediaAttachments.Count > 0)
            {
               try
               {
                    var mediaViewModel = new GalleryViewModel(ViewModel.segementedType == SegementedType.ViewActivity ? int.Parse(ViewModel.RecordId) : int.Parse(ViewModel.ParentRecordId), 0, 0, ViewModel.MediaAttachments, ScreenType.SHORT_FORM, GalleryMediaOpType.Editable);
                    var intent = new Intent(this, typeof(ShortformPreviewGallary));
                    // The gallery screen reads both view models from static fields. Its static
                    // `AddImage` and `RemoveImage` events are routed to this activity's attachment
                    // handlers. Closing it returns under 4041, which refreshes the count.
                    ShortformPreviewGallary.PreviewViewModel = ViewModel;
                    ShortformPreviewGallary.GalleryViewModel = mediaViewModel;
                    ShortformPreviewGallary.AddImage += UpdateMediaAttachments;
                    ShortformPreviewGallary.RemoveImage += DeleteMediaAttachments;
                    intent.PutExtra("filemaxsize", filemaxsize);
                    StartActivityForResult(intent, 4041);
                }
                catch(Exception er){}
            }
            else
            {
                MediaLayout_Click(sender, e);
            }
        }


        //To delete attachment 
        void DeleteMediaAttachments(AuditDetailAttachments auditDetailAttachments)
        {
            // Removes the attachment from the view model's media list.
            ViewModel.RemoveMedia(auditDetailAttachments, true);
        }

        /// <summary>
        /// Writes the file to the record's attachment folder first, then adds an offline copy.
        /// Slashes in the file name are replaced by dashes, as `CreateFile` does, so the stored
        /// name matches the file on disk. The raw bytes go into both `MediaData` and `FileData`.
        /// </summary>
        void UpdateMediaAttachments(AuditDetailAttachments auditDetailAttachments)
        {
            CreateFile(auditDetailAttachments);
            AuditDetailAttachments mediaData = new AuditDetailAttachments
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

            ViewModel.AddMedia(mediaData);
        }

        /// <summary>
        /// Divides by 1024 until the value is 1024 or less and picks the matching unit. For
        /// example, 1,572,864 gives 1536 KB, then 1.5, shown as "1.50 MB". Exactly 1024 stays
        /// "1,024.00 bytes" because the comparison is strict, and 0 gives "0.00 bytes". The `N2`
        /// format uses the current culture's separators.
        /// </summary>
        string GetFileSize(int fileLength)
        {
            try
            {

                float len = (float)(fileLength);

                int order = 0;
                string[] sizes = { "bytes", "KB", "MB", "GB", "TB", "PB", "EB", "ZB", "YB" };
                while (len > 1024F)
                {
                    len = (float)(len / 1024);
                    order++;
                }

                return String.Format("{0:N2} {1}", len, sizes[order]);
            }
            catch (Exception ex)
            {
                return "";
            }
        }


        /// <summary>
        /// Blocked while the pick list is open. The order of the two items sets `args.Which`, which
        /// `SelectedAction` reads as 0 for the gallery and 1 for the camera, so the list and the
        /// switch must stay in the same order.
        /// </summary>
        void MediaLayout_Click(object sender, EventArgs e)
        {
            if (DropDownTaped)
                return;
            
            string[] items = { DisplayStrings.Gallery.ChooseFromGallery.Localised(), DisplayStrings.Gallery.OpenCamera.Localised() };
            CommonFunctionality.ShowAlertListDialog(this, items, "",(senderAlert, args) =>
            {
                SelectedAction(args.Which);
            });
        }

        /// <summary>
        /// Hides the keyboard first. When offline, the parent screen is reloaded before the
        /// activity finishes; `base.OnBackPressed` is not called.
        /// </summary>
        public override void OnBackPressed()
        {
            HideKeyBoard(null, null);
            if(!CrossConnectivity.Current.IsConnected)
            {
                ViewModel?.Delegate?.ReloadParentView();
                Finish();
            }
            Finish();
        }

        /// <summary>
        /// If the view model reports changes worth warning about, the user must confirm leaving;
        /// otherwise the base class's back handling runs.
        /// </summary>
        void BackButton_Click(object sender, EventArgs e)
        {
            HideKeyBoard(sender, e);
            if (ViewModel.ShouldShowWarningAlert())
            {
                ShowUserSaveAlert();
            }
            else
            {
                OnBackButtonPressed();
            }
        }

        public void AddNewActionToUnsavedFinding(AuditDetailActionFinding action)
        {
        }
        /// <summary>
        /// Called with a newly captured or picked attachment for the CAP field remembered in
        /// `nSIndexPath`. The completion reloads the list on the UI thread.
        /// </summary>
        public void UpdateMediaAttachment(AuditDetailAttachments mediaAttachment)
        {
            UpdateCAPAttachment(nSIndexPath, mediaAttachment, () =>
            {
                RunOnUiThread(() =>
                {
                    FindingsDetailsListAdapter.NotifyDataSetChanged();
                });
            });
        }

        /// <summary>
        /// The adapter is created once and reused, and later calls replace its list contents in
        /// place. `selectedPosition` is set to the field row, not to an option, because
        /// `SelectedOption` reads it to find the field to update.
        /// </summary>
        void LoadPickList(List<DetailFieldOptionsModel> Options, int selectedIndex)
        {
            if (DropDownListAdapter == null)
            {
                DropDownListAdapter = new ListAdapter<DetailFieldOptionsModel, ListAdapterViewHolder>(Options, (option, holder) =>
                {
                    var data = (RecordOptions)option;
                    holder.genericText.Text =  data.DisplayValue;
                }, Resource.Layout.IsoFilterLevel, SelectedOption);
                DropDownRecycler.SetAdapter(DropDownListAdapter);
            }
            else
            {
                DropDownListAdapter._list.Clear();
                DropDownListAdapter._list.AddRange(Options);
            }
            DropDownListAdapter.NotifyDataSetChanged();
            DropDownListAdapter.selectedPosition = selectedIndex;
        }

        /// <summary>
        /// Opens the management list for a field. The result returns under 1011 and is applied by
        /// `UpdateManagementContents` using the "Index" extra sent here.
        /// </summary>
        public void ManagementSystemView(DetailFieldsModel fields, int position)
        {
            ManagementSystemViewActivity.ManagementOwnerViewModel = null;
            ManagementSystemViewActivity.ManagementOwnerViewModel = new ManagementOwnerViewModel(fields._Options, !fields.ReadOnly) { SelectedIndex = position };
            ManagementSystemViewActivity.opType = opType;
            var intent = new Intent(this, typeof(ManagementSystemViewActivity));
            intent.PutExtra("Title", fields.FieldLabel);
            intent.PutExtra("Index", position);
            StartActivityForResult(intent, SELECT_MANAGEMENT_SYSTEM);
        }

        /// <summary>
        /// A null date string opens no picker, and an empty one starts from now. Other values are
        /// parsed with the invariant culture. Android months are zero-based, so March (3) is passed
        /// as 2.
        /// </summary>
        private void OpenDateComponent(string SelectedDate, int selectedIndex)
        {
            if (SelectedDate == null) { return; }
            DateTime date = SelectedDate.Length == 0 ? DateTime.Now : DateTime.Parse(SelectedDate, CultureInfo.InvariantCulture);

            int month = date.Month - 1;

            DatePickerDialog dialog = new DatePickerDialog(this, (s, args) => OnDateSet(s, args, date, selectedIndex), date.Year, month, date.Day);

            dialog.DatePicker.MinDate = CalendarHelper.GetMinDate();
            // The date is applied again after the min and max bounds from `CalendarHelper` are
            // set, so the picker shows the parsed date within those bounds.
            dialog.DatePicker.MaxDate = CalendarHelper.GetMaxDate();

            dialog.DatePicker.UpdateDate(date.Year, date.Month - 1, date.Day);
            dialog.Show();
        }

        /// <summary>
        /// After a date is chosen, a time picker opens, starting at the original hour and minute.
        /// Its callback combines both parts; for example, month index 0 at 9:05 builds "...-1-...
        /// 9:5", which "yyyy-M-d H:m" accepts because single-letter specifiers also take two
        /// digits. The value is formatted by `FormatDateTime` and stored, and the list refreshes.
        /// </summary>
        private void OnDateSet(object sender, DatePickerDialog.DateSetEventArgs e, DateTime parsedDate, int index)
        
        {
            TimePickerFragment timePickerFragment = TimePickerFragment.NewInstance((time) =>
            {
                var month = e.Month + 1;
                var date = DateTime.ParseExact(e.Year + "-" + month  + "-" + e.DayOfMonth + " " + time.Hours +":" + time.Minutes,"yyyy-M-d H:m",null);
                ViewModel.UpdateValuesForDateField(new CIndexPath(0, index), CommonFunctionality.FormatDateTime(date), FindingsDetailsListAdapter.NotifyDataSetChanged);
            }, parsedDate.Hour, parsedDate.Minute);
            SupportFragmentManager.BeginTransaction().Add(timePickerFragment, TimePickerFragment.TAG).Commit();
        }

        /// <summary>
        /// Closes the overlay and clears the tap flag. `args.Position` is the chosen option, and
        /// the adapter's `selectedPosition` holds the field row set by `LoadPickList`.
        /// </summary>
        void SelectedOption(DetailFieldOptionsModel option, ListAdapterClickEventArgs args)
        {
            DropDownTaped = false;
            DropDownRecycler.Visibility = ViewStates.Gone;
            DropDownLL.Visibility = ViewStates.Gone;

            ViewModel.UpdatePickListValues(args.Position, new CIndexPath(0, DropDownListAdapter.selectedPosition));
            FindingsDetailsListAdapter.NotifyDataSetChanged();
        }

       /// <summary>
       /// -1 means the result had no "Index" extra and is ignored; otherwise only that row is
       /// redrawn.
       /// </summary>
       void UpdateManagementContents(List<DetailFieldOptionsModel> listContents, int index)
        {
            if (index != -1)
            {
                ViewModel.UpdateSelectedAuditField(new CIndexPath(0, index), listContents);
                ReloadData(index);
            }
        }


        /// <summary>
        /// Converts the first selected breadcrumb into a location value for the view model. If any
        /// conversion throws it returns null, and case 1010 then skips the update.
        /// </summary>
        LocationFilterAPI LocationViewSource_SelectedLocation(BreadCrumModel loc)
        {

            try
            {
                LocationFilterAPI location = new LocationFilterAPI
                {
                    Name = loc.Name,
                    Id = (int)loc.Id,
                    ParentId = (int)loc.ParentId,
                    Type = loc.Type,
                };
                return location;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        /// <summary>
        /// Opens the image carousel at the first item for the given media. Setting this activity as
        /// `ImageViewerDelegate` lets the viewer report the result through `UpdateMediaAttachment`.
        /// </summary>
        public void DisplayImageViewer(List<AuditDetailAttachments> dataArray,int questionID,int actionFindingID, bool camaraPicked)
        {
            ImageCarousalActivity.ViewModel = null;
            int Position = 0;
            ImageViewerViewModel imageViewerViewModel = new ImageViewerViewModel(dataArray, ImageAccessType.COMMUNITY_AUDITS,ScreenType.SHORT_FORM, Position,questionID,actionFindingID, 0, camaraPicked);
            imageViewerViewModel.ImageViewerDelegate = this;

            Intent intent = new Intent(this, typeof(ImageCarousalActivity));
            ImageCarousalActivity.ViewModel = imageViewerViewModel;
            StartActivity(intent);

        }
        /// <summary>
        /// `CameraEdit` calls this with the edited image. The extras default to position 0, not a
        /// new image, and camera-picked. `PopView` runs even when no stream came back.
        /// </summary>
        public void Edited_img_to_save(Stream stream, Intent intent, CameraEdit cameraEdit)
        {
            if (stream != null)
            {
                ImagePathstream = stream;
                Displayeditedimg(BitmapFactory.DecodeStream(stream), intent.GetIntExtra("Position", 0),intent.GetBooleanExtra("NewImage", false), intent.GetBooleanExtra("CamaraPicked", true));
            }
            cameraEdit.PopView();
        }
        /// <summary>
        /// Re-encodes the bitmap as JPEG at quality 100 into a byte array. The viewer is opened on
        /// the UI thread because this callback can arrive from another thread.
        /// </summary>
        public void Displayeditedimg(Bitmap bitmap, int position,bool isEditNewImage, bool camaraPicked,bool isVideo=false)
        {
            var stream = new MemoryStream();
            bitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, stream);
            byte[] bytar = stream.ToArray();
           
            RunOnUiThread(new Action(() =>
            {
                DisplayImageViewer(GalleryViewModel.GetImageListFromByteArray(bytar, isVideo),0,0,camaraPicked);
            }));
        }

        /// <summary>
        /// Writes the attachment bytes to MyDocuments/AttachmentsLocDir/recordId/fileName, creating
        /// missing folders. Create activities, and records without an id, use the temporary
        /// attachments folder. Bytes are read from the file at `Url` when set, otherwise taken from
        /// `MediaData`.
        /// </summary>
        void CreateFile(AuditDetailAttachments auditDetailAttachments)
        {
            var fName = auditDetailAttachments.FileName?.Replace("/", "-");
            string extDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
             fName ??= "";
            var recordId = !string.IsNullOrEmpty(ViewModel.RecordId) ? ViewModel.RecordId ?? "" : Constants.RecordTempAttachmentsDir;
            if (ViewModel.segementedType == SegementedType.CreateActivity)
            {
                recordId = Constants.RecordTempAttachmentsDir;
            }
            var documentFileName = "";
            try
            {
                documentFileName = System.IO.Path.Combine(extDir, Constants.AttachmentsLocDir, recordId, fName);
                documentPath = System.IO.Path.Combine(extDir, Constants.AttachmentsLocDir, recordId);
                Java.IO.File file = new Java.IO.File(documentPath);
                if (!file.Exists())
                {
                    file.Mkdirs();
                }
                Stream f = null;
                byte[] bytes;
                if (auditDetailAttachments.Url != null)
                {
                    // The `Url` is treated as a local file path and read through the content
                    // resolver into memory before it is written out.
                    f = ContentResolver.OpenInputStream(Android.Net.Uri.FromFile(new Java.IO.File(auditDetailAttachments.Url)));
                    using (var ms = new MemoryStream())
                    {
                        f.CopyTo(ms);
                        bytes = ms.ToArray();
                    }
                }
                else
                {
                    bytes = auditDetailAttachments.MediaData;
                }
                Java.IO.FileOutputStream outputStream = new Java.IO.FileOutputStream(new Java.IO.File(documentFileName));
                outputStream.Write(bytes);
                outputStream.Flush();
                outputStream.Close();
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Writes the file and adds an offline copy to the media list, as `UpdateMediaAttachments`
        /// does. Only corrective-action-plan forms also record it in the CAP field at `indexPath`,
        /// and only that branch runs the completion. The list and count refresh at once in both
        /// cases.
        /// </summary>
        void UpdateCAPAttachment(AuditCreateActivity.NSIndexPath indexPath, AuditDetailAttachments auditDetailAttachments, Action completion)
        {
            CreateFile(auditDetailAttachments);
            AuditDetailAttachments mediaData = new AuditDetailAttachments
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

            ViewModel.AddMedia(mediaData);
            if (ViewModel.IsCorrectiveActionPlan())
            {
                ViewModel.UpdateSelectedCAPAttachment(indexPath.GetCIndexPath(), mediaData, completion);
            }            
            FindingsDetailsListAdapter.NotifyDataSetChanged();
            Media.Text = ViewModel.MediaAttachments?.Count.ToString();
        }
        

        /// <summary>
        /// Handles results from every screen this activity starts, keyed by request code. One outer
        /// try covers all cases, so an exception in one result handler ends processing of that
        /// result without closing the screen.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            try
            {
                switch (requestCode)
                {
                    // Speech result: the first match is added after the field's current text with
                    // a space, then trimmed and cut to 1000 characters. For example, "Valve
                    // leaking" plus "near pump" gives "Valve leaking near pump", and an empty
                    // field gives "near pump".
                    case 10:
                        if (resultCode == Result.Ok)
                        {
                            string recordValue = "";
                            try
                            {
                                IList<string> matches = data.GetStringArrayListExtra(RecognizerIntent.ExtraResults);
                                if (matches.Count != 0)
                                {
                                    recordValue = matches[0];
                                    var textInput = ViewModel.GetDataField(new CIndexPath(0, position))?.Value?.ValueStr + " " + recordValue;
                                    textInput = textInput.Trim();
                                    if (textInput.Length > 1000)
                                        textInput = textInput.Substring(0, 1000);
                                    UpdateSelectedStringField(position, textInput);
                                }
                            }
                            catch (Exception exc) { }
                        }
                        // Focus is cleared whether or not recognition succeeded.
                        this.ListRecycler.ClearFocus();
                        break;
                    // Location picker result: only the first selected breadcrumb is used. A first
                    // tab that is not an organisation-scope model and has `LocationType` 0 is
                    // stored as an internal location; anything else is stored as external.
                    case 1010:
                        if(resultCode == Result.Ok)
                        {
                            var results = data.GetStringExtra("SelectedOptions");

                            var SelectedIndex = JsonConvert.DeserializeObject<CIndexPath>(data.GetStringExtra("SelectedIndex"));
                            var list = JsonConvert.DeserializeObject<List<BreadCrumModel>>(results);

                            if (list.Count > 0)
                            {
                                var loc = LocationViewSource_SelectedLocation(list.First());
                                var firstViewModel = MultiSelectViewPager.ViewModel.CrumViewModels.First() as OrganisationScopeBreadCrumViewModel;
                                if (loc != null)
                                {
                                    if (firstViewModel == null && ((MultiSelectViewPager.ViewModel.CrumViewModels.First() as LocationsBreadCrumViewModel).LocationType == 0))
                                    {
                                        ViewModel.UpdateInternalLocationValues(internalLocation: loc, indexPath: SelectedIndex);
                                    }
                                    else
                                    {
                                        ViewModel.UpdateExternalLocationValues(externalLocation: loc, indexPath: SelectedIndex);
                                    }
                                    FindingsDetailsListAdapter.NotifyDataSetChanged();
                                }
                            }
                        }
                        break;
                    // Result from `ManagementSystemView`; `UpdateManagementContents` ignores it
                    // when the index is missing.
                    case 1011:
                        if (resultCode == Result.Ok)
                        {
                            int index = data.GetIntExtra("Index", -1);
                            var listContents = JsonConvert.DeserializeObject<List<DetailFieldOptionsModel>>(data.GetStringExtra("ManagementSystemList"));
                           
                            UpdateManagementContents(listContents,index);
                        }
                        break;
                    // Category or cause result: duplicates with the same Id are dropped before
                    // storing; for example, ids 3, 3, 5 become 3, 5.
                    case 1012:
                        if (resultCode == Result.Ok)
                        {
                            var results = data.GetStringExtra("SelectedOptions");

                            var SelectedIndex = JsonConvert.DeserializeObject<CIndexPath>(data.GetStringExtra("SelectedIndex"));
                            var list = JsonConvert.DeserializeObject<List<BreadCrumModel>>(results);
                            if (list != null)
                            {
                                ViewModel.UpdateCategoryValues(list.DistinctBy(x=>x.Id).ToList(), indexPath:SelectedIndex);
                                FindingsDetailsListAdapter.NotifyDataSetChanged();
                            }
                        }
                        break;
                    // Camera result. When the returned intent carries a URI, it is treated as a
                    // video: the file is checked against `filemaxsize` and, if within the limit,
                    // its thumbnail opens in the viewer. The `break` then keeps the photo branch
                    // from running.
                    case 1001:
                        if (resultCode == Result.Ok)
                        {
                            //To handle the videos
                            if (data != null && data.Data != null)
                            {
                            Android.Net.Uri data1 = data.Data;
                            try
                            {
                                
                                bool isvalid = false;
                                // A non-empty message from the size check means the limit is
                                // exceeded, and that message is shown as a warning.
                                string message= FileSizeHelper.IsFileSizeExceeded(new File(FileUtils.getPath(this, (data as Intent).Data)), filemaxsize);
                                if (!string.IsNullOrEmpty(message))
                                {
                                    isvalid = true;
                                }
                                if (isvalid)
                                {
                                    CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Warning.Localised(), message);
                                }
                                else
                                {
                                        DisplayImageViewer(GalleryViewModel.videoThumbnail(this, data1, true),0,0,false);
                                    }
                                }
                                catch (Exception er)
                                {

                                }
                                break;
                            }
                            // Photo path: the captured file at `currentPhotoPath` is size-checked,
                            // then opened in `CameraEdit`, which returns the edit through
                            // `Edited_img_to_save`.
                            try
                            {
                                bool isvalid = false;
                                string message= FileSizeHelper.IsFileSizeExceeded(new File(currentPhotoPath), filemaxsize);
                                if (!string.IsNullOrEmpty(message))
                                {
                                    isvalid = true;
                                }
                                if (isvalid)
                                {
                                    CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Warning.Localised(), message);
                                }
                                else
                                {
                                    Intent intent = new Intent(this, typeof(CameraEdit));
                                    intent.PutExtra("imagePath", currentPhotoPath);
                                    intent.PutExtra("NewImage", true);
                                    intent.PutExtra("CamaraPicked", true);
                                    StartActivity(intent);
                                }
                            }
                            catch (Exception ex) { }
                        }
                        break;
                    // Gallery result: a non-empty size-check message is shown as a warning.
                    // Otherwise the picked media is loaded asynchronously, and the viewer opens in
                    // its completion.
                    case 1111:
                        if (resultCode == Android.App.Result.Ok)
                        {
                            //To handle the picked image from gallery
                            if (data != null)
                            {
                                var content = "";
                                try { content = FileSizeHelper.checkIfFileSizeisMoreThanLimit(this.filemaxsize, data, this); } catch (Exception ex) { }
                                if (!string.IsNullOrEmpty(content))
                                {
                                    CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Warning.Localised(), content);
                                }
                                else
                                {
                                    var index = data.GetIntExtra("Index", -1);
                                    List<AuditDetailAttachments> Mediadata = new List<AuditDetailAttachments>();

                                    var uriFilePath = data != null ? data.Data : null;
                                    GalleryViewModel galleryViewModel = new GalleryViewModel(0, index, 0, Mediadata, ScreenType.HAZARD, GalleryMediaOpType.Editable);
                                    galleryViewModel.GetSelectedMediaFromGallery(BaseContext, data, () =>
                                    {
                                        try
                                        {
                                            DisplayImageViewer(galleryViewModel.GetUserSelectedMedia(), 0, 0, false);
                                        }
                                        catch(Exception exc){ }
                                    });                                    
                                }
                            }
                        }
                        break;
                    // Management result: the checked items are read from the static
                    // `ManagementOwnerViewModel`, not from the returned JSON list, and stored at
                    // the index sent as "SelectedCIndex".
                    case 2020:
                        if (resultCode == Result.Ok)
                        {
                            var listContents = JsonConvert.DeserializeObject<List<DetailFieldOptionsModel>>(data.GetStringExtra("ManagementSystemList"));
                            var SelectedIndex = JsonConvert.DeserializeObject<CIndexPath>(data.GetStringExtra("SelectedCIndex"));
                            var selectedContents = ManagementSystemViewActivity.ManagementOwnerViewModel.GetCompleteData().Where(x => x.IsChecked).ToList();
                            ViewModel.UpdateSelectedAuditField(SelectedIndex, selectedContents.ConvertAll<DetailFieldOptionsModel>(arg => (DetailFieldOptionsModel)arg));
                            FindingsDetailsListAdapter.NotifyDataSetChanged();
                        }
                        break;
                    // Organisational-scope result, applied in the same way as categories, with
                    // duplicate Ids removed.
                    case 4040:
                        if (resultCode == Result.Ok)
                        {
                            var results = data.GetStringExtra("SelectedOptions");
                            var SelectedIndex = JsonConvert.DeserializeObject<CIndexPath>(data.GetStringExtra("SelectedIndex"));
                            var list = JsonConvert.DeserializeObject<List<BreadCrumModel>>(results);
                            if (list != null)
                            {
                                ViewModel.UpdateCategoryValues(list.DistinctBy(x => x.Id).ToList(), indexPath: SelectedIndex);
                                FindingsDetailsListAdapter.NotifyDataSetChanged();
                            }
                        }
                        break;
                    // The gallery screen may have added or removed attachments, so the count label
                    // is refreshed whatever the result code.
                    case 4041:
                        Media.Text = ViewModel.MediaAttachments?.Count.ToString();
                        break;
                }
            }
            catch (Exception ex) { }
        }
        /// <summary>
        /// Closes the pick list without choosing. The form is still marked as modified, which
        /// `ShouldShowWarningAlert` can then report on back.
        /// </summary>
        void CloseIcon_Click(object sender, EventArgs e)
        {
            DropDownTaped = false;
            DropDownLL.Visibility = ViewStates.Gone;
            DropDownRecycler.Visibility = ViewStates.Gone;
            ViewModel.IsFormModified = true;

        }

        /// <summary>
        /// Stores the text in the view model, then updates the visible `EditText` if that row is
        /// laid out. It looks up the row through the `position` field, which case 10 also passes as
        /// `selectedPosition`.
        /// </summary>
        void UpdateSelectedStringField(int selectedPosition, string textInput)
        {
            ViewModel.UpdateSelectedStringField(new CIndexPath(0, selectedPosition), textInput);
            try
            {
                EditText v = this.ListRecycler.FindViewHolderForAdapterPosition(position).ItemView.FindViewById<EditText>(Resource.Id.valueEntry);
                v.Text = textInput;
                v.RequestFocus();
                v.SetSelection(v.Text.Length);
            }
            catch (Exception exc) { }
        }

        /// <summary>
        /// The gallery and camera codes continue with `FetchGallery` or `MediaCapture`. Code 1010
        /// retries the stored attachment download only when both storage permissions were granted.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            switch (requestCode)
            {
                case (int)MediaOptions.PhotoGallery:
                    FetchGallery(false);
                    break;
                case (int)MediaOptions.Camera:
                    MediaCapture();
                    break;
                case 1010:
                    if (grantResults.Length > 0 && grantResults[0] == Permission.Granted && grantResults[1] == Permission.Granted)
                    {
                        RequestFileDownload(dataFieldCAPAttachmentListItem);
                    }
                    break;
            }
        }
       /// <summary>
       /// Shows the view model's choices in a bottom sheet. Each row becomes a filter option
       /// numbered from 1, and Apply stays disabled until a row is selected. When the popup source
       /// is an action short-form model, this activity becomes its delegate so save and loading
       /// calls return here.
       /// </summary>
       void PresentChooseOptionViewController(ChooseActionViewModel viewModel, IChooseActionSource chooseActionSource)
        {
            if (chooseActionSource is ActionShortFormPopViewModel actionShortForm)
                actionShortForm.Delegate = this;

            List<FilterOption> _filterSortList = new List<FilterOption>();
            filtersSectionList1 = new FiltersSectionList();
            for (var i = 0; i < viewModel.RowCount; i++)
            {
                var sortItem = new FilterOption(viewModel.GetCellViewModel(i).Text, i + 1, "", "");
                _filterSortList.Add(sortItem);
            }
            filtersSectionList1.Filters = new List<FilterOption>();
            filtersSectionList1.Filters.AddRange(_filterSortList);
            List<FiltersSectionList> TabList = new List<FiltersSectionList>();
            TabList.Add(filtersSectionList1);
            UpdatetoWebDialogFragment = null;
            UpdatetoWebDialogFragment = new BottomSheetFragment<FilterOption, SortItemViewHolder>(_filterSortList, Resource.Layout.IsoBSFSortItemCell, "", DisplayStrings.Common.NORLANIAContinue.Localised(), DisplayStrings.Common.Cancel.Localised(), 1, true, viewModel.Title);
            UpdatetoWebDialogFragment.ApplyChanges += () =>
            {
                // Maps the selected row to the option index by swapping 0 and 2: the first row
                // sends 2, the third sends 0, and others pass through. With no selection,
                // `FindIndex` gives -1, which is passed unchanged.
                var index = filtersSectionList1.Filters?.FindIndex(i => i.IsSelected == true) ?? 0;
                if (index == 2)
                {
                    index = 0;
                }
                else if (index == 0)
                {
                    index = 2;
                }
                chooseActionSource.OptionSelected(index);
            };
            UpdatetoWebDialogFragment.Adapter = new ListAdapter<FilterOption, SortItemViewHolder>(_filterSortList, (item, holder) =>
            {
                holder.SetData(item, false,DoneEnable);
            }, Resource.Layout.IsoBSFFilterCell, (arg1, arg2) =>
            {
                // Selects the tapped row by name and clears the rest, so only one row stays
                // selected unless two rows share a name.
                foreach (var item in filtersSectionList1.Filters)
                {
                    if (item.Name == arg1.Name)
                    {
                        item.IsSelected = true;
                        UpdatetoWebDialogFragment.EnableApply(true, "");
                    }
                    else
                        item.IsSelected = false;
                }
                UpdatetoWebDialogFragment.Adapter.NotifyDataSetChanged();
            }, false);
            // Apply is disabled and greyed after the sheet is shown, until a row is tapped.
            UpdatetoWebDialogFragment.Show(SupportFragmentManager, UpdatetoWebDialogFragment.Tag);
            UpdatetoWebDialogFragment.EnableApply(false, GetColorString(this, Resource.Color.mediumGrey));
        }

        /// <summary>
        /// Enables Apply with the default colour when any option is selected; otherwise it stays
        /// disabled in grey.
        /// </summary>
        private void DoneEnable(bool obj)
        {
            try
            {
                bool DoneEnable = false;

                foreach (var item in filtersSectionList1.Filters)
                {
                    if (item.IsSelected)
                    {
                        DoneEnable = true;
                        break;
                    }
                }
                if(DoneEnable)
                    UpdatetoWebDialogFragment.EnableApply(true, "");
                else
                    UpdatetoWebDialogFragment.EnableApply(false, GetColorString(this, Resource.Color.mediumGrey));
            }
            catch (Exception exc) { }
            
        }
        private void OnRecyclerViewTouch(object sender, EventArgs e)
        {
            HideKeyBoard(sender, e);
        }

        /// <summary>
        /// Hides the keyboard on any list touch. Returning false leaves the event unconsumed, so
        /// scrolling and row clicks still work.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
        {
            try
            {
                HideKeyBoard(v, new EventArgs());
            }
            catch (Exception exc)
            {
                Console.Write(exc);
            }
            return false;
        }

        /// <summary>
        /// Called by the popup view model to ask for an action choice; it shows the bottom sheet
        /// built above.
        /// </summary>
        public void ShowActionView(ChooseActionViewModel model, IChooseActionSource chooseActionSource, bool showDetailScreen)
        {
            PresentChooseOptionViewController(model, chooseActionSource);
        }

        public void HideLoadingIndicator(ActionShortFormPopViewModel viewModel)
        {
            HideLoading();
        }

        /// <summary>
        /// Saves the short form for the screen's static `ViewModel`. The callback hides the popup's
        /// loader, shows a no-content error without a title, and, when told to navigate back,
        /// reloads the parent and leaves through the base back handler.
        /// </summary>
        public async void SaveActionShortForm(ActionShortFormPopViewModel viewModel, bool showDetailScreen)
        {
            await FindingsActionNetworkModel.SaveActionShortForm(ViewModel, (shouldNavigateback, errorList) =>
            {
                viewModel?.Delegate?.HideLoadingIndicator(viewModel);

                if (errorList != null && errorList.IsNoContentError())
                {
                    ShowResponseWithoutTitle(this, errorList);
                    return;
                }
                if (shouldNavigateback)
                {
                    ViewModel?.Delegate?.ReloadParentView();
                    OnBackButtonPressed();
                }
            }, true);
        }

       /// <summary>
       /// After the download completes without a no-content error, the screen returns an Ok result
       /// and goes back.
       /// </summary>
       public void DownloadedActionShortForm(ActionShortFormPopViewModel viewModel,List<ErrorsModel> errorList)
        {
            if (errorList != null && errorList.IsNoContentError())
            {
                ShowResponseWithoutTitle(this, errorList);
                return;
            }
            var intent = new Intent();
            SetResult(Result.Ok, intent);
            OnBackButtonPressed();
        }

        /// <summary>
        /// Shows the popup's message with the given title.
        /// </summary>
        public void ShowAlert(ActionShortFormPopViewModel viewModel, string title, string erroMessage)
        {
            CommonFunctionality.alertDialogShow(this, title, erroMessage);
        }

        /// <summary>
        /// Shows the popup's errors without a title.
        /// </summary>
        public void ShowErrorResponse(ActionShortFormPopViewModel viewModel, List<ErrorsModel> errorList)
        {
           ShowResponseWithoutTitle(this, errorList);
        }

        /// <summary>
        /// Shows the base loader while the popup works; `HideLoadingIndicator` hides it.
        /// </summary>
        public void ShowLoadingIndicator(ActionShortFormPopViewModel viewModel)
        {
            ShowLoading();
        }

        public void OpenLocalData(ActionShortFormPopViewModel viewModel) { }
    }

}
