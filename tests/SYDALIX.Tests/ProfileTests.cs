using AlteRix;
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
            app.Device.Popup(0);
            Assert.Equal("MoreActivity", app.Device.Current.GetType().Name);
            Assert.Equal("Dana Moreau", app.Device.Find<Android.Widget.TextView>("settingsname").Text);
            Assert.Equal("dana.moreau@demo-holdings.example", app.Device.Find<Android.Widget.TextView>("settingsemail").Text);
            Assert.Contains("151515", app.Device.Find<Android.Widget.TextView>("settingscustomerid").Text);

            app.Device.Tap("changepasswordlbl");
            Assert.Equal("ChangePassword", app.Device.Current.GetType().Name);
            app.Device.Back();
            app.Device.Tap("more_settingslbl");
            Assert.Equal("Settings", app.Device.Current.GetType().Name);
            app.Device.Back();
            app.Device.Tap("more_logout_lbl");
            app.Device.DialogButton(DisplayStrings.Common.Yes.Localised());
            Assert.True(app.Device.WaitUntil(() => app.Device.Current.GetType().Name == "Login"));
        }
    }
}
