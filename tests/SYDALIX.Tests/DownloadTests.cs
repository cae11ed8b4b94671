/*
 * End-to-end tests of offline downloads on the app fixture shared by the "App" collection. xUnit
 * builds a new instance for each test, so every test starts logged in at Home. The tests download
 * audits or list records through the screens, then check the Downloads list, the local Realm store
 * and the test server's tenant data. DownloadAudit and DownloadRow assert that they end on
 * HomeActivity, so calls to them can be chained, and OpenDownloads and OpenDownloadedQuestions
 * expect to start from Home. The network is switched off inside try blocks and switched back on in
 * finally, so a failed assertion cannot leave the shared device offline for the tests that follow.
 */
using System.Linq;
using System.Threading;
using AlteRix;
using Android.Widget;
using Xunit;

namespace SYDALIX.Tests
{
    /// <summary>
    /// Tests in the same xUnit collection share one AppFixture instance and do not run in parallel
    /// with each other.
    /// </summary>
    [Collection("App")]
    public class DownloadTests
    {
        private readonly AppFixture app;

        /// <summary>
        /// Runs before every test: StartToLogin followed by LogIn leaves the app on Home before any
        /// helper is called.
        /// </summary>
        public DownloadTests(AppFixture app)
        {
            this.app = app;
            app.StartToLogin();
            app.LogIn();
            Thread.Sleep(1100);
        }

        /// <summary>Opens (and so downloads) the audit with that title from the audit list, and goes back to Home.</summary>
        private void DownloadAudit(string title)
        {
            // The first Home grid tile reaches FindingsHomeActivity, as HomeTests asserts; waiting
            // for lblFindingsCount in the screen dump confirms it loaded before the next list is
            // used.
            app.Device.Item("gridView", 0);
            Assert.True(app.Device.WaitUntil(() => app.Device.Screen().Contains("lblFindingsCount")), app.Device.Screen());
            Thread.Sleep(1100);
            app.Device.Item("rcyRecentlyUpdated", 1);
            // Any title at all means the list has loaded; the specific title is only looked for
            // after the scroll below.
            Assert.True(app.Device.WaitUntil(() => app.Titles().Length > 0), app.Device.Screen());
            app.Device.Scroll("recycler");
            Assert.True(app.Device.WaitUntil(() => app.Titles().Contains(title)), app.Device.Screen());
            // The row index is the title's position in app.Titles(), so that list must be in the
            // same order as the recycler rows. The wait above has already asserted Contains, so
            // IndexOf cannot return -1 here.
            app.Device.Item("recycler", System.Array.IndexOf(app.Titles(), title));
            Assert.True(app.Device.WaitUntil(() => app.Device.Current.GetType().Name == "AuditDetailsActivity"), app.Device.Screen());
            // Three Backs retrace details, list and overview to Home; if the screen depth changes,
            // the HomeActivity assertion below fails.
            app.Device.Back();
            app.Device.Back();
            app.Device.Back();
            Assert.True(app.Device.WaitUntil(() => app.Device.Current.GetType().Name == "HomeActivity"), app.Device.Screen());
            Thread.Sleep(1100);
        }

        private void OpenDownloads()
        {
            // Item 1 of rv_tap, with the inner imgTap view, is the quick tile that HomeTests maps
            // to DownloadsActivity.
            app.Device.Item("rv_tap", 1, "imgTap");
            Assert.True(app.Device.WaitUntil(() => app.Device.Current.GetType().Name == "DownloadsActivity"), app.Device.Screen());
            app.Device.Settle();
        }

        [Fact]
        public void DownloadsScreenListsOpensAndDeletesTheDownloads()
        {
            DownloadAudit("Leeds plant calibration audit");
            OpenDownloads();
            // The screen dump has one line per view. Lines holding texvw_title are the Downloads
            // rows in display order, so a position in this list doubles as a RecyclerViewCheckList
            // row index.
            var titles = app.Device.Screen().Split('\n').Where(l => l.Contains("texvw_title")).ToList();
            // Putting quotes around the title makes it match the whole quoted text, not a longer
            // title that merely contains it.
            int row = titles.FindIndex(l => l.Contains("\"Leeds plant calibration audit\""));
            Assert.True(row >= 0, app.Device.Screen());
            app.Device.Item("RecyclerViewCheckList", row);
            Assert.True(app.Device.WaitUntil(() => app.Device.Current.GetType().Name == "AuditDetailsActivity"), app.Device.Screen());
            app.Device.Back();
            Assert.True(app.Device.WaitUntil(() => app.Device.Current.GetType().Name == "DownloadsActivity"), app.Device.Screen());
            Thread.Sleep(1100);
            // Tapping the row's audit_ico view opens a menu; Remove is chosen and the confirmation
            // is accepted with OK.
            app.Device.Item("RecyclerViewCheckList", row, "audit_ico");
            app.Device.Menu(DisplayStrings.Common.Remove.Localised());
            app.Device.DialogButton(DisplayStrings.Common.Ok.Localised());
            // Deletion is confirmed in local storage: the Realm object under the database tag for
            // 9110 must become null. The screen check then confirms the row itself is gone.
            Assert.True(app.Device.WaitUntil(() => RealmManager.GetObject<AuditDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(9110)) == null), app.Device.Screen());
            Assert.DoesNotContain("\"Leeds plant calibration audit\"", app.Device.Screen());
        }

        /// <summary>Opens a record list from Home: 2 Actions, 3 the Findings tile's first (0) or second (1) choice.</summary>
        private void OpenRecordList(int tile, int choice = -1)
        {
            // The default choice of -1 is used for tiles that have no choice, such as Actions.
            app.OpenOverview(tile, choice);
            // Item 1 of headerList opens the record list; any title appearing means its rows have
            // loaded.
            app.Device.Item("headerList", 1);
            Assert.True(app.Device.WaitUntil(() => app.Titles().Length > 0), app.Device.Screen());
        }

        /// <summary>Taps the download button of the row with that title and goes back to Home.</summary>
        private void DownloadRow(string title, System.Func<bool> downloaded)
        {
            // The title's position in app.Titles() selects the row, and imgButtonAuditList is the
            // view tapped inside it. WaitUntil polls the downloaded predicate until it returns
            // true.
            app.Device.Item("recycler", System.Array.IndexOf(app.Titles(), title), "imgButtonAuditList");
            Assert.True(app.Device.WaitUntil(downloaded), app.Device.Screen());
            // Two Backs leave the list and the overview, and the assertion below checks that the
            // app is back on Home.
            app.Device.Back();
            app.Device.Back();
            Assert.True(app.Device.WaitUntil(() => app.Device.Current.GetType().Name == "HomeActivity"), app.Device.Screen());
            Thread.Sleep(1100);
        }

        [Fact]
        public void DownloadButtonsOfTheListsKeepTheRecordsForOfflineUse()
        {
            OpenRecordList(2);
            // The ?. together with == true makes a missing downloaded-list object count as not yet
            // downloaded, instead of throwing inside the wait.
            DownloadRow("Replace damaged guard on press 4", () => RealmManager.GetObject<ActionsListDownloaded>(SharedAppManager.Instance.GetDatabaseTag(Constants.ActionsDownloadedList))?.rows.Any(r => r.Id == "5101") == true);
            OpenRecordList(3, 0);
            DownloadRow("Unguarded press on line 4", () => RealmManager.GetObject<FindingsListDownloaded>(SharedAppManager.Instance.GetDatabaseTag(Constants.FindingsDownloadedList))?.rows.Any(r => r.Id == "6101") == true);
            OpenRecordList(3, 1);
            // This kind of record is checked in two places: a detail object tagged by its GUID,
            // and a row with that InternalGUID in the downloaded list. Both must exist before the
            // wait ends.
            string guid = "5c1e7a52-0f3b-4d7e-9a41-7102aa000002";
            DownloadRow("Waste segregation not evidenced", () => RealmManager.GetObject<NORLANIAFindingsDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(guid)) != null
                && RealmManager.GetObject<NORLANIAFindingsListDownloaded>(SharedAppManager.Instance.GetDatabaseTag(Constants.NORLANIAFindingsDownloadedList))?.rows.Any(r => r.InternalGUID == guid) == true);
            // Everything in the try block runs offline, so each record must open from what was
            // stored locally.
            app.Device.Network = false;
            try
            {
                OpenDownloads();
                var titles = app.Device.Screen().Split('\n').Where(l => l.Contains("texvw_title")).Select(l => l.Split('"')[1]).ToList();
                Assert.Contains("Replace damaged guard on press 4", titles);
                Assert.Contains("Unguarded press on line 4", titles);
                app.Device.Item("RecyclerViewCheckList", titles.IndexOf("Replace damaged guard on press 4"));
                Assert.True(app.Device.WaitUntil(() => app.Device.Current.GetType().Name == "ActionFindingsCreateActivity"), app.Device.Screen());
                // A downloaded record opens ActionFindingsCreateActivity with its title in
                // tv_new_audit.
                Assert.Equal("Replace damaged guard on press 4", app.Device.Find<EditText>("tv_new_audit").Text);
                app.Device.Back();
                app.DismissDialogs();
                Thread.Sleep(1100);
                app.Device.Item("RecyclerViewCheckList", titles.IndexOf("Unguarded press on line 4"));
                Assert.True(app.Device.WaitUntil(() => app.Device.Current.GetType().Name == "ActionFindingsCreateActivity"), app.Device.Screen());
                Assert.Equal("Unguarded press on line 4", app.Device.Find<EditText>("tv_new_audit").Text);
                app.Device.Back();
                app.DismissDialogs();
                Thread.Sleep(1100);
                // This row first brings up a FilterSelectionList; its item 1 is picked and applied
                // before the editor opens.
                app.Device.Item("RecyclerViewCheckList", titles.IndexOf("Waste segregation not evidenced"));
                app.Device.Item("FilterSelectionList", 1);
                app.Device.Tap("apply");
                Assert.True(app.Device.WaitUntil(() => app.Device.Current.GetType().Name == "ActionFindingsCreateActivity"), app.Device.Screen());
                Assert.Equal("Waste segregation not evidenced", app.Device.Find<EditText>("tv_new_audit").Text);
                app.Device.Back();
            }
            finally
            {
                // Runs even when an assertion fails, so later tests on the shared device start
                // online.
                app.Device.Network = true;
            }
        }

        /// <summary>Opens the downloaded audit with that title from the Downloads screen and its first question group.</summary>
        private void OpenDownloadedQuestions(string title)
        {
            // Titles are parsed from the dump in the same way as in the test above; IndexOf gives
            // the Downloads row to tap.
            OpenDownloads();
            var titles = app.Device.Screen().Split('\n').Where(l => l.Contains("texvw_title")).Select(l => l.Split('"')[1]).ToList();
            app.Device.Item("RecyclerViewCheckList", titles.IndexOf(title));
            Assert.True(app.Device.WaitUntil(() => app.Device.Current.GetType().Name == "AuditDetailsActivity"), app.Device.Screen());
            // Item 0 and then item 1 of the expandable list lead to AuditQuestionnaireActivity.
            // This is checked at once, without WaitUntil, so the last Item call must already have
            // switched screens.
            app.Device.Item("ExpandableListView", 0);
            app.Device.Item("ExpandableListView", 1);
            Assert.Equal("AuditQuestionnaireActivity", app.Device.Current.GetType().Name);
        }

        [Fact]
        public void PhotoTakenOfflineIsSentInTheBackgroundWhenTheNetworkReturns()
        {
            // The server's JObject for audit 9113 is taken before the upload, and the same object
            // is read again later. The test relies on the store updating this object in place.
            var audit = SYDALIX.Server.ServerHost.GetStore(app.Server).GetTenant("151515").Audits.OfType<Newtonsoft.Json.Linq.JObject>().First(a => (int)a["InternalId"] == 9113);
            DownloadAudit("Leeds plant document control audit");
            app.Device.Network = false;
            try
            {
                OpenDownloadedQuestions("Leeds plant document control audit");
                Thread.Sleep(1100);
                // The first question row's MediaLayout opens the media options; the camera flow is
                // the same as TakePhoto in IncidentTests.
                app.Device.Item("AuditListRecycler", 0, "MediaLayout");
                app.Device.Tap("Open camera");
                app.Device.Picture(System.IO.Path.Combine(System.AppContext.BaseDirectory, "data", "151515", "images", "7001.png"));
                app.Device.Tap("cameraEditSave");
                app.Device.Tap("AddImage");
                // While offline, the photo appears in the media count and is queued locally (one
                // saved object for Audit 9113, index 0), but the server audit still has no Photos.
                Assert.Contains("Media TextView \"1\"", app.Device.Screen());
                Assert.Equal(1, MediaUploadManager.GetSavedObjectCount(MediaParentType.Audit, 9113, 0));
                Assert.Null(audit["Photos"]);
            }
            finally
            {
                app.Device.Network = true;
            }
            // Once the network is back, no user action is needed: the server's Photos array
            // reaches one entry, and then the local queue for the same key drains to zero.
            Assert.True(app.Device.WaitUntil(() => (audit["Photos"] as Newtonsoft.Json.Linq.JArray)?.Count == 1), audit.ToString());
            Assert.True(app.Device.WaitUntil(() => MediaUploadManager.GetSavedObjectCount(MediaParentType.Audit, 9113, 0) == 0));
        }

        [Fact]
        public void AnswerAndLinkGivenOfflineAreSentWhenTheUserSyncsFromDownloads()
        {
            var audit = SYDALIX.Server.ServerHost.GetStore(app.Server).GetTenant("151515").Audits.OfType<Newtonsoft.Json.Linq.JObject>().First(a => (int)a["InternalId"] == 9108);
            DownloadAudit("Acme Packaging supplier audit");
            app.Device.Network = false;
            try
            {
                OpenDownloadedQuestions("Acme Packaging supplier audit");
                Thread.Sleep(1100);
                // The threeRadioButton of the first question answers it, which makes the header
                // read 1 Of 5.
                app.Device.Item("RecyclerView", 0, "threeRadioButton");
                app.Device.Back();
                Assert.Contains("Questions answered 1 Of 5", app.Device.Screen());
                // A link added offline is kept with the downloaded audit.
                app.Device.Tap("SegmentAttachments");
                app.Device.Tap("Add url");
                app.Device.Tap("AddButton");
                // Type takes a list, a row, an inner view and the text to enter: row 0 holds the
                // link title and row 1 holds the URL.
                app.Device.Type("FilterSelectionList", 0, "answer", "Supplier approval procedure");
                app.Device.Type("FilterSelectionList", 1, "answer", "https://intranet.example.com/supplier-approval");
                app.Device.Tap("apply");
                app.Device.Tap("DoneButton");
                app.Device.Back();
                app.DismissDialogs();
            }
            finally
            {
                app.Device.Network = true;
            }
            // After the Backs above, the app is expected to be on the Downloads screen, so its
            // titles are parsed from the dump again.
            Thread.Sleep(1100);
            var titles = app.Device.Screen().Split('\n').Where(l => l.Contains("texvw_title")).Select(l => l.Split('"')[1]).ToList();
            app.Device.Item("RecyclerViewCheckList", titles.IndexOf("Acme Packaging supplier audit"));
            // Tapping an audit that has local changes offers the LocalChooseOption prompt. The
            // server still has no Answers, which shows that nothing is sent before the user
            // chooses.
            Assert.True(app.Device.WaitUntil(() => app.Device.Screen().Contains(DisplayStrings.OfflineSync.LocalChooseOption.Localised())), app.Device.Screen());
            Assert.Null(audit["Answers"]);
            // Choosing option 0 and applying it starts the sync; the wait that follows is given a
            // longer limit of 10000.
            app.Device.Item("FilterSelectionList", 0);
            app.Device.Tap("apply");
            Assert.True(app.Device.WaitUntil(() => (audit["Answers"] as Newtonsoft.Json.Linq.JObject)?.Count == 1, 10000), app.Device.Screen());
            Assert.True(app.Device.WaitUntil(() => app.Device.Current.GetType().Name == "AuditDetailsActivity"), app.Device.Screen());
            // The answer is checked by its JSON path: under Answers, key 8111, Value.Id must equal
            // 81111.
            Assert.Equal(81111, (int)audit.SelectToken("Answers.8111.Value.Id"));
            Assert.True(app.Device.WaitUntil(() => audit["References"]?.Any(r => (string)r["Title"] == "Supplier approval procedure") == true), audit.ToString());
        }
    }
}
