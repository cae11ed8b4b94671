/*
 * UI test that submits a corrective action plan for a finding and checks both the device screens
 * and the finding record the test server keeps for tenant "151515". The constructor only logs in,
 * and the test finds its own way to the findings list. It searches, opens a finding, is refused
 * while a required field is empty, then adds text and a gallery photo and submits. Finally it
 * compares the stored plan, including the base64-decoded attachment bytes, with what was entered,
 * and checks that the plan reopens from the history without an add button.
 */
using System.Linq;
using System.Threading;
using AlteRix;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SYDALIX.Tests
{
    /// <summary>
    /// Shares the "App" collection with the audit tests, so both run one test at a time on the same
    /// fixture.
    /// </summary>
    [Collection("App")]
    public class CorrectiveActionPlanTests
    {
        private readonly AppFixture app;

        /// <summary>
        /// Unlike the audit tests, no overview tile is opened here; the test opens its own screen.
        /// </summary>
        public CorrectiveActionPlanTests(AppFixture app)
        {
            this.app = app;
            app.StartToLogin();
            app.LogIn();
            Thread.Sleep(1100);
        }

        /// <summary>
        /// Image under the test output folder; it is picked from the gallery, and the server's
        /// stored attachment must match its bytes exactly.
        /// </summary>
        private static readonly string PhotoFile = System.IO.Path.Combine(System.AppContext.BaseDirectory, "data", "151515", "images", "7001.png");

        [Fact]
        public void ACorrectiveActionPlanIsSubmittedForANorlaniaFindingAndShownInItsHistory()
        {
            // The server record of the finding is held so that its Caps and CapStatus can be
            // watched as they change.
            var finding = SYDALIX.Server.ServerHost.GetStore(app.Server).GetTenant("151515").NorlaniaFindings.OfType<JObject>().First(f => (int)f["InternalId"] == 7101);
            app.OpenOverview(3, 1);
            app.Device.Item("headerList", 1);
            Assert.True(app.Device.WaitUntil(() => app.Titles().Contains("Calibration records incomplete")), app.Device.Screen());
            // Full row count, kept so that cancelling the search can be checked against it.
            int all = app.Titles().Length;
            app.Device.Tap("imgSearch");
            // The term "7102aa" is not in any title yet still leaves one row, so the search also
            // matches a field other than the title.
            app.Device.Type("etdtSearchText", "7102aa");
            Assert.True(app.Device.WaitUntil(() => app.Titles().SequenceEqual(new[] { "Waste segregation not evidenced" })), app.Device.Screen());
            app.Device.Tap("tvCancel");
            Assert.True(app.Device.WaitUntil(() => app.Titles().Length == all), app.Device.Screen());
            Thread.Sleep(1100);
            app.Device.Item("recycler", System.Array.IndexOf(app.Titles(), "Calibration records incomplete"));
            Assert.True(app.Device.WaitUntil(() => app.Device.Current.GetType().Name == "ActionFindingsCreateActivity"), app.Device.Screen());
            app.Device.Item("listView1", 1);
            app.Device.Item("listView1", 2, "btnSubmit");
            Assert.True(app.Device.WaitUntil(() => app.Device.Current.GetType().Name == "ShortformPreview"), app.Device.Screen());
            app.Device.Type("listRecycler", 1, "tableViewCell_answer", "Calibration due dates kept on paper");
            app.Device.Type("listRecycler", 2, "tableViewCell_answer", "Missing certificates requested");
            // Adding before the corrective action is filled opens a dialog naming "Corrective
            // action"; the text after the "-- dialog" marker in the dump is the dialog's part.
            app.Device.Tap("addButton");
            Assert.Contains("Corrective action", app.Device.Screen().Split("-- dialog")[1]);
            app.DismissDialogs();
            // The refused add must not have stored any plan on the server.
            Assert.Null(finding["Caps"].FirstOrDefault());
            app.Device.Type("listRecycler", 3, "tableViewCell_answer", "Calibration register moved to the CMMS");
            app.Device.Item("listRecycler", 4, "choosefiles");
            app.Device.Tap(DisplayStrings.Gallery.ChooseFromGallery.Localised());
            app.Device.Picture(PhotoFile);
            app.Device.Type("ImageDescription", "Calibration register export");
            app.Device.Tap("AddImage");
            app.Device.Tap("addButton");
            Assert.True(app.Device.WaitUntil(() => (string)finding["CapStatus"] == "Submitted"), app.Device.Screen());
            // Single requires exactly one stored plan.
            var cap = (JObject)finding["Caps"].Single();
            Assert.Equal("Calibration due dates kept on paper", (string)cap["RootCause"]);
            Assert.Equal("Calibration register moved to the CMMS", (string)cap["CorrectiveAction"]);
            Assert.Equal(System.IO.File.ReadAllBytes(PhotoFile), System.Convert.FromBase64String((string)cap["Attachments"].Single()["FileContent"]));
            Assert.True(app.Device.WaitUntil(() => app.Device.Current.GetType().Name == "ActionFindingsCreateActivity"), app.Device.Screen());
            Assert.True(app.Device.WaitUntil(() => app.Device.Screen().Contains("recordtitle TextView \"Calibration register moved to the CMMS\"")), app.Device.Screen());
            // Once a plan is submitted, the finding screen no longer offers llAdd.
            Assert.DoesNotContain("llAdd", app.Device.Screen());
            Thread.Sleep(1100);
            app.Device.Item("recyclerViewAudit1", 0);
            Assert.True(app.Device.WaitUntil(() => app.Device.Current.GetType().Name == "ShortformPreview"), app.Device.Screen());
            string screen = app.Device.Screen();
            Assert.Contains("tableViewCell_answer EditText \"Calibration due dates kept on paper\"", screen);
            // The shown description must equal the one the server stored for the first attachment.
            Assert.Contains("tvPeopleName TextView \"" + cap["Attachments"][0]["Description"] + "\"", screen);
            // The plan reopened from the history has no add button, so it cannot be submitted
            // again.
            Assert.DoesNotContain("addButton", screen);
        }
    }
}
