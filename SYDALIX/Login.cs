/*
 * An Android activity that takes a user name, password and customer licence id and signs the user
 * in, against locally stored credentials when the device is offline or through the login view
 * model when it is online. OnCreate builds the views and wires their events in initialize, and
 * OnStart then prefills the fields from remembered details. Text changes keep the login button
 * enabled only while all three fields hold text. A tap on the login button or a successful
 * fingerprint result leads into OfflineLogin or OnlineLogin; both save the credentials through
 * SaveLoggedInUser and, on success, open HomeActivity through RedirectingToIncidence. Session
 * state moves between methods through the SharedAppManager singleton, and a static field keeps the
 * most recently created instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Preferences;
using Android.Provider;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.Core.Hardware.Fingerprint;
using AndroidX.RecyclerView.Widget;
using SYDALIX.Account;
using SYDALIX.BagroundService.AuditListing;
using EMA.CryptLib;
using SYDALIX.Configuration;
using SYDALIX.Controller.HomeActivity;
using SYDALIX.ReusableListAdapter;
using SYDALIX.UnifiedAudit.AuditListing;
using AlteRix;
using AlteRix.Models;
using Newtonsoft.Json;
using Plugin.Connectivity;
using static AlteRix.DisplayStrings;

namespace SYDALIX
{
    /// <summary>
    /// The activity always runs in portrait and opens with the launcher theme.
    /// </summary>
    [Activity(Label = "Login", Theme = "@style/AppTheme.Launcher", ScreenOrientation = ScreenOrientation.Portrait)]
    public class Login : Activity
    {
        #region Variable declaration

        public System.Action BackgroundUrlCompletionHandler { get; private set; }

        private AlteRix.LoginUserViewModel loginViewModel = new AlteRix.LoginUserViewModel();
        private LanguageStringsViewModel languageStringsViewModel = new LanguageStringsViewModel();
        private UIStyles uIStyles = new UIStyles();
        /// <summary>
        /// Holds the latest online login result. OnlineLogin replaces it from a background task,
        /// and SaveLoggedInUser and the expiry checks read it, so on the offline path it is still
        /// the initial empty model unless an earlier online attempt on this instance replaced it.
        /// </summary>
        LoginResponseModel loginResponseModel = new LoginResponseModel();
        AccessTokenResponseModel accessTokenResponseModel = new AccessTokenResponseModel();
        /// <summary>
        /// Static, so its value is shared by every Login instance and outlives each one; the
        /// remember-me click toggles it and SaveLoggedInUser passes it on when saving credentials.
        /// </summary>
        public static bool isCheckboxSelected = false;
        public static bool isDropdownSelected = true;
        private LanguageStrings languageStrings = new LanguageStrings();
        /// <summary>
        /// Static so the field initializer for common can use it, since an instance field
        /// initializer cannot refer to this.
        /// </summary>
        public static Context mContext = Application.Context;
        private RecyclerView clidRecyclerView;
        private RecyclerView.LayoutManager clidLayoutManager;
        /// <summary>
        /// Written by the two-argument constructor and copied into the licence field by
        /// Customerdropdownbutton1_Click; being static, it keeps the last value across instances.
        /// </summary>
        public static string getcustomerid = string.Empty;

        private EntropyVersionCompatibilityViewModel entropyVersionCompatibilityViewModel;
        private EntropyVersionResponseModel entropyVersionResponseModel;

        #endregion


        #region View Definition
        /// <summary>
        /// Set in OnCreate and returned by getInstance, so it refers to the most recently created
        /// Login.
        /// </summary>
        private static Login login;
        LinearLayout customerlicidLayout;
        EditText usernameEt;
        EditText passwordEt;
        EditText customerlicspinnertv;
        TextView forgotpassword;
        TextView titletext, usernametext, passwordtext, customeridtext, touchid, register, errormessage;
        TextView touchtext, facetext;
        Button loginbutton;
        CheckBox rememberme;
        ImageView touchidimg, backgroundimg, touchimg, faceimg;

        RelativeLayout loginLayout;
        bool userClick = false;
        CShowProgress cShowProgress;
        /// <summary>
        /// Neither constructor assigns this readonly field, so it stays null.
        /// </summary>
        private readonly Bundle bundle;

        /// <summary>
        /// The shared singleton that carries user name, licence id, token and language strings
        /// between this screen and the rest of the app.
        /// </summary>
        SharedAppManager sharedObject = SharedAppManager.Instance;

        #endregion
        #region ViewLifeCycle
        public Login() { }
        /// <summary>
        /// Android creates activities through the parameterless constructor, so this one runs only
        /// when code builds the object directly; it overwrites the static getcustomerid for every
        /// instance.
        /// </summary>
        public Login(string txtstring, bool userClick1)
        {
            getcustomerid = txtstring;
            this.userClick = userClick1;
        }
        CommonFunctionality common = new CommonFunctionality(mContext);

        /// <summary>
        /// Order matters: the layout must be set before initialize can find views, and
        /// SetAutomationId and AddDefaultStrings use the fields that initialize fills. If
        /// initialize throws partway, the later fields stay null and those two methods stop at
        /// their first null view inside their own try blocks.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.LoginActivity);
            try
            {
                // Any failure while loading the recent user's language strings is swallowed so the
                // screen still opens.
                loginViewModel.GetRecentLoggedinUserLanguageStrings();
            }
            catch (Exception e)
            {
            }

            #region Beginning of the session

            try
            {
                login = this;
                // The handler is detached before disposal so a repeated OnCreate does not leave
                // two subscriptions, and it is then attached to the instance that Current returns
                // after disposal.
                CrossConnectivity.Current.ConnectivityChanged -= OnNetworkStatusChanged;
                CrossConnectivity.Current.Dispose();
                CrossConnectivity.Dispose();
                CrossConnectivity.Current.ConnectivityChanged += OnNetworkStatusChanged;

                // Receives the bundle field, which is null here, not savedInstanceState.
                Xamarin.Essentials.Platform.Init(this, bundle);
            }
            catch (Exception ex)
            {
                var errorMessage = ex.Message;
            }

            // Session
            try
            {
                // Sessions last 20 minutes; OnUserInteraction pushes the expiry back and
                // HandleSessionExpired finishes this activity when the time runs out.
                SessionManager.Instance.SessionDuration = TimeSpan.FromMinutes(20);
                SessionManager.Instance.OnSessionExpired = new EventHandler(HandleSessionExpired);
            }
            catch (Exception ex)
            {
                var errorMessage = ex.Message;
            }

            #endregion

            try
            {
                initialize();
            }
            catch (Exception ex)
            {
                var errorMessage = ex.Message;
            }

            SetAutomationId();

            AddDefaultStrings();
        }



        public static Login getInstance()
        {
            return login;
        }


        /// <summary>
        /// When connectivity returns, queued background uploads start through
        /// BagroundFileUpload.GetObject; when it drops, the flag is only read again.
        /// </summary>
        void OnNetworkStatusChanged(object sender, EventArgs e)
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                BagroundFileUpload.GetObject();
            }
            else
            {
                var check = CrossConnectivity.Current.IsConnected;
            }
        }

        #region Session

        /// <summary>
        /// Every touch or key interaction on this screen restarts the session window.
        /// </summary>
        public override void OnUserInteraction()
        {
            base.OnUserInteraction();
            SessionManager.Instance.ExtendSession();
        }

        public void HandleSessionExpired(object sender, EventArgs e)
        {
            this.Finish();
        }

        #endregion


        /// <summary>
        /// Runs each time the activity becomes visible again, so remembered details replace the
        /// user name and licence id typed before leaving; the password field is left as it was.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            try
            {
                ActionOnViewLoad();
            }
            catch (Exception ex)
            {
            }

        }

        /// <summary>
        /// Hides an error that is still visible, so a message does not persist across a return to
        /// the screen.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            try
            {
                if (errormessage != null)
                {
                    if (this.errormessage.Visibility == ViewStates.Visible)
                    {

                        this.errormessage.Visibility = ViewStates.Gone;
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// This overload does not override a lifecycle method, so Android never calls it. When code
        /// calls it, it restarts Login with ClearTop, which removes any activities above an
        /// existing Login in the task.
        /// </summary>
        public void OnResume(Bundle savedInstance)
        {
            base.OnResume();
            try
            {
                Intent i = new Intent();
                i.SetClass(BaseContext, typeof(Login));
                i.SetFlags(ActivityFlags.ClearTop);
                this.StartActivity(i);
            }
            catch (Exception ex)
            {

            }
        }


        #endregion
        #region OverridingMethods
        /// <summary>
        /// With no focused view, CurrentFocus is null; the NullReferenceException that follows is
        /// caught and written to the console.
        /// </summary>
        public void onHideKeyBoard(object sender, EventArgs e)
        {
            try
            {

                var inputMethodManager = (InputMethodManager)GetSystemService(Context.InputMethodService);
                inputMethodManager.HideSoftInputFromWindow(CurrentFocus.WindowToken, HideSoftInputFlags.NotAlways);
            }
            catch (Exception ex)
            {
                System.Console.Write(ex);
            }
        }

        #endregion
        #region declaringMethods

        public void initialize()
        {
            cShowProgress = CShowProgress.getInstance();


            backgroundimg = (ImageView)FindViewById(Resource.Id.imgBackground);

            // The configured logo name is looked up as a field of the drawable resource class by
            // reflection. If no field has that name, GetField returns null and GetValue throws,
            // which OnCreate catches, so the rest of initialize does not run.
            string uri = ConfigurationManager.Instance.Configuration.Logo;
            int imageResource = (int)typeof(Resource.Drawable).GetField(uri).GetValue(null);

            backgroundimg.SetImageResource(imageResource);

            loginLayout = (RelativeLayout)FindViewById(Resource.Id.Login_layout);
            loginLayout.Click += onHideKeyBoard;

            touchimg = (ImageView)FindViewById(Resource.Id.imgTouchid);
            touchimg.SetImageResource(Resource.Drawable.fingerprint);


            faceimg = (ImageView)FindViewById(Resource.Id.imgFaceBased);
            faceimg.SetImageResource(Resource.Drawable.EnableFace1);

            touchtext = (TextView)FindViewById(Resource.Id.txtunlockusingtouchid);

            facetext = (TextView)FindViewById(Resource.Id.txtunlockusingfaceid);

            usernametext = FindViewById<TextView>(Resource.Id.txtusername);
            passwordtext = FindViewById<TextView>(Resource.Id.txtpassword);
            titletext = FindViewById<TextView>(Resource.Id.txttitle);
            customeridtext = FindViewById<TextView>(Resource.Id.txtcustomerlicenceid);
            // clidLayout, customeridLayout and customerlicidLayout all find the same
            // customeridlayout view, so the visibility rules at the end of this method override
            // the Visible set further down.
            LinearLayout clidLayout = FindViewById<LinearLayout>(Resource.Id.customeridlayout);

            LinearLayout customeridLayout = FindViewById<LinearLayout>(Resource.Id.customeridlayout);

            // Lists the stored licence ids under the licence field; LicenseIdDropDown fills it and
            // several handlers hide it.
            clidRecyclerView = FindViewById<RecyclerView>(Resource.Id.date_effective_rv);
            clidLayoutManager = new LinearLayoutManager(this);
            clidRecyclerView.SetLayoutManager(clidLayoutManager);

            usernameEt = FindViewById<EditText>(Resource.Id.usernametextbox);
            usernameEt.SetBackgroundResource(Resource.Drawable.blackroundcorner);
            register = FindViewById<TextView>(Resource.Id.btnRegister);
            register.Click += onRegistertap;
            usernameEt.TextChanged += Textbox_TextChanged;

            passwordEt = FindViewById<EditText>(Resource.Id.passwordtextbox);
            passwordEt.SetBackgroundResource(Resource.Drawable.blackroundcorner);

            passwordEt.TextChanged += Textbox_TextChanged;

            customerlicidLayout = (LinearLayout)FindViewById<LinearLayout>(Resource.Id.customeridlayout);
            customerlicspinnertv = FindViewById<EditText>(Resource.Id.customeridedittext);
            customerlicspinnertv.SetBackgroundResource(Resource.Drawable.blackroundcorner);
            customerlicspinnertv.SetSingleLine(true);
            customerlicspinnertv.Hint = Common.SelectOrType.Localised();
            customerlicspinnertv.TextChanged += Textbox_TextChanged;
            // A tap opens or closes the id list, and losing focus closes it.
            customerlicspinnertv.Click += ClidKeyPressed;
            customerlicspinnertv.FocusChange += Customerlicspinnertv_FocusChange;





            errormessage = FindViewById<TextView>(Resource.Id.errormessage);

            forgotpassword = FindViewById<TextView>(Resource.Id.btnForgotPassword);
            forgotpassword.Click += onTapOfForgotPassword;

            register.Visibility = ViewStates.Visible;
            titletext.Visibility = ViewStates.Gone;
            customerlicidLayout.Visibility = ViewStates.Visible;
            clidRecyclerView.Visibility = ViewStates.Visible;
            customerlicspinnertv.Visibility = ViewStates.Visible;

            touchimg.Click += OnTouchIdtap;
            loginbutton = FindViewById<Button>(Resource.Id.btnLogin);
            loginbutton.Click += onClickLoginButton;
            // Starts disabled; Textbox_TextChanged enables it once the user name, password and
            // licence id all hold text.
            loginbutton.Enabled = false;

            rememberme = FindViewById<CheckBox>(Resource.Id.checkBox1);
            // Checked state is tracked by flipping the static flag on each click rather than by
            // reading Checked, so the flag and the box agree only while the code that sets the box
            // also sets the flag. When the flag turns on, the current user name and password are
            // written to user defaults.
            rememberme.Click += delegate
            {
                if (isCheckboxSelected == false)
                {
                    isCheckboxSelected = true;
                    common.AddStringToUserDefaults(usernameEt.Text.Trim(), "UserName");
                    common.AddStringToUserDefaults(passwordEt.Text, "Password");
                    common.GetStringFromUserDefaults("UserName").ToString();
                    common.GetStringFromUserDefaults("Password").ToString();
                }
                else
                {
                    isCheckboxSelected = false;
                }
            };


            // A non-empty dictionary maps user name to licence id, and the last entry fills both
            // fields. ActionOnViewLoad later uses the first entry, so with more than one entry the
            // first one ends up on screen. An empty dictionary falls back to the last shared
            // licence id; null leaves the fields alone.
            Dictionary<string, string> userdetails = loginViewModel.RememberMe();

            if (userdetails != null)
            {
                if (userdetails.Count > 0)
                {
                    this.usernameEt.Text = userdetails.Keys.Last();

                    this.customerlicspinnertv.Text = userdetails.Values.Last();
                    isCheckboxSelected = true;
                }
                else
                {
                    if (sharedObject.AllCustomerLicenseIds != null && sharedObject.AllCustomerLicenseIds.Any())
                    {
                        this.customerlicspinnertv.Text = sharedObject.AllCustomerLicenseIds.Last();
                    }
                }

            }

            loginViewModel.UserLoggedInDetails();
            // The licence layout ends Visible only when the list has no more than one id,
            // fingerprint login is enabled, the device has fingerprint hardware, tgpref is true
            // and passwordChanged is false. For example, two stored ids always give Gone. A null
            // list is set Gone first but still reaches the fingerprint check, because the
            // null-conditional comparison with 1 is false.
            List<string> customerLicIds = loginViewModel.FillDropdown();
            if (customerLicIds == null)
            {
                clidLayout.Visibility = ViewStates.Gone;
            }
            if (customerLicIds?.Count > 1)
            {
                clidLayout.Visibility = ViewStates.Gone;
            }
            else if (common.IsFingerPrintLoginEnabled() == true)
            {
                if (devicehasFringerprint() == true)
                {

                    clidLayout.Visibility = ViewStates.Visible;

                }
                else
                {
                    clidLayout.Visibility = ViewStates.Gone;
                }
            }
            else
            {
                clidLayout.Visibility = ViewStates.Gone;
            }
            if (common.GetBoolfromUserDefaults("tgpref") == false)
            {
                clidLayout.Visibility = ViewStates.Gone;
            }

            if (common.GetBoolfromUserDefaults("passwordChanged") == true)
            {
                clidLayout.Visibility = ViewStates.Gone;
            }


        }

        /// <summary>
        /// Gives each view a fixed content description, which accessibility services and lookups by
        /// description can read; the first null view throws and the remaining assignments are
        /// skipped.
        /// </summary>
        private void SetAutomationId()
        {
            try
            {
                backgroundimg.ContentDescription = "imgLogo";
                touchimg.ContentDescription = "imgTouchId";
                faceimg.ContentDescription = "imgFaceId";
                touchtext.ContentDescription = "lblTouchId";
                facetext.ContentDescription = "lblFaceId";
                titletext.ContentDescription = "lbltitle";
                usernametext.ContentDescription = "lblUsername";
                passwordtext.ContentDescription = "lblPassword";
                customeridtext.ContentDescription = "lblCustomerId";
                usernameEt.ContentDescription = "txtUsername";
                passwordEt.ContentDescription = "txtPassword";
                customerlicspinnertv.ContentDescription = "txtCustomerId";
                clidRecyclerView.ContentDescription = "rvClid";
                forgotpassword.ContentDescription = "btnForgotPassword";
                loginbutton.ContentDescription = "btnLogin";
                rememberme.ContentDescription = "ckbRememberMe";
                register.ContentDescription = "btnRegister";
                errormessage.ContentDescription = "lblError";
            }
            catch (Exception ex)
            { }
        }

        private void Customerlicspinnertv_FocusChange(object sender, View.FocusChangeEventArgs e)
        {
            if (!e.HasFocus)
            {
                clidRecyclerView.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Does nothing unless the shared licence id list has entries. Each call sets a new adapter
        /// and adds one more divider decoration to the same RecyclerView.
        /// </summary>
        public void LicenseIdDropDown()
        {
            try
            {
                if (sharedObject.AllCustomerLicenseIds != null && sharedObject.AllCustomerLicenseIds.Count > 0)
                {
                    List<string> customerLicIds = loginViewModel.FillDropdown();


                    clidRecyclerView.Visibility = (customerLicIds != null && customerLicIds.Count > 0) ? ViewStates.Visible : ViewStates.Gone;
                    if (customerLicIds != null && customerLicIds.Count > 0)
                    {
                        // Each row's text is the id itself; SelectedItem receives the tapped row.
                        var CLIDAdapter = new ReusableListAdapter.ListAdapter<string, ReusableListAdapter.ListAdapterViewHolder>(customerLicIds,
                       (custID, holder) =>
                       {
                           holder.genericText.Text = custID;
                       }, Resource.Layout.RowListAdapter, SelectedItem, false);
                        clidRecyclerView.SetAdapter(CLIDAdapter);

                        DividerItemDecoration dividerItemDecoration = new DividerItemDecoration(clidRecyclerView.Context,
                          LinearLayoutManager.Vertical);
                        clidRecyclerView.AddItemDecoration(dividerItemDecoration);
                    }
                }
            }
            catch (Exception ex)
            {

            }



        }

        /// <summary>
        /// The sender is the tapped id; anything that is not a string gives null, which leaves the
        /// field empty.
        /// </summary>
        internal void SelectedItem(object sender, ListAdapterClickEventArgs arg2)
        {
            customerlicspinnertv.Text = sender as string;
            clidRecyclerView.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Fills the licence field with the id kept by the two-argument constructor.
        /// </summary>
        private void Customerdropdownbutton1_Click(object sender, EventArgs e)
        {
            this.customerlicspinnertv.Text = getcustomerid;
        }


        /// <summary>
        /// The EditText's Selected flag serves as an open/closed toggle: the first tap sets it and
        /// builds the list, and the next tap clears it and hides the list.
        /// </summary>
        private void ClidKeyPressed(object sender, EventArgs e)
        {
            customerlicspinnertv.Selected = !customerlicspinnertv.Selected;
            if (customerlicspinnertv.Selected)
            {
                LicenseIdDropDown();
            }
            else
            {
                clidRecyclerView.Visibility = ViewStates.Gone;
            }

        }

        /// <summary>
        /// Only the user name is trimmed, so a name of spaces counts as empty while a password or
        /// licence id of spaces still enables the button.
        /// </summary>
        void Textbox_TextChanged(object sender, EventArgs e)
        {
            //Check for all text boxes are filled

            bool isEnabled = ((string.IsNullOrEmpty(usernameEt.Text.Trim()) || string.IsNullOrEmpty(passwordEt.Text) || string.IsNullOrEmpty(customerlicspinnertv.Text)) ? false : true);
            EnableSubmit(isEnabled);
        }

        void EnableSubmit(bool isEnabled)
        {
            loginbutton.Enabled = isEnabled;
            loginbutton.SetBackgroundResource(isEnabled ? Resource.Drawable.shape : Resource.Drawable.buttonroundcornerUnclicked);
        }

        /// <summary>
        /// Restores the session from stored user defaults. When online and a stored token model
        /// exists that IsValidAccessToken rejects, temporary data is cleared and the expiry alert
        /// stops the flow. In every other case the local login details and language strings are
        /// loaded, OnDestroy runs directly (its override calls Finish), and HomeActivity opens.
        /// </summary>
        public void IfUserLoggedInPushToHome(object sender, EventArgs e)
        {
            sharedObject.SetUserSessionForOffline(common.GetStringFromUserDefaults("UserName"), common.GetStringFromUserDefaults("CustomerLicenseId"));

            if (CrossConnectivity.Current.IsConnected)
            {
                var tokenResponse = common.GetStringFromSharedPreference("AccessTokenResponseModel");
                if (tokenResponse != null)
                {
                    var responseModel = JsonConvert.DeserializeObject<AccessTokenResponseModel>(tokenResponse);

                    sharedObject.SetUserSession(responseModel);
                    // A stored value that deserializes to null skips the token check and continues
                    // to the home screen.
                    if (responseModel != null && !common.IsValidAccessToken(sharedObject.UserName, sharedObject.CustomerLicenseId))
                    {
                        common.ClearTemporaryUserData();
                        common.ClearTemporaryUserData();
                        DisplaySessionAlert(uIStyles.AddLangStringsMessage("Mobile:TokenExpire:Message"));
                        return;
                    }
                }
            }
            FetchLocalLoginInfo();
            GetLanguageStringsOffline();

            this.OnDestroy();

            Intent i = new Intent(this, typeof(HomeActivity));
            this.StartActivity(i);
        }

        /// <summary>
        /// The single button of the non-cancelable alert starts a fresh Login through
        /// LogoutIfTokenExpires.
        /// </summary>
        public void DisplaySessionAlert(string message)
        {
            CommonFunctionality.alertDialogShow(this, "",
                  message, () =>
                  {
                      LogoutIfTokenExpires();
                  },
                  null, false, uIStyles.AddLangStringsMessage("MobileApp:Yes"));

        }

        /// <summary>
        /// Starts a new Login instance without finishing this one.
        /// </summary>
        public void LogoutIfTokenExpires()
        {
            Intent i = new Intent(this, typeof(Login));
            this.StartActivity(i);
        }


        /// <summary>
        /// The shared licence id list is refreshed first because the fallback branch here and
        /// LicenseIdDropDown both read it. A remembered user takes precedence and ticks the
        /// checkbox; initialize has already set the static flag in the same case, so the box and
        /// the flag agree.
        /// </summary>
        public void ActionOnViewLoad()
        {
            try
            {
                string userName = usernameEt.Text.Trim();
                string CustomerLicenseId = customerlicspinnertv.Text;
                sharedObject.SetCustomerLicensceIDs(loginViewModel.LoggedInUserCutomerLicenseIds());
                Dictionary<string, string> userdetails = loginViewModel.RememberMe();
                if (userdetails != null && userdetails.Count > 0)
                {
                    userName = userdetails.Keys.First();

                    CustomerLicenseId = userdetails.Values.First();
                    userdetails.Values.First();
                    rememberme.Checked = true;
                    this.usernameEt.Text = userName;

                    this.customerlicspinnertv.Text = CustomerLicenseId;
                }
                else if (sharedObject.AllCustomerLicenseIds != null && sharedObject.AllCustomerLicenseIds.Any())
                {
                    this.customerlicspinnertv.Text = sharedObject.AllCustomerLicenseIds.First();
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Fills labels and hints with localised text; a null view stops the remaining assignments.
        /// </summary>
        public void AddDefaultStrings()
        {
            try
            {
                titletext.Text = DisplayStrings.Login.SCMTitle.Localised();
                usernametext.Text = DisplayStrings.Login.Username.Localised();
                passwordtext.Text = DisplayStrings.Login.Password.Localised();
                customeridtext.Text = Common.CustomerLicenceId.Localised();
                rememberme.Text = DisplayStrings.Login.RememberMe.Localised();
                loginbutton.Text = DisplayStrings.Login.login.Localised();
                forgotpassword.Text = DisplayStrings.Login.forgotPassword.Localised();
                facetext.Text = Biometry.EnableFace.Localised();
                touchtext.Text = DisplayStrings.Login.UnlockUsingTouchId.Localised();

                usernameEt.Hint = Common.TypeHere.Localised();
                passwordEt.Hint = Common.TypeHere.Localised();
                customerlicspinnertv.Hint = Common.SelectOrType.Localised();
                register.Text = DisplayStrings.Login.NewUserRegister.Localised();
            }
            catch (Exception ex)
            {
            }
        }


        /// <summary>
        /// The view model gets the trimmed user name, while the shared session gets the raw text.
        /// An empty licence id is replaced by a fixed value before it reaches the view model.
        /// </summary>
        public void SetValues()
        {
            sharedObject.SetUserSessionForOffline(this.usernameEt.Text, this.customerlicspinnertv.Text);
            loginViewModel.UserName = usernameEt.Text.Trim(); ;
            loginViewModel.Password = passwordEt.Text;
            if (customerlicspinnertv.Text == "")
            {
                loginViewModel.UserSelectedCustomerLicenseId = "151515";
            }
            else
            {
                loginViewModel.UserSelectedCustomerLicenseId = customerlicspinnertv.Text;
            }
        }

        /// <summary>
        /// Used by fingerprint login; the stored values pass through without trimming and without
        /// the empty-id fallback.
        /// </summary>
        public void SetValues(string userName, string customerLicId, string password)
        {
            sharedObject.SetUserSessionForOffline(userName, customerLicId);
            loginViewModel.UserName = userName;
            loginViewModel.Password = password;
            loginViewModel.UserSelectedCustomerLicenseId = customerLicId;
        }

        public void onClickLoginButton(object sender, EventArgs e)
        {
            try
            {

                var inputMethodManager = (InputMethodManager)GetSystemService(Context.InputMethodService);
                inputMethodManager.HideSoftInputFromWindow(CurrentFocus.WindowToken, HideSoftInputFlags.NotAlways);
            }
            catch (Exception ex)
            {
                System.Console.Write(ex);
            }

            if (cShowProgress != null)
                cShowProgress.showProgress(this);

            CommonFunctionality common = new CommonFunctionality(Application.Context);
            // User name and licence id are committed to the default preferences before the
            // attempt, so they are kept even when the login fails.
            var editor = PreferenceManager.GetDefaultSharedPreferences(this).Edit();
            editor.PutString("UserName", usernameEt.Text.Trim());
            editor.PutString("CustomerLicenseId", customerlicspinnertv.Text.Trim());
            editor.Commit();
            try
            {
                this.SetValues();
               

                if (!CrossConnectivity.Current.IsConnected)
                {
                    // Offline login succeeds only if a stored record matches the user name, the
                    // licence id and the decrypted password. The typed password is trimmed for
                    // this comparison, so "abc " matches a stored "abc".
                    var userLoggedInDetails = loginViewModel.UserLoggedInDetails().FirstOrDefault(data => data.UserName == usernameEt.Text.Trim()
                    && Crypto.Decrypt(data.Password) == passwordEt.Text.Trim() && data.CustomerLicenseId == customerlicspinnertv.Text.Trim());
                    if (userLoggedInDetails != null)
                    {
                        OfflineLogin(usernameEt.Text.Trim(), customerlicspinnertv.Text);
                    }
                    else
                    {
                        if (cShowProgress != null)
                            cShowProgress.hideProgress();

                        this.errormessage.Visibility = ViewStates.Visible;
                        errormessage.Text = uIStyles.AddLangStringsMessage("Mobile:MobileAPIResponse:InvalidServiceUserCredentials");
                        // The error clears itself after four seconds.
                        HideErrorMessage();
                    }
                }
                else
                {
                    // OnlineLogin is async void, so this call returns at its first await; the
                    // progress indicator stays up until OnlineLogin hides it, and its failures are
                    // handled inside it.
                    OnlineLogin(usernameEt.Text.Trim(), customerlicspinnertv.Text, passwordEt.Text);

                }
            }
            catch (Exception ex)
            {
                // Shows the error view without setting its text, so it shows whatever text it last
                // held.
                if (cShowProgress != null)
                    cShowProgress.hideProgress();
                this.errormessage.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Order matters: SaveLoggedInUser stores the encrypted credentials and sets current
        /// details from loginResponseModel, and FetchLocalLoginInfo then replaces those details
        /// with the stored ones. ClearValues empties the fields, which fires TextChanged and
        /// disables the login button before the flags are set and HomeActivity opens.
        /// </summary>
        public void OfflineLogin(string userName, string customerLicId, string CurrentProfileId = "")
        {
            SaveLoggedInUser(userName, customerLicId);

            FetchLocalLoginInfo();
            GetLanguageStringsOffline();

            ClearValues();
            var editor = PreferenceManager.GetDefaultSharedPreferences(this).Edit();
            editor.PutString("UserName", userName);
            editor.PutString("CustomerLicenseId", customerLicId);
            editor.Commit();
            common.AddBooltoUserDefaults("isLoggedIn", true);
            common.AddBooltoUserDefaults("isUserLoggeInOffline", true);

            RedirectingToIncidence();
        }

        /// <summary>
        /// Called from UI handlers, so the code after each await resumes on the UI thread's
        /// context; the login call itself runs on a thread-pool task.
        /// </summary>
        private async void OnlineLogin(string userName, string customerLicId, string password)
        {
            try
            {
                await System.Threading.Tasks.Task.Factory.StartNew(() => { loginResponseModel = loginViewModel.Login(); });

                // A non-null error ends the attempt without saving anything. The error description
                // is used as a language key, and a missing description falls back to the general
                // error key.
                if (loginResponseModel.error != null)
                {
                    if (cShowProgress != null)
                        cShowProgress.hideProgress();

                    RunOnUiThread(() =>
                    {

                        if (cShowProgress != null)
                            cShowProgress.hideProgress();

                        this.errormessage.Visibility = ViewStates.Visible;
                        HideErrorMessage();

                        if (loginResponseModel.error_description == null)
                        {
                            errormessage.Text = uIStyles.AddLangStringsMessage("MobileApp:GeneralError");
                        }
                        else
                        {
                            errormessage.Text = uIStyles.AddLangStringsMessage(Convert.ToString(loginResponseModel.error_description));
                        }
                    });
                    return;
                }
                else
                {

                    // The token model takes its licence id from the shared session, set earlier
                    // from the typed value, rather than from the response.
                    accessTokenResponseModel = new AccessTokenResponseModel
                    {
                        access_token = loginResponseModel.access_token,
                        token_type = loginResponseModel.token_type,
                        expires_in = loginResponseModel.expires_in,
                        expires = loginResponseModel.expires,
                        issued = loginResponseModel.issued,
                        refresh_token = loginResponseModel.refresh_token,
                        username = loginResponseModel.UserName,
                        customerLicenseId = sharedObject.CustomerLicenseId
                    };
                    sharedObject.SetUserSession(accessTokenResponseModel);
                    SharedAppManager.Instance.SetEntropyName(loginResponseModel.ServerInstanceName());
                    SharedAppManager.Instance.SetDefaultLanguage(loginResponseModel.DefaultLanguage);
                    // The token and its JSON form are stored so IfUserLoggedInPushToHome can
                    // rebuild the session later.
                    common.AddStringToUserDefaults(sharedObject.AccessToken, "AccessToken");
                    common.AddStringToUserDefaults(JsonConvert.SerializeObject(accessTokenResponseModel), "AccessTokenResponseModel");
                    common.AddBooltoUserDefaults1("isLoggedIn", true);
                    common.AddBooltoUserDefaults("isUserLoggeInOffline", false);
                    common.AddBooltoUserDefaults1("passwordChanged", false);

                    Android.Content.Context context = Android.App.Application.Context;
                    // Only the first two parts of the version name are kept: "2.5.1" gives "2.5",
                    // while a single part such as "3" leaves "1.0". A null version name makes
                    // Count throw, and the outer catch then shows the invalid-credentials message.
                    string[] appVersion = context.PackageManager.GetPackageInfo(context.PackageName, default(PackageInfoFlags)).VersionName?.Split('.');
                    string appVersionStr = "1.0";
                    if (appVersion.Count() >= 2)
                    {
                        appVersionStr = appVersion[0] + "." + appVersion[1];
                    }

                    // Check for compatibility
                    entropyVersionCompatibilityViewModel = new EntropyVersionCompatibilityViewModel();
                    // The compatibility check and the location and event loads run in one
                    // background task, and all of them finish before the version comparison.
                    await System.Threading.Tasks.Task.Factory.StartNew(() =>
                    {
                        entropyVersionResponseModel = entropyVersionCompatibilityViewModel.CheckEntropyVersionCompatibility(appVersionStr, sharedObject.CustomerLicenseId, sharedObject.AccessToken);

                        // load other data
                        loginViewModel.GetLocationsApi();
                        loginViewModel.GetEventsAPI();
                    });
                }

                // System.Version compares each part as a number, so "4.2" is lower than "4.10". If
                // the server version from the login response is below the minimum compatible
                // version, the alert opens and the user is not saved. A version string that
                // Version cannot parse throws into the catch below.
                if (entropyVersionResponseModel.Errors == null)
                {
                    Version loginResponseVersion = new Version(loginResponseModel.ServerVersionName());
                    Version entropyVersion = new Version(entropyVersionResponseModel.EntropyVersion.MinCompSourceAppVersion);
                    if (loginResponseVersion < entropyVersion)
                    {
                        EntrpoyVersionAlert(uIStyles.AddLangStringsMessage("Mobile:EntropyVersionComapatibility:Fail"));
                        return;
                    }
                }

                // The user is saved, strings and login info are stored and HomeActivity opens,
                // even when GetLanguageStrings has just shown its error.
                SaveLoggedInUser(userName, customerLicId);
                GetLanguageStrings();
                loginViewModel.InsertLoginInfo(loginResponseModel);
                common.AddBooltoUserDefaults("isLoggedIn", true);
                RedirectingToIncidence();
            }
            catch (Exception ex)
            {
                if (cShowProgress != null)
                    cShowProgress.hideProgress();
                this.errormessage.Visibility = ViewStates.Visible;
                errormessage.Text = uIStyles.AddLangStringsMessage("Mobile:MobileAPIResponse:InvalidServiceUserCredentials");
                HideErrorMessage();
            }
        }

        /// <summary>
        /// Runs on the calling thread. A null response shows the literal text Error for four
        /// seconds but does not stop the caller.
        /// </summary>
        private void GetLanguageStrings()
        {
            var response = languageStringsViewModel.FetchAndUpdateLanguageStrings();

            if (response == null)
            {
                if (cShowProgress != null)
                    cShowProgress.hideProgress();
                errormessage.Text = "Error";
                this.errormessage.Visibility = ViewStates.Visible;
                HideErrorMessage();
            }
        }

        /// <summary>
        /// A Handler created without a looper argument posts to the current thread's looper, so
        /// this must run on the UI thread. Each call queues its own hide, so an error shown three
        /// seconds after another disappears one second later, when the first timer fires.
        /// </summary>
        public void HideErrorMessage()
        {
            Handler handler = new Handler();
            System.Action action = () =>
            {
                if (errormessage != null)
                {
                    if (this.errormessage.Visibility == ViewStates.Visible)
                    {

                        this.errormessage.Visibility = ViewStates.Gone;
                    }
                }
            };
            handler.PostDelayed( action ,4000);
        }

        /// <summary>
        /// The dialog's callback resets the login state through LogoutIfAppVesrionInvalid.
        /// </summary>
        public void EntrpoyVersionAlert(string message)
        {
            CommonFunctionality.alertDialogShow(this, "",
               message, () =>
               {
                   LogoutIfAppVesrionInvalid();
               },
               null, false, null);
        }

        /// <summary>
        /// Hides progress, sets isLoggedIn to false, clears temporary user data and empties the
        /// fields, so the user has to sign in again.
        /// </summary>
        public void LogoutIfAppVesrionInvalid()
        {
            if (cShowProgress != null)
                cShowProgress.hideProgress();

            common.AddBooltoUserDefaults("isLoggedIn", false);
            common.ClearTemporaryUserData();
            ClearValues();
        }

        /// <summary>
        /// Setting the text fires the TextChanged handlers, which disable the login button.
        /// </summary>
        public void ClearValues()
        {
            usernameEt.Text = "";
            passwordEt.Text = "";
            customerlicspinnertv.Text = "";
            this.errormessage.Text = "";
        }


        public void onTapOfForgotPassword(object sender, EventArgs e)
        {

            Intent forgotpassword = new Intent(this, typeof(ForgotPassword));
            StartActivity(forgotpassword);
        }

        /// <summary>
        /// Reads stored login records for the shared user and licence id and sets each as the
        /// current user details, so with several records the last one wins; null or empty changes
        /// nothing.
        /// </summary>
        public void FetchLocalLoginInfo()
        {
            List<LoginData> loginDataResponseModel = languageStringsViewModel.FetchLoginInfoFromDB(SharedAppManager.Instance.UserName, SharedAppManager.Instance.CustomerLicenseId);
            if (loginDataResponseModel != null && loginDataResponseModel.Count > 0)
            {
                foreach (var item in loginDataResponseModel)
                {
                    var loginData = new LoginResponseModel()
                    {
                        UserName = item.UserName,
                        EntropyInstanceName = item.EntropyInstanceName,
                        Status = item.Status,
                        TimezoneOffset = item.TimezoneOffset,
                        DefaultLanguage = item.DefaultLanguage,
                        FirstName = item.FirstName,
                        LastName = item.LastName,
                        Email = item.Email
                    };
                    this.sharedObject.SetCurrentLoggedInUserDetails(loginData);
                }
            }
        }

        /// <summary>
        /// Marks as current only the profile whose id matches, and sets every other profile of
        /// every member to false, each in its own Realm update. An empty id or a missing list
        /// changes nothing, and a member without profiles is skipped.
        /// </summary>
        void SetCurrentProfileIdInOffline(string profileID)
        {
            var profileListResponse = RealmManager.GetObject<ProfileListResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.ProfileListAPITag.ToString()));

            if (profileListResponse != null && !string.IsNullOrEmpty(profileID) && profileListResponse != null)
            {
                var profileListModel = profileListResponse.ListModel;
                if (profileListModel == null) { return; };
                profileListModel.Member.ToList().ForEach(memeber =>
                {
                    var profiles = memeber.Profiles;
                    if (profiles == null) { return; };
                    profiles.ToList().ForEach(profile =>
                        {
                            RealmManager.Update(() => profile.IsCurrentProfile = profile.Id == profileID);
                        });
                });
            }
        }

        /// <summary>
        /// True only for the exact status string IsExpired.
        /// </summary>
        private bool CheckExpiryStateBool()
        {

            if (loginResponseModel.ExpiryStatus == "IsExpired")
            {
                return true;
            }
            return false;

        }

        //Check the Status of Expiry
        private void CheckExpiryState()
        {
            // Active redirects at once. ToBeExpired shows an alert offering change password or
            // home, while IsExpired offers only change password; any other status, or null, does
            // nothing.
            switch (loginResponseModel.ExpiryStatus)
            {
                case "Active":
                    //Skip Expiry Date Alert and redirect
                    RedirectingToIncidence();
                    break;

                case "ToBeExpired":
                    //Display Expiry Date Alert and then redirect to change password.
                    CommonFunctionality.ShowExpiryChangePasswordAlert(this, loginResponseModel.ExpiryTitle,
                                                loginResponseModel.ExpiryMessage,
                                                () =>
                                                {
                                                    this.ClearValues();
                                                    if (cShowProgress != null)
                                                        cShowProgress.hideProgress();
                                                    this.GoToChangePassword(loginResponseModel.ExpiryStatus);
                                                },
                                                true,
                                                () => { GoToHome(); });

                    break;

                case "IsExpired":
                    CommonFunctionality.ShowExpiryChangePasswordAlert(this, loginResponseModel.ExpiryTitle,
                                                 loginResponseModel.ExpiryMessage,
                                                 () =>
                                                 {
                                                     this.ClearValues();
                                                     if (cShowProgress != null)
                                                         cShowProgress.hideProgress();
                                                     this.GoToChangePassword(loginResponseModel.ExpiryStatus);
                                                 },
                false, null);
                    break;
            }
        }

        public void GoToHome()
        {
            if (cShowProgress != null)
            {

                cShowProgress.hideProgress();
            }
            Intent intent = new Intent(this, typeof(HomeActivity));
            StartActivity(intent);
        }

        /// <summary>
        /// Hides progress and opens ChangePassword.
        /// </summary>
        public void GoToChangePassword(string state)
        {
            if (cShowProgress != null)
                cShowProgress.hideProgress();

            Intent intent = new Intent(this, typeof(ChangePassword));

            StartActivity(intent);
        }


        #region DB

        /// <summary>
        /// Encrypts the view model's password in place before saving, so SetValues must have put
        /// the plain password there first. An existing record for the same user and licence id is
        /// deleted first, using the shared session values the first line is given, and if that
        /// delete fails nothing is saved.
        /// </summary>
        public void SaveLoggedInUser(string userName, string customerLicId, string CurrentProfileId="")
        {
            this.sharedObject.SetUserSessionForOffline(userName, customerLicId);
            sharedObject.SetCurrentProfileId(CurrentProfileId);
            common.AddStringToUserDefaults(userName, "UserName");
            common.AddStringToUserDefaults(customerLicId, "CustomerLicenseId");
            var userLoggedIn = this.loginViewModel.IsUserLoggedIn(userName, customerLicId);

            loginViewModel.Password = Crypto.Encrypt(loginViewModel.Password);
            if (userLoggedIn)
            {
                bool isDeleteOperationSuccess = loginViewModel.DeleteCredentials(sharedObject.UserName, sharedObject.CustomerLicenseId);
                if (isDeleteOperationSuccess)
                {
                    loginViewModel.SaveCredentials(loginViewModel, CurrentProfileId, isCheckboxSelected);
                }
            }
            else
            {

                loginViewModel.SaveCredentials(loginViewModel, CurrentProfileId, isCheckboxSelected);
            }

            // On the offline path this is the initial or an earlier response; OfflineLogin then
            // overwrites it through FetchLocalLoginInfo.
            this.sharedObject.SetCurrentLoggedInUserDetails(loginResponseModel);

        }

        /// <summary>
        /// Clears the fields and opens HomeActivity without finishing this activity.
        /// </summary>
        public void RedirectingToIncidence()
        {
            if (cShowProgress != null)
                cShowProgress.hideProgress();
            ClearValues();
            if (cShowProgress != null)
                cShowProgress.hideProgress();

            Intent intent = new Intent(this, typeof(HomeActivity));
            StartActivity(intent);
        }


        /// <summary>
        /// Duplicate keys make ToDictionary throw ArgumentException, which reaches the caller; null
        /// or empty lists leave the shared strings unchanged.
        /// </summary>
        public void GetLanguageStringsOffline()
        {
            var languageStringList = languageStrings.GetLanguageStrings(sharedObject.UserName, sharedObject.CustomerLicenseId);
            if (languageStringList != null && languageStringList.Any())
            {
                sharedObject.SetLangStrings(languageStringList.ToDictionary(data => data.Key, data => data.Text));
            }
        }
        #endregion Touid Enable

        public void onRegistertap(object sender, EventArgs e)
        {
            Intent registration = new Intent(this, typeof(Register));
            StartActivity(registration);
        }

        /// <summary>
        /// Request code 1 is the one OnActivityResult checks for.
        /// </summary>
        public void OnTouchIdtap(object sender, EventArgs e)
        {
            onHideKeyBoard(sender, e);
            Intent touch = new Intent(this, typeof(TouchidScreen));

            StartActivityForResult(touch, 1);
        }

        protected override void OnActivityResult(int requestCode, Android.App.Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            switch (requestCode)
            {
                case 1:
                    // -1 is the value of Result.Ok, returned when the fingerprint screen reports
                    // success.
                    if ((int)resultCode == -1)// TouchID Authenticated
                    {
                        this.TouchIdLoginOnSuccess();
                    }
                    break;
            }

        }

        internal void TouchEventCaptured(bool success)
        {

        }

        /// <summary>
        /// Lets code holding an instance, such as one from getInstance, run the fingerprint success
        /// path.
        /// </summary>
        public static void Touchid(Login login)
        {
            login.TouchIdLoginOnSuccess();
        }

        /// <summary>
        /// Proceeds only when exactly one user has fingerprint login enabled and that user's stored
        /// password decrypts to non-blank text; zero or several users do nothing. Progress is shown
        /// only on the online path.
        /// </summary>
        public void TouchIdLoginOnSuccess()
        {
            List<TouchId> userTouchId = common.UserWithTouchEnabled();
            if (userTouchId != null && userTouchId.Count == 1)
            {
                var userName = userTouchId[0].UserName;
                var customerLicId = userTouchId[0].CustomerLicenseId;
                string decryptedPassword = string.Empty;
                UserLoggedInDetails model = this.loginViewModel.GetLoggedInUser(userName, customerLicId);
                if (model != null)
                {
                    decryptedPassword = Crypto.Decrypt(model.Password);
                    if (!string.IsNullOrWhiteSpace(decryptedPassword))
                    {
                        this.SetValues(userName, customerLicId, decryptedPassword);
                        if (!(CrossConnectivity.Current.IsConnected))
                        {
                            OfflineLogin(userName, customerLicId);
                        }
                        else
                        {
                            if (cShowProgress != null)
                                cShowProgress.showProgress(this);

                            OnlineLogin(userName, customerLicId, decryptedPassword);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// On confirmation, launches the home screen, which moves the app to the background instead
        /// of finishing this activity.
        /// </summary>
        public override void OnBackPressed()
        {
            CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Confirm.Localised(),
                DisplayStrings.Common.ConfirmExit.Localised(),
                () =>
                {
                    Intent intent = new Intent(Intent.ActionMain);
                    intent.AddCategory(Intent.CategoryHome);
                    intent.SetFlags(Intent.Flags);
                    StartActivity(intent);
                },
                null, true);
        }

        /// <summary>
        /// Also called directly by IfUserLoggedInPushToHome, where the Finish call closes this
        /// screen.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            Finish();
        }

        /// <summary>
        /// Hides any visible error so it does not show again when the screen returns.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();
            if (errormessage != null)
            {
                this.errormessage.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Checks only that fingerprint hardware exists, not that a fingerprint is enrolled.
        /// </summary>
        public bool devicehasFringerprint()
        {
            var fingerprintManager = FingerprintManagerCompat.From(this);
            if (fingerprintManager.IsHardwareDetected == false)
            {
                return false;
            }

            return true;
        }
    }
}
#endregion
