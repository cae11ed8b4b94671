/*
 * Checks the cold start: starting the app from the test brings Login with its three credential
 * fields, and the local database holds one language string for each built-in default, the common
 * error text among them.
 */
using System.Linq;
using AlteRix;
using Xunit;

namespace SYDALIX.Tests
{
    [Collection("App")]
    public class StartTests
    {
        private readonly AppFixture app;

        public StartTests(AppFixture app)
        {
            this.app = app;
        }

        [Fact]
        public void SplashThenLoginScreen()
        {
            app.StartToLogin();
            Assert.Equal("Login", app.Device.Current.GetType().Name);
            Assert.NotNull(app.Device.Find("usernametextbox"));
            Assert.NotNull(app.Device.Find("passwordtextbox"));
            Assert.NotNull(app.Device.Find("customeridedittext"));
            // Rows read with QueryForUserNameNull are counted against the built-in defaults.
            var strings = SQLiteHelper.getObject.QueryDatabase<LanguageStrings>(AppSettings.QueryForUserNameNull);
            Assert.Equal(DefaultLanguageStrings.LangStrings.Count, strings.Count);
            Assert.Contains(strings, s => s.Key == DisplayStrings.Common.Error);
        }
    }
}
