/*
 * Shows a read-only preview of one audit (title, location, dates, status, completion ring and a
 * list of sections) and lets the user submit it. The static ViewModel and dataSource must be
 * assigned before the activity starts, because Initialize reads ViewModel at once. Submitting runs
 * as a chain of callbacks: check mandatory fields and connectivity, fetch the record's last-update
 * details, and compare the local copy with the server's. Depending on that comparison it submits
 * directly, asks for confirmation, or opens a bottom sheet offering to download the server copy or
 * upload the local one. Uploading sends saved attachments, then saved reference data, then the
 * audit itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using AndroidX.RecyclerView.Widget;
using Android.Text;
using Android.Views;
using Android.Widget;
using SYDALIX;
using SYDALIX.Controller.BaseActivity;
using SYDALIX.Controller.Findings;
using SYDALIX.ReusableListAdapter;
using SYDALIX.Utility;
using SYDALIX.Views.Audit;
using AlteRix;
using AlteRix.Services;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;

namespace SYDALIX.Controller.Audit
{
    [Activity(Label = "AuditPreviewActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class AuditPreviewActivity : BaseActivity.BaseActivity
    {
        /// <summary>
        /// Static so the caller can hand over the view model before starting the activity.
        /// RefreshViewModel replaces it in place.
        /// </summary>
        public static AuditPreviewViewModel ViewModel;

        /// <summary>
        /// Static source that RefreshViewModel and CallSubmitAPI read from; it is accessed with ?.
        /// so it may be unset.
        /// </summary>
        public static AuditPreviewViewDataSource dataSource;

        /// <summary>
        /// Raw "AuditID" intent extra. It is forwarded to the associations page and parsed as an
        /// integer when looking up stored action/finding data.
        /// </summary>
        string AuditID = "";


        View StatusView;
        Button SubmitAudit;
        ProgressBar CircularProgress;
        TextView AuditTitle, PercentComplete, Status,
        AuditState, NavigationTitle;
        TextView Location, Started, Ended, AuditBy, ReadMore;
        ListAdapter<object, AuditPreviewViewHolder> ListAdapter;
        RecyclerView ListRecycler;
        /// <summary>
        /// Bottom sheet that offers the remote-download or local-upload choice. showSyncBottomSheet
        /// rebuilds it each time it is shown.
        /// </summary>
        protected BottomSheetFragment<FilterOption, SortItemViewHolder> UpdatetoWebDialogFragment;
        protected FilterViewModel filterViewModel2;
        /// <summary>
        /// Static, so its value is shared by every instance of this activity.
        /// </summary>
        static int internalId;
        /// <summary>
        /// Holds the same FilterOption instances as the sheet's adapter list, so selection flags
        /// set through either list are visible through the other.
        /// </summary>
        FiltersSectionList filtersSectionList1;


        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Create your application here
            SetContentView(Resource.Layout.activity_audit_preview);
            // Initialize must run before LoadData, because LoadData uses ListRecycler, which
            // Initialize looks up.
            Initialize();
            LoadData();
            // The subscription is on a process-wide object, so OnDestroy removes it to stop a
            // destroyed activity from receiving events.
            CrossConnectivity.Current.ConnectivityChanged += Current_ConnectivityChanged;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Remove connection-changes observer
            CrossConnectivity.Current.ConnectivityChanged -= Current_ConnectivityChanged;
        }

        void Initialize()
        {
            RelativeLayout loaderRelative = FindViewById<RelativeLayout>(Resource.Id.rl_LoadingMain);
            // Loader and Parameters come from the base activity; the overlay is attached here so
            // ShowLoading/HideLoading have a host view.
            loaderRelative.AddView(Loader, Parameters);

            RelativeLayout NavigationLayout = FindViewById<RelativeLayout>(Resource.Id.rl_toolbar_subtitle); ;

            Status = FindViewById<TextView>(Resource.Id.tv_status);
            AuditState = FindViewById<TextView>(Resource.Id.tv_auditstate);
            StatusView = FindViewById<View>(Resource.Id.v2);
            Location = FindViewById<TextView>(Resource.Id.tv_location);
            Started = FindViewById<TextView>(Resource.Id.tv_started);
            Ended = FindViewById<TextView>(Resource.Id.tv_ended);
            AuditBy = FindViewById<TextView>(Resource.Id.tv_auditby);
            ReadMore = FindViewById<TextView>(Resource.Id.tv_readmore);
            AuditTitle = FindViewById<TextView>(Resource.Id.tv_title);
            SubmitAudit = FindViewById<Button>(Resource.Id.btn_submit);
            CircularProgress = FindViewById<ProgressBar>(Resource.Id.progressbar);
            ListRecycler = FindViewById<RecyclerView>(Resource.Id.rv_listrecyclerview);
            NavigationTitle = NavigationLayout.FindViewById<TextView>(Resource.Id.tv_toolbar_sub);
            PercentComplete = FindViewById<TextView>(Resource.Id.tv_percentcomplete);
            ImageButton BackImageButton = (ImageButton)NavigationLayout.FindViewById(Resource.Id.ib_back);
            ImageButton ShareImageButton = (ImageButton)NavigationLayout.FindViewById(Resource.Id.ib_share);
            BackImageButton.SetImageResource(Resource.Drawable.BackArrow);
            ShareImageButton.Visibility = ViewStates.Invisible;

            AuditID = Intent.GetStringExtra("AuditID");

            BackImageButton.Click += BackButton_Click;
            ReadMore.Click += ReadMore_Click;
            // Gives the view model a way to open the questionnaire screen through this activity.
            ViewModel.GoToQuestions = GoToQuestions;
            SetupSubmitButton();
            SetupLabel();
            SetupStatusView();
            PercentComplete.Text = ViewModel.CompletedPercentage;
            // The completion fraction is scaled to a percentage for the progress ring, e.g. 0.75
            // becomes 75; the cast truncates any remainder.
            CircularProgress.Progress = (int)(ViewModel.CompletedFraction * 100);
            Status.Text = $"{DisplayStrings.Audit.ProgressStatus.Localised()}:";
            BackImageButton.ContentDescription = "btnBack";
        }
        /// <summary>
        /// A lost connection always disables submit. A regained connection re-runs the full
        /// completion-and-connectivity check rather than simply enabling the button.
        /// </summary>
        void Current_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            if (!e.IsConnected)
            {
                EnableSubmit(false);
                return;
            }
            SetupSubmitButton();

        }

        /// <summary>
        /// Dims the button to 20% opacity when disabled, so the state is visible regardless of the
        /// background color set by SetupSubmitButton.
        /// </summary>
        private void EnableSubmit(bool isEnabled)
        {
            SubmitAudit.Enabled = isEnabled;
            SubmitAudit.Alpha = isEnabled ? 1 : 0.2f;

        }

        /// <summary>
        /// The first call creates the layout manager and the adapter over ViewModel.Datasource.
        /// Later calls only notify the existing adapter, which works only while
        /// ViewModel.Datasource is still the same list.
        /// </summary>
        void LoadData()
        {
            if (ListAdapter == null)
            {
                LinearLayoutManager linearLayoutManager = new LinearLayoutManager(this, LinearLayoutManager.Vertical, false);
                ListRecycler.SetLayoutManager(linearLayoutManager);
                ListAdapter = new ListAdapter<object, AuditPreviewViewHolder>(ViewModel.Datasource, (obj, holder) =>
                    {
                        holder.SetData(obj, ViewModel);
                    }, Resource.Layout.cell_auditpreview, SelectedItem);
                ListRecycler.SetAdapter(ListAdapter);
            }
            else
            {
                ListAdapter.NotifyDataSetChanged();
            }
        }

        /// <summary>
        /// Pulls a fresh preview view model from dataSource. If dataSource is unset, returns null,
        /// or throws, the old view model stays and the UI is left untouched.
        /// </summary>
        public void RefreshViewModel()
        {
            try
            {
                var refreshedViewModel = dataSource?.GetAuditDetailViewModel()?.GetPreviewViewModel();
                if (refreshedViewModel == null) return;
                ViewModel = refreshedViewModel;
            }
            catch(Exception ex)
            {
                return;
            }
            
            PercentComplete.Text = ViewModel.CompletedPercentage;
            CircularProgress.Progress = (int)(ViewModel.CompletedFraction * 100);
            // Clearing the adapter makes LoadData build a new one bound to the new view model's
            // Datasource, instead of notifying an adapter that still holds the old list.
            ListAdapter = null;
            LoadData();
            SetupSubmitButton();
            SetupLabel();
            SetupStatusView();
        }



        void SetupLabel()
        {
            NavigationTitle.Text = DisplayStrings.Audit.ReportPreview.Localised().Trim();
            AuditTitle.Text = ViewModel.AuditName;
            Location.Text = ViewModel.Location();
            Started.Text = ViewModel.StartedOn();
            Ended.Text = ViewModel.EndedOn();
            AuditBy.Text = ViewModel.CreatedBy();
            ReadMore.Text = DisplayStrings.Common.ReadMore.Localised();
        }

        void SetupStatusView()
        {
            // Status() gives a pair: Item1 selects the badge color (orange for Unfinished, green
            // otherwise) and Item2 is the text shown. A null pair leaves the badge unchanged.
            var data = ViewModel.Status();
            if (data == null) return;

            if (data.Item1 == AuditStatus.Unfinished)
            {
                StatusView.SetBackgroundResource(Resource.Drawable.roundButtonOrange);
            }
            else
            {
                StatusView.SetBackgroundResource(Resource.Drawable.roundButtonGreen);
            }
            AuditState.Text = data.Item2;
        }

        void SetupSubmitButton()
        {
            SubmitAudit.Text = DisplayStrings.Common.Submit.Localised();
            // Removing the handler first keeps exactly one subscription, because this method runs
            // from Initialize, on every reconnect and on every refresh.
            SubmitAudit.Click -= SubmitAudit_Click;
            SubmitAudit.Click += SubmitAudit_Click;

            // The cast truncates, so only a fraction of at least 1 counts as complete; 0.99
            // becomes 0 and keeps submit disabled. Being offline also disables it.
            var areFieldsComplete = (int)ViewModel.ProgressCalc.CompletionFraction == 1 && CrossConnectivity.Current.IsConnected;
            SubmitAudit.Enabled = areFieldsComplete;
            SubmitAudit.SetBackgroundColor(areFieldsComplete ? Helper.GetColor(this, Resource.Color.color_primarydark)
              : Helper.GetColor(this, Resource.Color.color_seconday));
            EnableSubmit(areFieldsComplete);
        }

        /// <summary>
        /// Last step of the upload chain. The callback receives either an error list or a success
        /// message; the loader is hidden through RunOnUiThread so this works whichever thread calls
        /// back.
        /// </summary>
        void SubmitPreview()
        {
            RunOnUiThread(() =>
            {
                ShowLoading();
            });
            try
            {
                ViewModel.SubmitAudit((errorList, successMessage) =>
                {
                    RunOnUiThread(() =>
                    {
                        HideLoading();
                    });
                    if (errorList == null)
                    {
                        // An empty or null success message falls back to the generic localized
                        // success text.
                        string message = string.IsNullOrEmpty(successMessage) ? DisplayStrings.Common.GenericSuccess.Localised() : successMessage;
                        CommonFunctionality.alertDialogWithOkButtonShow(this, "", message, () =>
                        {
                            // Setting the Ok result before Finish lets the calling screen tell
                            // that the audit was submitted.
                            NavigateToAuditListPageOnSubmit();
                            Finish();
                        });
                    }
                    else
                    {
                        String displayErrorMessage = "";

                        // Joins the errors into a numbered list, one per line, with no trailing
                        // newline. For example, two errors "A" and "B" give "1. A\n2. B".
                        for (var i = 0; i < errorList.Count; i++)
                        {
                            displayErrorMessage += (i + 1) + ". " + errorList[i].Message;
                            if (i < errorList.Count - 1)
                            {
                                displayErrorMessage += "\n";
                            }
                        }

                        // If any error has code "101", closing the dialog sets the Ok result, but
                        // the activity is not finished.
                        var isOnlineDateError = errorList.Any(item => item.Code == "101");
                        CommonFunctionality.alertDialogWithOkButtonShow(this, "", displayErrorMessage, () =>
                        {
                            if (isOnlineDateError)
                            {
                                NavigateToAuditListPageOnSubmit();
                            }
                        });
                    }
                });
            }
            catch (Exception ex)
            {
                RunOnUiThread(() =>
                {
                    HideLoading();
                });
            }
        }

        void NavigateToAuditListPageOnSubmit()
        {
            var resultIntent = new Intent();
            SetResult(Result.Ok, resultIntent);
        }

        /// <summary>
        /// Checks run in order: session timeout first, then mandatory fields, whose check returns
        /// an alert message or null. Submission starts only when both pass.
        /// </summary>
        private void SubmitAudit_Click(object sender, EventArgs e)
        {
            try
            {
                if (isSessionTimeOut)
                {
                    ShowAlert();
                    return;
                }
                var alert = ViewModel.CheckIfMandatoryFieldsFilled();
                if (alert != null)
                {

                    CommonFunctionality.alertDialogShow(this, DisplayStrings.Login.Failure.Localised(), alert, null, null, true, null, null);
                    return;
                }
                else
                {
                    Submit_Audit();
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Compares the stored audit's mobile-modified time with the server's last-updated time and
        /// the last download time. Submit_Audit treats 0, negative and positive results
        /// differently. A missing record or any exception returns -1, which sends the flow to the
        /// confirmation dialog.
        /// </summary>
        public int CheckOptionsConditions()
        {
            try
            {
                var dataResponse = RealmManager.GetObject<AuditDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(ViewModel.AuditID()));
                var result = dataResponse.AuditModel.MobileUpdatedDateTime.CompareModifiedRecordDateWithUpdateDate(dataResponse.AuditModel.DetailLastUpdated.RecordLastUpdated.LastUpdatedDateTime, dataResponse.AuditModel.LastDownloadedTime);
                return result;
            }
            catch(Exception ex)
            {

            }
            return -1;
        }


        private void Submit_Audit()
        {

            // When offline nothing happens, though the button is normally already disabled in that
            // state by SetupSubmitButton and the connectivity handler.
            if (CrossConnectivity.Current.IsConnected)
            {
                RunOnUiThread(() =>
                {
                    ShowLoading();
                });
                // The comparison runs only after the last-update details request finishes without
                // errors. Otherwise the loader is hidden and the errors are shown.
                ViewModel.GetRecordLastUpdateDetails(ViewModel.AuditID(), null, (isSuccess, errorList, errorModel) =>
                {
                    if (errorList == null)
                    {
                        var checkCondition = CheckOptionsConditions();
                        if (checkCondition == 0)
                        {
                            // CallSubmitAPI shows the loader again and hides it itself when any
                            // upload step fails.
                            CallSubmitAPI();

                        }
                        else if (checkCondition < 0)
                        {

                            RunOnUiThread(() =>
                            {
                                HideLoading();
                            });
                            ShowConfirmationAlert();
                            return;
                        }
                        else if (checkCondition > 0)
                        {
                            RunOnUiThread(() =>
                            {
                                HideLoading();
                            });
                            // Sets the title on the view model before the options sheet is built.
                            ViewModel.UpdateChooseActiontitle(DisplayStrings.OfflineSync.RemoteChooseOption.Localised());
                            ShowActions();
                            return;
                        }
                    }
                    else
                    {
                        RunOnUiThread(() =>
                        {
                            HideLoading();
                        });
                        ShowResponseError(this, errorList, null);
                    }
                });


            }

        }

        private void ShowActions()
        {

            ShowChooseOptionsView();
        }

        private void ShowChooseOptionsView()
        {
            ShowOptionsWebUpdates(DisplayStrings.OfflineSync.RemoteChooseOption.Localised(), internalId);
        }

        /// <summary>
        /// Builds two options, download from remote (passed 1) and save to remote (passed 2). The
        /// same two instances go into both the adapter list and filtersSectionList1, so selection
        /// state is shared.
        /// </summary>
        void ShowOptionsWebUpdates(string title, int minternalId)
        {
            internalId = minternalId;
            var localDownload = new FilterOption(DisplayStrings.OfflineSync.SaveToRemote.Localised(), 2);
            var remoteDownload = new FilterOption(DisplayStrings.OfflineSync.DownloadFromRemote.Localised(), 1);
            List<FilterOption> Filters = new List<FilterOption> { remoteDownload, localDownload };
            filtersSectionList1 = new FiltersSectionList
            {
                Filters = new List<FilterOption> { remoteDownload, localDownload }
            };
            List<FiltersSectionList> FilterSection = new List<FiltersSectionList> { filtersSectionList1 };
            showSyncBottomSheet(FilterSection, title, Filters);
        }

        void showSyncBottomSheet(List<FiltersSectionList> Filtersection, string title, List<FilterOption> Filters, bool web = true)
        {
            filterViewModel2 = null;
            // A fresh filter model configured as a single-choice radio list, carrying the dialog
            // title.
            filterViewModel2 = new FilterViewModel(FilterDataType.None, FilterOperationType.AND, new List<FilterOption>(), Filtersection);
            filterViewModel2.IsRadioButtonViewEnabled = true;
            filterViewModel2.DialogTile = title;
            filterViewModel2.ApplyFilterDelegate = ApplyStatusChange2;
            UpdatetoWebDialogFragment = null;
            UpdatetoWebDialogFragment = new BottomSheetFragment<FilterOption, Views.Audit.SortItemViewHolder>(Filters, Resource.Layout.bottomsheet_filterpopup, "", DisplayStrings.Common.NORLANIAContinue.Localised(), DisplayStrings.Common.Cancel.Localised(), (int)FilterOperationType.AND, true, title);
            // ApplyUpdateToWebFilter runs when the user confirms the sheet.
            UpdatetoWebDialogFragment.ApplyChanges = ApplyUpdateToWebFilter;
            UpdatetoWebDialogFragment.Adapter = new ListAdapter<FilterOption, SortItemViewHolder>(Filters, (item, holder) =>
            {
                holder.SetData(item, false, DoneEnable);

            }, Resource.Layout.cell_condition, SelectedUpdateToWeb);
            UpdatetoWebDialogFragment.Show(SupportFragmentManager, UpdatetoWebDialogFragment.Tag);
            // Apply starts disabled after showing and is enabled only once an option is selected,
            // through SelectedUpdateToWeb or DoneEnable.
            UpdatetoWebDialogFragment.EnableApply(false, "");
        }

        /// <summary>
        /// Ignores its argument and recomputes the Apply state from the shared option list: enabled
        /// if any option is selected. Any exception, such as the sheet not existing yet, is
        /// swallowed.
        /// </summary>
        private void DoneEnable(bool obj)
        {
            try
            {
                var selected = false;
                foreach (var item in filtersSectionList1.Filters)
                {
                    if (item.IsSelected)
                    {
                        selected =true;
                        break;
                    }
                }
                if (selected)
                {

                    UpdatetoWebDialogFragment.EnableApply(true, "");
                 }
                else{

                    UpdatetoWebDialogFragment.EnableApply(false, "");

                }

            }
            catch
            {
                
            }
        }

        /// <summary>
        /// Enforces single selection by matching on Name: the tapped option becomes selected and
        /// every other option is cleared. The adapter is then refreshed so the radio state redraws.
        /// </summary>
        private void SelectedUpdateToWeb(FilterOption arg1, ListAdapterClickEventArgs arg2)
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
        /// Returns the StatusCode of the first selected option, or 0 if none is selected, in which
        /// case the apply handler does nothing.
        /// </summary>
        int getres()
        {
            foreach (var item in filtersSectionList1.Filters)
            {
                if (item.IsSelected)
                {
                    UpdatetoWebDialogFragment.EnableApply(true, "");
                    return item.StatusCode;
                }
            }
            return 0;
        }

        void ApplyUpdateToWebFilter()
        {
            int selectindex = getres();
            // 1 re-downloads the audit from the server and refreshes this screen from the stored
            // copy; 2 uploads the local copy through CallSubmitAPI.
            if (selectindex == 1)
            {
                RunOnUiThread(() =>
                {
                    ShowLoading();
                });
                DownloadRecord(ViewModel.AuditID(), null, (success) =>
                {
                    RunOnUiThread(() =>
                    {
                        HideLoading();
                    });
                    if (!success)
                    {
                        return;
                    }
                    // The view models are refreshed only if a stored detail record exists for this
                    // audit after the download.
                    var checkDialog = RealmManager.GetObject<AuditDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(ViewModel.AuditID()));
                    if (checkDialog != null)
                    {
                        dataSource?.RefreshAuditDetailViewModel();
                        RefreshViewModel();
                    }
                });
            }
            else if (selectindex == 2)
            {
                ShowLoading();
                CallSubmitAPI();
            }

        }

        /// <summary>
        /// Completion is invoked before any error message is shown, so the caller's loader is
        /// hidden first. A no-content error is shown from the error model; other failures are shown
        /// from the error list.
        /// </summary>
        public virtual void DownloadRecord(int auditId, ProgressChangedHandler progressChanged, Action<bool> completion)
        {
            AuditNetworkModel.GetAuditDetail(auditId.ToString(), progressChanged, (isSuccess, errorList, errorModel) =>
            {
                if (errorList == null)
                {
                    // Corresponds to success response
                    completion?.Invoke(true);
                }
                else
                {
                    completion?.Invoke(false);
                    if (errorModel != null && errorModel.IsNoContentError())
                    {
                        ShowResponseWithoutTitle(this, errorModel, true, null);
                    }
                    else
                    {
                        ShowResponseWithoutTitle(this, errorList, false, null);
                    }
                }
            });

        }


        private void ApplyStatusChange2(FilterOperationType operationType, List<FilterOption> filterKeywords)
        {
        }

        /// <summary>
        /// Shown when the comparison result is negative. Only a "yes" answer proceeds to the upload
        /// chain; cancelling leaves the audit unsubmitted.
        /// </summary>
        private void ShowConfirmationAlert()
        {
            CommonFunctionality.alertDialogShowWithYesNo(this, DisplayStrings.Common.Confirm.Localised(), DisplayStrings.OfflineSync.SaveConfirmation.Localised(), DisplayStrings.Common.Ok.Localised(), DisplayStrings.Common.Cancel.Localised(),
                (res) =>
            {
                if (res)
                {

                    RunOnUiThread(() =>
                    {
                        ShowLoading();
                    });
                    CallSubmitAPI();
                }
            });
        }

        /// <summary>
        /// Upload chain: saved attachments from the app's external files directory first, then
        /// saved reference data, then SubmitPreview. Each failure hides the loader, shows its own
        /// error and stops the chain.
        /// </summary>
        async void CallSubmitAPI()
        {
            RunOnUiThread(() =>
            {
                ShowLoading();
            });
            try
            {
                // The attachment upload receives the current detail view model from dataSource,
                // which may be null if dataSource is unset.
                AuditReferenceModel.UploadSavedAttachmentsData(Application.Context.GetExternalFilesDir(null).ToString(), ViewModel.AuditID(), dataSource?.GetAuditDetailViewModel(), async (isSuccess, refrenceErrorMessage) =>
                {
                    if (!isSuccess)
                    {
                        HideLoading();
                        CommonFunctionality.alertDialogShow(this, null, refrenceErrorMessage, null, null, true, null, null);
                    }
                    else
                    {
                        await LocalDataManager.UploadSavedReferenceDataAsync(ViewModel.AuditID(), (actionFindingError) =>
                        {
                            if (!actionFindingError.isSuccess)
                            {
                                HideLoading();
                                CommonFunctionality.alertDialog(actionFindingError.GetErrorTitle(), this, actionFindingError.GetDisplayError());
                                return;
                            }
                            SubmitPreview();
                        });
                    }
                }, null);
            }
            catch (Exception ex)
            {
            }
        }

        private void ReadMore_Click(object sender, EventArgs e)
        {
            // The associations page gets its view model through a static field, cleared and then
            // set before the activity starts; the audit ID and name travel as extras.
            AuditAssociationsPageViewModel auditAssociationsPageViewModel = new AuditAssociationsPageViewModel(ViewModel.DataFieldsList(), DetailsType.Preview, ViewModel.VersionItemId);
            AuditAssociationPageActivity.ViewModel = null;
            AuditAssociationPageActivity.ViewModel = auditAssociationsPageViewModel;
            var AuditAssociationActivity = new Intent(this, typeof(AuditAssociationPageActivity));
            AuditAssociationActivity.PutExtra("AuditID", AuditID);
            AuditAssociationActivity.PutExtra("Title", ViewModel.AuditName);
            StartActivity(AuditAssociationActivity);
        }


        void BackButton_Click(object sender, EventArgs e)
        {
            OnBackPressed();
        }

        /// <summary>
        /// This method is used to handle events on list items
        /// </summary>
        void SelectedItem(object item, ListAdapterClickEventArgs args)
        {
            // Answered-question cells go to the questions page. Action-type cells dispatch on
            // PreviewType, and unknown types are ignored.
            if (item is AuditPreviewAnsweredCellViewModel)
            {
                ViewModel.NavigateToQuestionsPage();
            }
            else if (item is AuditPreviewActionsCellViewModel)
            {
                switch ((item as AuditPreviewActionsCellViewModel).PreviewType)
                {
                    case AuditPreviewCell.Findings:
                        FindingsTapped();
                        break;
                    case AuditPreviewCell.Actions:
                        ActionsTapped();
                        break;
                    case AuditPreviewCell.MediaAttachments:
                        MediaAttachmentsTapped();
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// This is the delegate assigned to ViewModel.GoToQuestions in Initialize. The
        /// questionnaire opens with "IsViewOnly" set to true, and its view model is passed through
        /// a static field.
        /// </summary>
        void GoToQuestions(AuditQuestionsViewModel viewModel)
        {
            try
            {
                AuditQuestionnaireActivity.ViewModel = null;
                AuditQuestionnaireActivity.ViewModel = viewModel;
                var intent = new Intent(this, typeof(AuditQuestionnaireActivity));

                intent.PutExtra("IsViewOnly", true);
                StartActivity(intent);
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Opens the list screen only for a non-empty list. ContentType carries the enum value, and
        /// the title depends on whether findings or actions were requested.
        /// </summary>
        void DisplayAllActionFindingsScreen(ActionFindingType type, List<AuditDetailActionFinding> list)
        {
            try
            {
                if (list.Count > 0)
                {
                    var intent = new Intent(this, typeof(ActionFindingsListActivity));
                    intent.PutExtra("ContentType", (int)type);
                    if (type == ActionFindingType.Findings)
                        intent.PutExtra("Title", DisplayStrings.AllActionFindings.AllFindings.Localised());
                    else
                        intent.PutExtra("Title", DisplayStrings.AllActionFindings.AllActions.Localised());

                    // Finds the stored audit that belongs to the logged-in user and whose
                    // InternalId equals the parsed AuditID. A non-numeric or missing AuditID makes
                    // ParseInt throw, and the catch means the screen simply does not open.
                    var update = RealmManager.GetList<AuditDetailResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName).Where(o => o.AuditModel.InternalId == Java.Lang.Integer.ParseInt(AuditID)).FirstOrDefault()?.AuditModel;
                    ActionFindingsListActivity.allActionFindingsViewModal = new AllActionFindingsViewModal(list, update, IsFrom.Audit);
                    StartActivity(intent);
                }
            }
            catch (Exception ex)
            {

            }
        }

        public void ActionsTapped()
        {
            var allList = ViewModel.Actions();
            DisplayAllActionFindingsScreen(ActionFindingType.Actions, allList);
        }

        public void FindingsTapped()
        {
            var allList = ViewModel.Findings();
            DisplayAllActionFindingsScreen(ActionFindingType.Findings, allList);
        }

        /// <summary>
        /// The gallery opens in view-only mode, with its view model serialized to JSON in an intent
        /// extra. An empty attachment list opens nothing.
        /// </summary>
        public void MediaAttachmentsTapped()
        {
            try
            {
                List<AuditDetailAttachments> allAttachments = ViewModel.MediaList();

                if (allAttachments.Count > 0)
                {
                    GalleryViewModel galleryViewModel = new GalleryViewModel(0, 0, 0, allAttachments, ScreenType.Audit, GalleryMediaOpType.ViewOnly, false);
                    var intent = new Intent(this, typeof(GalleryGridLayout));
                    intent.PutExtra("GalleryViewModel", JsonConvert.SerializeObject(galleryViewModel));
                    StartActivity(intent);
                }
            }
            catch (Exception ex)
            {
            }
        }

    }
}
