/*
 * Exercises the account screens reached from the home menu or by starting an activity directly:
 * More, Settings, My profile, Switch profile and the time-zone picker of registration. Each
 * constructor only brings the app to login; tests log in themselves, and the time-zone test stays
 * logged out and starts from the Register button. Assertions compare widgets, found by their
 * resource names, with the in-process server's store for tenant 151515 and the demo user. Tests
 * that change server data put the old value back before logging out, so later tests in the shared
 * App collection see the seeded values.
 */
using System.Linq;
using AlteRix;
using Android.Widget;
using Xunit;

namespace SYDALIX.Tests
{
    [Collection("App")]
    public class ProfileTests
    {
        private readonly AppFixture app;

        public ProfileTests(AppFixture app)
        {
            this.app = app;
            app.StartToLogin();
        }

        [Fact]
        public void MoreShowsTheUserAndItsLinksWork()
        {
            app.LogIn();
            app.Device.Tap("home_toolbarMenu");
            // Popup(0) is the first toolbar menu entry and opens More; Popup(1) in the other tests
            // opens Settings.
            app.Device.Popup(0);
            Assert.Equal("MoreActivity", app.Device.Current.GetType().Name);
            Assert.Equal("Dana Moreau", app.Device.Find<Android.Widget.TextView>("settingsname").Text);
            Assert.Equal("dana.moreau@demo-holdings.example", app.Device.Find<Android.Widget.TextView>("settingsemail").Text);
            // Only checks that the customer ID appears somewhere in the label's text.
            Assert.Contains("151515", app.Device.Find<Android.Widget.TextView>("settingscustomerid").Text);

            app.Device.Tap("changepasswordlbl");
            Assert.Equal("ChangePassword", app.Device.Current.GetType().Name);
            // Back returns to More so the next link can be tapped from there.
            app.Device.Back();
            app.Device.Tap("more_settingslbl");
            Assert.Equal("Settings", app.Device.Current.GetType().Name);
            app.Device.Back();
            app.Device.Tap("more_logout_lbl");
            // Logging out asks for confirmation; Yes leads back to Login.
            app.Device.DialogButton(DisplayStrings.Common.Yes.Localised());
            Assert.True(app.Device.WaitUntil(() => app.Device.Current.GetType().Name == "Login"));
        }

        [Fact]
        public void SettingsSwitchPushAndFingerprintAndKeepTheDefaultLocation()
        {
            string token = "token-" + System.Guid.NewGuid().ToString("N");
            // The token is set before login so that turning push on registers exactly this token.
            Firebase.Iid.FirebaseInstanceId.DeviceToken = token;
            app.LogIn();
            app.Device.Tap("home_toolbarMenu");
            app.Device.Popup(1);
            Assert.Equal("Settings", app.Device.Current.GetType().Name);
            var tenant = SYDALIX.Server.ServerHost.GetStore(app.Server).GetTenant("151515");
            var push = app.Device.Find<CheckBox>("settingsNotificationSwitch");
            // Push starts off for this user, so the first tap turns it on and the second turns it
            // off.
            Assert.False(push.Checked);
            app.Device.Tap("settingsNotificationSwitch");
            // The screen dump is the failure message, showing what was on screen if the wait times
            // out.
            Assert.True(app.Device.WaitUntil(() => tenant.PushRegistrations.Any(r => (string)r["PNRegistrationId"] == token)), app.Device.Screen());
            Assert.True(app.Device.Find<CheckBox>("settingsNotificationSwitch").Checked);
            app.Device.Tap("settingsNotificationSwitch");
            // Turning push off removes the server registration for this token.
            Assert.True(app.Device.WaitUntil(() => !tenant.PushRegistrations.Any(r => (string)r["PNRegistrationId"] == token)));
            Assert.False(app.Device.Find<CheckBox>("settingsNotificationSwitch").Checked);

            app.Device.Tap("settingsFingerprintSwitch");
            Assert.True(app.Device.Find<CheckBox>("settingsFingerprintSwitch").Checked, app.Device.Screen());

            app.Device.Tap("settingsLocationValue");
            Assert.True(app.Device.WaitUntil(() => app.Device.Find("settingsLocationList") != null));
            // Item 1 is the second entry of the location list.
            app.Device.Item("settingsLocationList", 1);
            Assert.Equal("Leeds plant", app.Device.Find<TextView>("settingsLocationValue").Text);
            app.Device.Back();
            Assert.Equal("HomeActivity", app.Device.Current.GetType().Name);
            app.Device.Tap("home_toolbarMenu");
            app.Device.Popup(1);
            // Reopening Settings shows the chosen location was stored, not only displayed.
            Assert.Equal("Leeds plant", app.Device.Find<TextView>("settingsLocationValue").Text);
            app.Device.Back();
            app.LogOut();
            // With fingerprint login on, the login screen's fingerprint button and a matching scan
            // log straight in to HomeActivity.
            app.Device.Tap("imgTouchid");
            app.Device.Fingerprint(true);
            Assert.True(app.Device.WaitUntil(() => app.Device.Current.GetType().Name == "HomeActivity"));
            app.DismissDialogs();

            app.Device.Tap("home_toolbarMenu");
            app.Device.Popup(1);
            app.Device.Tap("settingsFingerprintSwitch");
            Assert.False(app.Device.Find<CheckBox>("settingsFingerprintSwitch").Checked);
            app.Device.Back();
            app.LogOut();
            app.Device.Tap("imgTouchid");
            app.Device.Fingerprint(true);
            // With it off, the same matching scan must not log in; the 3000 ms wait returning
            // false is the pass.
            Assert.False(app.Device.WaitUntil(() => app.Device.Current.GetType().Name == "HomeActivity", 3000));
        }

        [Fact]
        public void MyProfileShowsSavesAndRefusesAnEmptyRequiredField()
        {
            app.LogIn();
            app.Device.StartActivity("MyProfileScreen");
            var user = SYDALIX.Server.ServerHost.GetStore(app.Server).FindUser("demo", "151515");
            // The screen is compared with the server's copy of the demo user, and the last name is
            // kept to restore at the end.
            Assert.True(app.Device.WaitUntil(() => app.Device.Screen().Contains(user.LastName)), app.Device.Screen());
            string lastName = user.LastName;

            app.Device.Tap("editbutton");
            // Row 2 of the profile list holds the last name, emptied here through its txt_myprof
            // field.
            app.Device.Type("recycler_view_my_profile", 2, "txt_myprof", "");
            // The second tap on editbutton saves; with the required field empty an error shows and
            // the server keeps the old last name.
            app.Device.Tap("editbutton");
            Assert.True(app.Device.WaitUntil(() => !string.IsNullOrEmpty(app.Device.Find<TextView>("errorMessageMyProfile")?.Text)), app.Device.Screen());
            Assert.Equal(lastName, user.LastName);

            app.Device.Tap("editbutton");
            app.Device.Type("recycler_view_my_profile", 2, "txt_myprof", "Okafor");
            app.Device.Tap("editbutton");
            Assert.True(app.Device.WaitUntil(() => app.Device.Screen().Contains(DisplayStrings.Common.Success.Localised())), app.Device.Screen());
            // The save reached the server store.
            Assert.Equal("Okafor", user.LastName);
            app.Device.DialogButton(DisplayStrings.Common.Ok.Localised());
            Assert.True(app.Device.WaitUntil(() => app.Device.Screen().Contains("\"Okafor\"")), app.Device.Screen());
            // Restores the seeded last name for later tests.
            user.LastName = lastName;
            app.Device.Back();
            app.LogOut();
        }

        [Fact]
        public void SwitchProfileListsTheProfilesAndSwitches()
        {
            app.LogIn();
            app.Device.StartActivity("SwitchProfile");
            Assert.True(app.Device.WaitUntil(() => app.Device.Screen().Contains("Site manager")), app.Device.Screen());
            var user = SYDALIX.Server.ServerHost.GetStore(app.Server).FindUser("demo", "151515");
            // Item 1 is the Site manager profile; choosing it asks for confirmation.
            app.Device.Item("listprofile", 1);
            Assert.Contains("Do you want to switch to the profile Site manager?", app.Device.Screen());
            app.Device.DialogButton(DisplayStrings.Common.Yes.Localised());
            Assert.True(app.Device.WaitUntil(() => user.CurrentProfileId == "12"));
            // The switch shows both on the server user, as profile 12, and in the app's shared
            // manager.
            Assert.True(app.Device.WaitUntil(() => SharedAppManager.Instance.GetCurrentProfileId() == "12"));
            app.DismissDialogs();
            Assert.True(app.Device.WaitUntil(() => app.Device.Current.GetType().Name == "HomeActivity"), app.Device.Screen());
            // Puts the server user back on profile 11 after the switch.
            user.CurrentProfileId = "11";
            app.LogOut();
        }

        [Fact]
        public void TimeZoneListNarrowsAndReturnsThePickedZone()
        {
            // No login is needed: the picker is reached from the register screen.
            app.Device.Tap("btnRegister");
            app.Device.Tap("registerTimeZone");
            Assert.Equal("DisplayZoneAndOffSet", app.Device.Current.GetType().Name);
            // Typing narrows the zones: the Tokyo entry with its +09:00:00 offset stays and zones
            // at +01:00:00 are filtered out.
            app.Device.Type("txtclid", "Tokyo");
            Assert.Contains("Asia/Tokyo", app.Device.Screen());
            Assert.Contains("+09:00:00", app.Device.Screen());
            Assert.DoesNotContain("+01:00:00", app.Device.Screen());
            // Picking the first remaining row closes the picker and writes the zone into the
            // register form.
            app.Device.Item("timezonelist", 0);
            Assert.Equal("Register", app.Device.Current.GetType().Name);
            Assert.Contains("Tokyo", app.Device.Find<TextView>("registerTimeZone").Text);
        }
    }
}
