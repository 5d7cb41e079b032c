using System;
using System.Windows.Forms;
using Microsoft.Win32;
using System.IO;
using System.ServiceProcess;
using System.Management;

namespace Norreren
{
    /// <summary>
    /// Plant3D 清理器
    /// </summary>
    public partial class Plant3DCleaner : ICleaner
    {
        /// <summary>
        /// Plant3D清理完成提示
        /// </summary>
        private const string CleanCompleteTip = "Plant3D_{0} - 软件清理工作已完成！\r\n如安装遇其他错误，根据错误代码进行修复后再安装！";

        /// <summary>
        /// Plant3D全版本清理完成提示
        /// </summary>
        private const string CleanAllCompleteTip = "Plant3D 全版本清理工作已完成！\r\n如安装遇其他错误，根据错误代码进行修复后再安装！";

        /// <summary>
        /// The releases CleanAll walks, 2014 to 2027 as in the switch of Clean. The list's length also
        /// sets CleanAll's per-version progress step.
        /// </summary>
        private readonly int[] _supportedVersions = new int[]
        {
            2014, 2015, 2016, 2017, 2018, 2019, 2020, 2021,
            2022, 2023, 2024, 2025, 2026, 2027
        };

        /// <summary>
        /// 清理指定版本的Plant3D
        /// </summary>
        /// <param name="year">版本年份</param>
        /// <param name="updateProgress">进度更新回调</param>
        /// <param name="logMessage">日志记录回调</param>
        public void Clean(int year, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage)
        {
            // Shared components are left alone and no completion notice is shown from this
            // overload.
            Clean(year, false, updateProgress, logMessage, null);
        }

        /// <summary>
        /// 清理指定版本的Plant3D（支持共享组件清理选项）
        /// </summary>
        /// <param name="year">版本年份</param>
        /// <param name="cleanSharedComponents">是否清理共享组件</param>
        /// <param name="updateProgress">进度更新回调</param>
        /// <param name="logMessage">日志记录回调</param>
        public void Clean(int year, bool cleanSharedComponents, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage)
        {
            // No completion notice is shown, because the message box callback is null.
            Clean(year, cleanSharedComponents, updateProgress, logMessage, null);
        }

        /// <summary>
        /// 清理指定版本的Plant3D（支持共享组件清理选项和弹窗回调）
        /// </summary>
        /// <param name="year">版本年份</param>
        /// <param name="cleanSharedComponents">是否清理共享组件</param>
        /// <param name="updateProgress">进度更新回调</param>
        /// <param name="logMessage">日志记录回调</param>
        /// <param name="showMessageBox">显示消息框回调</param>
        public void Clean(int year, bool cleanSharedComponents, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, ShowMessageBoxDelegate showMessageBox)
        {
            // This name is only used in the log lines.
            string softwareName = $"Plant3D {year}";

            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 开始清理 {softwareName} 版本");
            // Progress runs in fixed steps: 0 at the start, 10 after the shared-component choice,
            // 20..90 inside the version routine, and 100 at the end.
            updateProgress?.Invoke(0);

            try
            {
                // ===== 根据参数决定是否清理共享组件 =====
                if (cleanSharedComponents)
                {
                    // Both branches report 10, so the bar moves the same way whether or not shared
                    // components are cleaned.
                    logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 用户确认清理共享组件");
                    updateProgress?.Invoke(10);
                }
                else
                {
                    logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 用户取消清理共享组件，跳过共享组件清理步骤");
                    updateProgress?.Invoke(10);
                }

                // 根据年份执行不同的清理
                switch (year)
                {
                    case 2014:
                        CleanPlant3D2014(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2015:
                        CleanPlant3D2015(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2016:
                        CleanPlant3D2016(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2017:
                        CleanPlant3D2017(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2018:
                        CleanPlant3D2018(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2019:
                        CleanPlant3D2019(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2020:
                        CleanPlant3D2020(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2021:
                        CleanPlant3D2021(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2022:
                        CleanPlant3D2022(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2023:
                        CleanPlant3D2023(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2024:
                        CleanPlant3D2024(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2025:
                        CleanPlant3D2025(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2026:
                        CleanPlant3D2026(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2027:
                        CleanPlant3D2027(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    default:
                        logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 不支持的版本：{year}");
                        updateProgress?.Invoke(100);
                        // Returning here skips the completion notice and the closing log line.
                        // Progress is still set to 100 so the caller's bar does not stall.
                        return;
                }

                updateProgress?.Invoke(100);

                // Any value other than exactly "1", including a null result, lets the completion
                // notice show. The notice is also skipped when no callback was supplied.
                if (GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Plant3DCleaner", "EditBox2Content", logMessage) != "1")
                {
                    if (showMessageBox != null)
                    {
                        // The {0} placeholder in CleanCompleteTip takes the year.
                        string tipMessage = string.Format(CleanCompleteTip, year);
                        showMessageBox(tipMessage, $"Plant3D {year} 清理完成", MessageBoxButtons.OK, MessageBoxIcon.Information, true);
                    }
                }

                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 本次清理已结束，感谢使用！");
            }
            catch (Exception ex)
            {
                // Progress is still set to 100 after a failure so the caller's bar ends in a
                // finished state. The notice is not shown on this path.
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 清理失败：{ex.Message}");
                updateProgress?.Invoke(100);
            }
        }

        /// <summary>
        /// 清理所有支持的Plant3D版本（一键清理）
        /// </summary>
        public void CleanAll(bool cleanSharedComponents, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage)
        {
            // No completion notice is shown from this overload, because the callback is null.
            CleanAll(cleanSharedComponents, updateProgress, logMessage, null);
        }

        /// <summary>
        /// 清理所有支持的Plant3D版本（一键清理，支持提示框回调）
        /// </summary>
        public void CleanAll(bool cleanSharedComponents, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, ShowMessageBoxDelegate showMessageBox)
        {
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] ===== 开始执行 Plant3D 全版本清理 =====");
            updateProgress?.Invoke(0);

            try
            {
                if (cleanSharedComponents)
                {
                    logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 用户确认清理所有共享组件");
                }
                else
                {
                    logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 用户取消清理共享组件");
                }

                // Dividing by the count throws DivideByZeroException when _supportedVersions is
                // empty; the catch below logs it and sets progress to 100 without cleaning
                // anything.
                int totalVersions = _supportedVersions.Length;
                // Integer division spreads progress across the versions. For example, 14 versions
                // give 7 each, so the total would reach 98 if it were not capped.
                int progressPerVersion = 100 / totalVersions;
                int currentProgress = 0;

                foreach (var year in _supportedVersions)
                {
                    logMessage?.Invoke($"\n[{DateTime.Now:HH:mm:ss}] ----- 开始清理 Plant3D {year} -----");
                    // Progress and the notice callback are passed as null so each version's own
                    // 0..100 progress does not overwrite the overall bar and no per-version notice
                    // appears. Clean catches its own exceptions, so one failing version does not
                    // stop the loop.
                    Clean(year, cleanSharedComponents, null, logMessage, null);

                    currentProgress += progressPerVersion;
                    // The value is capped at 90 so that 100 is only reported after the single
                    // combined notice and the final log line.
                    updateProgress?.Invoke(Math.Min(currentProgress, 90));
                }

                // Only one notice is shown for the whole run. It is suppressed only when the
                // per-user value is exactly "1"; any other value, including a null result, lets it
                // show.
                if (GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Plant3DCleaner", "EditBox2Content", logMessage) != "1")
                {
                    if (showMessageBox != null)
                    {
                        showMessageBox(CleanAllCompleteTip, "Plant3D 全版本清理完成", MessageBoxButtons.OK, MessageBoxIcon.Information, true);
                    }
                }

                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] ===== Plant3D 全版本清理完成 =====");
                updateProgress?.Invoke(100);
            }
            catch (Exception ex)
            {
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 全版本清理失败：{ex.Message}");
                // Clean catches its own errors, so this handler only sees failures that happen
                // outside the per-version calls, such as the division or the registry read.
                updateProgress?.Invoke(100);
            }
        }

        /// <summary>
        /// 清理 AutoCAD Plant 3D 2014
        /// </summary>
        private void CleanPlant3D2014(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // ===== 第一步：清理共享组件（如果用户选择）=====
            if (cleanSharedComponents)
            {
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 开始清理2014版本共享组件");
                try
                {
                    // The service is stopped before its folder is deleted further down, so the
                    // service's files are not in use when the folder is removed.
                    StopService("Autodesk Content Service");

                    // 2014版本共享组件的MSI注册表项
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\BA920F262F58100068A6F90CDD99DDCB");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\BA920F262F58000068A6F90CDD99DDCB");
                    // WOW6432Node is the 32-bit view of the registry, so these uninstall entries
                    // are removed from the 32-bit view and not from the 64-bit one.
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{62F029AB-85F2-0000-866A-9FC0DD99DDBC}");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{62F029AB-85F2-0001-866A-9FC0DD99DDBC}");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{A37CDB58-AAE8-0000-8C13-E0F7BACB0D5F}");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{A37CDB58-AAE8-0001-8C13-E0F7BACB0D5F}");
                    // S-1-5-18 is the LocalSystem account, under which per-machine Windows
                    // Installer products are recorded.
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\BA920F262F58000068A6F90CDD99DDCB");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\BA920F262F58100068A6F90CDD99DDCB");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\91B9F446264AC994FBD403A0CBA2821B");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0123FB15528B2904E8D0666D9819E620");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\91B9F446264AC994FBD403A0CBA2821B");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\0123FB15528B2904E8D0666D9819E620");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{644F9B19-A462-499C-BF4D-300ABC2A28B1}");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{51BF3210-B825-4092-8E0D-66D689916E02}");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library 2014");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Base Resolution Image Library 2014");

                    // 共享组件目录删除
                    DeleteDirectory(@"C:\Program Files\Autodesk\Content Service");
                    DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2014");
                    DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2014Base");

                    logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理2014版本共享组件");
                }
                catch (Exception ex)
                {
                    // A failure in the shared-component step is only logged. The product cleanup
                    // below still runs.
                    logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 共享组件清理异常：{ex.Message}");
                }
            }

            // ===== 软件清理流程 =====
            string softwareInstallPath = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R19.1\ACAD-D017:804", "AcadLocation", logMessage);
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 1. 读取安装目录: {softwareInstallPath ?? "未找到"}");
            updateProgress?.Invoke(20);

            // This path was read from the R19.1 key, which is deleted further down together with
            // the ReCap R1.0 key read below. Both reads must stay ahead of those deletions or the
            // install folders can no longer be found. A path that is a drive root is never
            // deleted.
            if (!string.IsNullOrEmpty(softwareInstallPath) && !IsRootDirectory(softwareInstallPath))
            {
                DeleteDirectory(softwareInstallPath);
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 2. 已删除软件安装目录：{softwareInstallPath}");
            }
            else
            {
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 2. 安装目录已清理或为根目录，跳过删除");
            }

            string reCapInstallPath = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk ReCap\R1.0\ProductSpecific", "InstallLocation", logMessage);
            if (!string.IsNullOrEmpty(reCapInstallPath) && !IsRootDirectory(reCapInstallPath)) DeleteDirectory(reCapInstallPath);
            updateProgress?.Invoke(30);

            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\AutoCAD Plant 3D 2014 - 简体中文 (Simplified Chinese)");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk ReCap");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Content Service");
            DeleteFile(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 360.lnk");
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 3. 已清理开始菜单相关信息");
            updateProgress?.Invoke(40);

            DeleteFile(@"C:\Users\Public\Desktop\Autodesk AutoCAD Plant Report Creator 2014 - 简体中文 (Simplified Chinese).lnk");
            DeleteFile(@"C:\Users\Public\Desktop\AutoCAD Plant 3D 2014 - 简体中文 (Simplified Chinese).lnk");
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk AutoCAD Plant 3D Spec Editor 2014 - 简体中文 (Simplified Chinese).lnk");
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk ReCap.lnk");
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk 360.lnk");
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 4. 已清理桌面软件关联图标");
            updateProgress?.Invoke(50);

            // These are the file-association class keys named in the step 5 log line.
            DeleteRegistryKey(RegistryHive.ClassesRoot, "acad.D017.804");
            DeleteRegistryKey(RegistryHive.ClassesRoot, "AutoCAD.Drawing.17");
            DeleteRegistryKey(RegistryHive.ClassesRoot, "AutoCAD.Drawing.19");
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 5. 已清理文件打开方式关联残留");
            updateProgress?.Invoke(55);

            // ===== 安装残留注册表清理（MSI + 卸载项 + 残留项） =====
            // MSI安装残留
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\2F3ABA1300003301102011D134183577");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\2F3ABA1301003301102011D134183577");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\7D2F3875710D0000102000060BECB6AB");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\7D2F3875710D4080112000060BECB6AB");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\7D2F3875710D4080122000060BECB6AB");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\DAC82B25D94FAB74F9EF922C8EF5D0B0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\MyComputer\NameSpace\{A7B36FF9-3BB0-426B-A737-A997B80466D5}");
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 6. 已清理主程序注册表关联信息");
            updateProgress?.Invoke(60);

            // 清理安装位置相关注册表 + 卸载项 + UserData + Installer残留
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R19.1");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk ReCap\R1.0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk Sync");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Inventor Server SDK ACAD 2014");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\AutoCAD\R19.1");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Autodesk ReCap");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Autodesk Sync");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Inventor Server SDK ACAD 2014");

            // 卸载项清理
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{31ABA3F2-0000-1033-0102-111D43815377}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{31ABA3F2-0010-1033-0102-111D43815377}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{52B28CAD-F49D-47BA-9FFE-29C2E85F0D0B}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-D017-0000-0102-0060B0CE6BBA}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-D017-0804-1102-0060B0CE6BBA}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-D017-0804-2102-0060B0CE6BBA}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\AutoCAD Plant 3D 2014 - 简体中文 (Simplified Chinese)");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk 360");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk ReCap");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{644E9589-F73A-49A4-AC61-A953B9DE5669}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{C070121A-C8C5-4D52-9A7D-D240631BD433}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{F732FEDA-7713-4428-934B-EF83B8DD65D0}");

            // UserData卸载残留
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875710D0000102000060BECB6AB");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875710D4080112000060BECB6AB");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875710D4080122000060BECB6AB");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\DAC82B25D94FAB74F9EF922C8EF5D0B0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\2F3ABA1300003301102011D134183577");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\2F3ABA1301003301102011D134183577");
            // Per-user Windows Installer data under HKLM is keyed by the current user's SID.
            // Without a SID, only the fixed-path entries are removed.
            string sid = System.Security.Principal.WindowsIdentity.GetCurrent().User?.Value;
            if (!string.IsNullOrEmpty(sid))
            {
                DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{sid}\Products\A121070C5C8C25D4A9D72D0436B14D33");
                DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{sid}\Products\9859E446A37F4A94CA169A359BED6596");
                DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{sid}\Products\ADEF237F3177824439B4FE388BDD560D");
            }
            // These are the same three product codes as the SID-keyed entries above, removed from
            // the current user's own Installer hive as well.
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\9859E446A37F4A94CA169A359BED6596");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\A121070C5C8C25D4A9D72D0436B14D33");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\ADEF237F3177824439B4FE388BDD560D");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\9859E446A37F4A94CA169A359BED6596");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\A121070C5C8C25D4A9D72D0436B14D33");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\ADEF237F3177824439B4FE388BDD560D");
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 7. 已清理软件安装位置注册表信息");
            updateProgress?.Invoke(70);

            string localAppDataPath = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
            string appDataPath = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
            // Profile folders come from the current user's Shell Folders entries, so only that
            // user's profile is cleaned. A null path is replaced with an empty string before
            // combining.
            DeleteDirectory(Path.Combine(localAppDataPath ?? "", @"Autodesk\AutoCAD Plant 3D 2014"));
            DeleteDirectory(Path.Combine(localAppDataPath ?? "", @"Autodesk\Autodesk Sync"));
            DeleteDirectory(Path.Combine(appDataPath ?? "", @"Autodesk\AutoCAD Plant 3D 2014"));
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 8. 已清理软件用户配置信息文件");
            updateProgress?.Invoke(80);

            // ===== 结束Autodesk Sync进程 + 程序数据目录删除 =====
            KillProcess("AdSync.exe");

            // AdSync.exe is ended just above so that its files are not held open while this folder
            // and the Sync data folders are deleted.
            DeleteDirectory(@"C:\Program Files\Autodesk\Autodesk Sync");
            DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD Plant 3D 2014");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk ReCap");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk Sync");
            DeleteDirectory(@"C:\ProgramData\Autodesk\ApplicationPlugins");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.00");
            DeleteDirectory(@"C:\AutoCAD Plant 3D 2014 Content");
            DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\AutoCAD Plant 3D 2014");

            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 9. 已清理程序数据残留文件");
            // The last step reports 90. Clean raises it to 100 after this method returns.
            updateProgress?.Invoke(90);
        }
    }
}
