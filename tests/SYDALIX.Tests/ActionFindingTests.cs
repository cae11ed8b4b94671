/*
 * Drives the app's screens through the shared AppFixture's Device and checks each result twice: on
 * screen, and in the server's store for the tenant "151515", the licence LogIn uses by default.
 * Covered here are the action and finding overviews, their lists, creating and editing records,
 * status changes, offline behaviour and photo uploads. xUnit builds a new instance for each test,
 * so the constructor logs in again every time. The fixture, server and store are shared, so
 * records a test creates or edits are still there in later tests. Store records are JObjects that
 * the tests keep hold of and poll with WaitUntil until the app's upload changes them.
 */
using System.Linq;
using System.Threading;
using AlteRix;
using Android.Widget;
using Xunit;

namespace SYDALIX.Tests
{
    /// <summary>
    /// Joins the "App" collection defined next to AppFixture, so this class shares the one fixture
    /// with the other test classes, and xUnit does not run them in parallel with each other.
    /// </summary>
    [Collection("App")]
    public class ActionFindingTests
    {
        private readonly AppFixture app;

        /// <summary>
        /// Runs before every test. It restarts the app to the Login screen, logs in with the
        /// fixture's default user, and waits, so each test begins on Home with dialogs answered.
        /// </summary>
        public ActionFindingTests(AppFixture app)
        {
            this.app = app;
            app.StartToLogin();
            app.LogIn();
            Thread.Sleep(1100);
        }

        /// <summary>
        /// Reads the text of every lblFindingsCount view in screen order by taking the part between
        /// the first pair of double quotes on each matching line of the screen dump; a line
        /// lblFindingsCount TextView "12" gives "12".
        /// </summary>
        private string[] Counts()
        {
            return app.Device.Screen().Split('\n').Where(l => l.Contains("lblFindingsCount")).Select(l => l.Split('"')[1]).ToArray();
        }

        [Fact]
        public void OverviewsShowTheHeaderCountsAndTheirCardsOpenTheirScreens()
        {
            // The expected header numbers come from the live store rather than constants, because
            // earlier tests in the shared fixture may have added actions.
            var actions = SYDALIX.Server.ServerHost.GetStore(app.Server).GetTenant("151515").Actions;
            // For example, 12 actions with 4 of them in state "Closed" give all = "12" and open =
            // "8"; any state other than "Closed", including a missing one, counts as open.
            string all = actions.Count.ToString(), open = actions.Count(a => (string)a["State"] != "Closed").ToString();
            // Tile 2 of the Home grid. The third and fourth counts are fixed values that the
            // stored actions do not produce.
            app.OpenOverview(2);
            Assert.Equal(new[] { all, open, "3", "2" }, Counts());
            Assert.Contains("lblFindingTitle TextView \"Overdue\"", app.Device.Screen());
            Assert.Contains("icon ImageView image iconCreateAudit", app.Device.Screen());
            // Each header row and findings row opens its own screen, and Back returns to this
            // overview before the next row is tapped.
            app.Device.Item("headerList", 0);
            Assert.Contains("genericText TextView \"Corrective action\"", app.Device.Screen());
            app.Device.Back();
            Thread.Sleep(1100);
            app.Device.Item("headerList", 1);
            // Header row 1 opens the list showing its first 10 rows; the second test scrolls it to
            // load the rest.
            Assert.True(app.Device.WaitUntil(() => app.Titles().Length == 10), app.Device.Screen());
            app.Device.Back();
            Thread.Sleep(1100);
            app.Device.Item("findingsList", 2);
            Assert.True(app.Device.WaitUntil(() => app.Titles().Length == 3), app.Device.Screen());
            // Two Backs leave the list and then the overview, so the next OpenOverview starts from
            // Home's grid.
            app.Device.Back();
            app.Device.Back();

            Thread.Sleep(1100);
            var findings = SYDALIX.Server.ServerHost.GetStore(app.Server).GetTenant("151515").Findings;
            // Tile 3 asks for a choice; choice 0 shows the same four-count header, built from the
            // findings in the store.
            app.OpenOverview(3, 0);
            Assert.Equal(new[] { findings.Count.ToString(), findings.Count(a => (string)a["State"] != "Closed").ToString(), "2", "1" }, Counts());
            app.Device.Back();
            Thread.Sleep(1100);
            // Choice 1 shows only three counts, and some element on it is rendered faded and
            // disabled.
            app.OpenOverview(3, 1);
            Assert.Equal(new[] { "3", "2", "1" }, Counts());
            Assert.Contains("(faded) (disabled)", app.Device.Screen());
        }

        /// <summary>
        /// Starts from Home and finishes on the action list, with at least one row loaded.
        /// </summary>
        private void OpenActionList()
        {
            app.OpenOverview(2);
            app.Device.Item("headerList", 1);
            Assert.True(app.Device.WaitUntil(() => app.Titles().Length > 0), app.Device.Screen());
        }

        [Fact]
        public void ListPagesSearchesSortsAndFiltersAndKeepsThem()
        {
            // Read before the list opens and compared once scrolling has loaded every page, so
            // every stored action must appear in the list.
            int all = SYDALIX.Server.ServerHost.GetStore(app.Server).GetTenant("151515").Actions.Count;
            OpenActionList();
            Assert.Equal(10, app.Titles().Length);
            // The list first shows a page of 10 rows; scrolling the recycler loads the rest.
            app.Device.Scroll("recycler");
            Assert.True(app.Device.WaitUntil(() => app.Titles().Length == all), app.Device.Screen());
            app.Device.Tap("imgSearch");
            // The search text must match exactly one stored action for this wait to succeed;
            // tvCancel then closes the search so the sort bar can be reached.
            app.Device.Type("etdtSearchText", "forklift");
            Assert.True(app.Device.WaitUntil(() => app.Titles().Length == 1), app.Device.Screen());
            app.Device.Tap("tvCancel");

            app.Device.Tap("rlLayoutSort");
            // Sort option 2, then apply. IsOrdered accepts either direction, so the test does not
            // depend on which way that option sorts.
            app.Device.Item("FilterSelectionList", 2);
            app.Device.Tap("apply");
            Assert.True(app.Device.WaitUntil(() => IsOrdered(app.Titles())), app.Device.Screen());
            string[] sorted = app.Titles();
            // Leaving to Home and opening the list again must give the same titles in the same
            // order, which shows the sort choice outlives the screen.
            app.Device.Back();
            app.Device.Back();
            Thread.Sleep(1100);
            OpenActionList();
            Assert.Equal(sorted, app.Titles());

            app.Device.Tap("rlLayoutFilter");
            // Ticks the threeCheckBox on filter row 1. The expected row count is then every stored
            // action whose State is exactly "In progress".
            app.Device.Item("filter_recyclerView", 1, "threeCheckBox");
            app.Device.Tap("applyButton");
            int inProgress = SYDALIX.Server.ServerHost.GetStore(app.Server).GetTenant("151515").Actions.Count(a => (string)a["State"] == "In progress");
            Assert.True(app.Device.WaitUntil(() => app.Titles().Length == inProgress), app.Device.Screen());
            // Every status label still on screen must read "In progress", not just the number of
            // rows.
            Assert.All(app.Device.Screen().Split('\n').Where(l => l.Contains("txt_audit_status")), l => Assert.Contains("\"In progress\"", l));
            // The filter is also persisted in Realm under the action filter's database tag, and
            // Single requires exactly one saved condition, on the alias "State".
            var saved = RealmManager.GetObject<SavedFilter>(SharedAppManager.Instance.GetDatabaseTag(Constants.ActionFilterTag));
            Assert.Equal("State", saved.Filter.Single().alias);
            app.Device.Tap("rlLayoutFilter");
            // Closing the filter panel and applying again brings the list back to a 10-row first
            // page.
            app.Device.Tap("closeButton");
            app.Device.Tap("applyButton");
            Assert.True(app.Device.WaitUntil(() => app.Titles().Length == 10), app.Device.Screen());
        }

        [Fact]
        public void CreateRefusesAnActionWithoutItsTitleThenSavesItAndTheListShowsIt()
        {
            // actions is the live store collection, so its Count and Last change as the app
            // uploads.
            var actions = SYDALIX.Server.ServerHost.GetStore(app.Server).GetTenant("151515").Actions;
            int before = actions.Count;
            app.OpenOverview(2);
            app.Device.Item("headerList", 0);
            Thread.Sleep(1100);
            // Header row 0 asks for a record type; choice 0 opens the create screen, preset to
            // "Corrective action".
            app.Device.Item("FilterSelectionList", 0);
            Assert.True(app.Device.WaitUntil(() => app.Device.Current.GetType().Name == "ActionFindingsCreateActivity"), app.Device.Screen());
            Assert.Equal("Corrective action", app.Device.Find<TextView>("tv_AuditType").Text);
            // Saving with an empty title must raise an AlertDialog whose message starts with the
            // localised "please complete" text and names Title, and must send nothing to the
            // server.
            app.Device.Tap("btn_UpdateEntropy");
            Assert.Contains(Android.App.Dialog.Showing.OfType<Android.App.AlertDialog>(), d => d.Message.StartsWith(DisplayStrings.Common.PleaseComplete.Localised()) && d.Message.Contains("Title"));
            Assert.Equal(before, actions.Count);
            app.DismissDialogs();

            // With a title typed in, the same button saves. The new action is read as
            // actions.Last, so the store must append new records at the end.
            app.Device.Type("tv_new_audit", "Fix the loose handrail");
            app.Device.Tap("btn_UpdateEntropy");
            Assert.True(app.Device.WaitUntil(() => actions.Count == before + 1), app.Device.Screen());
            var created = (Newtonsoft.Json.Linq.JObject)actions.Last;
            Assert.Equal("Fix the loose handrail", (string)created["Title"]);
            app.DismissDialogs();
            // Back from the create screen lands on the overview, with dialogs answered before and
            // after it, so header row 1 opens the list.
            app.Device.Back();
            app.DismissDialogs();
            Thread.Sleep(1100);
            app.Device.Item("headerList", 1);
            Assert.True(app.Device.WaitUntil(() => app.Titles().Length > 0), app.Device.Screen());
            // The new action can fall beyond the first page, so the list is scrolled before its
            // title is looked for.
            app.Device.Scroll("recycler");
            Assert.True(app.Device.WaitUntil(() => app.Titles().Contains("Fix the loose handrail")), app.Device.Screen());
        }

        [Fact]
        public void OpenedActionShowsItsDetailIsKeptOfflineAndItsEditIsSaved()
        {
            OpenActionList();
            app.Device.Scroll("recycler");
            Assert.True(app.Device.WaitUntil(() => app.Titles().Contains("Calibrate gas detectors")), app.Device.Screen());
            Thread.Sleep(1100);
            // The row position is the title's index in the on-screen title list. The wait just
            // before guarantees IndexOf finds it, so the position is never -1.
            app.Device.Item("recycler", System.Array.IndexOf(app.Titles(), "Calibrate gas detectors"));
            Assert.True(app.Device.WaitUntil(() => app.Device.Current.GetType().Name == "ActionFindingsCreateActivity"), app.Device.Screen());
            Assert.Equal("Calibrate gas detectors", app.Device.Find<EditText>("tv_new_audit").Text);
            Assert.Contains("Progress status: Open", app.Device.Screen());
            // The store record with InternalId 5107 is held by reference, so the wait below sees
            // the title change once the edit is uploaded.
            var action = SYDALIX.Server.ServerHost.GetStore(app.Server).GetTenant("151515").Actions.OfType<Newtonsoft.Json.Linq.JObject>().First(a => (int)a["InternalId"] == 5107);
            app.Device.Type("tv_new_audit", "Calibrate gas detectors in bay 2");
            app.Device.Tap("btn_UpdateEntropy");
            // Saving asks for confirmation first; the saved-successfully message only appears
            // after OK.
            app.Device.DialogButton(DisplayStrings.Common.Ok.Localised());
            Assert.True(app.Device.WaitUntil(() => (string)action["Title"] == "Calibrate gas detectors in bay 2"), action.ToString());
            Assert.True(app.Device.WaitUntil(() => app.Device.Screen().Contains(DisplayStrings.Common.SavedSuccessfully.Localised())), app.Device.Screen());
            app.DismissDialogs();
            app.Device.Back();
            app.DismissDialogs();
            // Back from the detail screen must return to ActionsListActivity, where the scrolled
            // list shows the new title.
            Assert.True(app.Device.WaitUntil(() => app.Device.Current.GetType().Name == "ActionsListActivity"), app.Device.Screen());
            app.Device.Scroll("recycler");
            Assert.True(app.Device.WaitUntil(() => app.Titles().Contains("Calibrate gas detectors in bay 2")), app.Device.Screen());
            app.Device.Back();

            // With the network off, the list must still open and show the edited title, so it must
            // come from data kept on the phone.
            app.Device.Network = false;
            try
            {
                Thread.Sleep(1100);
                app.Device.Item("headerList", 1);
                Assert.True(app.Device.WaitUntil(() => app.Titles().Length > 0), app.Device.Screen());
                Assert.Contains("Calibrate gas detectors in bay 2", app.Titles());
            }
            finally
            {
                // The network is restored even if an assert fails, because the fixture's Device is
                // shared and later tests need it online.
                app.Device.Network = true;
            }
        }

        /// <summary>From Home, opens the action of the given title from the action list.</summary>
        private void OpenAction(string title)
        {
            // Scrolls before looking for the title, so the action may sit beyond the first page.
            OpenActionList();
            app.Device.Scroll("recycler");
            Assert.True(app.Device.WaitUntil(() => app.Titles().Contains(title)), app.Device.Screen());
            Thread.Sleep(1100);
            app.Device.Item("recycler", System.Array.IndexOf(app.Titles(), title));
            Assert.True(app.Device.WaitUntil(() => app.Device.Current.GetType().Name == "ActionFindingsCreateActivity"), app.Device.Screen());
        }

        [Fact]
        public void ActionRaisedOfflineFromAnAuditQuestionIsSentWhenTheNetworkReturns()
        {
            var actions = SYDALIX.Server.ServerHost.GetStore(app.Server).GetTenant("151515").Actions;
            // Grid tile 0 opens the audits overview; its recently updated row 1 opens the audit
            // list, where the search must leave exactly one audit.
            app.Device.Item("gridView", 0);
            Assert.True(app.Device.WaitUntil(() => app.Device.Screen().Contains("lblFindingsCount")), app.Device.Screen());
            Thread.Sleep(1100);
            app.Device.Item("rcyRecentlyUpdated", 1);
            Assert.True(app.Device.WaitUntil(() => app.Titles().Length > 0), app.Device.Screen());
            app.Device.Tap("imgSearch");
            app.Device.Type("etdtSearchText", "UK sites forklift safety inspection");
            Assert.True(app.Device.WaitUntil(() => app.Titles().Length == 1), app.Device.Screen());
            app.Device.Item("recycler", 0);
            Assert.True(app.Device.WaitUntil(() => app.Device.Current.GetType().Name == "AuditDetailsActivity"), app.Device.Screen());
            // Expands group 0 and then group 1 of the audit's outline, so the questionnaire rows
            // can be reached.
            app.Device.Item("ExpandableListView", 0);
            app.Device.Item("ExpandableListView", 1);
            app.Device.Network = false;
            try
            {
                // Everything from raising the action until the check below happens offline, so the
                // action has to wait on the phone.
                app.Device.Item("AuditListRecycler", 0, "ActionsLayout");
                app.Device.Type("rvContent", 0, "etAnswer", "Replace worn forklift tyres");
                // Row 1's icon is followed by two confirmation dialogs, each answered with OK.
                app.Device.Item("rvContent", 1, "btnIcon");
                app.Device.DialogButton(DisplayStrings.Common.Ok.Localised());
                app.Device.DialogButton(DisplayStrings.Common.Ok.Localised());
                app.Device.Tap("more_btn_textview");
                Assert.Equal("AuditQuestionnaireActivity", app.Device.Current.GetType().Name);
                // The question shows one action, but no store action has ParentId "9109" yet,
                // which proves nothing was sent while offline.
                Assert.Contains("Actions TextView \"1\"", app.Device.Screen());
                Assert.DoesNotContain(actions, a => (string)a["ParentId"] == "9109");
            }
            finally
            {
                app.Device.Network = true;
            }
            // Once the network is back, the action must reach the server on its own. Single then
            // requires exactly one such action, carrying the typed title and the question's id
            // 8211.
            Assert.True(app.Device.WaitUntil(() => actions.Any(a => (string)a["ParentId"] == "9109")), app.Device.Screen());
            var sent = actions.Single(a => (string)a["ParentId"] == "9109");
            Assert.Equal("Replace worn forklift tyres", (string)sent["Title"]);
            Assert.Equal(8211, (int)sent["QuestionId"]);

            // The question's "View all actions" lists it and a row opens its detail.
            Thread.Sleep(1100);
            // Opens the question's actions again, then its "view all" list; the first row shows
            // the typed answer.
            app.Device.Item("AuditListRecycler", 0, "ActionsLayout");
            app.Device.Tap("viewActionFindings");
            app.Device.Item("listRecycler", 0);
            Assert.Contains("etAnswer EditText \"Replace worn forklift tyres\"", app.Device.Screen());
        }

        [Fact]
        public void ChangeStatusMovesAnActionToTheChosenState()
        {
            // Fetched by its InternalId before the screen opens, so the state change can be polled
            // in the store.
            var action = SYDALIX.Server.ServerHost.GetStore(app.Server).GetTenant("151515").Actions.OfType<Newtonsoft.Json.Linq.JObject>().First(a => (int)a["InternalId"] == 5111);
            OpenAction("Check first aid boxes");
            app.Device.Tap("btn_ChangeStatus");
            // Choice 0 of the status list must be "In progress"; the store record and the detail
            // screen's status line are both checked.
            app.Device.Item("FilterSelectionList", 0);
            app.Device.Tap("apply");
            app.Device.DialogButton(DisplayStrings.Common.Ok.Localised());
            Assert.True(app.Device.WaitUntil(() => (string)action["State"] == "In progress"), action.ToString());
            Assert.True(app.Device.WaitUntil(() => app.Device.Screen().Contains("Progress status: In progress")), app.Device.Screen());
        }

        [Fact]
        public void CreateFindingTakesItsDueDateLocationAndCauseFromThePickers()
        {
            // Uses the same live collection and Count-before pattern as the action create test,
            // this time on findings.
            var findings = SYDALIX.Server.ServerHost.GetStore(app.Server).GetTenant("151515").Findings;
            int before = findings.Count;
            app.OpenOverview(3, 0);
            app.Device.Item("headerList", 0);
            Thread.Sleep(1100);
            app.Device.Item("FilterSelectionList", 0);
            Assert.True(app.Device.WaitUntil(() => app.Device.Current.GetType().Name == "ActionFindingsCreateActivity"), app.Device.Screen());
            app.Device.Type("tv_new_audit", "Blocked fire exit in stores");
            app.Device.Item("listView1", 0);
            // Row 2's icon opens a picker, and two OK taps accept it as shown, so the due date
            // saved must be today's date.
            app.Device.Item("listView1", 2, "icon");
            app.Device.DialogButton(DisplayStrings.Common.Ok.Localised());
            app.Device.DialogButton(DisplayStrings.Common.Ok.Localised());
            // Fields 3 and 4 each open a MultiSelectViewPager tree. The test enters node 0 through
            // its arrow, then ticks child 0 for field 3 and child 1 for field 4.
            foreach (int field in new[] { 3, 4 })
            {
                app.Device.Item("listView1", field, "icon");
                Assert.Equal("MultiSelectViewPager", app.Device.Current.GetType().Name);
                Thread.Sleep(1100);
                app.Device.Item("verticalRecycler", 0, "locationArrow");
                Thread.Sleep(1100);
                app.Device.Item("verticalRecycler", field == 3 ? 0 : 1, "locationCheckBox");
                app.Device.Tap("done");
            }
            app.Device.Tap("btn_UpdateEntropy");
            Assert.True(app.Device.WaitUntil(() => findings.Count == before + 1), app.Device.Screen());
            var created = (Newtonsoft.Json.Linq.JObject)findings.Last;
            Assert.Equal("Blocked fire exit in stores", (string)created["Title"]);
            // DueDate must begin with the test machine's local date in yyyy-MM-dd form, whatever
            // time part follows it.
            Assert.StartsWith(System.DateTime.Today.ToString("yyyy-MM-dd"), (string)created["DueDate"]);
            // The picked location and cause must come back as the first entry's name under
            // OrganisationScopeLocation and under Causes.
            Assert.Equal("United Kingdom", (string)created.SelectToken("OrganisationScopeLocation[0].name"));
            Assert.Equal("Procedure not followed", (string)created.SelectToken("Causes[0].name"));
        }

        /// <summary>
        /// Sits in the test output folder. It is used both as the picture the device picks and as
        /// the exact bytes expected on the server.
        /// </summary>
        private static readonly string PhotoFile = System.IO.Path.Combine(System.AppContext.BaseDirectory, "data", "151515", "images", "7001.png");

        /// <summary>Adds a photo from the gallery in the open record's Photos section (group 1) and keeps it.</summary>
        private void AddPhoto()
        {
            // Group 1 is expanded and row 2's submit button opens the photo source choice; the
            // same row positions are used on both finding and action screens.
            app.Device.Item("listView1", 1);
            app.Device.Item("listView1", 2, "btnSubmit");
            app.Device.Tap(DisplayStrings.Gallery.ChooseFromGallery.Localised());
            app.Device.Picture(PhotoFile);
            app.Device.Tap("AddImage");
        }

        [Fact]
        public void AFindingListsItsActionsAndAttachmentsAreUploadedToTheirRecord()
        {
            var tenant = SYDALIX.Server.ServerHost.GetStore(app.Server).GetTenant("151515");
            var finding = tenant.Findings.OfType<Newtonsoft.Json.Linq.JObject>().First(a => (int)a["InternalId"] == 6103);
            var action = tenant.Actions.OfType<Newtonsoft.Json.Linq.JObject>().First(a => (int)a["InternalId"] == 5103);
            OpenFinding("Chemical register out of date");
            // Expanding group 2 lists the finding's actions; the linked action's title must show
            // there.
            app.Device.Item("listView1", 2);
            Assert.Contains("recordtitle TextView \"Update chemical register\"", app.Device.Screen());
            AddPhoto();
            Assert.True(app.Device.WaitUntil(() => finding["Photos"] != null), app.Device.Screen());
            // The uploaded photo's Data is base64, and decoding it must give exactly the bytes of
            // the file picked.
            Assert.Equal(System.IO.File.ReadAllBytes(PhotoFile), System.Convert.FromBase64String((string)finding["Photos"][0]["Data"]));

            // Restarts and logs in again, because OpenAction starts from Home.
            app.StartToLogin();
            app.LogIn();
            Thread.Sleep(1100);
            OpenAction("Update chemical register");
            AddPhoto();
            Assert.True(app.Device.WaitUntil(() => action["Photos"] != null), app.Device.Screen());
            app.StartToLogin();
        }

        /// <summary>From Home, opens the finding of the given title from the findings list.</summary>
        private void OpenFinding(string title)
        {
            // Unlike OpenAction, this does not scroll, so the title must appear on the first page
            // of the findings list.
            app.OpenOverview(3, 0);
            app.Device.Item("headerList", 1);
            Assert.True(app.Device.WaitUntil(() => app.Titles().Contains(title)), app.Device.Screen());
            Thread.Sleep(1100);
            app.Device.Item("recycler", System.Array.IndexOf(app.Titles(), title));
            Assert.True(app.Device.WaitUntil(() => app.Device.Current.GetType().Name == "ActionFindingsCreateActivity"), app.Device.Screen());
        }

        [Fact]
        public void AFindingsActionOpensInItsShortFormAndItsEditIsSavedWithAPhoto()
        {
            OpenFinding("Unguarded press on line 4");
            app.Device.Item("listView1", 2);
            Thread.Sleep(1100);
            // Row 0 of the finding's actions opens the action in ShortformPreview rather than the
            // full create screen.
            app.Device.Item("recyclerViewAudit1", 0);
            Assert.True(app.Device.WaitUntil(() => app.Device.Current.GetType().Name == "ShortformPreview"), app.Device.Screen());
            app.Device.Item("listRecycler", 0, "tableViewCell_answer");
            app.Device.Type("tableViewCell_answer", "Replace the damaged guard on press 4");
            app.Device.Tap("MediaLayout");
            app.Device.Tap(DisplayStrings.Gallery.ChooseFromGallery.Localised());
            app.Device.Picture(PhotoFile);
            app.Device.Type("ImageDescription", "Guard fitted");
            app.Device.Tap("AddImage");
            // The Media counter must read "1" once the photo with its description is added.
            Assert.Equal("1", app.Device.Find<TextView>("Media").Text);
            app.Device.Tap("addButton");
            var action = SYDALIX.Server.ServerHost.GetStore(app.Server).GetTenant("151515").Actions.OfType<Newtonsoft.Json.Linq.JObject>().First(a => (int)a["InternalId"] == 5101);
            Assert.True(app.Device.WaitUntil(() => (string)action["Title"] == "Replace the damaged guard on press 4"), action.ToString());
            // The photo's description arrives as the Title of an entry in the action's References.
            // The null-conditional access with == true keeps the wait polling while References is
            // still missing.
            Assert.True(app.Device.WaitUntil(() => action["References"]?.Any(r => (string)r["Title"] == "Guard fitted") == true), action.ToString());
            Assert.True(app.Device.WaitUntil(() => app.Device.Current.GetType().Name == "ActionFindingsCreateActivity"), app.Device.Screen());
        }

        [Fact]
        public void AFindingRaisesAnActionFromItsShortFormAndTakesAnActionOff()
        {
            var actions = SYDALIX.Server.ServerHost.GetStore(app.Server).GetTenant("151515").Actions;
            var marking = actions.OfType<Newtonsoft.Json.Linq.JObject>().First(a => (int)a["InternalId"] == 5109);
            OpenFinding("Walkway markings worn");
            app.Device.Item("listView1", 2);
            // Row 3's submit button on the finding raises a new action in the short form.
            app.Device.Item("listView1", 3, "btnSubmit");
            Assert.True(app.Device.WaitUntil(() => app.Device.Current.GetType().Name == "ShortformPreview"), app.Device.Screen());
            app.Device.Item("listRecycler", 0, "tableViewCell_answer");
            app.Device.Type("tableViewCell_answer", "Repaint walkway lines in stores");
            // Row 2's image cell is followed by two confirmation dialogs, each answered with OK.
            app.Device.Item("listRecycler", 2, "tableViewCell_img");
            app.Device.DialogButton(DisplayStrings.Common.Ok.Localised());
            app.Device.DialogButton(DisplayStrings.Common.Ok.Localised());
            app.Device.Tap("addButton");
            Assert.True(app.Device.WaitUntil(() => actions.Any(a => (string)a["Title"] == "Repaint walkway lines in stores")), app.Device.Screen());
            // Single requires exactly one action with this title, and its ParentId must be the
            // finding's id 6104.
            Assert.Equal(6104, (int)actions.Single(a => (string)a["Title"] == "Repaint walkway lines in stores")["ParentId"]);
            app.DismissDialogs();

            // Taken off the finding, the action stays but no longer has it as parent.
            Assert.True(app.Device.WaitUntil(() => app.Device.Screen().Contains("recordtitle TextView \"Repaint walkway lines in stores\"")), app.Device.Screen());
            Thread.Sleep(1100);
            // Removes row 0 from the finding's action list. The test expects the record it takes
            // off to be action 5109.
            app.Device.Item("recyclerViewAudit1", 0, "trailing_view");
            app.Device.Menu(DisplayStrings.Common.Remove.Localised());
            app.Device.DialogButton(DisplayStrings.Common.Ok.Localised());
            Assert.True(app.Device.WaitUntil(() => marking["ParentId"] == null), marking.ToString());
            // The action must still be in the store after losing its parent; only the link is
            // removed.
            Assert.Contains(marking, actions);
        }

        /// <summary>
        /// True when the titles are sorted case-insensitively in either direction. ["apple",
        /// "Banana"] gives true, and so does ["Banana", "apple"]; ["b", "A", "c"] gives false. One
        /// title or none gives false, so a wait on this keeps polling until at least two rows have
        /// loaded.
        /// </summary>
        private static bool IsOrdered(string[] titles)
        {
            var ascending = titles.OrderBy(t => t, System.StringComparer.OrdinalIgnoreCase).ToArray();
            return titles.Length > 1 && (ascending.SequenceEqual(titles) || ascending.Reverse().SequenceEqual(titles));
        }
    }
}
