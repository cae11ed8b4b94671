/*
 * Tests of incident capture on the shared fixture, each starting logged in at Home.
 * OpenAndFillTheRequiredFields sets the event type, location, date and time, the minimum that
 * enables submit. TakePhoto adds a camera image. The tests then submit online, offline, or without
 * the optional fields. Results are checked in the server tenant's Incidents, whose files arrive
 * Base64-encoded and are compared byte for byte with the PNG fixtures. They are also checked in
 * the local SubmitIncident and IncidentFile stores, which hold an offline incident until its
 * upload succeeds.
 */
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
        /// <summary>
        /// Both fixture images are read from the data folder in the test output directory, and the
        /// uploaded files are compared against their bytes.
        /// </summary>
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
            // Looked up again on every access, so each read sees the store as it currently is.
            get { return SYDALIX.Server.ServerHost.GetStore(app.Server).GetTenant("151515"); }
        }

        private string Message
        {
            // The message of the last AlertDialog showing, or null when none is open.
            get { return Android.App.Dialog.Showing.OfType<Android.App.AlertDialog>().LastOrDefault()?.Message; }
        }

        /// <summary>From Home, the capture tile; Near miss at Leeds plant (the default location cleared, picked in the tree), today at 00:00.</summary>
        private void OpenAndFillTheRequiredFields()
        {
            Thread.Sleep(1100);
            app.Device.Item("rv_tap", 0, "imgTap");
            app.Device.Tap("txtEvent");
            app.Device.Item("EventRecyclerView", 1);
            app.Device.Type("txtLocation", "");
            app.Device.Tap("LocationIcon");
            // In the location tree, the arrow on row 0 is tapped twice and then its checkbox; the
            // first test asserts that this picks Leeds plant.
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
            // Picture supplies the given file as the camera's result; the editor's save and then
            // AddImage attach it to the incident.
            app.Device.Picture(file);
            app.Device.Tap("cameraEditSave");
            app.Device.Tap("AddImage");
        }

        [Fact]
        public void ReportedIncidentReachesTheServerWithItsPhotos()
        {
            OpenAndFillTheRequiredFields();
            // This location fix becomes the incident's GeoData latitude and longitude.
            app.Device.Location(53.8008, -1.5491);
            app.Device.Type("PeopleInvolvedText", "Jane Roe");
            app.Device.Tap("btnAddPeople");
            // Text spoken after the mic is tapped becomes the incident's Description.
            app.Device.Tap("btnReportMic");
            app.Device.Say("Slipped on the wet floor");
            TakePhoto(Photo);
            // The second image comes through btnImage and is added without the editor's save step,
            // giving two items in MediaRecycler.
            app.Device.Tap("btnImage");
            app.Device.Picture(OtherPhoto);
            app.Device.Tap("AddImage");
            Assert.Equal(2, app.Device.Find<AndroidX.RecyclerView.Widget.RecyclerView>("MediaRecycler").GetAdapter().ItemCount);
            // Counting beforehand lets the test prove that exactly one incident was added.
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
            // The date and time dialogs were accepted with OK as they stood, so the time is
            // midnight today, formatted as yyyy-MM-dd 00:00:00.
            Assert.Equal(DateTime.Today.ToString("yyyy-MM-dd") + " 00:00:00", (string)incident["OccurrenceDateTime"]);
            Assert.Equal("Slipped on the wet floor", (string)incident["Description"]);
            Assert.Equal(53.8008, (double)incident["GeoData"]["latitude"]);
            Assert.Equal(-1.5491, (double)incident["GeoData"]["longitude"]);
            Assert.Equal(new[] { "Jane Roe" }, incident["PeopleInvolved"].Values<string>());
            var files = incident["Files"].Select(f => Convert.FromBase64String((string)f["Data"])).ToList();
            // The order matters: the camera photo must come first and the picked image second.
            Assert.Equal(new[] { File.ReadAllBytes(Photo), File.ReadAllBytes(OtherPhoto) }, files);
        }

        [Fact]
        public void SubmitAsksBeforeSendingAnIncidentWithoutDescriptionOrPeople()
        {
            int before = Tenant.Incidents.Count;
            Thread.Sleep(1100);
            app.Device.Item("rv_tap", 0, "imgTap");
            // Before the required fields are filled, tapping submit shows no dialog and the button
            // is disabled.
            app.Device.Tap("btnSubmit");
            Assert.Null(Message);
            Assert.False(app.Device.Find("btnSubmit").Enabled);
            app.Device.Back();

            OpenAndFillTheRequiredFields();
            app.Device.Tap("btnSubmit");
            // Only the optional fields that are missing are listed. Cancel keeps the user on the
            // capture screen, and nothing reaches the server.
            Assert.Equal("You have not entered: Description, People involved. Do you want to proceed?", Message);
            app.Device.DialogButton(DisplayStrings.Common.Cancel.Localised());
            Assert.Equal("CaptureIncidentActivity", app.Device.Current.GetType().Name);
            Assert.Equal(before, Tenant.Incidents.Count);
        }

        [Fact]
        public void OfflineIncidentIsKeptWithItsPhotoUntilItsUploadSucceeds()
        {
            const string description = "Pallet stack leaning over aisle 3";
            // The server-side user for demo; its password is changed below and put back in
            // finally.
            var user = SYDALIX.Server.ServerHost.GetStore(app.Server).FindUser("demo", "151515");
            SubmitIncident kept;
            app.Device.Network = false;
            try
            {
                OpenAndFillTheRequiredFields();
                app.Device.Type("ActuleDescrebeTheIssue", description);
                TakePhoto(Photo);
                app.Device.Tap("btnSubmit");
                app.Device.DialogButton(DisplayStrings.Common.Yes.Localised());
                Assert.True(app.Device.WaitUntil(() => Message == "Your incident is kept on this phone and will be submitted when you are online."), app.Device.Screen());
                app.Device.DialogButton("OK");
                Assert.Equal("HomeActivity", app.Device.Current.GetType().Name);
                // The kept incident is found by the description inside IncidentData; Last picks
                // the most recent one if several match.
                kept = new SubmitIncident().GetIncidents().Last(i => i.IncidentData.Contains(description));
                Assert.Equal("demo", kept.UserName);
                Assert.Equal(File.ReadAllBytes(Photo), new IncidentFile().QueryData(kept.ID).Single().Stream);

                // Back online while the server refuses the kept password (changed elsewhere): nothing is sent, all stays kept.
                user.Password = "Changed@456";
                app.Device.Network = true;
                // A fixed pause is used because the test asserts that something does not happen,
                // which WaitUntil cannot show.
                Thread.Sleep(3000);
                Assert.DoesNotContain(Tenant.Incidents, i => (string)i["Description"] == description);
                Assert.Single(new SubmitIncident().GetIncidents(), i => i.ID == kept.ID);
                Assert.Single(new IncidentFile().QueryData(kept.ID));
                // The network goes off again before finally restores the password, so the next
                // upload attempt can only happen with the right password.
                app.Device.Network = false;
            }
            finally
            {
                // The password is restored before the network comes back; the final wait then
                // expects the kept incident to arrive with its one file.
                user.Password = "Demo@123";
                app.Device.Network = true;
            }
            Assert.True(app.Device.WaitUntil(() => Tenant.Incidents.Any(i => (string)i["Description"] == description && ((JArray)i["Files"]).Count == 1)));
            JObject sent = Tenant.Incidents.Single(i => (string)i["Description"] == description);
            Assert.Equal(File.ReadAllBytes(Photo), Convert.FromBase64String((string)sent["Files"][0]["Data"]));
            // Once the upload succeeds, the local copy is removed: GetIncident returns an object
            // with ID 0 and no files remain for that ID.
            Assert.True(app.Device.WaitUntil(() => new SubmitIncident().GetIncident(kept.ID).ID == 0 && new IncidentFile().QueryData(kept.ID).Count == 0));
        }

        [Fact]
        public void LocationsScreenReturnsTheChosenLocation()
        {
            // The activity is started directly, and the returned handle is later read for its
            // ResultCode and ResultData.
            var screen = app.Device.StartActivity("LocationsActivity");
            Assert.Equal(new[] { "United Kingdom", "France" }, Names("locationRecyclerView"));
            app.Device.Item("LocationRecyclerView", 0);
            Assert.Equal(new[] { "Leeds plant", "Bristol warehouse" }, Names("locationRecyclerView"));
            Thread.Sleep(1100);
            app.Device.Item("locationRecyclerView", 1, "locationCheckBox");
            app.Device.Tap("done");
            Assert.Equal(Android.App.Result.Ok, screen.ResultCode);
            // The chosen location comes back as JSON in the LocationDetail extra, holding the Id
            // and Name of the checked row.
            var chosen = JObject.Parse(screen.ResultData.GetStringExtra("LocationDetail"));
            Assert.Equal(1112, (int)chosen["Id"]);
            Assert.Equal("Bristol warehouse", (string)chosen["Name"]);
        }

        private string[] Names(string list)
        {
            // The names are read from each child's locationName TextView, in child order.
            return ((Android.Views.ViewGroup)app.Device.Find(list)).Children
                .Select(c => c.FindViewById<Android.Widget.TextView>(Resource.Id.locationName).Text).ToArray();
        }
    }
}
