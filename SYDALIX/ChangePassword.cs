/*
 * Runs an Android screen where a signed-in user changes their password by typing the current
 * password, a new one and a confirmation. Text-change handlers enable the submit button only while
 * all three fields hold text. The submit handler copies the fields into a shared view model,
 * validates it, checks that the new value matches its confirmation and checks connectivity. It
 * then calls the change service on a background task and shows either the first returned error or
 * a success dialog. On success it replaces the stored credentials with the encrypted new password,
 * and the dialog's callback sets a flag and closes the screen.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Widget;
using Android.Views;
using Android.Views.InputMethods;
using Android.Webkit;
using AndroidX.Core.Widget;
using SYDALIX.Configuration;
using System.Threading.Tasks;
using Crypto = EMA.CryptLib.Crypto;
using AlteRix;
using AlteRix.Models;
using Plugin.Connectivity;
using static SYDALIX.CommonFunctionality;
using SYDALIX.Controller.BaseActivity;
using static AlteRix.DisplayStrings;

namespace SYDALIX
{
    [Activity(Label = "ChangePassword", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ChangePassword : BaseActivity
    {
        private NestedScrollView ScrollView;
        private TextView txtchangepassword;
        private TextView currentpasswordlbl;
        private TextView newpasswordlbl;
        private TextView confirmpasswordlbl;
        private TextView subHeading;
        private TextView heading;
        private EditText newpassword;
        private EditText currentpassword;
        private EditText Confirmpassword;
        private Button ChangePasswordButton;
        private View viewOne;
        private ImageView settingsbackbtn;
        private ImageView NORLANIALogo;
        private RelativeLayout ChangePasswordLayout;
        /// <summary>
        /// Singleton that supplies the user name, customer license id and language strings read by
        /// this screen.
        /// </summary>
        SharedAppManager sharedObject = SharedAppManager.Instance;
        /// <summary>
        /// One view model is reused for every submit; SetValues overwrites its fields before each
        /// validation and service call.
        /// </summary>
        ChangePasswordViewModel change = new ChangePasswordViewModel();
        /// <summary>
        /// Replaced by the background service call on each submit, then read on the UI thread to
        /// choose between the error and success dialogs.
        /// </summary>
        ResponseModel result = new ResponseModel();
        /// <summary>
        /// Static application context, used to build the shared CommonFunctionality instance below.
        /// </summary>
        public static Context mContext = Android.App.Application.Context;
        UIStyles uIStyles = new UIStyles();
        CommonFunctionality common = new CommonFunctionality(mContext);

        private void Main_content_Touch(object sender, View.TouchEventArgs e)
        {
            OnHideKeyBoard();
        }

        private void Main_content_Click(object sender, EventArgs e)
        {
            OnHideKeyBoard();
        }
        /// <summary>
        /// Builds the screen: inflates the layout, adds the base activity's Loader to the root
        /// layout, and wires the text, touch, click and back handlers before applying strings and
        /// visibility.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.changepassword);
            heading = FindViewById<TextView>(Resource.Id.txt_heading_choco);
            viewOne = FindViewById<View>(Resource.Id.view_one);
            NORLANIALogo = FindViewById<ImageView>(Resource.Id.norlania_logo_icon);
            ChangePasswordLayout = FindViewById<RelativeLayout>(Resource.Id.changePasswordLayout);
            // Adding the Loader here is what lets ShowLoading and HideLoading display it over this
            // layout during the service call.
            ChangePasswordLayout.AddView(Loader, Parameters);
            ChangePasswordLayout.Click += ChangePasswordLayout_Click;
            currentpasswordlbl = (TextView)FindViewById(Resource.Id.currentpasswordlbl);
            newpasswordlbl = (TextView)FindViewById(Resource.Id.newpasswordlbl);
            confirmpasswordlbl = (TextView)FindViewById(Resource.Id.confirmpasswordlbl);
            txtchangepassword = (TextView)FindViewById(Resource.Id.txtchangepassword);
            subHeading = FindViewById<TextView>(Resource.Id.changepasswordsubheading);
            newpassword = (EditText)FindViewById(Resource.Id.txt_NewPassword);
            newpassword.TextChanged += Textbox_TextChanged;
            
            subHeading.Text = DisplayStrings.ChangePassword.Description.Localised();
            currentpassword = (EditText)FindViewById(Resource.Id.txt_CurrentPassword);
            currentpassword.RequestFocus();
            currentpassword.TextChanged += Textbox_TextChanged;
            Confirmpassword = (EditText)FindViewById(Resource.Id.txt_ConfirmPassword);
            Confirmpassword.TextChanged += Textbox_TextChanged;
            ChangePasswordButton = (Button)FindViewById(Resource.Id.btn_changepassword);
            // Touches on the main content and the scroll view both dismiss the soft keyboard, so
            // tapping outside a field closes it.
            FindViewById(Resource.Id.main_content).Touch += Main_content_Touch;
            ScrollView = (NestedScrollView)FindViewById(Resource.Id.scrollView);
            ScrollView.Touch += Main_content_Touch;

            ChangePasswordButton.SetAllCaps(false);
            settingsbackbtn = (ImageView)this.FindViewById(Resource.Id.settings_backbtn);
            settingsbackbtn.Click += ChangepasswordBackButtonClick;
            string currentpasswordtext = currentpassword.Text;
            ChangePasswordButton.Click += ChangePasswordButton_TouchUpInside;
            // Any exception while applying localized strings is ignored, so the screen still opens
            // with the layout's own text.
            try
            {
                AddDefaultStrings();
            }
            catch (Exception)
            {
            }
            SetAutomationId();
            // The plain heading and its divider are hidden, and the title, logo and subheading are
            // shown instead.
            heading.Visibility = ViewStates.Gone;
            viewOne.Visibility = ViewStates.Gone;
            txtchangepassword.Visibility = ViewStates.Visible;
            NORLANIALogo.Visibility = ViewStates.Visible;
            subHeading.Visibility = ViewStates.Visible;
        }

        private void ChangePasswordLayout_Click(object sender, EventArgs e)
        {
            OnHideKeyBoard();
        }

        /// <summary>
        /// Sets content descriptions on the labels, fields, button and back icon; each label and
        /// its matching field share the same value.
        /// </summary>
        private void SetAutomationId()
        {
            this.currentpasswordlbl.ContentDescription = "lblCurrentPassword";
            this.newpasswordlbl.ContentDescription = "lblNewPassword";
            this.confirmpasswordlbl.ContentDescription = "lblConfirmPassword";
            this.currentpassword.ContentDescription = "lblCurrentPassword";
            this.newpassword.ContentDescription = "lblNewPassword";
            this.Confirmpassword.ContentDescription = "lblConfirmPassword";
            this.ChangePasswordButton.ContentDescription = "btnChangePassword";
            this.settingsbackbtn.ContentDescription = "btnBack";
        }

        /// <summary>
        /// Localized text is applied only when the language dictionary exists and holds at least
        /// one entry; otherwise the layout's text stays unchanged.
        /// </summary>
        public void AddDefaultStrings()
        {
            Dictionary<string, string> langStrings = sharedObject.LangStrings;
            if (langStrings != null)
            {
                if (langStrings.Count > 0)
                {
                    heading.Text = DisplayStrings.More.changePassword.Localised();
                    ChangePasswordButton.Text = DisplayStrings.More.changePassword.Localised();
                    txtchangepassword.Text = DisplayStrings.More.changePassword.Localised();
                    currentpasswordlbl.Text = DisplayStrings.ChangePassword.CurrentPwd.Localised();
                    newpasswordlbl.Text = DisplayStrings.ChangePassword.ConfirmNewPwd.Localised();
                    confirmpasswordlbl.Text = DisplayStrings.ChangePassword.ConfirmPwd.Localised();
                    newpassword.Hint = DisplayStrings.Common.TypeHere.Localised();
                    currentpassword.Hint = DisplayStrings.Common.TypeHere.Localised();
                    Confirmpassword.Hint = DisplayStrings.Common.TypeHere.Localised();
                    // The HTML instructions view is filled only for one particular session
                    // identifier; for any other identifier it keeps its layout content.
                    if (ConfigurationManager.Instance.Configuration.SessionIdentifier.Equals("com.norlania.scm"))
                    {
                        WebView instructions = (WebView)FindViewById(Resource.Id.webChangePwdInstruction);
                        // A null base URL is passed, so the localized HTML loads with no origin
                        // for relative links.
                        instructions.LoadDataWithBaseURL(null, DisplayStrings.ChangePassword.instructions.Localised(), "text/html", "utf-8", null);
                    }
                }
            }
        }
        public void ChangepasswordBackButtonClick(object sender, EventArgs e)
        {
            OnBackButtonPressed();
        }

        /// <summary>
        /// Shared by all three password fields, so any edit re-evaluates the button. For example,
        /// current "a", new "b" and an empty confirmation gives ismissing true, and the button is
        /// disabled and greyed.
        /// </summary>
        private void Textbox_TextChanged(object sender, EventArgs e)
        {
            var ismissing = string.IsNullOrEmpty(newpassword.Text)
                        || (string.IsNullOrEmpty(currentpassword.Text))
                        || (string.IsNullOrEmpty(Confirmpassword.Text));
            EnableSubmit(!ismissing);
        }

        /// <summary>
        /// Keeps the enabled state and the background in step: green when enabled, grey when
        /// disabled.
        /// </summary>
        private void EnableSubmit(bool isEnabled)
        {
            ChangePasswordButton.Enabled = isEnabled;
            ChangePasswordButton.SetBackgroundResource(isEnabled ? Resource.Drawable.roundedGreenBtn : Resource.Drawable.roundedGreyBtn);
        }
        /// <summary>
        /// When no view has focus, CurrentFocus is null; the resulting exception is caught and
        /// written to the console, so the keyboard call does nothing.
        /// </summary>
        public void OnHideKeyBoard()
        {
            try
            {
                var inputMethod = GetSystemService(InputMethodService) as InputMethodManager;
                inputMethod.HideSoftInputFromWindow(this.CurrentFocus.WindowToken, HideSoftInputFlags.NotAlways);
            }
            catch (Exception e)
            {
                System.Console.Write(e);
            }

        }
        /// <summary>
        /// Async void because it is an event handler. Checks run in order: view model validation,
        /// new matching confirmation, then connectivity, and each failure shows its own dialog.
        /// Only after all three pass is the service called.
        /// </summary>
        private async void ChangePasswordButton_TouchUpInside(object sender, System.EventArgs e)
        {
            OnHideKeyBoard();

            CommonFunctionality common = new CommonFunctionality(Android.App.Application.Context);                         
            // Must run before Validation so the view model holds the current field text and the
            // signed-in user name.
            SetValues();
            if (change.Validation(change))
            {
                try
                {
                    if (change.NewPassword == change.NewPasswordConfirmation)
                    {
                        if (CrossConnectivity.Current.IsConnected)
                        {
                            ShowLoading();
                            // The service call runs on a background task so the UI thread stays
                            // free while the loader is shown.
                            await System.Threading.Tasks.Task.Factory.StartNew(() =>
                            {
                                result = change.ChangePassword(change);
                            });
                            HideLoading();
                            // Only the first error's message is shown, passed through
                            // AddLangStringsMessage before display.
                            if (result.Errors.Count != 0)
                            {
                                RedirectRootScreenAlert(uIStyles.AddLangStringsMessage(Convert.ToString(result.Errors[0].Message)));
                            }
                            else
                            {
                                // Builds the credential record from the new password, encrypted
                                // with Crypto.Encrypt, together with the current customer license
                                // id.
                                AlteRix.LoginUserViewModel user = new AlteRix.LoginUserViewModel
                                {
                                    UserName = change.UserName,
                                    Password = Crypto.Encrypt(change.NewPassword),
                                    UserSelectedCustomerLicenseId = sharedObject.CustomerLicenseId
                                };
                                // Credentials for this user and license are deleted first, so the
                                // save that follows stores the new password in place of the old
                                // entry.
                                user.DeleteCredentials(change.UserName, sharedObject.CustomerLicenseId);
                                user.SaveCredentials(user, "", false);
                                // The fields are cleared only after the success dialog is shown;
                                // the screen closes later, when that dialog's callback runs.
                                RunOnUiThread(() => {
                                    RedirectPreviousScreenAlert(result.Message);
                                    ClearValues();
                                });
                            }
                        }
                        else
                        {
                            this.RunOnUiThread(() => {
                                alertDialogShow(this, DisplayStrings.Login.Failure.Localised(), DisplayStrings.Common.Offline.Localised(), null, null, true, null,null);
                            });
                        }
                    }
                    else
                    {
                        this.RunOnUiThread(() =>
                        {
                            alertDialogShow(this, DisplayStrings.Common.Warning.Localised(), DisplayStrings.ChangePassword.MismatchError.Localised(), null, null, true, null, null);
                        });
                    }
                }
                catch (Exception)
                {
                    // HideLoading is called here too because an exception thrown after ShowLoading
                    // would otherwise leave the loader on screen.
                    HideLoading();
                    RunOnUiThread(() =>
                    {
                        alertDialogShow(this, DisplayStrings.Common.Error.Localised(), DisplayStrings.Common.GeneralError.Localised(), null, null, true, null, null);
                    }); 
                }
            }
            else
            {
                // A failed view-model validation leaves the fields as they are and greys out the
                // button through UIStyles.
                uIStyles.DisableButton(ChangePasswordButton);
            }
        }

        /// <summary>
        /// Shows the service's success message; its callback stores the "passwordChanged" flag in
        /// user defaults and then goes back.
        /// </summary>
        private void RedirectPreviousScreenAlert(string v)
        {
            alertDialogShow(this, DisplayStrings.Common.Success.Localised(), v, () =>
            {
                common.AddBooltoUserDefaults1("passwordChanged", true);
                OnBackButtonPressed();
            }, null, false, null, null);
        }

        /// <summary>
        /// Shows the message under a localized error title; the callback is empty, so the screen
        /// stays open for another attempt.
        /// </summary>
        public void RedirectRootScreenAlert(string message)
        {
            alertDialogShow(this, uIStyles.AddLangStringsMessage(DisplayStrings.Common.Error.Localised()), uIStyles.AddLangStringsMessage(message), () =>
            {
            }, null, false, null, null);
        }

        /// <summary>
        /// Opens the Login activity with the NewTask flag; any exception is written to the console.
        /// </summary>
        public void launchLoginActivity()
        {
            try
            {
                Intent launchLoginView = new Intent(ApplicationContext, typeof(Login));
                launchLoginView.SetFlags(ActivityFlags.NewTask);
                StartActivity(launchLoginView);
            }
            catch (Exception e)
            {
                System.Console.Write(e);
            }

        }
        /// <summary>
        /// Setting each field's text raises TextChanged, so the button is also disabled through
        /// EnableSubmit before DisableButton runs.
        /// </summary>
        public void ClearValues()
        {
            currentpassword.Text = "";
            newpassword.Text = "";
            Confirmpassword.Text = "";
            uIStyles.DisableButton(ChangePasswordButton);
        }
        public void SetValues()
        {
            change.UserName = sharedObject.UserName;
            change.CurrentPassword = currentpassword.Text;
            change.NewPassword = newpassword.Text;
            change.NewPasswordConfirmation = Confirmpassword.Text;
        }
        /// <summary>
        /// Passes only if the password has at least 8 characters, at least one letter of either
        /// case and at least one digit. A null password throws ArgumentNullException.
        /// </summary>
        public bool ValidatePassword(String password)
        {

            if (password == null)
            {
                throw new ArgumentNullException();
            }

            bool result = password.Length >= 8;
            bool hasDigit = false;
            bool hasCharacter = false;
            // The character scan is skipped for short input. For example, "Ab1" has length 3, so
            // the result is false at once. "abcdefg1" has length 8 and sets both flags, so the
            // result is true. "abcdefgh" has no digit, so the result is false.
            if (result == true)
            {

                foreach (char c in password)
                {
                    // Symbols and spaces are neither letters nor digits, so they set no flag but
                    // still count toward the length.
                    if (char.IsUpper(c))
                    {
                        hasCharacter = true;
                    }
                    else if (char.IsLower(c))
                    {
                        hasCharacter = true;
                    }
                    else if (char.IsDigit(c))
                    {
                        hasDigit = true;
                    }
                }
            }

            return result && hasDigit && hasCharacter;

        }

    }
}
