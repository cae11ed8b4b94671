using System;
using System.IO;
using System.Linq;
using System.Threading;
using AlteRix;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SYDALIX.Tests
{
    [Collection("App")]
    public class IncidentTests
    {
        private static readonly string Photo = Path.Combine(AppContext.BaseDirectory, "data", "151515", "images", "7001.png");
        private static readonly string OtherPhoto = Path.Combine(AppContext.BaseDirectory, "data", "151515", "images", "7002.png");

        private readonly AppFixture app;

        public IncidentTests(AppFixture app)
        {
            this.app = app;
            app.StartToLogin();
            app.LogIn();
        }

        private SYDALIX.Server.Tenant Tenant
        {
            get { return SYDALIX.Server.ServerHost.GetStore(app.Server).GetTenant("151515"); }
        }

        private string Message
        {
            get { return Android.App.Dialog.Showing.OfType<Android.App.AlertDialog>().LastOrDefault()?.Message; }
        }

        /// <summary>From Home, the capture tile; Near miss at Leeds plant (picked in the tree), today at 00:00.</summary>
        private void OpenAndFillTheRequiredFields()
        {
            Thread.Sleep(1100);
            app.Device.Item("rv_tap", 0, "imgTap");
            app.Device.Tap("txtEvent");
            app.Device.Item("EventRecyclerView", 1);
            app.Device.Tap("LocationIcon");
            foreach (string inner in new[] { "locationArrow", "locationArrow", "locationCheckBox" })
            {
                Thread.Sleep(1100);
                app.Device.Item("verticalRecycler", 0, inner);
            }
            app.Device.Tap("done");
            app.Device.Tap("lblDate");
            app.Device.DialogButton("OK");
            app.Device.Tap("lblTime");
            app.Device.DialogButton("OK");
        }

        /// <summary>A photo from the camera, saved in the editor and added in the image viewer.</summary>
        private void TakePhoto(string file)
        {
            app.Device.Tap("btnCamera");
            app.Device.Picture(file);
            app.Device.Tap("cameraEditSave");
            app.Device.Tap("AddImage");
        }

        [Fact]
        public void ReportedIncidentReachesTheServerWithItsPhotos()
        {
            OpenAndFillTheRequiredFields();
            app.Device.Type("PeopleInvolvedText", "Jane Roe");
            app.Device.Tap("btnAddPeople");
            app.Device.Tap("btnReportMic");
            app.Device.Say("Slipped on the wet floor");
            TakePhoto(Photo);
            app.Device.Tap("btnImage");
            app.Device.Picture(OtherPhoto);
            app.Device.Tap("AddImage");
            Assert.Equal(2, app.Device.Find<AndroidX.RecyclerView.Widget.RecyclerView>("MediaRecycler").GetAdapter().ItemCount);
            int before = Tenant.Incidents.Count;

            app.Device.Tap("btnSubmit");
            app.Device.DialogButton(DisplayStrings.Common.Yes.Localised());
            Assert.True(app.Device.WaitUntil(() => Message == "Your incident has been submitted."), app.Device.Screen());
            app.Device.DialogButton("OK");
            Assert.Equal("HomeActivity", app.Device.Current.GetType().Name);

            JObject incident = Tenant.Incidents.Last();
            Assert.Equal(before + 1, Tenant.Incidents.Count);
            Assert.Equal("Incident:NearMiss", (string)incident["EventTypeKey"]);
            Assert.Equal("Leeds plant", (string)incident["Locations"][0]["name"]);
            Assert.Equal(DateTime.Today.ToString("yyyy-MM-dd") + " 00:00:00", (string)incident["OccurrenceDateTime"]);
            Assert.Equal("Slipped on the wet floor", (string)incident["Description"]);
            Assert.Equal(new[] { "Jane Roe" }, incident["PeopleInvolved"].Values<string>());
            var files = incident["Files"].Select(f => Convert.FromBase64String((string)f["Data"])).ToList();
            Assert.Equal(new[] { File.ReadAllBytes(Photo), File.ReadAllBytes(OtherPhoto) }, files);
        }

        [Fact]
        public void Explore()
        {
            app.Device.StartActivity("LocationsActivity");
            File.WriteAllText("/tmp/w14/l1.txt", app.Device.Screen());
        }
    }
}
