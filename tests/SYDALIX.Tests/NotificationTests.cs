/*
 * Drives the app through a shared fixture to check push notifications: an incoming notification
 * shown as an alert, device tokens registered with the test server's tenant, and background task
 * tags mapped to results. Each constructor starts the app to its login screen and logs in, so
 * every test begins logged in. Registration is checked by reading the in-process server's store
 * for tenant 151515 and matching one registration's token and user name. The classes in the App
 * collection share one fixture, and xUnit runs tests of one collection one after another.
 */
using System;
using System.Linq;
using AlteRix;
using Android.Gms.Gcm;
using Xunit;

namespace SYDALIX.Tests
{
    [Collection("App")]
    public class NotificationTests
    {
        /// <summary>
        /// Shared app fixture injected by xUnit for the App collection; it holds the simulated
        /// device and the test server.
        /// </summary>
        private readonly AppFixture app;

        public NotificationTests(AppFixture app)
        {
            this.app = app;
            app.StartToLogin();
            app.LogIn();
        }

        /// <summary>
        /// Looked up from the server store on each access rather than cached in a field.
        /// </summary>
        private SYDALIX.Server.Tenant Tenant
        {
            get { return SYDALIX.Server.ServerHost.GetStore(app.Server).GetTenant("151515"); }
        }

        private bool Registered(string token, string user)
        {
            // True only when one registration row carries both this token and this user name; the
            // same token under another user does not count.
            return Tenant.PushRegistrations.Any(r => (string)r["PNRegistrationId"] == token && (string)r["UserName"] == user);
        }

        [Fact]
        public void NotificationBroadcastShowsItsAlertOnTheCurrentScreen()
        {
            app.Device.Notify("Audit due", "Audit 12 is due tomorrow.");
            // Last() takes the newest of the alert dialogs showing when the notification arrives.
            var alert = Android.App.Dialog.Showing.OfType<Android.App.AlertDialog>().Last();
            Assert.Equal("Audit due", alert.Title);
            Assert.Equal("Audit 12 is due tomorrow.", alert.Message);
            // The alert appears over the current screen without leaving HomeActivity.
            Assert.Equal("HomeActivity", app.Device.Current.GetType().Name);
            app.DismissDialogs();
        }

        [Fact]
        public void RefreshedTokenIsRegisteredWhenTheUserAllowsNotifications()
        {
            // A fresh GUID in format N (32 hex digits, no dashes) makes each token unique, so a
            // registration left by an earlier run cannot satisfy the check.
            string refused = "token-" + Guid.NewGuid().ToString("N");
            app.Device.RefreshToken(refused);
            // Before consent, the refreshed token is not registered for the logged-in demo user;
            // the wait gives up after 2000 ms and returns false, which is the pass.
            Assert.False(app.Device.WaitUntil(() => Registered(refused, "demo"), 2000));
            app.LogOut();

            Firebase.Iid.FirebaseInstanceId.DeviceToken = "token-" + Guid.NewGuid().ToString("N");
            var defaults = new CommonFunctionality(Android.App.Application.Context);
            // The general notification preference and the one keyed by user and tenant are both
            // set to false, and the first-time flag is cleared before sam logs in.
            defaults.AddBooltoUserDefaults1("notification", false);
            defaults.AddBooltoUserDefaults1("sam151515Notification", false);
            Constants.IsFirstTimeDialogNotification = false;
            app.Device.Type("usernametextbox", "sam");
            app.Device.Type("passwordtextbox", "Sam@2026x");
            app.Device.Type("customeridedittext", "151515");
            app.Device.Tap("btnLogin");
            // Localised() gives the confirmation text in the loaded language, so the wait matches
            // the text actually drawn.
            string question = DisplayStrings.NotificationConfirmation.NotificationConfirm.Localised();
            Assert.True(app.Device.WaitUntil(() => app.Device.Screen().Contains(question)));
            app.Device.DialogButton(DisplayStrings.Common.Allow.Localised());
            // Allowing registers the token set before this login, under the user sam.
            Assert.True(app.Device.WaitUntil(() => Registered(Firebase.Iid.FirebaseInstanceId.DeviceToken, "sam")));

            string refreshed = "token-" + Guid.NewGuid().ToString("N");
            app.Device.RefreshToken(refreshed);
            Assert.True(app.Device.WaitUntil(() => Registered(refreshed, "sam")));
            // The refresh reaches both the server registration and the token the app keeps in its
            // local database for sam.
            Assert.True(app.Device.WaitUntil(() => PushNotification.CheckDeviceTokenFromDB("sam") == refreshed));
            app.DismissDialogs();
            app.LogOut();
        }

        [Fact]
        public void ScheduledTasksGiveTheResultsOfTheirTags()
        {
            // Known tags report success and an unknown tag reports failure rather than throwing.
            Assert.Equal(GcmNetworkManager.ResultSuccess, app.Device.RunTask("TAG_TASK_ONEOFF_LOG"));
            Assert.Equal(GcmNetworkManager.ResultSuccess, app.Device.RunTask("TAG_TASK_PERIODIC_LOG"));
            Assert.Equal(GcmNetworkManager.ResultFailure, app.Device.RunTask("TAG_TASK_UNKNOWN"));
        }
    }
}
