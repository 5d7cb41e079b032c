global using static Norreren.CleanerHelpers;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.Principal;
using System.ServiceProcess;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Norreren
{
    /// <summary>
    /// 各清理器共用的注册表、文件、进程与服务操作（全项目以 using static 引入）
    /// </summary>
    internal static class CleanerHelpers
    {
        /// <summary>
        /// Returns null when the key is absent, the value is absent, the value is not a string, or
        /// reading throws. Only the exception case is logged.
        /// </summary>
        internal static string GetRegistryValue(RegistryHive hive, string path, string valueName, LogMessageDelegate logMessage)
        {
            try
            {
                // The 64-bit view is forced so that a 32-bit build still reads the non-redirected
                // keys.
                using (var key = RegistryKey.OpenBaseKey(hive, RegistryView.Registry64).OpenSubKey(path))
                {
                    if (key != null)
                    {
                        // A non-string value such as a DWORD fails the cast and yields null rather
                        // than throwing.
                        return key.GetValue(valueName) as string;
                    }
                }
            }
            catch (Exception ex)
            {
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 读取注册表失败: {ex.Message}");
            }
            return null;
        }

        /// <summary>
        /// Trailing separators are stripped before the comparison. "C:\" becomes "C:", whose root
        /// is "C:", so it returns true. "C:\Windows" has root "C:\", so it returns false. Null or
        /// empty returns false.
        /// </summary>
        internal static bool IsRootDirectory(string path)
        {
            if (string.IsNullOrEmpty(path))
                return false;

            path = path.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            return path == Path.GetPathRoot(path);
        }

        /// <summary>
        /// Deletion is recursive. Null or empty paths are skipped, and any failure such as a locked
        /// file or missing folder is ignored.
        /// </summary>
        internal static void DeleteDirectory(string path)
        {
            if (string.IsNullOrEmpty(path))
                return;

            try
            {
                Directory.Delete(path, true);
            }
            catch (Exception)
            {
                // 忽略删除失败的错误
            }
        }

        internal static void DeleteFile(string path)
        {
            if (string.IsNullOrEmpty(path))
                return;

            try
            {
                // File.Delete does not throw when the file is absent. Other errors are ignored.
                File.Delete(path);
            }
            catch (Exception)
            {
                // 忽略删除失败的错误
            }
        }

        internal static void DeleteRegistryKey(RegistryHive hive, string subKey)
        {
            try
            {
                using (var rootKey = RegistryKey.OpenBaseKey(hive, RegistryView.Registry64))
                {
                    // throwOnMissingSubKey is false, so a key that does not exist is a silent
                    // no-op.
                    rootKey.DeleteSubKeyTree(subKey, false);
                }
            }
            catch (Exception)
            {
                // 忽略注册表删除失败的错误
            }
        }
        internal static void DeleteRegistryKey32(RegistryHive hive, string subKey)
        {
            try
            {
                using (var rootKey = RegistryKey.OpenBaseKey(hive, RegistryView.Registry32))
                {
                    rootKey.DeleteSubKeyTree(subKey, false);
                }
            }
            catch (Exception)
            {
                // 忽略注册表删除失败的错误
            }
        }

        internal static void KillProcess(string processName)
        {
            try
            {
                // GetProcessesByName expects the name without extension, so ".exe" is stripped
                // first.
                var processes = Process.GetProcessesByName(processName.Replace(".exe", ""));
                foreach (var process in processes)
                {
                    // Kill does not wait for the process to exit. Its files may stay locked for a
                    // moment afterwards.
                    process.Kill();
                }
            }
            catch
            {
                // 忽略无法终止的进程
            }
        }

        internal static void StopService(string serviceName)
        {
            try
            {
                using (var serviceController = new ServiceController(serviceName))
                {
                    // Only a running service is stopped. A service that is not installed throws
                    // here and is ignored.
                    if (serviceController.Status == ServiceControllerStatus.Running)
                    {
                        serviceController.Stop();
                        // Waits at most 10 seconds. A timeout throws and is swallowed, so
                        // execution continues with the service possibly still running.
                        serviceController.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(10));
                    }
                }
            }
            catch
            {
                // 忽略无法停止的服务
            }
        }

        internal static string GetCurrentUserSid()
        {
            try
            {
                return WindowsIdentity.GetCurrent().User.Value;
            }
            catch
            {
                // S-1-5-18 is the well-known LocalSystem SID.
                return "S-1-5-18"; // System SID as fallback
            }
        }

        internal static string GetCurrentUserName()
        {
            try
            {
                return Environment.UserName;
            }
            catch
            {
                // The fallback makes the profile path resolve to C:\Users\Public.
                return "Public";
            }
        }

        /// <summary>
        /// Clears the read-only attribute first, because File.Delete throws on read-only files. A
        /// missing file and any failure are both ignored.
        /// </summary>
        internal static void DeleteFileSafe(string path) {
            if (string.IsNullOrWhiteSpace(path)) return;
            if (!File.Exists(path)) return;
            try {
                File.SetAttributes(path, FileAttributes.Normal);
                File.Delete(path);
            } catch { }
        }

        /// <summary>
        /// 按各清理器单版本方法的步骤顺序清理一个版本：结束进程，读取并删除安装目录，再删除开始菜单、
        /// 桌面图标、文件关联、安装程序注册信息、安装位置注册表、用户配置与程序数据，每步一行日志，
        /// 进度 20 到 90（0、10 与 100 由调用的 Clean 报告）。安装目录在删除其所在注册表项之前读出。
        /// </summary>
        internal static void CleanRelease(ReleaseResidues residues, bool cleanSharedComponents, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage)
        {
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 本次清理版本号：{residues.Name}");
            foreach (string process in residues.Processes) KillProcess(process);

            foreach (var (key, valueName) in residues.InstallDirs)
            {
                string installDir = GetRegistryValue(RegistryHive.LocalMachine, key, valueName, logMessage);
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 1. 读取安装目录: {installDir ?? "未找到"}");
                // A root such as "C:\" is never passed on, so a bad registry value cannot wipe a drive.
                if (!string.IsNullOrEmpty(installDir) && !IsRootDirectory(installDir))
                {
                    DeleteDirectory(installDir);
                    logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 2. 已删除软件安装目录：{installDir}");
                }
                else logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 2. 安装目录未找到或为根目录，跳过删除");
            }
            updateProgress?.Invoke(20);

            RunStep(residues.StartMenu, DeleteDirectory, "3. 已清理开始菜单相关信息", 30, updateProgress, logMessage);
            RunStep(residues.Shortcuts, DeleteFile, "4. 已清理桌面软件关联图标", 40, updateProgress, logMessage);
            RunStep(residues.ProgIds, progId => DeleteRegistryKey(RegistryHive.ClassesRoot, progId), "5. 已清理文件打开方式关联残留", 50, updateProgress, logMessage);
            // A packed product code is registered twice: under Classes\Installer and under the
            // LocalSystem (S-1-5-18) UserData of per-machine installs.
            RunStep(residues.Products, code =>
            {
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\" + code);
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\" + code);
            }, "6. 已清理主程序注册表关联信息", 60, updateProgress, logMessage);
            foreach (string key in residues.UserKeys) DeleteRegistryKey(RegistryHive.CurrentUser, key);
            RunStep(residues.MachineKeys, key => DeleteRegistryKey(RegistryHive.LocalMachine, key), "7. 已清理软件安装位置注册表信息", 70, updateProgress, logMessage);
            // Only the profile of the user running the cleaner is reached; a folder whose Shell
            // Folders value is missing is skipped.
            RunStep(residues.UserDirs, dir =>
            {
                string root = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", dir.ShellFolder, logMessage);
                if (!string.IsNullOrEmpty(root)) DeleteDirectory(Path.Combine(root, dir.Path));
            }, "8. 已清理软件用户配置信息文件", 80, updateProgress, logMessage);
            foreach (string file in residues.DataFiles) DeleteFile(file);
            RunStep(residues.DataDirs, DeleteDirectory, "9. 已清理程序数据残留文件", 90, updateProgress, logMessage);

            if (cleanSharedComponents) CleanSharedAccessComponents(logMessage);
        }

        /// <summary>
        /// 删除一组项目；组内有项目时写一行完成日志，然后报告进度。
        /// </summary>
        private static void RunStep<T>(List<T> items, Action<T> remove, string doneText, int progress, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage)
        {
            foreach (T item in items) remove(item);
            if (items.Count > 0) logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] {doneText}");
            updateProgress?.Invoke(progress);
        }

        /// <summary>
        /// 各产品共用的 Autodesk Access、Identity Manager、ODIS 安装器与许可服务（各清理器 2026 版本的共享组件步骤）。
        /// 先停服务、结束进程，再删注册表项与目录，以免文件被占用。
        /// </summary>
        internal static void CleanSharedAccessComponents(LogMessageDelegate logMessage)
        {
            foreach (string service in new[] { "Autodesk Access Service Host", "AdskLicensingService" }) StopService(service);
            foreach (string process in new[] { "AdskAccessServiceHost.exe", "AdskAccessService.exe", "AdskAccessCore.exe", "AdskAccessUIHost.exe", "ADPClientService.exe", "AdskIdentityManager.exe", "AdskLicensingAgent.exe" })
                KillProcess(process);
            foreach (string key in new[] { @"SOFTWARE\Autodesk\ODIS", @"SOFTWARE\Autodesk\UPI2\{6E623072-F62E-408C-B4B6-E4A5EA3D3208}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A3158B3E-5F28-358A-BF1A-9532D8EBC811}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Identity Manager" })
                DeleteRegistryKey(RegistryHive.LocalMachine, key);
            foreach (string dir in new[] { @"C:\Program Files\Autodesk\AdODIS", @"C:\Program Files\Autodesk\AdskIdentityManager",
                @"C:\Program Files (x86)\Common Files\Autodesk Shared\AdskLicensing", @"C:\ProgramData\Autodesk\AdskLicensingService" })
                DeleteDirectory(dir);
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理共享组件");
        }
    }

    /// <summary>
    /// 一个版本留在本机的内容，由各清理器的单版本方法按该版本的名称填写，交给 CleanRelease 删除。
    /// 路径与相邻版本一样固定在 C: 盘、使用简体中文版的名称。
    /// </summary>
    internal sealed class ReleaseResidues
    {
        /// <summary>日志中的版本名，如 "AutoCAD 2027"</summary>
        public string Name;
        /// <summary>清理前结束的进程</summary>
        public List<string> Processes = new List<string>();
        /// <summary>保存安装目录的 HKLM 键与值名</summary>
        public List<(string Key, string ValueName)> InstallDirs = new List<(string, string)>();
        /// <summary>开始菜单目录</summary>
        public List<string> StartMenu = new List<string>();
        /// <summary>桌面快捷方式</summary>
        public List<string> Shortcuts = new List<string>();
        /// <summary>HKEY_CLASSES_ROOT 下的文件关联类名</summary>
        public List<string> ProgIds = new List<string>();
        /// <summary>Windows Installer 压缩形式的产品码</summary>
        public List<string> Products = new List<string>();
        /// <summary>HKLM 下的安装信息键</summary>
        public List<string> MachineKeys = new List<string>();
        /// <summary>HKCU 下的设置键</summary>
        public List<string> UserKeys = new List<string>();
        /// <summary>用户目录：Shell Folders 的值名（AppData、Local AppData、Personal）与其下的相对路径</summary>
        public List<(string ShellFolder, string Path)> UserDirs = new List<(string, string)>();
        /// <summary>ProgramData、Program Files 与公共文档下的残留目录</summary>
        public List<string> DataDirs = new List<string>();
        /// <summary>残留文件</summary>
        public List<string> DataFiles = new List<string>();
    }

    /// <summary>
    /// MotionBuilder、Mudbox 共用的清理器：Clean 与 CleanAll 的日志、进度和完成提示与其它清理器相同。
    /// 这两个产品的安装内容按 "Autodesk 产品名 年份" 命名（见 MayaCleaner 2016 的清理步骤），
    /// Residues(year) 由此给出一个版本的内容，子类再补上本产品特有的部分。
    /// </summary>
    public abstract class ReleaseCleaner : ICleaner
    {
        private readonly string _productName;
        private readonly int[] _supportedVersions;

        private protected ReleaseCleaner(string productName, int[] supportedVersions)
        {
            _productName = productName;
            _supportedVersions = supportedVersions;
        }

        /// <summary>该版本留在本机的内容</summary>
        private protected virtual ReleaseResidues Residues(int year)
        {
            string release = $"{_productName} {year}";
            return new ReleaseResidues
            {
                Name = release,
                Processes = { _productName.ToLowerInvariant() + ".exe" },
                InstallDirs = { ($@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk {release}", "InstallLocation") },
                StartMenu = { $@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk {release}" },
                Shortcuts = { $@"C:\Users\Public\Desktop\{release}.lnk" },
                MachineKeys = { $@"SOFTWARE\Autodesk\{_productName}\{year}", $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk {release}" },
                DataDirs = { $@"C:\Program Files\Autodesk\{release}" }
            };
        }

        public void Clean(int year, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage)
        {
            Clean(year, false, updateProgress, logMessage, null);
        }

        public void CleanAll(bool cleanSharedComponents, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage)
        {
            CleanAll(cleanSharedComponents, updateProgress, logMessage, null);
        }

        /// <summary>
        /// 清理一个版本：进度 0、10，版本各步 20 到 90，然后 100。不支持的年份与异常也以 100 结束，
        /// 不显示完成提示。
        /// </summary>
        public void Clean(int year, bool cleanSharedComponents, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, ShowMessageBoxDelegate showMessageBox)
        {
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 开始清理 {_productName} {year} 版本");
            updateProgress?.Invoke(0);
            try
            {
                logMessage?.Invoke(cleanSharedComponents
                    ? $"[{DateTime.Now:HH:mm:ss}] 用户确认清理共享组件"
                    : $"[{DateTime.Now:HH:mm:ss}] 用户取消清理共享组件，跳过共享组件清理步骤");
                updateProgress?.Invoke(10);
                if (Array.IndexOf(_supportedVersions, year) < 0)
                {
                    logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 不支持的版本：{year}");
                    updateProgress?.Invoke(100);
                    return;
                }

                CleanRelease(Residues(year), cleanSharedComponents, updateProgress, logMessage);
                updateProgress?.Invoke(100);
                ShowCompleteTip($"{_productName}_{year} - 软件清理工作已完成！", $"{_productName} {year} 清理完成", showMessageBox, logMessage);
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 本次清理已结束，感谢使用！");
            }
            catch (Exception ex)
            {
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 清理失败：{ex.Message}");
                updateProgress?.Invoke(100);
            }
        }

        /// <summary>
        /// 依次清理 _supportedVersions 中的每个版本。各版本不报告自己的进度、不弹提示，总进度每版本
        /// 前进 100 / 版本数（至多 90），全部完成后提示一次并报告 100。
        /// </summary>
        public void CleanAll(bool cleanSharedComponents, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, ShowMessageBoxDelegate showMessageBox)
        {
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] ===== 开始执行 {_productName} 全版本清理 =====");
            updateProgress?.Invoke(0);
            int progressPerVersion = 100 / _supportedVersions.Length;
            int currentProgress = 0;
            foreach (int year in _supportedVersions)
            {
                logMessage?.Invoke($"\n[{DateTime.Now:HH:mm:ss}] ----- 开始清理 {_productName} {year} -----");
                // Clean catches its own exceptions, so a failing release is logged and the loop goes on.
                Clean(year, cleanSharedComponents, null, logMessage, null);
                currentProgress += progressPerVersion;
                updateProgress?.Invoke(Math.Min(currentProgress, 90));
            }

            ShowCompleteTip($"{_productName} 全版本清理工作已完成！", $"{_productName} 全版本清理完成", showMessageBox, logMessage);
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] ===== {_productName} 全版本清理完成 =====");
            updateProgress?.Invoke(100);
        }

        /// <summary>
        /// 与其它清理器一样，HKCU\SOFTWARE\&lt;类名&gt; 的 EditBox2Content 为 "1" 时不显示完成提示。
        /// </summary>
        private void ShowCompleteTip(string tip, string caption, ShowMessageBoxDelegate showMessageBox, LogMessageDelegate logMessage)
        {
            if (GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\" + GetType().Name, "EditBox2Content", logMessage) != "1")
                showMessageBox?.Invoke(tip + "\r\n如安装遇其他错误，根据错误代码进行修复后再安装！", caption, MessageBoxButtons.OK, MessageBoxIcon.Information, true);
        }
    }
}
