/*
 * Lets a user ask for a password reset by entering a user name and a customer licence id. Submit
 * stays disabled and grey until both fields hold text, and while the licence id field is non-empty
 * a RecyclerView of suggested ids from the login view model is shown; picking one fills the field.
 * On submit, taps less than a second apart are ignored, the keyboard is hidden, field values are
 * copied into the forgot-password view model and validated, and, if the device is online, the
 * request runs on a background task behind a progress indicator. The reply then picks an alert,
 * and on success confirming it opens the Login activity.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using SYDALIX.ReusableListAdapter;
using SYDALIX.UnifiedAudit.AuditListing;
using AlteRix;
using Plugin.Connectivity;
using Xamarin.Essentials;

namespace SYDALIX
{
    [Activity(Label = "ForgotPassword", Theme = "@style/AppTheme.Launcher", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class ForgotPassword : Android.App.Activity
    {
        RecyclerView clidRecyclerView;
        RecyclerView.LayoutManager clidLayoutManager;
        EditText userName;
        EditText clid;
        private TextView pageTitle;
        private TextView pageSubTitle;
        private TextView userNameText;
        private TextView clidText;
        private TextView clid_required;
        private TextView errormessage;
        Button submitButton;
        RelativeLayout forgotbackbutton;
        ImageView backgroundimg;
        ImageView forgotbackicon;
        long LastButtonClickTime;
        LinearLayout forgotPasswordLayout;
        /// <summary>
        /// Static and shared by every instance of this activity.
        /// </summary>
        public static Context mContext = Android.App.Application.Context;
        /// <summary>
        /// Static value set through the two-argument constructor and copied into the licence id
        /// field by the spinner selection handler.
        /// </summary>
        public static string getcustomerid = string.Empty;
        public ForgotPassword()
        {
        }
        public ForgotPassword(string txtstring, bool userClick1)
        {
            getcustomerid = txtstring;
        }
        private int getId(string imagefileName)
        {
            // Looks up a drawable resource id by field name through reflection; Type.GetField
            // returns null for an unknown name, so a name from configuration that matches no
            // drawable makes this line throw.
            var fildid = typeof(Resource.Drawable).GetField(imagefileName).GetValue(null);
            return (int)fildid;
        }
        public void onHideKeyBoard(object sender, EventArgs e)
        {
            try
            {
                var inputMethodManager = (InputMethodManager)GetSystemService(Context.InputMethodService);
                // CurrentFocus is null when no view has focus, so this can throw; the exception is
                // written to the console and the keyboard stays as it was.
                inputMethodManager.HideSoftInputFromWindow(CurrentFocus.WindowToken, HideSoftInputFlags.NotAlways);
            }
            catch (Exception e1)
            {
                System.Console.Write(e1);
            }
        }
        ForgotPasswordViewModel forgot = new ForgotPasswordViewModel();


        LoginUserViewModel loginViewModel = new LoginUserViewModel();
        ResponseModel result = new ResponseModel();
        UIStyles uIStyles = new UIStyles();
        private SharedAppManager sharedObject = SharedAppManager.Instance;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The layout must be set before any FindViewById below, or those lookups find nothing.
            SetContentView(Resource.Layout.ForgotPassword);
            backgroundimg = (ImageView)FindViewById(Resource.Id.login_screen_bg);
            string imageLoc = Configuration.ConfigurationManager.Instance.Configuration.Logo;
            backgroundimg.SetImageResource(getId(imageLoc));
            forgotPasswordLayout = (LinearLayout)FindViewById(Resource.Id.forgotPasswordLayout);
            forgotPasswordLayout.Click += onHideKeyBoard;
            forgotbackicon = (ImageView)FindViewById(Resource.Id.btnback);
            string imagebackLoc = Configuration.ConfigurationManager.Instance.Configuration.ForgotBackButton;
            forgotbackicon.SetImageResource(getId(imagebackLoc));
            pageTitle = (TextView)FindViewById(Resource.Id.forgotPasswordTitle);
            pageSubTitle = (TextView)FindViewById(Resource.Id.forgotPasswordSubTitle);
            userNameText = (TextView)FindViewById(Resource.Id.usernameLabel);
            clidText = (TextView)FindViewById(Resource.Id.clidLabel);
            clid_required = (TextView)FindViewById(Resource.Id.clid_required);
            errormessage = (TextView)FindViewById(Resource.Id.errormsg);
            clidRecyclerView = FindViewById<RecyclerView>(Resource.Id.modelDropdownList);
            clidLayoutManager = new LinearLayoutManager(this);
            clidRecyclerView.SetLayoutManager(clidLayoutManager);
            userName = (EditText)FindViewById(Resource.Id.usernameTxt);
            userName.TextChanged += Textbox_TextChanged;
            submitButton = (Button)FindViewById(Resource.Id.btnSubmitRequest);
            submitButton.SetAllCaps(false);
            clid = (EditText)FindViewById(Resource.Id.clidTxt);
            forgotbackbutton = (RelativeLayout)FindViewById(Resource.Id.forgotbackButton);
            clid.TextChanged += Textbox_TextChanged;
            forgotbackbutton.Click += forgotbackbuttonclick;
            submitButton.Click += SubmitButton_TouchUpInside;

            clidText.Visibility = Android.Views.ViewStates.Visible;
            clid.Visibility = Android.Views.ViewStates.Visible;
            clid_required.Visibility = Android.Views.ViewStates.Visible;

            clidRecyclerView.Visibility = Android.Views.ViewStates.Visible;

            // Starts disabled because both text fields begin empty; Textbox_TextChanged enables it
            // later.
            EnableSubmit(false);

            try
            {
                AddDefaultStrings();
            }
            catch (Exception e)
            {
                CommonFunctionality.alertDialogShow(this, StringExtensionClass.Localised(DisplayStrings.Common.Error), StringExtensionClass.Localised(DisplayStrings.Common.GeneralError));
            }
            // Assigned after the views are set up; the submit and request code null-check it
            // before showing or hiding progress.
            cShowProgress = CShowProgress.getInstance();
            SetAutomationId();
        }
        private void SetAutomationId()
        {
            // Each view gets a fixed ContentDescription name rather than localised text, giving it
            // a constant label to be found by.
            backgroundimg.ContentDescription = "imgLogo";
            forgotbackicon.ContentDescription = "btnBack";
            pageTitle.ContentDescription = "lblPageTitle";
            pageSubTitle.ContentDescription = "lblPageSubTitle";
            userNameText.ContentDescription = "lblUsername";
            clidText.ContentDescription = "lblClid";
            errormessage.ContentDescription = "lblError";
            userName.ContentDescription = "txtUserName";
            clid.ContentDescription = "txtClid";
            submitButton.ContentDescription = "btnSubmit";
            clidRecyclerView.ContentDescription = "rvClid";
        }

        CShowProgress cShowProgress = null;
        public void AddDefaultStrings()
        {
            pageTitle.Text = StringExtensionClass.Localised(DisplayStrings.Login.forgotPassword);
            pageSubTitle.Text = StringExtensionClass.Localised(DisplayStrings.ForgotPassword.ResetPassword);
            userNameText.Text = StringExtensionClass.Localised(DisplayStrings.Login.Username);
            userName.Hint = StringExtensionClass.Localised(DisplayStrings.Common.TypeHere);
            clidText.Text = StringExtensionClass.Localised(DisplayStrings.Common.CustomerLicenceId);
            clid.Hint = StringExtensionClass.Localised(DisplayStrings.Common.TypeHere);
            submitButton.Text = StringExtensionClass.Localised(DisplayStrings.Common.Submit);
        }


        public void forgotbackbuttonclick(object sender, EventArgs e)
        {
            OnDestroy();
            OnBackPressed();
        }
        private async void RequestForgotPasswordAsync()
        {
            try
            {
                // ForgotPassword runs on a worker thread and its reply is stored in the result
                // field; the code after the await goes on to use that field.
                await System.Threading.Tasks.Task.Factory.StartNew(() => result = forgot.ForgotPassword(null));
                // Progress is hidden before the reply is read, so it is dismissed whatever the
                // outcome.
                cShowProgress?.hideProgress();
                if (result.ResultType == string.Empty)
                {
                    CommonFunctionality.alertDialogWithOkButtonShow(this, "", StringExtensionClass.Localised(DisplayStrings.Login.Failure), () => { });
                }
                else if (result.ResultType == "OK")
                {
                    // On confirming the success alert, the activity is torn down and the Login
                    // screen is started.
                    MainThread.BeginInvokeOnMainThread(() => CommonFunctionality.alertDialogWithOkButtonShow(this, StringExtensionClass.Localised(DisplayStrings.Common.Success), StringExtensionClass.Localised(DisplayStrings.Login.InstructionSent), () =>
                   {
                       OnDestroy();
                       Intent intent = new Intent(this, typeof(Login));
                       this.StartActivity(intent);
                   }));
                }
                else if (result.Errors.Count > 0)
                {
                    CommonFunctionality.alertDialogWithOkButtonShow(this, "", StringExtensionClass.Localised(result.Errors[0].Message), () => { });
                }

            }
            catch (Exception e)
            {
                cShowProgress?.hideProgress();
                CommonFunctionality.alertDialogWithOkButtonShow(this, "", StringExtensionClass.Localised(DisplayStrings.Common.GeneralError), () => { });
            }
        }
        protected override void OnResume()
        {
            base.OnResume();
            // Resetting the debounce time means the first tap after returning to the screen is
            // never ignored.
            LastButtonClickTime = 0;
            if (errormessage != null)
                if (errormessage.Visibility.Equals(ViewStates.Visible))
                {
                    errormessage.Visibility = ViewStates.Gone;
                }
        }
        public void HideErrorMessage()
        {
            // Hides the error label 4000 ms later, on the thread that calls this method.
            new Handler().PostDelayed(() =>
            {
                if (errormessage != null)
                    if (errormessage.Visibility.Equals(ViewStates.Visible))
                    {
                        errormessage.Visibility = ViewStates.Gone;
                    }
            }, 4000);
        }

        public void SubmitButton_TouchUpInside(object sender, EventArgs e)
        {
            // ElapsedRealtime is a clock counting from boot, so the gap cannot go negative through
            // a change to wall time; with an accepted tap at 5000 ms, a tap at 5600 is dropped and
            // one at 6200 goes through.
            if (SystemClock.ElapsedRealtime() - LastButtonClickTime < 1000)
            {
                return;
            }
            // The time is stored only for accepted taps, so dropped taps do not extend the
            // one-second window.
            LastButtonClickTime = SystemClock.ElapsedRealtime();

            try
            {
                var inputMethodManager = (InputMethodManager)GetSystemService(Context.InputMethodService);
                inputMethodManager.HideSoftInputFromWindow(CurrentFocus.WindowToken, HideSoftInputFlags.NotAlways);
            }
            catch (Exception e1)
            {
                System.Console.Write(e1);
            }
            // Copies the current field text into the view model, which Validation then checks.
            SetValues();
            if (forgot.Validation())
            {
                // The user name and licence id are stored for offline use before the connectivity
                // check, so this happens even when the request is not sent.
                sharedObject?.SetUserSessionForOffline(forgot.UserName, forgot.CustomerLicenseId);

                try
                {
                    if (CrossConnectivity.Current.IsConnected)
                    {
                        if (cShowProgress != null)
                        {
                            cShowProgress.showProgress(this);
                        }
                        // Not awaited: the click handler returns at once, and the request method
                        // shows its own alerts and hides progress.
                        RequestForgotPasswordAsync();
                    }
                    else
                    {
                        CommonFunctionality.alertDialogShow(this, StringExtensionClass.Localised(DisplayStrings.Common.Error), StringExtensionClass.Localised(DisplayStrings.Common.Offline));
                    }
                }
                catch (Exception)
                {
                    CommonFunctionality.alertDialogShow(this, StringExtensionClass.Localised(DisplayStrings.Common.Error), StringExtensionClass.Localised(DisplayStrings.Common.GeneralError));
                }

            }
            else
            {
                CommonFunctionality.alertDialogWithOkButtonShow(this, "", StringExtensionClass.Localised(DisplayStrings.Common.GeneralError), () => { });
            }
        }
        internal void SelectedItem(object sender, ListAdapterClickEventArgs args)
        {
            // A sender that is not a string sets the field to null text. Setting the text raises
            // TextChanged, which may show the list again, so the list is hidden only after this
            // line.
            clid.Text = sender as string;
            clidRecyclerView.Visibility = ViewStates.Gone;
        }
        public void LicenseIdDropDown()
        {
            try
            {
                // Suggestions are built only when the shared licence id collection holds at least
                // one entry; otherwise the list's visibility is left as it was.
                if (Constants.AllCustomerLicenseIds != null && Constants.AllCustomerLicenseIds.Count > 0)
                {
                    List<string> fetchid = loginViewModel.FillDropdown();

                    // An empty or null suggestion list hides the RecyclerView instead of showing
                    // an empty box.
                    clidRecyclerView.Visibility = fetchid != null && fetchid.Count > 0 ? ViewStates.Visible : ViewStates.Gone;

                    if (fetchid != null && fetchid.Count > 0)
                    {
                        // Each row shows the id string, and a tap calls SelectedItem with that
                        // string as the sender.
                        var recyclerViewAdapterText = new ListAdapter<string, ListAdapterViewHolder>(fetchid, (custID, holder) => holder.genericText.Text = custID, Resource.Layout.SimpleListAdapter, SelectedItem, false);
                        clidRecyclerView.SetAdapter(recyclerViewAdapterText);

                        var dividerItemDecoration = new DividerItemDecoration(clidRecyclerView.Context, LinearLayoutManager.Vertical);
                        clidRecyclerView.AddItemDecoration(dividerItemDecoration);
                    }
                }
            }
            catch (Exception e)
            {
            }
        }

        private void customeridspinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            Spinner spinner = (Spinner)sender;
            // Takes the licence id from the static value and not from the spinner's selection,
            // then syncs the view model.
            clid.Text = getcustomerid;
            SetValues();
        }

        public void RedirectPreviousScreenAlert(string message)
        {
            CommonFunctionality.alertDialogShow(this, StringExtensionClass.Localised(DisplayStrings.Common.Success), message, () =>
            {
                OnDestroy();
                Intent intent = new Intent(this, typeof(Login));
                this.StartActivity(intent);
            }, null, false, null, null);
        }

        public void ClearValues()
        {
            userName.Text = "";
            clid.Text = "";
            // Clearing both fields already raises TextChanged, but the explicit call leaves the
            // button disabled however those handlers run.
            EnableSubmit(false);
        }

        public void SetValues()
        {
            // The user name is trimmed while the licence id is taken as typed, spaces included.
            forgot.UserName = userName.Text.Trim();
            if (clid.Text == "")
            {
                forgot.CustomerLicenseId = clid.Text;
            }
            else
            {
                forgot.CustomerLicenseId = clid.Text;
            }
        }
        private void EnableSubmit(bool isEnabled)
        {
            submitButton.Enabled = isEnabled;
            // Enabled state and background drawable change together, so the button looks disabled
            // whenever it is.
            submitButton.SetBackgroundResource(isEnabled ? Resource.Drawable.drk_blue_button : Resource.Drawable.button_gray);
        }
        protected void Textbox_TextChanged(object sender, EventArgs e)
        {
            // The user name is trimmed but the licence id is not, so a user name of only spaces
            // keeps Submit disabled while a licence id of a single space enables it.
            bool valuesEmpty = (string.IsNullOrEmpty(userName.Text.Trim()) || string.IsNullOrEmpty(clid.Text));

            EnableSubmit(!valuesEmpty);

            // The suggestion list is refreshed only for edits in the licence id field, and is
            // hidden once that field is empty.
            if (sender == clid)
            {
                if (!string.IsNullOrEmpty(clid.Text))
                {
                    LicenseIdDropDown();
                }
                else
                {
                    clidRecyclerView.Visibility = ViewStates.Gone;
                }

            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Finish runs after the base call, so reaching this method also closes the activity.
            Finish();
        }
    }
}
