/*
 * Removes a 2014 release of the product from a Windows machine by deleting its folders, shortcuts
 * and registry keys, as one method of the partial NavisworksCleaner class. When
 * cleanSharedComponents is set, it first deletes shared material-library registrations and folders
 * inside their own try/catch. It then reads four install locations from HKLM, deletes those
 * folders, and works through fixed lists of Start menu folders, desktop shortcuts, Windows
 * Installer product keys, uninstall entries, per-user settings and ProgramData folders. All work
 * goes through the class helpers DeleteDirectory, DeleteFile, DeleteRegistryKey,
 * DeleteRegistryKey32, GetRegistryValue and IsRootDirectory. Progress is reported at fixed points
 * from 20 to 90, each stage writes a timestamped log line, and either delegate may be null.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using System.ServiceProcess;

namespace Norreren
{
    public partial class NavisworksCleaner : ICleaner
    {
        // Navisworks 2014 专属清理
        private void CleanNavisworks2014(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // The four paths are filled from registry Location values near the top. The HKLM keys
            // they come from are deleted later in step 9, so these reads must stay ahead of those
            // deletions.
            string installPath, recapPath, exportersPath, freedomPath;
            // The shared-component pass is opt-in. With cleanSharedComponents false, none of its
            // keys or the two material folders are touched, and the method goes straight to
            // reading the install path.
            if (cleanSharedComponents)
            {
                // Every log call is guarded because logMessage may be null. Each message is
                // prefixed with the current local time formatted as [HH:mm:ss].
                if (logMessage != null)
                {
                    logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 开始清理2014版本共享组件", DateTime.Now));
                }
                // The try covers only the shared-component pass. If any call in it throws, the
                // remaining shared deletions are skipped and the error is logged, but the main
                // cleanup below still runs. Nothing after this block catches exceptions itself.
                try
                {
                    // 清理2014版本的共享组件
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\F1CC92C5F81203C449A81160C6CA95BF");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\0123FB15528B2904E8D0666D9819E620");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\91B9F446264AC994FBD403A0CBA2821B");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\E4D3360A2FA5E3E47AA0EFC9B28D9A85");

                    // 材质库组件（32位注册表）
                    DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5C29CC1F-218F-4C30-948A-11066CAC59FB}");
                    DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{644F9B19-A462-499C-BF4D-300ABC2A28B1}");
                    DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{51BF3210-B825-4092-8E0D-66D689916E02}");
                    DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{644F9B19-A462-499C-BF4D-300ABC2A28B1}");
                    DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A0633D4E-5AF2-4E3E-A70A-FE9C2BD8A958}");
                    DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Low Resolution Image Library 2014");
                    DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library 2014");
                    DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Base Resolution Image Library 2014");
                    DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Medium Resolution Image Library 2014");
                    // S-1-5-18 is the well-known LocalSystem SID, under which per-machine installs
                    // keep their UserData product entries. These four mirror the
                    // Classes\Installer\Products keys above, in the same order.
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F1CC92C5F81203C449A81160C6CA95BF");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0123FB15528B2904E8D0666D9819E620");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\91B9F446264AC994FBD403A0CBA2821B");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E4D3360A2FA5E3E47AA0EFC9B28D9A85");

                    // 清理材质库文件夹
                    DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2014");
                    DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2014Base");

                    if (logMessage != null)
                    {
                        logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 已清理2014版本共享组件", DateTime.Now));
                    }
                }
                catch (Exception ex)
                {
                    // Only ex.Message is logged. The stack trace is dropped, and the exception
                    // does not propagate out of this method.
                    if (logMessage != null)
                    {
                        logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 共享组件清理异常：{1}", DateTime.Now, ex.Message));
                    }
                }
            }

            // 1. 读取主程序安装路径
            installPath = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Navisworks Manage x64\11.0\Location", "Path", logMessage);
            if (logMessage != null)
            {
                logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 1. 读取安装目录: {1}", DateTime.Now, installPath ?? "未找到"));
            }
            // Progress jumps to 20 here whether or not the shared pass ran. It then rises by 10 at
            // each later stage and ends at 90; this method never reports 100.
            if (updateProgress != null) updateProgress.Invoke(20);

            // 2. 删除安装目录（空值/根目录校验）
            if (!string.IsNullOrEmpty(installPath) && !IsRootDirectory(installPath))
            {
                // Reached only when the registry value is non-empty and IsRootDirectory returns
                // false for it. This way DeleteDirectory is never handed an empty path or a path
                // that check classes as a root, even though the path comes straight from the
                // registry.
                DeleteDirectory(installPath);
                if (logMessage != null)
                {
                    logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 2. 已删除软件安装目录：{1}", DateTime.Now, installPath));
                }
            }
            else if (logMessage != null)
            {
                // The same message covers both a missing value and a rejected root path, so the
                // log cannot tell those two cases apart.
                logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 2. 安装目录已清理或为根目录，跳过删除", DateTime.Now));
            }

            // 3. 清理附属组件路径（Autodesk ReCap）
            recapPath = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk ReCap\R1.0\ProductSpecific", "InstallLocation", logMessage);
            if (!string.IsNullOrEmpty(recapPath) && !IsRootDirectory(recapPath))
            {
                DeleteDirectory(recapPath);
            }

            // 4. 清理导出插件路径
            exportersPath = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Navisworks Exporters x64\11.0\Location", "Path", logMessage);
            if (!string.IsNullOrEmpty(exportersPath) && !IsRootDirectory(exportersPath))
            {
                DeleteDirectory(exportersPath);
            }

            // 5. 清理 Freedom 路径
            freedomPath = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Navisworks Freedom x64\11.0\Location", "Path", logMessage);
            if (!string.IsNullOrEmpty(freedomPath) && !IsRootDirectory(freedomPath))
            {
                DeleteDirectory(freedomPath);
            }

            if (updateProgress != null) updateProgress.Invoke(30);

            // 6. 清理开始菜单快捷方式
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk ReCap");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Navisworks 2014 32 bit Exporter Plug-ins");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Navisworks 2014 64 bit Exporter Plug-ins");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Navisworks Freedom 2014");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Navisworks Manage 2014");
            if (logMessage != null)
            {
                logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 3. 已清理开始菜单相关信息", DateTime.Now));
            }
            if (updateProgress != null) updateProgress.Invoke(40);

            // 7. 清理桌面快捷方式
            DeleteFile(@"C:\Users\Public\Desktop\Navisworks Manage 2014.lnk");
            DeleteFile(@"C:\Users\Public\Desktop\Navisworks Freedom 2014.lnk");
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk ReCap.lnk");
            if (logMessage != null)
            {
                logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 4. 已清理桌面软件关联图标", DateTime.Now));
            }
            if (updateProgress != null) updateProgress.Invoke(50);

            // 8. 清理Windows Installer注册项（基于GUID）
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\02DF778C20BC5E24AB79822306124671");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\0B84DD6B149140E499B39168FC007053");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\0D58E4EC7F628D046A934F1FE62D50CB");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\2F3ABA1300003301102011D134183577");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\2F3ABA1301003301102011D134183577");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\5009C22D516F05255A7FD9A076BFC2C0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\5009C22D516F40805A7FD9A076BFC2C0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\8E915254487B9154B8BECC263DE1A5D0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\9405E419D30339957943FC213636384B");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\9405E419D30340807943FC213636384B");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\C67AC780881974F40BB822739481FA91");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\C6F233226C640000893660EE47B42081");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\C6F233226C644080893660EE47B42081");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\D80DBB087745734488D10F1DC6311F8B");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\DBA26528B6D35484D911066A947D721F");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\E91402D0AFB70000FAFA1A81F1DCDF72");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\E91402D0AFB74080FAFA1A81F1DCDF72");
            if (logMessage != null)
            {
                logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 5. 已清理主程序注册表关联信息", DateTime.Now));
            }
            if (updateProgress != null) updateProgress.Invoke(60);

            // 9. 清理HKLM核心软件注册表
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk ReCap\R1.0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Inventor Server x64 InvSvr_x64_NAVMAN_11");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Navisworks API Runtime\11");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Navisworks Exporters x64\11.0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Navisworks Freedom x64\11.0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Navisworks Manage x64\11.0");

            // 10. 清理HKCU核心软件注册表
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Autodesk ReCap\R1.0");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Inventor Server x64 InvSvr_x64_NAVMAN_11");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Navisworks Exporters\11.0");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Navisworks Exporters x64\11.0");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Navisworks Freedom x64\11.0");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Navisworks Manage x64\11.0");

            // 11. 清理卸载注册表项（LocalMachine）
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{087CA76C-9188-4F47-B08B-22374918AF19}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0D20419E-7BFA-0000-AFAF-A1181FCDFD27}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0D20419E-7BFA-0804-AFAF-A1181FCDFD27}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{22332F6C-46C6-0000-9863-06EE744B0218}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{22332F6C-46C6-0804-9863-06EE744B0218}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{31ABA3F2-0000-1033-0102-111D43815377}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{31ABA3F2-0010-1033-0102-111D43815377}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{452519E8-B784-4519-8BEB-CC62D31E5A0D}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{80BBD08D-5477-4437-881D-F0D16C13F1B8}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{82562ABD-3D6B-4845-9D11-60A649D727F1}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{914E5049-303D-0804-9734-CF12636383B4}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{914E5049-303D-5993-9734-CF12636383B4}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{B6DD48B0-1941-4E04-993B-1986CF000735}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{C877FD20-CB02-42E5-BA97-283260216417}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CE4E85D0-26F7-40D8-A639-F4F16ED205BC}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Navisworks 2014 64 bit Exporter Plug-ins");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Navisworks 2014 64 位导出器插件语言包 - 简体中文 (Simplified Chinese) (SP1)");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Navisworks Freedom 2014");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Navisworks Freedom 2014 语言包 - 简体中文 (Simplified Chinese)");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Navisworks Manage 2014");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Navisworks Manage 2014 语言包 - 简体中文 (Simplified Chinese)");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk ReCap");

            // 12. 清理卸载注册表项（Wow6432Node）
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D22C9005-F615-0804-A5F7-9D0A67FB2C0C}");
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D22C9005-F615-5250-A5F7-9D0A67FB2C0C}");
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Navisworks 2014 32 bit Exporter Plug-ins");
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Navisworks 2014 32 位导出器插件语言包 - 简体中文 (Simplified Chinese) (SP1)");

            // 13. 清理Windows Installer UserData注册项（基于GUID）
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\02DF778C20BC5E24AB79822306124671");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0B84DD6B149140E499B39168FC007053");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0D58E4EC7F628D046A934F1FE62D50CB");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\2F3ABA1300003301102011D134183577");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\2F3ABA1301003301102011D134183577");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\5009C22D516F05255A7FD9A076BFC2C0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\5009C22D516F40805A7FD9A076BFC2C0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\8E915254487B9154B8BECC263DE1A5D0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\9405E419D30339957943FC213636384B");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\9405E419D30340807943FC213636384B");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\C67AC780881974F40BB822739481FA91");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\C6F233226C640000893660EE47B42081");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\C6F233226C644080893660EE47B42081");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\D80DBB087745734488D10F1DC6311F8B");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\DBA26528B6D35484D911066A947D721F");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E91402D0AFB70000FAFA1A81F1DCDF72");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E91402D0AFB74080FAFA1A81F1DCDF72");
            if (logMessage != null)
            {
                logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 6. 已清理软件安装位置注册表信息", DateTime.Now));
            }
            if (updateProgress != null) updateProgress.Invoke(70);

            // 14. 清理用户数据目录（AppData\Roaming 下的 NAVMAN 和 Navisworks 文件夹）
            string appDataPath = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
            // A null AppData value is replaced with an empty string. Path.Combine throws
            // ArgumentNullException on a null argument, so this keeps that from happening.
            DeleteDirectory(Path.Combine(appDataPath ?? "", @"Autodesk\NAVMAN\11.0"));
            DeleteDirectory(Path.Combine(appDataPath ?? "", @"Autodesk Navisworks Manage 2014"));
            if (logMessage != null)
            {
                logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 7. 已清理软件用户配置信息文件", DateTime.Now));
            }
            if (updateProgress != null) updateProgress.Invoke(80);

            // 15. 清理公共数据/程序/插件中的残留文件夹
            DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk Navisworks Manage 2014 2014");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk ReCap");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.00");
            DeleteDirectory(@"C:\ProgramData\Autodesk\NAVMAN\11.0");
            DeleteDirectory(@"C:\Program Files\Autodesk\Navisworks 2014 64 bit Exporter Plug-ins");
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Navisworks\2014");
            DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Navisworks 2014 32 bit Exporter Plug-ins");
            DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Navisworks\2014");
            if (logMessage != null)
            {
                logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 8. 已清理程序数据残留文件", DateTime.Now));
            }
            // The final report is 90, and the method returns with no overall summary line. The
            // per-stage log messages are the only record of which stages ran.
            if (updateProgress != null) updateProgress.Invoke(90);
        }
    }
}
