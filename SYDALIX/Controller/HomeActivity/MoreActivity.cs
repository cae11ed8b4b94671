/*
 * Shows the signed-in user's profile on the More screen and leads to settings, password change and
 * logout. Initialize looks up the views, wires each label and its icon to the same click handler,
 * and fills the labels from SharedAppManager. SetAutomationId then overwrites most of those values
 * with the ones from MoreViewModel.UserInfoCellViewModel and sets the label texts and fixed
 * content descriptions. The other screens are opened with explicit intents from this activity.
 */
using Android.App;
using Android.Content.PM;
using AlteRix;
using System;
using Android.Widget;
using SYDALIX.Controller.BaseActivity;
using Android.OS;

namespace SYDALIX.Controller.HomeActivity
{
    [Activity(Label = "MoreActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class MoreActivity : BaseActivity.BaseActivity
    {
        #region Properties
        /// <summary>
        /// Created in OnCreate before Initialize runs, because SetAutomationId reads it.
        /// </summary>
        public MoreViewModel ViewModel;
        ImageView more_home, changepasswordimg, settingsimg, more_logoutimg;
        TextView moreTitle, settingsname, settingsemail, settingscompany, settingscustomerid,
            changepasswordlbl, more_settingslbl, more_logout_lbl;
        #endregion

        #region Activity Methods

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.More);
            ViewModel = new MoreViewModel();
            Initialize();
        }

        #endregion

        #region Class Methods
        public void Initialize()
        {
            // Singleton holding the logged-in user's details used for the first fill of the
            // labels.
            SharedAppManager appManager = SharedAppManager.Instance;
            more_home = FindViewById<ImageView>(Resource.Id.more_home);
            more_home.Click += More_home_Click;
            moreTitle = FindViewById<TextView>(Resource.Id.moreTitle);

            settingsname = FindViewById<TextView>(Resource.Id.settingsname);
            settingsemail = FindViewById<TextView>(Resource.Id.settingsemail);
            settingscompany = FindViewById<TextView>(Resource.Id.settingscompany);
            settingscustomerid = FindViewById<TextView>(Resource.Id.settingscustomerid);
            changepasswordlbl = FindViewById<TextView>(Resource.Id.changepasswordlbl);
            // Label and icon share one handler, so tapping either opens the same screen.
            changepasswordlbl.Click += Changepasswordlbl_Click;
            changepasswordimg = FindViewById<ImageView>(Resource.Id.changepasswordimg);
            changepasswordimg.Click += Changepasswordlbl_Click;
            more_settingslbl = FindViewById<TextView>(Resource.Id.more_settingslbl);
            more_settingslbl.Click += More_settingslbl_Click;
            settingsimg = FindViewById<ImageView>(Resource.Id.settingsimg);
            settingsimg.Click += More_settingslbl_Click;
            more_logout_lbl = FindViewById<TextView>(Resource.Id.more_logout_lbl);
            more_logout_lbl.Click += More_logout_lbl_Click;
            more_logoutimg = FindViewById<ImageView>(Resource.Id.more_logoutimg);
            more_logoutimg.Click += More_logout_lbl_Click;

            settingsname.Text = appManager.UserName;

            // Index 0 needs at least one entry in CurrentLoggedInUserDetails; an empty list throws
            // here.
            settingsemail.Text = appManager.CurrentLoggedInUserDetails[0].Email;
            settingscompany.Text = appManager.CurrentLoggedInUserDetails[0].EntropyInstanceName;
            moreTitle.Text = DisplayStrings.More.Profile.Localised();

            // Displayed as the localised label, a colon and the licence id until SetAutomationId
            // replaces it.
            settingscustomerid.Text = DisplayStrings.Common.CustomerLicenceId.Localised() + ": " + appManager.CustomerLicenseId;
            // Must come after the SharedAppManager values above, since it overwrites them.
            SetAutomationId();
        }

        void SetAutomationId()
        {
            var info = ViewModel.UserInfoCellViewModel();
            settingsname.Text = info.Name;
            settingsemail.Text = info.Email;
            // The company label keeps the instance name from SharedAppManager when Location is
            // null or empty.
            if (!string.IsNullOrEmpty(info.Location))
            {
                settingscompany.Text = info.Location;
            }
            // Replaces the earlier label-plus-id text with the bare licence id.
            settingscustomerid.Text = info.CustomerLicenseId;

            // Content descriptions are built as lbl followed by the shown value, for UI
            // automation.
            settingsname.ContentDescription = $"lbl{info.Name}";
            settingsemail.ContentDescription = $"lbl{info.Email}";
            settingscompany.ContentDescription = $"lbl{info.Location}";
            settingscustomerid.ContentDescription = $"lbl{info.CustomerLicenseId}";
            more_home.ContentDescription = $"btnBack";
            more_logout_lbl.Text = DisplayStrings.More.Logout.Localised();
            more_settingslbl.Text = DisplayStrings.More.settings.Localised();
            moreTitle.ContentDescription = $"lblMore";
            changepasswordlbl.Text = DisplayStrings.More.changePassword.Localised();
            more_logout_lbl.ContentDescription = $"lblLogout";
            more_settingslbl.ContentDescription = $"lblSettings";
            changepasswordlbl.ContentDescription = $"lblChangePassword";
        }

        private void More_home_Click(object sender, EventArgs e)
        {
            OnBackButtonPressed();
        }
        #endregion



        private void More_logout_lbl_Click(object sender, EventArgs e)
        {
            // Logout asks for Yes or No first; choosing No leaves the screen unchanged.
            CommonFunctionality.alertDialogShowWithYesNo(this, "", DisplayStrings.More.LogoutPopup.Localised(), DisplayStrings.Common.Yes.Localised(), DisplayStrings.Common.No.Localised(), (logout) =>
              {
                  if (logout)
                  {
                      // This activity finishes before Login starts, so it is not left behind Login
                      // on the back stack.
                      Finish();

                      var intent = new Android.Content.Intent(this, typeof(Login));
                      StartActivity(intent);
                  }
              });

        }
        private void More_settingslbl_Click(object sender, EventArgs e)
        {
            Android.Content.Intent intent = new Android.Content.Intent(this, typeof(Settings));
            // The from extra tells Settings that it was opened from the More screen.
            intent.PutExtra("from", "More");
            StartActivity(intent);
        }

        /// <summary>
        /// More_change password click.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private void Changepasswordlbl_Click(object sender, EventArgs e)
        {
            var intent = new Android.Content.Intent(this, typeof(ChangePassword));
            StartActivity(intent);
        }
    }
}
