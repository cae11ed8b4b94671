/*
 * UI tests that drive the app's audit screens on a simulated device through a shared fixture. They
 * check both what the screen shows and what is stored: Realm objects on the phone and the audit
 * records the test server keeps for tenant "151515". The constructor logs in and opens the first
 * overview tile before each test. OpenList and FillCreateForm repeat the taps that reach the audit
 * list and fill the create form, and IsOrdered judges sort results. The fixture is shared, so
 * audits created, answered, downloaded or removed by one test stay visible to the tests after it.
 */
using System.Linq;
using System.Threading;
using AlteRix;
using Android.Widget;
using Xunit;

namespace SYDALIX.Tests
{
    /// <summary>
    /// The "App" collection makes xUnit run this class one test at a time with the other classes in
    /// that collection, all against the same AppFixture instance.
    /// </summary>
    [Collection("App")]
    public class AuditTests
    {
        /// <summary>
        /// Shared device, server and login helpers; device screen, network flag and server data
        /// carry over from test to test.
        /// </summary>
        private readonly AppFixture app;

        /// <summary>
        /// xUnit builds a new instance for each test, so this login and navigation runs before
        /// every test and each one starts on the overview.
        /// </summary>
        public AuditTests(AppFixture app)
        {
            this.app = app;
            // Returning to the login screen first means a test that ended deep inside a screen
            // does not leave the next one there.
            app.StartToLogin();
            app.LogIn();
            // A fixed 1.1 s wait comes before most positional list taps in this file; without it a
            // tap may reach a list whose rows are not there yet.
            Thread.Sleep(1100);
            app.Device.Item("gridView", 0);
            // The screen dump passed as the second argument is the failure message, a pattern used
            // with every WaitUntil below.
            Assert.True(app.Device.WaitUntil(() => app.Device.Screen().Contains("lblFindingsCount")), app.Device.Screen());
        }

        /// <summary>
        /// Opens the audit list from the overview through the second card of rcyRecentlyUpdated and
        /// returns once at least one title shows, so callers must be on the overview first.
        /// </summary>
        private void OpenList()
        {
            Thread.Sleep(1100);
            app.Device.Item("rcyRecentlyUpdated", 1);
            Assert.True(app.Device.WaitUntil(() => app.Titles().Length > 0), app.Device.Screen());
        }

        [Fact]
        public void OverviewShowsTheHeaderCountsAndItsCardsOpenTheirScreens()
        {
            // The fixed header count of 12 holds only while no test adds audits for the default
            // user, which is why the create test below logs in as someone else.
            Assert.Equal("12", app.Device.Find<TextView>("lblFindingsCount").Text);
            Assert.Contains("\"Overdue\"", app.Device.Screen());
            // The header card response is cached in Realm under the tag GetDatabaseTag derives
            // from Constants.AuditHeaderCardTag.
            Assert.NotNull(RealmManager.GetObject<HeaderCardResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.AuditHeaderCardTag)));

            // The first card opens the audit type choice, and its first type leads to the create
            // form with "Internal audit" as the type.
            app.Device.Item("rcyRecentlyUpdated", 0);
            Assert.Contains("\"Site inspection\"", app.Device.Screen());
            Thread.Sleep(1100);
            app.Device.Item("FilterSelectionList", 0);
            Assert.True(app.Device.WaitUntil(() => app.Device.Current.GetType().Name == "AuditCreateActivity"), app.Device.Screen());
            Assert.Equal("Internal audit", app.Device.Find<TextView>("tv_AuditType").Text);
            app.Device.Back();
            // Leaving the create form can leave a dialog open, so it is closed before waiting for
            // the overview.
            app.DismissDialogs();
            Assert.True(app.Device.WaitUntil(() => app.Device.Current.GetType().Name == "FindingsHomeActivity"), app.Device.Screen());
            Thread.Sleep(1100);
            app.Device.Item("rcyRecentlyUpdated", 1);
            // The second card opens the list at once, so the activity is checked without waiting.
            Assert.Equal("AuditListActivity", app.Device.Current.GetType().Name);
        }

        [Fact]
        public void CreateShowsTheFormAndRefusesAnAuditWithoutItsRequiredFields()
        {
            // The server's live list of audits for the tenant; its count before the save must be
            // the same after the refused save.
            var audits = SYDALIX.Server.ServerHost.GetStore(app.Server).GetTenant("151515").Audits;
            int before = audits.Count;
            app.Device.Item("rcyRecentlyUpdated", 0);
            Thread.Sleep(1100);
            app.Device.Item("FilterSelectionList", 0);
            Assert.True(app.Device.WaitUntil(() => app.Device.Current.GetType().Name == "AuditCreateActivity"), app.Device.Screen());
            // btn_UpdateEntropy is the create form's save button.
            app.Device.Tap("btn_UpdateEntropy");
            string message = DisplayStrings.Common.PleaseComplete.Localised();
            // The validation dialog's message must start with the localised "please complete" text
            // and name Title, the field left empty.
            Assert.Contains(Android.App.Dialog.Showing.OfType<Android.App.AlertDialog>(), d => d.Message.StartsWith(message) && d.Message.Contains("Title"));
            Assert.Equal(before, audits.Count);
            app.DismissDialogs();
            app.Device.Item("listView1", 0);
            // After the dialog closes, the form shows Location with "*" as a required field.
            Assert.Contains("headerText TextView \"Location *\"", app.Device.Screen());
        }

        [Fact]
        public void CreateFillsTheFormThroughItsPickersAndTheNewAuditIsListedOrKeptOffline()
        {
            // Another user, so that the new audits stay out of demo's lists and counts.
            app.StartToLogin();
            app.LogIn("sam", "Sam@2026x");
            Thread.Sleep(1100);
            app.Device.Item("gridView", 0);
            Assert.True(app.Device.WaitUntil(() => app.Device.Screen().Contains("lblFindingsCount")), app.Device.Screen());
            // Server audits are read after logging in as the other user; new records are appended
            // to this same list.
            var audits = SYDALIX.Server.ServerHost.GetStore(app.Server).GetTenant("151515").Audits;

            FillCreateForm("Leeds plant night shift audit");
            app.Device.Tap("btn_UpdateEntropy");
            // The newest server record is taken as the one just saved, and OfType skips entries
            // that are not JSON objects.
            var created = audits.OfType<Newtonsoft.Json.Linq.JObject>().Last();
            Assert.Equal("Leeds plant night shift audit", (string)created["Title"]);
            Assert.Equal("Leeds plant", (string)created.SelectToken("OrganisationScopeLocation[0].name"));
            // Both pickers were confirmed with OK without changing anything, so the due date stays
            // today's date, in yyyy-MM-dd form.
            Assert.Equal(System.DateTime.Today.ToString("yyyy-MM-dd"), (string)created["DueDate"]);
            app.Device.Back();
            Assert.True(app.Device.WaitUntil(() => app.Device.Current.GetType().Name == "FindingsHomeActivity"), app.Device.Screen());
            OpenList();
            // The audit made online appears in this user's list straight away.
            Assert.Contains("Leeds plant night shift audit", app.Titles());

            // Offline (the network lost on the form): kept in Realm with an internal id of its own, and nothing is sent.
            app.Device.Back();
            // Server count taken before the offline save; it must not change.
            int count = audits.Count;
            FillCreateForm("Leeds plant offline audit");
            // The network goes off only after the form is filled, so the form itself loads online
            // and only the save runs offline.
            app.Device.Network = false;
            // finally turns the network back on even when an assertion fails, so later tests on
            // the shared fixture are not left offline.
            try
            {
                app.Device.Tap("btn_UpdateEntropy");
                Assert.Contains(DisplayStrings.Common.OfflineSaved.Localised(), app.Device.Screen());
                // The offline record is found in Realm by its title; First throws if the save did
                // not store it.
                var kept = RealmManager.GetList<AuditCreateResponse>().Select(r => r.Entity).First(e => e.Title == "Leeds plant offline audit");
                Assert.NotEqual(0, kept.OfflineInternalId);
                Assert.True(kept.IsOfflineSaved);
                Assert.Equal(count, audits.Count);
            }
            finally
            {
                app.Device.Network = true;
            }
        }

        /// <summary>From the overview: the new audit card, the first type, then the title, due date (date and time
        /// pickers) and location (the tree picker) as a user fills them.</summary>
        private void FillCreateForm(string title)
        {
            // Callers must be on the overview; the method ends on the create form with the
            // location filled.
            Thread.Sleep(1100);
            app.Device.Item("rcyRecentlyUpdated", 0);
            Thread.Sleep(1100);
            app.Device.Item("FilterSelectionList", 0);
            Assert.True(app.Device.WaitUntil(() => app.Device.Current.GetType().Name == "AuditCreateActivity"), app.Device.Screen());
            app.Device.Type("tv_new_audit", title);
            app.Device.Item("listView1", 0);
            // The icon on row 1 opens a date picker and then a time picker, and each is confirmed
            // with its OK button.
            app.Device.Item("listView1", 1, "icon");
            app.Device.DialogButton(DisplayStrings.Common.Ok.Localised());
            app.Device.DialogButton(DisplayStrings.Common.Ok.Localised());
            // The icon on row 2 opens the location tree picker.
            app.Device.Item("listView1", 2, "icon");
            Assert.Equal("MultiSelectViewPager", app.Device.Current.GetType().Name);
            // Goes down two levels by tapping the first entry's arrow each time, then ticks the
            // first entry at the third level, which must be "Leeds plant".
            for (int level = 0; level < 2; level++)
            {
                Thread.Sleep(1100);
                app.Device.Item("verticalRecycler", 0, "locationArrow");
            }
            Thread.Sleep(1100);
            app.Device.Item("verticalRecycler", 0, "locationCheckBox");
            app.Device.Tap("done");
            // The picked location appears as an item on the form.
            Assert.Contains("itemText TextView \"Leeds plant\"", app.Device.Screen());
        }

        [Fact]
        public void ChecklistPickedStartsAnAuditOfTheChosenType()
        {
            Thread.Sleep(1100);
            // The third card opens the checklist list, checked by its entry CL-7006.
            app.Device.Item("rcyRecentlyUpdated", 2);
            Assert.True(app.Device.WaitUntil(() => app.Device.Screen().Contains("CL-7006")), app.Device.Screen());
            Thread.Sleep(1100);
            app.Device.Item("recyclerViewComplist", 2);
            Assert.True(app.Device.WaitUntil(() => app.Device.Screen().Contains("\"Site inspection\"")), app.Device.Screen());
            Thread.Sleep(1100);
            // Here the second type, "Site inspection", is picked, not the first as in the other
            // tests.
            app.Device.Item("FilterSelectionList", 1);
            Assert.True(app.Device.WaitUntil(() => app.Device.Current.GetType().Name == "AuditCreateActivity"), app.Device.Screen());
            Assert.Equal("Site inspection", app.Device.Find<TextView>("tv_AuditType").Text);
            // The chosen checklist is read from AuditCreateActivity's private static checkList
            // field by reflection; being static, it is read with a null target.
            var chosen = typeof(SYDALIX.Controller.Audit.AuditCreateActivity).GetField("checkList", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
            Assert.Equal("Warehouse safety walk", ((AuditCheckListModel)chosen).Title);
        }

        [Fact]
        public void ListShowsTheRowsAndPagesOnScroll()
        {
            OpenList();
            // The first page shows 10 rows, and scrolling loads the rest for a total of 12.
            Assert.Equal(10, app.Titles().Length);
            Assert.Contains("Leeds plant internal audit Q4", app.Titles());
            Assert.Contains("txt_audit_status TextView \"In progress\"", app.Device.Screen());
            app.Device.Scroll("recycler");
            Assert.True(app.Device.WaitUntil(() => app.Titles().Length == 12), app.Device.Screen());
        }

        [Fact]
        public void SearchNarrowsIsOfferedAgainAndTakesSpokenText()
        {
            OpenList();
            app.Device.Tap("imgSearch");
            // Typing "leeds" in lower case still matches the 4 titles containing "Leeds".
            app.Device.Type("etdtSearchText", "leeds");
            Assert.True(app.Device.WaitUntil(() => app.Titles().Length == 4), app.Device.Screen());
            Assert.All(app.Titles(), t => Assert.Contains("Leeds", t));
            // Opening a search result and going back must return to the list.
            app.Device.Item("recycler", 0);
            Assert.True(app.Device.WaitUntil(() => app.Device.Current.GetType().Name == "AuditDetailsActivity"), app.Device.Screen());
            app.Device.Back();

            Assert.True(app.Device.WaitUntil(() => app.Device.Current.GetType().Name == "AuditListActivity"), app.Device.Screen());
            // After cancelling, the earlier term "leeds" is offered under recent searches, and
            // tapping it gives the same 4 rows again.
            app.Device.Tap("tvCancel");
            app.Device.Tap("imgSearch");
            app.Device.Tap("etdtSearchText");
            Assert.True(app.Device.WaitUntil(() => app.Device.Screen().Contains("\"leeds\"")), app.Device.Screen());
            Thread.Sleep(1100);
            app.Device.Item("RecentSearchesRecycler", 0);
            Assert.True(app.Device.WaitUntil(() => app.Titles().Length == 4), app.Device.Screen());
            // The field is cleared before the mic, so the spoken "Bristol" makes up the whole
            // search text and leaves 3 rows.
            app.Device.Type("etdtSearchText", "");
            app.Device.Tap("imgbtnMic");
            app.Device.Say("Bristol");
            Assert.Equal("Bristol", app.Device.Find<EditText>("etdtSearchText").Text);
            Assert.True(app.Device.WaitUntil(() => app.Titles().Length == 3), app.Device.Screen());
        }

        [Fact]
        public void OpenedAuditIsDownloadedItsRowOpensReferencesAndPhotosAndTheCopyIsRemoved()
        {
            OpenList();
            // The row is found by title, not by a fixed position, because earlier tests and the
            // saved sort can reorder the list.
            int row = System.Array.IndexOf(app.Titles(), "Lyon plant environmental audit");
            app.Device.Item("recycler", row);
            Assert.True(app.Device.WaitUntil(() => app.Device.Current.GetType().Name == "AuditDetailsActivity"), app.Device.Screen());
            app.Device.Back();
            Assert.True(app.Device.WaitUntil(() => app.Device.Current.GetType().Name == "AuditListActivity"), app.Device.Screen());
            // 9107 is this audit's InternalId on the server, as the submit test shows; opening its
            // details stores an AuditDetailResponse in Realm under this tag.
            string tag = SharedAppManager.Instance.GetDatabaseTag(9107);
            Assert.NotNull(RealmManager.GetObject<AuditDetailResponse>(tag));
            app.Device.Back();
            app.Device.Network = false;
            try
            {
                // The copies kept on the phone (other tests keep theirs too).
                OpenList();
                Assert.Contains("Lyon plant environmental audit", app.Titles());
                // With the network off, the list holds only copies kept on the phone, so it
                // includes this audit and has fewer than a full page of 10.
                Assert.True(app.Titles().Length < 10, string.Join(", ", app.Titles()));
            }
            finally
            {
                app.Device.Network = true;
            }
            app.Device.Back();
            OpenList();
            // The row is looked up again because the online list can differ from the one seen
            // before.
            row = System.Array.IndexOf(app.Titles(), "Lyon plant environmental audit");

            // The row's attachments link opens ReferenceListActivity and its images link opens
            // GalleryGridLayout.
            app.Device.Item("recycler", row, "ll_attachments");
            Assert.Equal("ReferenceListActivity", app.Device.Current.GetType().Name);
            app.Device.Back();
            Thread.Sleep(1100);
            app.Device.Item("recycler", row, "ll_images");
            Assert.Equal("GalleryGridLayout", app.Device.Current.GetType().Name);
            app.Device.Back();

            // The row's popup menu Remove, confirmed with OK, deletes the Realm copy; the test
            // waits until the object under the tag is gone.
            app.Device.Item("recycler", row, "group_popup");
            app.Device.Menu(DisplayStrings.Common.Remove.Localised());
            app.Device.DialogButton(DisplayStrings.Common.Ok.Localised());
            Assert.True(app.Device.WaitUntil(() => RealmManager.GetObject<AuditDetailResponse>(tag) == null), app.Device.Screen());
        }

        [Fact]
        public void ConductAnswersAQuestionSavesItAndItComesBackOnReopening()
        {
            OpenList();
            app.Device.Item("recycler", System.Array.IndexOf(app.Titles(), "Bristol warehouse site inspection"));
            // The details screen reports the audit's progress as 2 of 5 questions answered.
            Assert.True(app.Device.WaitUntil(() => app.Device.Screen().Contains("Questions answered 2 Of 5")), app.Device.Screen());
            app.Device.Item("ExpandableListView", 0);
            app.Device.Item("ExpandableListView", 1);
            Assert.Equal("AuditQuestionnaireActivity", app.Device.Current.GetType().Name);
            // The first question's info button shows its guidance text, and Back closes it.
            app.Device.Item("AuditListRecycler", 0, "InfoButton");
            Assert.Contains("\"Walkways are marked, at least 1 m wide and free of pallets and cables.\"", app.Device.Screen());
            app.Device.Back();
            // The question's actions button opens the action form of the audit's action type, the audit as its parent.
            app.Device.Item("AuditListRecycler", 0, "ActionsLayout");
            Assert.Equal("ActionsDetailsEdit", app.Device.Current.GetType().Name);
            Assert.Contains("tvQuestion TextView \"Due date\"", app.Device.Screen());
            // The draft action's ParentId is 9102, the InternalId of this audit on the server, as
            // the lookup below shows.
            Assert.Equal(9102, SYDALIX.Controller.ActionFindings.ActionsDetailsEdit.ViewModel.DrafActionFinding.ParentId);
            app.Device.Back();
            // Leaving the unsaved action form can raise a dialog, which is closed here.
            app.DismissDialogs();
            Thread.Sleep(1100);
            app.Device.Item("RecyclerView", 1, "threeRadioButton");
            // Types the remark into the first question's Answer2 field.
            app.Device.Type("AuditListRecycler", 0, "Answer2", "Pallets in aisle 3");
            app.Device.Back();
            app.Device.Tap("UpdateEntroy");
            app.Device.DialogButton(DisplayStrings.Common.Ok.Localised());
            // Saving sends the answers to the server, whose record for this audit is then watched.
            var audit = SYDALIX.Server.ServerHost.GetStore(app.Server).GetTenant("151515").Audits.OfType<Newtonsoft.Json.Linq.JObject>().First(a => (int)a["InternalId"] == 9102);
            // Waits until the server holds the chosen option under question 8211, with the Answers
            // dump as the failure message.
            Assert.True(app.Device.WaitUntil(() => (int?)audit.SelectToken("Answers.8211.Value.Id") == 82112), audit["Answers"]?.ToString());
            Assert.Equal("Pallets in aisle 3", (string)audit.SelectToken("Answers.8211.Remarks"));
            app.DismissDialogs();

            app.Device.Back();
            Assert.True(app.Device.WaitUntil(() => app.Device.Current.GetType().Name == "AuditListActivity"), app.Device.Screen());
            // The downloaded copy removed, the audit is fetched again from the server.
            app.Device.Item("recycler", System.Array.IndexOf(app.Titles(), "Bristol warehouse site inspection"), "group_popup");
            app.Device.Menu(DisplayStrings.Common.Remove.Localised());
            app.Device.DialogButton(DisplayStrings.Common.Ok.Localised());
            // The list is reloaded after the removal before the audit is opened again.
            Thread.Sleep(1100);
            app.Device.Item("recycler", System.Array.IndexOf(app.Titles(), "Bristol warehouse site inspection"));
            Assert.True(app.Device.WaitUntil(() => app.Device.Current.GetType().Name == "AuditDetailsActivity"), app.Device.Screen());
            app.Device.Item("ExpandableListView", 0);
            app.Device.Item("ExpandableListView", 1);
            // The radio button shows as ticked even though the phone's copy was removed, so the
            // answer came back from the server.
            Assert.Contains("threeRadioButton RadioButton \"\" [x]", app.Device.Screen());
        }

        [Fact]
        public void SubmitIsOfferedOnceEveryQuestionIsAnsweredAndCompletesTheAudit()
        {
            OpenList();
            app.Device.Item("recycler", System.Array.IndexOf(app.Titles(), "Lyon plant environmental audit"));
            Assert.True(app.Device.WaitUntil(() => app.Device.Current.GetType().Name == "AuditDetailsActivity"), app.Device.Screen());
            app.Device.Tap("SubmitEntropy");
            Assert.True(app.Device.WaitUntil(() => app.Device.Current.GetType().Name == "AuditPreviewActivity"), app.Device.Screen());
            // While questions are still unanswered, the preview's submit button is disabled.
            Assert.False(app.Device.Find<Button>("btn_submit").Enabled);
            app.Device.Back();

            app.Device.Item("ExpandableListView", 0);
            app.Device.Item("ExpandableListView", 1);
            Thread.Sleep(1100);
            app.Device.Item("RecyclerView", 0, "threeRadioButton");
            app.Device.Type("AuditListRecycler", 1, "Answer", "3");
            app.Device.Type("AuditListRecycler", 2, "Answer", "Register up to date");
            // The remaining questions span two pages; NextbtnAudit goes to the second.
            app.Device.Tap("NextbtnAudit");
            Thread.Sleep(1100);
            app.Device.Item("RecyclerView", 0, "threeRadioButton");
            app.Device.Type("AuditListRecycler", 1, "Answer", "2");
            app.Device.Back();
            app.Device.Tap("SubmitEntropy");
            Assert.True(app.Device.WaitUntil(() => app.Device.Current.GetType().Name == "AuditPreviewActivity"), app.Device.Screen());
            // With every question answered, submit is enabled.
            Assert.True(app.Device.Find<Button>("btn_submit").Enabled, app.Device.Screen());
            app.Device.Tap("btn_submit");
            app.Device.DialogButton(DisplayStrings.Common.Ok.Localised());
            var audit = SYDALIX.Server.ServerHost.GetStore(app.Server).GetTenant("151515").Audits.OfType<Newtonsoft.Json.Linq.JObject>().First(a => (int)a["InternalId"] == 9107);
            // Either a Status.name or a State of "Completed" is accepted, so both server record
            // shapes pass.
            Assert.True(app.Device.WaitUntil(() => (string)audit.SelectToken("Status.name") == "Completed" || (string)audit["State"] == "Completed"), audit.ToString());
            Assert.Equal("Register up to date", (string)audit.SelectToken("Answers.8113.Value"));
            Assert.True(app.Device.WaitUntil(() => app.Device.Screen().Contains("Audit 9107 submitted: Completed.")), app.Device.Screen());
            app.Device.DialogButton(DisplayStrings.Common.Ok.Localised());
            Assert.True(app.Device.WaitUntil(() => app.Device.Current.GetType().Name == "AuditListActivity"), app.Device.Screen());
            // The screen dump is split into lines, and scanning starts at the line holding the
            // audit's title.
            var rows = app.Device.Screen().Split('\n');
            int title = System.Array.FindIndex(rows, l => l.Contains("\"Lyon plant environmental audit\""));
            // The scan stops at the next line beginning with "[", keeping it to this row's block;
            // if the title were missing, FindIndex gives -1 and Skip starts at the first line.
            Assert.Contains(rows.Skip(title).TakeWhile(l => !l.TrimStart().StartsWith("[")), l => l.Contains("txt_audit_status TextView \"Completed\""));
        }

        [Fact]
        public void FilterAndSortChangeTheRowsAreKeptAndClearRestores()
        {
            OpenList();
            string[] unsorted = app.Titles();
            app.Device.Tap("rlLayoutSort");
            // Picks the third sort option and applies it; the list must then be ordered.
            app.Device.Item("FilterSelectionList", 2);
            app.Device.Tap("apply");
            Assert.True(app.Device.WaitUntil(() => IsOrdered(app.Titles())), app.Device.Screen());
            string[] sorted = app.Titles();
            // The sorted titles must differ from the starting order, which proves the sort changed
            // something.
            Assert.NotEqual(unsorted, sorted);
            app.Device.Back();
            OpenList();
            // Leaving and reopening the list keeps the chosen sort.
            Assert.Equal(sorted, app.Titles());

            app.Device.Tap("rlLayoutFilter");
            // Ticking the fourth filter entry leaves 5 rows, each with status "Open".
            app.Device.Item("filter_recyclerView", 3, "threeCheckBox");
            app.Device.Tap("applyButton");
            Assert.True(app.Device.WaitUntil(() => app.Titles().Length == 5), app.Device.Screen());
            Assert.All(app.Device.Screen().Split('\n').Where(l => l.Contains("txt_audit_status")), l => Assert.Contains("\"Open\"", l));

            app.Device.Tap("rlLayoutFilter");
            // Clearing the filter and applying restores the first page of 10 rows.
            app.Device.Tap("closeButton");
            app.Device.Tap("applyButton");
            Assert.True(app.Device.WaitUntil(() => app.Titles().Length == 10), app.Device.Screen());
        }

        /// <summary>
        /// True when the titles are in ascending or descending order, compared by ordinal value and
        /// ignoring case. Example: ["C","b","a"] sorts to ["a","b","C"], whose reverse matches, so
        /// it is true; ["b","A","c"] matches neither. At least two titles are needed, so an empty
        /// or single-row list does not count as sorted.
        /// </summary>
        private static bool IsOrdered(string[] titles)
        {
            var ascending = titles.OrderBy(t => t, System.StringComparer.OrdinalIgnoreCase).ToArray();
            return titles.Length > 1 && (ascending.SequenceEqual(titles) || ascending.Reverse().SequenceEqual(titles));
        }
    }
}
