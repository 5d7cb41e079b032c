/*
 * Checks the update path against FakeService answers. It covers parsing the update API's JSON and
 * falling back to the info.txt key=value file when the API says no. It also covers comparing
 * versions numerically, checking a downloaded package's hash, and running the separate updater
 * process that unpacks a package over a target folder. The service lambdas return null for every
 * action or path a test does not serve.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using Xunit;

namespace Norreren.Tests
{
    public class UpdateTests
    {
        [Fact]
        public void CheckUpdateParsesSettingApiJson()
        {
            // force arrives as the number 1 and reads as true; the escaped \n in log becomes a
            // real line break.
            using (new FakeService(action => action == "updateinfo" ? "{\"success\":true,\"version\":\"2.1.0\",\"url\":\"http://www.update-server.example/download/p.zip\",\"size\":20480,\"md5\":\"abc\",\"force\":1,\"log\":\"第一行\\n第二行\"}" : null))
            {
                VersionInfo info = UpdateService.CheckUpdate(null);
                Assert.Equal("2.1.0", info.Version);
                Assert.Equal("http://www.update-server.example/download/p.zip", info.DownloadUrl);
                Assert.Equal(20480, info.FileSize);
                Assert.Equal("abc", info.FileHash);
                Assert.True(info.ForceUpdate);
                Assert.Equal("第一行\n第二行", info.UpdateLog);
            }
        }

        [Fact]
        public void CheckUpdateFallsBackToInfoTxtWhenTheApiSaysNo()
        {
            // The line after log= has no equals sign, yet the test expects it in UpdateLog, and
            // the font_download_primary_url line after it is still read as its own key.
            using (new FakeService(action => action == "updateinfo" ? "{\"success\":false}"
                : action == "/download/info.txt" ? "version=2.0.0\r\nurl=http://www.update-server.example/download/p.zip\r\nmd5=ff\r\nforce=true\r\n" +
                    "log=新功能\r\n修复问题\r\nfont_download_primary_url=http://fonts.example/f.zip\r\n" : null))
            {
                VersionInfo info = UpdateService.CheckUpdate(null);
                Assert.Equal("2.0.0", info.Version);
                Assert.True(info.ForceUpdate);
                Assert.Equal(new[] { "新功能", "修复问题" }, info.UpdateLog.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));
                // The font URL from the same file is kept and read back separately.
                Assert.Equal("http://fonts.example/f.zip", UpdateService.GetFontDownloadPrimaryUrl());
            }

            // No server at all: the check fails (the callers' "检查更新失败").
            using (new FakeService(action => null))
                Assert.Null(UpdateService.CheckUpdate(null));
        }

        [Fact]
        public void IsNewerVersionComparesNumerically()
        {
            // Parts compare as numbers: 10 > 9 makes 1.2.10 newer, where an ordinal string
            // comparison would rank "1.2.10" before "1.2.9".
            Assert.True(UpdateService.IsNewerVersion("1.2.10", "1.2.9"));
            Assert.False(UpdateService.IsNewerVersion("1.2.9", "1.2.10"));
            Assert.False(UpdateService.IsNewerVersion("1.0.0", "1.0.0"));
            // A non-numeric version counts as not newer.
            Assert.False(UpdateService.IsNewerVersion("最新", "1.0.0"));
        }

        [Fact]
        public void DownloadWithWrongHashIsRejectedAndDeleted()
        {
            byte[] package = new byte[20000];
            // A fixed seed gives the same package bytes on every run.
            new Random(6).NextBytes(package);
            string sha256;
            using (var sha = SHA256.Create())
                sha256 = BitConverter.ToString(sha.ComputeHash(package)).Replace("-", "").ToLowerInvariant();

            using (new FakeService(action => action == "/download/p.zip" ? package : null))
            {
                // This hash does not match the package, so the download is refused.
                var info = new VersionInfo { Version = "3.0.0", DownloadUrl = "http://www.update-server.example/download/p.zip", FileHash = "0123456789abcdef0123456789abcdef" };
                Assert.False(UpdateService.DownloadUpdate(info, null, null));
                // The rejected file must not remain at the package path.
                Assert.False(File.Exists(UpdaterResourceHelper.GetUpdatePackagePath("3.0.0")));

                info.FileHash = sha256;
                // The lowercase hex SHA-256 of the package is accepted, and the saved file equals
                // the served bytes.
                Assert.True(UpdateService.DownloadUpdate(info, null, null));
                Assert.Equal(package, File.ReadAllBytes(UpdaterResourceHelper.GetUpdatePackagePath("3.0.0")));
            }
        }

        [Fact]
        public void UpdaterReplacesTheTargetFolderFilesFromThePackage()
        {
            string updater = UpdaterResourceHelper.EnsureUpdaterExtracted(null);
            string dir = Path.Combine(Path.GetTempPath(), "upd" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // The updater restarts the target; a copy of itself started without arguments just exits.
            string target = Path.Combine(dir, "App.exe");
            // The copy serves as the target that the updater restarts.
            File.Copy(updater, target);
            // The test expects 更新说明.txt to be overwritten from the package and keep.txt to be left
            // alone.
            File.WriteAllText(Path.Combine(dir, "更新说明.txt"), "old");
            File.WriteAllText(Path.Combine(dir, "keep.txt"), "keep");
            // the stand-in server's update package
            string zip = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                "../../../../../stubs/server/data/www.update-server.example/download/Norreren_Update.zip"));

            int exitedPid;
            // Starts a process that exits at once and waits for it, so its PID names a process
            // that is gone and the updater's wait returns straight away.
            using (Process done = Process.Start("true")) { exitedPid = done.Id; done.WaitForExit(); }
            // The paths are quoted in case they contain spaces. Output is redirected so that a
            // failure shows the updater's own messages in the assertion.
            var psi = new ProcessStartInfo(updater, $"--target \"{target}\" --source \"{zip}\" --pid {exitedPid}") { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process process = Process.Start(psi))
            {
                // Reading all output before WaitForExit avoids a stall when the pipe buffer fills.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Assert.True(process.ExitCode == 0, output);
            }

            Assert.StartsWith("本次更新", File.ReadAllText(Path.Combine(dir, "更新说明.txt")));
            // The package also creates a nested pic folder that did not exist before.
            Assert.True(File.Exists(Path.Combine(dir, "pic", "kefubg02.png")));
            Assert.Equal("keep", File.ReadAllText(Path.Combine(dir, "keep.txt")));
        }
    }
}
