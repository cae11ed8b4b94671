/*
 * Edits an opened audit's references, associations and photos through its screens, then checks the
 * audit's JObject in the shared server store. The constructor logs in and opens the audits
 * overview from grid tile 0 before every test. OpenAudit goes from there to the audit list,
 * searches it, opens the audit, and returns the live store record found by InternalId. Each test
 * then saves with UpdateEntroy and an OK, and polls that record with WaitUntil until the upload
 * shows in it.
 */
using System.Linq;
using System.Threading;
using AlteRix;
using Android.Widget;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SYDALIX.Tests
{
    /// <summary>
    /// Joins the shared "App" collection, so these tests use the same server, store and device as
    /// the action tests and do not run in parallel with them.
    /// </summary>
    [Collection("App")]
    public class AuditAttachmentTests
    {
        private readonly AppFixture app;

        public AuditAttachmentTests(AppFixture app)
        {
            this.app = app;
            app.StartToLogin();
            app.LogIn();
            Thread.Sleep(1100);
            app.Device.Item("gridView", 0);
            // The test starts only after the overview's counts are on screen, which OpenAudit
            // relies on to reach the list.
            Assert.True(app.Device.WaitUntil(() => app.Device.Screen().Contains("lblFindingsCount")), app.Device.Screen());
        }

        /// <summary>From the overview: the audit list, searched for the title, then that audit opened.</summary>
        private JObject OpenAudit(string title, int id)
        {
            Thread.Sleep(1100);
            // Recently updated row 1 opens the audit list. The wait, and the title check after the
            // search, make sure IndexOf finds a real row.
            app.Device.Item("rcyRecentlyUpdated", 1);
            Assert.True(app.Device.WaitUntil(() => app.Titles().Length > 0), app.Device.Screen());
            app.Device.Tap("imgSearch");
            app.Device.Type("etdtSearchText", title);
            Assert.True(app.Device.WaitUntil(() => app.Titles().Contains(title)), app.Device.Screen());
            app.Device.Item("recycler", System.Array.IndexOf(app.Titles(), title));
            Assert.True(app.Device.WaitUntil(() => app.Device.Current.GetType().Name == "AuditDetailsActivity"), app.Device.Screen());
            // First throws if the store has no audit with that id. The record is returned by
            // reference, so later saves show in it.
            return SYDALIX.Server.ServerHost.GetStore(app.Server).GetTenant("151515").Audits.OfType<JObject>().First(a => (int)a["InternalId"] == id);
        }

        [Fact]
        public void ReferencesAddAndDeleteALinkAFileAndASystemRecord()
        {
            JObject audit = OpenAudit("Bristol warehouse stock control audit", 9106);
            app.Device.Tap("SegmentAttachments");
            Assert.Equal("ReferenceListActivity", app.Device.Current.GetType().Name);
            app.Device.Tap("AddButton");
            // The file is written into the fixture's temporary data folder, so it exists before
            // the device picks it.
            string file = System.IO.Path.Combine(app.DataFolder, "stock-count.pdf");
            System.IO.File.WriteAllText(file, "stock count sheet");
            app.Device.Picture(file);
            app.Device.Type("FilterSelectionList", 0, "answer", "Stock count sheet 2027");
            app.Device.Tap("apply");
            app.Device.Tap("Add url");
            app.Device.Tap("AddButton");
            app.Device.Type("FilterSelectionList", 0, "answer", "Stock policy");
            // A value that is not a link must be refused with the localised invalid-URL message
            // and an OK dialog; the same row is then added with a valid address.
            app.Device.Type("FilterSelectionList", 1, "answer", "not a link");
            app.Device.Tap("apply");
            Assert.Contains(DisplayStrings.Common.InvalidURL.Localised(), app.Device.Screen());
            app.Device.DialogButton(DisplayStrings.Common.Ok.Localised());
            app.Device.Tap("AddButton");
            app.Device.Type("FilterSelectionList", 0, "answer", "Stock policy");
            app.Device.Type("FilterSelectionList", 1, "answer", "https://intranet.example.com/stock-policy");
            app.Device.Tap("apply");
            app.Device.Tap("System record");
            app.Device.Tap("AddButton");
            Assert.Equal("SystemRecordListActivity", app.Device.Current.GetType().Name);
            // For a system record, the first record type is picked and searched, and the first
            // record found is added.
            app.Device.Tap("EditButton");
            app.Device.Item("RecordTypesRecyclerView", 0);
            app.Device.Tap("SearchButton");
            Thread.Sleep(1100);
            app.Device.Item("RecordsRecyclerView", 0);
            app.Device.Tap("DoneButton");
            Assert.Contains("recordtitle TextView \"Replace damaged guard on press 4\"", app.Device.Screen());
            app.Device.Tap("DoneButton");
            app.Device.Tap("UpdateEntroy");
            app.Device.DialogButton(DisplayStrings.Common.Ok.Localised());
            // The save must leave exactly three references. ToDictionary would throw on two
            // references of the same type, so the checks below also require exactly one File, URL
            // and System Record.
            Assert.True(app.Device.WaitUntil(() => (audit["References"] as JArray)?.Count == 3), audit.ToString());
            var kept = audit["References"].ToDictionary(r => (string)r["ReferenceType"], r => (string)r["Title"]);
            Assert.Equal("Stock count sheet 2027", kept["File"]);
            Assert.Equal("Stock policy", kept["URL"]);
            Assert.Equal("Replace damaged guard on press 4", kept["System Record"]);
            app.DismissDialogs();

            // The file opens in the phone's viewer; each kind deleted is removed from the server on the next save.
            app.Device.Tap("SegmentAttachments");
            Thread.Sleep(1100);
            app.Device.Item("recyclerView", 0);
            // Tapping the file row must send an external view intent, so the file opens outside
            // the app.
            Assert.True(app.Device.WaitUntil(() => Android.App.ActivityStack.PendingExternal.Any(r => r.Intent.Action == Android.Content.Intent.ActionView)), app.Device.Screen());
            foreach (string tab in new[] { "Upload file", "Add url", "System record" })
            {
                app.Device.Tap(tab);
                Thread.Sleep(1100);
                // The system record row is removed through its trailing_view; file and link rows
                // use btnMore. Each removal needs the Remove menu item and an OK.
                app.Device.Item("recyclerView", 0, tab == "System record" ? "trailing_view" : "btnMore");
                app.Device.Menu(DisplayStrings.Common.Remove.Localised());
                app.Device.DialogButton(DisplayStrings.Common.Ok.Localised());
            }
            app.Device.Tap("DoneButton");
            app.Device.Tap("UpdateEntroy");
            app.Device.DialogButton(DisplayStrings.Common.Ok.Localised());
            // After the next save, the audit's References must be empty on the server.
            Assert.True(app.Device.WaitUntil(() => !audit["References"].Any()), audit.ToString());
        }

        [Fact]
        public void AssociationPickersChangeTheSiteCategoriesAndManagementSystemsSavedWithTheAudit()
        {
            JObject audit = OpenAudit("Leeds plant fire safety inspection", 9105);
            app.Device.Tap("AuditDetails");
            Assert.Equal("AuditAssociationPageActivity", app.Device.Current.GetType().Name);
            // The Details tab lists the association rows: 2 is the site, 3 the categories, 4 the
            // management systems.
            app.Device.Tap("Details");

            // The site from the location tree, Leeds plant swapped for Bristol warehouse.
            app.Device.Item("AssociationRecycler", 2);
            Assert.Equal("MultiSelectViewPager", app.Device.Current.GetType().Name);
            // Row 0 is unticked and row 1 ticked, so exactly one site is kept.
            app.Device.Item("verticalRecycler", 0, "locationCheckBox");
            app.Device.Item("verticalRecycler", 1, "locationCheckBox");
            app.Device.Tap("done");
            Thread.Sleep(1100);

            // Categories from the category tree: one at the top, one under Quality.
            app.Device.Item("AssociationRecycler", 3);
            // Row 2 is ticked at the top of the tree; then row 1 is entered through its arrow, and
            // the first child beneath it is ticked.
            app.Device.Item("verticalRecycler", 2, "locationCheckBox");
            app.Device.Item("verticalRecycler", 1, "locationArrow");
            Thread.Sleep(1100);
            app.Device.Item("verticalRecycler", 1, "locationCheckBox");
            app.Device.Tap("done");
            Thread.Sleep(1100);

            // A management system added to the one the audit has.
            app.Device.Item("AssociationRecycler", 4);
            Assert.Equal("ManagementSystemViewActivity", app.Device.Current.GetType().Name);
            app.Device.Item("lvCommonRecycleListView", 0, "checkBox");
            app.Device.Tap("addButton");
            // After adding, the screen shows an itemText with a leading space before
            // "Calibration".
            Assert.Contains("itemText TextView \" Calibration\"", app.Device.Screen());

            app.Device.Tap("backButton");
            app.Device.Tap("UpdateEntroy");
            app.Device.DialogButton(DisplayStrings.Common.Ok.Localised());
            // Categories is the wait's signal that the save has arrived; the location, the
            // category and system names in the order listed, and the unchanged "High" priority are
            // checked after it.
            Assert.True(app.Device.WaitUntil(() => audit["Categories"] != null), app.Device.Screen());
            Assert.Equal("Bristol warehouse", (string)audit.SelectToken("OrganisationScopeLocation[0].name"));
            Assert.Equal(new[] { "Environment", "Calibration" }, audit["Categories"].Select(c => (string)c["name"]));
            Assert.Equal(new[] { "ISO 9001", "ISO 45001" }, audit["ManagementSystems"].Select(c => (string)c["name"]));
            Assert.Equal("High", (string)audit["Priority"]);
            app.DismissDialogs();
        }

        [Fact]
        public void PhotoTakenThroughTheEditorIsUploadedShownInTheGridAndDeletedFromAQuestion()
        {
            // The same picture file as the action tests, taken here through the camera path
            // instead of the gallery.
            string photo = System.IO.Path.Combine(System.AppContext.BaseDirectory, "data", "151515", "images", "7001.png");
            JObject audit = OpenAudit("Acme Packaging supplier audit", 9108);
            app.Device.Tap("SegmentMedia");
            Assert.Equal("GalleryGridLayout", app.Device.Current.GetType().Name);
            app.Device.Tap("doneButton");
            app.Device.Tap(DisplayStrings.Gallery.OpenCamera.Localised());
            app.Device.Picture(photo);
            // A camera picture goes through the CameraEdit screen, and its description is typed
            // after saving there.
            Assert.Equal("CameraEdit", app.Device.Current.GetType().Name);
            app.Device.Tap("cameraEditSave");
            app.Device.Type("ImageDescription", "Pallet racking bay 4");
            app.Device.Tap("AddImage");
            Assert.True(app.Device.WaitUntil(() => (audit["Photos"] as JArray)?.Count == 1), app.Device.Screen());
            Assert.Equal("Pallet racking bay 4", (string)audit["Photos"][0]["Title"]);
            // After the upload, the app must return to the audit's details, with the media counter
            // at "1".
            Assert.True(app.Device.WaitUntil(() => app.Device.Current.GetType().Name == "AuditDetailsActivity"), app.Device.Screen());
            Assert.Equal("1", app.Device.Find<TextView>("MediaCount").Text);

            // The grid shows the audit's photo; tapping it opens the carousel.
            app.Device.Tap("SegmentMedia");
            Assert.True(app.Device.WaitUntil(() => app.Device.Find<GridView>("imagesGridview")?.ChildCount == 1), app.Device.Screen());
            app.Device.Item("imagesGridview", 0);
            Assert.Equal("ImageCarousalActivity", app.Device.Current.GetType().Name);
            // The carousel title counts the photos; with only the audit's one photo it reads "1 Of
            // 1".
            Assert.Equal("1 Of 1", app.Device.Find<TextView>("NavigationTitle").Text);
            app.Device.Back();
            app.Device.Back();

            // A question's photo, taken from the questionnaire, is uploaded with its question.
            app.Device.Item("ExpandableListView", 0);
            app.Device.Item("ExpandableListView", 1);
            app.Device.Item("AuditListRecycler", 0, "MediaLayout");
            app.Device.Tap(DisplayStrings.Gallery.OpenCamera.Localised());
            app.Device.Picture(photo);
            app.Device.Tap("cameraEditSave");
            app.Device.Type("ImageDescription", "Binder on line 2");
            app.Device.Tap("AddImage");
            // The question's photo is added after the audit's own, so it sits at index 1 and
            // carries the question's id 8111.
            Assert.True(app.Device.WaitUntil(() => (audit["Photos"] as JArray)?.Count == 2), app.Device.Screen());
            Assert.Equal(8111, (int)audit["Photos"][1]["QuestionId"]);
            Assert.Equal("Binder on line 2", (string)audit["Photos"][1]["Title"]);

            // Deleting the question's photo removes it from the server; the audit's own stays.
            app.Device.Item("recyclerview", 0, "deleteImage");
            app.Device.DialogButton(DisplayStrings.Common.Ok.Localised());
            Assert.True(app.Device.WaitUntil(() => audit["Photos"].Count() == 1), app.Device.Screen());
            Assert.Equal("Pallet racking bay 4", (string)audit["Photos"][0]["Title"]);
        }
    }
}
