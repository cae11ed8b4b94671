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

        private string[] Titles()
        {
            return app.Device.Screen().Split('\n').Where(l => l.Contains("txt_audit_title")).Select(l => l.Split('"')[1]).ToArray();
        }

        [Fact]
        public void TaskListShowsTheUsersTasksAsHomeCountsThemAndKeepsThemOffline()
        {
            var badges = app.Device.Screen().Split('\n').Where(l => l.Contains("tvAuditCount")).ToList();
            Thread.Sleep(1100);
            app.Device.Item("gridView", 1);
            Assert.True(app.Device.WaitUntil(() => Titles().Length > 0), app.Device.Screen());
            Assert.Equal(new[] { "Review corrective action plan", "Approve inspection report" }, Titles());
            Assert.Contains(badges, l => l.Contains("\"" + Titles().Length + "\""));
            app.Device.Back();

            app.Device.Network = false;
            try
            {
                Thread.Sleep(1100);
                app.Device.Item("gridView", 1);
                Assert.True(app.Device.WaitUntil(() => Titles().Length > 0), app.Device.Screen());
                Assert.Equal(new[] { "Review corrective action plan", "Approve inspection report" }, Titles());
            }
            finally
            {
                app.Device.Network = true;
            }
        }
    }
}
