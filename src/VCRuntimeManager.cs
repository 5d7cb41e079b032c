/*
 * Holds a fixed table of Visual C++ redistributables, x86 and x64 for each year, and turns it into
 * VCRuntimeInfo objects. DownloadRuntime saves one entry's installer to a temp folder, preferring
 * a server-configured URL. InstallRuntime runs that installer and maps its exit code to success or
 * failure. RepairInstallerRegistry removes the Windows Installer in-progress key and re-registers
 * msiexec. Every process launch goes through RunAndWait, which blocks the calling thread until the
 * child exits.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using Microsoft.Win32;

namespace Norreren
{
    /// <summary>
    /// VC++ 运行库目录、下载与安装
    /// </summary>
    public static class VCRuntimeManager
    {
        /// <summary>
        /// Prefixes for the rows' registry keys: the native uninstall list and its WOW6432Node
        /// 32-bit view.
        /// </summary>
        private const string UninstallKey = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\";
        private const string UninstallKey32 = "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\";

        // 2005–2013 为各版本最终的安全更新版，产品代码固定；2015-2022 的产品代码随小版本变化，
        // 所以注册表键只给出运行库键（无产品代码），按显示名称检测，也不校验版本号
        // 年份, 架构, 版本, 注册表键, 下载地址, 静默安装参数, DLL文件
        private static readonly string[][] Catalogue =
        {
            new[] { "2005", "x86", "8.0.61001", UninstallKey32 + "{710F4C1C-CC18-4C49-8CBF-51240C89A1A2}", "https://download.microsoft.com/download/8/B/4/8B42259F-5D70-43F4-AC2E-4B208FD8D66A/vcredist_x86.EXE", "/q", "msvcr80.dll,msvcp80.dll,mfc80.dll" },
            new[] { "2005", "x64", "8.0.61000", UninstallKey + "{AD8A2FA1-06E7-4B0D-927D-6E54B3D31028}", "https://download.microsoft.com/download/8/B/4/8B42259F-5D70-43F4-AC2E-4B208FD8D66A/vcredist_x64.EXE", "/q", "msvcr80.dll,msvcp80.dll,mfc80.dll" },
            new[] { "2008", "x86", "9.0.30729.6161", UninstallKey32 + "{9BE518E6-ECC6-35A9-88E4-87755C07200F}", "https://download.microsoft.com/download/5/D/8/5D8C65CB-C849-4025-8E95-C3966CAFD8AE/vcredist_x86.exe", "/q", "msvcr90.dll,msvcp90.dll,mfc90.dll" },
            new[] { "2008", "x64", "9.0.30729.6161", UninstallKey + "{5FCE6D76-F5DC-37AB-B2B8-22AB8CEDB1D4}", "https://download.microsoft.com/download/5/D/8/5D8C65CB-C849-4025-8E95-C3966CAFD8AE/vcredist_x64.exe", "/q", "msvcr90.dll,msvcp90.dll,mfc90.dll" },
            new[] { "2010", "x86", "10.0.40219", UninstallKey32 + "{F0C3E5D1-1ADE-321E-8167-68EF0DE699A5}", "https://download.microsoft.com/download/1/6/5/165255E7-1014-4D0A-B094-B6A430A6BFFC/vcredist_x86.exe", "/q /norestart", "msvcr100.dll,msvcp100.dll,mfc100.dll" },
            new[] { "2010", "x64", "10.0.40219", UninstallKey + "{1D8E6291-B0D5-35EC-8441-6616F567A0F7}", "https://download.microsoft.com/download/1/6/5/165255E7-1014-4D0A-B094-B6A430A6BFFC/vcredist_x64.exe", "/q /norestart", "msvcr100.dll,msvcp100.dll,mfc100.dll" },
            new[] { "2012", "x86", "11.0.61030", UninstallKey32 + "{33d1fd90-4274-48a1-9bc1-97e33d9c2d6f}", "https://download.microsoft.com/download/1/6/B/16B06F60-3B20-4FF2-B699-5E9B7962F9AE/VSU_4/vcredist_x86.exe", "/install /quiet /norestart", "msvcr110.dll,msvcp110.dll,mfc110.dll" },
            new[] { "2012", "x64", "11.0.61030", UninstallKey32 + "{ca67548a-5ebe-413a-b50c-4b9ceb6d66c6}", "https://download.microsoft.com/download/1/6/B/16B06F60-3B20-4FF2-B699-5E9B7962F9AE/VSU_4/vcredist_x64.exe", "/install /quiet /norestart", "msvcr110.dll,msvcp110.dll,mfc110.dll" },
            new[] { "2013", "x86", "12.0.40664", UninstallKey32 + "{9dff3540-fc85-4ed5-ac84-9e3c7fd8bece}", "https://aka.ms/highdpimfc2013x86enu", "/install /quiet /norestart", "msvcr120.dll,msvcp120.dll,mfc120.dll" },
            new[] { "2013", "x64", "12.0.40664", UninstallKey32 + "{042d26ef-3dbe-4c25-95d3-4c1b11b235a7}", "https://aka.ms/highdpimfc2013x64enu", "/install /quiet /norestart", "msvcr120.dll,msvcp120.dll,mfc120.dll" },
            new[] { "2015-2022", "x86", "14.40.33810", "SOFTWARE\\WOW6432Node\\Microsoft\\VisualStudio\\14.0\\VC\\Runtimes\\x86", "https://aka.ms/vs/17/release/vc_redist.x86.exe", "/install /quiet /norestart", "vcruntime140.dll,msvcp140.dll" },
            new[] { "2015-2022", "x64", "14.40.33810", "SOFTWARE\\Microsoft\\VisualStudio\\14.0\\VC\\Runtimes\\x64", "https://aka.ms/vs/17/release/vc_redist.x64.exe", "/install /quiet /norestart", "vcruntime140.dll,vcruntime140_1.dll,msvcp140.dll" }
        };

        /// <summary>
        /// 所有VC++运行库（每个年份 x86 与 x64 各一项）
        /// </summary>
        public static List<VCRuntimeInfo> GetAllRuntimes()
        {
            // Reads each row by position, so every row must keep all seven columns in the
            // documented order. For example, "2015-2022"/"x64" yields the name "Visual C++
            // 2015-2022 (x64)" and the config key "vcredist_2015_2022_x64_download_url", with an
            // empty RegistryValue. The DLL list is split on bare commas, with no trimming.
            return Catalogue.Select(row => new VCRuntimeInfo
            {
                Name = $"Visual C++ {row[0]} ({row[1]})",
                Version = row[2],
                Architecture = row[1],
                DownloadUrl = row[4],
                DownloadConfigKey = $"vcredist_{row[0].Replace('-', '_')}_{row[1]}_download_url",
                InstallArgs = row[5],
                RegistryKey = row[3],
                RegistryValue = row[0] == "2015-2022" ? "" : "DisplayVersion",
                DllFiles = row[6].Split(',')
            }).ToList();
        }

        /// <summary>
        /// 下载运行库安装包，返回本地文件路径；失败返回 null
        /// </summary>
        public static string DownloadRuntime(VCRuntimeInfo runtime, Action<int> progress)
        {
            // Stays null if the failure happens before the path is built, and that null is what
            // the catch then passes to DeleteFile.
            string filePath = null;
            try
            {
                // 服务器配置的下载地址优先，未配置时使用微软官方地址
                string url = DownloadConfigService.Get(runtime.DownloadConfigKey, runtime.DownloadUrl);
                // The extension comes only from the URL's path, with the query ignored. Anything
                // other than ".msi" (case-insensitive) is saved as ".exe", which later decides
                // whether InstallRuntime goes through msiexec. A relative or malformed URL makes
                // new Uri throw, and the method returns null.
                string extension = string.Equals(Path.GetExtension(new Uri(url).AbsolutePath), ".msi", StringComparison.OrdinalIgnoreCase) ? ".msi" : ".exe";
                // The name comes from the config key, so each runtime has one fixed temp file that
                // a later download overwrites.
                filePath = Path.Combine(Path.GetTempPath(), "Norreren_VCRuntime", runtime.DownloadConfigKey + extension);
                Directory.CreateDirectory(Path.GetDirectoryName(filePath));

                if (url.StartsWith("https://"))
                    LoginService.SetTlsProtocol();

                var request = (HttpWebRequest)WebRequest.Create(url);
                using (var response = request.GetResponse())
                using (var input = response.GetResponseStream())
                using (var output = File.Create(filePath))
                {
                    // ContentLength is -1 when the server sends no length, and then no progress is
                    // reported. Otherwise the percentage is computed in long arithmetic, so 40960
                    // bytes received of 81920 reports 50.
                    long total = response.ContentLength;
                    long received = 0;
                    byte[] buffer = new byte[81920];
                    int read;
                    while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        output.Write(buffer, 0, read);
                        received += read;
                        if (total > 0 && progress != null)
                            progress((int)(received * 100 / total));
                    }
                }
                // The path is returned only after the using blocks have closed the output file.
                return filePath;
            }
            catch (Exception)
            {
                // 下载失败，删除不完整的文件
                DeleteFile(filePath);
                return null;
            }
        }

        /// <summary>
        /// 安装运行库：.exe 直接运行（静默时带 InstallArgs），.msi 通过 msiexec 安装；按退出代码判断是否成功
        /// </summary>
        public static bool InstallRuntime(string path, VCRuntimeInfo runtime, bool silent, Action<string> log)
        {
            try
            {
                string fileName = path;
                // A non-silent .exe runs with no arguments, so its own interface is shown.
                string arguments = silent ? runtime.InstallArgs : "";
                if (string.Equals(Path.GetExtension(path), ".msi", StringComparison.OrdinalIgnoreCase))
                {
                    fileName = "msiexec.exe";
                    // For .msi files InstallArgs is ignored; the path is quoted, and silent mode
                    // adds msiexec's own "/qn /norestart".
                    arguments = $"/i \"{path}\"" + (silent ? " /qn /norestart" : "");
                }

                if (log != null)
                    log($"运行安装程序: {fileName} {arguments}");

                int exitCode = RunAndWait(fileName, arguments);

                if (log != null)
                    log($"安装程序退出代码: {exitCode}");

                // 0 成功；1641/3010 成功但需要重启；1638 已安装相同或更高版本
                return exitCode == 0 || exitCode == 1641 || exitCode == 3010 || exitCode == 1638;
            }
            catch (Exception ex)
            {
                if (log != null)
                    log($"启动安装程序失败: {ex.Message}");
                // Any exception, such as a file that cannot be started, is logged and reported as
                // failure rather than thrown.
                return false;
            }
        }

        /// <summary>
        /// 修复Windows Installer注册表：清除中断的安装留下的标记，并重新注册Windows Installer
        /// </summary>
        public static void RepairInstallerRegistry(Action<string> log)
        {
            // 残留的 InProgress 键会让之后的安装报错 1618（另一个安装正在进行）
            DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\InProgress");
            if (log != null)
                log("已清除残留的 Installer\\InProgress 标记");

            // Unregister runs before regserver. Each runs even if the previous one threw, and exit
            // codes are only logged, never treated as failure.
            foreach (string arguments in new[] { "/unregister", "/regserver" })
            {
                try
                {
                    int exitCode = RunAndWait("msiexec.exe", arguments);
                    if (log != null)
                        log($"msiexec {arguments} 完成，退出代码: {exitCode}");
                }
                catch (Exception ex)
                {
                    if (log != null)
                        log($"msiexec {arguments} 执行失败: {ex.Message}");
                }
            }
        }

        private static int RunAndWait(string fileName, string arguments)
        {
            // No shell and no console window are used, so the child runs hidden and Process.Start
            // receives the file name directly.
            var startInfo = new ProcessStartInfo(fileName, arguments)
            {
                UseShellExecute = false,
                CreateNoWindow = true
            };
            using (var process = Process.Start(startInfo))
            {
                // Waits with no timeout, so a hung installer blocks the caller indefinitely.
                process.WaitForExit();
                return process.ExitCode;
            }
        }
    }
}
