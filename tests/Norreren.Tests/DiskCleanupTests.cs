using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace Norreren.Tests
{
    public class DiskCleanupTests
    {
        private static void Seed(string path, int size)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, new byte[size]);
        }

        [Fact]
        public void ScanFindsSeededFilesByCategoryWithSizes()
        {
            string tempEntry = Path.Combine(Path.GetTempPath(), "norreren-scan-" + Guid.NewGuid().ToString("N"));
            string localAutodesk = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Autodesk");
            Seed(Path.Combine(tempEntry, "a.tmp"), 100);
            Seed(Path.Combine(tempEntry, "sub", "b.tmp"), 50);
            Seed(Path.Combine(@"C:\Autodesk", "AutoCAD_2024", "setup.exe"), 300);
            Seed(Path.Combine(localAutodesk, "Web Services", "Log", "x.log"), 20);
            Seed(Path.Combine(localAutodesk, "AutoCAD 2024", "R24.3", "GraphicsCache", "g.bin"), 40);
            Seed(Path.Combine(localAutodesk, "AutoCAD 2024", "R24.3", "settings.xml"), 10);
            Seed(Path.Combine(localAutodesk, "Empty", "Cache", "nothing.bin"), 0);
            try
            {
                var items = new DiskCleanupService().ScanCleanupItems(null);

                var temp = items.Single(i => i.Path == tempEntry);
                Assert.Equal(("临时文件", 150L, true), (temp.Category, temp.Size, temp.IsSelected));
                var installer = items.Single(i => i.Category == "Autodesk安装及下载缓存");
                Assert.Equal(("AutoCAD_2024", 300L), (installer.Name, installer.Size));
                var logs = items.Where(i => i.Category == "Autodesk日志及缓存").OrderBy(i => i.Size)
                    .Select(i => (i.Path, i.Size)).ToList();
                Assert.Equal(new[]
                {
                    (Path.Combine(localAutodesk, "Web Services", "Log"), 20L),
                    (Path.Combine(localAutodesk, "AutoCAD 2024", "R24.3", "GraphicsCache"), 40L)
                }, logs);
            }
            finally
            {
                Directory.Delete(tempEntry, true);
                Directory.Delete(@"C:\Autodesk", true);
                Directory.Delete(localAutodesk, true);
            }
        }

        [Fact]
        public void CleanSelectedItemsDeletesOnlySelectedAndReportsEach()
        {
            string root = @"C:\Autodesk";
            Seed(Path.Combine(root, "Keep", "k.bin"), 10);
            Seed(Path.Combine(root, "Old", "o.bin"), 10);
            Seed(Path.Combine(root, "setup.log"), 10);
            var items = new DiskCleanupService().ScanCleanupItems(null)
                .Where(i => i.Category == "Autodesk安装及下载缓存").OrderBy(i => i.Name).ToList();
            items.Single(i => i.Name == "Keep").IsSelected = false;
            // A file that cannot be deleted is reported as failed; the others are still cleaned.
            items.Add(new CleanupItem { Name = "locked", Path = "/proc/self/status", Size = 1, IsSelected = true });

            var reports = new List<(string, bool, string)>();
            var progress = new List<int>();
            new DiskCleanupService().CleanSelectedItems(items.Where(i => i.IsSelected).ToList(),
                p => progress.Add(p), (item, success, message) => reports.Add((item.Name, success, message)));

            Assert.Equal(new[] { ("Old", true, "已清理"), ("setup.log", true, "已清理"), ("locked", false, "清理失败，文件可能正在使用") }, reports);
            Assert.Equal(new[] { 33, 66, 100 }, progress);
            Assert.Equal(new[] { Path.Combine(root, "Keep") }, Directory.GetFileSystemEntries(root));
            Assert.True(File.Exists(Path.Combine(root, "Keep", "k.bin")));
            Directory.Delete(root, true);
        }

        [Fact]
        public void TickingACategoryAgainSelectsEachOfItsItems()
        {
            MainWindowTests.WithMainWindow(false, form =>
            {
                var items = new List<CleanupItem>();
                foreach (var (name, category) in new[] { ("a", "临时文件"), ("b", "临时文件"), ("c", "临时文件"), ("d", "Autodesk日志及缓存") })
                    items.Add(new CleanupItem { Name = name, Category = category, Path = name, Size = 512, IsSelected = true });
                typeof(Form1).GetField("_cleanupItems", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, items);
                typeof(Form1).GetMethod("PopulateCleanupItems", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, null);
                var temp = form.Get<Dictionary<string, CleanupCategoryGroupUi>>("_categoryGroupUis")["临时文件"].CheckBox;

                temp.Checked = false;
                Assert.Equal(new[] { "d" }, items.Where(i => i.IsSelected).Select(i => i.Name));
                temp.Checked = true;
                Assert.All(items, i => Assert.True(i.IsSelected));
                Assert.True(temp.Checked);
                Assert.Equal("已选择 4 项，共 2 KB", form.Get<Label>("labelDiskCleanupStats").Text);
            });
        }

        [Theory]
        [InlineData(1023L, "1023 B")]
        [InlineData(1536L, "1.5 KB")]
        [InlineData(5L * 1024 * 1024 * 1024, "5 GB")]
        public void FormatBytesPicksTheLargestUnit(long bytes, string expected)
        {
            var formatBytes = typeof(Form1).GetMethod("FormatBytes", BindingFlags.NonPublic | BindingFlags.Static);
            Assert.Equal(expected, formatBytes.Invoke(null, new object[] { bytes }));
        }
    }
}
