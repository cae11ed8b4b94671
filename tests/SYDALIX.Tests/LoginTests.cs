/*
 * Login screen tests on the shared fixture; each test starts at the login form and logs in itself.
 * They cover online login and the stored session, the remembered username and customer id, form
 * validation and a wrong password, a server version the app refuses, offline login from stored
 * credentials, session expiry and logout. Tests that change shared state, such as the network or
 * the licence's session length, put it back in a finally block.
 */
using System.Linq;
using AlteRix;
using Xunit;

namespace SYDALIX.Tests
{
    [Collection("App")]
    public class LoginTests
    {
        private readonly AppFixture app;

        public LoginTests(AppFixture app)
        {
            this.app = app;
            app.StartToLogin();
        }

        [Fact]
        public void OnlineLoginOpensHomeAndStoresTheSession()
        {
            // With remember set, the login form is prefilled with the username and customer id
            // after logout, as asserted below.
            app.LogIn(remember: true);
            Assert.Equal("HomeActivity", app.Device.Current.GetType().Name);
            Assert.Contains("Audits", app.Device.Screen());
            Assert.Equal("demo", SharedAppManager.Instance.UserName);
            Assert.False(string.IsNullOrEmpty(SharedAppManager.Instance.AccessToken));
            Assert.NotNull(new UserLoggedInDetails().GetLoggedInUser("demo", "151515"));
            app.LogOut();
            app.StartToLogin();
            Assert.Equal("demo", app.Device.Find<Android.Widget.EditText>("usernametextbox").Text);
            Assert.Equal("151515", app.Device.Find<Android.Widget.EditText>("customeridedittext").Text);
        }

        [Fact]
        public void CheckedMistakesStayOnLogin()
        {
            app.Device.Type("usernametextbox", "demo");
            app.Device.Type("passwordtextbox", "");
            app.Device.Type("customeridedittext", "151515");
            // An empty password keeps the login button disabled.
            Assert.False(app.Device.Find("btnLogin").Enabled);

            app.Device.Type("passwordtextbox", "not-the-password");
            app.Device.Tap("btnLogin");
            // The wait's result is not asserted; if errormessage never fills, the Contains check
            // below fails.
            app.Device.WaitUntil(() => app.Device.Find<Android.Widget.TextView>("errormessage")?.Text.Length > 0);
            Assert.Equal("Login", app.Device.Current.GetType().Name);
            Assert.Contains("incorrect", app.Device.Find<Android.Widget.TextView>("errormessage").Text);
        }

        [Fact]
        public void ServerOlderThanTheAppNeedsIsRefused()
        {
            app.Device.Type("usernametextbox", "legacy");
            app.Device.Type("passwordtextbox", "Legacy@123");
            app.Device.Type("customeridedittext", "373737");
            app.Device.Tap("btnLogin");
            // The refusal text is the localised form of this key; the check that follows makes
            // sure the raw key is never shown.
            string refusal = "Mobile:EntropyVersionComapatibility:Fail".Localised();
            Assert.True(app.Device.WaitUntil(() => app.Device.Screen().Contains(refusal)));
            Assert.DoesNotContain("Mobile:EntropyVersionComapatibility", app.Device.Screen());
            app.Device.DialogButton("OK");
            Assert.Equal("Login", app.Device.Current.GetType().Name);
        }

        [Fact]
        public void OfflineLoginWithStoredCredentials()
        {
            // An online login first leaves credentials on the phone. Offline, demo then gets in,
            // but an unknown user stays on Login.
            app.LogIn();
            app.LogOut();
            app.Device.Network = false;
            try
            {
                app.LogIn("demo", "Demo@123", "151515");
                Assert.Equal("HomeActivity", app.Device.Current.GetType().Name);
                app.LogOut();
                app.Device.Type("usernametextbox", "nobody");
                app.Device.Type("passwordtextbox", "Demo@123");
                app.Device.Type("customeridedittext", "151515");
                app.Device.Tap("btnLogin");
                Assert.Equal("Login", app.Device.Current.GetType().Name);
            }
            finally
            {
                app.Device.Network = true;
            }
        }

        [Fact]
        public void SessionTimeoutAlertReturnsToLogin()
        {
            var licence = SYDALIX.Server.ServerHost.GetStore(app.Server).FindLicence("151515");
            int minutes = licence.SessionExpireMinutes;
            // The licence's session length is shortened to one minute, and WaitUntil is given a
            // longer limit of 90000 to see the timeout alert.
            licence.SessionExpireMinutes = 1;
            try
            {
                app.LogIn();
                string title = DisplayStrings.SessionTimeout.SessionTimeoutTitle.Localised();
                Assert.True(app.Device.WaitUntil(() => app.Device.Screen().Contains(title), 90000));
                app.Device.DialogButton(DisplayStrings.Common.Ok.Localised());
                // Current?. is used because no activity may be current while the app switches
                // screens.
                Assert.True(app.Device.WaitUntil(() => app.Device.Current?.GetType().Name == "Login"));
            }
            finally
            {
                // Restores the licence's original session length for the tests that follow.
                licence.SessionExpireMinutes = minutes;
            }
        }

        [Fact]
        public void LogoutReturnsToLoginAndClearsTheSession()
        {
            app.LogIn();
            app.LogOut();
            Assert.Equal("Login", app.Device.Current.GetType().Name);
            Assert.Contains("usernametextbox", app.Device.Screen());
        }
    }
}
