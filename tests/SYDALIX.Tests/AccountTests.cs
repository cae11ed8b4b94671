using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using AlteRix;
using Xunit;

namespace SYDALIX.Tests
{
    [Collection("App")]
    public class AccountTests
    {
        private readonly AppFixture app;

        /// <summary>
        /// xUnit builds a new instance for each test, so StartToLogin runs before every test,
        /// whatever screen the previous test left.
        /// </summary>
        public AccountTests(AppFixture app)
        {
            this.app = app;
            app.StartToLogin();
        }

        /// <summary>
        /// The dialog button is found by its localised label, so its text is looked up on each use
        /// rather than fixed in a constant.
        /// </summary>
        private string Ok
        {
            get { return DisplayStrings.Common.Ok.Localised(); }
        }

        [Fact]
        public void ForgotPasswordSendsTheInstructionsAndReturnsToLogin()
        {
            app.Device.Tap("btnForgotPassword");
            app.Device.Type("usernameTxt", "demo");
            app.Device.Type("clidTxt", "151515");
            app.Device.Tap("btnSubmitRequest");
            Assert.True(app.Device.WaitUntil(() => app.Device.Screen().Contains(DisplayStrings.Login.InstructionSent.Localised())));
            app.Device.DialogButton(Ok);
            Assert.True(app.Device.WaitUntil(() => app.Device.Current.GetType().Name == "Login"));
            // The store is reached through the running server, so this checks that the request got
            // there and was kept for licence 151515 under the user name typed above.
            var store = SYDALIX.Server.ServerHost.GetStore(app.Server);
            Assert.Contains(store.GetTenant("151515").PasswordResetRequests, r => (string)r["UserName"] == "demo");
        }

        [Fact]
        public void CheckedMistakesOfForgotAndChangePassword()
        {
            app.Device.Tap("btnForgotPassword");
            app.Device.Type("usernameTxt", "nobody");
            // With only a user name typed, the submit button stays disabled; it can be tapped once
            // the licence id is entered.
            Assert.False(app.Device.Find("btnSubmitRequest").Enabled);
            app.Device.Type("clidTxt", "151515");
            app.Device.Tap("btnSubmitRequest");
            // An unknown user still gets a dialog; the test only checks that the dialog names the
            // user typed, not its wording.
            Assert.True(app.Device.WaitUntil(() => app.Device.Screen().Contains("nobody")));
            app.Device.DialogButton(Ok);
            app.Device.Back();

            app.LogIn();
            app.Device.Tap("home_toolbarMenu");
            app.Device.Popup(0);
            app.Device.Tap("changepasswordlbl");
            app.Device.Type("txt_CurrentPassword", "Demo@123");
            // The new password and its confirmation differ, so the app is expected to show its
            // mismatch message.
            app.Device.Type("txt_NewPassword", "Other@2026");
            app.Device.Type("txt_ConfirmPassword", "Another@2026");
            app.Device.Tap("btn_changepassword");
            Assert.Contains(DisplayStrings.ChangePassword.MismatchError.Localised(), app.Device.Screen());
            app.Device.DialogButton(Ok);

            // The second attempt types a wrong current password and sets the confirmation to the
            // new password from the first attempt, leaving the new-password box as it was, so only
            // the current password is wrong.
            app.Device.Type("txt_CurrentPassword", "not-the-password");
            app.Device.Type("txt_ConfirmPassword", "Other@2026");
            app.Device.Tap("btn_changepassword");
            // Any dialog appearing shows as "-- dialog" in the screen text; the check is only that
            // this dialog is not the success message.
            Assert.True(app.Device.WaitUntil(() => app.Device.Screen().Contains("-- dialog")));
            Assert.DoesNotContain(DisplayStrings.Common.Success.Localised(), app.Device.Screen());
            app.Device.DialogButton(Ok);
        }

        [Fact]
        public void ChangedPasswordIsTheOneThatLogsIn()
        {
            app.LogIn("kbauer", "Kontrolle42", "262626");
            app.Device.Tap("home_toolbarMenu");
            app.Device.Popup(0);
            app.Device.Tap("changepasswordlbl");
            app.Device.Type("txt_CurrentPassword", "Kontrolle42");
            app.Device.Type("txt_NewPassword", "Neu@2026x");
            app.Device.Type("txt_ConfirmPassword", "Neu@2026x");
            app.Device.Tap("btn_changepassword");
            Assert.True(app.Device.WaitUntil(() => app.Device.Screen().Contains(DisplayStrings.Common.Success.Localised())));
            app.Device.DialogButton(Ok);

            // After the change, logging in with the old password must leave the app on Login, and
            // only the new password may reach HomeActivity.
            app.StartToLogin();
            app.LogIn("kbauer", "Kontrolle42", "262626");
            Assert.Equal("Login", app.Device.Current.GetType().Name);
            app.LogIn("kbauer", "Neu@2026x", "262626");
            Assert.Equal("HomeActivity", app.Device.Current.GetType().Name);
            app.LogOut();

            // With the network off, the same pair of checks must give the same answers as online:
            // the old password is refused and the new one logs in.
            app.Device.Network = false;
            try
            {
                app.LogIn("kbauer", "Kontrolle42", "262626");
                Assert.Equal("Login", app.Device.Current.GetType().Name);
                app.LogIn("kbauer", "Neu@2026x", "262626");
                Assert.Equal("HomeActivity", app.Device.Current.GetType().Name);
            }
            finally
            {
                // Done in finally so that a failed assertion still turns the network back on, and
                // later tests on the shared device are not left offline.
                app.Device.Network = true;
            }
        }
    
        [Fact]
        public void RegisteredUserCanLogIn()
        {
            app.Device.Tap("btnRegister");
            // Submitting the empty form first checks that the error label shows the not-entered
            // message.
            app.Device.Tap("registerSubmit");
            Assert.Equal(DisplayStrings.Common.DataNotEntered.Localised(), app.Device.Find<Android.Widget.TextView>("registerError").Text);

            app.Device.Type("registerUserName", "newcomer");
            app.Device.Type("registerPassword", "Welcome@2026");
            app.Device.Type("registerConfirmPassword", "Welcome@2026");
            app.Device.Type("registerCustomerLicenseId", "151515");
            // The time zone is chosen by opening the list and picking its first item.
            app.Device.Tap("registerTimeZone");
            app.Device.Item("timezonelist", 0);
            app.Device.Tap("registerSubmit");
            Assert.True(app.Device.WaitUntil(() => app.Device.Screen().Contains(DisplayStrings.Common.Success.Localised())));
            app.Device.DialogButton(Ok);
            Assert.True(app.Device.WaitUntil(() => app.Device.Current.GetType().Name == "Login"));

            // The new account logs in straight away, which shows the server kept the registration
            // for licence 151515.
            app.LogIn("newcomer", "Welcome@2026", "151515");
            Assert.Equal("HomeActivity", app.Device.Current.GetType().Name);
            app.LogOut();
        }
    
        [Fact]
        public void FingerprintLoginAfterTheHomePrompt()
        {
            app.Device.Type("usernametextbox", "lee");
            app.Device.Type("passwordtextbox", "Lee@2026x");
            app.Device.Type("customeridedittext", "151515");
            app.Device.Tap("btnLogin");
            // The prompt to enable fingerprint login appears after this login. Its dialog is
            // picked out of those showing by its message, and its first button is pressed; the
            // rest of the test relies on that press turning fingerprint login on.
            string prompt = DisplayStrings.Biometry.ShouldEnableTouchID.Localised();
            Assert.True(app.Device.WaitUntil(() => app.Device.Screen().Contains(prompt)));
            var dialog = Android.App.Dialog.Showing.OfType<Android.App.AlertDialog>().First(d => d.Message == prompt);
            app.Device.DialogButton(dialog.Buttons.First().Text);
            app.DismissDialogs();
            app.LogOut();

            // From the login screen, the fingerprint icon must open TouchidScreen with exactly one
            // dialog showing.
            app.Device.Tap("imgTouchid");
            Assert.Equal("TouchidScreen", app.Device.Current.GetType().Name);
            Assert.Single(Android.App.Dialog.Showing);
            // A failed reading must leave the app off HomeActivity. Only the following successful
            // reading logs in, and it logs in as the user who enabled it.
            app.Device.Fingerprint(false);
            Assert.NotEqual("HomeActivity", app.Device.Current.GetType().Name);
            app.Device.Fingerprint(true);
            Assert.True(app.Device.WaitUntil(() => app.Device.Current.GetType().Name == "HomeActivity"));
            Assert.Equal("lee", SharedAppManager.Instance.UserName);
            app.DismissDialogs();
            app.LogOut();
        }
    
        [Fact]
        public void OnPremiseServerTakesTheLicenceCalls()
        {
            var certificate = LocalCertificate();
            // Port 0 asks for any free port, and Urls then gives the one actually bound. The
            // locally trusted certificate lets the app reach this second server over https.
            var onPremise = SYDALIX.Server.ServerHost.Start("https://127.0.0.1:0", null, certificate);
            try
            {
                string domain = onPremise.Urls.First().Replace("https://", "").TrimEnd('/') + "/msa/";
                app.Device.StartActivity("AdvancedSettings");
                app.Device.Type("somecontain", "262626");
                app.Device.Type("MSADomainET", domain);
                app.Device.Tap("btnDone");
                app.Device.DialogButton(Ok);
                Assert.Equal("https://" + domain, new OnPremiseMSA().GetOnPremise("262626").OnPremiseMSADomain);
                app.StartToLogin();
                app.LogIn("kbauer", "Kontrolle42", "262626");
                Assert.Equal("HomeActivity", app.Device.Current.GetType().Name);
                // The app's bearer token, without its "Bearer " prefix, must be a live session in
                // the second server's store, which shows the login went there and not to the main
                // server.
                Assert.NotNull(SYDALIX.Server.ServerHost.GetStore(onPremise).FindSession(SharedAppManager.Instance.AccessToken.Replace("Bearer ", "")));
                app.LogOut();
            }
            finally
            {
                // Clears the domain for licence 262626 so that later tests log in through the main
                // server again, then stops the second server, whether or not the test passed.
                app.Device.StartActivity("AdvancedSettings");
                app.Device.Type("somecontain", "262626");
                app.Device.Type("MSADomainET", "");
                app.Device.Tap("btnDone");
                app.Device.DialogButton(Ok);
                System.Threading.Tasks.Task.Run(() => onPremise.StopAsync()).Wait();
            }
        }

        /// <summary>The server stand-in's certificate for 127.0.0.1, which this machine trusts (an on-premise server is reached by https).</summary>
        private static X509Certificate2 LocalCertificate()
        {
            var certificate = SYDALIX.Server.ServerHost.LocalCertificate();
            using (var store = new X509Store(StoreName.Root, StoreLocation.CurrentUser))
            {
                store.Open(OpenFlags.ReadWrite);
                store.Add(X509CertificateLoader.LoadCertificate(certificate.Export(X509ContentType.Cert)));
            }
            return certificate;
        }
    }
}
