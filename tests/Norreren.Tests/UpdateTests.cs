using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Xunit;

namespace Norreren.Tests
{
    public class UpdateTests
    {
        /// <summary>
        /// Answers every proxied request whose URL contains a route key with that body; CONNECT (https)
        /// gets 405, so the code's http fallback is what is answered, as with the stand-in server.
        /// </summary>
        private sealed class CannedProxy : IDisposable
        {
            private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
            private readonly IWebProxy _previous = WebRequest.DefaultWebProxy;

            public CannedProxy(Dictionary<string, byte[]> routes)
            {
                _listener.Start();
                WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)_listener.LocalEndpoint).Port);
                new Thread(() =>
                {
                    try
                    {
                        while (true)
                        {
                            using (TcpClient client = _listener.AcceptTcpClient())
                            using (NetworkStream stream = client.GetStream())
                            {
                                var reader = new StreamReader(stream, Encoding.ASCII);
                                string request = reader.ReadLine() ?? "";
                                while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                                byte[] body = request.StartsWith("CONNECT") ? null : routes.Where(r => request.Contains(r.Key)).Select(r => r.Value).FirstOrDefault();
                                string head = (body == null ? "HTTP/1.1 405 No" : "HTTP/1.1 200 OK") + "\r\nConnection: close\r\nContent-Length: " + (body?.Length ?? 0) + "\r\n\r\n";
                                stream.Write(Encoding.ASCII.GetBytes(head), 0, head.Length);
                                if (body != null) stream.Write(body, 0, body.Length);
                            }
                        }
                    }
                    catch (SocketException) { }
                    catch (ObjectDisposedException) { }
                }) { IsBackground = true }.Start();
            }

            public void Dispose()
            {
                _listener.Stop();
                WebRequest.DefaultWebProxy = _previous;
            }
        }

        private static byte[] Utf8(string text) => Encoding.UTF8.GetBytes(text);

        [Fact]
        public void CheckUpdateParsesSettingApiJson()
        {
            var routes = new Dictionary<string, byte[]>
            {
                ["action=updateinfo"] = Utf8("{\"success\":true,\"version\":\"2.1.0\",\"url\":\"http://www.update-server.example/download/p.zip\",\"size\":20480,\"md5\":\"abc\",\"force\":1,\"log\":\"第一行\\n第二行\"}")
            };
            using (new CannedProxy(routes))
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
            var routes = new Dictionary<string, byte[]>
            {
                ["action=updateinfo"] = Utf8("{\"success\":false}"),
                ["/download/info.txt"] = Utf8("version=2.0.0\r\nurl=http://www.update-server.example/download/p.zip\r\nmd5=ff\r\nforce=true\r\n" +
                    "log=新功能\r\n修复问题\r\nfont_download_primary_url=http://fonts.example/f.zip\r\n")
            };
            using (new CannedProxy(routes))
            {
                VersionInfo info = UpdateService.CheckUpdate(null);
                Assert.Equal("2.0.0", info.Version);
                Assert.True(info.ForceUpdate);
                Assert.Equal(new[] { "新功能", "修复问题" }, info.UpdateLog.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));
                Assert.Equal("http://fonts.example/f.zip", UpdateService.GetFontDownloadPrimaryUrl());
            }

            // No server at all: the check fails (the callers' "检查更新失败").
            using (new CannedProxy(new Dictionary<string, byte[]>()))
                Assert.Null(UpdateService.CheckUpdate(null));
        }

        [Fact]
        public void IsNewerVersionComparesNumerically()
        {
            Assert.True(UpdateService.IsNewerVersion("1.2.10", "1.2.9"));
            Assert.False(UpdateService.IsNewerVersion("1.2.9", "1.2.10"));
            Assert.False(UpdateService.IsNewerVersion("1.0.0", "1.0.0"));
            Assert.False(UpdateService.IsNewerVersion("最新", "1.0.0"));
        }

        [Fact]
        public void DownloadWithWrongHashIsRejectedAndDeleted()
        {
            byte[] package = new byte[20000];
            new Random(6).NextBytes(package);
            string sha256;
            using (var sha = SHA256.Create())
                sha256 = BitConverter.ToString(sha.ComputeHash(package)).Replace("-", "").ToLowerInvariant();

            using (new CannedProxy(new Dictionary<string, byte[]> { ["/download/p.zip"] = package }))
            {
                var info = new VersionInfo { Version = "3.0.0", DownloadUrl = "http://www.update-server.example/download/p.zip", FileHash = "0123456789abcdef0123456789abcdef" };
                Assert.False(UpdateService.DownloadUpdate(info, null, null));
                Assert.False(File.Exists(UpdaterResourceHelper.GetUpdatePackagePath("3.0.0")));

                info.FileHash = sha256;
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
            File.Copy(updater, target);
            File.WriteAllText(Path.Combine(dir, "更新说明.txt"), "old");
            File.WriteAllText(Path.Combine(dir, "keep.txt"), "keep");
            // the stand-in server's update package
            string zip = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                "../../../../../stubs/server/data/www.update-server.example/download/Norreren_Update.zip"));

            int exitedPid;
            using (Process done = Process.Start("true")) { exitedPid = done.Id; done.WaitForExit(); }
            var psi = new ProcessStartInfo(updater, $"--target \"{target}\" --source \"{zip}\" --pid {exitedPid}") { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process process = Process.Start(psi))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Assert.True(process.ExitCode == 0, output);
            }

            Assert.StartsWith("本次更新", File.ReadAllText(Path.Combine(dir, "更新说明.txt")));
            Assert.True(File.Exists(Path.Combine(dir, "pic", "kefubg02.png")));
            Assert.Equal("keep", File.ReadAllText(Path.Combine(dir, "keep.txt")));
        }
    }
}
