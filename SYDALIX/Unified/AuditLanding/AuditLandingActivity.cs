/*
 * Shows one locally stored audit as a list of sections and drives its "update" (upload local
 * edits) and "submit" flows against the server. OnCreate reads the audit id and title from the
 * intent, and Initilize wires the views. Initilize then builds the view model, fills the list from
 * Realm through the parameterless LoadAPI and runs CheckSubmitButton to decide whether Submit is
 * enabled. Both flows first compare the local record's LastUpdatedDateTime with the server's
 * AuditLastUpdated, then branch into dialogs that upload local data, reload from the server, or go
 * on to CallSubmitApi. The progress overlay in cShowProgressBar is shared by all these callbacks,
 * and each branch is responsible for hiding it. Successful submits delete the local record and
 * return to AuditListingActivity or open the payment section.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Android.Views;
using Android.Content.PM;
using SYDALIX.Controller.BaseActivity;
using AlteRix;
using AndroidX.RecyclerView.Widget;
using SYDALIX.ReusableListAdapter;
using System.Linq;
using System;
using Android.Text;
using AndroidX.Core.Text;
using Plugin.Connectivity;
using System.Collections.Generic;
using SYDALIX.Utility;
using AlteRix.Services;
using SYDALIX.UnifiedAudit.AuditListing;
using SYDALIX.Unified.AuditMasterActivity;

namespace SYDALIX.Unified.AuditLanding
{
    /// <summary>
    /// Registered with the launcher theme and locked to portrait orientation.
    /// </summary>
    [Activity(Label = "AuditLandingActivity", Theme = "@style/AppTheme.Launcher", ScreenOrientation = ScreenOrientation.Portrait)]

    public class AuditLandingActivity : BaseActivity
    {
        /// <summary>
        /// Set by the parameterless LoadAPI from Realm; CallPaymentScreen reads its Sections, so it
        /// is null there if nothing was stored for this id.
        /// </summary>
        private UnifiedAuditCreateResponse unifiedAuditModel;
        /// <summary>
        /// Replaced with a fresh instance for the same id whenever a timestamp check runs, so
        /// callbacks always work on a newly built view model.
        /// </summary>
        private UniFiedAuditCreateViewModel uniFiedAuditCreateViewModel;

        TextView auditDetailTitle,
                 statusLable,
                 statusTv;

        ProgressBar progress;

        RecyclerView recyclerView;
        RecyclerView.LayoutManager recyclerviewManager;
        ListAdapter<UnifiedAuditSections, AuditLandingViewHolder> adapter;

        LinearLayout buttomLayout, statusLL;

        Button updateSCMButton, submitButton;
        CShowProgress cShowProgressBar;
        /// <summary>
        /// Static, so it is shared by every instance of this activity; it holds the local record
        /// fetched just before each timestamp comparison.
        /// </summary>
        static UnifiedAuditCreateResponse unifiedAuditCreateResponse;
        /// <summary>
        /// Filled by the parameterless LoadAPI; if it stays null, CheckSubmitButton's Select
        /// throws, and the catch leaves IsAllCompleted false.
        /// </summary>
        IList<UnifiedAuditSections> sections;
        /// <summary>
        /// Overwritten in OnCreate by the "id" extra, which is null when the caller did not put
        /// one.
        /// </summary>
        string id = "";
        private string displayName;

        RelativeLayout audit_detail_backbutton;
        /// <summary>
        /// Static and shared by all instances; used here only to fetch the server's last-updated
        /// details for this audit.
        /// </summary>
        protected static UnifiedAuditListViewModel unifiedAuditListViewModel = new UnifiedAuditListViewModel();
        /// <summary>
        /// These three flags are written by CheckSubmitButton and read by the Submit rule: enable
        /// when all sections are complete, or when the certificate bypass is on and the business
        /// profile is complete.
        /// </summary>
        bool ByPassCertificate = false;
        bool IsAllCompleted = false;
        bool IsBusinessProfileCompleted = false;
        /// <summary>
        /// The layout must be set before Initilize looks up views, and id must be read before
        /// Initilize, because the view model is constructed with it.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_audit_landing);
            id = Intent.GetStringExtra("id");
            displayName = Intent.GetStringExtra("title");
            Initilize();
            StartSession();
        }
        /// <summary>
        /// Builds the launch intent with the "id" and "isCertificateRejected" extras; "title" is
        /// not set, so displayName stays null unless the caller adds it.
        /// </summary>
        public static Android.Content.Intent getIntent(Context context, string id, bool isCertificationRejected)
        {
            var intent = new Android.Content.Intent(context, typeof(AuditLandingActivity));
            intent.PutExtra("id", id);
            intent.PutExtra("isCertificateRejected", isCertificationRejected);
            return intent;
        }
        /// <summary>
        /// Looks up and wires every view, ties the Update button to connectivity, then loads the
        /// audit and applies the Submit rule once.
        /// </summary>
        void Initilize()
        {
            recyclerView = FindViewById<RecyclerView>(Resource.Id.audit_section);
            recyclerviewManager = new LinearLayoutManager(this);
            recyclerView.SetLayoutManager(recyclerviewManager);
            audit_detail_backbutton = (RelativeLayout)FindViewById(Resource.Id.audit_detail_backbutton);
            audit_detail_backbutton.Click += OnBackClick;
            auditDetailTitle = (TextView)FindViewById(Resource.Id.audit_detail_title);
            statusTv = (TextView)FindViewById(Resource.Id.status);
            statusLable = (TextView)FindViewById(Resource.Id.statusLable);
            progress = (ProgressBar)FindViewById(Resource.Id.progress);
            buttomLayout = (LinearLayout)FindViewById(Resource.Id.buttomLayout);
            statusLL = (LinearLayout)FindViewById(Resource.Id.statusLL);
            updateSCMButton = (Button)FindViewById(Resource.Id.updateSCM);
            submitButton = (Button)FindViewById(Resource.Id.submitButton);
            updateSCMButton.Click += UpdateSCMButtonClick;
            submitButton.Click += SubmitButtonClickAsync;
            // Submit starts disabled until completeness has been computed below.
            EnableSubmit(isEnabled: false);
            if (CrossConnectivity.Current.IsConnected)
            {
                EnableUpdateSCM(true);
            }
            else
            {
                EnableUpdateSCM(false);
            }
            // On each connectivity change the Update button follows the network state, and the
            // Submit rule is re-applied from the flags last computed by CheckSubmitButton.
            CrossConnectivity.Current.ConnectivityChanged += (sender, e) =>
            {
                if (e.IsConnected)
                {
                    EnableUpdateSCM(true);
                }
                else
                {
                    EnableUpdateSCM(false);
                }
                // Example: business profile complete with bypass on but Questions incomplete gives
                // IsAllCompleted false, yet Submit is still enabled through the second branch.
                if (IsAllCompleted)
                {
                    EnableSubmit(true);
                }
                else if (ByPassCertificate && IsBusinessProfileCompleted)
                {
                    EnableSubmit(true);
                }
                else
                {
                    EnableSubmit(false);
                }
            };
            // The order matters: the view model must exist before LoadAPI reads Realm, and LoadAPI
            // must set sections before CheckSubmitButton walks them.
            AddDefaultString();
            uniFiedAuditCreateViewModel = new UniFiedAuditCreateViewModel(id);
            LoadAPI();
            CheckSubmitButton();
            // Same rule as in the connectivity handler, applied once for the initial state.
            if (IsAllCompleted)
            {
                EnableSubmit(true);
            }
            else if (ByPassCertificate && IsBusinessProfileCompleted)
            {
                EnableSubmit(true);
            }
            else
            {
                EnableSubmit(false);
            }
        }

        /// <summary>
        /// Walks the sections in list order with their indexes and asks the view model whether each
        /// known section type is complete. It stops at the first incomplete one. Unknown SectionIDs
        /// are skipped and leave the flags unchanged. Example: for [LocationInformation,
        /// BusinessProfile, Questions] with an incomplete business profile, it returns after
        /// BusinessProfile with IsBusinessProfileCompleted false, and Questions is never checked.
        /// </summary>
        void CheckSubmitButton()
        {
            try
            {
                // The anonymous pair keeps each section's position, because the view model's
                // checks take the section index rather than the section.
                foreach (var parentCategory in sections.Select((parentCategory, i) => new { i, parentCategory }))
                {
                    switch (parentCategory.parentCategory.SectionID)
                    {
                        case "LocationInformation":
                            // An early return here happens before BusinessProfile is reached, so
                            // ByPassCertificate keeps its previous value.
                            IsAllCompleted = uniFiedAuditCreateViewModel.LocationInfo(parentCategory.i);
                            if (!IsAllCompleted)
                            {
                                return;
                            }
                            break;
                        case "BusinessProfile":
                            IsAllCompleted = uniFiedAuditCreateViewModel.Business(parentCategory.i);
                            // Kept separately so the bypass rule can still enable Submit after a
                            // later section fails and overwrites IsAllCompleted.
                            IsBusinessProfileCompleted = IsAllCompleted;
                            ByPassCertificate = uniFiedAuditCreateViewModel.CheckByPassCertificate(parentCategory.i);
                            if (!IsAllCompleted)
                            {
                                return;
                            }
                            break;
                        case "Questions":
                            IsAllCompleted = uniFiedAuditCreateViewModel.Question(parentCategory.i);
                            if (!IsAllCompleted)
                            {
                                return;
                            }
                            break;
                        case "Summary":
                            IsAllCompleted = uniFiedAuditCreateViewModel.Summary(parentCategory.i);
                            if (!IsAllCompleted)
                            {
                                return;
                            }
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a null sections list, counts as not complete.
                IsAllCompleted = false;
            }
        }
        /// <summary>
        /// Shows the progress overlay and fetches the server's last-updated record. It then reloads
        /// the local record and compares its LastUpdatedDateTime with the server value. A negative
        /// result means the server is newer and opens WebHasChanges, and a positive one opens
        /// MobileHasChange. Completion runs only on equal timestamps, and the overlay is still
        /// showing when it does.
        /// </summary>
        public void CheckLastUpdateTime(ProgressChangedHandler progressChanged, Action<bool> completion)
        {
            var auditId = id;
            cShowProgressBar = CShowProgress.getInstance();
            cShowProgressBar.showProgress(this);
            unifiedAuditListViewModel.GetRecordLastUpdateDetails(auditId, progressChanged, (data, errorlist) =>
            {
                if (errorlist == null)
                {
                    RecordLastUpdatedModel recordLastUpdatedDetails = data;
                    uniFiedAuditCreateViewModel = new UniFiedAuditCreateViewModel(id);
                    unifiedAuditCreateResponse = uniFiedAuditCreateViewModel.GetObject(id);
                    // A null local record is an error, because there is nothing to compare.
                    if (unifiedAuditCreateResponse != null)
                    {
                        if (Helper.CompareDate(unifiedAuditCreateResponse.AuditModel.LastUpdatedDateTime, recordLastUpdatedDetails.AuditLastUpdated) < 0)
                        {
                            WebHasChanges();
                        }
                        else if (Helper.CompareDate(unifiedAuditCreateResponse.AuditModel.LastUpdatedDateTime, recordLastUpdatedDetails.AuditLastUpdated) == 0)
                        {
                            completion(true);
                        }
                        else
                        { // means mobile data last updated date is newer
                            MobileHasChange();
                        }
                    }
                    else
                    {
                        cShowProgressBar.hideProgress();
                        Alert(StringExtensionClass.Localised(DisplayStrings.Common.Error), StringExtensionClass.Localised(DisplayStrings.Common.SomthingWrong), 1);
                    }

                }
                else
                {
                    cShowProgressBar.hideProgress();
                    // Only the first message of the error list is shown.
                    Alert(StringExtensionClass.Localised(DisplayStrings.Common.Error), errorlist[0], 1);
                }
            });

        }
        /// <summary>
        /// Same comparison as CheckLastUpdateTime, but a newer server copy opens
        /// WebHasChangesSubmit, so choosing to upload continues into the submit call.
        /// </summary>
        public void CheckLastUpdateTimeSubmit(ProgressChangedHandler progressChanged, Action<bool> completion)
        {
            var auditId = id;
            cShowProgressBar = CShowProgress.getInstance();
            cShowProgressBar.showProgress(this);
            unifiedAuditListViewModel.GetRecordLastUpdateDetails(auditId, progressChanged, (data, errorlist) =>
            {
                if (errorlist == null)
                {
                    RecordLastUpdatedModel recordLastUpdatedDetails = data;
                    uniFiedAuditCreateViewModel = new UniFiedAuditCreateViewModel(id);
                    unifiedAuditCreateResponse = uniFiedAuditCreateViewModel.GetObject(id);
                    if (unifiedAuditCreateResponse != null)
                    {
                        if (Helper.CompareDate(unifiedAuditCreateResponse.AuditModel.LastUpdatedDateTime, recordLastUpdatedDetails.AuditLastUpdated) < 0)
                        {
                            WebHasChangesSubmit();
                        }
                        else if (Helper.CompareDate(unifiedAuditCreateResponse.AuditModel.LastUpdatedDateTime, recordLastUpdatedDetails.AuditLastUpdated) == 0)
                        {
                            completion(true);
                        }
                        else
                        { // means mobile data last updated date is newer
                            MobileHasChange();
                        }
                    }
                    else
                    {
                        cShowProgressBar.hideProgress();
                        Alert(StringExtensionClass.Localised(DisplayStrings.Common.Error), StringExtensionClass.Localised(DisplayStrings.Common.SomthingWrong), 1);
                    }

                }
                else
                {
                    cShowProgressBar.hideProgress();
                    Alert(StringExtensionClass.Localised(DisplayStrings.Common.Error), errorlist[0], 1);
                }
            });

        }
        /// <summary>
        /// First compares the local record's LastUpdatedDateTime with its own
        /// MobileUpdatedDateTime. If local edits are newer than the last sync, it offers the upload
        /// at once, without a network call. Otherwise it asks the server, and equal timestamps end
        /// in a "no update" warning.
        /// </summary>
        private void CompareDateAndCheckForUpdate()
        {
            uniFiedAuditCreateViewModel = new UniFiedAuditCreateViewModel(id);
            unifiedAuditCreateResponse = uniFiedAuditCreateViewModel.GetObject(id);
            if (unifiedAuditCreateResponse == null)
            {
                Alert(StringExtensionClass.Localised(DisplayStrings.Common.Error), StringExtensionClass.Localised(DisplayStrings.Common.SomthingWrong), 1);
                return;
            }
            if (Helper.CompareDate(unifiedAuditCreateResponse.AuditModel.LastUpdatedDateTime, unifiedAuditCreateResponse.AuditModel.MobileUpdatedDateTime) < 0)
            {
                MobileHasChange();
            }
            else
            {
                CheckLastUpdateTime(null, success =>
                {
                    if (success)
                    { // mobile and web data last update is same
                        // The overlay is still up from CheckLastUpdateTime; this alert uses value
                        // 1, so its OK button hides it.
                        Alert(StringExtensionClass.Localised(DisplayStrings.Common.Warning), StringExtensionClass.Localised(DisplayStrings.Audit.NoUpdate), value: 1);
                    }
                    else
                    {
                        cShowProgressBar.hideProgress();
                        WebHasChanges();
                    }
                });
            }
        }

        /// <summary>
        /// Asks whether to upload local changes; Yes shows the overlay and calls UpdateSCM, which
        /// hides it when the save finishes.
        /// </summary>
        public void MobileHasChange()
        {
            if (cShowProgressBar != null)
            {
                cShowProgressBar.hideProgress();
            }
            var builder = new Android.App.AlertDialog.Builder(this);
            // Declared before the handlers so the No handler can dismiss it; it is assigned by
            // Create before the dialog can be clicked.
            AlertDialog alert = null;

            builder.SetTitle(StringExtensionClass.Localised(DisplayStrings.Common.Confirm));
            builder.SetMessage(StringExtensionClass.Localised(DisplayStrings.Audit.UpdateConfirm));
            builder.SetCancelable(true);
            builder.SetPositiveButton(HtmlCompat.FromHtml("<font color='#00A3AD'>" + StringExtensionClass.Localised(DisplayStrings.Common.Yes) + "</font>", HtmlCompat.FromHtmlModeLegacy), delegate (System.Object senderAlert, DialogClickEventArgs args)
            {
                cShowProgressBar = CShowProgress.getInstance();
                cShowProgressBar.showProgress(this);
                UpdateSCM();
            });
            builder.SetNegativeButton(StringExtensionClass.Localised(DisplayStrings.Common.No), delegate (System.Object senderAlert, DialogClickEventArgs args)
            {
                alert.Dismiss();
            });
            alert = builder.Create();
            alert.Show();
        }
        /// <summary>
        /// Shows a custom two-choice dialog when the server copy is newer. Save asks for a second
        /// yes/no confirmation, then uploads the local data through UpdateSCM. The other button
        /// reloads the audit from the server instead.
        /// </summary>
        public void WebHasChanges()
        {

            if (cShowProgressBar != null)
            {
                cShowProgressBar.hideProgress();
            }
            var builder = new Android.App.AlertDialog.Builder(this);
            View dialogView = LayoutInflater.Inflate(Resource.Layout.diaolog_audit_landing, null);
            builder.SetView(dialogView);
            Android.App.AlertDialog dialog = builder.Create();

            TextView tvInstruction = (TextView)dialogView.FindViewById(Resource.Id.tvInstruction);
            TextView saveBtn = (TextView)dialogView.FindViewById(Resource.Id.saveBtn);
            TextView cancelBtn = (TextView)dialogView.FindViewById(Resource.Id.cancelBtn);
            tvInstruction.Text = StringExtensionClass.Localised(DisplayStrings.Audit.FetchFromServerDef);
            saveBtn.Text = StringExtensionClass.Localised(DisplayStrings.Audit.SaveToRemote);
            cancelBtn.Text = StringExtensionClass.Localised(DisplayStrings.Audit.DownloadFromRemote);
            saveBtn.Click += delegate
            {
                dialog.Dismiss();
                // The overlay is shown before the confirmation, so the No answer must hide it
                // again.
                cShowProgressBar = CShowProgress.getInstance();
                cShowProgressBar.showProgress(this);
                CommonFunctionality.alertDialogShowWithYesNo(this, StringExtensionClass.Localised(DisplayStrings.Common.SaveToRemote), StringExtensionClass.Localised(DisplayStrings.Audit.SaveToRemote), StringExtensionClass.Localised(DisplayStrings.Common.Yes), StringExtensionClass.Localised(DisplayStrings.Common.No), (bool res) =>
                {
                    if (res)
                    {
                        UpdateSCM();
                    }
                    else
                    {
                        cShowProgressBar.hideProgress();
                    }
                });
            };
            cancelBtn.Click += delegate
            {
                dialog.Dismiss();
                DeleteAndLoadAPIAndOpenLanding();
            };
            dialog.SetCanceledOnTouchOutside(true);
            dialog.Show();

        }
        /// <summary>
        /// Delegates to LoadAPIAndOpenLanding for the current audit.
        /// </summary>
        void DeleteAndLoadAPIAndOpenLanding()
        {
            var auditId = id;
            LoadAPIAndOpenLanding();
        }
        /// <summary>
        /// Runs the server load without a progress handler; the completion result is discarded.
        /// </summary>
        public void LoadAPIAndOpenLanding()
        {
            this.LoadAPI(null, sucess => { });
        }

        /// <summary>
        /// Shows the overlay while the view model's GetAuditCreate runs; its callback hides the
        /// overlay and reports true. An exception thrown synchronously only hides the overlay, and
        /// completion is not called.
        /// </summary>
        private void LoadAPI(ProgressChangedHandler progressChanged, Action<bool> completion)
        {
            cShowProgressBar = CShowProgress.getInstance();
            var auditId = id;
            try
            {
                cShowProgressBar.showProgress(this);
                uniFiedAuditCreateViewModel.GetAuditCreate(() =>
                {
                    cShowProgressBar.hideProgress();
                    completion(true);
                });
            }
            catch (Exception exception)
            {
                cShowProgressBar.hideProgress();
            }
        }
        /// <summary>
        /// Uploads the local audit like UpdateSCM, but on a clean save it goes straight to
        /// CallSubmitApi, leaving the overlay up for that call to hide.
        /// </summary>
        public void UpdateSCMSubmit()
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                uniFiedAuditCreateViewModel.SaveAudit(id, (UnifiedAuditSaveResponse unifiedAuditSaveResponse) =>
                {
                    if (unifiedAuditSaveResponse != null)
                    {
                        // A response carrying errors stops the flow and shows only the first error
                        // message.
                        if (unifiedAuditSaveResponse.Errors != null && unifiedAuditSaveResponse.Errors.Count > 0)
                        {
                            cShowProgressBar.hideProgress();
                            Alert(StringExtensionClass.Localised(DisplayStrings.Common.Error), unifiedAuditSaveResponse.Errors[0].Message, 1);
                        }
                        else
                        {
                            // The view model is called first with only the id, then with the
                            // AuditLastUpdated value that the save returned.
                            uniFiedAuditCreateViewModel.LastUpdatedDate(id);
                            uniFiedAuditCreateViewModel.LastUpdatedDate(id, unifiedAuditSaveResponse.AuditLastUpdated);
                            CallSubmitApi();
                        }
                    }
                    else
                    {
                        cShowProgressBar.hideProgress();
                        Alert(StringExtensionClass.Localised(DisplayStrings.Common.Error), StringExtensionClass.Localised(DisplayStrings.Common.SomthingWrong), 1);
                    }
                });
            }
            else
            {
                cShowProgressBar.hideProgress();
                Alert(StringExtensionClass.Localised(DisplayStrings.Common.Error), StringExtensionClass.Localised(DisplayStrings.Common.NoInternetConnection), 1);
            }
        }
        /// <summary>
        /// Uploads the local audit. On success it records the returned timestamp and shows the
        /// server's message. Every branch hides the overlay, so callers must have shown it first.
        /// </summary>
        public void UpdateSCM()
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                uniFiedAuditCreateViewModel.SaveAudit(id, (UnifiedAuditSaveResponse unifiedAuditSaveResponse) =>
                {
                    if (unifiedAuditSaveResponse != null)
                    {
                        if (unifiedAuditSaveResponse.Errors != null && unifiedAuditSaveResponse.Errors.Count > 0)
                        {
                            cShowProgressBar.hideProgress();
                            Alert(StringExtensionClass.Localised(DisplayStrings.Common.Error), unifiedAuditSaveResponse.Errors[0].Message, 1);
                        }
                        else
                        {
                            uniFiedAuditCreateViewModel.LastUpdatedDate(id);
                            uniFiedAuditCreateViewModel.LastUpdatedDate(id, unifiedAuditSaveResponse.AuditLastUpdated);
                            cShowProgressBar.hideProgress();
                            Alert(StringExtensionClass.Localised(DisplayStrings.Common.Success), unifiedAuditSaveResponse.Message, 1);
                        }
                    }
                    else
                    {
                        cShowProgressBar.hideProgress();
                        Alert(StringExtensionClass.Localised(DisplayStrings.Common.Error), StringExtensionClass.Localised(DisplayStrings.Common.SomthingWrong), 1);
                    }
                });
            }
            else
            {
                cShowProgressBar.hideProgress();
                Alert(StringExtensionClass.Localised(DisplayStrings.Common.Error), StringExtensionClass.Localised(DisplayStrings.Common.NoInternetConnection), 1);
            }
        }
        /// <summary>
        /// The Update button always starts with the local and server timestamp checks rather than
        /// saving directly.
        /// </summary>
        void UpdateSCMButtonClick(object sender, EventArgs args)
        {
            CompareDateAndCheckForUpdate();
        }
        /// <summary>
        /// Submits when online; an exception thrown synchronously by CallSubmitApi only hides the
        /// overlay.
        /// </summary>
        void SubmitSCM()
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                try
                {
                    CallSubmitApi();
                }
                catch (Exception e)
                {
                    if (cShowProgressBar != null)
                    {
                        cShowProgressBar.hideProgress();
                    }
                }
            }
            else
            {
                Alert(StringExtensionClass.Localised(DisplayStrings.Common.Error), StringExtensionClass.Localised(DisplayStrings.Common.NoInternetConnection), 1);
            }
        }
        /// <summary>
        /// Confirms first, then checks timestamps with the submit variants; equal timestamps lead
        /// to SubmitSCM with the overlay still showing.
        /// </summary>
        void SubmitButtonClickAsync(object sender, EventArgs args)
        {
            CommonFunctionality.alertDialogShowWithYesNo(this, StringExtensionClass.Localised(DisplayStrings.Audit.SubmitConfirmTitle), StringExtensionClass.Localised(DisplayStrings.Audit.SubmitConfirm), StringExtensionClass.Localised(DisplayStrings.Common.Yes), StringExtensionClass.Localised(DisplayStrings.Common.No), (bool res) =>
            {
                if (res)
                {
                    CheckLastUpdateTimeSubmit(null, success =>
                    {
                        if (success)
                        { // mobile and web data last update is same
                            SubmitSCM();
                        }
                        else
                        {
                            cShowProgressBar.hideProgress();
                            WebHasChangesSubmit();
                        }
                    });
                }
            });
        }
        /// <summary>
        /// Same dialog as WebHasChanges, but Save goes through UpdateSCMSubmit, so a successful
        /// upload continues straight into the submit call.
        /// </summary>
        private void WebHasChangesSubmit()
        {

            if (cShowProgressBar != null)
            {
                cShowProgressBar.hideProgress();
            }
            var builder = new Android.App.AlertDialog.Builder(this);
            View dialogView = LayoutInflater.Inflate(Resource.Layout.diaolog_audit_landing, null);
            builder.SetView(dialogView);
            Android.App.AlertDialog dialog = builder.Create();

            TextView tvInstruction = (TextView)dialogView.FindViewById(Resource.Id.tvInstruction);
            TextView saveBtn = (TextView)dialogView.FindViewById(Resource.Id.saveBtn);
            TextView cancelBtn = (TextView)dialogView.FindViewById(Resource.Id.cancelBtn);
            tvInstruction.Text = StringExtensionClass.Localised(DisplayStrings.Audit.FetchFromServerDef);
            saveBtn.Text = StringExtensionClass.Localised(DisplayStrings.Audit.SaveToRemote);
            cancelBtn.Text = StringExtensionClass.Localised(DisplayStrings.Audit.DownloadFromRemote);
            saveBtn.Click += delegate
            {
                dialog.Dismiss();
                cShowProgressBar = CShowProgress.getInstance();
                cShowProgressBar.showProgress(this);
                CommonFunctionality.alertDialogShowWithYesNo(this, StringExtensionClass.Localised(DisplayStrings.Common.SaveToRemote), StringExtensionClass.Localised(DisplayStrings.Audit.SaveToRemote), StringExtensionClass.Localised(DisplayStrings.Common.Yes), StringExtensionClass.Localised(DisplayStrings.Common.No), (bool res) =>
                {
                    if (res)
                    {
                        UpdateSCMSubmit();
                    }
                    else
                    {
                        cShowProgressBar.hideProgress();
                    }
                });
            };
            cancelBtn.Click += delegate
            {
                dialog.Dismiss();
                DeleteAndLoadAPIAndOpenLanding();
            };
            dialog.SetCanceledOnTouchOutside(true);
            dialog.Show();
        }
        /// <summary>
        /// Opens AuditMasterActivity at the index of the "Payment" section, passing the payment
        /// object, and finishes this activity. If no section has that ID, the index equals the
        /// number of sections, for example 3 for [LocationInformation, BusinessProfile, Questions].
        /// </summary>
        void CallPaymentScreen(Payment payment)
        {
            int index = 0;
            bool isPaymentSection = false;
            // Reads the sections of the record loaded by LoadAPI, not those of the record
            // refreshed during the timestamp checks.
            foreach (UnifiedAuditSections section in unifiedAuditModel.AuditModel.Sections)
            {
                if (section.SectionID == "Payment")
                {
                    isPaymentSection = true;
                    var intent = AuditMasterActivity.AuditMasterActivity.getIntent(this, index, id, payment, false, true);
                    intent.PutExtra("title", displayName);
                    StartActivity(intent);
                    Finish();
                    break;
                }
                index++;
            }
            if (!isPaymentSection)
            {
                var intent = AuditMasterActivity.AuditMasterActivity.getIntent(this, index, id, payment, false, true);
                intent.PutExtra("title", displayName);
                StartActivity(intent);
                Finish();
            }
        }
        /// <summary>
        /// Submits the audit and sorts the response into completion, an error list, a payment
        /// already made on the web, a "PaymentNotRequired" payment, or a payment still due. Every
        /// branch hides the overlay if one exists. Only the completion branches delete the local
        /// record and use alert value 0, which returns to the listing.
        /// </summary>
        void CallSubmitApi()
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                uniFiedAuditCreateViewModel.SubmitAudit((UnifiedAuditSaveResponse unifiedAuditSaveResponse) =>
                {
                    if (unifiedAuditSaveResponse != null)
                    {
                        // A response whose LastUpdatedDateTime equals this literal string is
                        // treated as a completed submission, before errors or payment are looked
                        // at.
                        if (unifiedAuditSaveResponse.LastUpdatedDateTime == "00000")
                        {
                            if (cShowProgressBar != null)
                            {
                                cShowProgressBar.hideProgress();
                            }
                            RealmManager.DeleteObject<UnifiedAuditCreateResponse>(key: id);
                            Alert(StringExtensionClass.Localised(DisplayStrings.Common.Success), StringExtensionClass.Localised(DisplayStrings.Common.AuditComepleteSucess), 0);
                        }
                        else
                        {
                            if (unifiedAuditSaveResponse.Errors != null && unifiedAuditSaveResponse.Errors.Count > 0)
                            {
                                if (cShowProgressBar != null)
                                {
                                    cShowProgressBar.hideProgress();
                                }
                                // Every error message is joined with a trailing newline; for
                                // errors "A" and "B" the alert shows "A\nB\n".
                                string message = "";
                                if (unifiedAuditSaveResponse.Errors.Count > 0)
                                {
                                    foreach (var error in unifiedAuditSaveResponse.Errors)
                                    {
                                        message = message + error.Message + "\n";
                                    }
                                }
                                Alert(StringExtensionClass.Localised(DisplayStrings.Common.Error), message, 1);
                            }
                            else
                            {
                                if (unifiedAuditSaveResponse.Payment == null)
                                {
                                    // Payment was handled on the web: the message is shown, but
                                    // the local record is kept and the screen stays open.
                                    if (unifiedAuditSaveResponse.PaymentDoneAtWeb)

                                    {
                                        if (cShowProgressBar != null)
                                        {
                                            cShowProgressBar.hideProgress();
                                        }
                                        string message = unifiedAuditSaveResponse.PaymentMessage;
                                        // Replaces literal backslash-n pairs in the server text
                                        // with real line breaks before display.
                                        message = message.Replace("\\n", System.Environment.NewLine);
                                        CommonFunctionality.alertDialogWithoutTitle(this, message, () =>
                                        {
                                        });
                                    }
                                    else // no payment required case
                                    {
                                        if (cShowProgressBar != null)
                                        {
                                            cShowProgressBar.hideProgress();
                                        }
                                        RealmManager.DeleteObject<UnifiedAuditCreateResponse>(key: id);
                                        Alert(StringExtensionClass.Localised(DisplayStrings.Common.Success), StringExtensionClass.Localised(DisplayStrings.Common.AuditComepleteSucess), 0);
                                    }
                                }
                                else
                                {
                                    // A payment object with this display name counts as no payment
                                    // due, so it is handled like the completed cases.
                                    if (unifiedAuditSaveResponse.Payment.DisplayName == "PaymentNotRequired")
                                    {
                                        if (cShowProgressBar != null)
                                        {
                                            cShowProgressBar.hideProgress();
                                        }
                                        RealmManager.DeleteObject<UnifiedAuditCreateResponse>(key: id);
                                        Alert(StringExtensionClass.Localised(DisplayStrings.Common.Success), StringExtensionClass.Localised(DisplayStrings.Common.AuditComepleteSucess), 0);
                                    }
                                    else
                                    {
                                        //go to payment
                                        if (cShowProgressBar != null)
                                        {
                                            cShowProgressBar.hideProgress();
                                        }
                                        // The overlay is hidden before navigating, because
                                        // CallPaymentScreen finishes this activity.
                                        CallPaymentScreen(unifiedAuditSaveResponse.Payment);
                                    }
                                }

                            }
                        }
                    }
                    else
                    {
                        if (cShowProgressBar != null)
                        {
                            cShowProgressBar.hideProgress();
                        }
                        Alert(StringExtensionClass.Localised(DisplayStrings.Common.Error), StringExtensionClass.Localised(DisplayStrings.Common.SomthingWrong), 1);
                    }
                });
            }
            else
            {
                if (cShowProgressBar != null)
                {
                    cShowProgressBar.hideProgress();
                }
                Alert(StringExtensionClass.Localised(DisplayStrings.Common.Error), StringExtensionClass.Localised(DisplayStrings.Common.NoInternetConnection), 1);
            }
        }
        /// <summary>
        /// Shows a non-cancelable message dialog. With value 1, OK hides any overlay and closes the
        /// dialog. With value 0, OK returns to AuditListingActivity and finishes this activity. Any
        /// other value adds nothing beyond the button's own dismissal.
        /// </summary>
        public void Alert(string title, string msg, int value)
        {
            UIStyles uIStyles = new UIStyles();
            AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(this);
            AlertDialog alert = null;

            builder.SetTitle(title);
            builder.SetMessage(uIStyles.AddLangStringsMessage(msg));
            builder.SetCancelable(false);
            builder.SetPositiveButton(uIStyles.AddLangStringsMessageTimeout("MobileApp:OK"), delegate (object senderAlert, DialogClickEventArgs args)
            {
                if (value == 1)
                {
                    if (cShowProgressBar != null)
                    {
                        cShowProgressBar.hideProgress();
                    }
                    alert.Dismiss();
                }
                else if (value == 0)
                {
                    var intent = new Intent(this, typeof(AuditListingActivity));
                    intent.PutExtra("title", displayName);
                    StartActivity(intent);
                    Finish();
                }
            });
            alert = builder.Create();
            alert.Show();
        }
        /// <summary>
        /// Toggles the Submit button and swaps its background, so the enabled and disabled states
        /// look different.
        /// </summary>
        void EnableSubmit(bool isEnabled)
        {
            submitButton.Enabled = isEnabled;
            submitButton.SetBackgroundResource(isEnabled ? Resource.Drawable.buttomBlue : Resource.Drawable.buttomBlueDisable);
        }
        /// <summary>
        /// Same pattern for the Update button, using the green drawables.
        /// </summary>
        void EnableUpdateSCM(bool isEnabled)
        {
            updateSCMButton.Enabled = isEnabled;
            updateSCMButton.SetBackgroundResource(isEnabled ? Resource.Drawable.greenButton : Resource.Drawable.greenButtonDesable);
        }
        /// <summary>
        /// Sets the localised captions of both action buttons.
        /// </summary>
        void AddDefaultString()
        {
            updateSCMButton.Text = StringExtensionClass.Localised(DisplayStrings.Audit.AuditCreateUpdateTitle);
            submitButton.Text = StringExtensionClass.Localised(DisplayStrings.Common.Submit);
        }
        /// <summary>
        /// Reads the audit from Realm, sets the title and status row, then either shows the section
        /// list or, for a rejected certificate, opens the business profile screen. The progress bar
        /// is hidden only by SetAdapter or by the catch. A missing record, empty sections or the
        /// rejected-certificate path therefore leave it visible.
        /// </summary>
        void LoadAPI()
        {
            try
            {
                progress.Visibility = ViewStates.Visible;
                unifiedAuditModel = uniFiedAuditCreateViewModel.GetObjectFromRealm(id);
                if (unifiedAuditModel != null)
                {
                    auditDetailTitle.Text = unifiedAuditModel.AuditModel.Title;
                    // The status row appears whenever State is non-null, and it always shows the
                    // fixed text "In Progress" whatever State holds.
                    if (unifiedAuditModel.AuditModel.State != null)
                    {
                        statusLable.Text = "Status : ";
                        statusTv.Text = "In Progress";
                        statusLL.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        statusLL.Visibility = ViewStates.Gone;
                    }
                    sections = unifiedAuditModel.AuditModel.Sections;
                    if (sections != null && sections.Count() > 0)
                    {
                        // The flag comes from the extra that getIntent writes, and defaults to
                        // false when it is absent.
                        if (Intent.GetBooleanExtra("isCertificateRejected", false))
                        {
                            this.loadBisnessScreen(sections);
                        }
                        else
                        {
                            SetAdapter(sections);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                progress.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Starts AuditMasterActivity for every section whose ID is "BusinessProfile", passing its
        /// index. Unlike the other navigations, this activity is not finished.
        /// </summary>
        private void loadBisnessScreen(IList<UnifiedAuditSections> sections)
        {
            int index = 0;
            foreach (var auditSection in sections)
            {
                if (auditSection.SectionID == "BusinessProfile")
                {
                    var intent = AuditMasterActivity.AuditMasterActivity.getIntent(this, index, id, null, true, false);
                    intent.PutExtra("title", displayName);
                    StartActivity(intent);
                }
                index++;
            }
        }

        /// <summary>
        /// Copies the sections into a list for the adapter. It binds each row through the holder
        /// with the shared view model and routes taps to SelectedItem. It then reveals the bottom
        /// buttons and hides the progress bar.
        /// </summary>
        void SetAdapter(IList<UnifiedAuditSections> auditSections)
        {
            var allItems = auditSections.ToList();
            adapter = new ListAdapter<UnifiedAuditSections, AuditLandingViewHolder>(allItems, (UnifiedAuditSections item, AuditLandingViewHolder holder) => holder.SetData(uniFiedAuditCreateViewModel, item), Resource.Layout.item_audit_landing, SelectedItem, false);
            recyclerView.SetAdapter(adapter);
            buttomLayout.Visibility = ViewStates.Visible;
            progress.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Back always starts a new AuditListingActivity with the title and finishes this one,
        /// instead of relying on the back stack.
        /// </summary>
        public void OnBackClick(object sender, EventArgs e)
        {
            var intent = new Intent(this, typeof(AuditListingActivity));
            intent.PutExtra("title", displayName);
            StartActivity(intent);
            Finish();
        }
        /// <summary>
        /// The hardware Back button follows the same path as the on-screen back control.
        /// </summary>
        public override void OnBackPressed()
        {
            var intent = new Intent(this, typeof(AuditListingActivity));
            intent.PutExtra("title", displayName);
            StartActivity(intent);
            Finish();
        }
        /// <summary>
        /// Opens AuditMasterActivity at the tapped row's position with the title, position and id
        /// extras, then finishes this activity. The second "title" put writes the same value again.
        /// </summary>
        internal void SelectedItem(object sender, ListAdapterClickEventArgs arg2)
        {
            var intent = AuditMasterActivity.AuditMasterActivity.getIntent(this, arg2.Position, id, null, false, false);
            intent.PutExtra("title", displayName);
            intent.PutExtra("position", arg2.Position);
            intent.PutExtra("title", displayName);
            intent.PutExtra("id", id);
            StartActivity(intent);
            Finish();
        }
    }
}
