/*
 * Exercises the login and permission gate. A logged-out check refuses without sending any request.
 * An expired stored login is compared with the served network time and then cleared. A logged-in
 * check asks the service once and reuses the cached answer until ClearCache. A hosts file that
 * maps a service host is found and repaired. Login state and the permission cache are static, and
 * FakeService answers each call by its action while recording the requests it gets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace Norreren.Tests
{
    public class LoginTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so this constructor resets the static login
        /// state and permission cache before each one. Dispose resets them again afterwards.
        /// </summary>
        public LoginTests()
        {
            LoginService.ClearLoginState();
            PermissionService.ClearCache();
        }

        public void Dispose()
        {
            LoginService.ClearLoginState();
            PermissionService.ClearCache();
        }

        /// <summary>
        /// Stores a login the way SecureStorage keeps it (DPAPI for the current user). The test
        /// project does not reference System.Security, so ProtectedData is reached by reflection.
        /// </summary>
        private static void StoreLogin(string expireTime)
        {
            // The token t-1 is what the permission test later expects in its request. expireTime
            // is spliced in unescaped, so callers pass a plain "yyyy-MM-dd HH:mm:ss" text.
            byte[] json = Encoding.UTF8.GetBytes("{\"Username\":\"tester\",\"Token\":\"t-1\",\"ExpireTime\":\"" + expireTime + "\"}");
            // The assembly-qualified name is needed because Type.GetType with a bare name only
            // searches the calling assembly and mscorlib.
            var protect = Type.GetType("System.Security.Cryptography.ProtectedData, System.Security, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a").GetMethod("Protect");
            // Protect's third parameter is the DataProtectionScope enum, whose value 0 is
            // CurrentUser. It is built with Enum.ToObject because the enum type is only reachable
            // through reflection.
            var currentUser = Enum.ToObject(protect.GetParameters()[2].ParameterType, 0);
            // WriteAllBytes fails when the folder is missing, so the folder is created first.
            Directory.CreateDirectory(Path.GetDirectoryName(SecureStorage.LoginStatePath));
            // Null is passed as the optional entropy, and DPAPI only unprotects these bytes when
            // the same null entropy is given back.
            File.WriteAllBytes(SecureStorage.LoginStatePath, (byte[])protect.Invoke(null, new object[] { json, null, currentUser }));
        }

        [Fact]
        public void GateRefusesWhenLoggedOutWithoutAskingTheService()
        {
            // Every action answers "allowed", so a refusal can only come from the logged-out
            // check, and the empty Requests list shows that no call went out.
            using (var service = new FakeService(action => "{\"success\":true,\"allowed\":true}"))
            {
                string requireMsg;
                Assert.False(PermissionService.CheckPermission(out requireMsg));
                Assert.Contains("请先登录", requireMsg);
                Assert.Empty(service.Requests);
                Assert.Null(LoginService.GetLoggedInUsername());
            }

            // The error page's 错误5修复 stops at the same gate: its box, no repair started.
            var shown = new List<string>();
            // The timer ticks on the UI thread, so it also runs while a modal box keeps its own
            // message loop. Each tick records the title of every open form that is not the main
            // window and closes it, which lets the click return.
            using (var closer = new Timer { Interval = 50 })
            {
                closer.Tick += (s, e) =>
                {
                    // ToList takes a copy first, because closing a form changes
                    // Application.OpenForms while it is being enumerated.
                    foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => !(f is Form1)).ToList())
                    {
                        shown.Add(box.Text);
                        box.Close();
                    }
                };
                closer.Start();
                MainWindowTests.WithMainWindow(true, form =>
                {
                    // imageButton12 opens the error repair page: in LeftMenuButtonsShowTheirPages,
                    // index 2 maps imageButton12 to tabPageErrorRepair.
                    form.Get<ImageButton>("imageButton12").PerformClick();
                    form.Get<ErrorRepairButton>("btnFix5").PerformClick();
                    // Exactly one box must appear, titled 权限不足. A second box, or none at all,
                    // fails the equality.
                    Assert.Equal(new[] { "权限不足" }, shown);
                    Assert.DoesNotContain("错误5修复", form.Get<TextBox>("textBox1").Text);
                });
            }
        }

        [Fact]
        public void ExpiredStoredLoginIsFoundAgainstNetworkTimeAndCleared()
        {
            // 2020 lies before the served 2024 time, so the stored login counts as expired.
            StoreLogin("2020-01-01 00:00:00");
            // Only the beijingtime action gets a time; every other action gets an empty JSON
            // object.
            using (new FakeService(action => action == "beijingtime" ? "{\"success\":true,\"time\":\"2024-05-01 12:00:00\"}" : "{}"))
            {
                // Form1's start-up check: network time, then the stored expiry against it.
                Assert.True(LoginService.IsLoggedIn());
                // IsLoggedIn above stays true for the expired login. The expiry only shows once it
                // is compared with the network time, as the next lines do.
                DateTime? now = new LoginService().GetNetworkBeijingTime();
                Assert.Equal(new DateTime(2024, 5, 1, 12, 0, 0), now);
                // An expiry at or before the network time is what marks the login as expired.
                Assert.True(SecureStorage.ReadLoginState().ExpireTime.Value <= now.Value);

                // Clearing also empties the stored record: reading it back afterwards gives a null
                // ExpireTime instead of failing.
                LoginService.ClearLoginState();
                Assert.False(LoginService.IsLoggedIn());
                Assert.Null(SecureStorage.ReadLoginState().ExpireTime);
            }
        }

        [Fact]
        public void LoggedInPermissionComesFromTheServiceAndIsCachedUntilCleared()
        {
            // An expiry in 2099 keeps the login valid, so the check reaches the service.
            StoreLogin("2099-01-01 00:00:00");
            string requireMsg;
            using (var service = new FakeService(action => "{\"success\":true,\"allowed\":false,\"message\":\"已无使用时间，请充值后使用\"}"))
            {
                Assert.False(PermissionService.CheckPermission(out requireMsg));
                Assert.Equal("已无使用时间，请充值后使用", requireMsg);
                // The one recorded request carries the token that StoreLogin wrote.
                Assert.Contains("\"token\":\"t-1\"", service.Requests.Single().Value);

                // The second check is answered from the cache: it is still refused, and no new
                // request is recorded.
                Assert.False(PermissionService.CheckPermission(out requireMsg));
                Assert.Single(service.Requests);

                // A paid answer from the test's own service counts only after ClearCache.
                service.Answer = action => "{\"success\":true,\"allowed\":true}";
                // The check is still refused although the service now allows it, because the
                // cached refusal is used.
                Assert.False(PermissionService.CheckPermission(out requireMsg));
                PermissionService.ClearCache();
                Assert.True(PermissionService.CheckPermission(out requireMsg));
            }

            // A failed check refuses with a readable message.
            PermissionService.ClearCache();
            using (new FakeService(action => "not json"))
            {
                Assert.False(PermissionService.CheckPermission(out requireMsg));
                // An unparseable answer refuses with this fixed prefix rather than with any text
                // from the service.
                Assert.StartsWith("无法验证会员状态", requireMsg);
            }
        }

        [Fact]
        public void HostsMappingAServiceHostIsDetectedAndRemoved()
        {
            string path = LoginService.HostsFilePath;
            // HostsFilePath may be a bare file name whose directory part is empty, and
            // CreateDirectory throws on an empty path.
            if (Path.GetDirectoryName(path) != "") Directory.CreateDirectory(Path.GetDirectoryName(path));
            // The first line is a commented-out mapping and must be ignored. The third maps a
            // service host written in mixed case, after another host and before a trailing
            // comment, and it alone counts as tampering.
            File.WriteAllLines(path, new[]
            {
                "# 127.0.0.1 www.toolbox-service.example",
                "127.0.0.1 localhost",
                "10.0.0.1\tother.example WWW.Update-Server.example  # redirected"
            });
            try
            {
                Assert.True(LoginService.IsHostsFileTampered());

                var steps = new List<int>();
                // The callback records every reported percent, and the last one must be 100.
                HostsFixResult result = HostsRepairProgressForm.RepairHostsFile((percent, status) => steps.Add(percent));

                Assert.True(result.Success);
                // The message reports one removed entry ("1 条").
                Assert.Contains("1 条", result.Message);
                Assert.Equal(100, steps.Last());
                // Only the offending line is dropped; the remaining lines keep their order and
                // text.
                Assert.Equal(new[] { "# 127.0.0.1 www.toolbox-service.example", "127.0.0.1 localhost" }, File.ReadAllLines(path));
                Assert.False(LoginService.IsHostsFileTampered());
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
