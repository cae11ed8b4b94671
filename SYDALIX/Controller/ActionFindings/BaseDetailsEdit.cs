/*
 * An Android activity that shows the form for one action or finding and saves it. Initialize reads
 * the title, content and edit flags and a JSON ActionFindingsViewModel from the launching intent.
 * LoadAuditFields then binds that view model's data fields into a RecyclerView, its media into a
 * horizontal photo strip, and its action and media counts into a header. Field taps are routed by
 * FieldType to a date/time picker, an inline dropdown or picker activities started for a result,
 * and OnActivityResult writes the chosen value back into the view model and rebinds that row. Done
 * checks mandatory fields, then saves locally when offline or through AddNewActionFinding when
 * online. Other screens get their view models through static fields that are set just before each
 * StartActivity call.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Speech;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using SYDALIX.ReusableListAdapter;
using SYDALIX.Controller.Findings;
using AlteRix;
using AlteRix.Models;
using Newtonsoft.Json;
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using SYDALIX.Controller.BaseActivity;
using SYDALIX.Views.Incident;

namespace SYDALIX.Controller.ActionFindings
{
    /// <summary>
    /// Registered as a portrait-only activity. Besides the base activity it acts as the image
    /// viewer delegate, the target for actions added to an unsaved finding, a nested-scroll
    /// listener, and receives edited images through Edited_img_to_save.
    /// </summary>
    [Activity(Label = "BaseDetailsEdit", ScreenOrientation = ScreenOrientation.Portrait)]

    public class BaseDetailsEdit : BaseActivity.BaseActivity, Incident.EventImageActionListener, IImageViewerDelegate, IAddActionToUnsavedFindingDelegate, NestedScrollView.IOnScrollChangeListener
    {
        /// <summary>
        /// Request codes for StartActivityForResult. OnActivityResult switches on the literals
        /// 1011, 1010 and 1012, so changing a value here also means changing the matching case
        /// label there.
        /// </summary>
        private readonly int SELECT_MANAGEMENT_SYSTEM = 1011;
        private readonly int SELECT_LOCATION = 1010;
        /// <summary>
        /// Used for both the category picker and the owner picker, so both results go through the
        /// 1012 case in OnActivityResult.
        /// </summary>
        protected readonly int CategoryItem = 1012;
        /// <summary>
        /// Set from the "RecordTypeVisible" extra in ShowRecordType and true when the extra is
        /// absent; DisplayActionList passes false to hide the Default/New tabs on the child screen.
        /// </summary>
        private bool RecordTypeVisible = true;
        ImageButton Add;
        /// <summary>
        /// DefaultNew is the container that holds the Default and New tab labels (DefaultTv,
        /// NewTv).
        /// </summary>
        protected View HeaderBar, DefaultNew;
        LinearLayoutManager ListLayoutManager;
        /// <summary>
        /// Public so a caller can assign it; Initialize only deserializes the "BaseViewModel"
        /// intent extra while this is still null.
        /// </summary>
        public ActionFindingsViewModel BaseViewModel;
        /// <summary>
        /// Created only by LoadAuditFields, when BaseViewModel has no data fields and details must
        /// be fetched with FetchFeeds.
        /// </summary>
        ActionFindingDetailViewModel DetailViewModel;
        TextView Heading, Action, Media, ViewActionFinding, AddButtonTV;
        protected RecyclerView ListRecycler, DropDownRecycler;
        /// <summary>
        /// Overwritten in Initialize from the "OpType" extra, where a missing extra or 0 means
        /// Non_Editable; also handed on to ManagementSystemViewActivity.
        /// </summary>
        public ActionFindingsOpType opType = ActionFindingsOpType.Editable;
        ListAdapter<AuditOptions, ListAdapterViewHolder> DropDownListAdapter;
        ListAdapter<AuditDatafield, Views.ActionFindings.FindingsDetailViewHolder> FindingsDetailsListAdapter;
        LinearLayout PhotoLayout, AnswerLayout;
        TextView AttachImageTV, AnswererText, AnswereTitle;
        ImageView AnswereImage;
        RecyclerView PhotoRecycler;
        /// <summary>
        /// Row index of the field that started speech-to-text, kept because the recognised text
        /// arrives later in OnActivityResult (case 10), which reads this value to pick the row to
        /// update.
        /// </summary>
        int position;
        int VersionItemId;
        /// <summary>
        /// Static count of data fields, refreshed in UpdateMediaAttachment and read by its delayed
        /// scroll to find the last row.
        /// </summary>
        static int DataFieldCount;
        ListAdapter<AuditDetailAttachments, PhotoViewHolder> PhotoAdapter;
        /// <summary>
        /// Both this and childContentType are set from the same "ContentType" extra; contentType is
        /// passed on as the child screen's ContentType in DisplayActionList.
        /// </summary>
        public ActionFindingType contentType = ActionFindingType.Findings;
        public ActionFindingType childContentType = ActionFindingType.Findings;
        TextView DefaultTv, NewTv;
        LinearLayout ActionsLayout, MediaLayout;
        public static AuditQuestionBaseCellViewModel cellViewModel;
        LinearLayout DropDownLL;
        ImageButton CloseIcon;
        /// <summary>
        /// Action or finding subtypes currently offered in the dropdown. SelectedOption treats a
        /// non-null list as the sign that a chosen option may be a subtype rather than a picklist
        /// value.
        /// </summary>
        List<AuditActionSubtypes> auditActionSubtypes;
        /// <summary>
        /// True while a dropdown has been opened from a field or the subtype button. Default_Click,
        /// New_Click and MediaLayout_Click ignore taps while it is set; it is cleared by
        /// CloseIcon_Click and SelectedOption.
        /// </summary>
        bool DropDownTaped;
        /// <summary>
        /// Outer scroll container; UpdateMediaAttachment scrolls it so the field list's bottom
        /// comes into view.
        /// </summary>
        NestedScrollView nestedScrollViewAF;
        public BaseDetailsEdit()
        {
        }

        /// <summary>
        /// Initialize must run before LoadAuditFields, because it is Initialize that loads
        /// BaseViewModel, and LoadAuditFields returns at once while that is null.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.GenericLayoutActivity);
            Initialize();
            LoadAuditFields();
        }

        protected override void OnStart()
        {
            base.OnStart();

            /** Dummy call to remove listener
						 * If not added , CameraEdit Screen will work on second time
						 */
            CameraEdit.removeListener();

            // Registration is repeated on every start, after the removal above, so this instance
            // is the registered listener when CameraEdit hands back an edited image.
            CameraEdit.addListener(this);
        }

        /// <summary>
        /// Finds and wires the views, reads the intent extras and loads the view model, then fills
        /// the header, counts, photo strip and answer area from it. If no view model can be loaded
        /// it returns early, before the Done, Default/New and header click handlers are attached.
        /// </summary>
        private void Initialize()
        {
            (FindViewById<RelativeLayout>(Resource.Id.main_layout) as ViewGroup).AddView(Loader, Parameters);
            // Holds the raw JSON of the "BaseViewModel" extra before deserialization.
            string viewModel = "";
            nestedScrollViewAF = FindViewById<NestedScrollView>(Resource.Id.nestedScrollView);
            // This activity is the scroll listener; its OnScrollChange body is empty.
            nestedScrollViewAF.SetOnScrollChangeListener(this);
            AnswerLayout = FindViewById<LinearLayout>(Resource.Id.Answerlayout);

            AnswereImage = FindViewById<ImageView>(Resource.Id.Answereimg);

            // The answer button and the answer image share one handler, which opens the subtype
            // dropdown.
            FindViewById<Button>(Resource.Id.Rightquestionbtn).Click += AnswereImageClick;
            AnswereImage.Click += AnswereImageClick;
            AnswererText = FindViewById<TextView>(Resource.Id.AnswererText);
            AnswereTitle = FindViewById<TextView>(Resource.Id.Answeretitle);
            //Watch View
            DefaultNew = FindViewById(Resource.Id.watchView);
            DefaultTv = DefaultNew.FindViewById<TextView>(Resource.Id.textDefault);
            NewTv = DefaultNew.FindViewById<TextView>(Resource.Id.textNew);

            //DropdwonLayout
            DropDownLL = FindViewById<LinearLayout>(Resource.Id.DropdownLayout);
            CloseIcon = FindViewById<ImageButton>(Resource.Id.btnClose);
            CloseIcon.Click += CloseIcon_Click;

            //HeadBar            
            HeaderBar = FindViewById(Resource.Id.headerLayout);
            var back = HeaderBar.FindViewById<ImageButton>(Resource.Id.feedDetailBackButton);
            back.Click += BackButton_Click;
            back.ContentDescription = "btnBack";
            Heading = (TextView)HeaderBar.FindViewById(Resource.Id.feedDetailTitle);
            string title = Intent.GetStringExtra("Title");
            VersionItemId = Intent.GetIntExtra("VersionItemId", 0);
            // A missing "ContentType" extra reads as 0 and selects Actions; any non-zero value
            // selects Findings, so ContentType 1 gives Findings.
            contentType = Intent.GetIntExtra("ContentType", 0) == 0 ? ActionFindingType.Actions : ActionFindingType.Findings;
            childContentType = Intent.GetIntExtra("ContentType", 0) == 0 ? ActionFindingType.Actions : ActionFindingType.Findings;
            // A missing "OpType" extra or 0 gives Non_Editable and hides the Add text button
            // below; any non-zero value gives Editable.
            opType = Intent.GetIntExtra("OpType", 0) == 0 ? ActionFindingsOpType.Non_Editable : ActionFindingsOpType.Editable;
            Heading.Text = title;

            Add = (ImageButton)HeaderBar.FindViewById(Resource.Id.more_btn);
            AddButtonTV = (TextView)HeaderBar.FindViewById(Resource.Id.more_btn_textview);

            // The image button stays invisible in every mode; saving goes through the text button,
            // whose click runs Done_Click.
            Add.Visibility = ViewStates.Invisible;
            AddButtonTV.Visibility = opType == ActionFindingsOpType.Editable ? ViewStates.Visible : ViewStates.Invisible;

            View Header = FindViewById<View>(Resource.Id.buttonLayout);
            Action = Header.FindViewById<TextView>(Resource.Id.tvActions);
            Media = Header.FindViewById<TextView>(Resource.Id.tvMedia);
            ViewActionFinding = Header.FindViewById<TextView>(Resource.Id.viewActionFindings);
            ActionsLayout = Header.FindViewById<LinearLayout>(Resource.Id.actionsLayout);
            MediaLayout = Header.FindViewById<LinearLayout>(Resource.Id.mediaLayout);

            //DropDown Recycler
            DropDownRecycler = FindViewById<RecyclerView>(Resource.Id.rvDropdown);
            var dropdownmanager = new LinearLayoutManager(this);
            DropDownRecycler.SetLayoutManager(dropdownmanager);

            //Feeds Recycler
            ListRecycler = FindViewById<RecyclerView>(Resource.Id.rvContent);
            ListLayoutManager = new LinearLayoutManager(this);
            ListRecycler.AddOnScrollListener(new RecyclerviewScroll());
            ListRecycler.SetLayoutManager(ListLayoutManager);

            // Photo recycler
            PhotoLayout = FindViewById<LinearLayout>(Resource.Id.photoLayout);
            AttachImageTV = FindViewById<TextView>(Resource.Id.attachImageTxt);
            PhotoRecycler = FindViewById<RecyclerView>(Resource.Id.rvPhotos);

            // Applies 16 units of grid spacing between the photo thumbnails.
            Views.Incident.GridSpaceItemDecoration gridSpace = new Views.Incident.GridSpaceItemDecoration(16);
            PhotoRecycler.AddItemDecoration(gridSpace);

            //Set content description
            Add.ContentDescription = "btnSubmit";


            AddButtonTV.Text = DisplayStrings.Common.Add.Localised();

            // Deserialization failures are swallowed. A missing extra makes IntentObj null,
            // ToString throws, and BaseViewModel stays null, so the check below ends Initialize;
            // malformed JSON ends the same way.
            try
            {
                if (BaseViewModel == null)
                {
                    var IntentObj = this.Intent.GetStringExtra("BaseViewModel");
                    viewModel = IntentObj.ToString();
                    BaseViewModel = JsonConvert.DeserializeObject<ActionFindingsViewModel>(viewModel);
                }
            }
            catch (Exception)
            {
            }
            if (BaseViewModel == null)
                return;
            // Draft records get a disabled header button bar.
            Header.Enabled = BaseViewModel.AFAccessType != AccessType.Draft;
            ViewActionFinding.Text = BaseViewModel.TitleActionFindings();
            // The "view all" link is hidden while the form is in the Edit segment.
            ViewActionFinding.Visibility = BaseViewModel.SegmentType == SegementedType.Edit ? ViewStates.Gone : ViewStates.Visible;
            SetDefaultOrNewType();
            // The tabs are shown only when a default finding exists; ShowRecordType, called at the
            // end, may change this again.
            DefaultNew.Visibility = BaseViewModel.DefaultFinding != null ? ViewStates.Visible : ViewStates.Gone;
            // The view-all, media and actions taps are wired only for Edit access; with any other
            // access type those three views do nothing when tapped.
            if (BaseViewModel.AFAccessType == AccessType.Edit)
            {
                ViewActionFinding.Click += ViewActionFinding_Click;
                MediaLayout.Click += MediaLayout_Click;
                ActionsLayout.Click += ActionsLayout_Click;
            }
            // The Add label in the header acts as the save button.
            AddButtonTV.Click += Done_Click;
            //watch view
            DefaultTv.Click += Default_Click;
            NewTv.Click += New_Click;

            // The actions counter is hidden when this screen edits an action, and shown for
            // findings.
            ActionsLayout.Visibility = BaseViewModel.AFContentType == ActionFindingType.Actions ? ViewStates.Gone : ViewStates.Visible;
            Action.Text = BaseViewModel.GetActionsCount().ToString();
            Media.Text = BaseViewModel.GetMediaRowCount().ToString();
            DefaultTv.Text = DisplayStrings.ActionFindings.Default.Localised();
            NewTv.Text = DisplayStrings.ActionFindings.New.Localised();
            // LoadImages sets the action and media counts again and builds the photo strip when
            // media exist.
            LoadImages();

            // ShowRecordType runs after SetFindingActionTypeLayout, so its choice of AnswerLayout
            // visibility is the one that stands.
            SetFindingActionTypeLayout();
            ShowRecordType();
        }

        /// <summary>
        /// Chooses whether the tabs (DefaultNew) and the record-type row (AnswerLayout) are shown.
        /// With RecordTypeVisible true only the answer row changes: hidden in Default, shown
        /// otherwise. With it false, Edit hides both, other non-Default segments hide the tabs and
        /// show the answer row, and Default shows the tabs and hides the answer row.
        /// </summary>
        private void ShowRecordType()
        {
            RecordTypeVisible = Intent.GetBooleanExtra("RecordTypeVisible", true);
            if (RecordTypeVisible)
            {
                if (BaseViewModel.SegmentType != SegementedType.Default)
                {
                    AnswerLayout.Visibility = ViewStates.Visible;
                }
                else
                {
                    AnswerLayout.Visibility = ViewStates.Gone;
                }
            }
            else
            {
                if (BaseViewModel.SegmentType != SegementedType.Default)
                {
                    if (BaseViewModel.SegmentType == SegementedType.Edit)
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
        /// Fills the record-type row from the subtype list chosen by the screen title: the
        /// AllActions title uses ActionSubtypes and the AllFindings title uses FindingSubtypes.
        /// selectedPos indexes that list, so with the AllFindings title and selectedPos 2 the row
        /// shows the third finding subtype's name. Any exception, such as an index past the end, is
        /// swallowed and leaves the row partly updated.
        /// </summary>
        private void SetFindingActionTypeLayout(int selectedPos = 0)
        {
            try
            {
                // The answer text is display-only; changing the subtype goes through the answer
                // button or image instead.
                AnswererText.Clickable = false;
                AnswererText.LongClickable = false;
                AnswererText.Focusable = false;
                AnswererText.FocusableInTouchMode = false;
                if (BaseViewModel.SegmentType != SegementedType.Default)
                {
                    // Heading holds the "Title" extra, so the caller's title decides which subtype
                    // list is used; any other title hides the row.
                    if (Heading.Text.ToString().Equals(DisplayStrings.AllActionFindings.AllActions.Localised()))
                    {

                        AnswerLayout.Visibility = ViewStates.Visible;
                        auditActionSubtypes = BaseViewModel.responseModel.ActionSubtypes.ToList();
                        AnswereTitle.Text = DisplayStrings.ActionFindings.ActionType.Localised();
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

        #region Watch Click Event
        /// <summary>
        /// Ignored while a dropdown is open. When ShouldShowWarningAlert reports pending changes,
        /// the switch waits for the confirm callback of the save alert.
        /// </summary>
        private void Default_Click(object sender, EventArgs e)
        {
            if (DropDownTaped)
            {
                return;
            }
            if (BaseViewModel.ShouldShowWarningAlert())
            {
                var AlertMessage = DisplayStrings.Common.SaveAlert.Localised();
                CommonFunctionality.alertDialogShow(this, "", AlertMessage, () =>
                {
                    SwitchToDefaultTab();
                }, null,true);
                return;
            }
            SwitchToDefaultTab();
        }

        /// <summary>
        /// Sets the segment, resets the draft with SetDrafActionFinding(0), rebuilds the field list
        /// and updates the tab highlight. IsFormModified is cleared last, so the newly loaded form
        /// starts as unmodified.
        /// </summary>
        private void SwitchToDefaultTab()
        {
            BaseViewModel.SegmentType = SegementedType.Default;
            BaseViewModel.SetDrafActionFinding(0);
            LoadAuditFields();
            SetDefaultOrNewType();
            BaseViewModel.IsFormModified = false;
        }

        /// <summary>
        /// Ignored while a dropdown is open. DrafActionFinding here is just the number of subtypes
        /// for the record's content type; the switch happens only when it is above 0, because
        /// SwitchToNewTab reads the first subtype with First(), which throws on an empty list.
        /// </summary>
        private void New_Click(object sender, EventArgs e)
        {
            if (DropDownTaped)
            {
                return;
            }
            var DrafActionFinding = BaseViewModel.AFContentType == ActionFindingType.Actions ? BaseViewModel.responseModel.ActionSubtypes.Count : BaseViewModel.responseModel.FindingSubtypes.Count;
            if (BaseViewModel.ShouldShowWarningAlert())
            {
                var AlertMessage = DisplayStrings.Common.SaveAlert.Localised();
                CommonFunctionality.alertDialogShow(this, "", AlertMessage, () =>
                {
                    if (DrafActionFinding > 0)
                    {
                        SwitchToNewTab();
                    }
                }, null,true);
                return;
            }
            if (DrafActionFinding > 0)
            {
                SwitchToNewTab();
            }
        }

        /// <summary>
        /// Like SwitchToDefaultTab, but it also preselects the first subtype of the list chosen by
        /// the screen title. When the title matches neither list, the answer row keeps its previous
        /// text.
        /// </summary>
        private void SwitchToNewTab()
        {
            BaseViewModel.SegmentType = SegementedType.New;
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
            BaseViewModel.IsFormModified = false;
        }
        /// <summary>
        /// A background resource of 0 removes the highlight, so exactly one of the two tabs carries
        /// the rounded blue background, and the answer row follows the segment.
        /// </summary>
        private void SetDefaultOrNewType()
        {
            if (BaseViewModel.SegmentType == SegementedType.Default)
            {
                NewTv.SetBackgroundResource(0);
                DefaultTv.SetBackgroundResource(Resource.Drawable.rounded_action_blue);
                AnswerLayout.Visibility = ViewStates.Gone;
            }
            else
            {
                DefaultTv.SetBackgroundResource(0);
                NewTv.SetBackgroundResource(Resource.Drawable.rounded_action_blue);
                AnswerLayout.Visibility = ViewStates.Visible;
            }
        }
        #endregion

        /// <summary>
        /// Shows the loader, then asks DetailViewModel for the details of InternalID. The
        /// completion hides the loader through RunOnUiThread, switches the segment to New, copies
        /// the response into BaseViewModel and binds the returned fields. Exceptions inside the
        /// completion are swallowed, leaving the list unbound.
        /// </summary>
        private void FetchFeeds(int InternalID)
        {
            RunOnUiThread(() => { ShowLoading(); });
            DetailViewModel.GetActionFindingDetails(InternalID, () =>
            {
                RunOnUiThread(() => { HideLoading(); });
                try
                {
                    BaseViewModel.SegmentType = SegementedType.New;
                    var dataFields = DetailViewModel.GetDataFields().ToList();
                    BaseViewModel.SetActionFinding(DetailViewModel.GetResponseModel());

                    // Each row holder gets CellSelected for its speech and remove buttons, and is
                    // always bound in Editable mode, whatever opType is.
                    FindingsDetailsListAdapter = new ListAdapter<AuditDatafield, Views.ActionFindings.FindingsDetailViewHolder>(dataFields, (field, holder) =>
                   {
                       holder.CellSelected = CellSelected;
                       holder.SetActivity(this);
                       holder.SetDataFields(field, BaseViewModel, ActionFindingsOpType.Editable);
                   }, Resource.Layout.ActionFindingDetail, SelectedItem);
                    ListRecycler.SetAdapter(FindingsDetailsListAdapter);
                }
                catch (Exception)
                {
                }
            });
        }

        /// <summary>
        /// Refreshes the counts and photo strip each time the screen returns to the foreground, for
        /// example after the gallery or image viewer has changed the media list.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            LoadImages();
        }

        /// <summary>
        /// Builds dropdown options from the subtypes: any title other than AllActions uses
        /// FindingSubtypes. Id and InternalId both take the subtype's InternalId, with null
        /// becoming 0. The names become the display text and value, which SelectedOption later
        /// matches by name.
        /// </summary>
        void AnswereImageClick(object sender, EventArgs args)
        {
            HideKeyBoard(sender, args);
            List<AuditOptions> options = new List<AuditOptions>();
            if (Heading.Text.ToString().Equals(DisplayStrings.AllActionFindings.AllActions.Localised()))
            {
                auditActionSubtypes = BaseViewModel.responseModel.ActionSubtypes.ToList();
            }
            else
            {
                auditActionSubtypes = BaseViewModel.responseModel.FindingSubtypes.ToList();
            }
            foreach (var optionsValue in auditActionSubtypes)
            {
                options.Add(new AuditOptions()
                {
                    Id = optionsValue.InternalId.GetValueOrDefault(),
                    InternalId = optionsValue.InternalId.GetValueOrDefault(),
                    DisplayText = optionsValue.SubTypeName,
                    DisplayValue = optionsValue.SubTypeName
                });
            }
            DropDownLL.Visibility = ViewStates.Visible;
            DropDownRecycler.Visibility = ViewStates.Visible;
            // Index 0 is stored as the adapter's selectedPosition; in the subtype branch of
            // SelectedOption that value is not used.
            LoadPickList(options, 0);
            DropDownTaped = true;
        }

        /// <summary>
        /// Does nothing while BaseViewModel is null. Otherwise it refreshes the counters and, when
        /// at least one media row exists, builds a new horizontal adapter over a copy of the media
        /// list; with none, the photo section is hidden.
        /// </summary>
        private void LoadImages()
        {
            if (BaseViewModel != null)
            {
                Action.Text = BaseViewModel.GetActionsCount().ToString();
                Media.Text = BaseViewModel.GetMediaRowCount().ToString();
                if (BaseViewModel.GetMediaRowCount() > 0)
                {
                    AttachImageTV.Text = DisplayStrings.Attachments.PhotosAttached.Localised();
                    var photoLayoutManager = new LinearLayoutManager(this, LinearLayoutManager.Horizontal, false);
                    PhotoRecycler.SetLayoutManager(photoLayoutManager);

                    PhotoAdapter = new ListAdapter<AuditDetailAttachments, PhotoViewHolder>(BaseViewModel.GetMediaList().ToList(), (media, holder) =>
                    {
                        holder.ItemInteracted = ItemInteracted;
                        // Holders get ItemInteracted for their remove button; whether they can be
                        // edited follows IsUserInteractionEnabled.
                        holder.SetData(media, false, BaseViewModel.IsUserInteractionEnabled());
                    }, Resource.Layout.PhotoListItemView, SelectedGrid);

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
        /// Only RemoveImage is handled: the media row at the tapped position is deleted, and the
        /// strip is rebuilt in the completion so positions match the shortened list.
        /// </summary>
        private void ItemInteracted(BottomItem item, ListAdapterClickEventArgs args)
        {
            if (item == BottomItem.RemoveImage)
            {
                BaseViewModel.DeleteMediaRow(args.Position, () =>
                {
                    LoadImages();
                });
            }
        }

        /// <summary>
        /// Opens the image viewer as view-only (CanEdit false) over the full media list, starting
        /// at the tapped thumbnail's position.
        /// </summary>
        private void SelectedGrid(AuditDetailAttachments attachment, ListAdapterClickEventArgs args)
        {
            List<AuditDetailAttachments> dataArray = new List<AuditDetailAttachments>();
            dataArray.AddRange(BaseViewModel?.GetMediaList());
            DisplayImageViewer(dataArray, 0, 0, false, false, args.Position);
        }

        /// <summary>
        /// Rebinds only the one row, for example after a value was written back into the view
        /// model.
        /// </summary>
        private void ReloadData(int index)
        {
            FindingsDetailsListAdapter.NotifyItemChanged(index);
        }

        /// <summary>
        /// Used by Done_Click when there is no network: stores the record locally, reports
        /// Result.Ok to the launching screen and closes.
        /// </summary>
        void ConfirmOfflineSave()
        {
            BaseViewModel.SaveNewActionFindingLocally();

            Intent resultIntent = new Intent();
            SetResult(Result.Ok, resultIntent);
            Finish();
        }

        /// <summary>
        /// Called on create, on tab switches and after a subtype is chosen. When the view model
        /// already has data fields they are bound at once; when it has none they are fetched for
        /// AFActionFindingID through a new Actions-type detail view model. Errors while starting
        /// the fetch are swallowed.
        /// </summary>
        private void LoadAuditFields()
        {
            if (BaseViewModel == null)
                return;
            var resultAFfields = BaseViewModel.GetDataFields();
            if (resultAFfields.Count == 0)
            {
                try
                {
                    DetailViewModel = new ActionFindingDetailViewModel(ActionFindingType.Actions);
                    FetchFeeds(BaseViewModel.AFActionFindingID);
                }
                catch (Exception)
                {

                }
            }
            else
            {
                FindingsDetailsListAdapter = new ListAdapter<AuditDatafield, Views.ActionFindings.FindingsDetailViewHolder>(resultAFfields, (field, holder) =>
               {
                   holder.CellSelected = CellSelected;
                   holder.SetActivity(this);
                   holder.SetDataFields(field, BaseViewModel, ActionFindingsOpType.Editable);
               }, Resource.Layout.ActionFindingDetail, SelectedItem);
                ListRecycler.SetAdapter(FindingsDetailsListAdapter);
            }
        }

        /// <summary>
        /// Same rule as the header back button: with pending changes the confirm callback of the
        /// save alert closes the screen, otherwise it closes at once. Unlike BackButton_Click there
        /// is no null check on BaseViewModel here.
        /// </summary>
        public override void OnBackPressed()
        {
            if (BaseViewModel.ShouldShowWarningAlert())
            {
                var AlertMessage = DisplayStrings.Common.SaveAlert.Localised();
                CommonFunctionality.alertDialogShow(this, "", AlertMessage, () =>
                {
                    this.Finish();
                }, null,true);
                return;
            }
            this.Finish();
        }

        /// <summary>
        /// Callback from the field rows. STT remembers the row in position for the later result and
        /// starts speech input. RemoveItem treats obj as the index of the value to delete and must
        /// carry a boxed int, or the cast throws; the whole list is refreshed when the delete
        /// completes.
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
                    BaseViewModel.DeleteSelectedValue(position, (int)obj, FindingsDetailsListAdapter.NotifyDataSetChanged);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Sends the new record through the view model while the loader shows. On success, an
        /// action added to a finding reports Result.Ok to its caller and closes; any other record
        /// first updates the audit's last-update date and then closes without setting a result. On
        /// failure the loader is hidden and the localised message is shown, leaving the form open.
        /// </summary>
        void AddNewActionFinding()
        {
            ShowLoading();
            BaseViewModel.AddNewActionFinding((isSuccess, message) =>
            {
                if (isSuccess)
                {
                    if (BaseViewModel.IsActionAddedToFindings)
                    {
                        LoadImages();
                        HideLoading();
                        Intent resultIntent = new Intent();
                        SetResult(Result.Ok, resultIntent);
                        Finish();

                    }
                    else
                    {
                        AuditNetworkModel.UpdateAuditLastUpdateDate(BaseViewModel.AFAuditID.ToString(), success =>
                        {
                            HideLoading();
                            Finish();
                        });
                    }
                }
                else
                {
                    HideLoading();
                    CommonFunctionality.alertDialogShow(this, DisplayStrings.Login.Failure.Localised(), message.Localised());
                }
            });
        }

        /// <summary>
        /// Option indices follow the array built in MediaLayout_Click: 0 is the gallery and 1 the
        /// camera. The request codes 0 and 1 come back to OnRequestPermissionsResult, and any other
        /// option is ignored.
        /// </summary>
        void SelectedAction(int option)
        {
            switch (option)
            {
                case 0:
                    RequestPermissions(
                        new[] {
                            Android.Manifest.Permission.ReadExternalStorage,
                            Android.Manifest.Permission.WriteExternalStorage
                        }, 0);

                    break;
                case 1:
                    RequestPermissions(
                        new[] {
                            Android.Manifest.Permission.Camera,
                            Android.Manifest.Permission.WriteExternalStorage,
                            Android.Manifest.Permission.CaptureVideoOutput,
                            Android.Manifest.Permission.ReadExternalStorage
                        }, 1);

                    break;


            }
        }
        /// <summary>
        /// Called through AddActionToUnsavedFindingDelegate, which DisplayActionList sets to this
        /// activity, so an action created on the child screen is attached to this screen's unsaved
        /// finding. Exceptions are swallowed.
        /// </summary>
        public void AddNewActionToUnsavedFinding(AuditDetailActionFinding action)
        {
            try
            {
                BaseViewModel.AddAction(action);
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Opens the list screen only when the finding has at least one action; a null or empty
        /// result does nothing. The list screen's view model is placed in its static field before
        /// StartActivity.
        /// </summary>
        void ViewAllActions(int findingID)
        {
            var res = BaseViewModel.ActionsForFinding(findingID);
            if ((res?.Count ?? 0) > 0)
            {
                Intent intent = new Intent(this, typeof(Findings.ActionFindingsListActivity));
                intent.PutExtra("ContentType", (int)ActionFindingType.Actions);
                intent.PutExtra("ChildContentType", (int)ActionFindingType.Actions);
                // The title sent here is the AllFindings string, and screens that choose a subtype
                // list by their title pick FindingSubtypes for it.
                intent.PutExtra("Title", DisplayStrings.AllActionFindings.AllFindings.Localised());
                Findings.ActionFindingsListActivity.allActionFindingsViewModal = new AllActionFindingsViewModal(res, BaseViewModel.GetAuditModel(), IsFrom.CaptureView);
                intent.PutExtra("OpType", (int)ActionFindingsOpType.Editable);
                StartActivity(intent);
                return;
            }
        }

        /// <summary>
        /// The records behind "view all": for an action added to a finding, the actions of
        /// RefernceFindingID when it is non-zero, else the draft actions; otherwise the view
        /// model's full action/finding list.
        /// </summary>
        List<AuditDetailActionFinding> GetActionFindingList()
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
        /// Routes a field tap by its FieldType string; field types not listed here do nothing.
        /// Date, picklist and picker fields hide the keyboard first, and most branches stop when
        /// IsUserInteractionEnabled is false.
        /// </summary>
        void SelectedItem(AlteRix.AuditDatafield dataField, ListAdapterClickEventArgs args)
        {
            switch (dataField.FieldType)
            {
                case "DataFieldDateTime":
                    string dateString;
                    HideKeyBoard(dataField, args);
                    if (!BaseViewModel.IsUserInteractionEnabled())
                        return;
                    // The current value is read as a string; OpenDateComponent shows nothing for
                    // null and uses the current time for an empty string.
                    dateString = BaseViewModel.GetSelectedDateForPicker(args.Position);
                    OpenDateComponent(dateString, args.Position);
                    AnswereImage.ContentDescription = "txt" + AnswereTitle.Text + "Date";
                    break;
                case "DataFieldUnitOfMeasure":
                case "DataFieldHtml":
                    if (!BaseViewModel.IsUserInteractionEnabled())
                        return;
                    AnswereImage.ContentDescription = "btnSpeech To Text" + AnswereTitle.Text;
                    // Unit-of-measure and HTML fields only rebind their row, so the holder can
                    // redraw its editor.
                    ReloadData(args.Position);
                    break;
                case "DataFieldPickList":
                    HideKeyBoard(dataField, args);
                    // The flag is set before the interaction check, so on a read-only form it is
                    // set even though no dropdown opens.
                    DropDownTaped = true;

                    if (!BaseViewModel.IsUserInteractionEnabled())
                        return;
                    DropDownLL.Visibility = ViewStates.Visible;
                    DropDownRecycler.Visibility = ViewStates.Visible;
                    AnswereImage.ContentDescription = "btn" + AnswereTitle.Text + "PickList";
                    // Brings the tapped row to the top, then passes its position as selectedIndex;
                    // SelectedOption later reads that value back from the adapter as the row to
                    // update.
                    ListLayoutManager.ScrollToPositionWithOffset(args.Position, 0);
                    LoadPickList(BaseViewModel.GetOptions(dataField.FieldName).ToList(), args.Position);
                    break;
                case "DataFieldCategory":
                case "DataFieldOrganisationUnit":
                case "DataFieldPrivateOrganisationUnit":
                case "DataFieldManagementSystemCategory":
                case "DataFieldCause":
                    {
                        HideKeyBoard(dataField, args);
                        // The generic location field and its internal variant open the internal
                        // location tree; the external variant passes false for external locations.
                        // All three return through request code 1010.
                        if (dataField.FieldName == DatafieldName.OrganisationalScopeLocations || dataField.FieldName == DatafieldName.OrganisationalScopeLocationsInternal || dataField.FieldName == DatafieldName.OrganisationalScopeLocationsExternal)
                        {

                            AnswereImage.ContentDescription = "btn" + AnswereTitle.Text + "location";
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
                                AnswereImage.ContentDescription = "btn" + AnswereTitle.Text + "Category";
                                // MultiSelectViewPager reads its view model from a static field,
                                // so the field is cleared and set again just before the activity
                                // starts. The category tree uses the "Categories" tab and default
                                // tree, with multi-select on.
                                BaseActivity.MultiSelectViewPager.ViewModel = null;
                                Intent intent = new Intent(this, typeof(BaseActivity.MultiSelectViewPager));
                                BaseActivity.MultiSelectViewPager.ViewModel = new BreadCrumTabViewModel(dataField.FieldLabel, new List<string>() { "Categories" }, selectedBreadCrumModels: BaseViewModel.GetCategoriesValue(args.Position), IsEditable: dataField.IsEditable, isMultiSelectionEnabled: true, versionitemId: 0, fieldname: null, defaultTree: true) { Title = dataField.FieldLabel };
                                BaseActivity.MultiSelectViewPager.selectedCreateIndex = new CIndexPath(0, args.Position);
                                intent.PutExtra("doneVisible", BaseViewModel.IsUserInteractionEnabled());
                                StartActivityForResult(intent, CategoryItem);
                            }
                            else if (dataField.FieldName == DatafieldName.Owner)
                            {
                                AnswereImage.ContentDescription = "btn" + AnswereTitle.Text + "Owner";
                                BaseActivity.MultiSelectViewPager.ViewModel = null;
                                Intent intent = new Intent(this, typeof(BaseActivity.MultiSelectViewPager));
                                // Owners use the "PersonType" tab, preselect the row's current
                                // person values, and pass the draft's VersionItemId. The result
                                // comes back under CategoryItem and is therefore handled by the
                                // 1012 case.
                                BaseActivity.MultiSelectViewPager.ViewModel = new BreadCrumTabViewModel(dataField.FieldLabel, new List<string>() { "PersonType" }, selectedBreadCrumModels: BaseViewModel.GetSelectedValues(new CIndexPath(0, args.Position), "PersonType"), IsEditable: dataField.IsEditable, isMultiSelectionEnabled: true, versionitemId: BaseViewModel.DrafActionFinding.VersionItemId, fieldname: dataField.FieldName, defaultTree: false) { Title = dataField.FieldLabel };
                                BaseActivity.MultiSelectViewPager.selectedCreateIndex = new CIndexPath(0, args.Position);
                                intent.PutExtra("doneVisible", BaseViewModel.IsUserInteractionEnabled());
                                StartActivityForResult(intent, CategoryItem);
                            }
                            else
                            {
                                // Remaining types (management system, cause, organisation units)
                                // open the management-system picker when options exist, otherwise
                                // a "no options" alert.
                                if (dataField.Options.Count > 0)
                                {
                                    ManagementSystemView(dataField, args.Position);
                                }
                                else
                                {
                                    CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.OptionsEmptyAlert.Localised(), "");

                                }

                            }
                        }
                        break;
                    }

            }


        }


        /// <summary>
        /// Stops on a read-only form or a device without a microphone. isRecording is flipped on
        /// every call and speech input starts only when the flip makes it true, so a call made
        /// while it is already true just clears it. Request code 10 matches case 10 in
        /// OnActivityResult.
        /// </summary>
        void StartMicRecording(int position)
        {
            if (!BaseViewModel.IsUserInteractionEnabled())
                return;

            var deviceHasMicrophone = PackageManager.HasSystemFeature(PackageManager.FeatureMicrophone);
            if (!deviceHasMicrophone)
            {
                CommonFunctionality.alertDialogShow(this, "", DisplayStrings.MicroPhone.NoMicrophone.Localised());
                return;
            }
            isRecording = !isRecording;
            if (isRecording)
            {
                try
                {
                    StartMicRecordingActivity(10);

                }
                catch (Exception)
                { }

            }
        }

        /// <summary>
        /// Builds a location picker for the field at indexPath.Row. Its current internal or
        /// external value is converted into a breadcrumb and preselected when conversion succeeds.
        /// The tab bar is disabled and multi-selection follows the field's AllowMultiple. The
        /// result returns with request code 1010, where the type of the first crumb view model
        /// decides internal or external.
        /// </summary>
        void ShowLocationBreadCrumController(AuditDatafield dataField, CIndexPath indexPath, bool isEditable, string displayName, bool isInternalLocations = true)
        {

            LocationType locationType = isInternalLocations ? LocationType.InternalLocations : LocationType.ExternalLocations;

            LocationsBreadCrumViewModel viewModel = new LocationsBreadCrumViewModel(isEditable, locationType);

            viewModel.Title = DisplayStrings.Capture.SelectLocation.Localised();

            LocationFilterAPI obj = isInternalLocations ? viewModel.GetInternalLocationValue(indexPath, BaseViewModel.GetDataField(indexPath.Row)) : viewModel.GetExternalLocationValue(indexPath, BaseViewModel.GetDataField(indexPath.Row));

            if (obj != null)
            {
                var loc = viewModel.LocationConvertLocationFilterAPI_To_BreadCrumModel(obj);
                if (loc != null)
                {
                    viewModel.SelectedBreadCrumModels.Add(loc);
                }

            }
            Intent intent = new Intent(BaseContext, typeof(SYDALIX.Controller.BaseActivity.MultiSelectViewPager));
            BaseActivity.MultiSelectViewPager.ViewModel = null;

            // VersionItemId comes from the "VersionItemId" intent extra, and 0 when that extra was
            // absent.
            var breadCrumTabViewModel = new BreadCrumTabViewModel(displayName, new List<string>() { "LocationType" }, viewModel.SelectedBreadCrumModels, dataField.IsEditable, dataField.AllowMultiple, VersionItemId, BaseViewModel.GetDataField(indexPath.Row).FieldName, true);
            breadCrumTabViewModel.isTabBarDisabled = true;
            breadCrumTabViewModel.Title = displayName;
            BaseActivity.MultiSelectViewPager.selectedCreateIndex = indexPath;
            BaseActivity.MultiSelectViewPager.ViewModel = breadCrumTabViewModel;

            intent.PutExtra("doneVisible", BaseViewModel.IsUserInteractionEnabled());
            StartActivityForResult(intent, SELECT_LOCATION);
        }
        /// <summary>
        /// Passes the gallery view model as JSON in the intent. The static ImageCarousal callback
        /// is pointed at UpdateMediaAttachment so the gallery can hand back new attachments.
        /// </summary>
        void DisplayMediaGalleryView(List<AuditDetailAttachments> images, int questionID, int actionFindingID, ScreenType screenType)
        {
            GalleryViewModel viewModel = new GalleryViewModel(BaseViewModel.AFAuditID, question: questionID, actionFindingID: actionFindingID, list: images, screen: screenType, op: GalleryMediaOpType.Editable, isSheet: false);
            Intent galleryGridIntent = new Intent(this, typeof(Controller.Audit.GalleryGridLayout));
            galleryGridIntent.PutExtra("GalleryViewModel", JsonConvert.SerializeObject(viewModel));
            Controller.Audit.GalleryGridLayout.ImageCarousal = UpdateMediaAttachment;
            StartActivity(galleryGridIntent);
        }
        /// <summary>
        /// Ignored while the dropdown list is visible, and only New and Default segments are saved;
        /// in Edit it does nothing. A null validation message means all mandatory fields are
        /// filled. Without connectivity the record is saved locally instead of being sent.
        /// </summary>
        void Done_Click(object sender, EventArgs e)
        {
            HideKeyBoard(sender, e);
            if (DropDownRecycler.Visibility == ViewStates.Visible)
            {
                return;
            }
            if (BaseViewModel.SegmentType == SegementedType.New || BaseViewModel.SegmentType == SegementedType.Default)
            {
                var validationErrorMessage = BaseViewModel.CheckIfMandatoryFieldsFilled();
                if (validationErrorMessage != null)
                {
                    CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Error.Localised(), validationErrorMessage.Localised());
                    return;
                }
                if (!CrossConnectivity.Current.IsConnected)
                {
                    ConfirmOfflineSave();
                    return;
                }
                AddNewActionFinding();
            }
        }

        /// <summary>
        /// Opens the list of related records when there is at least one, and otherwise shows a "no
        /// records" alert. The list screen's ContentType, ChildContentType and title follow this
        /// record's content type. Errors are swallowed.
        /// </summary>
        void ViewActionFinding_Click(object sender, EventArgs e)
        {
            HideKeyBoard(sender, e);
            if (DropDownRecycler.Visibility == ViewStates.Visible)
            {
                return;
            }
            try
            {
                var dataArray = GetActionFindingList();
                if ((dataArray?.Count ?? 0) > 0)
                {
                    Intent intent = new Intent(this, typeof(Findings.ActionFindingsListActivity));
                    intent.PutExtra("ChildContentType", BaseViewModel.AFContentType == ActionFindingType.Findings ? (int)ActionFindingType.Findings : (int)ActionFindingType.Actions);
                    intent.PutExtra("ContentType", BaseViewModel.AFContentType == ActionFindingType.Findings ? (int)ActionFindingType.Findings : (int)ActionFindingType.Actions);
                    intent.PutExtra("Title",BaseViewModel.AFContentType == ActionFindingType.Actions? DisplayStrings.AllActionFindings.AllActions.Localised(): DisplayStrings.AllActionFindings.AllFindings.Localised());
                    intent.PutExtra("OpType", (int)ActionFindingsOpType.Editable);
                    Findings.ActionFindingsListActivity.allActionFindingsViewModal = new AllActionFindingsViewModal(dataArray, BaseViewModel.GetAuditModel(),  IsFrom.DetailScreen);

                    StartActivity(intent);
                }
                else
                {
                    CommonFunctionality.alertDialogWithOkButtonShow(this, "", DisplayStrings.Common.NoRecords.Localised());
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Ignored while the dropdown list is visible. Draft records show the existing actions of
        /// this finding; all others open the child action editor.
        /// </summary>
        void ActionsLayout_Click(object sender, EventArgs e)
        {
            if (DropDownRecycler.Visibility == ViewStates.Visible)
            {
                return;
            }
            if (BaseViewModel.AFAccessType == AccessType.Draft)
            {
                ViewAllActions(BaseViewModel.AFActionFindingID);
                return;
            }
            DisplayActionList();
        }

        /// <summary>
        /// Opens the action editor for an action belonging to this unsaved finding. The new view
        /// model is seeded with the actions of finding 0 and points back to this activity as its
        /// delegate. The editor is started only when the model has a draft record.
        /// </summary>
        void DisplayActionList()
        {
            try
            {
                ActionFindingsViewModel actionFindingsViewModal = new ActionFindingsViewModel(ActionFindingType.Actions, SegementedType.New, BaseViewModel.GetAuditModel(), 0, 0, BaseViewModel.DefaultFinding)
                {
                    IsActionAddedToFindings = true,
                    DraftActions = BaseViewModel.ActionsForFinding(0),
                    AddActionToUnsavedFindingDelegate = this,
                };

                // ActionsDetailsEdit reads its view model from a static field, which is cleared
                // and set just before the start.
                ActionsDetailsEdit.ViewModel = null;
                ActionsDetailsEdit.ViewModel = actionFindingsViewModal;
                ActionsDetailsEdit.ViewModel.SetDrafActionFinding(ActionsDetailsEdit.ViewModel.AFContentType == ActionFindingType.Findings ? ActionsDetailsEdit.ViewModel.AFActionFindingID : 0);
                Intent intent = new Intent(this, typeof(ActionsDetailsEdit));
                intent.PutExtra("ContentType", (int)contentType);
                intent.PutExtra("ChildContentType", (int)ActionFindingType.Actions);
                intent.PutExtra("Title", DisplayStrings.Audit.Actions.Localised());
                intent.PutExtra("OpType", (int)ActionFindingsOpType.Non_Editable);

                // False here makes ShowRecordType on the child screen hide the Default/New tabs.
                intent.PutExtra("RecordTypeVisible", false);
                if (actionFindingsViewModal.DrafActionFinding != null)
                {
                    StartActivity(intent);
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Ignored while a dropdown is open or its list is visible. Offers gallery or camera; the
        /// chosen index (args.Which) goes to SelectedAction, which asks for the permissions first.
        /// </summary>
        void MediaLayout_Click(object sender, EventArgs e)
        {
            HideKeyBoard(sender, e);
            if (DropDownTaped)
            {
                return;
            }
            if (DropDownRecycler.Visibility == ViewStates.Visible)
            {
                return;
            }
            string[] options = new string[] { DisplayStrings.Gallery.ChooseFromGallery.Localised(), DisplayStrings.Gallery.OpenCamera.Localised() };

            CommonFunctionality.ShowAlertListDialog(this, options, "", (senderAlert, args) =>
            {

                SelectedAction(args.Which);

            });
        }

        /// <summary>
        /// Checks BaseViewModel for null first, since this button is wired before Initialize can
        /// return early without a view model.
        /// </summary>
        void BackButton_Click(object sender, EventArgs e)
        {
            if (BaseViewModel != null && BaseViewModel.ShouldShowWarningAlert())
            {
                ShowUserSaveAlert();
                return;
            }
            Finish();
        }

        /// <summary>
        /// The confirm callback closes the screen; a null cancel callback means cancelling keeps
        /// the form open.
        /// </summary>
        private void ShowUserSaveAlert()
        {
            var AlertMessage = DisplayStrings.Common.SaveAlert.Localised();
            CommonFunctionality.alertDialogShow(this, "", AlertMessage, () =>
            {
                this.Finish();
            }, null,true);
        }

        /// <summary>
        /// Closing the dropdown also marks the form as modified, even when nothing was chosen.
        /// </summary>
        private void CloseIcon_Click(object sender, EventArgs e)
        {
            DropDownTaped = false;
            DropDownLL.Visibility = ViewStates.Gone;
            DropDownRecycler.Visibility = ViewStates.Gone;
            BaseViewModel.IsFormModified = true;
        }

        /// <summary>
        /// Image viewer callback for a new attachment: it adds the media, refreshes the rows and
        /// photo strip, and records the field count. After 500 ms it scrolls the outer view to the
        /// list's bottom and the list to its last field (index count − 1).
        /// </summary>
        public void UpdateMediaAttachment(AuditDetailAttachments mediaAttachment)
        {
            BaseViewModel.AddMedia(mediaAttachment);
            FindingsDetailsListAdapter.NotifyDataSetChanged();
            LoadImages();
            DataFieldCount= BaseViewModel.GetDataFields().Count;
            new Handler().PostDelayed(() =>
  {
      nestedScrollViewAF.SmoothScrollTo(0, ListRecycler.Bottom);
      ListRecycler.SmoothScrollToPosition(DataFieldCount - 1);
  }, 500);
        }

        /// <summary>
        /// The adapter is created once and attached to the dropdown; later calls clear and refill
        /// the adapter's own list in place. selectedIndex is stored as the adapter's
        /// selectedPosition, which SelectedOption reads as the field row being edited.
        /// </summary>
        void LoadPickList(List<AuditOptions> Options, int selectedIndex)
        {
            if (DropDownListAdapter == null)
            {
                DropDownListAdapter = new ListAdapter<AuditOptions, ListAdapterViewHolder>(Options, (option, holder) =>
                {
                    // The option is looked up by the holder's adapter position in the Options list
                    // captured at creation.
                    var opt = Options[holder.AdapterPosition];
                    holder.genericText.Text = opt.DisplayValue;
                }, Resource.Layout.GenericTextView, SelectedOption);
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
        /// Passes the field's options and row to the management-system picker through static
        /// fields. The row is also sent as the "Index" extra, which case 1011 reads back as the row
        /// to update.
        /// </summary>
        public void ManagementSystemView(AuditDatafield fields, int position)
        {
            ManagementSystemViewActivity.ManagementOwnerViewModel = null;
            ManagementSystemViewActivity.ManagementOwnerViewModel = new ManagementOwnerViewModel(fields._Options, fields.IsEditable) { SelectedIndex = position };
            ManagementSystemViewActivity.opType = opType;
            Intent intent = new Intent(this, typeof(ManagementSystemViewActivity));
            intent.PutExtra("Title", fields.FieldLabel);
            intent.PutExtra("Index", position);
            intent.PutExtra("doneVisible", BaseViewModel.IsUserInteractionEnabled());
            StartActivityForResult(intent, SELECT_MANAGEMENT_SYSTEM);
        }
        /// <summary>
        /// Does nothing when SelectedDate is null. An empty string starts at the current time;
        /// anything else is parsed with the invariant culture. The month is lowered by one because
        /// Android's picker counts months from 0, so month 3 is passed as 2. The date range is
        /// limited by CalendarHelper's minimum and maximum.
        /// </summary>
        void OpenDateComponent(string SelectedDate, int selectedIndex)
        {
            DateTime parsedDate;
            if (SelectedDate != null)
            {
                parsedDate = SelectedDate.Length == 0 ? DateTime.Now : DateTime.Parse(SelectedDate, CultureInfo.InvariantCulture);

                var datePickerDialog = new DatePickerDialog(this, delegate (object sender, DatePickerDialog.DateSetEventArgs args) { OnDateSet(sender, args, parsedDate, selectedIndex); }, parsedDate.Year, parsedDate.Month - 1, parsedDate.Day);
                datePickerDialog.DatePicker.MinDate = Utility.CalendarHelper.GetMinDate();
                datePickerDialog.DatePicker.MaxDate = Utility.CalendarHelper.GetMaxDate();
                datePickerDialog.DatePicker.UpdateDate(parsedDate.Year, parsedDate.Month - 1, parsedDate.Day);
                datePickerDialog.Show();
            }
        }

        /// <summary>
        /// After the date is chosen, a time picker opens at the hour and minute of the original
        /// date. Its callback rebuilds the date and time, stores the formatted string in the field
        /// at index, refreshes the list and marks the form modified.
        /// </summary>
        void OnDateSet(object sender, DatePickerDialog.DateSetEventArgs e, DateTime parsedDate, int index)
        {
            TimePickerFragment timePickerFragment = TimePickerFragment.NewInstance(delegate (TimeSpan time)
            {
                int month = e.Month + 1;
                // The picker's 0-based month gets 1 added back. The unpadded pattern "yyyy-M-d
                // H:m" accepts single digits, so picker month 2, day 5 and time 9:07 give "-3-5
                // 9:7" after the year.
                DateTime newDate = DateTime.ParseExact(e.Year + "-" + month + "-" + e.DayOfMonth + " " + time.Hours + ":" + time.Minutes, "yyyy-M-d H:m", null);
                BaseViewModel.UpdateSelectedStringField(index, CommonFunctionality.FormatDateTime(newDate), FindingsDetailsListAdapter.NotifyDataSetChanged);
                BaseViewModel.IsFormModified = true;
            }, parsedDate.Hour, parsedDate.Minute);
            SupportFragmentManager.BeginTransaction().Add(timePickerFragment, TimePickerFragment.TAG).Commit();
        }
        
        /// <summary>
        /// Handles a tap in the dropdown. When subtypes are loaded and the option's text equals one
        /// of their names, it is treated as a record-type choice: the answer row,
        /// SelectedActionTypeIndex and the fields are updated. Otherwise args.Position is the
        /// option index and the adapter's selectedPosition is the field row, so that row gets the
        /// value. The name match is the only thing that tells the two cases apart.
        /// </summary>
        void SelectedOption(AuditOptions option, ListAdapterClickEventArgs args)
        {
            BaseViewModel.IsFormModified = true;
            DropDownTaped = false;
            if (auditActionSubtypes != null)
            {
                if (auditActionSubtypes.Any(x => x.SubTypeName == option.DisplayText))
                {
                    SetFindingActionTypeLayout(args.Position);
                    DropDownRecycler.Visibility = ViewStates.Gone;
                    DropDownLL.Visibility = ViewStates.Gone;
                    BaseViewModel.SelectedActionTypeIndex = args.Position;
                    LoadAuditFields();
                }
                else
                {
                    // Clearing the subtypes sends later selections straight to the picklist branch
                    // until the subtype dropdown is opened again.
                    auditActionSubtypes = null;
                    DropDownRecycler.Visibility = ViewStates.Gone;
                    DropDownLL.Visibility = ViewStates.Gone;
                    BaseViewModel.UpdatePickListValues(args.Position, DropDownListAdapter.selectedPosition);
                    FindingsDetailsListAdapter.NotifyItemChanged(DropDownListAdapter.selectedPosition);
                    ListRecycler.ClearFocus();
                }
            }
            else
            {
                auditActionSubtypes = null;
                DropDownRecycler.Visibility = ViewStates.Gone;
                DropDownLL.Visibility = ViewStates.Gone;
                BaseViewModel.UpdatePickListValues(args.Position, DropDownListAdapter.selectedPosition);
                FindingsDetailsListAdapter.NotifyItemChanged(DropDownListAdapter.selectedPosition);
                ListRecycler.ClearFocus();
            }
        }

        /// <summary>
        /// An index of -1, which case 1011 uses when the "Index" extra is missing, is ignored.
        /// </summary>
        private void UpdateManagementContents(List<AuditOptions> listContents, int index)
        {
            if (index != -1)
            {
                BaseViewModel.UpdateSelectedAuditField(index, listContents);
                ReloadData(index);
            }
        }

        /// <summary>
        /// Copies a chosen breadcrumb into a LocationFilterAPI. Any exception while copying,
        /// including a null loc, is swallowed and gives null, which case 1010 then skips.
        /// </summary>
        LocationFilterAPI LocationViewSource_SelectedLocation(BreadCrumModel loc = null)
        {
            try
            {
                return new LocationFilterAPI()
                {
                    Name = loc.Name,
                    Id = (int)loc.Id,
                    ParentId = (int)loc.ParentId,
                    Type = loc.Type
                };
            }
            catch (Exception)
            { }
            return null;
        }

        /// <summary>
        /// Opens the image viewer with this activity as its delegate. CanEdit chooses between
        /// capture-and-edit and view-only access, and the screen type follows the record's content
        /// type. The viewer reads its model from a static field, set just before the start.
        /// </summary>
        public void DisplayImageViewer(List<AuditDetailAttachments> dataArray, int questionID, int actionFindingID, bool CanEdit, bool fromCamera = false, int pos = 0)
        {
            Gallery.ImageCarousalActivity.ViewModel = null;
            var auditID = BaseViewModel.AFAuditID;
            var imgVwrvModel = new ImageViewerViewModel(dataArray, CanEdit ? ImageAccessType.captureRightsNEdit : ImageAccessType.viewOnly, BaseViewModel.AFContentType == ActionFindingType.Actions ? ScreenType.ActionDetailScreen : ScreenType.FindingDetailScreen, auditID, questionID, actionFindingID, pos, fromCamera);
            imgVwrvModel.ImageViewerDelegate = this;
            Intent intent = new Intent(this, typeof(SYDALIX.Controller.Gallery.ImageCarousalActivity));
            SYDALIX.Controller.Gallery.ImageCarousalActivity.ViewModel = imgVwrvModel;
            StartActivity(intent);
        }

        /// <summary>
        /// Decodes the edited image from the stream and forwards the path, position and flags
        /// carried in the intent. The CameraEdit screen is popped even when the stream is null.
        /// </summary>
        public void Edited_img_to_save(Stream stream, Intent intent, CameraEdit cameraEdit)
        {
            if (stream != null)
            {
                Displayeditedimg(BitmapFactory.DecodeStream(stream), intent.GetStringExtra("imagePath"), intent.GetIntExtra("Position", 0), intent.GetBooleanExtra("NewImage", false), intent.GetBooleanExtra("CamaraPicked", false));
            }
            cameraEdit.PopView();
        }

        /// <summary>
        /// Re-encodes the bitmap as JPEG at quality 100 into a byte array and opens the editable
        /// viewer on the UI thread. For a new image the first attachment's Url is set to imagePath;
        /// isVideo is passed on only for images that are not new.
        /// </summary>
        public void Displayeditedimg(Bitmap bitmap, string imagePath, int position, bool isEditNewImage, bool fromCamera, bool isVideo = false)
        {
            MemoryStream stream = new MemoryStream();
            bitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, stream);

            byte[] bytar = stream.ToArray();
            if (isEditNewImage)
            {
                List<AuditDetailAttachments> attachment = GalleryViewModel.GetImageListFromByteArray(bytar);
                attachment.First().Url = imagePath;
                RunOnUiThread(() =>
                {
                    DisplayImageViewer(attachment, BaseViewModel.AFQuestionID, 0, true, false, 0);
                });
            }
            else
            {
                RunOnUiThread(() =>
                {
                    DisplayImageViewer(GalleryViewModel.GetImageListFromByteArray(bytar, isVideo), BaseViewModel.AFQuestionID, 0, true, false, 0);

                });
            }
        }

        /// <summary>
        /// Applies results from the screens started for a result. All exceptions are swallowed, so
        /// a missing extra or bad JSON simply leaves the form unchanged. Most branches mark the
        /// form modified whenever the result is Ok, even if nothing was applied.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            try
            {
                switch (requestCode)
                {
                    case 10:
                        string recordedText = "";
                        if (resultCode == Result.Ok)
                        {
                            // Only the first recognition match is used, cut to at most 1000
                            // characters and appended after a space to the row's current text, so
                            // "Leak" plus "near pump" becomes "Leak near pump". A null current
                            // value gives a leading space.
                            IList<string> textMatchList = data.GetStringArrayListExtra(RecognizerIntent.ExtraResults);
                            if (textMatchList.Count != 0)
                            {
                                recordedText = textMatchList[0];
                                if (recordedText.Length > 1000)
                                {
                                    recordedText = recordedText.Substring(0, Math.Min(recordedText.Length, 1000));
                                }
                                var strVal = "";
                                strVal = BaseViewModel.GetDataField(position)?.Value?.ValueStr;
                                UpdateSelectedStringField(position, strVal + " " + recordedText);
                            }
                            BaseViewModel.IsFormModified = true;
                        }
                        break;
                    case 1011:
                        if (resultCode == Result.Ok)
                        {
                            int selectedregisterListReference = data.GetIntExtra("Index", -1);
                            var selectedJsonOptionsForRegisterCategory = data.GetStringExtra("ManagementSystemList");
                            var ManagementContentsList = JsonConvert.DeserializeObject<List<AuditOptions>>(selectedJsonOptionsForRegisterCategory);
                            UpdateManagementContents(ManagementContentsList, selectedregisterListReference);
                            BaseViewModel.IsFormModified = true;
                        }
                        break;
                    case 1012:
                        if (resultCode == Result.Ok)
                        {
                            var resultSelectedOptions = data.GetStringExtra("SelectedOptions");
                            var selectedIndexJson = data.GetStringExtra("SelectedIndex");
                            var selectedIndexOfAuditFields = JsonConvert.DeserializeObject<CIndexPath>(selectedIndexJson);
                            var selectedCategories = JsonConvert.DeserializeObject<List<BreadCrumModel>>(resultSelectedOptions);
                            if (selectedCategories != null)
                            {
                                // Duplicate categories with the same Id are dropped before the
                                // values are stored in the row given by the returned index.
                                BaseViewModel.UpdateCategoryValues(selectedCategories.DistinctBy(x => x.Id).ToList(), selectedIndexOfAuditFields.Row);
                                ReloadData(selectedIndexOfAuditFields.Row);
                            }
                            BaseViewModel.IsFormModified = true;
                        }
                        break;
                    case 1010:
                        if (resultCode == Result.Ok)
                        {
                            var resultSelectedOptions = data.GetStringExtra("SelectedOptions");
                            var selectedIndexJson = data.GetStringExtra("SelectedIndex");
                            var selectedIndexOfAuditFields = JsonConvert.DeserializeObject<CIndexPath>(selectedIndexJson);
                            var selectedLocationOptions = JsonConvert.DeserializeObject<List<BreadCrumModel>>(resultSelectedOptions);
                            // Only the first selected location is used. A scope crumb view model,
                            // or a location crumb of the internal type, updates the internal
                            // value; any other crumb updates the external one.
                            if (selectedLocationOptions.Count > 0)
                            {
                                var location = LocationViewSource_SelectedLocation(selectedLocationOptions.First());
                                var organisationalScopeCrumViewModel = BaseActivity.MultiSelectViewPager.ViewModel.CrumViewModels.First() as OrganisationScopeBreadCrumViewModel;
                                if (location != null)
                                {
                                    if (organisationalScopeCrumViewModel != null || ((BaseActivity.MultiSelectViewPager.ViewModel.CrumViewModels.First() as LocationsBreadCrumViewModel).LocationType == LocationType.InternalLocations))
                                    {
                                        BaseViewModel.UpdateInternalLocationValues(location, selectedIndexOfAuditFields.Row);
                                    }
                                    else
                                    {
                                        BaseViewModel.UpdateExternalLocationValues(location, selectedIndexOfAuditFields.Row);
                                    }
                                    ReloadData(selectedIndexOfAuditFields.Row);
                                }
                            }
                            BaseViewModel.IsFormModified = true;
                        }
                        break;
                    case 1001:
                        if (resultCode == Result.Ok)
                        {
                            // Request code 1001: a result carrying a URI is checked against the
                            // size limit and shown in the viewer as a video thumbnail; a result
                            // without data uses currentPhotoPath, which after the size check is
                            // opened in CameraEdit as a new camera image.
                            var fileSizeLimitInBytes = BaseViewModel.GetFileSizeLimitInBytes;
                            if (data != null && data.Data != null)
                            {
                                Android.Net.Uri uri = data.Data;
                                try
                                {

                                    var isMoreThanLimit = false;
                                    var message = Utility.FileSizeHelper.IsFileSizeExceeded(new Java.IO.File(Views.FileUtils.getPath(this, uri)), fileSizeLimitInBytes);
                                    if (!string.IsNullOrEmpty(message))
                                        isMoreThanLimit = true;
                                    if (isMoreThanLimit)
                                        CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Warning.Localised(), message);
                                    else
                                        DisplayImageViewer(GalleryViewModel.videoThumbnail(this, uri, true), BaseViewModel.AFQuestionID, 0, true);
                                }
                                catch (Exception)
                                {

                                }
                            }
                            else
                            {
                                try
                                {
                                    var isMoreThanLimit = false;
                                    var message = Utility.FileSizeHelper.IsFileSizeExceeded(new Java.IO.File(currentPhotoPath), fileSizeLimitInBytes);
                                    if (!string.IsNullOrEmpty(message))
                                        isMoreThanLimit = true;
                                    if (isMoreThanLimit)
                                        CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Warning.Localised(), message);
                                    else
                                    {
                                        Intent intent = new Intent(this, typeof(CameraEdit));
                                        intent.PutExtra("imagePath", currentPhotoPath);
                                        intent.PutExtra("NewImage", true);
                                        intent.PutExtra("CamaraPicked", true);
                                        StartActivity(intent);
                                    }
                                }
                                catch (Exception)
                                {
                                }
                            }
                            BaseViewModel.IsFormModified = true;
                        }
                        break;
                    case 1111:
                        // Request code 1111 carries a gallery selection. Once it passes the size
                        // check the selected media are loaded asynchronously, and the viewer opens
                        // in the completion callback.
                        if (resultCode == Result.Ok && data != null)
                        {
                            string message = "";
                            try
                            {
                                message = Utility.FileSizeHelper.checkIfFileSizeisMoreThanLimit(BaseViewModel.GetFileSizeLimitInBytes, data, this);
                            }
                            catch (Exception)
                            {
                            }
                            if (!string.IsNullOrEmpty(message))
                            {
                                CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Warning.Localised(), message);
                            }
                            else
                            {
                                GalleryViewModel galleryObj = new GalleryViewModel(BaseViewModel.AFAuditID, question: BaseViewModel.AFQuestionID, actionFindingID: BaseViewModel.AFActionFindingID, list: BaseViewModel.GetMediaList().ToList(), screen: BaseViewModel.AFContentType == ActionFindingType.Actions ? ScreenType.ActionDetailScreen : ScreenType.FindingDetailScreen, op: GalleryMediaOpType.Editable, isSheet: false);
                                galleryObj.GetSelectedMediaFromGallery(BaseContext, data, () =>
                                {
                                    try
                                    {
                                        DisplayImageViewer(galleryObj.GetUserSelectedMedia(), BaseViewModel.AFQuestionID, BaseViewModel.AFActionFindingID, true);
                                    }
                                    catch (Exception) { }
                                });
                                BaseViewModel.IsFormModified = true;
                            }
                        }
                        break;
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// The row is rebound right away and again from the view model's completion callback.
        /// </summary>
        private void UpdateSelectedStringField(int selectedPosition, string textInput)
        {
            BaseViewModel.UpdateSelectedStringField(selectedPosition, textInput, () => ReloadData(selectedPosition));
            ReloadData(selectedPosition);
        }

        /// <summary>
        /// Codes 0 and 1 are the ones SelectedAction uses: 0 opens the gallery picker and 1 starts
        /// media capture.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            switch (requestCode)
            {
                case 0:
                    FetchGallery(false);
                    break;
                case 1:
                    MediaCapture();
                    break;               
            }
        }

        

        /// <summary>
        /// Required by NestedScrollView.IOnScrollChangeListener, registered in Initialize; scroll
        /// changes are received but nothing is done with them.
        /// </summary>
        public void OnScrollChange(NestedScrollView v, int scrollX, int scrollY, int oldScrollX, int oldScrollY)
        {
           
        }
    }
}
