/*
 * Shows and edits the user's settings through SettingsViewModel. OnCreate builds the view model
 * from whether fingerprint hardware exists, the customer licence id and the Datasource of a
 * default SettingsViewModel. OnResume reads the two switches and the default location from it, and
 * LoadSettings runs again after each switch tap, error or server reply so the screen matches the
 * stored state. Turning notifications on or off also registers or unregisters the device token
 * with the server, and a failed call sets the switch back. The default location is chosen from a
 * RecyclerView that tapping the location value opens and closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Hardware.Fingerprint;
using AndroidX.RecyclerView.Widget;
using SYDALIX.ReusableListAdapter;
using AlteRix;
using AlteRix.Models;

namespace SYDALIX
{
    /// <summary>
    /// The user's settings, kept through SettingsViewModel: push notifications on or off, fingerprint login on
    /// or off (both only when one user uses the device), and the default location chosen from the location tree.
    /// </summary>
    [Activity(Label = "Settings", ScreenOrientation = ScreenOrientation.Portrait)]
    public class Settings : Activity
    {
        #region Variable declaration

        /// <summary>
        /// Both indexes are used to read a switch's state through SwitchViewModel and to change it
        /// through SwitchTapped.
        /// </summary>
        private const int NotificationIndex = 0;
        private const int FingerprintIndex = 1;

        SettingsViewModel settingsViewModel;
        /// <summary>
        /// Rebuilt each time the location list is opened.
        /// </summary>
        ListAdapter<LocationFilterAPI, ListAdapterViewHolder> locationAdapter;

        #endregion

        #region View Definition

        ImageView back;
        TextView title;
        TextView notificationLabel;
        CheckBox notificationSwitch;
        TextView fingerprintLabel;
        CheckBox fingerprintSwitch;
        TextView locationLabel;
        TextView locationValue;
        RecyclerView locationList;

        #endregion

        #region ViewLifeCycle

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.Settings);

            back = FindViewById<ImageView>(Resource.Id.settingsBack);
            title = FindViewById<TextView>(Resource.Id.settingsTitle);
            notificationLabel = FindViewById<TextView>(Resource.Id.settingsNotificationLabel);
            notificationSwitch = FindViewById<CheckBox>(Resource.Id.settingsNotificationSwitch);
            fingerprintLabel = FindViewById<TextView>(Resource.Id.settingsFingerprintLabel);
            fingerprintSwitch = FindViewById<CheckBox>(Resource.Id.settingsFingerprintSwitch);
            locationLabel = FindViewById<TextView>(Resource.Id.settingsLocationLabel);
            locationValue = FindViewById<TextView>(Resource.Id.settingsLocationValue);
            locationList = FindViewById<RecyclerView>(Resource.Id.settingsLocationList);

            back.ContentDescription = "btnBack";
            notificationSwitch.ContentDescription = "swNotification";
            fingerprintSwitch.ContentDescription = "swTouchId";
            locationValue.ContentDescription = "lblDefaultLocation";

            locationList.SetLayoutManager(new LinearLayoutManager(this));
            // Hidden until the location value is tapped.
            locationList.Visibility = ViewStates.Gone;

            // A default SettingsViewModel is made only to read its Datasource, which is passed to
            // the view model this screen keeps.
            var defaultDatasource = new SettingsViewModel().Datasource;
            settingsViewModel = new SettingsViewModel(DeviceHasFingerprint(), SharedAppManager.Instance.CustomerLicenseId, defaultDatasource);

            // Routing back through OnBackPressed means leaving by this button also returns
            // Result.Ok.
            back.Click += (sender, e) => OnBackPressed();
            // Click fires only on user taps. Setting Checked in ShowSwitch therefore does not call
            // SwitchTapped again, as a checked-change listener would.
            notificationSwitch.Click += (sender, e) => SwitchTapped(notificationSwitch, NotificationIndex);
            fingerprintSwitch.Click += (sender, e) => SwitchTapped(fingerprintSwitch, FingerprintIndex);
            locationValue.Click += LocationValue_Click;

            title.Text = DisplayStrings.More.settings.Localised();
            locationLabel.Text = DisplayStrings.Settings.DefaultLocation.Localised();
        }

        public override void OnBackPressed()
        {
            // The result is Ok whether or not anything changed.
            SetResult(Result.Ok);
            Finish();
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Loading here refreshes the screen on first show and again whenever it returns to the
            // foreground.
            LoadSettings();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Any exception while querying the hardware counts as no fingerprint support.
        /// </summary>
        bool DeviceHasFingerprint()
        {
            try
            {
                return FingerprintManagerCompat.From(this).IsHardwareDetected;
            }
            catch (Exception)
            {
                return false;
            }
        }

        void LoadSettings()
        {
            ShowSwitch(notificationLabel, notificationSwitch, settingsViewModel.SwitchViewModel(NotificationIndex));
            ShowSwitch(fingerprintLabel, fingerprintSwitch, settingsViewModel.SwitchViewModel(FingerprintIndex));
            ShowDefaultLocation();
        }

        void ShowSwitch(TextView label, CheckBox checkBox, SettingsSwitchViewModel viewModel)
        {
            label.Text = viewModel.Text;
            checkBox.Checked = viewModel.Flag;
            // IsControlEnabled decides whether the user may toggle this switch.
            checkBox.Enabled = viewModel.IsControlEnabled;
        }

        /// <summary>
        /// An empty name, or any exception while reading it, shows the localised Select prompt
        /// instead.
        /// </summary>
        void ShowDefaultLocation()
        {
            try
            {
                var locationName = settingsViewModel.GetUserDefaultLocation();
                locationValue.Text = string.IsNullOrEmpty(locationName) ? DisplayStrings.Common.Select.Localised() : locationName;
            }
            catch (Exception)
            {
                locationValue.Text = DisplayStrings.Common.Select.Localised();
            }
        }

        /// <summary>
        /// Order matters. The view model first gets the new state with an error callback that
        /// alerts and reloads on the UI thread. Fingerprint then stores "tgpref" with the checked
        /// state, while notifications start server registration. LoadSettings finally redraws at
        /// once, before any asynchronous result arrives.
        /// </summary>
        void SwitchTapped(CheckBox checkBox, int index)
        {
            settingsViewModel.SwitchTapped(checkBox.Checked, index, (errorTitle, errorMessage) =>
            {
                RunOnUiThread(() =>
                {
                    CommonFunctionality.alertDialogShow(this, errorTitle, errorMessage);
                    LoadSettings();
                });
            });
            if (index == FingerprintIndex)
            {
                new CommonFunctionality(this).AddBooltoUserDefaults1("tgpref", checkBox.Checked);
            }
            else
            {
                UpdatePushRegistration(checkBox.Checked);
            }
            LoadSettings();
        }

        /// <summary>Registers the device's token for push notifications with the server, or unregisters it.</summary>
        void UpdatePushRegistration(bool register)
        {
            // The same token, read for the current user name, is sent for both registering and
            // unregistering.
            var deviceToken = PushNotification.CheckDeviceTokenFromDB(SharedAppManager.Instance.UserName);
            // Shared by both server calls. On failure it calls SwitchTapped with the opposite of
            // the requested state and no error callback, then shows a general error. For example,
            // turning notifications on with a failing server stores them as off. The screen
            // reloads either way.
            Action<bool> completion = success => RunOnUiThread(() =>
            {
                if (!success)
                {
                    settingsViewModel.SwitchTapped(!register, NotificationIndex, null);
                    CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Error.Localised(), DisplayStrings.Common.GeneralError.Localised());
                }
                LoadSettings();
            });
            if (register)
            {
                var model = new NotificationModel { PNRegistrationId = deviceToken, UserName = SharedAppManager.Instance.UserName, Platform = "android" };
                settingsViewModel.CallRegisterNotificationAPI(model, (message, success) => completion(success));
            }
            else
            {
                var model = new NotificationUnRegisterModel { PNRegistrationId = deviceToken, Platform = "android" };
                NotificationAPI.CallUnRegisterNotifications(model, (success, response) => completion(success));
            }
        }

        void LocationValue_Click(object sender, EventArgs e)
        {
            // A second tap while the list is showing only hides it, without reading locations
            // again.
            if (locationList.Visibility == ViewStates.Visible)
            {
                locationList.Visibility = ViewStates.Gone;
                return;
            }

            // Locations are read from Realm under the location tag. A missing object or an empty
            // list shows the no-data alert and leaves the list hidden.
            var locations = RealmManager.GetObject<LocationsInternalModel>(SharedAppManager.Instance.GetDatabaseTag(Constants.LocationTag))?.Locations;
            if (locations == null || !locations.Any())
            {
                CommonFunctionality.alertDialogShow(this, string.Empty, DisplayStrings.Common.NoData.Localised());
                return;
            }

            // OrderLocationList fills locationDetailsList and then calls back. The adapter is
            // built on the UI thread from that list, or from an empty list when it is null.
            settingsViewModel.OrderLocationList(locations, () =>
            {
                RunOnUiThread(() =>
                {
                    var orderedLocations = settingsViewModel.locationDetailsList ?? new List<LocationFilterAPI>();
                    locationAdapter = new ListAdapter<LocationFilterAPI, ListAdapterViewHolder>(orderedLocations, (location, holder) =>
                    {
                        // Indents two spaces per level above 1; for example Level 3 gives four
                        // spaces, and Level 0 or 1 gives none.
                        holder.genericText.Text = new string(' ', Math.Max(0, location.Level - 1) * 2) + location.Name;
                        holder.Close.Visibility = ViewStates.Gone;
                    }, Resource.Layout.RowListAdapter, SelectLocation);
                    locationList.SetAdapter(locationAdapter);
                    locationList.Visibility = ViewStates.Visible;
                });
            });
        }

        /// <summary>
        /// Saves the choice, closes the list and reads the location name back from the view model
        /// to show it.
        /// </summary>
        void SelectLocation(LocationFilterAPI location, ListAdapterClickEventArgs args)
        {
            settingsViewModel.LocationViewSource_SelectedLocation(location);
            locationList.Visibility = ViewStates.Gone;
            ShowDefaultLocation();
        }

        #endregion
    }
}
