/*
 * Shows one audit as an expandable list of sections and questions, driven by the static
 * AuditDetailViewModel that must be set before the activity starts. On creation it binds the views
 * and hands navigation callbacks to the view model, then builds the list adapter and hands it the
 * tap and bottom-bar callbacks. Those callbacks open the questionnaire, association,
 * action/finding, attachment, gallery and info screens; each target view model is set on the
 * target activity's static property before StartActivity. Typing in the search bar filters the
 * view model's data source, and an empty search box shows recent searches. The draft button
 * compares local and remote change dates, then either uploads attachments, reference data and the
 * audit, or lets the user choose between downloading and saving to remote.
 */
namespace SYDALIX.Controller.Audit
{
    using Android.App;
    using Android.OS;
    using Android.Views;
    using Android.Widget;
    using Android.Content.PM;
    using SYDALIX.Controller.BaseActivity;
    using AlteRix;
    using AlteRix.Services;
    using System.Collections.Generic;
    using System.Linq;
    using System;
    using SYDALIX.Views;
    using Android.Text;
    using Newtonsoft.Json;
    using System.IO;
    using Android.Graphics;
    using SYDALIX.Controller.Incident;
    using Android.Content;
    using Android.Net;
    using Android.Runtime;
    using Android.Speech;
    using SYDALIX.ReusableListAdapter;
    using Android.Util;
    using SYDALIX.Controller.Gallery;
    using SYDALIX.Controller.ActionFindings;
    using SYDALIX.Controller.TaskList;
    using SYDALIX.Utility;
    using Plugin.Connectivity;
    using Plugin.Connectivity.Abstractions;

    /// <summary>
    /// ScreenOrientation.Locked keeps the screen in the orientation it opened in; the implemented
    /// interfaces let the view model, image viewer, camera editor and preview screen call back into
    /// this activity.
    /// </summary>
    [Activity(Label = "AuditDetailsActivity", ScreenOrientation = ScreenOrientation.Locked)]
    public class AuditDetailsActivity : BaseActivity, IAuditDetailViewModel, IImageViewerDelegate, EventImageActionListener, AuditPreviewViewDataSource
    {
        /// <summary>
        /// Rebuilt from scratch each time showSyncBottomSheet opens the remote/local choice sheet.
        /// </summary>
        protected FilterViewModel filterViewModel2;
        /// <summary>
        /// Static audit id stored by ShowOptionsWebUpdates and read later by
        /// ApplyUpdateToWebFilter, once the user confirms the bottom sheet, to know which audit to
        /// download or save.
        /// </summary>
        private static int internalId;
        /// <summary>
        /// Request code for the preview screen; OnActivityResult matches it with the literal case
        /// 1002.
        /// </summary>
        static public readonly int SUBMIT_ENTROPY = 1002;
       

        /// <summary>
        /// Request code for the media gallery; OnActivityResult handles it as case 2001.
        /// </summary>
        static public readonly int MEDIA_ADDED = 2001;
        /// <summary>
        /// Holds the two sync options shown in the bottom sheet; it stays null until
        /// ShowOptionsWebUpdates runs, and getres, DoneEnable and SelectedUpdateToWeb read the
        /// selection from it.
        /// </summary>
        FiltersSectionList filtersSectionList1;
        /// <summary>
        /// Time of the last accepted draft-button tap, in milliseconds derived from DateTime ticks;
        /// because it starts at construction time, a tap within the first second after the activity
        /// is created is also ignored.
        /// </summary>
        private long mLastClickTime = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
        /// <summary>
        /// Debounce window in milliseconds for the draft button: with the last tap at 10000 ms, a
        /// tap at 10600 ms is dropped because 600 is less than 1000.
        /// </summary>
        public long CLICK_TIME_INTERVAL = 1000;
        /// <summary>
        /// Request code for the reference list screen, matched as case 5050 in OnActivityResult.
        /// </summary>
        protected readonly int SelectedReference = 5050;

        #region Controls
        TextView TitleTextView;
        EditText SearchText;
        SeekBar ProgressView;
        ExpandableListAdapter listAdapter;
        RecentSearchFragment RecentSearchFragment;
        ExpandableListView ExpandableListRecycler;
        View StatusView;
        View TitleBarView;
        View SearchBarView;
        Button AuditDetails, UpdateEntropy, SubmitPreview;
        private TextView AnsweredQuestion;
        private TextView PercentComplete;
        private TextView Status;
        private TextView CancelSearch;
        private TextView Media;
        private TextView Action;
        private TextView Findings;
        private TextView Attachment;


        #endregion

        public ActionFindingsViewModel ActionFindingsViewModel;
        /// <summary>
        /// Static, so the caller sets it before starting this activity, and other screens such as
        /// the questionnaire receive the same instance; most methods here assume it is not null.
        /// </summary>
        public static AuditDetailViewModel ViewModel;
        /// <summary>
        /// Cell model of the question whose media button was last used; OnActivityResult and
        /// Edited_img_to_save read its QuestionId to attach new media to that question, and do
        /// nothing when it is null.
        /// </summary>
        private AuditQuestionsCellViewModel questionCellViewModel;
        protected BottomSheetFragment<FilterOption, SYDALIX.Views.Audit.SortItemViewHolder> UpdatetoWebDialogFragment;
        /// <summary>
        /// Reference-data upload failure saved by UpdateNorlaniaEntropyReference; CallSaveAudit
        /// shows it in place of the save result and then clears it.
        /// </summary>
        private ActionFindingError actionFindingError;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Initialize must run before LoadAuditDetail, which writes into the text views and
            // list view that Initialize looks up.
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.AuditDetail);
            Initialize();
            LoadAuditDetail();
            try
            {
                // Failures while setting the localised hint and labels are swallowed so that they
                // cannot stop the screen from opening.
                LoadDefaultString();
            }
            catch (Exception)
            {
            }

            
        }


        /// <summary>
        /// Method will help to load all hard coded strings used here
        /// </summary>
        private void LoadDefaultString()
        {
            ((TextView)SearchText).Hint = DisplayStrings.Search.Placeholder.Localised();
            // Localised Cancel label on the search bar and the progress label prefix, which ends
            // in ": " so the status text reads after it.
            CancelSearch.Text = DisplayStrings.Common.Cancel.Localised();
            Status.Text = DisplayStrings.Audit.ProgressStatus.Localised() + ": ";


        }
        protected override void OnStart()
        {
            base.OnStart();

            try
            {
                // Registers this activity with CameraEdit each time the screen becomes visible.
                CameraEdit.addListener(this);
                // Clears the preview and questionnaire screens' static view models when coming
                // back to this screen, so a later visit to them starts from a freshly assigned
                // model.
                AuditPreviewActivity.ViewModel = null;
                AuditQuestionnaireActivity.ViewModel = null;

                // Recomputes progress when returning from another screen; the callback redraws the
                // progress bar and the list so answered counts stay current.
                if (ViewModel != null)
                    ViewModel.UpdateProgress(() =>
                    {
                        SetProgress();
                        listAdapter.NotifyDataSetChanged();
                    });
            }
            catch (Exception)
            {
            }
        }

        #region UI Configuration
        private void Initialize()
        {
            // Adds the base activity's loading overlay to the body layout; ShowLoading and
            // HideLoading elsewhere toggle this view.
            FindViewById<RelativeLayout>(Resource.Id.body).AddView(Loader, Parameters);

            TitleBarView = FindViewById<View>(Resource.Id.TitleLayout);
            SearchBarView = FindViewById<View>(Resource.Id.SearchLayout);

            Status = FindViewById<TextView>(Resource.Id.AuditStatusText);
            StatusView = FindViewById<View>(Resource.Id.statusView);
            View segment = FindViewById<View>(Resource.Id.SegmentStrip);

            AuditDetails = FindViewById<Button>(Resource.Id.AuditDetails);
            ProgressView = FindViewById<SeekBar>(Resource.Id.ProgressView);
            SubmitPreview = FindViewById<Button>(Resource.Id.SubmitEntropy);
            UpdateEntropy = FindViewById<Button>(Resource.Id.UpdateEntroy);

            Media = segment.FindViewById<TextView>(Resource.Id.MediaCount);
            TitleTextView = FindViewById<TextView>(Resource.Id.TitleText);
            Action = segment.FindViewById<TextView>(Resource.Id.ActionCount);
            PercentComplete = FindViewById<TextView>(Resource.Id.ProgressText);
            Findings = segment.FindViewById<TextView>(Resource.Id.FindingCount);
            AnsweredQuestion = FindViewById<TextView>(Resource.Id.NoOfQuestionsAnswered);

            SearchText = SearchBarView.FindViewById<EditText>(Resource.Id.SearchText);
            CancelSearch = SearchBarView.FindViewById<TextView>(Resource.Id.CancelBtn);

            Attachment = segment.FindViewById<TextView>(Resource.Id.AttachmentCount);
            ImageButton MicSearch = (ImageButton)SearchBarView.FindViewById(Resource.Id.btn_mic);
            ImageButton BackBtn = (ImageButton)FindViewById(Resource.Id.NavigationBar_btnBack);
            ImageButton SearchBtn = (ImageButton)FindViewById(Resource.Id.btnSearch);

            ExpandableListRecycler = FindViewById<ExpandableListView>(Resource.Id.ExpandableListView);

            LinearLayout mediaLayout = segment.FindViewById<LinearLayout>(Resource.Id.SegmentMedia);
            LinearLayout ActionsLayout = segment.FindViewById<LinearLayout>(Resource.Id.SegmentActions);
            LinearLayout findingsLayout = segment.FindViewById<LinearLayout>(Resource.Id.SegmentFindings);
            LinearLayout attachmentLayout = segment.FindViewById<LinearLayout>(Resource.Id.SegmentAttachments);

            // Button labels are localised here, while the search hint and status label are set
            // later in LoadDefaultString.
            AuditDetails.Text = DisplayStrings.AuditDetailsSection.AuditDetails.Localised();
            SubmitPreview.Text = DisplayStrings.Audit.PreviewAndSubmit.Localised();
            UpdateEntropy.Text = DisplayStrings.Audit.SaveAsDraft.Localised();
            BackBtn.SetImageResource(Resource.Drawable.Btn_Back);

            // Hooks voice search to the mic button; OnActivityResult case 10 appends recognised
            // speech to the search text.
            StartRecording(MicSearch);

            mediaLayout.Click += MediaLayout_Click;
            ActionsLayout.Click += ActionsLayout_Click;
            findingsLayout.Click += FindingsLayout_Click;
            attachmentLayout.Click += AttachmentLayout_Click;
            BackBtn.Click += BackButton_Click;
            CancelSearch.Click += CancelSearch_Click;
            AuditDetails.Click += AuditDetails_Click;
            SearchBtn.Click += SearchButton_Click;
            SubmitPreview.Click += SubmitPreview_Click;
            UpdateEntropy.Click += UpdateEntropy_Click;
            SearchText.FocusChange += SearchText_FocusChange;
            SearchText.TextChanged += SearchText_TextChanged;
            // SearchAction consumes the keyboard's editor actions so that pressing Search only
            // hides the keyboard.
            SearchText.SetOnEditorActionListener(new SearchAction(this));
            BackBtn.ContentDescription = "btnBack";


            // Save-as-draft needs the network, so offline it is faded to 20% opacity and disabled;
            // Current_ConnectivityChanged keeps this state current afterwards.
            if (!CrossConnectivity.Current.IsConnected)
            {
                UpdateEntropy.Alpha = 0.2f;
                UpdateEntropy.Enabled = false;
            }
            else
            {
                UpdateEntropy.Alpha = 1f;
                UpdateEntropy.Enabled = true;
            } 

            // The handler is removed again in OnDestroy; without that, the shared connectivity
            // instance would keep calling into this activity after it is destroyed.
            CrossConnectivity.Current.ConnectivityChanged += Current_ConnectivityChanged;
    }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            CrossConnectivity.Current.ConnectivityChanged -= Current_ConnectivityChanged;
        }

        /// <summary>
        /// Applies the same enable/fade rule as Initialize whenever connectivity changes;
        /// exceptions are swallowed.
        /// </summary>
        private void Current_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            try
            {
                if (!e.IsConnected)
                {
                    UpdateEntropy.Alpha = 0.2f;
                    UpdateEntropy.Enabled = false;
                }
                else
                {
                    UpdateEntropy.Alpha = 1f;
                    UpdateEntropy.Enabled = true;
                }
            }
            catch (Exception)
            {
            }


        }

        /// <summary>
        /// Last step of the upload chain started by UpdateNorlaniaEntropy: saves the audit and
        /// reports the outcome. A stored reference-data error takes precedence over the save
        /// result. Otherwise a null error list means success, and a non-empty list is joined into
        /// numbered lines, e.g. errors "A" and "B" become "1. A\n2. B".
        /// </summary>
        private void CallSaveAudit()
        {
            ViewModel.SaveAudit(ViewModel.AuditID().ToString(), errorList =>
            {
                RunOnUiThread(() =>
                {
                    // The loader is hidden on the UI thread before any dialog is shown.
                    HideLoading();

                });
                if (actionFindingError != null)
                {
                    CommonFunctionality.alertDialog(actionFindingError.GetErrorTitle(), this, actionFindingError.GetDisplayError());
                    // Cleared here so the error is reported only once and a later save starts
                    // without it.
                    this.actionFindingError = null;
                    listAdapter.NotifyDataSetChanged();
                }
                else
                {
                    if (errorList == null)
                    {
                        CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Success.Localised(), DisplayStrings.Common.SavedSuccessfully.Localised(), null, null, true);
                        listAdapter.NotifyDataSetChanged();
                    }
                    else
                    {
                        string message = "";
                        for (int i = 0; i < errorList.Count; i++)
                        {
                            message += (i + 1).ToString() + ". " + errorList[i].Message;
                            if (i < errorList.Count - 1)
                            {
                                message += "\n";
                            }
                        }

                        CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Error.Localised(), message, () => { }, null, false);
                    }
                }
            });
        }

        /// <summary>
        /// Hooks this activity up as the view model's delegate and navigation target, refreshes the
        /// header, and attaches a new list adapter. It also runs again after a download succeeds
        /// and from RefreshAuditDetailViewModel. Without a view model the later lines throw, the
        /// exception is swallowed, and the list stays empty.
        /// </summary>
        private void LoadAuditDetail()
        {
            try
            {
                if (ViewModel != null)
                {
                    ViewModel.Delegate = this;

                    TitleTextView.Text = ViewModel.Title;
                    ViewModel.GoToQuestions = GoToQuestions;
                    ViewModel.GoToAuditAssociations = GoToAuditAssociations;
                }

                SetStatus();
                SetProgress();
                TitleTextView.Text = ViewModel.Title;
                // The adapter gets the view model's data source directly, so later filtering only
                // needs NotifyDataSetChanged or SearchChild to redraw.
                listAdapter = new ExpandableListAdapter(ExpandableListRecycler, BaseContext, ViewModel.Datasource, SelectedQuestion, ViewModel);
                listAdapter.SubItemTapped = SubItemTapped;
                listAdapter.BottomItemSelected = BottomBar;
                listAdapter.InfoTapped = InfoTapped;
                ExpandableListRecycler.SetAdapter(listAdapter);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Only Complete and Closed set a status background; any other status leaves the current
        /// background unchanged. The four segment counters show the counts from the attachment cell
        /// model, and OnResume and the reference screen's callback call this again so the counts
        /// follow changes made elsewhere.
        /// </summary>
        void SetStatus()
        {
            try
            {
                switch (ViewModel.AuditProgressCellViewModel.EStatus)
                {
                    case AuditStatus.Complete:
                        this.StatusView.SetBackgroundResource(Resource.Drawable.CompleteStatus);
                        break;
                    case AuditStatus.Closed:
                        this.StatusView.SetBackgroundResource(Resource.Drawable.ClosedStatus);
                        break;
                    default:
                        break;
                }

                Media.Text = ViewModel.AuditAttachmentCellViewModel.CameraCount.ToString();
                Action.Text = ViewModel.AuditAttachmentCellViewModel.ActionCount.ToString();
                Attachment.Text = ViewModel.AuditAttachmentCellViewModel.AttachmentCount.ToString();
                Findings.Text = ViewModel.AuditAttachmentCellViewModel.FindingsCount.ToString();
            }
            catch (Exception)
            {
            }
            
            
        }

        /// <summary>
        /// Progress is a fraction scaled to the 0–100 seek bar and truncated by the int cast, e.g.
        /// 0.375 becomes 37; a negative value hides the bar.
        /// </summary>
        void SetProgress()
        {
            AnsweredQuestion.Text = ViewModel.AuditProgressCellViewModel.OutOfText;
            ProgressView.Progress = (int)(ViewModel.AuditProgressCellViewModel.Progress * 100);

            if (ViewModel.AuditProgressCellViewModel.Progress < 0)
            {
                ProgressView.Visibility = ViewStates.Gone;
            }
            else
            {
                ProgressView.Visibility = ViewStates.Visible;
            }
            PercentComplete.Text = ViewModel.AuditProgressCellViewModel.ProgressText;
        }

        /// <summary>
        /// Shows recent searches only when the trimmed search text is empty and the view model has
        /// at least one stored entry; typing any text removes the fragment. The fragment instance
        /// is created once and reused, and each call commits an Add transaction into
        /// content_fragment.
        /// </summary>
        void ShowRecentSearch()
        {
            try
            {
                if (SearchText.Text.Trim().Length == 0)
                {
                    if (ViewModel?.RecentSearchViewModelObj?.RowCount > 0)
                    {
                        if (RecentSearchFragment == null)
                        {
                            RecentSearchFragment = RecentSearchFragment.NewInstance(ViewModel?.RecentSearchViewModelObj, ShowResultForRecentSearchTap);
                        }

                        SupportFragmentManager.BeginTransaction()
                            .Add(Resource.Id.content_fragment, RecentSearchFragment).Commit();
                    }
                    else
                        RemoveSearchFragment();
                }
                else
                {
                    RemoveSearchFragment();
                }
            }
            catch (Exception)
            {
            }
          
        }

        private void ServiceErrorOccured(string message)
        {

        }
        #endregion

        /// <summary>
        /// Assigned as the view model's GoToAuditAssociations callback. It builds the associations
        /// page model with the audit id as record id, passes it through the target's static
        /// ViewModel property, and sends the title, audit id and tag as extras.
        /// </summary>
        private void GoToAuditAssociations(List<AuditDatafield> auditDatafieldList)
        {
            try
            {
                AuditAssociationsPageViewModel viewModel = new AuditAssociationsPageViewModel(auditDatafieldList, DetailsType.Audit, ViewModel.VersionItemId);
                viewModel.RecordId = ViewModel.AuditID().ToString();
                AuditAssociationPageActivity.ViewModel = null;
                AuditAssociationPageActivity.ViewModel = viewModel;
                var intent = new Intent(this, typeof(AuditAssociationPageActivity));
                intent.PutExtra("Title", ViewModel.Title);
                intent.PutExtra("AuditID", ViewModel.AuditID().ToString() ?? "");
                intent.PutExtra("Tag", ViewModel.DetailResponse?.Tag);
                StartActivity(intent);
            }
            catch (Exception)
            {
            }
          
        }

        /// <summary>
        /// Passes the gallery model as a JSON extra together with the file size limit. The static
        /// ImageCarousal callback routes each newly added item to UpdateMediaAttachment, and the
        /// result returns under MEDIA_ADDED.
        /// </summary>
        private void DisplayMediaGalleryView(List<AuditDetailAttachments> images, int questionID, int actionFindingID, ScreenType screenType, bool isActionSheet)
        {

            var viewModel = new GalleryViewModel(ViewModel.AuditID(), questionID, actionFindingID, images, screenType, GalleryMediaOpType.Editable, isActionSheet);

            var intent = new Intent(this, typeof(GalleryGridLayout));
            intent.PutExtra("GalleryViewModel", JsonConvert.SerializeObject(viewModel));
            intent.PutExtra("filemaxsize", ViewModel.GetFileSizeLimitInBytes);
            GalleryGridLayout.ImageCarousal = UpdateMediaAttachment;


            this.StartActivityForResult(intent, MEDIA_ADDED);
        }


        /// <summary>
        /// Assigned as the view model's GoToQuestions callback. Non-blank search text is first kept
        /// as a recent search, and the questionnaire gets both the detail model and the chosen
        /// questions model and is told to scroll to the question.
        /// </summary>
        private void GoToQuestions(AuditQuestionsViewModel viewModel)
        {
            //Save search text temporarily to recent search
            if (SearchText.Text.Trim() != "")
            {
                ViewModel.RecentSearchViewModelObj.SaveToRecentSearch(SearchText.Text);
            }
            AuditQuestionnaireActivity.DetailViewModel = ViewModel;
            AuditQuestionnaireActivity.ViewModel = null;
            AuditQuestionnaireActivity.ViewModel = viewModel;
            AuditQuestionnaireActivity.ShouldSrollToQuestion = true;
            var intent = new Intent(this, typeof(AuditQuestionnaireActivity));
            intent.PutExtra("filemaxsize", ViewModel.GetFileSizeLimitInBytes);
            StartActivity(intent);
        }

        private void SelectedQuestion(int groupPosition, int childPosition, int id)
        {
        }

        /// <summary>
        /// Uses the same traversal as SubItemTapped but returns the tapped question's cell model
        /// instead of navigating. A subheader is indexed by childPosition into its subsections, and
        /// a nested subheader always takes its first entry. Headers, unknown types, failed casts
        /// and out-of-range indexes all end in null, because exceptions inside the section case are
        /// swallowed.
        /// </summary>
        private AuditQuestionsCellViewModel SelectedBottomItem(int groupPosition, int childPosition, int subGroupChild)
        {

            AuditBaseItem datasourceItem = ViewModel.Datasource[groupPosition];
            AuditItemType itemType = datasourceItem.Type;
            switch (itemType)
            {
                case AuditItemType.Section:

                    AuditBaseItem childItem;
                    try
                    {
                        childItem = (datasourceItem as AuditSectionItem).SectionDisplayDatasource[childPosition];
                        switch (childItem.Type)
                        {
                            case AuditItemType.Question:

                                var questionItem = childItem as AuditQuestionItem;
                                return questionItem.GetQuestionsCellViewModel();

                            case AuditItemType.Subheader:

                                AuditSubsectionItem subsectionItem = childItem as AuditSubsectionItem;
                                {
                                    var subsections = ViewModel.SubSections(subsectionItem.ViewModel, subsectionItem); var selectedItem = subsections[childPosition];
                                    var question = (selectedItem as AuditQuestionItem).GetQuestionsCellViewModel();
                                    return question;
                                }

                            case AuditItemType.NestedSubheader:

                                AuditSubsectionItem subsectionItem2 = childItem as AuditSubsectionItem;
                                {
                                    var subsections = ViewModel.SubSections(subsectionItem2.ViewModel, subsectionItem2); var selectedItem = subsections[0];
                                    var question = (selectedItem as AuditQuestionItem).GetQuestionsCellViewModel();
                                    return question;
                                }

                            default:
                                break;
                        }
                    }
                    catch (Exception)
                    {
                    }
                    break;
                case AuditItemType.AuditHeader:

                    break;
                case AuditItemType.Header:

                    break;

            }
            return null;
        }

        /// <summary>
        /// Option 0 and 1 match the order of the strings built in BottomBar (gallery, then camera).
        /// The request code passed with the permissions is what OnRequestPermissionsResult uses to
        /// call FetchGallery or MediaCapture.
        /// </summary>
        private void SelectedAction(int option)
        {
            switch (option)
            {
                case 0:
                    RequestPermissions(new string[] { Android.Manifest.Permission.ReadExternalStorage }, 0);
                    break;
                case 1:
                    RequestPermissions(new string[] { Android.Manifest.Permission.Camera, Android.Manifest.Permission.WriteExternalStorage, Android.Manifest.Permission.CaptureVideoOutput }, 1);
                    break;
                default:
                    break;
            }
        }

        private void BackButton_Click(object sender, EventArgs e)
        {
            HideKeyBoard(sender, e);
            this.Finish();
        }

        /// <summary>
        /// Save-as-draft flow. After the one-second debounce it stops with an alert if mandatory
        /// fields are missing. Otherwise it fetches the remote last-update details and lets
        /// CheckOptionsConditions decide: 0 shows the no-local-updates message, a negative value
        /// asks for confirmation and uploads, a positive value offers the choice between download
        /// and save to remote.
        /// </summary>
        private void UpdateEntropy_Click(object sender, EventArgs e)
        {
            long currentClickTime = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
            if ((currentClickTime - mLastClickTime) < CLICK_TIME_INTERVAL)
                return;
            mLastClickTime = currentClickTime;

            RunOnUiThread(() =>
            {
                ShowLoading();
            });

            // A non-null message lists the missing mandatory fields and cancels the save before
            // any network call.
            var message = ViewModel.CheckIfMandatoryFieldsFilled();
            if (message != null)
            {
                RunOnUiThread(() =>
                {
                    HideLoading();
                });

                CommonFunctionality.alertDialogShow(this, DisplayStrings.Login.Failure.Localised(), message, null, null, true);
                return;
            }

            ViewModel.GetRecordLastUpdateDetails(ViewModel.AuditID(), null, (isSucces, errorList, errorModel) =>
            {
                if (errorList == null)
                {
                    // CheckOptionsConditions returns -1 when the stored record cannot be read, so
                    // that case also leads to the confirmation path.
                    int compareResult = CheckOptionsConditions();

                    if (compareResult == 0)
                    {
                        // The loader stays visible until the user dismisses this dialog, whose
                        // callback hides it.
                        CommonFunctionality.alertDialogShow(this, null, DisplayStrings.OfflineSync.NoLocalUpdates.Localised(), () =>
                        {
                            RunOnUiThread(() =>
                            {
                                HideLoading();
                            });

                        }, null, false);
                    }
                    else if (compareResult < 0)
                    {
                        ShowConfirmation();
                    }
                    else if (compareResult > 0)
                    {
                        ViewModel.GetChooseActionViewModel();
                        ViewModel.UpdateChooseActiontitle(DisplayStrings.OfflineSync.RemoteChooseOption.Localised());
                        ShowOptionsWebUpdates(DisplayStrings.OfflineSync.RemoteChooseOption.Localised(), ViewModel.AuditID());
                        RunOnUiThread(() =>
                        {
                            HideLoading();
                        });
                    }
                }
                else
                {
                    // Only the first entry of the error list is shown.
                    CommonFunctionality.alertDialogWithOkButtonShow(this, DisplayStrings.Common.Error.Localised(), errorList[0], () =>
                    {
                        RunOnUiThread(() =>
                        {
                            HideLoading();
                        });
                    });
                }
            });
        }


        /// <summary>
        /// Get result value for the options
        /// </summary>
        /// <returns></returns>
        private int getres()
        {
            // Returns the StatusCode of the first selected option, which ShowOptionsWebUpdates
            // sets to 1 for download and 2 for save to remote, and enables Apply as it does so; it
            // returns 0 when nothing is selected.
            foreach (var item in filtersSectionList1.Filters)
            {
                if (item.IsSelected == true)
                {
                    UpdatetoWebDialogFragment.EnableApply(true, "");
                    return item.StatusCode;
                }

            }
            return 0;
        }

        /// <summary>
        /// Set as the bottom sheet's ApplyChanges action. Code 1 downloads the audit stored in
        /// internalId and reloads the screen on success. Code 2 uploads saved reference data and,
        /// only if that succeeds, saves the audit through the static SavingAudit; any save error is
        /// reported as a generic server connection error. Code 0 does nothing.
        /// </summary>
        private async void ApplyUpdateToWebFilter()
        {
            var res = getres();
            
            if (res == 1)
            {
                ShowLoading();

                DownloadAudit(internalId, null, success =>
                {

                    RunOnUiThread(() =>
                    {
                        HideLoading();
                    });
                    if (success)
                    {
                        // LoadAuditDetail rebuilds the adapter from the current view model after
                        // the download.
                        LoadAuditDetail();
                        listAdapter.NotifyDataSetChanged();
                        CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Success.Localised(), DisplayStrings.Common.DownloadSuccessfully.Localised(), null, null, true);
                    }
                });

            }
            else if (res == 2)
            {
                ShowLoading();
                await LocalDataManager.UploadSavedReferenceDataAsync(ViewModel.AuditID(), actionFindingError =>
                {
                    if (!actionFindingError.isSuccess)
                    {
                        HideLoading();
                        CommonFunctionality.alertDialog(actionFindingError.GetErrorTitle(), this, actionFindingError.GetDisplayError());
                    }
                    else
                    {
                        AuditDetailViewModel.SavingAudit(internalId.ToString(), errorlist =>
                        {
                            RunOnUiThread(() =>
                            {
                                HideLoading();
                            });

                            if (errorlist == null)
                            {
                                CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Success.Localised(), DisplayStrings.Common.SavedSuccessfully.Localised(), null, null, true);
                            }
                            else
                            {
                                CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Error.Localised(), DisplayStrings.Common.ServerConnectionError.Localised(), null, null, true);
                            }

                        });
                    }
                });
            }
        }

        private void ApplyStatusChange(FilterOperationType operationType, List<FilterOption> filterKeywords)
        {


        }


        /// <summary>
        /// Radio-button behaviour: the option whose Name matches the tapped item is selected and
        /// every other option is cleared, then Apply is enabled and the list redrawn.
        /// </summary>
        void SelectedUpdateToWeb(FilterOption arg1, ListAdapterClickEventArgs arg2)
        {
            foreach (var item in filtersSectionList1.Filters)
            {

                if (item.Name == arg1.Name)
                {
                    item.IsSelected = true;
                    UpdatetoWebDialogFragment.EnableApply(true, "");

                }
                else
                {
                    item.IsSelected = false;
                }

            }
            UpdatetoWebDialogFragment.Adapter.NotifyDataSetChanged();

        }

        /// <summary>
        /// Builds a radio-style filter model and a bottom sheet with Continue and Cancel buttons
        /// over the given options. Apply starts disabled, drawn in the primary colour, and is
        /// enabled once an option is selected through SelectedUpdateToWeb or DoneEnable. Confirming
        /// runs ApplyUpdateToWebFilter.
        /// </summary>
        public void showSyncBottomSheet(List<FiltersSectionList> Filtersection, string title, List<FilterOption> Filters, bool web = true)
        {
            this.filterViewModel2 = null;
                filterViewModel2 = new FilterViewModel(FilterDataType.AlphaNumerical, FilterOperationType.AndOr, new List<FilterOption>(), Filtersection);

            this.filterViewModel2.IsRadioButtonViewEnabled = true;

            this.filterViewModel2.DialogTile = title;

            this.filterViewModel2.ApplyFilterDelegate = ApplyStatusChange;
            UpdatetoWebDialogFragment = null;
            // A new fragment is created on every call, so each sheet starts with its own adapter
            // and Apply state.
            UpdatetoWebDialogFragment = new BottomSheetFragment<FilterOption, SYDALIX.Views.Audit.SortItemViewHolder>(Filters, Resource.Layout.LayoutCustomSortView, "", DisplayStrings.Common.NORLANIAContinue.Localised(), DisplayStrings.Common.Cancel.Localised(), 1, true, title);
            this.UpdatetoWebDialogFragment.ApplyChanges = ApplyUpdateToWebFilter;
            this.UpdatetoWebDialogFragment.Adapter = new ListAdapter<FilterOption, SYDALIX.Views.Audit.SortItemViewHolder>(Filters, (item, holder) =>
            {
                holder.SetData(item, false, DoneEnable);
            }, Resource.Layout.SortItemCell, SelectedUpdateToWeb);



            UpdatetoWebDialogFragment.Show(SupportFragmentManager, UpdatetoWebDialogFragment.Tag);
            UpdatetoWebDialogFragment.EnableApply(false, Utility.Helper.GetColorString(this, Resource.Color.newColorPrimary));



        }

        /// <summary>
        /// Called from the option view holder; enables Apply when any option in filtersSectionList1
        /// is selected and disables it otherwise.
        /// </summary>
        private void DoneEnable(bool obj)
        {
            try
            {
                bool itemenable = false;
                foreach (var item in filtersSectionList1.Filters)
                {
                    if (item.IsSelected == true)
                    {
                        itemenable = true;
                        break;
                    }
                }
                if (itemenable)
                {
                    UpdatetoWebDialogFragment.EnableApply(true, "");
                }
                else
                {
                    UpdatetoWebDialogFragment.EnableApply(false, Utility.Helper.GetColorString(this, Resource.Color.newColorPrimary));
                }
            }
            catch (Exception)
            {
            }


        }

        /// <summary>
        /// Stores the audit id for ApplyUpdateToWebFilter and builds the two options, with download
        /// (code 1) listed before save to remote (code 2).
        /// </summary>
        private void ShowOptionsWebUpdates(string title, int minternalId)
        {
            internalId = minternalId;


            FilterOption itemWeb = new FilterOption(DisplayStrings.OfflineSync.SaveToRemote.Localised(), 2);
            FilterOption itemLocal = new FilterOption(DisplayStrings.OfflineSync.DownloadFromRemote.Localised(), 1);


            // The adapter's list and filtersSectionList1.Filters are two separate lists holding
            // the same FilterOption objects, so selections made through the section list show up
            // in the adapter.
            List<FilterOption> Filters = new List<FilterOption>() { itemLocal, itemWeb };




            filtersSectionList1 = new FiltersSectionList();
            filtersSectionList1.Filters = new List<FilterOption>() { itemLocal, itemWeb };
            List<FiltersSectionList> FilterSections = new List<FiltersSectionList>() { filtersSectionList1 };

            this.showSyncBottomSheet(FilterSections, title, Filters);
        }

        /// <summary>
        /// Calls completion before showing any error. A no-content error is shown from the error
        /// model, and any other failure from the error list.
        /// </summary>
        public void DownloadAudit(int auditId, ProgressChangedHandler progressChanged, Action<bool> completion)
        {
            AuditNetworkModel.GetAuditDetail(auditId.ToString(), progressChanged, (success, errorList, errorModel) =>
            {
                if (errorList == null)
                {
                    completion(true);
                }
                else
                {
                    completion(false);

                    if (errorModel != null && errorModel.IsNoContentError())
                    {
                        BaseActivity.ShowResponseWithoutTitle(this, errorModel, true);
                    }
                    else
                    {
                        BaseActivity.ShowResponseWithoutTitle(this, errorList, false);
                    }
                }
            });
        }

        /// <summary>
        /// Reads the locally stored audit response by its database tag and compares the mobile
        /// update time, the remote last-updated time and the last download time. Any exception,
        /// such as a missing stored record, gives -1.
        /// </summary>
        public virtual int CheckOptionsConditions()
        {
            

            try
            {
                AuditDetailResponse response =
                RealmManager.GetObject<AuditDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(ViewModel.AuditID()));

                return String_Extension.CompareModifiedRecordDateWithUpdateDate((response.AuditModel.MobileUpdatedDateTime), response.AuditModel.DetailLastUpdated.RecordLastUpdated.LastUpdatedDateTime, response.AuditModel.LastDownloadedTime);
            }
            catch (Exception)
            {
            }
            return -1;
        }

        /// <summary>
        /// Hides the loader before asking; only a positive answer starts UpdateNorlaniaEntropy, and
        /// Cancel leaves everything unchanged.
        /// </summary>
        private void ShowConfirmation()
        {
            RunOnUiThread(() =>
            {
                HideLoading();
            });

            CommonFunctionality.alertDialogShowWithYesNo(this, DisplayStrings.Common.Confirm.Localised(), DisplayStrings.OfflineSync.SaveConfirmation.Localised(), DisplayStrings.Common.Ok.Localised(), DisplayStrings.Common.Cancel.Localised(), (res) =>
            {
                if (res)
                {
                    UpdateNorlaniaEntropy();
                }
            });
        }



        /// <summary>
        /// The preview gets a fresh preview model and this activity as its data source. It is
        /// started for SUBMIT_ENTROPY so that OnActivityResult case 1002 can pass the submit result
        /// back up and close this screen.
        /// </summary>
        private void SubmitPreview_Click(object sender, EventArgs e)
        {
            AuditPreviewActivity.ViewModel = null;
            AuditPreviewActivity.ViewModel = ViewModel.GetPreviewViewModel();
            AuditPreviewActivity.dataSource = this;
            var intent = new Intent(this, typeof(AuditPreviewActivity));

            intent.PutExtra("Title", ViewModel.Title);
            intent.PutExtra("AuditID", ViewModel.AuditID().ToString() ?? "");
            this.StartActivityForResult(intent, SUBMIT_ENTROPY);
        }

        /// <summary>
        /// Resets search: clears the text, swaps the search bar back for the title bar, removes
        /// recent searches, and filters with null so the adapter gets the full data source again.
        /// </summary>
        private void CancelSearch_Click(object sender, EventArgs e)
        {
            HideKeyBoard(sender, e);
            SearchText.Text = "";
            SearchBarView.Visibility = ViewStates.Gone;
            TitleBarView.Visibility = ViewStates.Visible;
            RemoveSearchFragment();
            listAdapter.SearchText = null;
            ViewModel.FilterSearchResults(null, () =>
            {
                listAdapter.SearchChild( ViewModel.Datasource);
            });

        }
       
        /// <summary>
        /// Requesting focus raises FocusChange, which shows recent searches while the box is empty.
        /// </summary>
        private void SearchButton_Click(object sender, EventArgs e)
        {
            SearchBarView.Visibility = ViewStates.Visible;
            TitleBarView.Visibility = ViewStates.Gone;
            SearchText.RequestFocus();
        }

        private void AuditDetails_Click(object sender, EventArgs e)
        {
            ViewModel.NavigateToAuditAssociationsPage();
        }



        /// <summary>
        /// The adapter receives the trimmed text, or null when blank, while the view model filters
        /// on the raw text. The adapter redraws from the filtered data source in the callback, and
        /// ShowRecentSearch then adds or removes the recent-search fragment depending on whether
        /// the box is empty.
        /// </summary>
        private void SearchText_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (listAdapter != null)
                    listAdapter.SearchText = SearchText.Text.Trim().Length == 0 ? null : SearchText.Text.Trim();

                if (ViewModel != null)
                {
                    ViewModel.FilterSearchResults(SearchText.Text, () =>
                    {
                        if (listAdapter != null)
                            listAdapter.SearchChild( ViewModel.Datasource);
                       
                    });

                    
                }
                ShowRecentSearch();
            }
            catch (Exception)
            {
            }
            
        }

        /// <summary>
        /// Focus shows recent searches; losing focus hides the keyboard.
        /// </summary>
        private void SearchText_FocusChange(object sender, View.FocusChangeEventArgs e)
        {
            if (e.HasFocus)
            {
                ShowRecentSearch();
            }
            else
            {
                HideKeyBoard(null, null);
            }
        }

        /// <summary>
        /// Question id 0 is used for the audit-wide attachment segment, whereas BottomBar passes
        /// subGroupChild as the question id.
        /// </summary>
        private void AttachmentLayout_Click(object sender, EventArgs e)
        {
            DisplayAttachmentsView(null, 0, 0, ScreenType.Attachment);
        }

        /// <summary>
        /// Fetches the references for the question id from the view model and opens the reference
        /// list through its static ViewModel property. The callback refreshes the segment counts,
        /// and the result comes back as case 5050.
        /// </summary>
        private void DisplayAttachmentsView(List<AuditDetailAttachments> attachments, int questionID, int actionFindingID, ScreenType screenType)
        {
           
            try
            {
                List<object> refobject = ViewModel.GetAttachments(questionID);

                

                AuditReferenceModel viewModel = new AuditReferenceModel(ViewModel.GetFileSizeLimitInBytes, refobject, ViewModel.DetailResponse.AuditModel.InternalId ?? 0, questionID, false, () =>
                {
                    SetStatus();
                }, ViewModel);
                
                Intent intent = new Intent(this, typeof(ReferenceListActivity));
                ReferenceListActivity.ViewModel = null;
                ReferenceListActivity.ViewModel = viewModel;
                this.StartActivityForResult(intent, SelectedReference);
            }
            catch (Exception)
            {
            }
          
          
        }

        /// <summary>
        /// The findings and actions segments open a new audit-level item (question id 0) using the
        /// audit model's VersionItemId.
        /// </summary>
        private void FindingsLayout_Click(object sender, EventArgs e)
        {
            HideKeyBoard(sender, e);
            PushToActionFindingsScreen(ActionFindingType.Finding, DisplayStrings.Audit.Findings.Localised(), SegementedType.Single, 0, ViewModel.DetailResponse.AuditModel.VersionItemId);
        }

        private void ActionsLayout_Click(object sender, EventArgs e)
        {
            HideKeyBoard(sender, e);
            PushToActionFindingsScreen(ActionFindingType.Action, DisplayStrings.Audit.Actions.Localised(), SegementedType.Single, 0, ViewModel.DetailResponse.AuditModel.VersionItemId);
        }

        /// <summary>
        /// Opens the gallery with all media attachments across the audit, in action-sheet mode.
        /// </summary>
        public void MediaLayout_Click(object sender, EventArgs e)
        {
            HideKeyBoard(sender, e);
            var attachments = ViewModel.AllMediaAttachments();
            DisplayMediaGalleryView(attachments, 0, 0, ScreenType.Attachment, true);
        }

        /// <summary>
        /// Creates an action/finding model with a draft item and opens ActionsDetailsEdit for
        /// actions and FindingsDetailsEdit for any other type. The screen starts only when a draft
        /// was actually created. RecordTypeVisible is true only when a default finding is supplied,
        /// and the content type is sent as its int value under both type keys.
        /// </summary>
        private void PushToActionFindingsScreen(ActionFindingType type, string title, SegementedType segmentType, int questionID,int VersionItemId, AuditDefaultFinding defaultFinding = null)
        {
            var auditDetailModel = ViewModel.DetailResponse.AuditModel;
            var actionFindingsViewModel = new ActionFindingsViewModel(type, segmentType, auditDetailModel, questionID, 0, defaultFinding);
            actionFindingsViewModel.SetDrafActionFinding(0);
            if (type == ActionFindingType.Action)
            {
                ActionsDetailsEdit.ViewModel = null;
                ActionsDetailsEdit.ViewModel = actionFindingsViewModel;
                try
                {
                    Intent intent = new Intent(this, typeof(ActionsDetailsEdit));
                    intent.PutExtra("Title", title);
                    ActionFindingType ct = type == ActionFindingType.Action ? ActionFindingType.Action : ActionFindingType.Finding;
                    intent.PutExtra("ContentType", (int)ct);
                    intent.PutExtra("ChildContentType", (int)ct);
                    intent.PutExtra("VersionItemId", (int)VersionItemId);
                    intent.PutExtra("OpType", 1);
                    intent.PutExtra("RecordTypeVisible", defaultFinding == null ? false : true);
                    if (actionFindingsViewModel.DrafActionFinding != null)
                        StartActivity(intent);
                }
                catch (Exception)
                {
                }
            }
            else
            {
                FindingsDetailsEdit.ViewModel = null;
                FindingsDetailsEdit.ViewModel = actionFindingsViewModel;
                try
                {
                    Intent intent = new Intent(this, typeof(FindingsDetailsEdit));
                    intent.PutExtra("Title", title);
                    ActionFindingType ct = type == ActionFindingType.Action ? ActionFindingType.Action : ActionFindingType.Finding;
                    intent.PutExtra("ContentType", (int)ct);
                    intent.PutExtra("ChildContentType", (int)ct);
                    intent.PutExtra("VersionItemId", VersionItemId);
                    intent.PutExtra("OpType", 1);
                    intent.PutExtra("RecordTypeVisible", defaultFinding == null ? false : true);
                    if (actionFindingsViewModel.DrafActionFinding != null)
                        StartActivity(intent);
                }
                catch (Exception)
                {
                }
            }
          
        }


        #region AuditDetailViewModelDelegate
        public void MediaAttachmentCall()
        {
          
        }

       /// <summary>
       /// Group positions index ViewModel.Datasource; inside a section, child positions index
       /// SectionDisplayDatasource. A question child opens directly, a subheader picks its
       /// subsection entry by childPosition, and a nested subheader always opens its first entry.
       /// The audit header opens the associations page, while a plain header does nothing.
       /// </summary>
       public void SubItemTapped(int groupPosition, int childPosition, int subGroupChild)
        {
            AuditBaseItem datasourceItem = ViewModel.Datasource[groupPosition];
            AuditItemType itemType = datasourceItem.Type;
            switch (itemType)
            {
                case AuditItemType.Section:

                    AuditBaseItem childItem = (datasourceItem as AuditSectionItem).SectionDisplayDatasource[childPosition];
                    switch (childItem.Type)
                    {
                        case AuditItemType.Question:

                            var questionItem = childItem as AuditQuestionItem;
                            ViewModel.NavigateToQuestionsPage(groupPosition, questionItem.Question);
                            break;

                        case AuditItemType.Subheader:

                            AuditSubsectionItem subsectionItem = childItem as AuditSubsectionItem;
                            {
                                List<AuditBaseItem> subsections = ViewModel.SubSections(subsectionItem.ViewModel, subsectionItem); var selectedItem = subsections[childPosition];
                                ViewModel.NavigateToQuestionsPage(groupPosition, (selectedItem as AuditQuestionItem).Question);
                            }
                            break;

                        case AuditItemType.NestedSubheader:

                            AuditSubsectionItem subsectionItem2 = childItem as AuditSubsectionItem;
                            {
                                List<AuditBaseItem> subsections = ViewModel.SubSections(subsectionItem2.ViewModel, subsectionItem2); var selectedItem = subsections[0];
                                ViewModel.NavigateToQuestionsPage(groupPosition, (selectedItem as AuditQuestionItem).Question);
                            }
                            break;

                        default:
                            break;
                    }
                    break;
                case AuditItemType.AuditHeader:

                    ViewModel.NavigateToAuditAssociationsPage();
                    break;
                case AuditItemType.Header:

                    break;

            }
        }

       /// <summary>
       /// Handles the buttons under each question, where subGroupChild is passed as the question
       /// id. Media asks gallery or camera, then resolves the question cell before requesting
       /// permissions. Actions open a new action for that question with VersionItemId 0. Findings
       /// use the decision-tree layout when the question has an assigned default finding.
       /// </summary>
       public void BottomBar(BottomItem item, int groupPosition, int childPosition, int subGroupChild)
        {
            switch (item)
            {
                case BottomItem.MediaReference:

                    string[] strings = { DisplayStrings.Gallery.ChooseFromGallery.Localised(), DisplayStrings.Gallery.OpenCamera.Localised() };
                    CommonFunctionality.ShowAlertListDialog(this, strings, "", delegate (object senderAlert, DialogClickEventArgs args)
                    {
                        // The question is resolved only after an option is chosen, and permissions
                        // are requested only when it resolves, so later media results know which
                        // question to attach to.
                        questionCellViewModel = SelectedBottomItem(groupPosition, childPosition, subGroupChild);
                        if (questionCellViewModel != null)
                            SelectedAction(args.Which);

                    });
                    
                    break;

                case BottomItem.ActionReference:

                    PushToActionFindingsScreen(ActionFindingType.Action, DisplayStrings.Audit.Actions.Localised(), SegementedType.Single, subGroupChild, 0);
                    break;

                case BottomItem.FindingsReference:

                    {
                        AuditDefaultFinding defaultFinding = ViewModel.GetAssignedDefaultFinding(subGroupChild);
                        PushToActionFindingsScreen(ActionFindingType.Finding, DisplayStrings.Audit.Findings.Localised(), (defaultFinding != null ? SegementedType.DecisionTree : SegementedType.Single), subGroupChild, 0, defaultFinding);
                    }
                    break;

                case BottomItem.AttachmentReference:
                    DisplayAttachmentsView(null, subGroupChild, 0, ScreenType.Attachment);
                    break;


                case BottomItem.SystemReference:
                    break;
                case BottomItem.ItemTextChanged:
                    break;
                default:
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Method will called when return back to question list screne
        /// Update process status
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            // Segment counts are refreshed on every resume so changes made in child screens show
            // up.
            if (ViewModel != null) {
                SetStatus();
            }




            
        }



        public void SectionTapped(AuditSectionHeaderCellViewModel viewModel)
        {
            ViewModel.SectionTapped(viewModel);
        }

      
        /// <summary>
        /// Opens the info page only when the element has guidance or notes; the info model is
        /// passed both through the static property and as a JSON extra.
        /// </summary>
        public void InfoTapped(AuditElement section)
        {          
            if (section.Guidance != null || section.Notes != null)
            {
                SYDALIX.Controller.InfoActivity.InfoPageActivity.ViewModel = null;

                InfoPageViewModel InfoViewModel = new InfoPageViewModel(section);
                SYDALIX.Controller.InfoActivity.InfoPageActivity.ViewModel = InfoViewModel;

                var intent2 = new Intent(this, typeof(SYDALIX.Controller.InfoActivity.InfoPageActivity));
                intent2.PutExtra("Title", section.Title.Length > 0 ? section.Title : "");
                intent2.PutExtra("InfoPageViewModel", JsonConvert.SerializeObject(InfoViewModel).ToString());
                StartActivity(intent2);
            }
        }

        public void ReloadTableView(int itemIndex, int section)
        {

        }

        /// <summary>
        /// Only detaches the fragment; the instance is kept so ShowRecentSearch can add it again.
        /// </summary>
        public void RemoveSearchFragment()
        {
            try
            {
                if (RecentSearchFragment != null)
                {
                    SupportFragmentManager.BeginTransaction()
                   .Remove(RecentSearchFragment).Commit();
                }
            }
            catch (Exception)
            {
            }
           
        }

        /// <summary>
        /// Gallery callback: adds the new media to the view model and redraws the list.
        /// </summary>
        public void UpdateMediaAttachment(AuditDetailAttachments mediaAttachment)
        {
            //Add this image to Media attachment model and reload gallery
            ViewModel.AddMedia(mediaAttachment);
            listAdapter.NotifyDataSetChanged();
        }

        /// <summary>
        /// Filters with the tapped recent search and redraws the list, without putting that text
        /// into the search box.
        /// </summary>
        public void ShowResultForRecentSearchTap(string text)
        {
            try
            {
                ViewModel?.FilterSearchResults(text?.Trim(), listAdapter.NotifyDataSetChanged);
                RemoveSearchFragment();
            }
            catch (Exception)
            {
            }
           
        }


        /// <summary>
        /// Opens the image carousel for the given media, tied to the audit's internal id (0 when
        /// missing) and the question. OfflineSaveAction is subscribed to the carousel's static
        /// offlineSaveAction event so saves made there update the audit's mobile update time.
        /// </summary>
        public void DisplayImageViewer(List<AuditDetailAttachments> dataArray,int questionID, int actionFindingID)
        {
            ImageCarousalActivity.ViewModel = null;

            int internalId = ViewModel.DetailResponse.AuditModel.InternalId ?? 0;
            var viewModel = new ImageViewerViewModel(dataArray, ImageAccessType.ActionSheetMedia, ScreenType.Attachment, internalId, questionID, actionFindingID);
            viewModel.ImageViewerDelegate = this;

            var intent = new Intent(this, typeof(ImageCarousalActivity));
            ImageCarousalActivity.ViewModel = viewModel;
            ImageCarousalActivity.offlineSaveAction += OfflineSaveAction;
            StartActivity(intent);
            
        }

        public void OfflineSaveAction(bool savedOffline)
        {
            ViewModel.UpdateMobileUpdatedDateTime();
        }


        /// <summary>
        /// Re-encodes the bitmap as JPEG at quality 100 and returns the bytes.
        /// </summary>
        public byte[] Displayeditedimg(Android.Graphics.Bitmap bitmap, int position, bool isEditNewImage, bool isVideo = false)
        {
            MemoryStream stream = new MemoryStream();
            bitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, stream);

            byte[] bitmapData = stream.ToArray();
            return bitmapData;
        }

        /// <summary>
        /// Handles an image returned by CameraEdit. Only new images are processed: the stream is
        /// decoded and re-encoded, and turned into an attachment whose Url is the original image
        /// path. The viewer opens only for a question chosen earlier. PopView runs in every case,
        /// including for edits of existing images.
        /// </summary>
        public void Edited_img_to_save(Stream stream, Intent intent, CameraEdit cameraEdit)
        {
            bool isEditNewImage = intent.GetBooleanExtra("NewImage", false);
            if (isEditNewImage)
            {
                if (stream != null)
                {
                    Bitmap bitmap = BitmapFactory.DecodeStream(stream);

                    var byteArrr = Displayeditedimg(bitmap, intent.GetIntExtra("Position", 0), isEditNewImage, false);
                    var attachment = GalleryViewModel.GetImageListFromByteArray(byteArrr);
                    attachment.First().Url = intent.GetStringExtra("imagePath");

                    if (questionCellViewModel != null)
                        RunOnUiThread(() =>
                        {
                            DisplayImageViewer(attachment, questionCellViewModel.QuestionId, 0);
                        });
                }
            }
            cameraEdit.PopView();
        }

        /// <summary>
        /// Dispatches returns from child screens by request code: 10 speech search, 1001 camera
        /// capture, 1002 preview, 2001 gallery, 1111 media picker, 5050 reference list. Any
        /// exception thrown while handling a result is swallowed.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            GalleryViewModel galleryViewModel;
            try
            {
                switch (requestCode)
                {
                    case 10:

                        if (resultCode == Result.Ok)
                        {
                            try
                            {
                                IList<string> matches = data.GetStringArrayListExtra(RecognizerIntent.ExtraResults);
                                if (matches.Count != 0)
                                {
                                    // Speech is appended to the existing text without a separator
                                    // and capped at 1000 characters, e.g. 990 existing plus 20
                                    // recognised gives 1010, cut back to 1000.
                                    string textInput = SearchText.Text + matches[0];
                                    // limit textInput to 1000 letters
                                    if (textInput.Length > 1000)
                                        textInput = textInput.Substring(0, 1000);

                                    // set text to searchBox
                                    SearchText.Text = textInput;
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                        break;

                    case 1001:
                        if (resultCode == Result.Ok)
                        {
                            long fileMaxSize = ViewModel.GetFileSizeLimitInBytes;
                            // A returned Uri is a picked or recorded video. The break statements
                            // here leave the whole switch, so the photo branch below runs only
                            // when data or its Uri is null.
                            if (data != null && data.Data != null)
                            {
                                Android.Net.Uri uri = data.Data;


                                try
                                {
                                    bool fileSizeExceed = false;
                                    string Exceedmessagereturned = FileSizeHelper.IsFileSizeExceeded(new Java.IO.File(FileUtils.getPath(this, uri)), fileMaxSize);
                                  
                                    if (!string.IsNullOrEmpty(Exceedmessagereturned))
                                    {
                                        fileSizeExceed = true;
                                    }
                                    if (fileSizeExceed)
                                    {
                                        CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Warning.Localised(), Exceedmessagereturned, null, null, true);
                                    }
                                    else if (questionCellViewModel != null)
                                    {
                                       
                                        DisplayImageViewer(GalleryViewModel.videoThumbnail(this, uri, true), questionCellViewModel.QuestionId, 0);
                                    }
                                    break;
                                }
                                catch (Exception)
                                {
                                    break;
                                }
                            }
                            try
                            {
                                bool fileSizeExceed = false;
                                // Photo case: the file at currentPhotoPath is size-checked and,
                                // when within the limit, opened in CameraEdit as a new image,
                                // which later reaches Edited_img_to_save.
                                string Exceedmessagereturned = FileSizeHelper.IsFileSizeExceeded(new Java.IO.File(currentPhotoPath), fileMaxSize);

                                if (!string.IsNullOrEmpty(Exceedmessagereturned))
                                {
                                    fileSizeExceed = true;
                                }
                                if (fileSizeExceed)
                                {
                                    CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Warning.Localised(), Exceedmessagereturned, null, null, true);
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
                        break;
                    // Whenever data comes back, it is passed up with Result.Ok and this screen
                    // closes, so the caller receives the preview's submit outcome.
                    case 1002:

                        if (data != null)
                        {
                            SetResult(Result.Ok, data);
                            Finish();
                        }
                       
                        break;
                    case 2001:

                        // Media changed in the gallery while offline counts as an offline save and
                        // updates the mobile update time.
                        if (!CrossConnectivity.Current.IsConnected)
                            OfflineSaveAction(true);

                        break;

                    // Picked media is size-checked first; within the limit it is collected by a
                    // temporary gallery model and shown in the viewer for the selected question,
                    // and a null question cell just fails inside the swallowed catch.
                    case 1111:  //Get image from gallery
                        if (resultCode == Result.Ok)
                        {
                            if (data != null)
                            {
                                string Exceedmessagereturned = "";
                                try
                                {
                                    Exceedmessagereturned =  SYDALIX.Utility.FileSizeHelper.checkIfFileSizeisMoreThanLimit(ViewModel.GetFileSizeLimitInBytes, data, this);

                                }
                                catch (Exception)
                                {
                                }
                                if (!string.IsNullOrEmpty(Exceedmessagereturned))
                                {
                                    CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Warning.Localised(), Exceedmessagereturned, null, null, true);
                                }
                                else
                                {
                                    var Selectedimage = new List<AuditDetailAttachments>();
                                    galleryViewModel = new GalleryViewModel(ViewModel.AuditID(), 0, 0, Selectedimage, ScreenType.Attachment, GalleryMediaOpType.Editable, false);
                                    galleryViewModel.GetSelectedMediaFromGallery(this.BaseContext, data,
                                        () =>
                                        {
                                            try
                                            {
                                                DisplayImageViewer(galleryViewModel.GetUserSelectedMedia(), questionCellViewModel.QuestionId, 0);
                                            }
                                            catch (Exception)
                                            {
                                            }


                                        });
                                }
                            }
                        }
                        break;
                    case 5050:
                        if (resultCode == Result.Ok)
                        {
                            // A new reference marks the audit as changed on the device, and being
                            // offline also records an offline save.
                            if (data.GetBooleanExtra("referanceAdded", false))
                                ViewModel.UpdateMobileUpdatedDateTime();
                            if (!CrossConnectivity.Current.IsConnected)
                                OfflineSaveAction(true);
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
        /// Upload chain: saved attachments are uploaded first, then UpdateNorlaniaEntropyReference
        /// uploads reference data, then CallSaveAudit saves the audit. An audit id of 0 or being
        /// offline stops the chain with the loader hidden. Any earlier reference error is cleared
        /// before starting.
        /// </summary>
        public void UpdateNorlaniaEntropy()
        {
            RunOnUiThread(() =>
            {
                ShowLoading();
            });

            actionFindingError = null;

            int auditId = ViewModel.AuditID();
            if (auditId == 0)
            {
                RunOnUiThread(() =>
                {
                    HideLoading();
                });
                return;
            }

            if (CrossConnectivity.Current.IsConnected)
            {
                // An attachment upload failure is shown, but the chain still continues to the
                // reference data upload.
                AuditReferenceModel.UploadSavedAttachmentsData(Android.App.Application.Context.GetExternalFilesDir(null).ToString(), auditId, ViewModel, (isSuccess, refrenceErrorMessage) =>
                {
                    if (!isSuccess)
                    {
                        CommonFunctionality.alertDialogShow(this, null, refrenceErrorMessage, null, null, true);
                    }

                    UpdateNorlaniaEntropyReference();
                });
            }
            else
            {
                RunOnUiThread(() =>
                {
                    HideLoading();
                });
            }
        }

        /// <summary>
        /// A failed reference upload is stored rather than shown, so CallSaveAudit, which always
        /// runs next, reports it in place of the save result.
        /// </summary>
        public async void UpdateNorlaniaEntropyReference()
        {
            await LocalDataManager.UploadSavedReferenceDataAsync(ViewModel.AuditID(), actionFindingError =>
            {
                if (!actionFindingError.isSuccess)
                {
                    this.actionFindingError = actionFindingError;
                }
                CallSaveAudit();
            });
        }

        /// <summary>
        /// Uploads saved attachments only, for the given id or the current audit when it is 0, then
        /// refreshes remote details and segment counts; offline it only hides the loader.
        /// </summary>
        public virtual void UpdateReferenceOnly(bool withPhotos, int internalId = 0)
        {
            int auditId = internalId != 0 ? internalId : ViewModel.AuditID();
            if (auditId == 0)
            {
                return;
            }
            ShowLoading();
            if (CrossConnectivity.Current.IsConnected)
            {

                AuditReferenceModel.UploadSavedAttachmentsData(Android.App.Application.Context.GetExternalFilesDir(null).ToString(), auditId, ViewModel, (isSuccess, refrenceErrorMessage) =>
                {
                    if (!isSuccess)
                    {
                        CommonFunctionality.alertDialogShow(this, null, refrenceErrorMessage, null, null, true);
                    }
                    GetReciprocalReferences();
                    SetStatus();
                });
            }
            else
            {
                HideLoading();
            }
        }
        /// <summary>
        /// Closes the screen directly, without any base class back handling.
        /// </summary>
        public override void OnBackPressed()
        {
            this.Finish();
        }

        #region RecipIcalAPI
        /// <summary>
        /// Online it reloads the record's last-update details and redraws the list, showing any
        /// error list; offline it only hides the loader.
        /// </summary>
        public virtual void GetReciprocalReferences()
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                ShowLoading();
                ViewModel.GetRecordLastUpdateDetails(ViewModel.AuditID(), null, (isSucces, errorList, errorModel) =>
                {
                    HideLoading();


                    if (errorList == null)
                    {
                        listAdapter.NotifyDataSetChanged();
                    }
                    else
                    {
                        BaseActivity.ShowResponseError(this, errorList);
                    }
                });


            }
            else
            {
                RunOnUiThread(() =>
                {
                    HideLoading();
                });
            }


        }

        #endregion

        /// <summary>
        /// Dispatches on the request code set in SelectedAction: 0 opens the gallery, 1 starts
        /// capture.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            if (requestCode == 0)
            {
                FetchGallery(false);
            }
            else if (requestCode == 1)
            {
                MediaCapture();
            }
        }
        
        /// <summary>
        /// Editor listener for the search box; it holds the activity only to reach the input method
        /// service.
        /// </summary>
        public class SearchAction : Java.Lang.Object, TextView.IOnEditorActionListener
        {
            AuditDetailsActivity auditDetailsActivity;
            public SearchAction(AuditDetailsActivity auditDetailsActivity)
            {
                this.auditDetailsActivity = auditDetailsActivity;
            }

            public void DisposeObject()
            {
                this.Dispose();
            }
            public bool OnEditorAction(TextView v, [GeneratedEnum] Android.Views.InputMethods.ImeAction actionId, KeyEvent e)
            {
                // On Search the keyboard is hidden and the key is consumed; a failure, such as no
                // focused view, is swallowed.
                if (actionId == Android.Views.InputMethods.ImeAction.Search)
                {
                    try
                    {
                        ((Android.Views.InputMethods.InputMethodManager)auditDetailsActivity.GetSystemService(Context.InputMethodService)).HideSoftInputFromWindow(auditDetailsActivity.CurrentFocus.WindowToken, Android.Views.InputMethods.HideSoftInputFlags.NotAlways);
                    }
                    catch (Exception)
                    {
                    }
                    // Overriding shortcut for enter search key.

                    return true;
                }
                // Return true if you have consumed the action, else false.
                return true;
            }
        }

        /// <summary>
        /// Exposes the shared static view model to callers that hold this activity through its
        /// interfaces.
        /// </summary>
        public AlteRix.AuditDetailViewModel GetAuditDetailViewModel()
        {
            return ViewModel;
        }

        /// <summary>
        /// Rebuilds the static view model from the locally stored audit response and reloads the
        /// screen; when no record is stored it keeps the current model.
        /// </summary>
        public void RefreshAuditDetailViewModel()
        {
            AuditDetailResponse dataModel =
       RealmManager.GetObject<AuditDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(ViewModel.AuditID()));


            if (dataModel == null)
                return;

            ViewModel = new AuditDetailViewModel(dataModel);
            LoadAuditDetail();
            listAdapter.NotifyDataSetChanged();

          
        }
    }

}
