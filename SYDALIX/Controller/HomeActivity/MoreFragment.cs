/*
 * Fragment form of the More profile screen. It inflates the same More layout, and once the host
 * activity exists it looks up the views through that activity, wires each label and icon pair to a
 * shared handler, and fills name, email, company and licence id from SharedAppManager. Its
 * handlers open HomeActivity, Settings or ChangePassword, and logout starts Login in a fresh task.
 */
using System;
using Android.OS;
using Android.Content.PM;
using AlteRix;
using SYDALIX.Views;
using Android.Widget;
using SYDALIX.Controller.BaseActivity;
using SYDALIX.Views.Fragments;
using Android.Views;
using Android.Graphics;
using Android.Content;
using SYDALIX.ReusableListAdapter;

namespace SYDALIX.Controller.HomeActivity
{
    /// <summary>
    /// More fragment.
    /// </summary>
    public class MoreFragment : BaseFragment
    {
        #region Properties
        /// <summary>
        /// Singleton supplying the user name, licence id and logged-in user details.
        /// </summary>
        private SharedAppManager sharedObject = SharedAppManager.Instance;
        ImageView more_home, changepasswordimg, settingsimg, more_logoutimg;
        TextView moreTitle, settingsname, settingsemail, settingscompany, settingscustomerid,
            changepasswordlbl, more_settingslbl, more_logout_lbl;
        UIStyles uIStyles = new UIStyles();
        #endregion

        #region Fragment Methods

        /// <summary>
        /// Takes no arguments and sets no state; all content is loaded in OnActivityCreated.
        /// </summary>
        public static MoreFragment NewInstance()
        {
            var frag = new MoreFragment();
            return frag;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false because the fragment manager adds the returned view to the
            // container itself.
            var view = inflater.Inflate(Resource.Layout.More, container, false);

            return view;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // Views are looked up through the host Activity rather than the inflated view, which
            // finds them only while this layout is in the activity's view hierarchy.
            more_home = Activity.FindViewById<ImageView>(Resource.Id.more_home);
            more_home.Click += More_home_Click;
            moreTitle = Activity.FindViewById<TextView>(Resource.Id.moreTitle);

            settingsname = Activity.FindViewById<TextView>(Resource.Id.settingsname);
            settingsemail = Activity.FindViewById<TextView>(Resource.Id.settingsemail);
            settingscompany = Activity.FindViewById<TextView>(Resource.Id.settingscompany);
            settingscustomerid = Activity.FindViewById<TextView>(Resource.Id.settingscustomerid);
            changepasswordlbl = Activity.FindViewById<TextView>(Resource.Id.changepasswordlbl);
            // Each label and its icon share one handler, so either opens the same screen.
            changepasswordlbl.Click += Changepasswordlbl_Click;
            changepasswordimg = Activity.FindViewById<ImageView>(Resource.Id.changepasswordimg);
            changepasswordimg.Click += Changepasswordlbl_Click;
            more_settingslbl = Activity.FindViewById<TextView>(Resource.Id.more_settingslbl);
            more_settingslbl.Click += More_settingslbl_Click;
            settingsimg = Activity.FindViewById<ImageView>(Resource.Id.settingsimg);
            settingsimg.Click += More_settingslbl_Click;
            more_logout_lbl = Activity.FindViewById<TextView>(Resource.Id.more_logout_lbl);
            more_logout_lbl.Click += More_logout_lbl_Click;
            more_logoutimg = Activity.FindViewById<ImageView>(Resource.Id.more_logoutimg);
            more_logoutimg.Click += More_logout_lbl_Click;

            settingsname.Text = sharedObject.UserName;
            // Index 0 needs at least one logged-in user details entry; an empty list throws here.
            settingsemail.Text = SharedAppManager.Instance.CurrentLoggedInUserDetails[0].Email;
            settingscompany.Text = sharedObject.CurrentLoggedInUserDetails[0].InstanceName;
            // Shown as the localised label, a colon and the licence id.
            settingscustomerid.Text = DisplayStrings.Common.CustomerLicenceId.Localised() + ": " + sharedObject.CustomerLicenseId;
        }

        #endregion

        #region Class Methods

        private void More_home_Click(object sender, EventArgs e)
        {
            // Home starts HomeActivity with a new intent instead of going back.
            Android.Content.Intent intent = new Android.Content.Intent(Activity, typeof(HomeActivity));
            StartActivity(intent);
        }

        private void More_logout_lbl_Click(object sender, EventArgs e)
        {
            Android.Content.Intent intent = new Android.Content.Intent(Activity, typeof(Login));
            // NewTask together with ClearTask clears the current task, so back from Login cannot
            // return to this screen.
            intent.AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
            StartActivity(intent);
        }
        private void More_settingslbl_Click(object sender, EventArgs e)
        {
            // Unlike MoreActivity, no from extra is passed to Settings.
            Android.Content.Intent intent = new Android.Content.Intent(Activity, typeof(Settings));
            StartActivity(intent);
        }

        /// <summary>
        /// More_change password click.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private void Changepasswordlbl_Click(object sender, EventArgs e)
        {
            Android.Content.Intent intent = new Android.Content.Intent(Activity, typeof(ChangePassword));
            StartActivity(intent);
        }
        #endregion
    }
}
