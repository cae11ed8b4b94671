/*
 * Checks the task list opened from the home grid: which activities it shows, that the same list is
 * shown offline, its filter, sort and search, and opening a task's audit. Each constructor starts
 * the app and logs in, and OpenTasks opens the list and waits until app.Titles() returns titles,
 * read in screen order. A pause of 1100 ms comes before each grid or list tap the tests make.
 */
using System.Linq;
using System.Threading;
using AlteRix;
using Xunit;

namespace SYDALIX.Tests
{
    [Collection("App")]
    public class TaskTests
    {
        private readonly AppFixture app;

        public TaskTests(AppFixture app)
        {
            this.app = app;
            app.StartToLogin();
            app.LogIn();
        }

        private void OpenTasks()
        {
            Thread.Sleep(1100);
            // Item 1 of the home grid opens the task list.
            app.Device.Item("gridView", 1);
            // Waits until at least one title is listed, showing the screen dump if it never is.
            Assert.True(app.Device.WaitUntil(() => app.Titles().Length > 0), app.Device.Screen());
        }

        [Fact]
        public void TaskListShowsTheUsersActivitiesAndKeepsThemOffline()
        {
            OpenTasks();
            Assert.Equal(new[] { "Review corrective action plan", "Approve inspection report" }, app.Titles());
            app.Device.Back();

            // Offline, the list must show the same two titles; finally turns the network back on
            // even if an assertion fails, so later tests run online.
            app.Device.Network = false;
            try
            {
                OpenTasks();
                Assert.Equal(new[] { "Review corrective action plan", "Approve inspection report" }, app.Titles());
            }
            finally
            {
                app.Device.Network = true;
            }
        }

        [Fact]
        public void FilterWidensToHomesCountSortReversesAndSearchNarrowsAndIsOfferedAgain()
        {
            // The home badge lines are read before the list opens, while the home screen is in
            // front.
            var badges = app.Device.Screen().Split('\n').Where(l => l.Contains("tvAuditCount")).ToList();
            OpenTasks();
            app.Device.Tap("rlLayoutFilter");
            // Ticks threeCheckBox in row 1 of the filter, which widens the list to a third task.
            app.Device.Item("FilterRecycler", 1, "threeCheckBox");
            app.Device.Tap("Apply");
            var all = new[] { "Review corrective action plan", "Approve inspection report", "Upload calibration certificate" };
            Assert.Equal(all, app.Titles());
            // The badge taken on the home screen already read 3, matching the widened list.
            Assert.Contains(badges, l => l.Contains("\"3\""));

            app.Device.Tap("rlLayoutSort");
            app.Device.Item("FilterSelectionList", 0);
            app.Device.Tap("apply");
            // The first sort option reverses the order of the three tasks.
            Assert.Equal(all.Reverse(), app.Titles());

            app.Device.Tap("imgSearch");
            app.Device.Type("etdtSearchText", "calibration");
            // The search text narrows the list to the single calibration task.
            Assert.Equal(new[] { "Upload calibration certificate" }, app.Titles());
            // A row picked after a search keeps the search; the task's audit opens (downloaded first).
            Thread.Sleep(1100);
            app.Device.Item("recycler", 0);
            app.Device.DialogButton(DisplayStrings.Common.Ok.Localised());
            Assert.True(app.Device.WaitUntil(() => app.Device.Current.GetType().Name == "AuditDetailsActivity"), app.Device.Screen());
            app.Device.Back();
            app.Device.Type("etdtSearchText", "");
            // After the search box is cleared, the earlier term is still offered on screen.
            Assert.Contains("\"calibration\"", app.Device.Screen());
        }

        [Fact]
        public void TaskOpensItsAuditDetail()
        {
            OpenTasks();
            Thread.Sleep(1100);
            app.Device.Item("recycler", 1);
            // Downloaded before (by another test), the audit is opened from the phone; else it is downloaded first.
            bool downloaded = app.Device.Screen().Contains(DisplayStrings.Audit.OpenLocal.Localised());
            app.Device.DialogButton(downloaded ? DisplayStrings.Audit.OpenLocal.Localised() : DisplayStrings.Common.Ok.Localised());
            Assert.True(app.Device.WaitUntil(() => app.Device.Current.GetType().Name == "AuditDetailsActivity"), app.Device.Screen());
            // The detail loaded belongs to audit 9102.
            Assert.Equal(9102, SYDALIX.Controller.Audit.AuditDetailsActivity.ViewModel.DetailResponse.AuditModel.InternalId);
        }
    }
}
