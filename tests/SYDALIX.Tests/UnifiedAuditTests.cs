using System.Linq;
using System.Threading;
using Xunit;
using Xunit.Abstractions;

namespace SYDALIX.Tests
{
    [Collection("App")]
    public class UnifiedAuditTests
    {
        private readonly AppFixture app;
        private readonly ITestOutputHelper output;

        public UnifiedAuditTests(AppFixture app, ITestOutputHelper output)
        {
            this.app = app;
            this.output = output;
            SYDALIX.Server.ServerHost.LogRequests = true;
            app.StartToLogin();
            app.LogIn();
        }

        /// <summary>The titles of the supplier audit rows on screen, in their order.</summary>
        private string[] Rows()
        {
            return app.Device.Screen().Split('\n').Where(l => l.TrimStart().StartsWith("title_tv ")).Select(l => l.Split('"')[1]).ToArray();
        }

        private void OpenList()
        {
            app.Device.StartActivity("AuditListingActivity");
            Assert.True(app.Device.WaitUntil(() => Rows().Length > 0), app.Device.Screen());
        }

        [Fact]
        public void ListingShowsSupplierAuditsSearchesSortsAndGoesBackHome()
        {
            OpenList();
            Assert.Equal(new[] { "Litware Logistics follow-up audit", "Northwind Foods supplier audit", "Contoso Packaging certification audit", "Fabrikam Metals annual audit" }, Rows());
            app.Device.Tap("SearchIcon");
            app.Device.Type("SearchText", "contoso");
            app.Device.Wait(1500);
            Assert.True(app.Device.WaitUntil(() => Rows().Length == 1), app.Device.Screen());
            Assert.Equal("Contoso Packaging certification audit", Rows()[0]);
            app.Device.Tap("Cancelbtn");
            app.Device.Wait(1500);
            Assert.True(app.Device.WaitUntil(() => Rows().Length == 4), app.Device.Screen());

            app.Device.Tap("SortLayout");
            app.Device.Item("FilterSelectionList", 0);
            app.Device.Tap("apply");
            Assert.True(app.Device.WaitUntil(() => Rows().First().StartsWith("Contoso")), app.Device.Screen());
            Assert.Equal(new[] { "Contoso Packaging certification audit", "Fabrikam Metals annual audit", "Litware Logistics follow-up audit", "Northwind Foods supplier audit" }, Rows());

            app.Device.Back();
            Assert.True(app.Device.WaitUntil(() => app.Device.Current?.GetType().Name == "HomeActivity"), app.Device.Screen());
        }

        [Fact]
        public void ConductSaveAndSubmit()
        {
            OpenList();
            Thread.Sleep(1100);
            app.Device.Item("recycler_view", 1, "sublayout");
            Assert.True(app.Device.WaitUntil(() => app.Device.Current?.GetType().Name == "AuditLandingActivity"), app.Device.Screen());
            app.Device.Settle();
            output.WriteLine(app.Device.Screen());
            Thread.Sleep(1100);
            app.Device.Item("audit_section", 1);
            app.Device.Wait(1500);
            app.TypeInItem("audit_landing_rev", 0, Resource.Id.txtFreeText, "Ana Lopez");
            app.Device.Tap("nextRL");
            app.Device.Wait(1500);
            app.TypeInItem("recyclerView", 0, Resource.Id.numeric_edit_text, "120");
            app.Device.Tap("nextRL");
            app.Device.Wait(1500);
            output.WriteLine(app.Device.Screen());
            Thread.Sleep(1100);
            app.Device.Item("list", 0);
            output.WriteLine(app.Device.Screen());
            Thread.Sleep(1100);
            app.Device.Item("list", 1);
            app.Device.Wait(1500);
            output.WriteLine(app.Device.Screen());
            Thread.Sleep(1100);
            app.Device.Item("single_response_recycler", 0, "threeRadioButton");
            app.Device.Wait(1500);
            app.Device.Back();
            app.Device.Wait(1500);
            output.WriteLine(app.Device.Screen());
            app.Device.Back();
            app.Device.Wait(1500);
            output.WriteLine(app.Device.Screen());
            app.Device.Tap("updateSCM");
            app.Device.Wait(1500);
            output.WriteLine(app.Device.Screen());
            app.Device.DialogButton("Yes");
            app.Device.Wait(1500);
            output.WriteLine(app.Device.Screen());
        }
    }
}
