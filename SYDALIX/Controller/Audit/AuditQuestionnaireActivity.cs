/*
 * Shows one section of an audit's questions in a RecyclerView and lets the user answer them,
 * search and filter them, attach media, and raise actions or findings against a question. The
 * launching code must set the static ViewModel before this screen starts, because OnCreate builds
 * the views, the list and the filter sheet only when it is non-null. Each row holder reports taps
 * through delegates such as BottomBar, SelectRadioOrCheckbox and NumericValueChange. BottomBar
 * first records the row in cellViewModel and then opens another screen, whose result comes back
 * through OnActivityResult or Edited_img_to_save to refresh the view model and the adapter.
 * Section navigation, search and filtering each swap the adapter's list for
 * ViewModel.DisplayCellViewModels and switch between the list and the no-results text. One shared
 * click timestamp throttles the filter, cancel-search and microphone taps.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Hardware;
using Android.OS;
using Android.Runtime;
using Android.Speech;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using SYDALIX.Controller.ActionFindings;
using SYDALIX.Controller.BaseActivity;
using SYDALIX.Controller.Gallery;
using SYDALIX.Controller.InfoActivity;
using SYDALIX.ReusableListAdapter;
using SYDALIX.Utility;
using SYDALIX.Views;
using AlteRix;
using ContentType = AlteRix.ActionFindingType;
using Java.Util;
using OpType = SYDALIX.Controller.Findings.ActionFindingsOpType;
using Newtonsoft.Json;
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;



namespace SYDALIX.Controller.Audit
{
    /// <summary>
    /// Portrait only. AdjustNothing stops the soft keyboard from resizing or panning the window, so
    /// the bottom navigation bar and the drop-down panel keep their place while the search field or
    /// a text answer has focus.
    /// </summary>
    [Activity(Label = "AuditQuestionnaireActivity", WindowSoftInputMode = SoftInput.AdjustNothing, ScreenOrientation = ScreenOrientation.Portrait)]
    public class AuditQuestionnaireActivity : Controller.BaseActivity.BaseActivity, IImageViewerDelegate, Controller.Incident.EventImageActionListener
    {
        /// <summary>
        /// Minimum gap in milliseconds between accepted taps on the filter button and on
        /// cancel-search. Both compare against mLastClickTime.
        /// </summary>
        public long CLICK_TIME_INTERVAL = 3000;
        /// <summary>
        /// Minimum gap in milliseconds between accepted microphone taps in StartMicRecording. It is
        /// checked against the same mLastClickTime that the filter and cancel taps update.
        /// </summary>
        public long MIC_CLICK_TIME_INTERVAL = 2000;
        /// <summary>
        /// Wall-clock time in milliseconds of the last accepted throttled tap, first set at the end
        /// of OnCreate. Because one timestamp is shared, a filter tap at 10 000 ms followed by a
        /// mic tap at 11 500 ms gives a gap of 1 500, which is below 2 000, so the mic tap is
        /// ignored.
        /// </summary>
        long mLastClickTime;
        /// <summary>
        /// Request code for ReferenceListActivity. OnActivityResult matches it as the literal 5050,
        /// so both must change together.
        /// </summary>
        protected readonly int SelectedReference = 5050;
        /// <summary>
        /// Request code for the action and finding edit screens. OnActivityResult matches it as the
        /// literal 1012.
        /// </summary>
        protected readonly int ActionFindindingItem = 1012;
        /// <summary>
        /// Static gate for showing the filter sheet. SearchButton_Click clears it, and
        /// FilterViewRunnable sets it again once cancel-search has put the filter row back. Being
        /// static, it is shared by every instance of this screen.
        /// </summary>
        private static bool filterLayoutLoaded = true;
        /// <summary>
        /// Static index of the row whose speech-to-text was last requested, with -1 meaning none.
        /// OnActivityResult reads it to decide which row to update. The search-bar mic stores 0
        /// here.
        /// </summary>
        private static int position = -1;
        /// <summary>
        /// Public static flag that this class sets to true before it launches an action, finding,
        /// camera, gallery or reference flow, and again when it handles their results. Nothing in
        /// this class sets it back to false.
        /// </summary>
        public static bool ShouldSrollToQuestion = true;
        public static int scrollToPos = -1;

        TextView TitleTextView, NoResults;
        View SearchBarView;
        EditText SearchText;
        ImageView PreviousArrow;
        ImageView FilterImage;
        RelativeLayout NavigationLayout;

        public int Filter_Click { get; private set; }
        FilterViewModel FilterViewModel;
        DropDownViewModel dropDownViewModel;
        ImageButton SpeechToText;
        LinearLayoutManager ListLayoutManager;
        /// <summary>
        /// File size limit read from the "filemaxsize" intent extra, defaulting to 0. It is passed
        /// to every camera and gallery size check in OnActivityResult.
        /// </summary>
        long filemaxsize = 0;

        RelativeLayout PreviousLayout, NextLayout, FilterLayout;
        LinearLayout LatoutNotApplicable;

        RecyclerView ListRecycler;
        RecyclerView DropDownRecycler;

        ImageButton SearchButton, InfoButton, BackButton, CloseIcon;
        Button FilterButton, PreviousButton, NextButton;
        CheckBox NotApplicable;
        LinearLayout DropDownLL;
        /// <summary>
        /// Bottom sheet for the filter options, built in LoadFilters. It stays null if LoadFilters
        /// throws, and FilterButton_Click's catch then leaves the filter button with no visible
        /// effect.
        /// </summary>
        BottomSheetFragment<FilterOption, Views.Audit.FilterItemViewHolder> DialogFragment;
        TextView CancelSearch, PreviousText, NextText, PreviousTitle, NextTitle;
        /// <summary>
        /// Static so the static GoToTopOff and GoToTopOn, which the nested scroll listener calls,
        /// can reach it. Each Initialize call points it at the newest instance's button.
        /// </summary>
        public static ImageButton ScrollToTop;

        /// <summary>
        /// Adapter for the question rows. Section changes, search and filtering replace its _list
        /// with ViewModel.DisplayCellViewModels before notifying it.
        /// </summary>
        ListAdapter<AuditQuestionBaseCellViewModel, Views.Audit.QuestionViewHolder> ListAdapter;
        /// <summary>
        /// Adapter for the drop-down answer panel. DropDownTapped creates it on first use and
        /// refills it on later uses.
        /// </summary>
        ListAdapter<AuditQuestionOptions, ReusableListAdapter.ListAdapterViewHolder> DropDownListAdapter;

        /// <summary>
        /// Static hand-off of the audit questions model. Other code sets it before starting this
        /// activity, and CallingMethod reads it through the class name.
        /// </summary>
        public static AuditQuestionsViewModel ViewModel;
        /// <summary>
        /// Static audit detail model used only by UpdateReferenceOnly and GetReciprocalReferences.
        /// It must be set before either is called.
        /// </summary>
        public static AuditDetailViewModel DetailViewModel;
        /// <summary>
        /// True while the drop-down answer panel is open. Next and filter taps are ignored then,
        /// and Previous skips its empty-state update and post.
        /// </summary>
        bool DropDownTaped;
        bool IsViewOnly;
        /// <summary>
        /// Row last acted on through BottomBar. Speech, camera, gallery and edited-image results
        /// write to or attach to this row, and it is handed to the detail edit screens as
        /// BaseDetailsEdit.cellViewModel. The radio, numeric and drop-down routes leave it as
        /// BottomBar last set it.
        /// </summary>
        AuditQuestionBaseCellViewModel cellViewModel;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            
            SetContentView(Resource.Layout.AuditOperation);
            IsViewOnly = Intent.GetBooleanExtra("IsViewOnly", false);
            // Setup runs only when the static ViewModel was supplied; otherwise the layout is
            // shown with no handlers and no rows. Initialize must come first because LoadQuestion
            // and LoadFilters use the views it looks up.
            if (ViewModel != null)
            {
                Initialize();
                ViewModel.AssignDisplayCellViewModels(null);
                LoadQuestion();
                LoadFilters();
            }
            // Stamps the click timer. A filter or cancel tap in the first 3 seconds, or a mic tap
            // in the first 2 seconds, after the screen opens is therefore ignored.
            mLastClickTime = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
        }

        protected override void OnResume()
        {
            base.OnResume();
            try
            {
                if (ViewModel != null)
                {

                }
            }
            catch (Exception)
            {

            }
        }
        protected override void OnStart()
        {
            base.OnStart();
            try
            {
                // Registers this screen with CameraEdit each time it becomes visible, removing any
                // earlier listener first, so that an edited camera image can be returned through
                // Edited_img_to_save.
                CameraEdit.removeListener();
                CameraEdit.addListener(this);
                if (ViewModel != null)
                {

                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Looks up every view, wires the handlers and sets the localised texts. It reads
        /// ViewModel.FilterText, Title and the read-only and not-applicable state, so it must run
        /// after ViewModel is set.
        /// </summary>
        public void Initialize()
        {
            // Adds the base activity's loading overlay to the root layout, which ShowLoading and
            // HideLoading then toggle.
            FindViewById<RelativeLayout>(Resource.Id.parent_layout).AddView(Loader, Parameters);
            ScrollToTop = FindViewById<ImageButton>(Resource.Id.ScrollToTopButton);
            DropDownLL = FindViewById<LinearLayout>(Resource.Id.drop_down_panel);
            NoResults = FindViewById<TextView>(Resource.Id.NoResultFound);
            NoResults.Text = DisplayStrings.Common.NoRecord.Localised();
            SearchBarView = FindViewById(Resource.Id.backgroundView);
            NextButton = FindViewById<Button>(Resource.Id.NextbtnAudit);
            NextTitle = FindViewById<TextView>(Resource.Id.NextTextViewAudit);
            TitleTextView = FindViewById<TextView>(Resource.Id.SiteNameText);
            NextText = FindViewById<TextView>(Resource.Id.NexttitleAudit);
            PreviousButton = FindViewById<Button>(Resource.Id.PreviousbtnAudit);
            FilterButton = FindViewById<Button>(Resource.Id.FilterButton);
            BackButton = FindViewById<ImageButton>(Resource.Id.BackButton);
            InfoButton = FindViewById<ImageButton>(Resource.Id.InfoButton);
            NotApplicable = FindViewById<CheckBox>(Resource.Id.NotApplicableaudit);
            PreviousTitle = FindViewById<TextView>(Resource.Id.Previoustxt);
            PreviousText = FindViewById<TextView>(Resource.Id.PrevioustitleAudit);
            SearchButton = FindViewById<ImageButton>(Resource.Id.SearchButton);
            ListLayoutManager = new LinearLayoutManager(this);
            PreviousArrow = FindViewById<ImageView>(Resource.Id.arrowImage);
            FilterImage = FindViewById<ImageView>(Resource.Id.filterImg);
            NextLayout = FindViewById<RelativeLayout>(Resource.Id.NextButtonLayoutAudit);
            PreviousLayout = FindViewById<RelativeLayout>(Resource.Id.PreviousButtonLayoutAudit);
            ListRecycler = FindViewById<RecyclerView>(Resource.Id.AuditListRecycler);
            // The search field, cancel text and mic button are looked up inside SearchBarView
            // rather than the whole window, because they are children of that bar.
            SearchText = (EditText)SearchBarView.FindViewById(Resource.Id.searchText);
            CancelSearch = (TextView)SearchBarView.FindViewById(Resource.Id.cancelbtn);
            DropDownRecycler = FindViewById<RecyclerView>(Resource.Id.audit_drop_down);
            NavigationLayout = FindViewById<RelativeLayout>(Resource.Id.PreviousNextViewAudit);
            FilterLayout = FindViewById<RelativeLayout>(Resource.Id.FilterRelativeLayout);
            LatoutNotApplicable = FindViewById<LinearLayout>(Resource.Id.LatoutNotApplicable);
            SpeechToText = (ImageButton)SearchBarView.FindViewById(Resource.Id.MicButton);
            CloseIcon = FindViewById<ImageButton>(Resource.Id.close_icon);
            CloseIcon.Click += CloseIcon_Click;
            FilterButton.Text = ViewModel.FilterText;
            // The handler is removed before it is added, so a second Initialize call does not
            // attach it twice and start two recordings per tap.
            SpeechToText.Click -= startMicRecording;
            SpeechToText.Click += startMicRecording;
            SearchText.Hint = DisplayStrings.Search.Placeholder.Localised();
            CancelSearch.Text = DisplayStrings.Common.Cancel.Localised();
            ScrollToTop.Click += ScrollToTop_Click;
            InfoButton.Click += InfoButton_Click;
            NextButton.Click += NextButton_Click;
            PreviousButton.Click += PreviousButton_Click;
            BackButton.Click += BackButton_Click;
            CancelSearch.Click -= Cancelbtn_Click;
            CancelSearch.Click += Cancelbtn_Click;
            FilterButton.Click += FilterButton_Click;
            SearchButton.Click += SearchButton_Click;
            NotApplicable.Click += NotApplicable_Click;
            NotApplicable.Checked = false;
            NotApplicable.Text = DisplayStrings.Audit.NotApplicable.Localised();
            SearchText.TextChanged += SearchText_TextChanged;
            SearchText.EditorAction += SearchText_EditorAction;
            TitleTextView.Text = ViewModel.Title;
            BackButton.ContentDescription = "btnBack";
            // In view-only mode the not-applicable box ignores taps, and the info button is dimmed
            // and returns early in its handler.
            NotApplicable.Clickable = !IsViewOnly;
            if (IsViewOnly)
            {
                InfoButton.Alpha = 0.5f;
            }

            ConfigureLabel();
            // The not-applicable box appears only when the view model allows it for this section
            // and the audit is not read-only.
            if (ViewModel.ShouldShowNotApplicableView() && ViewModel.IsReadOnly == false)
                NotApplicable.Visibility = ViewStates.Visible;
            else
                NotApplicable.Visibility = ViewStates.Gone;

            // When the view model asks to open media, DataSource_MediaSelectedDelegate starts the
            // image carousel.
            ViewModel.NavigateToImageViewerController += DataSource_MediaSelectedDelegate;
            NotApplicable.Checked = ViewModel.isNotApplicableTapped;
            filemaxsize = Intent.GetLongExtra("filemaxsize", 0);
        }

        /// <summary>
        /// Closes the drop-down panel without choosing an option. Clearing DropDownTaped lets Next
        /// and Filter respond again.
        /// </summary>
        void CloseIcon_Click(object sender, EventArgs e)
        {
            DropDownTaped = false;
            DropDownLL.Visibility = ViewStates.Gone;
            DropDownRecycler.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Handler for the search-bar mic. It asks StartMicRecording for row position 0 with
        /// request code 10, so the 2-second throttle and the microphone check apply. Any exception
        /// is swallowed and the screen is left as it was.
        /// </summary>
        void startMicRecording(object sender, EventArgs e)
        {
            try
            {

                StartMicRecording(0, 10);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Builds the question list. Two scroll listeners are attached: RecyclerviewScroll and the
        /// nested listener that toggles the scroll-to-top button.
        /// </summary>
        void LoadQuestion()
        {
            LinearLayoutManager LayoutManager = new LinearLayoutManager(this, LinearLayoutManager.Vertical, false);
            ListRecycler.AddOnScrollListener(new RecyclerviewScroll());
            ListRecycler.SetLayoutManager(LayoutManager);
            ListLayoutManager = LayoutManager;
            // Each bind re-attaches the row callbacks. The row's data is then fetched again from
            // ViewModel.GetCellViewModel by adapter position instead of using the lambda argument,
            // so what a row shows follows the view model's indexing.
            ListAdapter = new ListAdapter<AuditQuestionBaseCellViewModel, Views.Audit.QuestionViewHolder>(ViewModel.DisplayCellViewModels, (AuditQuestionBaseCellViewModel questionViewModel, Views.Audit.QuestionViewHolder holder) =>
            {
                holder.ViewOnly = IsViewOnly;
                holder.SelectRadioOrCheckBox = SelectRadioOrCheckbox;
                holder.NumericValueChange = NumericValueChange;
                holder.TextValueChange = TextValueChanges;
                holder.BottomItemSelected = BottomBar;
                holder.DeleteImageAction = DeleteImageAction;
                holder.SetQuestion(ViewModel.GetCellViewModel(holder.AdapterPosition));

            }, Resource.Layout.AuditQuestioning, null);
            ListRecycler.SetAdapter(ListAdapter);

            XamarinRecyclerViewOnScrollListener scrollListener = new XamarinRecyclerViewOnScrollListener(LayoutManager);
            ListRecycler.AddOnScrollListener(scrollListener);
            // Setting the change duration to 0 stops rows from cross-fading on the frequent
            // NotifyItemChanged and NotifyDataSetChanged calls.
            var animator = ListRecycler.GetItemAnimator();
            animator.ChangeDuration = 0;
        }
        /// <summary>
        /// Subscribed to ImageCarousalActivity.offlineSaveAction in DisplayImageViewer. The flag is
        /// ignored, and only the mobile updated time is refreshed.
        /// </summary>
        public void OfflineSaveAction(bool savedOffline)
        {
            ViewModel.UpdateMobileUpdatedDateTime();
        }
        /// <summary>
        /// Deletes an attachment after confirmation; view-only mode does nothing. Deletion is
        /// allowed when the device is online or the attachment exists only offline. An offline
        /// attachment on an offline device passes, but a server attachment on an offline device
        /// shows the no-connection alert.
        /// </summary>
        void DeleteImageAction(ReusableListAdapter.BottomItem arg1, int arg2, object arg3)
        {
            if (IsViewOnly)
            {
                return;
            }

            var auditDetailAttachments = arg3 as AuditDetailAttachments;
            if (!(CrossConnectivity.Current.IsConnected || auditDetailAttachments.IsOffline))
            {

                CommonFunctionality.alertDialogShow(this, null, DisplayStrings.Common.NoInternetConnection.Localised(), null);
                return;
            }

            CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Confirm.Localised(), DisplayStrings.Common.FileDelete.Localised(), () =>
            {
                // Server attachments are deleted through the API in CallingMethod. Offline
                // attachments are only removed from the local model, and the list is redrawn on
                // the UI thread.
                if (auditDetailAttachments.IsOffline == false)
                {
                    CallingMethod(auditDetailAttachments);
                }
                else
                {
                    ViewModel.RemoveOfflineMedia(auditDetailAttachments);
                    ViewModel.RefreshCellViewModel();
                    RunOnUiThread(() =>
                    {
                        HideLoading();
                        ListAdapter.NotifyDataSetChanged();
                    }
                    );
                }
            });
        }

        /// <summary>
        /// Deletes a server attachment, then removes it from the model. Once the record's
        /// last-update date is refreshed, the rows are rebuilt and the loader hidden. The method is
        /// async void, so every step sits inside the try and a thrown exception becomes an alert
        /// instead of escaping.
        /// </summary>
        private async void CallingMethod(AuditDetailAttachments auditDetailAttachments)
        {
            try
            {
                RunOnUiThread(() => { ShowLoading(); });

                var deleteSignature = await AuditReferenceModel.DeleteAuditImages(AuditQuestionnaireActivity.ViewModel.DetailModel.InternalId.GetValueOrDefault(), fileReferenceId: auditDetailAttachments.ID);

                if (deleteSignature != null)
                {
                    // A response with no errors counts as success. An error list is shown to the
                    // user, and a null response only hides the loader.
                    if (deleteSignature.Errors == null || deleteSignature.Errors.Count <= 0)
                    {
                        AuditQuestionnaireActivity.ViewModel.RemoveMedia(auditDetailAttachments);
                        AuditQuestionnaireActivity.ViewModel.UpdateActionLastUpdateDate(AuditQuestionnaireActivity.ViewModel?.DetailModel?.InternalId.ToString(), success =>
                        {
                            AuditQuestionnaireActivity.ViewModel.RefreshCellViewModel();
                            RunOnUiThread(() => { HideLoading(); });
                            RunOnUiThread(() => { ListAdapter.NotifyDataSetChanged(); });
                        });
                    }
                    else
                    {
                        RunOnUiThread(() => { HideLoading(); });
                        ShowResponseError(this, deleteSignature.Errors.ToList());
                    }
                }
                else
                {
                    RunOnUiThread(() => { HideLoading(); });
                }
            }
            catch (Exception ex)
            {
                RunOnUiThread(() =>
                {
                    HideLoading();
                    CommonFunctionality.alertDialogShow(this, null, ex.Message, null);
                });
            }

        }
        /// <summary>
        /// Any text edit in a row redraws the whole list.
        /// </summary>
        void TextValueChanges()
        {
            if (ListAdapter != null)
                ListAdapter.NotifyDataSetChanged();
        }
        /// <summary>
        /// Routes a radio or checkbox choice that carries a default action or finding to the
        /// matching edit screen in Default mode. Any other ActionFindingType does nothing.
        /// </summary>
        void SelectRadioOrCheckbox(AuditDefaultFinding auditDefaultFinding, int id, ActionFindingType actionFindingType)
        {

            if (actionFindingType == ActionFindingType.Action)
            {
                PushToActionFindingsScreen(actionFindingType, DisplayStrings.Audit.Actions.Localised(), SegementedType.Default, id, auditDefaultFinding);
            }
            if (actionFindingType == ActionFindingType.Finding)
            {
                PushToActionFindingsScreen(actionFindingType, DisplayStrings.Audit.Findings.Localised(), SegementedType.Default, id, auditDefaultFinding);
            }
        }
        /// <summary>
        /// Handles a numeric answer that triggers a default action or finding, routing it exactly
        /// as SelectRadioOrCheckbox does.
        /// </summary>
        void NumericValueChange(AuditDefaultFinding auditDefaultFinding, int id, ActionFindingType actionFindingType)
        {
            if (actionFindingType == ActionFindingType.Action)
            {
                PushToActionFindingsScreen(actionFindingType, DisplayStrings.Audit.Actions.Localised(), SegementedType.Default, id, auditDefaultFinding);
            }
            if (actionFindingType == ActionFindingType.Finding)
            {
                PushToActionFindingsScreen(actionFindingType, DisplayStrings.Audit.Findings.Localised(), SegementedType.Default, id, auditDefaultFinding);
            }
        }

        /// <summary>
        /// Builds the filter sheet from the first filter group for audit questions, seeded with the
        /// view model's saved sort keywords in Merge mode. The sheet's Done button calls
        /// ApplyFilter, a row tap calls SelectedFilter, and ApplySelectedFilterList is given to
        /// FilterViewModel as its ApplyFilterDelegate.
        /// </summary>
        void LoadFilters()
        {
            try
            {
                FilterViewModel = new FilterViewModel(FilterDataType.AuditQuestions, FilterOperationType.Merge, ViewModel.SelectedSortKeywords);
                FilterViewModel.DialogTile = DisplayStrings.Common.Filter.Localised();
                FilterViewModel.ApplyFilterDelegate = ApplySelectedFilterList;
                var filters = FilterViewModel.DataSource.First().Filters;
                DialogFragment = new BottomSheetFragment<FilterOption, Views.Audit.FilterItemViewHolder>(filters, Resource.Layout.FilterDialog,
                    DisplayStrings.Common.Filter.Localised(), DisplayStrings.Common.Done.Localised(), DisplayStrings.Common.Cancel.Localised());
                DialogFragment.ApplyChanges = ApplyFilter;
                DialogFragment.removeIremDecoration();
                DialogFragment.SetVisibilityGoneOne();
                DialogFragment.Adapter = new ListAdapter<FilterOption, Views.Audit.FilterItemViewHolder>(filters, (FilterOption item, Views.Audit.FilterItemViewHolder holder) =>
                {
                    holder.SetData(FilterViewModel.GetFilterCellModel(0, holder.AdapterPosition));

                }, Resource.Layout.FilterOptions, SelectedFilter);
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Applies the chosen options through FilterViewModel and switches the icon to the
        /// active-filter image. Nothing in this class switches it back.
        /// </summary>
        void ApplyFilter()
        {
            FilterViewModel.ApplySelectedFilterSortList();
            FilterImage.SetImageResource(Resource.Drawable.Audit_Filter_On);

        }


        /// <summary>
        /// Sets the Previous and Next labels from the 1-based section index. With CurrentSection 2
        /// and SectionCount 5 the index is 3, so Previous reads "Section 2" and Next reads "Section
        /// 4".
        /// </summary>
        void ConfigureLabel()
        {
            NextTitle.Text = "";
            NextText.Text = "";
            NextLayout.Visibility = ViewStates.Gone;
            PreviousArrow.Visibility = ViewStates.Gone;
            var index = ViewModel.CurrentSection + 1;



            // The first section offers "All sections" with no arrow and shows Next only when there
            // are more sections. With one section, the index 1 takes this branch and Next stays
            // hidden.
            if (index == 1)
            {
                PreviousTitle.Text = "";
                PreviousArrow.Visibility = ViewStates.Gone;
                PreviousLayout.Visibility = ViewStates.Visible;
                PreviousText.Text = DisplayStrings.Audit.AllSections.Localised();
                if (ViewModel.SectionCount > 1)
                {
                    NextLayout.Visibility = ViewStates.Visible;
                    NextTitle.Text = DisplayStrings.Audit.Next.Localised();
                    NextText.Text = DisplayStrings.Audit.Section.Localised() + " " + (index + 1).ToString();
                }
            }
            else if (index == ViewModel.SectionCount)
            {
                PreviousArrow.Visibility = ViewStates.Visible;
                PreviousTitle.Text = DisplayStrings.Audit.Back.Localised();
                PreviousText.Text = DisplayStrings.Audit.Section.Localised() + " " + (index - 1).ToString();
                NextLayout.Visibility = ViewStates.Invisible;
                NextTitle.Text = "";
                NextText.Text = "";
            }
            else
            {
                PreviousTitle.Text = DisplayStrings.Audit.Back.Localised();
                PreviousText.Text = DisplayStrings.Audit.Section.Localised() + " " + (index - 1).ToString();
                if (index < ViewModel.SectionCount)
                {
                    PreviousArrow.Visibility = ViewStates.Visible;
                }
                NextLayout.Visibility = ViewStates.Visible;
                NextTitle.Text = DisplayStrings.Audit.Next.Localised();
                NextText.Text = DisplayStrings.Audit.Section.Localised() + " " + (index + 1).ToString();
            }

            InfoButton.Visibility = ViewModel.ShouldShowInfoButton ? ViewStates.Visible : ViewStates.Gone;

            // With the info button hidden, the search button aligns to its parent instead of to
            // the info button.
            RelativeLayout.LayoutParams relativeparams = (RelativeLayout.LayoutParams)SearchButton.LayoutParameters;
            relativeparams.AlignWithParent = !ViewModel.ShouldShowInfoButton;
            SearchButton.LayoutParameters = relativeparams;
        }


        /// <summary>
        /// Menu index 0 (gallery) asks for storage read permission, and index 1 (camera) asks for
        /// camera, storage write and video capture. OnRequestPermissionsResult then continues by
        /// request code.
        /// </summary>
        void SelectedAction(int option, int questionId)
        {
            switch (option)
            {
                case 0:
                    {
                        RequestPermissions(new string[] { Manifest.Permission.ReadExternalStorage }, (int)Permissions.ExternalStorageRead);
                        break;
                    }
                case 1:
                    {
                        string[] permissions = new string[]{
                    Manifest.Permission.Camera,
					Manifest.Permission.WriteExternalStorage,
				   Manifest.Permission.CaptureVideoOutput
				};



                        RequestPermissions(permissions, (int)Permissions.Camera);
                        break;
                    }

                default: break;
            }
        }


        /// <summary>
        /// Saves the chosen filters on the view model, then rebuilds the rows. The second redraw
        /// after 300 ms runs through RunOnUiThread because the Task.Delay continuation runs on a
        /// thread-pool thread.
        /// </summary>
        void ApplySelectedFilterList(FilterOperationType OperationType, List<FilterOption> selectedKeywords)
        {
            ViewModel.UpdateSelectedFilterList(OperationType, selectedKeywords);
            ViewModel.GetFilterContents(selectedKeywords, OperationType, () =>
            {
                if (ViewModel.DisplayCellViewModels.Count > 0)
                {
                    ListAdapter._list = ViewModel.DisplayCellViewModels;
                    ListAdapter.NotifyDataSetChanged();
                    FilterButton.Text = ViewModel.FilterText;
                    Task.Delay(300).ContinueWith(t => RunOnUiThread(() => { ListAdapter.NotifyDataSetChanged(); }));
                    ScrollToTop.Visibility = ViewStates.Visible;
                    NoResults.Visibility = ViewStates.Gone;
                    ListRecycler.Visibility = ViewStates.Visible;
                }
                else
                {
                    FilterButton.Text = ViewModel.FilterText;
                    ListRecycler.Visibility = ViewStates.Gone;
                    NoResults.Visibility = ViewStates.Visible;
                    ScrollToTop.Visibility = ViewStates.Gone;
                }

            });
        }

        /// <summary>
        /// Marks the tapped filter option as checked and copies its name into ViewModel.FilterText.
        /// The button text itself changes only when the filter is applied.
        /// </summary>
        void SelectedFilter(FilterOption option, ReusableListAdapter.ListAdapterClickEventArgs args)
        {
            try
            {
                FilterViewModel.SelectedOption(0, args.Position, () =>
                {
                    FilterViewModel.UpdateCheckedState(0, args.Position);
                    ViewModel.FilterText = option.Name;
                    DialogFragment.Adapter.NotifyDataSetChanged();
                });
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Opens the gallery grid with the media serialised to JSON in the intent. New media comes
        /// back through the static ImageCarousal callback as UpdateMediaAttachment. A missing
        /// record id is sent as 0.
        /// </summary>
        void DisplayMediaGalleryView(List<AuditDetailAttachments> list, int questionID, int actionFindingID, ScreenType screen, bool isActionSheet)
        {
            var galleryViewModel = new GalleryViewModel(ViewModel.DetailModel?.InternalId ?? 0, questionID, actionFindingID, list, screen, GalleryMediaOpType.Editable, isActionSheet);
            GalleryGridLayout.ImageCarousal = UpdateMediaAttachment;
            Intent galleryReferenceIntent = new Intent(this, typeof(GalleryGridLayout));

            galleryReferenceIntent.PutExtra("GalleryViewModel", JsonConvert.SerializeObject(galleryViewModel));
            StartActivity(galleryReferenceIntent);
        }

        /// <summary>
        /// Hands the viewer model to ImageCarousalActivity through its static field, clearing the
        /// field first, and sets this screen as the viewer's delegate. The index argument is not
        /// passed on.
        /// </summary>
        void DataSource_MediaSelectedDelegate(ImageViewerViewModel imageViewerViewModel, int index)
        {
            ImageCarousalActivity.ViewModel = null;
            Intent intent = new Intent(this, typeof(ImageCarousalActivity));
            imageViewerViewModel.ImageViewerDelegate = this;
            ImageCarousalActivity.ViewModel = imageViewerViewModel;
            StartActivity(intent);
        }

        void ScrollToTop_Click(object sender, EventArgs e)
        {
            // The button is hidden at once. The scroll listener shows it again as soon as row 0 is
            // no longer fully visible.
            ListRecycler.SmoothScrollToPosition(0);
            GoToTopOff();
        }
        void InfoButton_Click(object sender, EventArgs e)
        {
            if (IsViewOnly)
            {
                return;
            }
            // Opens the section-level guidance. Passing false leaves the question title blank on
            // the info page.
            InfoTapped(ViewModel.Section, false);
        }

        /// <summary>
        /// By the time Click fires, the CheckBox has already toggled Checked, so the colour follows
        /// the new state: black when checked and grey when cleared. The view model is then toggled
        /// and every row redrawn.
        /// </summary>
        void NotApplicable_Click(object sender, EventArgs e)
        {
            if (NotApplicable.Checked == true)
            {
                NotApplicable.SetTextColor(Android.Content.Res.ColorStateList.ValueOf(new Color(ContextCompat.GetColor(this, Resource.Color.ic_material_black))));

            }
            else
            {
                NotApplicable.SetTextColor(Android.Content.Res.ColorStateList.ValueOf(new Color(ContextCompat.GetColor(this, Resource.Color.ic_material_gray_disable))));

            }
            ViewModel.NotApplicableTapped();
            ListAdapter.NotifyDataSetChanged();
        }

        void PreviousButton_Click(object sender, EventArgs e)
        {
            // Refreshes the title, rows, labels and not-applicable state before checking
            // shouldExit, then leaves the screen when the view model says there is no earlier
            // section. While the drop-down is open, only the empty-state update and the post are
            // skipped.
            ViewModel.PreviousSection(shouldExit =>
            {
                TitleTextView.Text = ViewModel.Title;
                ListAdapter._list = ViewModel.DisplayCellViewModels;
                ListAdapter.NotifyDataSetChanged();
                ConfigureLabel();
                NotApplicable.Checked = ViewModel.isNotApplicableTapped;
                if (ViewModel.ShouldShowNotApplicableView())
                    NotApplicable.Visibility = ViewStates.Visible;
                else
                    NotApplicable.Visibility = ViewStates.Gone;
                if (shouldExit)
                {
                    OnBackButtonPressed();
                    return;
                }
                if (DropDownTaped)
                {
                    return;
                }
                setNoDataVisibility(ViewModel.DisplayCellViewModels.Count > 0);
                ListRecycler.Post(new Runnable(ListRecycler));
            });

            
        }

        void NextButton_Click(object sender, EventArgs e)
        {
            // Next is ignored while the drop-down panel is open.
            if (DropDownTaped)
            {
                return;
            }

            
            ViewModel.NextSection(() =>
            {
                TitleTextView.Text = ViewModel.Title;
                ListAdapter._list = null;
                ListAdapter._list = ViewModel.DisplayCellViewModels;
                ListAdapter.NotifyDataSetChanged();
                ConfigureLabel();
                NotApplicable.Checked = ViewModel.isNotApplicableTapped;
                if (ViewModel.ShouldShowNotApplicableView())
                    NotApplicable.Visibility = ViewStates.Visible;
                else
                    NotApplicable.Visibility = ViewStates.Gone;
                // Each new section starts at its first question.
                ListLayoutManager.ScrollToPosition(0);
            });
            // These run right after NextSection returns rather than inside its callback, so they
            // use whatever DisplayCellViewModels holds at that moment.
            setNoDataVisibility(ViewModel.DisplayCellViewModels.Count > 0);
            ListRecycler.Post(new Runnable(ListRecycler));
        }

        /// <summary>
        /// Opens the filter sheet. Taps within 3 seconds of the last throttled tap, taps while the
        /// drop-down is open, and taps while the sheet is already showing and not being removed are
        /// all ignored. The sheet opens only while filterLayoutLoaded is set, which it is not
        /// between opening and cancelling the search.
        /// </summary>
        void FilterButton_Click(object sender, EventArgs e)
        {
            long currentClickTime = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
            if (currentClickTime - mLastClickTime < CLICK_TIME_INTERVAL)
            {
                return;
            }

            mLastClickTime = currentClickTime;

            if (DropDownTaped)
            {
                return;
            }
            try
            {
                var dialog = DialogFragment.Dialog;
                if (DialogFragment != null && DialogFragment.Dialog != null && DialogFragment.Dialog.IsShowing && !DialogFragment.IsRemoving)
                {
                    return;
                }
                if (filterLayoutLoaded)
                {
                    DialogFragment.Show(SupportFragmentManager, DialogFragment.Tag);
                }

            }
            catch (Exception)
            {

            }
        }

        private void setNoDataVisibility(bool countgreaterthanzero)
        {
            if (countgreaterthanzero)
            {
                ScrollToTop.Visibility = ViewStates.Visible;
                NoResults.Visibility = ViewStates.Gone;
                ListRecycler.Visibility = ViewStates.Visible;
            }
            else
            {
                ListRecycler.Visibility = ViewStates.Gone;
                NoResults.Visibility = ViewStates.Visible;
                ScrollToTop.Visibility = ViewStates.Gone;
            }
        }


        /// <summary>
        /// Swaps the filter and not-applicable rows for the search bar. Clearing filterLayoutLoaded
        /// keeps the filter sheet from opening until cancel-search restores it.
        /// </summary>
        void SearchButton_Click(object sender, EventArgs e)
        {
            SearchBarView.Visibility = ViewStates.Visible;
            FilterLayout.Visibility = ViewStates.Gone;
            LatoutNotApplicable.Visibility = ViewStates.Gone;
            DropDownRecycler.Visibility = ViewStates.Gone;
            SearchText.RequestFocus();

            filterLayoutLoaded = false;
        }

        void BackButton_Click(object sender, EventArgs e)
        {
            OnBackButtonPressed();
        }

        /// <summary>
        /// Closes the search within the shared 3-second throttle. Assigning an empty Text raises
        /// SearchText_TextChanged, which filters with an empty string.
        /// ShowOriginalResultsOnCancelSearch then restores the full rows and the filter row.
        /// </summary>
        void Cancelbtn_Click(object sender, EventArgs e)
        {
            long currentClickTime = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
            if (currentClickTime - mLastClickTime < CLICK_TIME_INTERVAL)
            {
                return;
            }

            mLastClickTime = currentClickTime;

            try
            {
                SearchBarView.Visibility = ViewStates.Gone;
                HideKeyBoard(null, null);
                SearchText.Text = "";
                DropDownRecycler.Visibility = ViewStates.Gone;
                ViewModel.ShowOriginalResultsOnCancelSearch(() =>
                {
                    FilterLayout.Visibility = ViewStates.Visible;
                    LatoutNotApplicable.Visibility = ViewStates.Visible;
                    // The runnable is posted to the filter layout, so filterLayoutLoaded is set
                    // again only after the restored row has been processed on the UI queue.
                    FilterLayout.Post(new FilterViewRunnable(FilterLayout));
                    Task.Delay(300).ContinueWith(t => RunOnUiThread(() => { ListAdapter.NotifyDataSetChanged(); }));

                });
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// The keyboard's search key only hides the keyboard, because the list is already filtered
        /// on every keystroke.
        /// </summary>
        void SearchText_EditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            if (e.ActionId == Android.Views.InputMethods.ImeAction.Search)
            {
                HideKeyBoard(sender, e);
            }
        }

        /// <summary>
        /// Filters on every change of the search text. A match redraws only after a 300 ms delay,
        /// while no match hides the list and shows the no-results text at once.
        /// </summary>
        void SearchText_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            ViewModel.FilterSearchResults(SearchText.Text, () =>
            {
                if (ViewModel.DisplayCellViewModels.Count > 0)
                {
                    ListAdapter._list = ViewModel.DisplayCellViewModels;
                    Task.Delay(300).ContinueWith(t => RunOnUiThread(() => { ListAdapter.NotifyDataSetChanged(); }));
                    ScrollToTop.Visibility = ViewStates.Visible;
                    NoResults.Visibility = ViewStates.Gone;
                    ListRecycler.Visibility = ViewStates.Visible;
                }
                else
                {
                    FilterButton.Text = ViewModel.FilterText;
                    ListRecycler.Visibility = ViewStates.Gone;
                    NoResults.Visibility = ViewStates.Visible;
                    ScrollToTop.Visibility = ViewStates.Gone;
                }
            });
        }

        /// <summary>
        /// Opens the guidance page for a section or question, unless it has neither guidance nor
        /// notes. The model is passed both through InfoPageActivity's static field and as JSON in
        /// the intent. TitleQ is filled only for question-level info.
        /// </summary>
        public void InfoTapped(AuditElement section, bool Questionvisible = true)
        {
            if (section.Guidance == null && section.Notes == null)
            {
                return;
            }

            InfoPageActivity.ViewModel = null;
            var infoPageViewModel = new InfoPageViewModel(section);
            InfoPageActivity.ViewModel = infoPageViewModel;
            Intent infoPageIntent = new Intent(this, typeof(InfoPageActivity));
            infoPageIntent.PutExtra("Title", ViewModel.Title.Length > 0 ? ViewModel.Title : "");
            if (Questionvisible)
            {
                infoPageIntent.PutExtra("TitleQ", section.DisplayTitle.Length > 0 ? section.DisplayTitle : "");
            }
            else
            {
                infoPageIntent.PutExtra("TitleQ", "");
            }
            infoPageIntent.PutExtra("InfoPageViewModel", JsonConvert.SerializeObject(infoPageViewModel).ToString());
            StartActivity(infoPageIntent);
        }

        /// <summary>
        /// Callback from the gallery grid that adds a chosen attachment to the view model.
        /// </summary>
        public void UpdateMediaAttachment(AlteRix.AuditDetailAttachments mediaAttachment)
        {
            ViewModel.AddMedia(mediaAttachment);
        }


        /// <summary>
        /// Opens the drop-down panel with the answer options of the tapped row's question. A
        /// question with no drop-down model leaves the panel closed and DropDownTaped false. The
        /// adapter is built on the first tap and refilled on later taps.
        /// </summary>
        private void DropDownTapped(ReusableListAdapter.BottomItem item, int rowPosition)
        {
            dropDownViewModel = null;
            var cellViewModel = ViewModel.GetCellViewModel(rowPosition);
            dropDownViewModel = ViewModel.GetDropDownViewModel(cellViewModel.QuestionId);
            if (dropDownViewModel == null)
            {
                return;
            }

            DropDownTaped = true;
            DropDownLL.Visibility = ViewStates.Visible;
            DropDownRecycler.Visibility = ViewStates.Visible;
            if (DropDownListAdapter == null)
            {
                LinearLayoutManager LayoutManager = new LinearLayoutManager(this, LinearLayoutManager.Vertical, false);
                DropDownRecycler.SetLayoutManager(LayoutManager);
                DropDownListAdapter = new ListAdapter<AuditQuestionOptions, ReusableListAdapter.ListAdapterViewHolder>(dropDownViewModel.Options, (AuditQuestionOptions option, ReusableListAdapter.ListAdapterViewHolder holder) =>
                {
                    holder.genericText.Text = option.Text;

                }, Resource.Layout.DropDownRow, SelectedOption);
                DropDownRecycler.SetAdapter(DropDownListAdapter);
            }
            else
            {
                DropDownListAdapter._list.Clear();
                DropDownListAdapter.AddAll(dropDownViewModel.Options);
                DropDownListAdapter.NotifyDataSetChanged();
            }

        }

        /// <summary>
        /// Closes the panel and stores the chosen row index on the drop-down model. If the choice
        /// yields a default action, a default finding or both, each non-null one opens its edit
        /// screen for that question.
        /// </summary>
        void SelectedOption(AuditQuestionOptions option, ReusableListAdapter.ListAdapterClickEventArgs args)
        {
            DropDownTaped = false;
            DropDownLL.Visibility = ViewStates.Gone;
            DropDownRecycler.Visibility = ViewStates.Gone;
            dropDownViewModel.SelectedRow = args.Position;
            ViewModel.DropDownOptionSelected(dropDownViewModel, (defaultFinding, defaultAction) =>
            {
                if (defaultAction != null)
                {
                    PushToActionFindingsScreen(ActionFindingType.Action, DisplayStrings.Audit.Actions.Localised(), SegementedType.Default, dropDownViewModel.QuestionId, defaultAction);
                }

                if (defaultFinding != null)
                {
                    PushToActionFindingsScreen(ActionFindingType.Finding, DisplayStrings.Audit.Findings.Localised(), SegementedType.Default, dropDownViewModel.QuestionId, defaultFinding);
                }
            });
            ListAdapter.NotifyDataSetChanged();
        }

        /// <summary>
        /// Creates the action or finding draft and opens its edit screen through a static ViewModel
        /// hand-off, clearing it first. Actions go to InternalActionsDetailEdit and findings to
        /// FindingsDetailsEdit. No screen opens when no draft was produced. The result returns with
        /// request code 1012, which refreshes the rows.
        /// </summary>
        private void PushToActionFindingsScreen(ActionFindingType type, string title, SegementedType segmentType,
            int questionID, AuditDefaultFinding defaultFinding = null)
        {

            var viewModel = new ActionFindingsViewModel(type, segmentType, ViewModel.DetailModel, questionID,
                defaultAction: defaultFinding);

            viewModel.SetDrafActionFinding();

            try
            {
                ShouldSrollToQuestion = true;
                if (type == ActionFindingType.Action)
                {
					InternalActionsDetailEdit.ViewModel = null;
                    BaseDetailsEdit.cellViewModel = cellViewModel;
                    InternalActionsDetailEdit.ViewModel = viewModel;
                    var intentAction = new Intent(this, typeof(InternalActionsDetailEdit));
                    intentAction.PutExtra("Title", title);
                    intentAction.PutExtra("OpType", (int)OpType.Editable);
                    intentAction.PutExtra("ContentType", (int)(type == ActionFindingType.Action ? ContentType.Action : ContentType.Finding));
                    intentAction.PutExtra("RecordTypeVisible", defaultFinding != null);
                    if (viewModel.DrafActionFinding != null)
                    {
                        StartActivityForResult(intentAction, ActionFindindingItem);
                    }
                }
                else
                {
                    FindingsDetailsEdit.ViewModel = null;
                    BaseDetailsEdit.cellViewModel = cellViewModel;
                    FindingsDetailsEdit.ViewModel = viewModel;
                    ShouldSrollToQuestion = true;
                    var intentFinding = new Intent(this, typeof(FindingsDetailsEdit));
                    intentFinding.PutExtra("Title", title);
                    intentFinding.PutExtra("OpType", (int)OpType.Editable);
                    intentFinding.PutExtra("ContentType", (int)(type == ActionFindingType.Action ? ContentType.Action : ContentType.Finding));
                    intentFinding.PutExtra("RecordTypeVisible", defaultFinding != null);
                    if (viewModel.DrafActionFinding != null)
                    {
                        StartActivityForResult(intentFinding, ActionFindindingItem);
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Dispatcher for every button in a question row. It records the row in cellViewModel
        /// first, so later results and edit screens act on that question. Any exception in a case
        /// is swallowed and the tap has no effect.
        /// </summary>
        public void BottomBar(ReusableListAdapter.BottomItem item, int position)
        {
            try
            {
                cellViewModel = ViewModel.GetCellViewModel(position);

                switch (item)
                {
                    case ReusableListAdapter.BottomItem.InfoReference:
                        InfoTapped(cellViewModel.Question);
                        break;

                    case ReusableListAdapter.BottomItem.MediaReference:
                        // Index 0 is the gallery and index 1 the camera; SelectedAction relies on
                        // that order.
                        string[] answerArray = new string[] { DisplayStrings.Gallery.ChooseFromGallery.Localised(), DisplayStrings.Gallery.OpenCamera.Localised() };
                        CommonFunctionality.ShowAlertListDialog(this, answerArray, "", (object senderAlert, DialogClickEventArgs args) =>
                        {
                            SelectedAction(args.Which, cellViewModel.QuestionId);
                        });

                        break;
                    case ReusableListAdapter.BottomItem.ActionReference:

                        var defaultAction = cellViewModel.GetSelectedDefaultAction();
                        // A selected default action opens in Default mode, with the record type
                        // visible. Without one a blank New action is drafted.
                        var segmentTypeAction = defaultAction != null ? SegementedType.Default : SegementedType.New;
                        var actionViewModel = new ActionFindingsViewModel(ActionFindingType.Action, segmentTypeAction, ViewModel.DetailModel, cellViewModel.QuestionId, defaultAction: defaultAction);

                        actionViewModel.SetDrafActionFinding();
                        try
                        {
                            ShouldSrollToQuestion = true;
                            ActionsDetailsEdit.ViewModel = null;
                            BaseDetailsEdit.cellViewModel = cellViewModel;
                            ActionsDetailsEdit.ViewModel = actionViewModel;
                            var intentActionEdit = new Intent(this, typeof(ActionsDetailsEdit));
                            intentActionEdit.PutExtra("Title", DisplayStrings.Audit.Actions.Localised());
                            intentActionEdit.PutExtra("OpType", (int)OpType.Editable);
                            intentActionEdit.PutExtra("ContentType", (int)ContentType.Action);
                            intentActionEdit.PutExtra("RecordTypeVisible", defaultAction != null);
                            if (actionViewModel.DrafActionFinding != null)
                            {
                                StartActivityForResult(intentActionEdit, ActionFindindingItem);
                            }
                        }
                        catch (Exception ex)
                        {
                        }
                        break;
                    case ReusableListAdapter.BottomItem.FindingsReference:

                        var defaultFinding = cellViewModel.GetSelectedDefaultFinding();
                        var segmentTypeFinding = defaultFinding != null ? SegementedType.Default : SegementedType.New;
                        var findingViewModel = new ActionFindingsViewModel(ActionFindingType.Finding, segmentTypeFinding, ViewModel.DetailModel, cellViewModel.QuestionId, defaultAction: defaultFinding);

                        findingViewModel.SetDrafActionFinding();
                        try
                        {
                            ShouldSrollToQuestion = true;
                            FindingsDetailsEdit.ViewModel = null;
                            BaseDetailsEdit.cellViewModel = cellViewModel;
                            FindingsDetailsEdit.ViewModel = findingViewModel;
                            var intentFindingEdit = new Intent(this, typeof(FindingsDetailsEdit));
                            intentFindingEdit.PutExtra("Title", DisplayStrings.Audit.Findings.Localised());
                            intentFindingEdit.PutExtra("OpType", (int)OpType.Editable);
                            intentFindingEdit.PutExtra("ContentType", (int)ContentType.Finding);
                            intentFindingEdit.PutExtra("RecordTypeVisible", defaultFinding != null);
                            if (findingViewModel.DrafActionFinding != null)
                            {
                                StartActivityForResult(intentFindingEdit, ActionFindindingItem);
                            }
                        }
                        catch (Exception ex)
                        {
                        }
                        break;
                    case ReusableListAdapter.BottomItem.AttachmentReference:
                        var attachments = ViewModel.GetAttachments(cellViewModel.QuestionId);
                        // Opens the reference list with this question's attachments and the file
                        // size limit. The result returns with SelectedReference (5050).
                        var viewModelReferences = new AuditReferenceModel(ViewModel.GetFileSizeLimitInBytes(), attachments, ViewModel.DetailModel.InternalId.GetValueOrDefault(), cellViewModel.QuestionId, false, () =>
                        {
                        }, ativity: ViewModel);

                        Intent refPageIntent2 = new Intent(this, typeof(ReferenceListActivity));
                        ReferenceListActivity.ViewModel = null;
                        ReferenceListActivity.ViewModel = viewModelReferences;
                        StartActivityForResult(refPageIntent2, SelectedReference);
                        break;
                    case ReusableListAdapter.BottomItem.DropDown:
                        // Reads the row's on-screen position and scrolls so the row sits at that y
                        // offset before the panel opens. A row not currently laid out makes
                        // FindViewByPosition return null, and the catch then skips the drop-down.
                        var location = new Int32[2];
                        ListRecycler.GetLayoutManager().FindViewByPosition(position).GetLocationOnScreen(location);
                        ListLayoutManager.ScrollToPositionWithOffset(position, location.Last());
                        DropDownTapped(item, position);
                        break;
                    case ReusableListAdapter.BottomItem.ReloadItemReference:
                        ListAdapter.NotifyDataSetChanged();
                        break;
                    case ReusableListAdapter.BottomItem.ItemTextChanged:
                        ListAdapter.NotifyItemChanged(position);
                        break;
                    // The three speech targets use request codes 10, 11 and 12, which
                    // OnActivityResult tells apart.
                    case ReusableListAdapter.BottomItem.STT:
                        StartMicRecording(position, 10);
                        break;
                    case ReusableListAdapter.BottomItem.STTanswer:
                        StartMicRecording(position, 11);
                        break;
                    case ReusableListAdapter.BottomItem.STTremarks:
                        StartMicRecording(position, 12);
                        break;
                    // Image viewer taps are handled elsewhere, so nothing happens here.
                    case ReusableListAdapter.BottomItem.ImageViewerReference:
                        break;


                    default:
                        ListAdapter.NotifyDataSetChanged();
                        break;
                }
            }
            catch (Exception ex)
            {
            }

        }


        private void StartMicRecording(int positions, int requestCode = 11)
        {
            // Preventing multiple clicks, using threshold of 2 seconds
            long currentClickTime = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
            if (currentClickTime - mLastClickTime < MIC_CLICK_TIME_INTERVAL)
            {
                return;
            }

            mLastClickTime = currentClickTime;
            // The row index is stored before the microphone check, so it is updated even when no
            // recognizer is started.
            position = positions;

            if (!PackageManager.HasSystemFeature(PackageManager.FeatureMicrophone))
            {
                CommonFunctionality.alertDialogShow(this, "", DisplayStrings.MicroPhone.NoMicrophone.Localised(), () =>
                 {
                     return;
                 }, null, true, null, null);
            }
            else
            {
                StartMicRecordingActivity(requestCode);
            }
        }

        /// <summary>
        /// Compresses the bitmap to JPEG at quality 100 and returns the bytes.
        /// </summary>
        public byte[] Displayeditedimg(Bitmap bitmap, int position, bool isEditNewImage, bool isVideo = false)
        {
            MemoryStream fullImageStream = new MemoryStream();
            bitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, fullImageStream);
            return fullImageStream.ToArray();
        }

        /// <summary>
        /// Continues by request code alone: a storage-read request opens the gallery picker and a
        /// camera request starts capture.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {

            switch (requestCode)
            {



                case (int)Permissions.ExternalStorageRead:
                    {

                        FetchGallery();
                        break;
                    }

                case (int)Permissions.Camera:
                    {

                        MediaCapture();
                        break;
                    }
            }
        }

        /// <summary>
        /// Called with an edited camera image. Only a new image with a stream is decoded,
        /// re-encoded to JPEG and shown in the viewer with its file path as Url. The unbraced null
        /// check guards only the RunOnUiThread call. The camera edit view is popped in every case.
        /// </summary>
        public void Edited_img_to_save(Stream stream, Intent intent, CameraEdit cameraEdit)
        {
            if (intent.GetBooleanExtra("NewImage", false))
            {
                if (stream != null)
                {
                    var result = Displayeditedimg(BitmapFactory.DecodeStream(stream), intent.GetIntExtra("Position", 0), intent.GetBooleanExtra("NewImage", false));
                    var attachment = GalleryViewModel.GetImageListFromByteArray(result);
                    attachment.First().Url = intent.GetStringExtra("imagePath");
                    if (cellViewModel != null)

                        RunOnUiThread(new Action(() =>
                        {
                            DisplayImageViewer(attachment, cellViewModel.QuestionId, 0);
                        }
                        ));
                }

            }
            cameraEdit.PopView();
        }

        /// <summary>
        /// Opens the image carousel for a question's media, read as files, and subscribes
        /// OfflineSaveAction to the carousel's static event. The result returns with request code
        /// 1013, which refreshes the rows.
        /// </summary>
        public void DisplayImageViewer(List<AuditDetailAttachments> dataArray, int questionID, int actionFindingID)
        {
            ImageCarousalActivity.ViewModel = null;
            var activityID = ViewModel.DetailModel.InternalId.GetValueOrDefault();
            var ImageViewerVM = new ImageViewerViewModel(dataArray,
                            ImageAccessType.File, ScreenType.Audit, activityID, questionID, actionFindingID);
            ImageViewerVM.ImageViewerDelegate = this;
            Intent galleryReferenceIntent = new Intent(this, typeof(ImageCarousalActivity));
            ImageCarousalActivity.ViewModel = ImageViewerVM;
            ImageCarousalActivity.offlineSaveAction += OfflineSaveAction;
            StartActivityForResult(galleryReferenceIntent, 1013);

        }

        /// <summary>
        /// Routes every returned screen by request code. The whole switch is wrapped in a try, so
        /// any exception while handling a result is silently dropped.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {

            try
            {
                switch (requestCode)
                {

                    case ((int)Intents.MicrophoneSpeechToText):
                        {
                            if (resultCode == Result.Ok)
                            {
                                IList<string> result = data.GetStringArrayListExtra(RecognizerIntent.ExtraResults);
                                if (result.Count != 0)
                                {
                                    // Appends the first recognised phrase to the search text and
                                    // caps it at 1000 characters, so 995 existing characters plus
                                    // an 11-character phrase become 1000. Assigning Text also
                                    // raises SearchText_TextChanged, which filters with the same
                                    // text.
                                    var text = SearchText.Text + result[0];
                                    if (text.Length > 1000)
                                        text = text.Substring(0, 1000);
                                    SearchText.Text = text;
                                    ViewModel.FilterSearchResults(SearchText.Text, ListAdapter.NotifyDataSetChanged);
                                }
                            }
                        }
                        break;
                    case (int)Intents.MicrophoneSpeechToTextCell:
                        {
                            IList<string> result = data.GetStringArrayListExtra(RecognizerIntent.ExtraResults);
                            if (result.Count != 0)
                            {
                                // Caps the phrase at 1000 characters and joins it to the existing
                                // answer with a space when the answer is non-empty. The result is
                                // then cut to MaxLength when that is enabled: with "Door" plus
                                // "open" and MaxLength 8, "Door open" becomes "Door ope".
                                string textInput = result[0];
                                if (textInput.Length > 1000)
                                    textInput = textInput.Substring(0, 1000);
                                if (position != -1 && cellViewModel != null)
                                {
                                    if (cellViewModel.AnswerText != null)
                                    {
                                        textInput = cellViewModel.AnswerText.Length == 0 ? textInput : cellViewModel.AnswerText + " " + textInput;
                                    }
                                    if (cellViewModel.IsMaxLenghtEnabled && textInput.Length > cellViewModel.MaxLength)
                                    {
                                        textInput = textInput.Substring(0, cellViewModel.MaxLength);
                                    }
                                    RunOnUiThread(() =>
                                    {
                                        cellViewModel.SaveText(textInput);
                                    });
                                }
                                ListAdapter.NotifyItemChanged(position);

                            }
                        }
                        break;
                    case (int)Intents.MicrophoneSpeechToTextCellRemarks:
                        {
                            if (resultCode == Result.Ok)
                            {
                                IList<string> result = data.GetStringArrayListExtra(RecognizerIntent.ExtraResults);
                                if (result.Count != 0)
                                {
                                    // Same joining as for answers, applied to the remarks field
                                    // and with only the 1000-character cap.
                                    string textInput = result[0];
                                    if (textInput.Length > 1000)
                                        textInput = textInput.Substring(0, 1000);

                                    if (position != -1 && cellViewModel != null)
                                    {
                                        if (cellViewModel.RemarksFieldText != null)
                                        {
                                            textInput = cellViewModel.RemarksFieldText.Length == 0 ? textInput : cellViewModel.RemarksFieldText + " " + textInput;
                                        }
                                        RunOnUiThread(() =>
                                        {
                                            cellViewModel.SaveRemarks(textInput);
                                        });
                                    }

                                    ListAdapter.NotifyItemChanged(position);

                                }
                            }
                        }
                        break;

                    case (int)Intents.CameraReturned:
                        {
                            if (resultCode == Result.Ok)
                            {
                                ShouldSrollToQuestion = true;
                                // A result carrying a Uri is treated as a video. It is
                                // size-checked against filemaxsize and shown as a thumbnail, and
                                // the break then skips the photo path. An exception here falls
                                // through to the photo handling below.
                                if (data != null && data.Data != null)
                                {
                                    var uri = data.Data;
                                    try
                                    {
                                        var shouldcontinue = false;
                                        var message = FileSizeHelper.IsFileSizeExceeded(new Java.IO.File(FileUtils.getPath(this, uri)), filemaxsize);
                                        if (!string.IsNullOrEmpty(message))
                                        {
                                            shouldcontinue = true;
                                        }
                                        if (shouldcontinue)
                                        {
                                            CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Warning.Localised(), message, null, null, true);
                                        }
                                        else
                                        {
                                            if (cellViewModel != null)

                                                DisplayImageViewer(GalleryViewModel.videoThumbnail(this, uri, true), cellViewModel.QuestionId, 0);
                                        }
                                        break;
                                    }
                                    catch (Exception)
                                    {

                                    }
                                }

                                try
                                {
                                    var shouldcontinue = false;
                                    // Photo path: checks the file at currentPhotoPath against the
                                    // limit, then opens CameraEdit on it. The edited image returns
                                    // through Edited_img_to_save.
                                    var message = FileSizeHelper.IsFileSizeExceeded(new Java.IO.File(currentPhotoPath), filemaxsize);
                                    if (!string.IsNullOrEmpty(message))
                                    {
                                        shouldcontinue = true;
                                    }
                                    if (shouldcontinue)
                                    {
                                        CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Warning.Localised(), message, null, null, true);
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
                                catch (Exception)
                                {

                                }

                            }
                        }
                        break;

                    case (int)Intents.GalleryPictureReturned:
                        {
                            if (resultCode == Result.Ok && data != null)
                            {
                                var message = "";
                                try
                                {
                                    // If the size check throws, the message stays empty and the
                                    // selection goes ahead as if within the limit.
                                    message = FileSizeHelper.checkIfFileSizeisMoreThanLimit(filemaxsize, data, this);
                                }
                                catch (Exception)
                                {

                                }

                                if (!string.IsNullOrEmpty(message))
                                {
                                    CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Warning.Localised(), message, null, null, true);
                                }
                                else
                                {
                                    ShouldSrollToQuestion = true;
                                    var activityID = ViewModel.DetailModel?.InternalId ?? 0;
                                    var assets = ViewModel.GetMedia(cellViewModel.QuestionId);
                                    var galleryViewModel = new GalleryViewModel(activityID, cellViewModel.QuestionId, 0, assets, ScreenType.Audit, GalleryMediaOpType.Editable);
                                    // The chosen media is read asynchronously together with the
                                    // question's existing assets, then shown in the viewer once
                                    // the callback runs.
                                    galleryViewModel.GetSelectedMediaFromGallery(BaseContext, data, () =>
                                    {
                                        try
                                        {
                                            DisplayImageViewer(galleryViewModel.GetUserSelectedMedia(), cellViewModel.QuestionId, 0);
                                        }
                                        catch (Exception)
                                        {

                                        }
                                    });
                                }
                            }
                        }
                        break;
                    // Reference list result: the rows are rebuilt only when a reference was added,
                    // but redrawn for any Ok result.
                    case 5050:
                        if (resultCode == Result.Ok)
                        {
                            if (data.GetBooleanExtra("referanceAdded", false))
                            {
                                ShouldSrollToQuestion = true;
                                ViewModel.UpdateMobileUpdatedDateTime();
                                ViewModel.RefreshDisplayCellViewModel();
                            }
                            ListAdapter.NotifyDataSetChanged();
                        }
                        break;



                    // Action or finding edit result: the rows are rebuilt whatever the result
                    // code.
                    case 1012:
                        ShouldSrollToQuestion = true;
                        ViewModel.RefreshDisplayCellViewModel();
                        ListAdapter.NotifyDataSetChanged();
                        break;

                    case 1013://ReqCodeCarousal
                        ShouldSrollToQuestion = true;
                        ViewModel.RefreshDisplayCellViewModel();
                        ListAdapter.NotifyDataSetChanged();
                        break;
                }
            }
            catch (Exception)
            {

            }

        }
        /// <summary>
        /// Uploads attachments saved in the app's external files folder for a record. The id comes
        /// from the argument, or from DetailViewModel.AuditID() when the argument is 0, and an id
        /// of 0 stops here. A failure shows an alert, and GetReciprocalReferences runs either way.
        /// </summary>
        public virtual void UpdateReferenceOnly(bool withPhotos, int internalId = 0)
        {
            var recordID = internalId != 0 ? internalId : DetailViewModel.AuditID();
            if (recordID == 0)
                return;
            ShowLoading();
            AuditReferenceModel.UploadSavedAttachmentsData(Application.Context.GetExternalFilesDir(null).ToString(), recordID, DetailViewModel, (isSuccess, refrenceErrorMessage) =>
            {
                if (!isSuccess)
                    CommonFunctionality.alertDialogShow(this, null, refrenceErrorMessage, null);
                GetReciprocalReferences();
            });
        }
        /// <summary>
        /// Online, this reloads the record's last-update details and redraws the rows when no error
        /// list comes back. Offline, it only hides the loader left by UpdateReferenceOnly.
        /// </summary>
        public virtual void GetReciprocalReferences()
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                ShowLoading();

                DetailViewModel.GetRecordLastUpdateDetails(DetailViewModel.AuditID(), null, (isSucces, errorList, errorModel) =>
                {
                    HideLoading();
                    if (errorList == null)
                    {
                        ListAdapter.NotifyDataSetChanged();
                        return;
                    }
                    string errorDesc = "";
                    // Numbers the errors one per line, so ["A", "B"] becomes "1. A\n2. B".
                    for (int i = 0; i < errorList.Count; i++)
                    {
                        errorDesc = errorDesc + (i + 1) + ". " + errorList[i];
                        if (i < errorList.Count - 1)
                            errorDesc = errorDesc + "\n";
                    }
                    CommonFunctionality.alertDialogShow(this, "", errorDesc, null);
                });
            }
            else
            {
                RunOnUiThread(() => { HideLoading(); });
            }
        }
        static void GoToTopOff()
        {
            ScrollToTop.Visibility = ViewStates.Gone;
        }
        static void GoToTopOn()
        {
            ScrollToTop.Visibility = ViewStates.Visible;
        }
        /// <summary>
        /// Shows the scroll-to-top button whenever row 0 is not fully visible, and hides it
        /// otherwise.
        /// </summary>
        public class XamarinRecyclerViewOnScrollListener : RecyclerView.OnScrollListener
        {
            public delegate void LoadMoreEventHandler(object sender, EventArgs e);

            LinearLayoutManager LayoutManager;


            public XamarinRecyclerViewOnScrollListener(LinearLayoutManager layoutManager)
            {
                LayoutManager = layoutManager;
            }

            public override void OnScrolled(RecyclerView recyclerView, int dx, int dy)
            {
                base.OnScrolled(recyclerView, dx, dy);
                // The position is -1 when no row is fully visible, for example when one row is
                // taller than the list, which takes the show branch.
                if (LayoutManager.FindFirstCompletelyVisibleItemPosition() == 0)
                {
                    GoToTopOff();
                }

                if (LayoutManager.FindFirstCompletelyVisibleItemPosition() != 0)
                {
                    GoToTopOn();
                }
            }
        }

        /// <summary>
        /// Posted from cancel-search, it re-enables the filter sheet once the restored filter row
        /// has been processed on the UI thread.
        /// </summary>
        private class FilterViewRunnable : Java.Lang.Object, Java.Lang.IRunnable
        {
            RelativeLayout filterLayout;

            public FilterViewRunnable(RelativeLayout filterLayout)
            {
                this.filterLayout = filterLayout;
            }

            public void Run()
            {
                filterLayoutLoaded = true;
            }
        }
    }
}
