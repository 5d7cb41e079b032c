using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Microsoft.Win32;
using Norreren.Utils;
using Xunit;

namespace Norreren.Tests
{
    public class ErrorRepairTests
    {
        private readonly ErrorRepairService _service = new ErrorRepairService();
        private readonly List<string> _log = new List<string>();
        private static readonly RegistryKey Hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
        private static readonly string AppData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        private static readonly string LocalAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        private const string Policy = @"SOFTWARE\Policies\Microsoft\Windows\Installer";
        private const string Uninstall = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";

        public ErrorRepairTests()
        {
            Hklm.DeleteSubKeyTree(@"SOFTWARE\Autodesk\AutoCAD", false);
        }

        private void Run(Action<Action<string>, Action<int>> repair) => repair(_log.Add, p => Assert.InRange(p, 0, 100));

        private static void Set(RegistryKey root, string path, string name, object value, RegistryValueKind kind = RegistryValueKind.String)
        {
            using (var key = root.CreateSubKey(path))
                key.SetValue(name, value, value is string ? kind : value is int ? RegistryValueKind.DWord : RegistryValueKind.MultiString);
        }

        private static object Get(RegistryKey root, string path, string name)
        {
            using (var key = root.OpenSubKey(path))
                return key?.GetValue(name, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
        }

        private static bool KeyExists(string path)
        {
            using (var key = Hklm.OpenSubKey(path))
                return key != null;
        }

        private static string Touch(params string[] parts)
        {
            string path = Path.Combine(parts);
            string dir = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(dir))
                Directory.CreateDirectory(dir);
            File.WriteAllText(path, "x");
            return path;
        }

        private static void SeedCad(string release, string product, string location) =>
            Set(Hklm, $@"SOFTWARE\Autodesk\AutoCAD\{release}\{product}", "AcadLocation", location);

        /// <summary>A shortcut with only a LinkInfo block whose local base path is the target.</summary>
        private static void WriteShortcut(string path, string target)
        {
            byte[] t = Encoding.ASCII.GetBytes(target);
            var data = new byte[0x4C + 0x1C + t.Length + 2];
            BitConverter.GetBytes(0x4C).CopyTo(data, 0);
            BitConverter.GetBytes(0x2).CopyTo(data, 0x14);
            BitConverter.GetBytes(0x1C + t.Length + 2).CopyTo(data, 0x4C);
            BitConverter.GetBytes(0x1C).CopyTo(data, 0x4C + 4);
            BitConverter.GetBytes(0x1).CopyTo(data, 0x4C + 8);
            BitConverter.GetBytes(0x1C).CopyTo(data, 0x4C + 16);
            BitConverter.GetBytes(0x1C + t.Length + 1).CopyTo(data, 0x4C + 24);
            t.CopyTo(data, 0x4C + 0x1C);
            File.WriteAllBytes(path, data);
        }

        [Fact]
        public void GetInstalledCadVersions_ListsKnownReleasesWithAcadLocation()
        {
            SeedCad("R24.3", "ACAD-7101:804", @"C:\Program Files\Autodesk\AutoCAD 2024");
            SeedCad("R25.1", "ACAD-9101:409", @"C:\Program Files\Autodesk\AutoCAD 2026");
            Set(Hklm, @"SOFTWARE\Autodesk\AutoCAD\R24.3\ACAD-7101:409", "ProductName", "no install folder");
            SeedCad("R99.0", "ACAD-0000:804", @"C:\unknown");

            var versions = _service.GetInstalledCadVersions().OrderBy(v => v.Year).ToList();

            // The emulated registry keeps key names in lower case.
            Assert.Equal(new[] { "2024 R24.3 ACAD-7101:804", "2026 R25.1 ACAD-9101:409" },
                versions.Select(v => $"{v.Year} {v.RegistryVersion} {v.ProductId}".ToUpperInvariant()));
        }

        [Fact]
        public void RegistryRepairs_RemoveSeededPoliciesAndMarkers()
        {
            foreach (var name in new[] { "DisableMSI", "DisableUserInstalls", "DisablePatch", "TransformsSecure", "Logging" })
                Set(Hklm, Policy, name, 1);
            Set(Hklm, Policy, "AlwaysInstallElevated", 0);
            Set(Hklm, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\InProgress", "", "x");
            Set(Hklm, @"SYSTEM\CurrentControlSet\Control\Session Manager", "PendingFileRenameOperations", new[] { "a" });
            Set(Hklm, @"SOFTWARE\Microsoft\Windows\CurrentVersion\WindowsUpdate\Auto Update\RebootRequired", "x", 1);
            Set(Hklm, @"SOFTWARE\Policies\Microsoft\Edge\WebView2", "BrowserExecutableFolder", "x");
            Set(Hklm, @"SOFTWARE\WOW6432Node\Microsoft\EdgeUpdate\Clients\{F3017226-FE2A-4295-8BDF-00C3A9A7E4C5}", "pv", "120.0.2210.91");
            Set(Registry.CurrentUser, "Environment", "TEMP", @"Q:\gone");

            Run(_service.RemoveInstallerPolicies);          // 1625 / 1644
            Assert.Null(Get(Hklm, Policy, "DisableMSI"));
            Assert.Null(Get(Hklm, Policy, "TransformsSecure"));
            Assert.Equal(0, Get(Hklm, Policy, "AlwaysInstallElevated"));
            Run(_service.ClearInstallInProgress);           // 1618
            Assert.False(KeyExists(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\InProgress"));
            Run(_service.ClearPendingReboot);
            Assert.Null(Get(Hklm, @"SYSTEM\CurrentControlSet\Control\Session Manager", "PendingFileRenameOperations"));
            Assert.False(KeyExists(@"SOFTWARE\Microsoft\Windows\CurrentVersion\WindowsUpdate\Auto Update\RebootRequired"));
            Run(_service.FixWebView2);
            Assert.False(KeyExists(@"SOFTWARE\Policies\Microsoft\Edge\WebView2"));
            Assert.Contains(_log, l => l.Contains("120.0.2210.91"));
            Run(_service.ResetTempFolder);                  // 1622 / 1632
            Assert.Equal(@"%USERPROFILE%\AppData\Local\Temp", Get(Registry.CurrentUser, "Environment", "TEMP"));
            Assert.Equal(@"%USERPROFILE%\AppData\Local\Temp", Get(Registry.CurrentUser, "Environment", "TMP"));
            Assert.True(Directory.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), @"AppData\Local\Temp")));
            Assert.Null(Get(Hklm, Policy, "Logging"));
        }

        [Fact]
        public void ResetShellFolders_ResetsOnlyKnownFoldersOnMissingDrives()
        {
            const string shell = @"Software\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders";
            const string userShell = @"Software\Microsoft\Windows\CurrentVersion\Explorer\User Shell Folders";
            Directory.CreateDirectory(@"C:\");
            Set(Registry.CurrentUser, shell, "Personal", @"Q:\Docs");
            Set(Registry.CurrentUser, shell, "Desktop", @"C:\Users\me\Desktop");
            Set(Registry.CurrentUser, shell, "Custom", @"Q:\Other");
            Set(Registry.CurrentUser, userShell, "Personal", @"Q:\Docs", RegistryValueKind.ExpandString);

            Run(_service.ResetShellFolders);                // 1606 / 1327

            Assert.Equal(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Documents"), Get(Registry.CurrentUser, shell, "Personal"));
            Assert.Equal(@"%USERPROFILE%\Documents", Get(Registry.CurrentUser, userShell, "Personal"));
            Assert.Equal(@"C:\Users\me\Desktop", Get(Registry.CurrentUser, shell, "Desktop"));
            Assert.Equal(@"Q:\Other", Get(Registry.CurrentUser, shell, "Custom"));
        }

        [Fact]
        public void FileRepairs_EmptyTempAndRemoveCachesShortcutsAndAutoloads()
        {
            string temp = Path.GetFullPath("user-temp");
            Touch(temp, "sub", "a.tmp");
            Touch(temp, "b.tmp");
            Touch(@"C:\Windows\Temp", "c.tmp");
            Touch(@"C:\ProgramData\Autodesk\ODIS", "Install.db");
            Set(Hklm, @"SOFTWARE\Autodesk\ODIS", "x", 1);
            string oldTemp = Environment.GetEnvironmentVariable("TEMP");
            Environment.SetEnvironmentVariable("TEMP", temp);
            try { Run(_service.FixFatalInstallError); }     // 1603
            finally { Environment.SetEnvironmentVariable("TEMP", oldTemp); }
            Assert.True(Directory.Exists(temp));
            Assert.Empty(Directory.GetFileSystemEntries(temp));
            Assert.Empty(Directory.GetFileSystemEntries(@"C:\Windows\Temp"));
            Assert.False(Directory.Exists(@"C:\ProgramData\Autodesk\ODIS"));
            Assert.False(KeyExists(@"SOFTWARE\Autodesk\ODIS"));

            Touch(@"C:\Autodesk\webdeploy", "meta.xml");
            string desktop = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            Directory.CreateDirectory(desktop);
            string acad = Touch(@"C:\Program Files\Autodesk\AutoCAD 2024", "acad.exe");
            WriteShortcut(Path.Combine(desktop, "AutoCAD 2024.lnk"), acad);
            WriteShortcut(Path.Combine(desktop, "AutoCAD 2023.lnk"), Path.Combine(@"C:\Program Files\Autodesk\AutoCAD 2023", "acad.exe"));
            WriteShortcut(Path.Combine(desktop, "Other.lnk"), Path.Combine(@"C:\Program Files\Other", "other.exe"));
            Run(_service.FixSourceAndShortcuts);            // 1308 / 1909
            Assert.False(Directory.Exists(@"C:\Autodesk\webdeploy"));
            Assert.Equal(new[] { "AutoCAD 2024.lnk", "Other.lnk" }, Directory.GetFiles(desktop).Select(Path.GetFileName).OrderBy(n => n));

            SeedCad("R24.3", "ACAD-7101:804", @"C:\Program Files\Autodesk\AutoCAD 2024");
            string lsp = Touch(@"C:\Program Files\Autodesk\AutoCAD 2024", "Support", "acad.lsp");
            string fas = Touch(@"C:\Program Files\Autodesk\AutoCAD 2024", "Support", "acaddoc.fas");
            string own = Touch(@"C:\Program Files\Autodesk\AutoCAD 2024", "Support", "acad2024.lsp");
            Run(_service.RemoveLispAutoload);               // vl.crx
            Assert.False(File.Exists(lsp) || File.Exists(fas));
            Assert.True(File.Exists(own));
        }

        [Fact]
        public void ResetCadUserSettings_ResetsOnly2020To2026Releases()
        {
            SeedCad("R24.3", "ACAD-7101:804", @"C:\Program Files\Autodesk\AutoCAD 2024");
            SeedCad("R23.0", "ACAD-2001:804", @"C:\Program Files\Autodesk\AutoCAD 2019");
            Set(Registry.CurrentUser, @"SOFTWARE\Autodesk\AutoCAD\R24.3\ACAD-7101:804\Profiles", "x", 1);
            Set(Registry.CurrentUser, @"SOFTWARE\Autodesk\AutoCAD\R23.0\ACAD-2001:804\Profiles", "x", 1);
            Touch(AppData, @"Autodesk\AutoCAD 2024", "a.cuix");
            Touch(LocalAppData, @"Autodesk\AutoCAD 2024", "b.dat");
            Touch(AppData, @"Autodesk\AutoCAD 2019", "a.cuix");

            Run(_service.ResetCadUserSettings);

            using (var key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Autodesk\AutoCAD\R24.3\ACAD-7101:804")) Assert.Null(key);
            using (var key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Autodesk\AutoCAD\R23.0\ACAD-2001:804")) Assert.NotNull(key);
            Assert.False(Directory.Exists(Path.Combine(AppData, @"Autodesk\AutoCAD 2024")));
            Assert.False(Directory.Exists(Path.Combine(LocalAppData, @"Autodesk\AutoCAD 2024")));
            Assert.True(Directory.Exists(Path.Combine(AppData, @"Autodesk\AutoCAD 2019")));
        }

        [Fact]
        public void ComponentRemovals_DeleteSeededFoldersAndKeys()
        {
            Touch(@"C:\Program Files\Autodesk\Genuine Service", "GenuineService.exe");
            Touch(LocalAppData, @"Autodesk\Genuine Autodesk Service", "state.json");
            Set(Hklm, @"SYSTEM\CurrentControlSet\Services\GenuineService", "ImagePath", "x");
            Set(Hklm, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{0FC454BE-3FA9-40A2-B5F1-C15B3CE740AA}", "DisplayName", "Autodesk Genuine Service");
            Run(_service.RemoveGenuineService);
            Assert.False(Directory.Exists(@"C:\Program Files\Autodesk\Genuine Service"));
            Assert.False(Directory.Exists(Path.Combine(LocalAppData, @"Autodesk\Genuine Autodesk Service")));
            Assert.False(KeyExists(@"SYSTEM\CurrentControlSet\Services\GenuineService"));
            Assert.False(KeyExists(@"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{0FC454BE-3FA9-40A2-B5F1-C15B3CE740AA}"));

            Touch(@"C:\Users\Public\Desktop\A360 Desktop.lnk");
            Set(Hklm, Uninstall + "A360 Desktop 8.2.3.1800", "DisplayName", "A360 Desktop");
            Run(_service.RemoveA360Drive);
            Assert.False(File.Exists(@"C:\Users\Public\Desktop\A360 Desktop.lnk"));
            Assert.False(KeyExists(Uninstall + "A360 Desktop 8.2.3.1800"));

            string flex = Touch(@"C:\ProgramData\FLEXnet", "adskflex_00691b00_tsf.data");
            string otherVendor = Touch(@"C:\ProgramData\FLEXnet", "othervendor_tsf.data");
            Touch(@"C:\ProgramData\Autodesk\Adlm", "ProductInformation.pit");
            Run(_service.RemoveLicenseData2009To2021);
            Assert.False(File.Exists(flex));
            Assert.True(File.Exists(otherVendor));
            Assert.False(Directory.Exists(@"C:\ProgramData\Autodesk\Adlm"));

            Set(Hklm, @"SOFTWARE\Autodesk\AutoCAD\R17.0\ACAD-5001:804\AdLM", "Type", 1);
            Touch(@"C:\ProgramData\Autodesk\Software Licenses", "B4RN000.dat");
            Run(_service.RemoveLicenseData2004To2008);
            Assert.False(KeyExists(@"SOFTWARE\Autodesk\AutoCAD\R17.0\ACAD-5001:804\AdLM"));
            Assert.True(KeyExists(@"SOFTWARE\Autodesk\AutoCAD\R17.0\ACAD-5001:804"));
            Assert.False(Directory.Exists(@"C:\ProgramData\Autodesk\Software Licenses"));
        }

        [Fact]
        public void RemoveOrphanedRegistrations_RemovesAutodeskEntriesWhoseFolderIsGone()
        {
            const string code = "{28B89EEF-7101-0804-2102-CF3F3A09B77D}";
            const string packed = @"SOFTWARE\Classes\Installer\Products\FEE98B82101740801220FCF3A3907BD7";
            Set(Hklm, Uninstall + code, "Publisher", "Autodesk");
            Set(Hklm, Uninstall + code, "InstallLocation", @"C:\Program Files\Autodesk\AutoCAD 2024 removed");
            Set(Hklm, packed, "ProductName", "AutoCAD 2024");
            Directory.CreateDirectory(@"C:\Program Files\Autodesk\Revit 2024");
            Set(Hklm, Uninstall + "Revit 2024", "Publisher", "Autodesk, Inc.");
            Set(Hklm, Uninstall + "Revit 2024", "InstallLocation", @"C:\Program Files\Autodesk\Revit 2024");
            Set(Hklm, Uninstall + "Other", "Publisher", "Other");
            Set(Hklm, Uninstall + "Other", "InstallLocation", @"C:\Program Files\Other gone");

            Run(_service.RemoveOrphanedRegistrations);      // 1714

            Assert.False(KeyExists(Uninstall + code));
            Assert.False(KeyExists(packed));
            Assert.True(KeyExists(Uninstall + "Revit 2024"));
            Assert.True(KeyExists(Uninstall + "Other"));
        }

        [Fact]
        public void PermissionRepairs_VisitEachExistingFolderAndKey()
        {
            // Earlier tests may leave the repair's other folders behind; they would be visited too.
            foreach (string dir in new[] { @"C:\Program Files\Autodesk", @"C:\Program Files (x86)\Autodesk", @"C:\Program Files\Common Files\Autodesk Shared",
                @"C:\Program Files (x86)\Common Files\Autodesk Shared", Path.Combine(LocalAppData, "Autodesk") })
                if (Directory.Exists(dir)) Directory.Delete(dir, true);
            Directory.CreateDirectory(@"C:\ProgramData\Autodesk");
            Directory.CreateDirectory(Path.Combine(AppData, "Autodesk"));
            Run(FolderPermissionRepair.RepairAllAutodeskDirectories);   // 5
            Assert.Equal(new[] { @"C:\ProgramData\Autodesk", Path.Combine(AppData, "Autodesk") },
                _log.Where(l => l.Contains("正在修复权限")).Select(l => l.Substring(l.IndexOf('：') + 1)));

            Run(_service.GrantInstallerFolderAccess);       // 2503 / 2755
            Assert.True(Directory.Exists(@"C:\Windows\Installer"));
            Assert.Contains(_log, l => l.Contains(@"C:\Windows\Installer"));

            Set(Hklm, @"SOFTWARE\Autodesk\ODIS", "x", 1);
            Run(_service.GrantAutodeskRegistryAccess);      // 1402 / 1406
            Assert.Contains(_log, l => l.Contains(@"HKLM\SOFTWARE\Autodesk") && !l.Contains("不存在"));
        }

        [Fact]
        public void InstallCadFonts_AcceptsOnlyZipPackagesOfAtLeast100KB()
        {
            var service = new CadFontInstallService();
            Assert.Contains("未检测到已安装的 AutoCAD 版本", service.InstallCadFonts(null));

            SeedCad("R24.3", "ACAD-7101:804", @"C:\Program Files\Autodesk\AutoCAD 2024");
            string Package(string name, int size, bool zip)
            {
                var data = new byte[size];
                if (zip) { data[0] = 0x50; data[1] = 0x4B; data[2] = 3; data[3] = 4; }
                File.WriteAllBytes(name, data);
                return new Uri(Path.GetFullPath(name)).AbsoluteUri;
            }
            string small = Package("small.zip", 99 * 1024, true);
            string notZip = Package("big.bin", 200 * 1024, false);
            string valid = Package("fonts.zip", 100 * 1024, true);
            var fields = new[] { "_infoTxtFontPrimaryUrl", "_infoTxtFontFallbackUrl" }
                .Select(f => typeof(UpdateService).GetField(f, BindingFlags.NonPublic | BindingFlags.Static)).ToArray();
            string Install(string primary, string fallback)
            {
                fields[0].SetValue(null, primary);
                fields[1].SetValue(null, fallback);
                return service.InstallCadFonts(null);
            }
            try
            {
                Assert.Contains("下载的文件无效", Install(small, small));
                Assert.Contains("下载的文件无效", Install(notZip, notZip));
                // A bad primary package falls back; a valid one passes the checks and reaches extraction.
                Assert.DoesNotContain("下载字体包失败", Install(small, valid));
            }
            finally
            {
                fields[0].SetValue(null, null);
                fields[1].SetValue(null, null);
            }
        }
    }
}
