using System.Linq;
using System.Threading;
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

        [Fact]
        public void TaskListShowsTheUsersTasksAsHomeCountsThemAndKeepsThemOffline()
        {
            var badges = app.Device.Screen().Split('\n').Where(l => l.Contains("tvAuditCount")).ToList();
            Thread.Sleep(1100);
            app.Device.Item("gridView", 1);
            Assert.True(app.Device.WaitUntil(() => app.Titles().Length > 0), app.Device.Screen());
            Assert.Equal(new[] { "Review corrective action plan", "Approve inspection report" }, app.Titles());
            Assert.Contains(badges, l => l.Contains("\"" + app.Titles().Length + "\""));
            app.Device.Back();

            app.Device.Network = false;
            try
            {
                Thread.Sleep(1100);
                app.Device.Item("gridView", 1);
                Assert.True(app.Device.WaitUntil(() => app.Titles().Length > 0), app.Device.Screen());
                Assert.Equal(new[] { "Review corrective action plan", "Approve inspection report" }, app.Titles());
            }
            finally
            {
                app.Device.Network = true;
            }
        }
    }
}
