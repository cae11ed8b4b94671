using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using SYDALIX.Controller.ActionFindings;
using SYDALIX.Controller.BaseActivity;
using SYDALIX.Controller.Findings;
using SYDALIX.Controller.Gallery;
using SYDALIX.ReusableListAdapter;
using SYDALIX.Utility;
using SYDALIX.Views;
using SYDALIX.Views.ActionFindings;
using SYDALIX.Views.Incident;
using AlteRix;
using AlteRix.Models;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Realms;
using Color = Android.Graphics.Color;
using Uri = Android.Net.Uri;
using Xamarin.Essentials;
using BreadCrumTabTypes = AlteRix.NodeType;

namespace SYDALIX
{
    [Activity(Label = "BaseDetailsDisplay", ScreenOrientation = ScreenOrientation.Portrait)]
    public class BaseDetailsDisplay : Controller.BaseActivity.BaseActivity, SYDALIX.Controller.Incident.EventImageActionListener, IImageViewerDelegate, IAddActionToUnsavedFindingDelegate, NestedScrollView.IOnScrollChangeListener
    {
        /// <summary>
        /// Request code for the speech recognizer started in StartMicRecording; OnActivityResult
        /// matches it to append the recognized text to the field at the stored position.
        /// </summary>
        private const int SpeechRecognitionRequestCode = 10;
        /// <summary>
        /// Request code whose result OnActivityResult handles as a picked video (data.Data set) or
        /// as a camera capture at currentPhotoPath.
        /// </summary>
        private const int VideoLibraryRequestCode = 1001;
        /// <summary>
        /// Request code whose result OnActivityResult hands to a GalleryViewModel to collect the
        /// selected media before opening the image viewer.
        /// </summary>
        private const int GalleryImageRequestCode = 1111;

        private ImageButton Add;
        protected View HeaderBar;
        protected View DefaultNew;
        /// <summary>
        /// Static, so it is shared by every instance and outlives a single activity. Initialize
        /// only deserializes the Intent's "ViewModel" extra when this is null, so a value left by
        /// an earlier screen is reused as is.
        /// </summary>
        public static ActionFindingsViewModel BaseViewModel;
        /// <summary>
        /// Created only in LoadAuditFields when BaseViewModel has no data fields; FetchFeeds then
        /// uses it to fetch the detail record.
        /// </summary>
        private ActionFindingDetailViewModel DetailViewModel;
        private TextView Heading;
        private TextView Action;
        private TextView Media;
        private TextView ViewActionFinding;
        private TextView AddButtonTV;

        protected RecyclerView ListRecycler;
        protected RecyclerView DropDownRecycler;
        LinearLayoutManager ListLayoutManager;
        /// <summary>
        /// Set from the "OpType" extra: 0 gives Readonly and any other value gives Editable. It
        /// decides whether the Done text button shows and is handed on to
        /// ManagementSystemViewActivity and to ViewAllActions.
        /// </summary>
        public ActionFindingsOpType opType = 0;

        /// <summary>
        /// Built lazily by LoadPickList on first use and then reused for every later list. Its
        /// selectedPosition holds the data-field row the picker was opened for, not the chosen
        /// option.
        /// </summary>
        private ListAdapter<AuditOptions, ListAdapterViewHolder> DropDownListAdapter;
        private ListAdapter<AuditDatafield, FindingsDetailViewHolder> FindingsDetailsListAdapter;
        private LinearLayout PhotoLayout, AnswerLayout;
        private TextView AttachImageTV;
        private TextView AnswererText, AnswereTitle;
        private ImageView AnswereImage;
        private RecyclerView PhotoRecycler;
        /// <summary>
        /// Row of the field whose speech-to-text request is pending; OnActivityResult reads it
        /// because the recognizer result arrives in a separate callback.
        /// </summary>
        int position;

        private int VersionItemId;
        private ListAdapter<AuditDetailAttachments, PhotoViewHolder> PhotoAdapter;
        /// <summary>
        /// These are readonly instance fields, not constants, so OnActivityResult cannot use them
        /// as case labels and matches the literals 1011 and 1010 instead.
        /// </summary>
        private readonly int SELECT_MANAGEMENT_SYSTEM = 1011, SELECT_LOCATION = 1010;
        /// <summary>
        /// Both this and childContentType come from the same "ContentType" extra: 0 maps to
        /// Findings and any other value to Actions.
        /// </summary>
        public ActionFindingType contentType = 0;
        public ActionFindingType childContentType = 0;
        /// <summary>
        /// Shared by the category picker and the owner picker, so OnActivityResult handles both
        /// through the single case 1012.
        /// </summary>
        protected readonly int CategoryItem = 1012;
        TextView DefaultTv, NewTv;
        LinearLayout ActionsLayout, MediaLayout;
        public static AuditQuestionBaseCellViewModel cellViewModel;
        LinearLayout DropDownLL;
        ImageButton CloseIcon;
        /// <summary>
        /// Non-null while the drop-down shows action or finding subtypes. SelectedOption uses it to
        /// tell a type choice apart from an ordinary pick-list value.
        /// </summary>
        List<AuditActionSubtypes> auditActionSubtypes = null;
        /// <summary>
        /// Read in ShowRecordType from the "RecordTypeVisible" extra, which defaults to true when
        /// the extra is absent.
        /// </summary>
        bool RecordTypeVisible = true;
        NestedScrollView nestedScrollViewAF;
        /// <summary>
        /// The layout must be set before Initialize looks up views. LoadAuditFields runs after
        /// Initialize because it needs ListRecycler and the BaseViewModel that Initialize may
        /// deserialize.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.BaseDetailsDisplay);
            Initialize();
            LoadAuditFields();
        }

        /// <summary>
        /// On every start, removes the previous CameraEdit listener and registers this instance, so
        /// CameraEdit reports to the activity that is currently visible.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            CameraEdit.removeListener();
            CameraEdit.addListener(this);
        }


        /// <summary>
        /// Initializes this instance.
        /// </summary>
        private void Initialize()
        {
            // Adds the inherited Loader view into this layout's canvas panel, using the inherited
            // layout Parameters.
            var container = FindViewById<Android.Widget.RelativeLayout>(Resource.Id.sfImageEditorCanvasPanel) as ViewGroup;
            container.AddView(Loader, Parameters);
            nestedScrollViewAF = FindViewById<NestedScrollView>(Resource.Id.nestedScrollViewAF);
            // Registers this activity as the scroll listener; the OnScrollChange implementation
            // below takes no action.
            nestedScrollViewAF.SetOnScrollChangeListener(this);
            AnswerLayout = FindViewById<LinearLayout>(Resource.Id.AnswerLayout);
            AnswereImage = FindViewById<ImageView>(Resource.Id.AnswereImage);
            AnswereImage.Click += AnswereImageClick;
            AnswererText = FindViewById<TextView>(Resource.Id.AnswererText);
            AnswereTitle = FindViewById<TextView>(Resource.Id.AnswereTitle);
            DefaultNew = FindViewById(Resource.Id.DefaultNew);
            DefaultTv = DefaultNew.FindViewById<TextView>(Resource.Id.DefaultTv);
            NewTv = DefaultNew.FindViewById<TextView>(Resource.Id.NewTv);
            DropDownLL = FindViewById<LinearLayout>(Resource.Id.DropDownLL);
            CloseIcon = FindViewById<ImageButton>(Resource.Id.CloseIcon);
            CloseIcon.Click += CloseIcon_Click;
            HeaderBar = FindViewById(Resource.Id.AddEditFindings);
            var btnBack = HeaderBar.FindViewById<ImageButton>(Resource.Id.BackArrow);
            btnBack.Click += BackButton_Click;
            btnBack.ContentDescription = "btnBack";
            Heading = HeaderBar.FindViewById<TextView>(Resource.Id.FindingHeading);
            // The Title extra is also compared against the localized "All Actions" and "All
            // Findings" strings elsewhere to decide which subtype list to use, so it must match
            // them exactly for the type selector to appear.
            var Title = Intent.GetStringExtra("Title");
            VersionItemId = Intent.GetIntExtra("VersionItemId", 0);
            // "ContentType" 0 gives Findings; 1, or any other value, gives Actions.
            contentType = Intent.GetIntExtra("ContentType", 0) == 0 ? ActionFindingType.Findings : ActionFindingType.Actions;
            childContentType = Intent.GetIntExtra("ContentType", 0) == 0 ? ActionFindingType.Findings : ActionFindingType.Actions;
            opType = Intent.GetIntExtra("OpType", 0) == 0 ? ActionFindingsOpType.Readonly : ActionFindingsOpType.Editable;
            Heading.Text = Title;
            Add = (ImageButton)HeaderBar.FindViewById(Resource.Id.Add);
            AddButtonTV = (TextView)HeaderBar.FindViewById(Resource.Id.AddTV);
            // The image Add button stays hidden. The text button AddButtonTV, wired to Done_Click,
            // is the visible save control, shown only for Editable.
            Add.Visibility = ViewStates.Invisible;
            AddButtonTV.Visibility = (opType == ActionFindingsOpType.Editable) ? ViewStates.Visible : ViewStates.Invisible;
            View SectionCount = FindViewById<View>(Resource.Id.ActionFindingActionMedia);
            Action = SectionCount.FindViewById<TextView>(Resource.Id.ActionCount);
            Media = SectionCount.FindViewById<TextView>(Resource.Id.MediaCount);
            ViewActionFinding = SectionCount.FindViewById<TextView>(Resource.Id.ViewAF);
            ActionsLayout = SectionCount.FindViewById<LinearLayout>(Resource.Id.ActionsLayout);
            MediaLayout = SectionCount.FindViewById<LinearLayout>(Resource.Id.MediaLayout);
            DropDownRecycler = FindViewById<RecyclerView>(Resource.Id.DropDownRecycler);
            var layout = new LinearLayoutManager(this);
            DropDownRecycler.SetLayoutManager(layout);
            ListRecycler = (RecyclerView)FindViewById(Resource.Id.AFRecycler);
            ListRecycler.AddOnScrollListener(new RecyclerviewScroll());
            ListLayoutManager = new LinearLayoutManager(this);
            ListRecycler.SetLayoutManager(ListLayoutManager);
            PhotoLayout = FindViewById<LinearLayout>(Resource.Id.PhotoLayout);
            AttachImageTV = FindViewById<TextView>(Resource.Id.AttachImageTV);
            PhotoRecycler = FindViewById<RecyclerView>(Resource.Id.PhotoRecycler);
            var decoration = new GridSpaceItemDecoration(16);
            PhotoRecycler.AddItemDecoration(decoration);
            Add.ContentDescription = "btnSubmit";
            // A missing "ViewModel" extra makes ToString throw, and a bad JSON string makes
            // deserialization throw. Either way the exception is swallowed and Initialize returns
            // here, before any click handler below is attached.
            try
            {
                if (BaseViewModel == null)
                {
                    BaseViewModel = JsonConvert.DeserializeObject<ActionFindingsViewModel>(Intent.GetStringExtra("ViewModel").ToString());
                }
            }
            catch (Exception)
            {
                return;
            }

            // The JSON text "null" deserializes to null without throwing, so this second check is
            // still needed.
            if (BaseViewModel == null) { return; }
            // The counters section is disabled only for Readonly access. The view-all link is
            // hidden only in the Readonly segment.
            SectionCount.Enabled = (BaseViewModel.AFAccessType != AccessType.Readonly);
            ViewActionFinding.Text = BaseViewModel.TitleActionFindings();
            ViewActionFinding.Visibility = (BaseViewModel.SegmentType == SegementedType.Readonly) ? ViewStates.Gone : ViewStates.Visible;
            SetDefaultOrNewType();
            // The Default/New toggle only makes sense when a default finding exists.
            // ShowRecordType, which runs last, may still override this visibility.
            DefaultNew.Visibility = (BaseViewModel.DefaultFinding == null) ? ViewStates.Gone : ViewStates.Visible ;

            // The view-all and media handlers are attached only for Custom access, so with any
            // other access type these taps do nothing.
            if (BaseViewModel.AFAccessType == AccessType.Custom)
            {
                ViewActionFinding.Click += ViewActionFinding_Click;
                MediaLayout.Click += MediaLayout_Click;
            }
            ActionsLayout.Click += ActionsLayout_Click;
            AddButtonTV.Click += Done_Click;
            DefaultTv.Click += Default_Click;
            NewTv.Click += New_Click;
            



            // The actions counter is hidden when the record is a finding.
            ActionsLayout.Visibility = (BaseViewModel.AFContentType == ActionFindingType.Findings) ? ViewStates.Gone : ViewStates.Visible;
            Action.Text = BaseViewModel.GetActionsCount().ToString();
            Media.Text = BaseViewModel.GetMediaRowCount().ToString();
            DefaultTv.Text = DisplayStrings.ActionFindings.Default.Localised();
            NewTv.Text = DisplayStrings.ActionFindings.New.Localised();
            // The order matters: LoadImages refreshes the counters and the photo strip,
            // SetFindingActionTypeLayout(0) shows the first subtype, and ShowRecordType runs last
            // so its AnswerLayout and DefaultNew visibility wins.
            LoadImages();
            SetFindingActionTypeLayout(0);
            ShowRecordType();

        }
        /// <summary>
        /// With the extra true, only AnswerLayout changes: it is shown unless the segment is
        /// Initial. With the extra false, the Initial segment shows the toggle and hides the
        /// answer, Readonly hides both, and any other segment hides the toggle but shows the
        /// answer.
        /// </summary>
        void ShowRecordType()
        {
            RecordTypeVisible =  Intent.GetBooleanExtra("RecordTypeVisible",true);
            if (RecordTypeVisible == true)
            {
                if (BaseViewModel.SegmentType != SegementedType.Initial)
                    AnswerLayout.Visibility = ViewStates.Visible;
                else
                    AnswerLayout.Visibility = ViewStates.Gone;

            }
            else
            {
                if (BaseViewModel.SegmentType != SegementedType.Initial)
                {
                    if (BaseViewModel.SegmentType == SegementedType.Readonly)
                    {
                        DefaultNew.Visibility = ViewStates.Gone;
                        AnswerLayout.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        DefaultNew.Visibility = ViewStates.Gone;
                        AnswerLayout.Visibility = ViewStates.Visible;
                    }

                }
                else
                {

                    DefaultNew.Visibility = ViewStates.Visible;
                    AnswerLayout.Visibility = ViewStates.Gone;

                }
            }
        }

        /// <summary>
        /// Sets the type of the finding action.
        /// </summary>
        /// <param name="selectedPos">Selected position.</param>
        void SetFindingActionTypeLayout(int selectedPos)
        {
            try
            {
                // The answer text is made non-interactive so the type can only be changed through
                // AnswereImage and the drop-down.
                AnswererText.Clickable = false;
                AnswererText.LongClickable = false;
                AnswererText.Focusable = false;
                AnswererText.FocusableInTouchMode = false;

                if (BaseViewModel.SegmentType != SegementedType.Initial)
                {
                    // The subtype list is chosen by comparing the heading text with the localized
                    // titles. Any other heading hides the type row.
                    if (Heading.Text.ToString().Equals(DisplayStrings.AllActionFindings.AllActions.Localised()))
                    {
                        AnswerLayout.Visibility = ViewStates.Visible;
                        auditActionSubtypes = BaseViewModel.responseModel.ActionSubtypes.ToList();
                        AnswereTitle.Text = DisplayStrings.ActionFindings.ActionType.Localised();
                        // ElementAt throws when selectedPos is out of range, including for an
                        // empty list. The catch below then leaves the previous text on screen.
                        AnswererText.Text = auditActionSubtypes.ElementAt(selectedPos).SubTypeName;
                    }
                    else if (Heading.Text.ToString().Equals(DisplayStrings.AllActionFindings.AllFindings.Localised()))
                    {
                        AnswerLayout.Visibility = ViewStates.Visible;
                        auditActionSubtypes = BaseViewModel.responseModel.FindingSubtypes.ToList();
                        AnswereTitle.Text = DisplayStrings.ActionFindings.FindingType.Localised();
                        AnswererText.Text = auditActionSubtypes.ElementAt(selectedPos).SubTypeName;
                    }
                    else
                    {
                        AnswerLayout.Visibility = ViewStates.Gone;
                    }
                }
                else
                {
                    AnswerLayout.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Switches to the Initial segment, resets the draft through SetDrafActionFinding(0),
        /// rebuilds the field list and updates the toggle highlight.
        /// </summary>
        void Default_Click (object sender, EventArgs e)
        {
            BaseViewModel.SegmentType = SegementedType.Initial;
            BaseViewModel.SetDrafActionFinding(0);
            LoadAuditFields();
            SetDefaultOrNewType();
        }

        /// <summary>
        /// Switches to the Custom segment with a fresh draft and shows the first subtype of the
        /// list that matches the heading. It then rebuilds the fields and the toggle highlight.
        /// </summary>
        void New_Click(object sender, EventArgs e)
        {
            BaseViewModel.SegmentType = SegementedType.Custom;
            BaseViewModel.SetDrafActionFinding(0);
            if (Heading.Text.ToString().Equals(DisplayStrings.AllActionFindings.AllActions.Localised()))
            {
                auditActionSubtypes = BaseViewModel.responseModel.ActionSubtypes.ToList();
                AnswereTitle.Text = DisplayStrings.ActionFindings.ActionType.Localised();
                AnswererText.Text = auditActionSubtypes.First().SubTypeName;
            }
            else if (Heading.Text.ToString().Equals(DisplayStrings.AllActionFindings.AllFindings.Localised()))
            {
                auditActionSubtypes = BaseViewModel.responseModel.FindingSubtypes.ToList();
                AnswereTitle.Text = DisplayStrings.ActionFindings.FindingType.Localised();
                AnswererText.Text = auditActionSubtypes.First().SubTypeName;
            }
            LoadAuditFields();
            SetDefaultOrNewType();
        }

        /// <summary>
        /// Highlights the selected tab by giving it the readonly background drawable. Resource id 0
        /// clears the other tab's background.
        /// </summary>
        void SetDefaultOrNewType()
        {
            if (BaseViewModel.SegmentType == SegementedType.Initial)
            {
                NewTv.SetBackgroundResource(0);
                DefaultTv.SetBackgroundResource(Resource.Drawable.ActionFindingReadonlyBackGround);
                AnswerLayout.Visibility = ViewStates.Gone;
            }
            else
            {
                DefaultTv.SetBackgroundResource(0);
                NewTv.SetBackgroundResource(Resource.Drawable.ActionFindingReadonlyBackGround);
                AnswerLayout.Visibility = ViewStates.Visible;
               
            }
        }

        /// <summary>
        /// Shows the loader, then asks DetailViewModel for the record by id. In the callback it
        /// hides the loader through RunOnUiThread and forces the Custom segment. It then copies the
        /// response into BaseViewModel and binds the returned fields as Editable, unlike
        /// LoadAuditFields, which picks the op type from the access type.
        /// </summary>
        private void FetchFeeds(int InternalID)
        {
            RunOnUiThread(() =>
            {
                ShowLoading();
            });

            DetailViewModel.GetActionFindingDetails(InternalID, () =>
            {
                RunOnUiThread(() =>
                {
                    HideLoading();
                });

                try
                {
                    BaseViewModel.SegmentType = SegementedType.Custom;
                    List<AuditDatafield> TempList = DetailViewModel.GetDataFields().ToList();
                    BaseViewModel.SetActionFinding(DetailViewModel.GetResponseModel());
                    FindingsDetailsListAdapter = new ListAdapter<AuditDatafield, FindingsDetailViewHolder>(TempList, (field, holder) =>
                    {
                        holder.CellSelected = CellSelected;
                        holder.SetActivity(this);
                        holder.SetDataFields(field, BaseViewModel, ActionFindingsOpType.Editable);
                    }, Resource.Layout.FindingsDetailsCell, SelectedItem);
                    ListRecycler.SetAdapter(FindingsDetailsListAdapter);
                    LoadImages();
                }
                catch (Exception)
                {

                }
            });
        }

        /// <summary>
        /// Refreshes the counters and the photo strip, so changes made to BaseViewModel while
        /// another activity was in front are shown.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            LoadImages();
        }

        /// <summary>
        /// Builds drop-down options from the action subtypes when the heading is "All Actions", and
        /// from the finding subtypes for any other heading. Both Id and InternalId take the
        /// subtype's InternalId, or 0 when it is null.
        /// </summary>
        private void AnswereImageClick(object sender, EventArgs args)
        {
            var options = new List<AuditOptions>();
            if (Heading.Text.ToString().Equals(DisplayStrings.AllActionFindings.AllActions.Localised()))
            {
                auditActionSubtypes = BaseViewModel.responseModel.ActionSubtypes.ToList();
            }
            else
            {
                auditActionSubtypes = BaseViewModel.responseModel.FindingSubtypes.ToList();
            }
            foreach (var item in auditActionSubtypes)
            {
                options.Add(new AuditOptions()
                {
                    Id = item.InternalId.GetValueOrDefault(),
                    InternalId =item.InternalId.GetValueOrDefault(),
                    DisplayText = item.SubTypeName,
                    DisplayValue = item.SubTypeName
                });
            }
            // Showing the drop-down also blocks Done_Click, ViewActionFinding_Click,
            // ActionsLayout_Click and MediaLayout_Click, which all return early while
            // DropDownRecycler is visible.
            DropDownLL.Visibility = ViewStates.Visible;
            DropDownRecycler.Visibility = ViewStates.Visible;
            LoadPickList(options, 0);
        }

        /// <summary>
        /// Loads the images.
        /// </summary>
        void LoadImages()
        {
            // LoadImages can run from OnResume before Initialize has set the model, so a null
            // model is skipped.
            if(BaseViewModel!=null)
            {
                Action.Text = BaseViewModel.GetActionsCount().ToString();
                Media.Text = BaseViewModel.GetMediaRowCount().ToString();

                if (BaseViewModel.GetMediaRowCount() > 0)
                {
                    AttachImageTV.Text = DisplayStrings.Attachments.PhotosAttached.Localised();

                    // A new horizontal layout manager and adapter are created on every call rather
                    // than updating the existing adapter.
                    var photoLayoutManager = new LinearLayoutManager(this, LinearLayoutManager.Horizontal, false);
                    PhotoRecycler.SetLayoutManager(photoLayoutManager);
                    PhotoAdapter = new ListAdapter<AuditDetailAttachments, PhotoViewHolder>(BaseViewModel.GetMediaList().ToList(), (media, holder) =>
                    {
                        holder.ItemInteracted = ItemInteracted;
                        holder.SetData(media, false, BaseViewModel.IsUserInteractionEnabled());
                    }, Resource.Layout.ActionFindingImageCell, SelectedGrid);
                    PhotoRecycler.SetAdapter(PhotoAdapter);
                    PhotoLayout.Visibility = ViewStates.Visible;
                }
                else
                {
                    PhotoLayout.Visibility = ViewStates.Gone;
                }
            }
        }

        /// <summary>
        /// Only RemoveImage is handled. After the user confirms, the media row at the tapped
        /// adapter position is deleted and the strip is rebuilt in the delete callback.
        /// </summary>
        void ItemInteracted(BottomItem item, ListAdapterClickEventArgs args)
        {
            if (item == BottomItem.RemoveImage)
            {
                CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Confirm.Localised(), DisplayStrings.Common.FileDelete.Localised(), ()=>
                {
                    BaseViewModel.DeleteMediaRow(args.Position, () => {
                        LoadImages();
                    });
                }, null, true, null, null);

            }
        }

        /// <summary>
        /// Opens the image viewer over a copy of the whole media list, starting at the tapped
        /// position. It opens read-only, with question and action ids 0.
        /// </summary>
        void SelectedGrid(AuditDetailAttachments attachment, ListAdapterClickEventArgs args)
        {
            var attachmentList = new List<AuditDetailAttachments>();
            attachmentList.AddRange(BaseViewModel?.GetMediaList());
            DisplayImageViewer(attachmentList, 0, 0, false, false, args.Position);
        }


	   /// <summary>
	   /// Refreshes only one field cell; the callers pass the data-field row index.
	   /// </summary>
	   private void ReloadData(int index)
        {
            FindingsDetailsListAdapter.NotifyItemChanged(index);
        }

        /// <summary>
        /// Stores the record locally and sets an Ok result so the calling screen can react. It
        /// leaves through OnBackButtonPressed when connected, or Finish when not.
        /// </summary>
        private void ConfirmOfflineSave()
        {
            BaseViewModel.SaveNewActionFindingLocally();

            Intent resultIntent = new Intent();
            SetResult(Android.App.Result.Ok, resultIntent);
            if (CrossConnectivity.Current.IsConnected)
                OnBackButtonPressed();
            else
                this.Finish();
        }

        /// <summary>
        /// When the model holds no fields yet, they are fetched from the server for
        /// AFActionFindingID through FetchFeeds. Otherwise the cached fields are bound directly,
        /// editable only when access is Custom.
        /// </summary>
        private void LoadAuditFields()
        {
            if (BaseViewModel == null) { return; }
            var TempList = BaseViewModel.GetDataFields();
            if (TempList.Count == 0)
            {
                DetailViewModel = new ActionFindingDetailViewModel(ActionFindingType.Findings);
                FetchFeeds(BaseViewModel.AFActionFindingID);
            }
            else
            {
                FindingsDetailsListAdapter = new ListAdapter<AuditDatafield, FindingsDetailViewHolder>(TempList, (field, holder) =>
                {
                    holder.CellSelected = CellSelected;
                    holder.SetActivity(this);
                    holder.SetDataFields(field, BaseViewModel, (BaseViewModel.AFAccessType == AccessType.Custom) ? ActionFindingsOpType.Editable : ActionFindingsOpType.Readonly);
                }, Resource.Layout.FindingsDetailsCell, SelectedItem);
                ListRecycler.SetAdapter(FindingsDetailsListAdapter);
            }
        }

        /// <summary>
        /// When the model reports unsaved changes, a confirm dialog finishes the activity on
        /// confirmation and leaves the user on the screen otherwise.
        /// </summary>
        public override void OnBackPressed()
        {
            if (BaseViewModel.ShouldShowWarningAlert())
            {
                CommonFunctionality.alertDialogShow(this, string.Empty, DisplayStrings.Common.SaveAlert.Localised(), () =>
                {
                    this.Finish();
                }, null, true, null, null);
                return;
            }
            this.Finish();
        }

        /// <summary>
        /// For STT, the row is saved in the position field before recording starts, because the
        /// result comes back later in OnActivityResult. For RemoveItem, obj is cast to int and
        /// passed to DeleteSelectedValue along with the row, and the whole list is refreshed
        /// afterwards.
        /// </summary>
        private void CellSelected(BottomItem item, int position, object obj)
        {
            switch (item)
            {
                case BottomItem.STT:
                    this.position = position;
                    StartMicRecording(position);
                    break;
                case BottomItem.RemoveItem:
                    BaseViewModel.DeleteSelectedValue(position , (int)obj , FindingsDetailsListAdapter.NotifyDataSetChanged);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Submits the record with the loader shown. On success both branches set an Ok result and
        /// finish; the IsActionAddedToFindings branch also refreshes the images first. On failure
        /// the returned message is shown localized.
        /// </summary>
        private void AddNewActionFinding()
        {
            ShowLoading();
            BaseViewModel.AddNewActionFinding((isSuccess, message) =>
            {
                HideLoading();
                if (isSuccess)
                {
                    if (BaseViewModel.IsActionAddedToFindings)
                    {
                        LoadImages();
                        Intent resultIntent = new Intent();
                        SetResult(Android.App.Result.Ok, resultIntent);
                        this.Finish();
                    }
                    else
                    {
                        Intent resultIntent = new Intent();
                        SetResult(Android.App.Result.Ok, resultIntent);
                        this.Finish();
                    }
                }
                else
                {
                    CommonFunctionality.alertDialogShow(this, DisplayStrings.Login.Failure.Localised(), message.Localised(), null, null, true, null, null);
                }
            });
        }

        /// <summary>
        /// The dialog index 0 (gallery) and 1 (camera) doubles as the permission request code.
        /// OnRequestPermissionsResult maps those codes back to FetchGallery or MediaCapture.
        /// </summary>
        private void SelectedAction(int option)
        {
            switch (option)
            {
                case 0:
                    RequestPermissions(
                     new string[]{
                     Manifest.Permission.ReadExternalStorage,
                     Manifest.Permission.WriteExternalStorage
                     }, 0);
                    break;
                case 1:
                    RequestPermissions(
                    new string[]{
                    Manifest.Permission.Camera,
                    Manifest.Permission.WriteExternalStorage,
                    Manifest.Permission.CaptureVideoOutput,
                    Manifest.Permission.ReadExternalStorage
                    }, 1);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Opens the list screen with the actions of the given finding. The list screen's static
        /// view model is set before StartActivity, and its IsFrom value depends on this screen's
        /// opType. An empty or null result shows a no-records alert instead.
        /// </summary>
        private void ViewAllActions(int findingID)
        {
            var actionFindings = BaseViewModel.ActionsForFinding(findingID);
            if (actionFindings?.Count > 0)
            {
                var intent = new Intent(this, typeof(Controller.Findings.ActionFindingsListActivity));
                intent.PutExtra("ContentType", 0);
                intent.PutExtra("ChildContentType", 0);
                intent.PutExtra("Title", DisplayStrings.AllActionFindings.AllActions.Localised());
                ActionFindingsListActivity.allActionFindingsViewModal = new AllActionFindingsViewModal(actionFindings, BaseViewModel.GetAuditModel(), (opType == ActionFindingsOpType.Editable) ? IsFrom.BaseDetails : IsFrom.FindingsBaseDetails);
                intent.PutExtra("OpType", 0);
                StartActivity(intent);
            }
            else
            {
                CommonFunctionality.alertDialogWithOkButtonShow(this, string.Empty, DisplayStrings.Common.NoRecords.Localised(), null);
            }
        }
        /// <summary>
        /// The list source depends on the model. Actions added to findings use the referenced
        /// finding's actions when RefernceFindingID is non-zero, or the draft actions when it is 0.
        /// Any other record uses ActionFindingsList.
        /// </summary>
        private List<AuditDetailActionFinding> GetActionFindingList()
        {
            if (BaseViewModel.IsActionAddedToFindings)
            {
                if (BaseViewModel.RefernceFindingID != 0)
                {
                    return BaseViewModel.ActionsForFinding(BaseViewModel.RefernceFindingID);
                }
                return BaseViewModel.DraftActions;
            }

            return BaseViewModel.ActionFindingsList();
        }

        /// <summary>
        /// Dispatches a tapped field cell by its FieldType string. Unknown types are ignored.
        /// </summary>
        private void SelectedItem(AuditDatafield dataField, ListAdapterClickEventArgs args)
        {
            switch (dataField.FieldType)
            {
                case ("DataFieldDateTime"):
                    HideKeyBoard(dataField, args);
                    // The keyboard is hidden before this check, so a read-only date field still
                    // dismisses the keyboard but opens no picker.
                    if (!BaseViewModel.IsUserInteractionEnabled())
                    {
                        return;
                    }
                    var date = BaseViewModel.GetSelectedDateForPicker(args.Position);
                    OpenDateComponent(date, args.Position);
                    AnswereImage.ContentDescription = "txt" + AnswereTitle.Text + "Date";
                    break;
                case ("DataFieldCategory"):
                case ("DataFieldCause"):
                case ("DataFieldOrganisationUnit"):
                case ("DataFieldPrivateOrganisationUnit"):
                case ("DataFieldManagementSystemCategory"):
                    HideKeyBoard(dataField, args);
                    // All three location field names open the location picker; only the external
                    // name passes isInternalLocations false. The tapped row is stored as the
                    // adapter's selectedPosition.
                    if (dataField.FieldName == DatafieldName.OrganisationalScopeLocations || dataField.FieldName == DatafieldName.OrganisationalScopeLocationsInternal || dataField.FieldName == DatafieldName.OrganisationalScopeLocationsExternal)
                    {
                        AnswereImage.ContentDescription = "lbl" + DatafieldName.OrganisationalScopeLocations;
                        FindingsDetailsListAdapter.selectedPosition = args.Position;
                        if (dataField.FieldName == DatafieldName.OrganisationalScopeLocations || dataField.FieldName == DatafieldName.OrganisationalScopeLocationsInternal)
                        {
                            ShowLocationBreadCrumController(dataField, new CIndexPath(0, args.Position), dataField.IsEditable, dataField.FieldLabel);
                        }
                        else if (dataField.FieldName == DatafieldName.OrganisationalScopeLocationsExternal)
                        {
                            ShowLocationBreadCrumController(dataField, new CIndexPath(0, args.Position), dataField.IsEditable, dataField.FieldLabel, false);
                        }
                    }
                    else
                    {
                        if (dataField.FieldType == "DataFieldCategory")
                        {
                            AnswereImage.ContentDescription = "lbl" + DatafieldName.Categories;
                            // The static view model is cleared and then replaced before the
                            // activity starts, because MultiSelectViewPager reads it statically.
                            // The tapped row travels in selectedCreateIndex, and the result
                            // returns under CategoryItem.
                            MultiSelectViewPager.ViewModel = null;
                            var intent = new Intent(this, typeof(MultiSelectViewPager));
                            MultiSelectViewPager.ViewModel = new BreadCrumTabViewModel(
                                        dataField.FieldLabel,
                                        new List<string> { nameof(BreadCrumTabTypes.Categories) },
                                        BaseViewModel.GetCategoriesValue(args.Position),
                                        dataField.IsEditable,
                                        true, 0, null,
                                        true)
                            {
                                Title = dataField.FieldLabel
                            };
                            MultiSelectViewPager.selectedCreateIndex = new CIndexPath(0, args.Position);
                            intent.PutExtra("doneVisible", BaseViewModel.IsUserInteractionEnabled());
                            StartActivityForResult(intent, CategoryItem);
                        }
                        else if (dataField.FieldName == DatafieldName.Owner)
                        {
                            AnswereImage.ContentDescription = "lbl" + DatafieldName.Owner;
                            MultiSelectViewPager.ViewModel = null;
                            var intent = new Intent(this, typeof(MultiSelectViewPager));
                            MultiSelectViewPager.ViewModel = new BreadCrumTabViewModel(
                                        dataField.FieldLabel,
                                        new List<string> { nameof(BreadCrumTabTypes.PersonType) },
                                        BaseViewModel.GetSelectedValues(new CIndexPath(0, args.Position), nameof(BreadCrumTabTypes.PersonType)),
                                        dataField.IsEditable,
                                        true, BaseViewModel.DrafActionFinding.VersionItemId, dataField.FieldName, false)
                            {
                                Title = dataField.FieldLabel
                            };
                            MultiSelectViewPager.selectedCreateIndex = new CIndexPath(0, args.Position);
                            intent.PutExtra("doneVisible", BaseViewModel.IsUserInteractionEnabled());
                            StartActivityForResult(intent, CategoryItem);
                        }
                        else
                        {
                            // Remaining option-based fields open the management-system screen, but
                            // only when the field has options; otherwise an empty-options alert is
                            // shown.
                            if (dataField.Options.Count > 0)
                            {
                                ManagementSystemView(dataField, args.Position);
                            }
                            else
                            {
                                CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.OptionsEmptyAlert.Localised(), string.Empty, null, null, true, null, null);
                            }
                        }

                    }
                   
                    break;
                case ("DataFieldUnitOfMeasure"):
                case ("DataFieldHtml"):
                    if (!BaseViewModel.IsUserInteractionEnabled())
                    {
                        return;
                    }
                    // These field types need only a row refresh here, and only when interaction is
                    // enabled.
                    ReloadData(args.Position);
                    AnswereImage.ContentDescription = "btnSpeech To Text" + AnswereTitle.Text;
                    break;
                case ("DataFieldPickList"):
                    HideKeyBoard(dataField, args);
                    AnswereImage.ContentDescription = "btn" + AnswereTitle.Text + "PickList";
                    if (!BaseViewModel.IsUserInteractionEnabled())
                    {
                        return;
                    }
                    DropDownLL.Visibility = ViewStates.Visible;
                    DropDownRecycler.Visibility = ViewStates.Visible;
                    // Scrolls the tapped field to the top and passes its row as selectedIndex.
                    // SelectedOption later reads that index back from
                    // DropDownListAdapter.selectedPosition to know which field to update.
                    ListLayoutManager.ScrollToPositionWithOffset(args.Position, 0);
                    LoadPickList(BaseViewModel.GetOptions(dataField.FieldName).ToList(), args.Position);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Returns early when interaction is disabled, or with an alert when the device has no
        /// microphone feature.
        /// </summary>
        private void StartMicRecording(int position)
        {

            if (!BaseViewModel.IsUserInteractionEnabled())
            {
                return;
            }
            var pm = PackageManager;
            if (!pm.HasSystemFeature(PackageManager.FeatureMicrophone))
            {
                CommonFunctionality.alertDialogShow(this, string.Empty, DisplayStrings.MicroPhone.NoMicrophone.Localised(), () =>
                {
                }, null, true, null, null);

                return;
            }

            // Each call flips the inherited isRecording flag, and the recognizer starts only when
            // the flag becomes true. This class sets the flag nowhere else.
            isRecording = !isRecording;
            if (isRecording)
            {
                try
                {
                    StartMicRecordingActivity(SpeechRecognitionRequestCode);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Builds a location view model, preselects the field's current internal or external
        /// location when one converts to a breadcrumb, and hands it to MultiSelectViewPager with
        /// the tab bar disabled. The result returns under SELECT_LOCATION with indexPath as the
        /// selected index.
        /// </summary>
        void ShowLocationBreadCrumController(AuditDatafield dataField, CIndexPath indexPath, bool isEditable, string displayName, bool isInternalLocations = true)
        {
            LocationType locationType = isInternalLocations ? LocationType.InternalLocations : LocationType.ExternalLocations;
            var locationViewModel = new LocationsBreadCrumViewModel(isEditable, locationType)
            {
                Title = DisplayStrings.Capture.SelectLocation.Localised()
            };
            LocationFilterAPI locationFilterAPI = isInternalLocations ? locationViewModel.GetInternalLocationValue(indexPath , BaseViewModel.GetDataField(indexPath.Row)) : locationViewModel.GetExternalLocationValue(indexPath , BaseViewModel.GetDataField(indexPath.Row));
            if (locationFilterAPI != null)
            {
                BreadCrumModel defaultBreadCrumModel = locationViewModel.LocationConvertLocationFilterAPI_To_BreadCrumModel(locationFilterAPI);
                if (defaultBreadCrumModel != null)
                {
                    locationViewModel.SelectedBreadCrumModels.Add(defaultBreadCrumModel);
                }
            }

            var intent = new Intent(BaseContext, typeof(MultiSelectViewPager));
            MultiSelectViewPager.ViewModel = null;
            MultiSelectViewPager.ViewModel = new BreadCrumTabViewModel(displayName, new List<string> { nameof(BreadCrumTabTypes.LocationType) },
                                                                        locationViewModel.SelectedBreadCrumModels, dataField.IsEditable, dataField.AllowMultiple, VersionItemId, BaseViewModel.GetDataField(indexPath.Row).FieldName, true)
            {
                isTabBarDisabled = true,
                Title = displayName
            };
            MultiSelectViewPager.selectedCreateIndex = indexPath;
            intent.PutExtra("doneVisible", BaseViewModel.IsUserInteractionEnabled());
            StartActivityForResult(intent, SELECT_LOCATION);
        }

        void Done_Click(object sender, EventArgs e)
        {
            HideKeyBoard(sender,e);
            // Ignored while the drop-down is open, so a half-made pick-list choice cannot be
            // saved.
            if (DropDownRecycler.Visibility == ViewStates.Visible)
            {
                return;
            }
            if (BaseViewModel.SegmentType == SegementedType.Custom || (BaseViewModel.SegmentType == SegementedType.Initial))
            {
                // A null error string means every mandatory field is filled; otherwise the
                // returned text is shown localized.
                string error = BaseViewModel.CheckIfMandatoryFieldsFilled();
                if (error != null)
                {
                    CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Error.Localised(), error.Localised(), null, null, true, null, null);
                }
                else
                {
                    // Without a connection the record is stored locally through
                    // ConfirmOfflineSave. With a connection it is submitted through
                    // AddNewActionFinding.
                    if (!CrossConnectivity.Current.IsConnected)
                    {
                        ConfirmOfflineSave();
                    }
                    else
                    {
                        AddNewActionFinding();
                    }
                }
            }
        }

        void ViewActionFinding_Click(object sender, EventArgs e)
        {
            HideKeyBoard(sender, e);
            if (DropDownRecycler.Visibility == ViewStates.Visible)
            {
                return;
            }
            try
            {
                var currentList = GetActionFindingList();
                if (currentList?.Count > 0)
                {
                    var intent = new Intent(this, typeof(Controller.Findings.ActionFindingsListActivity));
                    // A finding shows its actions and an action shows its findings: Findings maps
                    // to 0 and the "All Actions" title, Actions maps to 1 and the "All Findings"
                    // title.
                    intent.PutExtra("ChildContentType", (BaseViewModel.AFContentType == ActionFindingType.Findings) ? 0 : 1);
                    intent.PutExtra("ContentType", (BaseViewModel.AFContentType == ActionFindingType.Findings) ? 0 : 1);
                    intent.PutExtra("Title", (BaseViewModel.AFContentType == ActionFindingType.Findings) ? DisplayStrings.AllActionFindings.AllActions.Localised() : DisplayStrings.AllActionFindings.AllFindings.Localised());
                    intent.PutExtra("OpType", 0);
                    ActionFindingsListActivity.allActionFindingsViewModal = new AllActionFindingsViewModal(currentList, BaseViewModel.GetAuditModel(), IsFrom.FindingBaseAddEdit);
                    StartActivity(intent);
                }
                else
                {
                    CommonFunctionality.alertDialogWithOkButtonShow(this, string.Empty, DisplayStrings.Common.NoRecords.Localised(), null);
                }
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Read-only access only lists the existing actions of this record. Otherwise
        /// DisplayActionList opens the editor for a new action.
        /// </summary>
        void ActionsLayout_Click(object sender, EventArgs e)
        {
            if (DropDownRecycler.Visibility == ViewStates.Visible)
            {
                return;
            }
            if (BaseViewModel.AFAccessType == AccessType.Readonly)
            {
                ViewAllActions(BaseViewModel.AFActionFindingID);
                return;
            }
            DisplayActionList();
        }

        /// <summary>
        /// Creates a child view model for a new action tied to this unsaved finding. It seeds
        /// DraftActions from ActionsForFinding(0) and sets this activity as the delegate, so the
        /// new action comes back through AddNewActionToUnsavedFinding.
        /// </summary>
        private void DisplayActionList()
        {
            try
            {
                var _viewModel = new ActionFindingsViewModel(ActionFindingType.Findings, SegementedType.Custom, BaseViewModel.GetAuditModel(), 0, 0, BaseViewModel.DefaultFinding)
                {
                    IsActionAddedToFindings = true,
                    DraftActions = BaseViewModel.ActionsForFinding(0),
                    AddActionToUnsavedFindingDelegate = this
                };
                SYDALIX.Controller.ActionFindings.ActionsDetailsEdit.ViewModel = null;
                SYDALIX.Controller.ActionFindings.ActionsDetailsEdit.ViewModel = _viewModel;
                SYDALIX.Controller.ActionFindings.ActionsDetailsEdit.ViewModel.SetDrafActionFinding(SYDALIX.Controller.ActionFindings.ActionsDetailsEdit.ViewModel.AFContentType == ActionFindingType.Actions ? SYDALIX.Controller.ActionFindings.ActionsDetailsEdit.ViewModel.AFActionFindingID : 0);
                var intent = new Intent(this, typeof(Controller.ActionFindings.ActionsDetailsEdit));
                intent.PutExtra("ContentType", (int)contentType);
                intent.PutExtra("ChildContentType", 0);
                intent.PutExtra("Title", DisplayStrings.Audit.Actions.Localised());
                intent.PutExtra("OpType", 1);
                // The child screen is opened with RecordTypeVisible false, which in its
                // ShowRecordType hides or shows the toggle by segment instead of the default
                // handling.
                intent.PutExtra("RecordTypeVisible", false);
                // The editor opens only when SetDrafActionFinding produced a draft; otherwise the
                // tap does nothing.
                if (_viewModel.DrafActionFinding != null)
                {
                    StartActivity(intent);
                }
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Offers gallery or camera. The chosen index goes to SelectedAction, which requests the
        /// matching permissions.
        /// </summary>
        void MediaLayout_Click(object sender, EventArgs e)
        {
            HideKeyBoard(sender, e);
            if (DropDownRecycler.Visibility == ViewStates.Visible)
            {
                return;
            }
            string[] actions = new[] { DisplayStrings.Gallery.ChooseFromGallery.Localised(), DisplayStrings.Gallery.OpenCamera.Localised() };

            CommonFunctionality.ShowAlertListDialog(
            this,
            actions,
            string.Empty,
            (senderAlert, args) =>
            {
                SelectedAction(args.Which);
            });
        }

        /// <summary>
        /// Uses the same unsaved-changes rule as OnBackPressed, through ShowUserSaveAlert.
        /// </summary>
        void BackButton_Click(object sender, EventArgs e)
        {
            if (BaseViewModel.ShouldShowWarningAlert())
            {
                ShowUserSaveAlert();
                return;
            }
            this.Finish();
        }
        void ShowUserSaveAlert()
        {
            var title = string.Empty;
            var message = DisplayStrings.Common.SaveAlert.Localised();
            CommonFunctionality.alertDialogShow(
                this,
                title,
                message,
                () => { this.Finish(); },
                null,
                true,
                null,
                null
                );
        }
        /// <summary>
        /// Closing the drop-down marks the form modified even though no option was chosen.
        /// </summary>
        void CloseIcon_Click(object sender, EventArgs e)
        {
            DropDownLL.Visibility = ViewStates.Gone;
            DropDownRecycler.Visibility = ViewStates.Gone;
            BaseViewModel.IsFormModified = true;
        }

        /// <summary>
        /// Called by the action editor started from DisplayActionList to attach the new action to
        /// this record. Errors from AddAction are swallowed.
        /// </summary>
        public void AddNewActionToUnsavedFinding(AuditDetailActionFinding action)
        {
            try
            {
                BaseViewModel.AddAction(action);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Adds the attachment, then refreshes both the field list and the photo strip with its
        /// counters.
        /// </summary>
        public void UpdateMediaAttachment(AuditDetailAttachments mediaAttachment)
        {
            BaseViewModel.AddMedia(mediaAttachment);
            FindingsDetailsListAdapter.NotifyDataSetChanged();
            LoadImages();
        }

        /// <summary>
        /// The first call creates the adapter and adds the divider, so the divider is never added
        /// twice. Later calls replace the contents of the adapter's _list in place. After
        /// refreshing, selectedPosition records the field row the list was opened for.
        /// </summary>
        private void LoadPickList(List<AuditOptions> Options, int selectedIndex)
        {
            if (DropDownListAdapter == null)
            {
                DropDownListAdapter = new ListAdapter<AuditOptions, ListAdapterViewHolder>(Options, (option, holder) =>
                {
                    var model = Options[holder.AdapterPosition];
                    holder.genericText.Text = model.DisplayValue;
                }, Resource.Layout.GenericTextCell, SelectedOption);
                DropDownRecycler.SetAdapter(DropDownListAdapter);
                var divider = new DividerItemDecoration(DropDownRecycler.Context, DividerItemDecoration.Vertical);
                DropDownRecycler.AddItemDecoration(divider);
            }
            else
            {
                DropDownListAdapter._list.Clear();
                DropDownListAdapter._list.AddRange(Options);
            }
            DropDownListAdapter.NotifyDataSetChanged();
            DropDownListAdapter.selectedPosition = selectedIndex;
        }

        public void ManagementSystemView(AuditDatafield fields, int position)
        {
            // Marks each stored value's matching option as checked inside a RealmManager.Update
            // block. First throws when no option has that Id, and the catch then skips just that
            // value.
            if (fields.Value != null)
                foreach (var _field in fields.Value.ValueList)
                {
                    try
                    {
                        var selectedField = fields._Options.Where(i => i.Id == _field.Id).First();
                        if (selectedField != null)
                        {
                            RealmManager.Update(() =>
                            {
                                selectedField.IsChecked = true;
                            });
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            ManagementSystemViewActivity.ManagementOwnerViewModel = null;
            // The screen reads its view model and opType statically. The field row is sent as the
            // "Index" extra and returned in the result, so case 1011 can update the same row.
            ManagementSystemViewActivity.ManagementOwnerViewModel = new ManagementOwnerViewModel(fields._Options, fields.IsEditable) { SelectedIndex = position };
            ManagementSystemViewActivity.opType = this.opType;
            var intent = new Intent(this, typeof(ManagementSystemViewActivity));
            intent.PutExtra("Title", fields.FieldLabel);
            intent.PutExtra("Index", position);
            intent.PutExtra("doneVisible", BaseViewModel.IsUserInteractionEnabled());
            StartActivityForResult(intent, SELECT_MANAGEMENT_SYSTEM);
        }

        /// <summary>
        /// A null date opens nothing. An empty string starts at the current time; any other value
        /// is parsed with the invariant culture, and a parse failure throws to the caller.
        /// </summary>
        private void OpenDateComponent(string SelectedDate, int selectedIndex)
        {
            if (SelectedDate != null)
            {
                var parsedDate = (SelectedDate.Length == 0)
                                 ? DateTime.Now
                                 : DateTime.Parse(SelectedDate, CultureInfo.InvariantCulture);

                // Android date pickers count months from 0, so March is passed as 2. The min and
                // max dates bound the selectable range.
                var datePickerDialog = new DatePickerDialog(this, (sender, args) =>
                {

                    OnDateSet(sender, args, parsedDate, selectedIndex);
                },
                parsedDate.Year,
                parsedDate.Month - 1,
                parsedDate.Day)
                {
                    DatePicker = { MinDate = CalendarHelper.GetMinDate(), MaxDate = CalendarHelper.GetMaxDate() }
                };

                datePickerDialog.DatePicker.UpdateDate(parsedDate.Year, parsedDate.Month - 1, parsedDate.Day);
                datePickerDialog.Show();
            }
        }

        /// <summary>
        /// After the date, a time picker opens, seeded with the previous hour and minute. Its
        /// callback writes the combined value into the field row and marks the form modified.
        /// </summary>
        private void OnDateSet(object sender, DatePickerDialog.DateSetEventArgs e, DateTime parsedDate, int index)
        {
            var timePickerFragment = TimePickerFragment.NewInstance(time =>
             {
                 // The picker's 0-based month is turned back to 1-based. The "yyyy-M-d H:m"
                 // pattern accepts parts without padding, so month 3, hour 7 and minute 5 appear
                 // as "3", "7" and "5".
                 var month = e.Month + 1;
                 var selectedDateTime = DateTime.ParseExact(e.Year + "-" + month + "-" + e.DayOfMonth + " " + time.Hours + ":" + time.Minutes, "yyyy-M-d H:m", null);
                 BaseViewModel.UpdateSelectedStringField(index, CommonFunctionality.FormatDateTime(selectedDateTime), FindingsDetailsListAdapter.NotifyDataSetChanged);
                 BaseViewModel.IsFormModified = true;
             }, parsedDate.Hour, parsedDate.Minute);
            SupportFragmentManager.BeginTransaction().Add(timePickerFragment, TimePickerFragment.TAG).Commit();
        }

        /// <summary>
        /// Every selection marks the form modified, including a type choice.
        /// </summary>
        private void SelectedOption(AuditOptions option, ListAdapterClickEventArgs args)
        {
            BaseViewModel.IsFormModified = true;

            if (auditActionSubtypes != null)
            {
                // A name found among the current subtypes counts as a type choice. The selector
                // shows it, the model keeps its index as SelectedActionTypeIndex, and the field
                // list is rebuilt for that type.
                if (auditActionSubtypes.Any(x => x.SubTypeName == option.DisplayText))
                {
                    SetFindingActionTypeLayout(args.Position);
                    DropDownRecycler.Visibility = ViewStates.Gone;
                    DropDownLL.Visibility = ViewStates.Gone;
                    BaseViewModel.SelectedActionTypeIndex = args.Position;
                    LoadAuditFields();
                    return;
                }
                else
                {
                    // Any other option is treated as a pick-list value. The subtype list is
                    // cleared, the option index is written into the field row saved in
                    // selectedPosition, and only that row is refreshed.
                    auditActionSubtypes = null;
                    DropDownRecycler.Visibility = ViewStates.Gone;
                    DropDownLL.Visibility = ViewStates.Gone;
                    BaseViewModel.UpdatePickListValues(args.Position, DropDownListAdapter.selectedPosition);
                    FindingsDetailsListAdapter.NotifyItemChanged(DropDownListAdapter.selectedPosition);
                }
            }
            else
            {
                auditActionSubtypes = null;
                DropDownRecycler.Visibility = ViewStates.Gone;
                DropDownLL.Visibility = ViewStates.Gone;
                BaseViewModel.UpdatePickListValues(args.Position, DropDownListAdapter.selectedPosition);
                FindingsDetailsListAdapter.NotifyItemChanged(DropDownListAdapter.selectedPosition);
            }
        }

        /// <summary>
        /// Index -1 is the default when the "Index" extra is missing, and in that case no field is
        /// updated.
        /// </summary>
        private void UpdateManagementContents(List<AuditOptions> listContents, int index)
        {
            if (index == -1) { return; }
            BaseViewModel.UpdateSelectedAuditField(index, listContents);
            ReloadData(index);
        }

        /// <summary>
        /// Converts the first selected breadcrumb into a location filter. If a cast of Id or
        /// ParentId to int throws, the result is null and OnActivityResult skips the update.
        /// </summary>
        private LocationFilterAPI LocationViewSource_SelectedLocation(BreadCrumModel loc)
        {
            try
            {
                return new LocationFilterAPI
                {
                    Name = loc.Name,
                    Id = (int)loc.Id,
                    ParentId = (int)loc.ParentId,
                    Type = loc.Type
                };

            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// The viewer reads its model statically, so the model is set before StartActivity. CanEdit
        /// chooses Custom or Initial access, and the content type chooses the screen type. This
        /// activity receives the viewer's delegate callbacks.
        /// </summary>
        public void DisplayImageViewer(List<AuditDetailAttachments> dataArray, int questionID, int actionFindingID, bool CanEdit, bool fromCamera = false, int pos = 0)
        {
            ImageCarousalActivity.ViewModel = null;
            int auditId = BaseViewModel.AFAuditID;
            var viewModel = new ImageViewerViewModel(dataArray, CanEdit ? ImageAccessType.Custom : ImageAccessType.Initial, BaseViewModel.AFContentType == ActionFindingType.Findings ? ScreenType.FindingsAction : ScreenType.ActionFinding, auditId, questionID, actionFindingID, pos, fromCamera)
            {
                ImageViewerDelegate = this
            };
            var intent = new Intent(this, typeof(ImageCarousalActivity));
            ImageCarousalActivity.ViewModel = viewModel;
            StartActivity(intent);
        }

        /// <summary>
        /// A null stream skips display, but cameraEdit.PopView is still called. The image path,
        /// position, new-image flag and camera flag come from the intent's extras.
        /// </summary>
        public void Edited_img_to_save(System.IO.Stream stream, Intent intent, Controller.BaseActivity.CameraEdit cameraEdit)
        {
            if (stream != null)
            {
                Displayeditedimg(BitmapFactory.DecodeStream(stream), intent.GetStringExtra("imagePath"), intent.GetIntExtra("Position", 0), intent.GetBooleanExtra("NewImage", false), intent.GetBooleanExtra("CamaraPicked", false));
            }
            cameraEdit.PopView();
        }

        public void Displayeditedimg(Bitmap bitmap, string imagePath, int position, bool isEditNewImage, bool fromCamera, bool isVideo = false)
        {

            // The bitmap is re-encoded as JPEG at quality 100, and those bytes feed the viewer's
            // attachment list.
            MemoryStream ms = new MemoryStream();
            bitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, ms);
            byte[] bytar = ms.ToArray();

            // For a newly edited image, the first attachment's Url is set to the file path before
            // the viewer opens. Both branches open the viewer editable, on the UI thread, with
            // action id 0.
            if (isEditNewImage)
            {
                List<AuditDetailAttachments> attachment = GalleryViewModel.GetImageListFromByteArray(bytar, false);
                attachment.First().Url = imagePath;
                RunOnUiThread(() =>
                {
                    DisplayImageViewer(attachment, BaseViewModel.AFQuestionID, 0, true);
                });
            }
            else
            {
                RunOnUiThread(() =>
                {
                    DisplayImageViewer(GalleryViewModel.GetImageListFromByteArray(bytar, isVideo), BaseViewModel.AFQuestionID, 0, true);
                });
                    
            }

        }

        /// <summary>
        /// Exceptions from every branch are swallowed, so a malformed result leaves the form
        /// unchanged.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            try
            {
                switch (requestCode)
                {
                    case SpeechRecognitionRequestCode:
                        string matches = "";
                        if (resultCode == Result.Ok)
                        {
                            IList<string> results = data.GetStringArrayListExtra(Android.Speech.RecognizerIntent.ExtraResults);
                            if (results.Count != 0)
                            {
                                // Only the top match is used, and it is cut to its first 1000
                                // characters. It is appended after a space to the field's current
                                // text: "abc" plus "def" gives "abc def", and a null current value
                                // gives " def".
                                matches = results[0];
                                if (matches.Length > 1000) { matches = matches.Substring(0, 1000); }
                                string str = "";
                                str = BaseViewModel.GetDataField(position)?.Value?.ValueStr;
                                var updatedValue = str + " " + matches;
                                UpdateSelectedStringField(position, updatedValue);
                            }
                            BaseViewModel.IsFormModified = true;
                        }
                        break;
                    case 1012:
                        if (resultCode == Result.Ok)
                        {
                            var options = data.GetStringExtra("SelectedOptions");
                            var index = JsonConvert.DeserializeObject<CIndexPath>(data.GetStringExtra("SelectedIndex"));
                            var locs = JsonConvert.DeserializeObject<List<BreadCrumModel>>(options);
                            if(locs != null)
                            {
                                // Categories with the same Id are reduced to one before being
                                // stored on the returned row.
                                BaseViewModel.UpdateCategoryValues(locs.DistinctBy(x => x.Id).ToList(), index.Row);
                                ReloadData(index.Row);
                            }
                            BaseViewModel.IsFormModified = true;
                        }

                        break;
                    case 1010:
                        if (resultCode == Result.Ok)
                        {
                            var options = data.GetStringExtra("SelectedOptions");
                            var index = JsonConvert.DeserializeObject<CIndexPath>(data.GetStringExtra("SelectedIndex"));
                            var locs = JsonConvert.DeserializeObject<List<BreadCrumModel>>(options);
                            // Only the first selected location is used. Internal or external
                            // storage is chosen by the type of the first crumb view model still
                            // held in MultiSelectViewPager.ViewModel, which is why that static
                            // must not be cleared before this result arrives.
                            if (locs.Count > 0)
                            {
                                LocationFilterAPI loc = LocationViewSource_SelectedLocation(locs.First());
                                if (loc != null)
                                {
                                    if (MultiSelectViewPager.ViewModel.CrumViewModels.First() as OrganisationScopeBreadCrumViewModel != null)
                                    {
                                        BaseViewModel.UpdateInternalLocationValues(loc, index.Row);
                                    }
                                    else if ((MultiSelectViewPager.ViewModel.CrumViewModels.First() as LocationsBreadCrumViewModel).LocationType == LocationType.InternalLocations)
                                    {
                                        BaseViewModel.UpdateInternalLocationValues(loc, index.Row);
                                    }
                                    else
                                    {
                                        BaseViewModel.UpdateExternalLocationValues(loc, index.Row);
                                    }

                                    ReloadData(index.Row);
                                }
                            }
                            BaseViewModel.IsFormModified = true;
                        }


                        break;
                    case 1011:
                        if (resultCode == Result.Ok)
                        {
                            var index = data.GetIntExtra("Index", -1);
                            List<AuditOptions> MSList = JsonConvert.DeserializeObject<List<AuditOptions>>(data.GetStringExtra("ManagementSystemList"));
                            UpdateManagementContents(MSList, index);
                            BaseViewModel.IsFormModified = true;
                        }
                        break;
                    case VideoLibraryRequestCode:
                        if (resultCode == Result.Ok)
                        {
                            // A content Uri means a picked video, shown through its thumbnail.
                            // Without one, the inherited currentPhotoPath, when set, is sent to
                            // CameraEdit as a new camera image.
                            if (data != null && data.Data != null)
                            {
                                ////video captured form gallery
                                Uri contentURI = data.Data;
                                DisplayImageViewer(GalleryViewModel.videoThumbnail(this, contentURI, true), BaseViewModel.AFQuestionID, 0, true);
                            }
                            else if (!string.IsNullOrEmpty(currentPhotoPath))
                            {
                                var intent = new Intent(this, typeof(CameraEdit));
                                intent.PutExtra("imagePath", currentPhotoPath);
                                intent.PutExtra("NewImage", true);
                                intent.PutExtra("CamaraPicked", true);
                                StartActivity(intent);
                            }

                            BaseViewModel.IsFormModified = true;
                        }
                        break;
                    case GalleryImageRequestCode:
                        if (resultCode == Result.Ok && data != null)
                        {
                            // The gallery model is seeded with the record's ids and its current
                            // media. The viewer opens only after the selection has been read,
                            // inside the callback.
                            var galleryViewModel = new GalleryViewModel(BaseViewModel.AFAuditID, BaseViewModel.AFQuestionID, BaseViewModel.AFActionFindingID, BaseViewModel.GetMediaList().ToList(), BaseViewModel.AFContentType == ActionFindingType.Findings ? ScreenType.FindingsAction : ScreenType.ActionFinding,
                                                              GalleryMediaOpType.Editable);
                            galleryViewModel.GetSelectedMediaFromGallery(BaseContext, data, () =>
                            {
                                DisplayImageViewer(galleryViewModel.GetUserSelectedMedia(), BaseViewModel.AFQuestionID, BaseViewModel.AFActionFindingID, true);
                            });
                            BaseViewModel.IsFormModified = true;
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
        /// Refreshes the row immediately and again when the model's update callback fires.
        /// </summary>
        private void UpdateSelectedStringField(int selectedPosition, string textInput)
        {
            BaseViewModel.UpdateSelectedStringField(selectedPosition, textInput, () =>
            {
                ReloadData(selectedPosition);
            });
            ReloadData(selectedPosition);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // Grant results are not checked: request code 0 always goes to FetchGallery(false) and
            // 1 to MediaCapture.
            switch (requestCode)
            {
                case 0:
                    FetchGallery(false);
                    break;
                case 1:
                    MediaCapture();
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Implements NestedScrollView.IOnScrollChangeListener; scroll changes reach this method
        /// but cause no action.
        /// </summary>
        public void OnScrollChange(NestedScrollView v, int scrollX, int scrollY, int oldScrollX, int oldScrollY)
        {
        }
    }
}
