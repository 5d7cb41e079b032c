global using static Norreren.CleanerHelpers;
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Principal;
using System.ServiceProcess;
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
    }
}
