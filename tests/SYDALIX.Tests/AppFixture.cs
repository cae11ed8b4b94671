using System;
using System.IO;
using System.Linq;
using AlteRix;
using Android;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace SYDALIX.Tests
{
    /// <summary>
    /// One app process for all tests, as on a phone: the server stand-in on a free port, the app pointed at it
    /// through its setting, and the Device that starts the app.
    /// </summary>
    public sealed class AppFixture : IDisposable
    {
        public AppFixture()
        {
            // Port 0 lets the OS pick a free port; Server.Urls then holds the address actually
            // bound, so parallel runs don't collide.
            Server = SYDALIX.Server.ServerHost.Start("http://127.0.0.1:0");
            Environment.SetEnvironmentVariable("SYDALIX_BASE_URI", Server.Urls.First().TrimEnd('/') + "/msa/");
            // A new folder for each fixture, so app data from earlier runs is never reused.
            DataFolder = Path.Combine(Path.GetTempPath(), "sydalix-tests-" + Guid.NewGuid().ToString("N"));
            Device = new Device(typeof(SYDALIX.App).Assembly, DataFolder);
        }

        public WebApplication Server { get; }

        public Device Device { get; }

        public string DataFolder { get; }

        /// <summary>Starts the app as Android does and waits out the splash: the Login screen.</summary>
        public void StartToLogin()
        {
            // The fixture is shared, so screens and dialogs left by the previous test are cleared
            // first.
            Android.App.ActivityStack.Reset();
            Android.App.Dialog.DismissAll();
            Device.Start();
            Device.Wait(3000);
        }

        /// <summary>From the Login screen, logs in as a user would and waits for Home.</summary>
        public void LogIn(string user = "demo", string password = "Demo@123", string licence = "151515", bool remember = false)
        {
            Device.Type("usernametextbox", user);
            Device.Type("passwordtextbox", password);
            Device.Type("customeridedittext", licence);
            // Tapping toggles the box, so it is tapped only when its state differs from the one
            // wanted.
            if (Device.Find<Android.Widget.CheckBox>("checkBox1").Checked != remember)
            {
                Device.Tap("checkBox1");
            }
            Device.Tap("btnLogin");
            // Only a login that reaches Home waits for the tabs; a failed one stays on Login and
            // returns.
            if (Device.WaitUntil(() => Device.Current?.GetType().Name == "HomeActivity"))
            {
                Device.WaitUntil(() => Device.Screen().Contains("tab_title"), 10000);
                Device.Settle();
            }
            DismissDialogs();
        }

        /// <summary>Answers the questions Home asks after a login (fingerprint next time, notifications) with no.</summary>
        public void DismissDialogs()
        {
            // Topmost first; the list is copied because answering a dialog changes Showing. The
            // last button is taken as the "no".
            foreach (var dialog in Android.App.Dialog.Showing.OfType<Android.App.AlertDialog>().Reverse().ToList())
            {
                Device.DialogButton(dialog.Buttons.Last().Text);
            }
        }

        /// <summary>Logs out from Home's menu as a user would: the menu, Logout, Yes.</summary>
        public void LogOut()
        {
            Device.Tap("home_toolbarMenu");
            Device.Popup(2);
            Device.DialogButton(AlteRix.DisplayStrings.Common.Yes.Localised());
            Device.WaitUntil(() => Device.Current?.GetType().Name == "Login");
        }

        /// <summary>Opens an actions/findings overview from Home: 2 Actions, 3 the Findings tile's first (0) or second (1) choice.</summary>
        public void OpenOverview(int tile, int choice = -1)
        {
            Device.Item("gridView", tile);
            if (choice >= 0)
            {
                System.Threading.Thread.Sleep(1100);
                Device.Item("FilterSelectionList", choice);
            }
            Assert.True(Device.WaitUntil(() => Device.Screen().Contains("lblFindingsCount")), Device.Screen());
            System.Threading.Thread.Sleep(1100);
        }

        /// <summary>The titles of the rows of the record list on screen (audits, tasks), in their order.</summary>
        public string[] Titles()
        {
            return Device.Screen().Split('\n').Where(l => l.Contains("txt_audit_title")).Select(l => l.Split('"')[1]).ToArray();
        }

        public void Dispose()
        {
            // Dispose is synchronous, so it blocks until the server has stopped.
            System.Threading.Tasks.Task.Run(() => Server.StopAsync()).Wait();
        }
    }

    /// <summary>
    /// Every class marked [Collection("App")] shares the one AppFixture, and those classes don't
    /// run in parallel.
    /// </summary>
    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<AppFixture>
    {
    }
}
