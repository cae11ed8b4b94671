/*
 * Drives the supplier audit listing and the audit conduct screens end to end against the
 * in-process server. Rows reads the listing from the screen dump, OpenList starts the listing and
 * waits for rows, OpenAudit taps a row by its title and waits for the landing, and OpenSection
 * opens one landing section; the tests call them in that order. One test searches, sorts and
 * filters the list, one fills the sections then saves, submits and reopens an audit, one uploads a
 * certificate and a summary file, and one pays a fee before submitting. Several checks read the
 * server store for tenant 151515, confirming what the app sent and not only what it shows.
 */
using System.Linq;
using System.Threading;
using Xunit;

namespace SYDALIX.Tests
{
    [Collection("App")]
    public class UnifiedAuditTests
    {
        private readonly AppFixture app;

        public UnifiedAuditTests(AppFixture app)
        {
            this.app = app;
            app.StartToLogin();
            app.LogIn();
        }

        /// <summary>The titles of the supplier audit rows on screen, in their order.</summary>
        private string[] Rows()
        {
            // A row line starts, after its indent, with title_tv and a space, and the title is the
            // text inside the first pair of double quotes: title_tv TextView "X" gives X.
            return app.Device.Screen().Split('\n').Where(l => l.TrimStart().StartsWith("title_tv ")).Select(l => l.Split('"')[1]).ToArray();
        }

        private void OpenList()
        {
            app.Device.StartActivity("AuditListingActivity");
            // Waiting for at least one row means the list has loaded before a test reads it.
            Assert.True(app.Device.WaitUntil(() => Rows().Length > 0), app.Device.Screen());
        }

        [Fact]
        public void ListingShowsSupplierAuditsSearchesSortsAndGoesBackHome()
        {
            OpenList();
            // The four seeded audits as listed before any sort.
            Assert.Equal(new[] { "Litware Logistics follow-up audit", "Northwind Foods supplier audit", "Contoso Packaging certification audit", "Fabrikam Metals annual audit" }, Rows());
            app.Device.Tap("SearchIcon");
            app.Device.Type("SearchText", "contoso");
            // Search is applied after a delay, so the test waits 1500 ms, then for a single row,
            // then settles the device before comparing it.
            app.Device.Wait(1500);
            Assert.True(app.Device.WaitUntil(() => Rows().Length == 1), app.Device.Screen());
            Thread.Sleep(1100);
            app.Device.Settle();
            Assert.Equal(new[] { "Contoso Packaging certification audit" }, Rows());
            // Cancel closes the search and brings back all four rows.
            app.Device.Tap("Cancelbtn");
            app.Device.Wait(1500);
            Assert.True(app.Device.WaitUntil(() => Rows().Length == 4), app.Device.Screen());

            app.Device.Tap("SortLayout");
            // The first sort option orders the titles alphabetically, as the expected array shows.
            app.Device.Item("FilterSelectionList", 0);
            app.Device.Tap("apply");
            Assert.True(app.Device.WaitUntil(() => Rows().First().StartsWith("Contoso")), app.Device.Screen());
            Assert.Equal(new[] { "Contoso Packaging certification audit", "Fabrikam Metals annual audit", "Litware Logistics follow-up audit", "Northwind Foods supplier audit" }, Rows());

            // Filter by: the server's filterable fields are the sheet's tabs; an audit type narrows the list, Clear all restores it.
            app.Device.Tap("FilterLayout");
            // The tab and the option are tapped by their text.
            app.Device.Tap("Audit type");
            Thread.Sleep(1100);
            app.Device.Tap("Quality");
            app.Device.Tap("btnApply");
            // Only two of the four audits have that type.
            Assert.True(app.Device.WaitUntil(() => Rows().Length == 2), app.Device.Screen());
            Assert.Equal(new[] { "Contoso Packaging certification audit", "Fabrikam Metals annual audit" }, Rows());
            app.Device.Tap("FilterLayout");
            app.Device.Tap("btnCancel");
            app.Device.Tap("btnApply");
            Assert.True(app.Device.WaitUntil(() => Rows().Length == 4), app.Device.Screen());

            app.Device.Back();
            // The null-conditional lets the wait keep polling while no activity is current.
            Assert.True(app.Device.WaitUntil(() => app.Device.Current?.GetType().Name == "HomeActivity"), app.Device.Screen());
        }

        /// <summary>Taps the row of the list with that title and waits for the audit's landing.</summary>
        private void OpenAudit(string title)
        {
            Thread.Sleep(1100);
            // The title must be among the rows, since IndexOf returns -1 otherwise; sublayout is
            // the part of the row that is tapped.
            app.Device.Item("recycler_view", System.Array.IndexOf(Rows(), title), "sublayout");
            Assert.True(app.Device.WaitUntil(() => app.Device.Current?.GetType().Name == "AuditLandingActivity"), app.Device.Screen());
            // Settles the device after the landing opens, before the caller reads or taps it.
            app.Device.Settle();
        }

        /// <summary>Opens section n of the landing in the master screen.</summary>
        private void OpenSection(int index)
        {
            Thread.Sleep(1100);
            // The index counts the landing's sections from 0, and each audit has its own list; in
            // the conduct test 4 is Summary.
            app.Device.Item("audit_section", index);
            app.Device.Wait(1500);
        }

        private bool SubmitEnabled()
        {
            // The conduct test checks this state both before and after the conclusion is filled.
            return app.Device.Find<Android.Widget.Button>("submitButton").Enabled;
        }

        [Fact]
        public void ConductThroughTheSectionsSaveSubmitAndReopen()
        {
            OpenList();
            OpenAudit("Northwind Foods supplier audit");
            // Section titles are read from the auditTitle lines, in landing order.
            Assert.Equal(new[] { "Audit details", "Location information", "Business profile", "Questions", "Summary" },
                app.Device.Screen().Split('\n').Where(l => l.Contains("auditTitle TextView")).Select(l => l.Split('"')[1]).ToArray());

            OpenSection(1);
            // Field 0 of the section is free text.
            app.Device.Type("audit_landing_rev", 0, "txtFreeText", "Ana Lopez");
            // The state/province picker refuses Done with nothing picked; a state picked from its list is kept.
            app.Device.Item("audit_landing_rev", 1, "txtPickTextDD");
            Assert.Contains("ManuFacture_recycle", app.Device.Screen());
            app.Device.Tap("cust_doneTV");
            Assert.Contains("Please select state/province", app.Device.Screen());
            Thread.Sleep(1100);
            // Item 1 of the state list is picked; the reopened audit later shows the pick in
            // txtPickText.
            app.Device.Item("ManuFacture_recycle", 1, "textFilterName");
            // nextRL moves to the next section, where a number and today's date are entered.
            app.Device.Tap("nextRL");
            app.Device.Wait(1500);
            app.Device.Type("recyclerView", 0, "numeric_edit_text", "120");
            app.Device.Item("recyclerView", 1, "date_icon");
            app.Device.DialogButton("OK");
            // OK on the date picker keeps today's date, shown in yyyy/MM/dd form.
            Assert.Contains("date_edit_text EditText \"" + System.DateTime.Today.ToString("yyyy/MM/dd") + "\"", app.Device.Screen());
            app.Device.Tap("nextRL");
            app.Device.Wait(1500);
            // The Questions section starts with none of its one question answered.
            Assert.Equal("Questions 0/1", app.Device.Find<Android.Widget.TextView>("auditTitle").Text);
            Thread.Sleep(1100);
            app.Device.Item("list", 0);
            Thread.Sleep(1100);
            app.Device.Item("list", 1);
            app.Device.Wait(1500);
            // Items 0 then 1 of the list lead to the Hygiene category.
            Assert.Equal("Hygiene", app.Device.Find<Android.Widget.TextView>("categoryTitle").Text);
            Thread.Sleep(1100);
            // Answers the first question; the two Backs return to the landing.
            app.Device.Item("single_response_recycler", 0, "threeRadioButton");
            app.Device.Back();
            app.Device.Wait(1500);
            app.Device.Back();
            app.Device.Wait(1500);

            // The summary's mandatory conclusion is still empty: the audit cannot be submitted yet.
            Assert.Contains("questionCountTv TextView \"1/1\"", app.Device.Screen());
            Assert.False(SubmitEnabled());
            OpenSection(4);
            Thread.Sleep(1100);
            app.Device.Item("expandableList", 0);
            // Expanding group 0 shows conclusion row 1, where the text is typed.
            app.Device.Type("expandableList", 1, "summaryValue", "Supplier meets the hygiene requirements.");
            app.Device.Back();
            app.Device.Wait(1500);
            // With the conclusion filled, submit turns on.
            Assert.True(SubmitEnabled());

            // updateSCM saves without submitting, and the saved message confirms it.
            app.Device.Tap("updateSCM");
            app.Device.DialogButton("Yes");
            app.Device.Wait(1500);
            Assert.Contains("The audit is saved.", app.Device.Screen());
            app.Device.DialogButton("OK");
            app.Device.Tap("submitButton");
            app.Device.DialogButton("Yes");
            app.Device.Wait(1500);
            app.Device.DialogButton("OK");
            Assert.True(app.Device.WaitUntil(() => Rows().Length == 4), app.Device.Screen());
            // From the audit's title line onward, the first progress_tv line is that row's status.
            var row = app.Device.Screen().Split('\n').SkipWhile(l => !l.Contains("\"Northwind Foods supplier audit\"")).First(l => l.Contains("progress_tv"));
            Assert.Contains("\"Submitted\"", row);

            // Reopened, the server's copy has changed since: taken from the server, it shows what was saved.
            Thread.Sleep(1100);
            app.Device.Item("recycler_view", System.Array.IndexOf(Rows(), "Northwind Foods supplier audit"), "sublayout");
            // Yes to saveAudit takes the server's copy before the landing opens.
            app.Device.Tap("saveAudit");
            app.Device.DialogButton("Yes");
            Assert.True(app.Device.WaitUntil(() => app.Device.Current?.GetType().Name == "AuditLandingActivity"), app.Device.Screen());
            app.Device.Settle();
            OpenSection(1);
            Assert.Contains("txtFreeText EditText \"Ana Lopez\"", app.Device.Screen());
            Assert.Contains("txtPickText AutoCompleteTextView \"City of Bristol\"", app.Device.Screen());
            app.Device.Back();
            app.Device.Wait(1500);
            app.Device.Back();
            Assert.True(app.Device.WaitUntil(() => Rows().Length == 4), app.Device.Screen());

            // Offline the list shows the audits kept on the phone.
            app.Device.Network = false;
            try
            {
                app.Device.StartActivity("AuditListingActivity");
                Assert.True(app.Device.WaitUntil(() => Rows().Length > 0), app.Device.Screen());
                Assert.Contains("Northwind Foods supplier audit", Rows());
                // The conducted audit is kept on the phone, while the first-listed audit, never
                // opened here, is absent; finally restores the network even if an assertion fails.
                Assert.DoesNotContain("Litware Logistics follow-up audit", Rows());
            }
            finally
            {
                app.Device.Network = true;
            }
        }

        [Fact]
        public void CertificateAndSummaryAttachmentAreUploadedFromTheFilesAndShown()
        {
            string certificateFile = System.IO.Path.Combine(app.DataFolder, "brcgs-certificate.pdf");
            System.IO.File.WriteAllText(certificateFile, "%PDF-1.4 BRCGS certificate");
            string file = System.IO.Path.Combine(app.DataFolder, "hygiene-report.pdf");
            // Two small files with a PDF header are written into the fixture's data folder, from
            // which the file picker returns them.
            System.IO.File.WriteAllText(file, "%PDF-1.4 hygiene report");
            OpenList();
            OpenAudit("Contoso Packaging certification audit");

            // Business profile: Yes to the certification, then its certificate: type, number and file.
            OpenSection(1);
            Thread.Sleep(1100);
            // Answering the first radio button offers add_more_button to add a certificate.
            app.Device.Item("single_response_recycler", 0, "threeRadioButton");
            app.Device.Wait(1500);
            app.Device.Tap("add_more_button");
            app.Device.Wait(1500);
            // The type is the spinner's first item and the number is typed into row 1 of the form.
            app.Device.Item("pickSpinner", 0);
            app.Device.Type("FilterSelectionList", 1, "txtvalue", "BRC-4471");
            app.Device.Tap("btnaction");
            app.Device.Tap("button_fileManager");
            // Picture hands the named file back as the file manager's result.
            app.Device.Picture(certificateFile);
            app.Device.Wait(1500);
            app.Device.Tap("apply");
            app.Device.Wait(1500);
            string screen = app.Device.Screen();
            // Apply returns the certificate to the section, which lists its type, number and file
            // name.
            Assert.Contains("categoryTitle TextView \"BRCGS Packaging\"", screen);
            Assert.Contains("customerID TextView \"BRC-4471\"", screen);
            Assert.Contains("fileName TextView \"brcgs-certificate.pdf\"", screen);
            app.Device.Back();
            app.Device.Wait(1500);

            // Summary: a file attached to the conclusion.
            OpenSection(2);
            Thread.Sleep(1100);
            app.Device.Item("expandableList", 0);
            // summaryAttach on conclusion row 1 opens the attach choice that leads to the file
            // manager.
            app.Device.Item("expandableList", 1, "summaryAttach");
            app.Device.Tap("button_fileManager");
            app.Device.Picture(file);
            app.Device.Wait(1500);
            Assert.Contains("summaryAttachmentName TextView \"hygiene-report.pdf\"", app.Device.Screen());
            // The conclusion takes spoken text once, and a second dictation adds to it.
            app.Device.Item("expandableList", 1, "summaryMic");
            app.Device.Say("Clean");
            app.Device.Item("expandableList", 1, "summaryMic");
            app.Device.Say("and tidy");
            // The two dictations are joined with a space: "Clean" then "and tidy" gives "Clean and
            // tidy".
            Assert.Contains("summaryValue EditText \"Clean and tidy\"", app.Device.Screen());

            // The JSONPath filter picks the audit with Id 7102 from the server store; its first
            // certificate and first attachment show the uploads reached the server.
            var audit = SYDALIX.Server.ServerHost.GetStore(app.Server).GetTenant("151515").UnifiedAudits.SelectToken("Audits[?(@.Id == '7102')]");
            Assert.Equal("BRC-4471", (string)audit.SelectToken("Certifications[0].Certificate.CertificateNumber"));
            Assert.Equal("hygiene-report.pdf", (string)audit.SelectToken("Attachments[0].FileName"));
        }

        [Fact]
        public void SubmitWithAFeeDueOpensThePaymentWhichAnswersUnpaid()
        {
            OpenList();
            OpenAudit("Fabrikam Metals annual audit");
            // This audit can be submitted at once, and submitting opens the payment instead of
            // ending the audit.
            Assert.True(SubmitEnabled());
            app.Device.Tap("submitButton");
            app.Device.DialogButton("Yes");
            app.Device.Wait(1500);
            Assert.Equal("AuditMasterActivity", app.Device.Current.GetType().Name);
            // The fee of 250.00 GBP is shown, and there is no transaction view yet.
            Assert.Contains("totalamount TextView \"250.00 GBP\"", app.Device.Screen());
            Assert.DoesNotContain("trsactionISccesTV", app.Device.Screen());

            app.Device.Tap("paypalpaybtn");
            app.Device.Wait(1500);
            // The first payment attempt is not paid: a Cancel dialog shows and no submitBtn
            // appears.
            Assert.Contains("-- dialog: Cancel", app.Device.Screen());
            Assert.DoesNotContain("submitBtn", app.Device.Screen());
            app.Device.DialogButton("OK");

            // After PayNext is called, the next attempt completes without the Cancel dialog.
            Com.Braintreepayments.Api.Dropin.DropInActivity.PayNext();
            app.Device.Tap("paypalcreditpaybtn");
            app.Device.Wait(1500);
            Assert.DoesNotContain("-- dialog: Cancel", app.Device.Screen());

            // Paid: the server took the fee, the success view lists its transaction, and Submit ends the audit.
            Assert.True(app.Device.WaitUntil(() => app.Device.Screen().Contains("trsactionISccesTV")), app.Device.Screen());
            // Looked up in the server store by title.
            var audit = SYDALIX.Server.ServerHost.GetStore(app.Server).GetTenant("151515").UnifiedAudits.SelectToken("Audits[?(@.Title == 'Fabrikam Metals annual audit')]");
            Assert.Equal("Paid", (string)audit["Payment"]["Status"]);
            // The value of the first payment field appears quoted on screen.
            Assert.Contains("\"" + audit["Payment"]["Fields"][0]["Value"] + "\"", app.Device.Screen());
            app.Device.Tap("submitBtn");
            // A dialog after submitBtn marks the end of the submit, after which the server state
            // reads Submitted.
            Assert.True(app.Device.WaitUntil(() => app.Device.Screen().Contains("-- dialog:")), app.Device.Screen());
            Assert.Equal("Submitted", (string)audit["State"]);
            app.Device.DialogButton("OK");
            // OK on the final dialog returns to the listing.
            Assert.True(app.Device.WaitUntil(() => app.Device.Current?.GetType().Name == "AuditListingActivity"), app.Device.Screen());
        }
    }
}
