using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Norreren
{
    public partial class MaxCleaner : ICleaner
    {
        /// <summary>
        /// {0} is filled with the release year in Clean.
        /// </summary>
        private const string CleanCompleteTip = "3ds Max_{0} - 软件清理工作已完成！\r\n如安装遇其他错误，根据错误代码进行修复后再安装！";
        private const string CleanAllCompleteTip = "3ds Max 全版本（2012-2027）清理工作已完成！\r\n如安装遇其他错误，根据错误代码进行修复后再安装！";

        /// <summary>
        /// Shared components are kept, and with no delegate the completion notice uses
        /// MessageBox.Show.
        /// </summary>
        public void Clean(int year, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage)
        {
            Clean(year, false, updateProgress, logMessage, null);
        }

        public void Clean(int year, bool cleanSharedComponents, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage)
        {
            Clean(year, cleanSharedComponents, updateProgress, logMessage, null);
        }

        /// <summary>
        /// Cleans one release. Progress runs 0, 10, then the per-version steps, then 100. The
        /// completion notice is shown afterwards unless the registry switch turns it off.
        /// </summary>
        public void Clean(int year, bool cleanSharedComponents, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, ShowMessageBoxDelegate showMessageBox)
        {
            // Used only in log lines, for example "3ds Max 2012".
            string versionName = string.Format("3ds Max {0}", year);
            if (logMessage != null)
                logMessage(string.Format("[{0:HH:mm:ss}] 开始清理 {1} 版本", DateTime.Now, versionName));

            if (updateProgress != null)
                updateProgress(0);

            try
            {
                // Both branches report 10 and differ only in the log line. The per-version cleaner
                // then reports 10 again.
                if (cleanSharedComponents)
                {
                    if (logMessage != null)
                        logMessage(string.Format("[{0:HH:mm:ss}] 用户确认清理共享组件", DateTime.Now));
                    if (updateProgress != null)
                        updateProgress(10);
                }
                else
                {
                    if (logMessage != null)
                        logMessage(string.Format("[{0:HH:mm:ss}] 用户取消清理共享组件，跳过共享组件清理步骤", DateTime.Now));
                    if (updateProgress != null)
                        updateProgress(10);
                }

                switch (year)
                {
                    case 2012:
                        Clean3Dmax2012(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2013:
                        Clean3Dmax2013(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2014:
                        Clean3Dmax2014(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2015:
                        Clean3Dmax2015(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2016:
                        Clean3Dmax2016(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2017:
                        Clean3Dmax2017(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2018:
                        Clean3Dmax2018(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2019:
                        Clean3Dmax2019(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2020:
                        Clean3Dmax2020(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2021:
                        Clean3Dmax2021(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2022:
                        Clean3Dmax2022(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2023:
                        Clean3Dmax2023(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2024:
                        Clean3Dmax2024(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2025:
                        Clean3Dmax2025(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2026:
                        Clean3Dmax2026(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2027:
                        Clean3Dmax2027(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    default:
                        if (logMessage != null)
                            logMessage(string.Format("[{0:HH:mm:ss}] 暂不支持清理 {1} 版本", DateTime.Now, versionName));
                        if (updateProgress != null)
                            updateProgress(100);
                        // An unsupported year returns here, after progress is set to 100. No
                        // "finished" log line and no completion notice follow.
                        return;
                }

                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 本次清理已结束，感谢使用！", DateTime.Now));
            }
            catch (Exception ex)
            {
                // On any exception, the message is logged, progress is forced to 100, and the
                // method returns. The completion notice is not shown.
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 清理失败：{1}", DateTime.Now, ex.Message));
                if (updateProgress != null)
                    updateProgress(100);
                return;
            }

            if (updateProgress != null)
                updateProgress(100);

            // A value of "1" under the current user's SOFTWARE\AutoCADCleaner key turns the
            // completion notice off. A missing value becomes "", so the notice is shown by
            // default. Trim lets " 1 " count as "1".
            string editBox2Content = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\AutoCADCleaner", "EditBox2Content", logMessage) ?? "";
            if (editBox2Content.Trim() != "1")
            {
                string message = string.Format(CleanCompleteTip, year);
                // A delegate supplied by the caller takes precedence. Without one, MessageBox.Show
                // runs on the calling thread and blocks it until the user closes the notice.
                if (showMessageBox != null)
                {
                    showMessageBox(message, "清理完成", MessageBoxButtons.OK, MessageBoxIcon.Information, true);
                }
                else
                {
                    MessageBox.Show(message, "清理完成", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        /// <summary>
        /// Shared components follow the argument. With no delegate the notice uses MessageBox.Show.
        /// </summary>
        public void CleanAll(bool cleanSharedComponents, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage)
        {
            CleanAll(cleanSharedComponents, updateProgress, logMessage, null);
        }

        /// <summary>
        /// Cleans every year in _supportedVersions in order. Per-version progress is suppressed and
        /// replaced by one step per version.
        /// </summary>
        public void CleanAll(bool cleanSharedComponents, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, ShowMessageBoxDelegate showMessageBox)
        {
            if (logMessage != null)
                logMessage(string.Format("[{0:HH:mm:ss}] ===== 开始执行 3ds Max 全版本清理 =====", DateTime.Now));

            if (updateProgress != null)
                updateProgress(0);

            try
            {
                if (cleanSharedComponents)
                {
                    if (logMessage != null)
                        logMessage(string.Format("[{0:HH:mm:ss}] 用户确认清理所有共享组件", DateTime.Now));
                }
                else
                {
                    if (logMessage != null)
                        logMessage(string.Format("[{0:HH:mm:ss}] 用户取消清理共享组件", DateTime.Now));
                }

                int totalVersions = _supportedVersions.Length;
                int completedVersions = 0;
                // Integer division sets the step per version. If _supportedVersions holds the 16
                // years 2012 to 2027, each step is 100 / 16 = 6, so the loop ends at 96, not 100.
                // An empty array throws DivideByZeroException here, which the catch below logs as
                // a failed full clean.
                int progressPerVersion = 100 / totalVersions;

                foreach (int year in _supportedVersions)
                {
                    if (logMessage != null)
                        logMessage(string.Format("\n[{0:HH:mm:ss}] ----- 开始清理 3ds Max {1} -----", DateTime.Now, year));

                    switch (year)
                    {
                        case 2012:
                            // Each per-version cleaner gets a null progress callback so its own
                            // 10..90 steps cannot move the overall bar backwards. Only the loop
                            // reports progress in a full clean.
                            Clean3Dmax2012(null, logMessage, cleanSharedComponents);
                            break;
                        case 2013:
                            Clean3Dmax2013(null, logMessage, cleanSharedComponents);
                            break;
                        case 2014:
                            Clean3Dmax2014(null, logMessage, cleanSharedComponents);
                            break;
                        case 2015:
                            Clean3Dmax2015(null, logMessage, cleanSharedComponents);
                            break;
                        case 2016:
                            Clean3Dmax2016(null, logMessage, cleanSharedComponents);
                            break;
                        case 2017:
                            Clean3Dmax2017(null, logMessage, cleanSharedComponents);
                            break;
                        case 2018:
                            Clean3Dmax2018(null, logMessage, cleanSharedComponents);
                            break;
                        case 2019:
                            Clean3Dmax2019(null, logMessage, cleanSharedComponents);
                            break;
                        case 2020:
                            Clean3Dmax2020(null, logMessage, cleanSharedComponents);
                            break;
                        case 2021:
                            Clean3Dmax2021(null, logMessage, cleanSharedComponents);
                            break;
                        case 2022:
                            Clean3Dmax2022(null, logMessage, cleanSharedComponents);
                            break;
                        case 2023:
                            Clean3Dmax2023(null, logMessage, cleanSharedComponents);
                            break;
                        case 2024:
                            Clean3Dmax2024(null, logMessage, cleanSharedComponents);
                            break;
                        case 2025:
                            Clean3Dmax2025(null, logMessage, cleanSharedComponents);
                            break;
                        case 2026:
                            Clean3Dmax2026(null, logMessage, cleanSharedComponents);
                            break;
                        case 2027:
                            Clean3Dmax2027(null, logMessage, cleanSharedComponents);
                            break;
                    }

                    // A year in _supportedVersions that no case matches is skipped silently, but
                    // it is still counted and logged as completed.
                    completedVersions++;
                    int currentProgress = completedVersions * progressPerVersion;
                    // This keeps the reported value at 100 or below, whatever the step size.
                    if (currentProgress > 100) currentProgress = 100;

                    if (updateProgress != null)
                        updateProgress(currentProgress);

                    if (logMessage != null)
                        logMessage(string.Format("[{0:HH:mm:ss}] ----- 3ds Max {1} 清理完成 -----", DateTime.Now, year));

                    // This adds 300 ms per version and blocks the calling thread; for 16 versions
                    // that is about 4.8 s.
                    System.Threading.Thread.Sleep(300);
                }

                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] ===== 3ds Max 全版本清理完成 =====", DateTime.Now));
            }
            catch (Exception ex)
            {
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 全版本清理失败：{1}", DateTime.Now, ex.Message));
                if (updateProgress != null)
                    updateProgress(100);
                return;
            }

            // This uses the same switch as the single-version clean, so one setting controls both
            // notices.
            string editBox2Content = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\AutoCADCleaner", "EditBox2Content", logMessage) ?? "";
            if (editBox2Content.Trim() != "1")
            {
                string message = CleanAllCompleteTip;
                if (showMessageBox != null)
                {
                    showMessageBox(message, "清理完成", MessageBoxButtons.OK, MessageBoxIcon.Information, true);
                }
                else
                {
                    MessageBox.Show(message, "清理完成", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }

            // In a full clean, 100 is reported only after the completion notice is closed, so the
            // bar shows the last loop value (96 for 16 versions) while the notice is open.
            if (updateProgress != null)
                updateProgress(100);
        }

        // ========== 2012版本清理逻辑 ==========
        private void Clean3Dmax2012(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            if (logMessage != null)
                logMessage(string.Format("[{0:HH:mm:ss}] ===== 开始清理 3ds Max 2012 =====", DateTime.Now));

            // Both install paths are read before the 3dsMax\14.0 key that holds them is deleted
            // further down. After that deletion they could not be found again.
            string installDir64 = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\3dsMax\14.0\MAX-1:804", "Installdir", logMessage);
            string installDir32 = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\3dsMax\14.0\MAX-1:409", "Installdir", logMessage);
            if (logMessage != null)
                logMessage(string.Format("[{0:HH:mm:ss}] 1. 读取安装目录: {1}, {2}", DateTime.Now,
                    installDir64 ?? "未找到", installDir32 ?? "未找到"));
            if (updateProgress != null)
                updateProgress(10);

            // The processes are stopped before any folder is deleted, so their files are not held
            // open during deletion.
            KillProcess("3dsmax");
            KillProcess("3dsmaxcmd");
            KillProcess("raysat_3dsmax2012_64server");
            if (logMessage != null)
                logMessage(string.Format("[{0:HH:mm:ss}] 2. 已终止3ds Max相关进程", DateTime.Now));
            if (updateProgress != null)
                updateProgress(15);

            // An empty value or a drive root is skipped, so a bad registry value cannot delete a
            // whole drive.
            if (!string.IsNullOrEmpty(installDir64) && !IsRootDirectory(installDir64))
            {
                DeleteDirectory(installDir64);
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 3. 已删除安装目录：{1}", DateTime.Now, installDir64));
            }
            if (!string.IsNullOrEmpty(installDir32) && !IsRootDirectory(installDir32))
            {
                DeleteDirectory(installDir32);
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 3. 已删除安装目录1：{1}", DateTime.Now, installDir32));
            }
            // This value is read before SOFTWARE\Autodesk\Composite\2012 is deleted in step 7, for
            // the same reason.
            string compositeInstallDir = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Composite\2012", "Install Directory", logMessage);
            if (!string.IsNullOrEmpty(compositeInstallDir) && !IsRootDirectory(compositeInstallDir))
            {
                DeleteDirectory(compositeInstallDir);
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 3. 已删除Composite 2012安装目录：{1}", DateTime.Now, compositeInstallDir));
            }
            if (updateProgress != null)
                updateProgress(25);

            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 3ds Max 2012 64-bit - Simplified Chinese");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 3ds Max 2012 64-bit - English");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk FBX Plug-ins");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Backburner");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Composite 2012 64-bit");
            if (logMessage != null)
                logMessage(string.Format("[{0:HH:mm:ss}] 4. 已清理开始菜单相关信息", DateTime.Now));
            if (updateProgress != null)
                updateProgress(35);

            DeleteFile(@"C:\Users\Public\Desktop\Autodesk 3ds Max 2012 64-bit - Simplified Chinese.lnk");
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk 3ds Max 2012 64-bit - English.lnk");
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk 3ds Max 2012 64-bit.lnk");
            if (logMessage != null)
                logMessage(string.Format("[{0:HH:mm:ss}] 5. 已清理桌面软件关联图标", DateTime.Now));
            if (updateProgress != null)
                updateProgress(40);

            // Each entry is deleted both here and, by its product code, under UserData below.
            var mainProgramInstallerKeys = new string[]
            {
                @"SOFTWARE\Classes\Installer\Products\3CB432AEEF9343747BF270066888F9D6",
                @"SOFTWARE\Classes\Installer\Products\8928C3270B7C40801A6B3CABF6F3AF1B",
                @"SOFTWARE\Classes\Installer\Products\8928C3270B7C90401A6B3CABF6F3AF1B",
                @"SOFTWARE\Classes\Installer\Products\D6E743D330A524345BABA67781583F97"
            };
            foreach (var keyPath in mainProgramInstallerKeys)
            {
                // 直接用完整路径删除
                DeleteRegistryKey(RegistryHive.LocalMachine, keyPath);

                // The product code is the last path segment. The same code names the per-machine
                // entry under the LocalSystem (S-1-5-18) UserData branch, so both places are
                // cleared together.
                var parts = keyPath.Split('\\');
                string productCode = parts.Length > 0 ? parts[parts.Length - 1] : null;
                if (!string.IsNullOrEmpty(productCode))
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\" + productCode);
                }
            }
            if (logMessage != null)
                logMessage(string.Format("[{0:HH:mm:ss}] 6. 已清理主程序注册表关联信息", DateTime.Now));
            if (updateProgress != null)
                updateProgress(50);

            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\ADSKAssetLibrary\2012");
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\backburner\2012.0");
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Help\3dsMax\2012");
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\PLM\QualifyVersion\Max\14");
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{3D347E6D-5A03-4342-B5BA-6A771885F379}");

            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\3dsMax\14.0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Composite\2012");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Inventor Server x64 Autodesk 3ds Max 2012 64-bit - Simplified Chinese");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Inventor Server x64 Autodesk 3ds Max 2012 64-bit - English");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\ObjectDBX\R18.2");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Reg\3dsMax\14");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\3dsMax\14.0");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Composite\2012");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Inventor Server x64 Autodesk 3ds Max 2012 64-bit - Simplified Chinese");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Inventor Server x64 Autodesk 3ds Max 2012 64-bit - English");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{723C8298-C7B0-0804-A1B6-C3BA6F3FFAB1}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{723C8298-C7B0-0409-A1B6-C3BA6F3FFAB1}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{EA234BC3-39FE-4734-B72F-076086889F6D}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk 3ds Max 2012 64-bit - Simplified Chinese");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk 3ds Max 2012 64-bit - English");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk FBX Plug-in 2012.0 - 3ds Max 2012 64-bit");
            if (logMessage != null)
                logMessage(string.Format("[{0:HH:mm:ss}] 7. 已清理软件安装位置注册表信息", DateTime.Now));
            if (updateProgress != null)
                updateProgress(60);

            // Per-user folders come from the current user's Shell Folders values, so only the
            // profile of the account running the cleaner is touched.
            string appDataPath = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
            string localAppDataPath = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
            DeleteDirectory(Path.Combine(localAppDataPath ?? "", @"Autodesk\3dsMax\2012 - 64bit"));
            DeleteDirectory(Path.Combine((localAppDataPath ?? ""), @"Autodesk\AssetLibrary\2011"));
            DeleteDirectory(Path.Combine((appDataPath ?? ""), @"Autodesk\3DSMAX\14"));
            if (logMessage != null)
                logMessage(string.Format("[{0:HH:mm:ss}] 8. 已清理软件用户配置信息文件", DateTime.Now));
            if (updateProgress != null)
                updateProgress(70);

            // Fixed paths are used whether or not the release was installed. Missing folders and
            // files are passed to DeleteDirectory and DeleteFile as they are.
            DeleteDirectory(@"C:\ProgramData\Autodesk\MAX\14.0");
            DeleteDirectory(@"C:\Program Files\Autodesk\Composite 2012");
            DeleteFile(@"C:\ProgramData\Autodesk\Synergy\Max2012.14.0.64.syncfg");
            DeleteDirectory(@"C:\ProgramData\Autodesk\3DSMAX\14");
            DeleteDirectory(@"C:\Program Files\Autodesk\FBX\FBXPlugins\2012.0");
            DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Backburner");
            if (cleanSharedComponents)
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2012");
            if (logMessage != null)
                logMessage(string.Format("[{0:HH:mm:ss}] 9. 已清理程序数据残留文件", DateTime.Now));
            if (updateProgress != null)
                updateProgress(80);

            // Shared components are only touched when the caller asked for it. Progress still
            // moves to 90 below either way.
            if (cleanSharedComponents)
            {
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\2C7380F890EE3094883F9167EFF7FFE4");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\5171575B01CE9D34C859261E634833FE");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\9CD02456E603173409F54FCDB314E825");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\2C7380F890EE3094883F9167EFF7FFE4");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\5171575B01CE9D34C859261E634833FE");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\9CD02456E603173409F54FCDB314E825");
                DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{65420DC9-306E-4371-905F-F4DC3B418E52}");
                DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{8F0837C2-EE09-4903-88F3-1976FE7FFF4E}");
                DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{B5751715-EC10-43D9-8C95-62E1368433EF}");
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2012");
                // This runs after the 2012-specific shared entries, so the common clean-up comes
                // last.
                CleanSharedComponents(logMessage);
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 10. 共享组件清理完成（2012材质库等）", DateTime.Now));
            }
            // 90 is the last value this method reports. The caller's 100 follows only in the
            // single-version path.
            if (updateProgress != null)
                updateProgress(90);

            if (logMessage != null)
                logMessage(string.Format("[{0:HH:mm:ss}] ===== 3ds Max 2012 清理完成 =====", DateTime.Now));
        }
    }
}
