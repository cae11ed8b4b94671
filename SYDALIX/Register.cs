/*
 * Collects user name, password twice, licence id and time zone, checks them locally, then
 * registers the user on a worker thread and reports the result. The time zone comes back from
 * DisplayZoneAndOffSet through OnActivityResult into selectedTimezoneOffset, which Submit_Click
 * copies into the view model with the text fields. Checks run in order: required fields, matching
 * passwords, password rules, connectivity; the first failure shows its message and stops. On
 * success the dialog shows the server's message or a generic one and closes the screen when
 * dismissed.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AlteRix;
using AlteRix.Models;
using Plugin.Connectivity;
using SYDALIX.UnifiedAudit.AuditListing;

namespace SYDALIX
{
    /// <summary>
    /// Registers a new user through RegisterUserViewModel: user name, password twice, customer licence id and
    /// time zone (chosen on DisplayZoneAndOffSet). A successful registration returns to the login screen.
    /// </summary>
    [Activity(Label = "Register", ScreenOrientation = ScreenOrientation.Portrait)]
    public class Register : Activity
    {
        #region Variable declaration

        /// <summary>
        /// Identifies the time zone picker's result in OnActivityResult; other request codes are
        /// passed over there.
        /// </summary>
        private const int TimeZoneRequestCode = 301;

        readonly RegisterUserViewModel registerViewModel = new RegisterUserViewModel();
        /// <summary>
        /// Stays null until a zone is picked and is passed to the view model as it is.
        /// </summary>
        string selectedTimezoneOffset;
        /// <summary>
        /// Shared progress indicator; the calls on it below are null-conditional.
        /// </summary>
        CShowProgress cShowProgress;

        #endregion

        #region View Definition

        ImageView back;
        TextView title;
        EditText userName;
        EditText password;
        EditText confirmPassword;
        EditText customerLicenseId;
        TextView timeZone;
        Button submit;
        TextView errorMessage;

        #endregion

        #region ViewLifeCycle

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.Register);
            cShowProgress = CShowProgress.getInstance();

            back = FindViewById<ImageView>(Resource.Id.registerBack);
            title = FindViewById<TextView>(Resource.Id.registerTitle);
            userName = FindViewById<EditText>(Resource.Id.registerUserName);
            password = FindViewById<EditText>(Resource.Id.registerPassword);
            confirmPassword = FindViewById<EditText>(Resource.Id.registerConfirmPassword);
            customerLicenseId = FindViewById<EditText>(Resource.Id.registerCustomerLicenseId);
            timeZone = FindViewById<TextView>(Resource.Id.registerTimeZone);
            submit = FindViewById<Button>(Resource.Id.registerSubmit);
            errorMessage = FindViewById<TextView>(Resource.Id.registerError);

            back.ContentDescription = "btnBack";
            userName.ContentDescription = "txtUsername";
            password.ContentDescription = "txtPassword";
            confirmPassword.ContentDescription = "txtConfirmPassword";
            customerLicenseId.ContentDescription = "txtCustomerId";
            timeZone.ContentDescription = "lblTimeZone";
            submit.ContentDescription = "btnRegister";

            title.Text = DisplayStrings.Login.NewUserRegister.Localised();
            userName.Hint = DisplayStrings.Login.Username.Localised();
            password.Hint = DisplayStrings.Login.Password.Localised();
            confirmPassword.Hint = DisplayStrings.ChangePassword.ConfirmPwd.Localised();
            customerLicenseId.Hint = DisplayStrings.Common.CustomerLicenceId.Localised();
            timeZone.Text = DisplayStrings.Common.Select.Localised();
            submit.Text = DisplayStrings.Login.NewUserRegister.Localised();
            // Hidden until a local check fails.
            errorMessage.Visibility = ViewStates.Gone;

            // Prefills the licence id with the last stored entry, e.g. a list of "A" and "B" gives
            // "B"; a null or empty list leaves the field blank.
            var licenseIds = SharedAppManager.Instance.AllCustomerLicenseIds;
            if (licenseIds != null && licenseIds.Any())
            {
                customerLicenseId.Text = licenseIds.Last();
            }

            back.Click += (sender, e) => Finish();
            timeZone.Click += TimeZone_Click;
            submit.Click += Submit_Click;
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Only an OK result carrying data from the picker updates the label; cancelling keeps
            // the earlier choice.
            if (requestCode == TimeZoneRequestCode && resultCode == Result.Ok && data != null)
            {
                selectedTimezoneOffset = data.GetStringExtra("baseUtcOffset");
                var zoneId = data.GetStringExtra("selectedID");
                // Shows the offset alone when no zone id came back, otherwise offset, a space,
                // then the id, e.g. "+01:00" and "X" give "+01:00 X".
                timeZone.Text = string.IsNullOrEmpty(zoneId) ? selectedTimezoneOffset : $"{selectedTimezoneOffset} {zoneId}";
            }
        }

        #endregion

        #region Methods

        void TimeZone_Click(object sender, EventArgs e)
        {
            HideKeyBoard();
            // The choice arrives in OnActivityResult under TimeZoneRequestCode.
            StartActivityForResult(new Intent(this, typeof(DisplayZoneAndOffSet)), TimeZoneRequestCode);
        }

        async void Submit_Click(object sender, EventArgs e)
        {
            HideKeyBoard();
            // User name and licence id are trimmed; passwords are passed as typed, so spaces
            // count.
            registerViewModel.UserName = userName.Text?.Trim();
            registerViewModel.NewPassword = password.Text;
            registerViewModel.NewPasswordConfirmation = confirmPassword.Text;
            registerViewModel.CustomerLicenseId = customerLicenseId.Text?.Trim();
            registerViewModel.TimezoneOffset = selectedTimezoneOffset;

            // The order of the checks decides which single message the user sees, and the inline
            // error replaces any earlier one.
            if (!registerViewModel.Validation(registerViewModel))
            {
                ShowError(DisplayStrings.Common.DataNotEntered.Localised());
                return;
            }
            if (registerViewModel.NewPassword != registerViewModel.NewPasswordConfirmation)
            {
                ShowError(DisplayStrings.ChangePassword.MismatchError.Localised());
                return;
            }
            if (!registerViewModel.ValidatePassword(registerViewModel.NewPassword))
            {
                ShowError(DisplayStrings.ChangePassword.instructions.Localised());
                return;
            }
            // Connectivity is checked after the input checks, so input errors still show while
            // offline.
            if (!CrossConnectivity.Current.IsConnected)
            {
                CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Offline.Localised(), DisplayStrings.Common.NoInternetConnection.Localised());
                return;
            }

            // Clears an inline error left from an earlier attempt.
            errorMessage.Visibility = ViewStates.Gone;
            cShowProgress?.showProgress(this);
            RegisterResponseModel response = null;
            try
            {
                // An exception in the request leaves response null, which is reported the same as
                // no reply.
                response = await Task.Run(() => registerViewModel.RegisterUser(registerViewModel));
            }
            catch (Exception)
            {
            }
            cShowProgress?.hideProgress();

            // Three outcomes: no response, a response with errors joined one per line, or success.
            if (response == null)
            {
                CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Error.Localised(), DisplayStrings.Common.ServerConnectionError.Localised());
            }
            else if (response.Errors != null && response.Errors.Any())
            {
                CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Error.Localised(), string.Join("\n", response.Errors.Select(error => error.Message)));
            }
            else
            {
                var message = string.IsNullOrEmpty(response.Message) ? DisplayStrings.Common.Success.Localised() : response.Message;
                // Finish runs when the success dialog is dismissed.
                CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Success.Localised(), message, Finish, null, false);
            }
        }

        void ShowError(string message)
        {
            errorMessage.Text = message;
            errorMessage.Visibility = ViewStates.Visible;
        }

        void HideKeyBoard()
        {
            try
            {
                var inputMethodManager = (InputMethodManager)GetSystemService(Context.InputMethodService);
                // CurrentFocus may be null; any failure while hiding the keyboard is swallowed.
                inputMethodManager.HideSoftInputFromWindow(CurrentFocus?.WindowToken, HideSoftInputFlags.NotAlways);
            }
            catch (Exception)
            {
            }
        }

        #endregion
    }
}
