/*
 * Shows one section of an audit at a time in a fragment container, stepping through the section
 * list that a view model loads for the audit id passed in the intent. OnCreate wires up the views,
 * then reads the intent, which picks the first fragment, then sets the localised labels. Previous
 * and next taps move the shared position field and reload the title, arrows and fragment; the prev
 * and next flags block repeat taps until hideLoading clears them a second after each load. The
 * search bar forwards text to the questions or summary fragment. The payment fragment's callback
 * toggles the submit button and the back behaviour, and submit sends the audit through the view
 * model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Android.Webkit;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using FragmentTransaction = AndroidX.Fragment.App.FragmentTransaction;
using SYDALIX.Controller.BaseActivity;
using SYDALIX.ReusableListAdapter;
using SYDALIX.Unified.AuditLanding;
using SYDALIX.Unified.AuditMaster.Fragments;
using SYDALIX.UnifiedAudit.AuditListing;
using SYDALIX.Utility;
using AlteRix;
using SYDALIX.UnifiedAudit.AuditLanding;
using Newtonsoft.Json;

namespace SYDALIX.Unified.AuditMasterActivity
{
    [Activity(Label = "AuditMasterActivity", Theme = "@style/AppTheme.Launcher", ScreenOrientation = ScreenOrientation.Portrait)]
    public class AuditMasterActivity : BaseActivity
    {
        EditText SearchBox;
        protected ImageButton SearchIcon;
        protected ImageButton Mic;
        View SearchBarView;
        List<UnifiedAuditSections> unifiedAuditSectionsList;
        TextView auditTitle, Cancelbtn, nextSectionTv, previousSectionTv;
        RelativeLayout auditBackButton;
        LinearLayout prevRL, nextRL, buttomLayout;
        String id;
        /// <summary>
        /// Index into unifiedAuditSectionsList of the section on screen. PrevClick and NextClick
        /// change it, and every fragment loader passes it to the new fragment.
        /// </summary>
        int position;
        View vieweOne;
        QuestionsFragment questionFragment;
        SummaryFragment summaryfragment;
        UniFiedAuditCreateViewModel uniFiedAuditCreateViewModel;
        /// <summary>
        /// Set only by the payment fragment's callback. When true, the hardware back asks before
        /// closing the task, and the toolbar back goes to the audit listing.
        /// </summary>
        bool IsPaymentSuccessful;
        Payment payment1;
        Button submitBtn;
        ImageView audit_detail_back_icon;
        private CShowProgress progress;
        String displayName, categoryTitles;
        /// <summary>
        /// Lets only one download dialog open at a time; cleared when the dialog cancels or opens a
        /// file.
        /// </summary>
        bool DownloadPopup;
        /// <summary>
        /// Initilize must run before GetIntentData, because GetIntentData already writes to the
        /// title, navigation and button views that Initilize finds.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.audit_item_layout);
            Initilize();
            GetIntentData();
            LoadString();
        }

        private void LoadString()
        {
            nextSectionTv.Text = DisplayStrings.Common.MobileAppNextSection.Localised();
            previousSectionTv.Text = DisplayStrings.Common.MobileAppPrevSection.Localised();
            submitBtn.Text = DisplayStrings.Common.Submit.Localised();
            SearchBox.Hint = DisplayStrings.Search.Placeholder.Localised();
            Cancelbtn.Text = DisplayStrings.Common.Cancel.Localised();
        }

        /// <summary>
        /// Builds the launch intent. The payment, when given, travels as a JSON string that
        /// GetIntentData turns back into a Payment. Callers that omit isPaymentflow get the normal
        /// section flow.
        /// </summary>
        public static Intent getIntent(Context context, int Position, String id, Payment payment, bool isCertificateRejected, bool isPaymentflow = false)
        {
            Intent intent = new Intent(context, typeof(AuditMasterActivity));
            intent.PutExtra("position", Position);
            intent.PutExtra("isCertificateRejected", isCertificateRejected);
            intent.PutExtra("isPaymentflow",isPaymentflow);
            if (payment != null)
            {
                intent.PutExtra("payment", JsonConvert.SerializeObject(payment));
            }
            intent.PutExtra("id", id);
            return intent;
        }

        /// <summary>
        /// Loads the audit by id into a new view model and caches its section list. It then picks
        /// the first fragment in priority order: a rejected certificate opens the business profile
        /// in rejected mode, else the payment flow opens the payment fragment with the deserialized
        /// payment, else the section at position loads. When a payment extra exists, the title
        /// reads "Payment" and the previous/next bar is removed.
        /// </summary>
        private void GetIntentData()
        {
            try
            {
                id = Intent.GetStringExtra("id");
                displayName = Intent.GetStringExtra("title");
                categoryTitles = Intent.GetStringExtra("categoryTitle");
                position = Intent.GetIntExtra("position", 0);
                uniFiedAuditCreateViewModel = new UniFiedAuditCreateViewModel(id);
                uniFiedAuditCreateViewModel.GetObjectFromRealm(id);
                unifiedAuditSectionsList = uniFiedAuditCreateViewModel.GetSectionList().ToList();
                if (Intent.GetStringExtra("payment") != null)
                {
                    payment1 = JsonConvert.DeserializeObject<Payment>(Intent.GetStringExtra("payment"));
                }
                // Both read unifiedAuditSectionsList, so they must follow GetSectionList.
                SetAuditTitle(position);
                SetNextPreviousLayout(position);

                if (payment1 != null)
                {
                    auditTitle.Text = "Payment";
                    buttomLayout.Visibility = ViewStates.Gone;
                }
                if (Intent.GetBooleanExtra("isCertificateRejected", false))
                {
                    BusinessProfileFragment(true);
                }
                else if (Intent.GetBooleanExtra("isPaymentflow",false))
                {
                    LoadPaymentFragment(payment1);
                }
                else
                {
                    LoadFragment(position);
                }
            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// Shows only the arrows that make sense at pos. With four sections, pos 0 shows only next,
        /// pos 3 shows only previous, and pos 1 or 2 shows both. The pos 0 test comes first, so a
        /// one-section list hides both arrows.
        /// </summary>
        private void SetNextPreviousLayout(int pos)
        {

            if (pos == 0)
            {
                prevRL.Visibility = ViewStates.Invisible;
                nextRL.Visibility = unifiedAuditSectionsList.Count() > 1 ? ViewStates.Visible : ViewStates.Invisible;
                return;
            }

            if ((unifiedAuditSectionsList.Count() - 1) == pos)
            {
                nextRL.Visibility = ViewStates.Invisible;
                prevRL.Visibility = ViewStates.Visible;
                return;
            }
            prevRL.Visibility = ViewStates.Visible;
            nextRL.Visibility = ViewStates.Visible;

        }

        /// <summary>
        /// After a successful payment, back asks for confirmation, and Yes calls FinishAffinity to
        /// close this activity and those below it in the task. Otherwise back opens the landing
        /// screen for this audit and finishes.
        /// </summary>
        public override void OnBackPressed()
        {

            if (IsPaymentSuccessful)
            {
                UIStyles uIStyles = new UIStyles();
                var builder = new AlertDialog.Builder(this);
                // The No handler captures alert, which is assigned after Create; the handler only
                // runs on a tap, and by then alert is set.
                AlertDialog alert = null;
                builder.SetMessage(uIStyles.AddLangStringsMessage("MobileApp:Confirm:Exit")).SetCancelable(false).SetPositiveButton(DisplayStrings.Common.Yes.Localised(), (senderAlert, args) =>
                {
                    FinishAffinity();
                }).SetNegativeButton(DisplayStrings.Common.No.Localised(), (senderAlert, args) =>
                {
                    alert.Dismiss();
                });
                alert = builder.Create();

                alert.Show();
                return;
            }
            Intent i = new Intent(this, typeof(AuditLandingActivity));
            i.PutExtra("id", id);
            i.PutExtra("title", displayName);
            StartActivity(i);
            Finish();
        }

        /// <summary>
        /// Shows a progress dialog and sends the audit; every branch of the callback hides the
        /// dialog. A null response shows a generic error. OK with no payment, or with a payment
        /// named PaymentNotRequired, deletes the stored UnifiedAuditCreateResponse for this id and
        /// shows the success alert that leads to the listing. OK with a payment only hides
        /// progress. Any other ResultType shows the joined error messages.
        /// </summary>
        private void SubmitAudit(object sender, EventArgs args)
        {
            progress = new CShowProgress();
            progress.showProgress(this);
            uniFiedAuditCreateViewModel.SubmitAudit(unifiedAuditSaveResponse =>
            {
                if (unifiedAuditSaveResponse != null)
                {
                    if (unifiedAuditSaveResponse.ResultType == "OK")
                    {
                        if (unifiedAuditSaveResponse.Payment == null || unifiedAuditSaveResponse.Payment.DisplayName == "PaymentNotRequired")
                        {
                            progress.hideProgress();
                            RealmManager.DeleteObject<UnifiedAuditCreateResponse>(id);
                            Alert(DisplayStrings.Common.AuditComepleteSucess.Localised(), 0);
                        }
                        else
                        {
                            progress.hideProgress();
                        }
                    }
                    else
                    {
                        progress.hideProgress();
                        // Each message ends with a newline, so errors "A" and "B" give "A\nB\n";
                        // with no errors the string stays empty.
                        var error = "";
                        if (unifiedAuditSaveResponse.Errors.Count > 0)
                        {
                            foreach (var err in unifiedAuditSaveResponse.Errors)
                            {
                                error = error + err.Message + "\n";
                            }
                        }
                        Alert(error, 1);
                    }

                }
                else
                {
                    progress.hideProgress();
                    Alert(DisplayStrings.Common.SomthingWrong.Localised(), 1);
                }

            });

        }
        /// <summary>
        /// value selects what OK does: 1 dismisses the dialog, and 0 opens the audit listing and
        /// finishes this screen. The dialog is not cancelable, so OK is the only way to close it.
        /// </summary>
        public void Alert(String msg, int value)
        {
            UIStyles uIStyles = new UIStyles();
            var builder = new AlertDialog.Builder(this);
            AlertDialog alert = null;
            builder.SetMessage(uIStyles.AddLangStringsMessage(msg)).SetCancelable(false).SetPositiveButton(uIStyles.AddLangStringsMessageTimeout("MobileApp:OK"), (senderAlert, args) =>
            {

                if (value == 1)
                {
                    alert.Dismiss();
                }
                else if (value == 0)
                {
                    Intent i = new Intent(this, typeof(AuditListingActivity));
                    StartActivity(i);
                    Finish();
                }
            });
            alert = builder.Create();

            alert.Show();
        }

        /// <summary>
        /// Finds the views and attaches every click and text handler. The microphone button is
        /// hidden but is still passed to StartRecording.
        /// </summary>
        private void Initilize()
        {
            submitBtn = FindViewById<Button>(Resource.Id.submitBtn);
            submitBtn.Click += SubmitAudit;
            audit_detail_back_icon = FindViewById<ImageView>(Resource.Id.audit_detail_back_icon);

            nextSectionTv = FindViewById<TextView>(Resource.Id.nextSectionTv);
            previousSectionTv = FindViewById<TextView>(Resource.Id.previousSectionTv);
            auditTitle = FindViewById<TextView>(Resource.Id.auditTitle);
            auditBackButton = FindViewById<RelativeLayout>(Resource.Id.auditBackButton);
            auditBackButton.Click += OnBackClick;

            vieweOne = FindViewById<View>(Resource.Id.view1);

            SearchIcon = FindViewById<ImageButton>(Resource.Id.searchIcon);
            SearchIcon.Click += SearchClick;
            SearchBarView = FindViewById<View>(Resource.Id.searchBarView);
            Mic = (ImageButton)SearchBarView.FindViewById(Resource.Id.microphonebtn);
            Mic.Visibility = ViewStates.Gone;
            Cancelbtn = (TextView)SearchBarView.FindViewById(Resource.Id.cancelBtn);
            Cancelbtn.Click += CancelClick;
            SearchBox = SearchBarView.FindViewById<EditText>(Resource.Id.searchEt);
            SearchBox.TextChanged += SearchBox_TextChanged;

            ImageButton mic = (ImageButton)SearchBarView.FindViewById(Resource.Id.microphonebtn);
            StartRecording(mic);

            buttomLayout = FindViewById<LinearLayout>(Resource.Id.buttomLayout);
            prevRL = FindViewById<LinearLayout>(Resource.Id.prevRL);
            nextRL = FindViewById<LinearLayout>(Resource.Id.nextRL);
            prevRL.Click += PrevClick;
            nextRL.Click += NextClick;
        }

        /// <summary>
        /// Routes the search text to the fragment of the current section; other sections ignore it.
        /// The catch covers a fragment field that is still unassigned because its section has not
        /// been loaded.
        /// </summary>
        private void SearchBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                switch (unifiedAuditSectionsList[position].SectionID)
                {

                    case "Questions":
                        questionFragment.SearchLoad(SearchBox.Text);
                        break;
                    case "Summary":
                        summaryfragment.SearchLoad(SearchBox.Text);
                        break;
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Clears the query and calls the search handler directly, which passes the empty text to
        /// the current fragment, then hides the bar and the keyboard.
        /// </summary>
        private void CancelClick(object sender, EventArgs args)
        {
            SearchBox.Text = "";
            SearchBox_TextChanged(null, null);
            SearchViewGone();
            hideKeyboard();
        }

        public void hideKeyboard()
        {
            try
            {
                InputMethodManager inputMethodManager = (InputMethodManager)GetSystemService(Context.InputMethodService);
                inputMethodManager.HideSoftInputFromWindow(SearchBox.WindowToken, 0);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// SearchViewGone and SearchViewVisible always set the search bar and nestedScrollView to
        /// opposite states.
        /// </summary>
        private void SearchViewGone()
        {
            SearchBarView.Visibility = ViewStates.Gone;
            FindViewById<View>(Resource.Id.nestedScrollView).Visibility = ViewStates.Visible;
        }

        private void SearchClick(object sender, EventArgs args)
        {
            SearchViewVisible();
        }
        private void SearchViewVisible()
        {
            SearchBarView.Visibility = ViewStates.Visible;
            FindViewById<View>(Resource.Id.nestedScrollView).Visibility = ViewStates.Gone;
        }


        /// <summary>
        /// For the questions section the title gets an answered/total suffix, for example
        /// "Questions 3/10". The counts are looked up at the index that FindIndex returns for the
        /// Questions section.
        /// </summary>
        private void SetAuditTitle(int pos)
        {
            try
            {
                if (unifiedAuditSectionsList[pos].SectionID == "Questions")
                {
                    int SectionCount = unifiedAuditSectionsList.FindIndex(x => x.SectionID == "Questions");
                    string Count = uniFiedAuditCreateViewModel.GetTotalQuestionAnsweredCount(SectionCount) + "/" + uniFiedAuditCreateViewModel.GetTotalQuestionCount(SectionCount);
                    this.auditTitle.Text = unifiedAuditSectionsList[pos].DisplayName + " " + Count;
                }
                else
                {
                    auditTitle.Text = unifiedAuditSectionsList[pos].DisplayName;
                }
            }

            catch (Exception)
            {

            }

        }
        /// <summary>
        /// Each flag stays true from a navigation tap until hideLoading's delayed action resets
        /// both. This stops a second tap from moving position twice during one load.
        /// </summary>
        bool prev, next;
        /// <summary>
        /// Steps back one section, then refreshes search visibility, title, arrows and fragment in
        /// that order. The previous arrow is hidden at position 0, so this handler does not take
        /// position below zero.
        /// </summary>
        public void PrevClick(object sender, EventArgs e)
        {
            if (!prev)
            {
                position--;
                if (unifiedAuditSectionsList[position].SectionID == "Question")
                {
                    SearchViewVisible();
                }
                else
                {
                    SearchIcon.Visibility = ViewStates.Gone;
                    SearchViewGone();
                }
                SetAuditTitle(position);
                SetNextPreviousLayout(position);
                LoadFragment(position);
                prev = true;

            }

        }
        /// <summary>
        /// Works like PrevClick in the other direction. The next arrow is hidden on the last
        /// section, which keeps position inside the list.
        /// </summary>
        public void NextClick(object sender, EventArgs e)
        {
            if (!next)
            {
                position++;
                if (unifiedAuditSectionsList[position].SectionID == "Question")
                {
                    SearchViewVisible();
                }
                else
                {
                    SearchIcon.Visibility = ViewStates.Gone;
                    SearchViewGone();
                }
                SetAuditTitle(position);
                SetNextPreviousLayout(position);
                LoadFragment(position);
                next = true;
            }


        }

        /// <summary>
        /// After a successful payment, the toolbar back opens the audit listing and finishes.
        /// Otherwise it opens the landing screen for this audit.
        /// </summary>
        public void OnBackClick(object sender, EventArgs e)
        {
            if (IsPaymentSuccessful )
            {
                Intent i = new Intent(this, typeof(AuditListingActivity));
                i.PutExtra("title", displayName);
                StartActivity(i);
                Finish();
                return;
            }
            Intent i1 = new Intent(this, typeof(AuditLandingActivity));
            i1.PutExtra("id", id);
            i1.PutExtra("title", displayName);
            StartActivity(i1);
        }

        /// <summary>
        /// Maps the section ID at pos to its loader. An unlisted ID loads nothing, so the current
        /// fragment stays. Payment loads with a null payment here, unlike the payment flow started
        /// from the intent.
        /// </summary>
        private void LoadFragment(int pos)
        {
            switch (unifiedAuditSectionsList[pos].SectionID)
            {
                case "AuditDetails":
                    LoadAuditDetailFragment();
                    break;
                case "LocationInformation":
                    LocationInformationFragment();
                    break;
                case "BusinessProfile":
                    BusinessProfileFragment(false);
                    break;
                case "Questions":
                    LoadQuestionsFragment();
                    break;
                case "Payment":
                    LoadPaymentFragment(null);
                    break;
                case "Summary":
                    LoadSummaryFragment();
                    break;
            }
        }
        private void showLoading()
        {
            progress = CShowProgress.getInstance();
            progress.showProgress(this);
        }
        /// <summary>
        /// Posts the reset to the current thread's looper with a one-second delay, so the progress
        /// dialog and the tap guards stay until then. The reset needs progress to be set, which
        /// showLoading does before every call.
        /// </summary>
        private void hideLoading()
        {
            // we will have to call this method after the fragment has been loaded
            Handler handler = new Handler();
            Action action = new Action(() =>
            {
                if (progress != null)
                {
                    progress.hideProgress();
                    next = false;
                    prev = false;
                }
            });
            handler.PostDelayed(action, 1000);

        }
        /// <summary>
        /// Every loader follows the same pattern: show progress, replace the content of
        /// Resource.Id.fragment with a new tagged fragment, commit, then schedule hideLoading.
        /// </summary>
        void LoadAuditDetailFragment()
        {
            showLoading();

            FragmentTransaction fragmentTransaction = SupportFragmentManager.BeginTransaction();
            AuditDetailFragment auditDetailFragment = AuditDetailFragment.newInstance(id, position);
            fragmentTransaction.Replace(Resource.Id.fragment, auditDetailFragment, "AuditDetail");
            fragmentTransaction.Commit();

            hideLoading();

        }

        void LocationInformationFragment()
        {
            showLoading();

            LocationInformationFragment locationInformationFragment = new LocationInformationFragment().newInstance(id, position);
            FragmentTransaction fragmentTransaction = SupportFragmentManager.BeginTransaction();
            fragmentTransaction.Replace(Resource.Id.fragment, locationInformationFragment, "LocationInformation");
            fragmentTransaction.Commit();
            hideLoading();

        }



        /// <summary>
        /// Passes the rejected flag to the fragment; its download requests come back through
        /// DowunlaodAction.
        /// </summary>
        void BusinessProfileFragment(bool isCertificateRejected)
        {
            showLoading();
            BusinessProfileFragment businessProfileFragment = new BusinessProfileFragment().newInstance(id, position, isCertificateRejected);
            businessProfileFragment.action += DowunlaodAction;
            FragmentTransaction fragmentTransaction = SupportFragmentManager.BeginTransaction();
            fragmentTransaction.Replace(Resource.Id.fragment, businessProfileFragment, "BusinessProfile");
            fragmentTransaction.Commit();

            hideLoading();
        }

        /// <summary>
        /// Below API 23 storage permission is granted at install, so nothing is requested. On later
        /// versions, missing write access is requested with request code 1.
        /// </summary>
        void CheckAppPermissions()
        {
            if ((int)Build.VERSION.SdkInt < 23)
            {
                return;
            }
            else
            {
                if (PackageManager.CheckPermission(Android.Manifest.Permission.WriteExternalStorage, PackageName) != Permission.Granted)
                {
                    string[] PermissionsLocation = { Android.Manifest.Permission.WriteExternalStorage };
                    RequestPermissions(PermissionsLocation, 1);

                }
            }
        }

        /// <summary>
        /// A null url shows a no-file error instead of the download dialog.
        /// </summary>
        void DowunlaodAction(String fileN, String url)
        {
            if (!DownloadPopup)
            {
                DownloadPopup = true;
                if (url != null)
                {
                    CheckAppPermissions();
                    try
                    {
                        var dialogFragment = DownloadDialogFragment.getInstance(fileN, url);
                        dialogFragment.action += OpenFile;
                        dialogFragment.cancle += Cancle;
                        dialogFragment.Show(SupportFragmentManager, "tag");
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Error.Localised(), DisplayStrings.Common.NoFileAttach.Localised(), null, null, true);
                }
            }
        }

        void Cancle()
        {
            DownloadPopup = false;
        }

        /// <summary>
        /// Opens the downloaded file in another app. The MIME type comes from the path's extension
        /// in lower case, and the file is passed as a FileProvider content URI with a read grant so
        /// the receiving app can read it. If no app handles the type, the ActivityNotFoundException
        /// is caught and nothing is shown.
        /// </summary>
        void OpenFile(String filePath)
        {
            DownloadPopup = false;
            try
            {
                Java.IO.File file = new Java.IO.File(filePath);

                Intent intent = new Intent();
                intent.AddFlags(ActivityFlags.NewTask);
                intent.SetAction(Intent.ActionView);

                string fileExt = MimeTypeMap.GetFileExtensionFromUrl(filePath);
                string mimeType = MimeTypeMap.Singleton.GetMimeTypeFromExtension(fileExt.ToLower());
                Android.Net.Uri uri = FileProvider.GetUriForFile(this, "com.norlania.connect.provider", file);
                intent.AddFlags(ActivityFlags.GrantReadUriPermission);
                intent.SetDataAndType(uri, mimeType);
                StartActivity(intent);
            }
            catch (ActivityNotFoundException)
            {
            }
        }
        /// <summary>
        /// Also keeps questionFragment so search text can reach it, and shows the search icon.
        /// </summary>
        void LoadQuestionsFragment()
        {
            showLoading();

            SearchIcon.Visibility = ViewStates.Visible;
            FragmentTransaction fragmentTransaction = SupportFragmentManager.BeginTransaction();
            questionFragment = QuestionsFragment.newInstance(id, position, displayName);
            fragmentTransaction.Replace(Resource.Id.fragment, questionFragment, "Questions");
            fragmentTransaction.Commit();
            hideLoading();
        }

        /// <summary>
        /// Subscribes to the fragment's payment result, which IsPaymentSuccessFul uses to switch
        /// the submit button and the back behaviour.
        /// </summary>
        void LoadPaymentFragment(Payment payment)
        {
            showLoading();

            FragmentTransaction fragmentTransaction = SupportFragmentManager.BeginTransaction();
            PaymentFragment paymentFragment = PaymentFragment.newInstance(id, payment, position);
            paymentFragment.IsPaymentSuccessful += IsPaymentSuccessFul;
            fragmentTransaction.Replace(Resource.Id.fragment, paymentFragment, "Payment");
            fragmentTransaction.Commit();

            hideLoading();
        }

        /// <summary>
        /// Success hides the back arrow and shows submit. Failure restores the back arrow and
        /// removes submit from the layout.
        /// </summary>
        private void IsPaymentSuccessFul(bool IsPaymentSuccessful)
        {
            this.IsPaymentSuccessful = IsPaymentSuccessful;
            if (IsPaymentSuccessful)
            {
                audit_detail_back_icon.Visibility = ViewStates.Invisible;
                submitBtn.Visibility = ViewStates.Visible;
            }
            else
            {
                audit_detail_back_icon.Visibility = ViewStates.Visible;
                submitBtn.Visibility = ViewStates.Gone;
            }

        }
        /// <summary>
        /// Keeps summaryfragment for search and routes its download requests to DowunlaodAction.
        /// </summary>
        void LoadSummaryFragment()
        {
            showLoading();

            SearchIcon.Visibility = ViewStates.Visible;
            FragmentTransaction fragmentTransaction = SupportFragmentManager.BeginTransaction();
            summaryfragment = SummaryFragment.newInstance(id, position);

            summaryfragment.action += DowunlaodAction;
            fragmentTransaction.Replace(Resource.Id.fragment, summaryfragment, "Summary");
            fragmentTransaction.Commit();
            hideLoading();
        }

    }
}
