/*
 * Exercises CleanupService and individual cleaners against the machine's real registry and file
 * system. Each test plants registry keys and folders for a release, runs the cleanup, and checks
 * what was removed and what was kept. Service runs go through a SynchronizationContext that
 * executes UI calls inline, records message-box texts and signals the end, so tests can wait for
 * the worker thread. Cleaners called directly get a dialog callback or null instead, and shared
 * items a test leaves behind are deleted at its end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace Norreren.Tests
{
    public class CleanupTests
    {
        /// <summary>
        /// Stands in for the main window's context, through which CleanupService sends every UI call:
        /// log lines and progress run at once, message boxes are recorded and left unanswered
        /// (DialogResult.None, which the service reads as "No"), and the worker's closing UI reset,
        /// the one Send without state, marks the end of the run.
        /// </summary>
        private sealed class UiContext : SynchronizationContext
        {
            /// <summary>
            /// Texts of the message boxes, in the order the service showed them.
            /// </summary>
            public readonly List<string> Boxes = new List<string>();
            public readonly ManualResetEventSlim Finished = new ManualResetEventSlim();

            /// <summary>
            /// Box calls are recognised by an object[] state whose first item is the text, and
            /// their callback is never run. Every other callback runs on the worker thread.
            /// Finished is set only after the stateless callback has completed, so its log and
            /// progress entries are already recorded when Wait returns.
            /// </summary>
            public override void Send(SendOrPostCallback callback, object state)
            {
                if (state is object[] box) { Boxes.Add((string)box[0]); return; }
                callback(state);
                if (state == null) Finished.Set();
            }

            /// <summary>
            /// Posted callbacks are dropped, so only Send calls are observed.
            /// </summary>
            public override void Post(SendOrPostCallback callback, object state) { }
        }

        /// <summary>
        /// The context is installed before PerformCleanup and restored in finally, so the run uses
        /// it and later tests start with the previous context.
        /// </summary>
        private static UiContext RunCleanup(string software, string version, List<string> log, List<int> progress)
        {
            var context = new UiContext();
            SynchronizationContext previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(context);
            try
            {
                new CleanupService().PerformCleanup(software, version, progress.Add, log.Add, null);
                // Fails the test instead of hanging when the run has not finished within one
                // minute.
                Assert.True(context.Finished.Wait(TimeSpan.FromMinutes(1)));
                return context;
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        [Fact]
        public void CleanupServiceRemovesTheChosenAutoCADRelease()
        {
            const string installDir = @"C:\Program Files\Autodesk\AutoCAD 2024";
            // The test expects both the folder named by AcadLocation and the whole R24.3 key to be
            // gone afterwards.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Autodesk\AutoCAD\R24.3\ACAD-7101:804"))
                key.SetValue("AcadLocation", installDir);
            // The Support subfolder makes the install folder non-empty, so only a recursive
            // removal passes.
            Directory.CreateDirectory(installDir + @"\Support");
            Directory.CreateDirectory(@"C:\ProgramData\Autodesk\AutoCAD 2024");
            var log = new List<string>();
            var progress = new List<int>();

            UiContext ui = RunCleanup("Autodesk CAD", "2024版本", log, progress);

            Assert.Null(Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Autodesk\AutoCAD\R24.3"));
            Assert.False(Directory.Exists(installDir));
            Assert.False(Directory.Exists(@"C:\ProgramData\Autodesk\AutoCAD 2024"));
            Assert.Contains(log, line => line.Contains("2. 已删除软件安装目录：" + installDir));
            // The cleaner ends at 100; CleanupService then resets the bar to 0.
            Assert.Equal(new[] { 100, 0 }, progress.GetRange(progress.Count - 2, 2));
            // The shared-components question is recorded first and the completion notice second.
            // The question went unanswered, so shared components were not chosen.
            Assert.StartsWith("是否清理共享组件？", ui.Boxes[0]);
            Assert.StartsWith("AutoCAD_2024 - 软件清理工作已完成！", ui.Boxes[1]);
        }

        /// <summary>
        /// Each row gives a product and the first and last release years its cleaner is expected to
        /// walk.
        /// </summary>
        [Theory]
        [InlineData("Autodesk CAD", 2006, 2027)]
        [InlineData("Autodesk CAD 建筑版", 2014, 2027)]
        [InlineData("Autodesk CAD 电气版", 2014, 2027)]
        [InlineData("Autodesk CAD 机械版", 2014, 2027)]
        [InlineData("Autodesk Civil3D", 2014, 2026)]
        [InlineData("Autodesk Inventor", 2014, 2027)]
        [InlineData("Autodesk Navisworks", 2014, 2027)]
        [InlineData("Autodesk Plant3D", 2014, 2027)]
        [InlineData("Autodesk REVIT", 2012, 2027)]
        [InlineData("Autodesk MotionBuilder", 2018, 2027)]
        [InlineData("Autodesk Mudbox", 2018, 2027)]
        public void AllVersionsRunWalksEveryReleaseTheCleanerSupports(string software, int first, int last)
        {
            var log = new List<string>();
            var progress = new List<int>();

            RunCleanup(software, "清理全部版本", log, progress);

            var walked = new List<int>();
            foreach (string line in log)
            {
                // Picks the year out of each release's start line; for example "----- 开始清理 X 2019
                // ----- " adds 2019.
                Match release = Regex.Match(line, @"----- 开始清理 .* (\d{4}) -----");
                if (release.Success) walked.Add(int.Parse(release.Groups[1].Value));
            }
            // Years must come out ascending with no gaps or repeats; for 2014 to 2026 the expected
            // list is Range(2014, 13).
            Assert.Equal(Enumerable.Range(first, last - first + 1), walked);
            Assert.DoesNotContain(log, line => line.Contains("不支持的版本"));
            Assert.Equal(new[] { 100, 0 }, progress.GetRange(progress.Count - 2, 2));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void SharedComponentsAreRemovedOnlyWhenTheUserChoosesThem(bool cleanSharedComponents)
        {
            const string installDir = @"C:\Program Files\Autodesk\MotionBuilder 2024";
            const string sharedDir = @"C:\Program Files\Autodesk\AdODIS";
            // Plants the release key with an InstallPath value pointing at the install folder.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Autodesk\MotionBuilder\2024"))
                key.SetValue("InstallPath", installDir);
            // Redirects the Personal shell folder to a "Documents" folder under the test's working
            // directory, so per-user configuration is created and removed there.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders"))
                key.SetValue("Personal", Path.GetFullPath("Documents"));
            Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Autodesk\ODIS").Dispose();
            Directory.CreateDirectory(installDir);
            Directory.CreateDirectory(@"Documents\MB\2024\config");
            Directory.CreateDirectory(sharedDir);
            var log = new List<string>();
            var progress = new List<int>();

            // The cleaner is called directly with a null dialog callback, and the shared choice is
            // passed straight in with no prompt.
            new MotionBuilderCleaner().Clean(2024, cleanSharedComponents, progress.Add, log.Add, null);

            Assert.Null(Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Autodesk\MotionBuilder\2024"));
            Assert.False(Directory.Exists(installDir));
            Assert.False(Directory.Exists(@"Documents\MB\2024"));
            // The shared folder and key exist afterwards exactly when shared cleanup was not
            // chosen.
            Assert.Equal(!cleanSharedComponents, Directory.Exists(sharedDir));
            Assert.Equal(!cleanSharedComponents, Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Autodesk\ODIS") != null);
            // Without the service there is no reset to 0, so the cleaner's last report must be
            // 100.
            Assert.Equal(100, progress[progress.Count - 1]);
        }

        [Fact]
        public void DecliningSharedCleanupKeepsComponentsOtherProductsUse()
        {
            // The product's own folders, which must go, and folders shared with other products,
            // which must stay.
            string[] own = { @"C:\ProgramData\Autodesk\AutoCAD Mechanical 2014", @"C:\Users\Public\Documents\Autodesk\AutoCAD Mechanical 2014" };
            string[] shared = { @"C:\ProgramData\Autodesk\Autodesk Sync", @"C:\ProgramData\Autodesk\ApplicationPlugins" };
            foreach (string dir in own.Concat(shared)) Directory.CreateDirectory(dir);
            Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Autodesk\Autodesk Sync").Dispose();

            // The recorded box is left unanswered, which the service reads as "No".
            RunCleanup("Autodesk CAD 机械版", "2014版本", new List<string>(), new List<int>());

            Assert.All(own, dir => Assert.False(Directory.Exists(dir)));
            Assert.All(shared, dir => Assert.True(Directory.Exists(dir)));
            Assert.NotNull(Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Autodesk\Autodesk Sync"));
            // Removes the kept shared items so later tests start without them.
            foreach (string dir in shared) Directory.Delete(dir, true);
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Autodesk\Autodesk Sync");
        }

        /// <summary>
        /// Each row gives the cleaner, the year, the shared choice, the keys that must go, the keys
        /// that must stay and an optional materials year. Key lists are ';'-separated under
        /// HKLM\SOFTWARE.
        /// </summary>
        [Theory]
        [InlineData(typeof(AutoCADCleaner), 2023, false,
            @"Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\5046ED12ED1996A48ABF8483747F206C;Microsoft\Windows\CurrentVersion\Uninstall\{21DE6405-91DE-4A69-A8FB-483847F702C6}",
            @"Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\37BAFE4CA89D67633A8F41F27CE8E03F;Autodesk\Inventor Interoperability\RegistryVersion28.0", null)]
        [InlineData(typeof(NavisworksCleaner), 2018, false, @"Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0E617BB000810170000090D72C3F45FD", @"Classes\Installer\Products\9D8A9063C0CFB9C4F985B0D1A1F45E65", null)]
        [InlineData(typeof(NavisworksCleaner), 2018, true, @"WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{6EC5DA32-D02D-47D4-A3C4-988C1BC1A5FE}", "", null)]
        [InlineData(typeof(RevitCleaner), 2012, false, @"Classes\Installer\Products\0A4B643700210110804007C5D0680240", @"Classes\Installer\Products\2C7380F890EE3094883F9167EFF7FFE4", "2012")]
        [InlineData(typeof(RevitCleaner), 2013, false, @"Classes\Installer\Products\0A4B643700310150804007C5D0680240", @"Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\9B21E606F14644642AA2FF83EA89A0DF", "2013")]
        public void ReleaseCleanupRemovesItsEntriesAndKeepsSharedOnesUnlessChosen(Type cleaner, int year, bool cleanSharedComponents, string removed, string kept, string materials)
        {
            // Keys are under HKLM\SOFTWARE, several joined by ';'.
            string[] removedKeys = removed.Split(';'), keptKeys = kept.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            // Every planted key is created empty, so presence alone is checked.
            foreach (string key in removedKeys.Concat(keptKeys))
                Registry.LocalMachine.CreateSubKey(@"SOFTWARE\" + key).Dispose();
            // Revit's material library is shared by the releases of its year.
            string materialsDir = @"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\" + (materials ?? "none");
            // Without a materials year, the path ends in "none" and is never created.
            if (materials != null) Directory.CreateDirectory(materialsDir);

            ((ICleaner)Activator.CreateInstance(cleaner)).Clean(year, cleanSharedComponents, _ => { }, _ => { }, (text, caption, buttons, icon, topMost) => DialogResult.OK);

            // The dialog callback answered OK to any prompt, yet every removed key must be gone
            // and every kept key must still exist.
            Assert.All(removedKeys, key => Assert.Null(Registry.LocalMachine.OpenSubKey(@"SOFTWARE\" + key)));
            Assert.All(keptKeys, key => Assert.NotNull(Registry.LocalMachine.OpenSubKey(@"SOFTWARE\" + key)));
            // A named materials folder must survive the cleanup, and the never-created "none" path
            // must still be absent.
            Assert.Equal(materials != null, Directory.Exists(materialsDir));
            // Deletes the kept keys and the materials folder so later rows start clean.
            foreach (string key in keptKeys)
                Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\" + key);
            if (materials != null) Directory.Delete(materialsDir);
        }

        [Fact]
        public void ReleaseCleanupLeavesTheNeighbouringRelease()
        {
            // Plants the target year and the year before it, to show that removal matches the
            // exact year.
            foreach (string year in new[] { "2022", "2023" })
                Directory.CreateDirectory(@"C:\ProgramData\Autodesk\Revit Interoperability " + year);

            new NavisworksCleaner().Clean(2023, false, _ => { }, _ => { }, null);

            Assert.False(Directory.Exists(@"C:\ProgramData\Autodesk\Revit Interoperability 2023"));
            Assert.True(Directory.Exists(@"C:\ProgramData\Autodesk\Revit Interoperability 2022"));
            Directory.Delete(@"C:\ProgramData\Autodesk\Revit Interoperability 2022");
        }

        [Fact]
        public void UnparsableVersionEndsInTheInvalidVersionMessage()
        {
            var log = new List<string>();
            var progress = new List<int>();

            // This version text yields no release year, so the run ends in the invalid-version
            // box.
            UiContext ui = RunCleanup("Autodesk CAD", "最新版本", log, progress);

            // The invalid-version box is the second one recorded, after one earlier box.
            Assert.Equal("无效的版本号格式！", ui.Boxes[1]);
            // Progress is exactly [0, 0], so no cleaner reported any progress.
            Assert.Equal(new[] { 0, 0 }, progress);
            // No log line names the product, which shows no release cleanup ran.
            Assert.DoesNotContain(log, line => line.Contains("AutoCAD"));
        }
    }
}
