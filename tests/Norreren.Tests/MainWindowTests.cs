/*
 * Drives the main window in tests. MainWindow subclasses Form1 to reach its controls.
 * WithMainWindow opens the window against a FakeService that answers the start-up calls, runs a
 * test body, then pumps messages until those calls have landed. The tests here check that the
 * version list follows the chosen product, that the error-page search filters and re-lays its
 * buttons, and that each left menu button selects its page; LoginTests reuses WithMainWindow as
 * well.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Norreren.Tests
{
    public class MainWindowTests
    {
        /// <summary>The main window; its controls are private fields of Form1 (the combo boxes are protected).</summary>
        internal class MainWindow : Form1
        {
            public ComboBox Software => cboSoftware;
            public ComboBox Version => cboVersion;
            /// <summary>
            /// Reads a private Form1 field by name through reflection. A wrong name makes GetField
            /// return null and the call throw; a wrong T fails the cast.
            /// </summary>
            public T Get<T>(string field) => (T)typeof(Form1).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this);
        }

        /// <summary>
        /// Opens the main window with its start-up web calls answered by the test's own service, runs
        /// the test, then waits until the start-up threads have had their answers, so that none of them
        /// reaches a later test's service: the scrolling notice and the operation log reach their
        /// boxes and, once the window is shown, the announcement thread asks for the update info (the
        /// running version, so nothing opens).
        /// </summary>
        internal static void WithMainWindow(bool show, Action<MainWindow> test)
        {
            // topannouncement and operationlog answer plain text, not JSON, and these texts are
            // the marks Done looks for. Anything the branches do not name gets {}.
            using (var service = new FakeService(action => action == "topannouncement" ? "滚动公告" : action == "operationlog" ? "操作日志"
                : action == "updateinfo" ? "{\"success\":true,\"version\":\"" + UpdateService.GetCurrentVersion() + "\",\"url\":\"http://www.update-server.example/download/p.zip\"}" : "{}"))
            using (var form = new MainWindow())
            {
                // Locks the request list while scanning it, since start-up threads can add
                // requests in the meantime.
                bool UpdateAsked()
                {
                    lock (service.Requests)
                        return service.Requests.Any(r => r.Key.Query.Contains("action=updateinfo"));
                }
                // The update request is only awaited for a shown window; a hidden window must
                // still fill the notice label and the log box.
                bool Done() => form.Get<Label>("label1").Text == "滚动公告" && form.Get<TextBox>("textBox1").Text.Contains("操作日志")
                    && (!show || UpdateAsked());

                if (show)
                    form.Show();
                try
                {
                    test(form);
                }
                finally
                {
                    // The wait sits in the finally, so the start-up calls are drained even when
                    // the test body throws, before the service is disposed. DoEvents keeps the UI
                    // thread handling messages, and the loop gives up after 30 seconds.
                    DateTime until = DateTime.Now.AddSeconds(30);
                    while (!Done() && DateTime.Now < until)
                    {
                        Application.DoEvents();
                        Thread.Sleep(20);
                    }
                }
                // This check sits outside the finally, so when the body itself fails, that failure
                // is the one reported rather than this one.
                Assert.True(Done(), "the main window's start-up calls did not finish");
            }
        }

        [Fact]
        public void VersionListFollowsTheProduct()
        {
            WithMainWindow(false, form =>
            {
                // Setting SelectedItem refills the version list at once.
                form.Software.SelectedItem = "Autodesk Maya";
                var maya = form.Version.Items.Cast<string>().ToList();
                // The list starts with two fixed entries and then runs upward by year from 2011.
                Assert.Equal(new[] { "请选择要清理的版本", "清理全部版本", "2011版本", "2012版本" }, maya.Take(4));
                Assert.DoesNotContain("2021版本", maya);
                Assert.Contains("2022版本", maya);
                Assert.Equal("2027版本", maya.Last());
                // Each refill selects the prompt at index 0.
                Assert.Equal(0, form.Version.SelectedIndex);

                // Civil3D is not in the 2027 list: its versions end at 2026, and 2021 stays.
                form.Software.SelectedItem = "Autodesk Civil3D";
                var civil = form.Version.Items.Cast<string>().ToList();
                Assert.Equal("2014版本", civil[2]);
                Assert.Contains("2021版本", civil);
                Assert.Equal("2026版本", civil.Last());

                // Index 0 is the product prompt, which leaves only the version prompt in the list.
                form.Software.SelectedIndex = 0;
                Assert.Equal(new[] { "请选择要清理的版本" }, form.Version.Items.Cast<string>());
            });
        }

        [Fact]
        public void ErrorSearchFiltersButtonsByNumberAndByWord()
        {
            WithMainWindow(true, form =>
            {
                form.Get<ImageButton>("imageButton12").PerformClick();
                var table = form.Get<TableLayoutPanel>("tableErrorButtons");
                var search = form.Get<TextBox>("textBox2");
                var searchButton = form.Get<ImageButton>("imageButton18");
                // Lists the visible buttons as "name@column,row", sorted, so each check sees both
                // which buttons match and which cell the table gave them.
                string[] Shown() => table.Controls.Cast<Control>().Where(c => c.Visible)
                    .Select(c => c.Name + "@" + table.GetPositionFromControl(c)).OrderBy(s => s).ToArray();

                search.Text = "错误1603";
                searchButton.PerformClick();
                // A number search leaves only that error's button, moved to the first cell.
                Assert.Equal(new[] { "btnFix1603@0,0" }, Shown());

                search.Text = "许可";
                searchButton.PerformClick();
                // A word search keeps both license buttons, packed into the first two cells of the
                // top row.
                Assert.Equal(new[] { "btnRemoveLicense2004_2008@1,0", "btnRemoveLicense2009_2021@0,0" }, Shown());

                search.Text = "";
                searchButton.PerformClick();
                Assert.Equal(36, Shown().Length);
                // An empty search shows all 36 buttons, each in a cell of its own.
                Assert.Equal(36, Shown().Select(s => s.Split('@')[1]).Distinct().Count());
            });
        }

        [Fact]
        public void LeftMenuButtonsShowTheirPages()
        {
            WithMainWindow(true, form =>
            {
                var tabs = form.Get<TabControl>("tabControlPages");
                string[] pages = { "tabPageHome", "tabPageDiskCleanup", "tabPageErrorRepair", "tabPageSystemFunction", "tabPageCustomerService" };
                // The home page is selected at start.
                Assert.Same(form.Get<TabPage>(pages[0]), tabs.SelectedTab);
                // The loop walks backwards from the last page, so every click has to change the
                // tab; starting with home would make the first click a no-op.
                for (int i = pages.Length - 1; i >= 0; i--)
                {
                    // The names run from imageButton10 to imageButton14; for example, i = 2 gives
                    // imageButton12 and tabPageErrorRepair.
                    form.Get<ImageButton>("imageButton1" + i).PerformClick();
                    Assert.Same(form.Get<TabPage>(pages[i]), tabs.SelectedTab);
                }
            });
        }
    }
}
