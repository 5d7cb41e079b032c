/*
 * Checks runtime detection and repair. The detection test seeds the registry key of one VC runtime
 * taken from VCRuntimeManager's list, then expects only that entry to be marked installed among
 * twelve distinct names. The repair test routes downloads through an unreachable proxy so network
 * lookups fail quickly. It then walks three error paths: an unsupported type, a missing installer,
 * and a local installer that cannot run.
 */
using System.IO;
using System.Linq;
using System.Net;
using Microsoft.Win32;
using Xunit;
using static Norreren.RuntimeRepairService;

namespace Norreren.Tests
{
    public class RuntimeRepairTests
    {
        [Fact]
        public void DetectionMarksSeededRuntimeInstalledAndOthersMissing()
        {
            // The key path comes from the manager's own list, so the seeded key is exactly the one
            // detection reads.
            var seeded = VCRuntimeManager.GetAllRuntimes().Single(r => r.Name == "Visual C++ 2010 (x64)");
            using (var key = Registry.LocalMachine.CreateSubKey(seeded.RegistryKey))
            {
                key.SetValue("DisplayName", "Microsoft Visual C++ 2010  x64 Redistributable - 10.0.40219");
                key.SetValue("DisplayVersion", "10.0.40219");
                key.SetValue("UninstallString", "MsiExec.exe /X{1D8E6291-B0D5-35EC-8441-6616F567A0F7}");
            }
            try
            {
                var vc = new RuntimeRepairService().DetectAllRuntimes().Where(i => i.Type == RuntimeType.VCRedist).ToList();

                // Twelve distinct runtime names are expected, the seeded one included.
                Assert.Equal(12, vc.Select(i => i.Name).Distinct().Count());
                Assert.True(vc.Single(i => i.Name == seeded.Name).IsInstalled);
                // 同年份的 x86 与其他年份都不能被这条记录匹配
                Assert.All(vc.Where(i => i.Name != seeded.Name), i => Assert.Equal("未安装", i.Status));
            }
            finally
            {
                // Passing false keeps the delete from throwing when the key is already gone.
                Registry.LocalMachine.DeleteSubKeyTree(seeded.RegistryKey, false);
            }
        }

        [Fact]
        public void RepairOfUnknownAndMissingItemsTakesErrorPaths()
        {
            var service = new RuntimeRepairService();
            // Kept so the finally can restore the process-wide default proxy.
            var proxy = WebRequest.DefaultWebProxy;
            // 下载经过不可达的代理，立即失败而不访问网络
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:9");
            try
            {
                var unknown = service.RepairRuntime(new RuntimeItem { Name = "Windows Update", Type = RuntimeType.WindowsUpdate });
                Assert.Equal("不支持的运行库类型", unknown.Message);

                // 另一年份的安装包不被当作 2013 的安装包
                Directory.CreateDirectory("Installer");
                File.WriteAllBytes(Path.Combine("Installer", "vcredist_x86_2010.exe"), new byte[2 * 1024 * 1024]);
                var missing = new RuntimeItem { Name = "Visual C++ 2013 (x86)", Type = RuntimeType.VCRedist, IsInstalled = false };
                Assert.Equal("未找到安装包（本地和网络都未找到）", service.RepairRuntime(missing).Message);

                // Windows\Installer 中的本地安装包被找到，但安装程序在这里无法启动
                File.WriteAllBytes(Path.Combine("Installer", "vcredist_x86.exe"), new byte[2 * 1024 * 1024]);
                // The same item now finds the generically named file, so this failure comes from
                // the install step, not from the search.
                var result = service.RepairRuntime(missing);
                Assert.False(result.Success);
                Assert.Equal("安装失败，请检查日志", result.Message);
            }
            finally
            {
                WebRequest.DefaultWebProxy = proxy;
                // Installer is a relative folder under the working directory, which all tests
                // share.
                if (Directory.Exists("Installer")) Directory.Delete("Installer", true);
            }
        }
    }
}
