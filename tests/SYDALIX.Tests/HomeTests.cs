/*
 * Tests of the Home screen on the shared app fixture. Each test starts at the login form and logs
 * in itself, which lets AllowingNotificationsRegistersForPush fill in the form directly. Opened
 * taps a tile, records which activity it reached, and returns to Home, so tiles can be checked one
 * after another. Server effects, such as update events and push registrations, are polled on the
 * test server's tenant store. The offline part restores the network in a finally block.
 */
using System.Linq;
using System.Threading;
using AlteRix;
using Xunit;

namespace SYDALIX.Tests
{
    [Collection("App")]
    public class HomeTests
    {
        private readonly AppFixture app;

        public HomeTests(AppFixture app)
        {
            this.app = app;
            app.StartToLogin();
        }

        private string Text(string id)
        {
            // Returns null when no view has that id, because ?. stops at a null result from Find.
            return app.Device.Find<Android.Widget.TextView>(id)?.Text;
        }

        [Fact]
        public void DashboardShowsTheMenuAndItsCountsAndKeepsThemOffline()
        {
            app.LogIn();
            Assert.Equal("Demo Holdings Ltd", Text("companyname"));
            // Screen dump lines have the form id Type "text", so this checks that the audit count
            // shows 3.
            Assert.Contains("tvAuditCount TextView \"3\"", app.Device.Screen());
            Assert.Contains("\"Tasks\"", app.Device.Screen());
            // Logging out before going offline means the second login must succeed with no
            // network, using what the online login left on the phone.
            app.LogOut();

            app.Device.Network = false;
            try
            {
                app.LogIn();
                Assert.Equal("HomeActivity", app.Device.Current.GetType().Name);
                Assert.Contains("\"Audits\"", app.Device.Screen());
                Assert.Contains("\"Tasks\"", app.Device.Screen());
            }
            finally
            {
                app.Device.Network = true;
            }
            app.LogOut();
        }

        /// <summary>
        /// Returns the activity name the tap reached. If the app stays on Home, it returns "not
        /// implemented" when the FeatureNotImplemented message is showing, and "HomeActivity"
        /// otherwise. For example, grid item 5 leaves the message on Home and gives "not
        /// implemented", while grid item 3 stays on Home without it. In every case, dialogs are
        /// dismissed and the app ends on Home.
        /// </summary>
        private string Opened(System.Action tap)
        {
            tap();
            string screen = app.Device.Current.GetType().Name;
            if (screen == "HomeActivity")
            {
                screen = app.Device.Screen().Contains(DisplayStrings.Common.FeatureNotImplemented.Localised()) ? "not implemented" : screen;
                Android.App.Dialog.DismissAll();
            }
            else
            {
                // Dialogs are dismissed before Back. The wait's result is not asserted, so if Home
                // is not reached, the next tile's check fails instead.
                Android.App.Dialog.DismissAll();
                app.Device.Back();
                app.Device.WaitUntil(() => app.Device.Current.GetType().Name == "HomeActivity");
            }
            Thread.Sleep(1100);
            return screen;
        }

        [Fact]
        public void TilesOpenTheirScreens()
        {
            app.LogIn();
            Thread.Sleep(1100);
            Assert.Equal("CaptureIncidentActivity", Opened(() => app.Device.Item("rv_tap", 0, "imgTap")));
            Assert.Equal("DownloadsActivity", Opened(() => app.Device.Item("rv_tap", 1, "imgTap")));
            Assert.Equal("FindingsHomeActivity", Opened(() => app.Device.Item("gridView", 0)));
            Assert.Equal("TaskActivity", Opened(() => app.Device.Item("gridView", 1)));
            Assert.Equal("ActionsOverview", Opened(() => app.Device.Item("gridView", 2)));
            Assert.Equal("HomeActivity", Opened(() => app.Device.Item("gridView", 3)));
            Assert.Equal("not implemented", Opened(() => app.Device.Item("gridView", 5)));
            app.LogOut();
        }

        [Fact]
        public void UpdateOpensAndIsMarkedRead()
        {
            app.LogIn();
            Thread.Sleep(1100);
            // Alpha 1 marks the update as unread; after it has been read, the alpha drops below 1,
            // as checked further down.
            Assert.Equal(1f, app.Device.Find<Android.Widget.ImageView>("adImageView").Alpha);
            Assert.Equal("New site inspection checklist", Text("adCarousalTextView"));
            app.Device.Item("rv_carousal", 0);
            Assert.Equal("UpdatesActivity", app.Device.Current.GetType().Name);
            var tenant = SYDALIX.Server.ServerHost.GetStore(app.Server).GetTenant("151515");
            // Opening the update records an event for demo on the server; tapping btn_goto_upd
            // then records one of Type "Read".
            Assert.True(app.Device.WaitUntil(() => tenant.UpdateEvents.Any(e => (string)e["UserName"] == "demo")));
            app.Device.Tap("btn_goto_upd");
            Assert.True(app.Device.WaitUntil(() => tenant.UpdateEvents.Any(e => (string)e["UserName"] == "demo" && (string)e["Type"] == "Read")), app.Device.Screen());
            Assert.True(app.Device.WaitUntil(() => app.Device.Screen().Contains("Read of update")), app.Device.Screen());
            app.DismissDialogs();
            app.Device.Back();
            Assert.True(app.Device.WaitUntil(() => app.Device.Current.GetType().Name == "HomeActivity"), app.Device.Screen());
            Assert.True(app.Device.WaitUntil(() => app.Device.Find<Android.Widget.ImageView>("adImageView").Alpha < 1), app.Device.Screen());
            app.LogOut();
        }

        [Fact]
        public void OptionsMenuOpensProfileAndSettings()
        {
            app.LogIn();
            app.Device.Tap("home_toolbarMenu");
            // Popup item 0 opens MoreActivity and item 1 opens Settings; the menu is opened again
            // before each choice.
            app.Device.Popup(0);
            Assert.Equal("MoreActivity", app.Device.Current.GetType().Name);
            app.Device.Back();
            app.Device.Tap("home_toolbarMenu");
            app.Device.Popup(1);
            Assert.Equal("Settings", app.Device.Current.GetType().Name);
            app.Device.Back();
            app.LogOut();
        }

        [Fact]
        public void AllowingNotificationsRegistersForPush()
        {
            // As on a fresh install: a new push token, notifications neither allowed nor asked about yet on this phone.
            Firebase.Iid.FirebaseInstanceId.DeviceToken = "token-" + System.Guid.NewGuid().ToString("N");
            new CommonFunctionality(Android.App.Application.Context).AddBooltoUserDefaults1("notification", false);
            Constants.IsFirstTimeDialogNotification = false;
            // The form is filled by hand, as sam, instead of through app.LogIn, so the
            // notification question can be answered during login.
            app.Device.Type("usernametextbox", "sam");
            app.Device.Type("passwordtextbox", "Sam@2026x");
            app.Device.Type("customeridedittext", "151515");
            app.Device.Tap("btnLogin");
            string question = DisplayStrings.NotificationConfirmation.NotificationConfirm.Localised();
            Assert.True(app.Device.WaitUntil(() => app.Device.Screen().Contains(question)));
            // The dialog is found by its message or title, and its first button's text is passed
            // to DialogButton, so the test does not depend on the button's localised label.
            var dialog = Android.App.Dialog.Showing.OfType<Android.App.AlertDialog>().First(d => d.Message == question || d.Title == question);
            app.Device.DialogButton(dialog.Buttons.First().Text);
            var tenant = SYDALIX.Server.ServerHost.GetStore(app.Server).GetTenant("151515");
            // Allowing notifications must produce a push registration on the tenant that mentions
            // sam.
            Assert.True(app.Device.WaitUntil(() => tenant.PushRegistrations.Any(r => r.ToString().Contains("sam"))));
            app.DismissDialogs();
            app.LogOut();
        }
    }
}
