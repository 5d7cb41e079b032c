/*
 * Removes what a Revit 2019 installation leaves on a machine: folders, shortcuts, a service,
 * running processes and registry keys. CleanRevit2019 runs this as one fixed sequence of steps,
 * with numbered log lines and rising progress values. Two directories are read from registry keys
 * that later steps delete, so those reads come first. Per-user installer keys depend on the
 * current user's SID, and per-user folders depend on the Shell Folders values; each of these
 * groups is skipped when its value is empty. The shared-components flag adds a second block that
 * removes licensing, sign-in and material-library items.
 */
using System;
using System.IO;
using System.Management;
using System.ServiceProcess;
using Microsoft.Win32;
using Norreren;

namespace Norreren
{
    public partial class RevitCleaner : ICleaner
    {
        /// <summary>
        /// Runs every cleanup step in order and returns nothing. Both callbacks may be null, and
        /// each call to them is guarded separately. When cleanSharedComponents is false, the
        /// shared-component block at the end is replaced by a single log line.
        /// </summary>
        private void CleanRevit2019(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // Every log line starts with the local time in 24-hour form, so a message sent at
            // 2:05:09 PM reads "[14:05:09] ...".
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] ===== 开始清理 Revit 2019 =====");
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 1. 本次清理版本号：AutoDesk Revit 2019");
            // Progress starts at 20 rather than 0 and rises in fixed steps to 90 by the end of the
            // method.
            if (updateProgress != null) updateProgress(20);

            // 2. 读取安装目录
            string installDir = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Revit\2019\REVIT-05:0804", "InstallationLocation", logMessage);
            // installDir comes from the InstallationLocation value under
            // SOFTWARE\Autodesk\Revit\2019. That key is in the list deleted further down, so this
            // read has to happen before that deletion. A null result is shown as "未找到" in the log.
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 2. 读取安装目录: {installDir ?? "未找到"}");
            // The directory is deleted only when the value is non-empty and IsRootDirectory
            // returns false. A null, empty or root path falls through to the skip message.
            if (!string.IsNullOrEmpty(installDir) && !IsRootDirectory(installDir))
            {
                DeleteDirectory(installDir);
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 3. 已删除软件安装目录：{installDir}");
            }
            else
            {
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 3. 安装目录未找到或为根目录，跳过删除");
            }

            // INSTALLDIR is read from the UPI2 key {941030D0-...}, which is also in the vendor-key
            // list deleted below, so it too must be read before that step.
            string appMgrDir = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{941030D0-1900-0410-0000-818BB38A95FC}", "INSTALLDIR", logMessage);
            // This uses the same non-empty and not-root guard as the install directory, but it has
            // no else branch and writes no log line.
            if (!string.IsNullOrEmpty(appMgrDir) && !IsRootDirectory(appMgrDir))
            {
                DeleteDirectory(appMgrDir);
            }

            if (updateProgress != null) updateProgress(30);

            // 开始菜单
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Revit 2019");
            // Besides the Revit 2019 folder, the all-users Start Menu loses the Chinese-named
            // desktop-app folder, a worksharing shortcut and the IronPython 2.7 folder.
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 桌面应用程序");
            DeleteFile(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Worksharing Monitor for Autodesk Revit 2019.lnk");
            // The IronPython folder is removed outright, with no check whether anything else uses
            // it.
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\IronPython 2.7");
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 4. 已清理开始菜单相关信息");
            if (updateProgress != null) updateProgress(40);

            // 桌面快捷方式
            DeleteFile(@"C:\Users\Public\Desktop\Revit 2019.lnk");
            // Both the English-named and the Chinese-named desktop-app shortcut are tried on the
            // public desktop.
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk Desktop App.lnk");
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk 桌面应用程序.lnk");
            DeleteFile(@"C:\Users\Public\Desktop\Worksharing Monitor for Autodesk Revit 2019.lnk");
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 5. 已清理桌面软件关联图标");
            if (updateProgress != null) updateProgress(50);

            // 停止服务和结束进程
            StopService("AdAppMgrSvc");
            // The service is stopped and its processes are ended before the directory below is
            // deleted. On Windows, files held open by a running process usually cannot be removed.
            KillProcess("AutodeskDesktopApp.exe");
            KillProcess("AdAppMgrSvc.exe");
            KillProcess("GenuineService.exe");
            // This removes the desktop-app directory under Program Files (x86) as soon as its
            // processes are gone.
            DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App");

            // 清理主程序注册表
            string[] mainProgInstallerIds = {
                "120ACC4D5865D3A4D971B68F5C50E3D0", "608ED3355CE737A448B100170121A657", "6AF16706CE5E2CD46A8D50D1CCA2C466",
                "AEADABE1F0A13E0448C8D08D5C5E1AD0", "01D6D35F57A793A4C8353A8D557C5CA0", "0A4B643700910150000007C5D0680240",
                "0D03014900910140000018B83BA859CF", "11BEA6E87ECEA574BBD7D176912B8FAB", "4E00FA28109101000000CF0E8F07369F",
                "4EB483AA109101000000797E7D0DB071", "73F670EDAC06CDB45A3A3B00ED4A53C8", "837E3605109101000000B7B7A90B6B69",
                "85D0D1B79A2EB004693668DF65BC449B", "8E218517109101000000BB8B4919B164", "96F7589F75B92FD49803A7D4F5D86553",
                "B80F7744109101000000A9908D43FD5F"
            };
            // Each of the 16 ids becomes a key under HKLM SOFTWARE\Classes\Installer\Products.
            // Fifteen of them reappear in the UserData list below. The remaining one, 01D6D35F...,
            // has its UserData key removed only in the shared-components block.
            foreach (var id in mainProgInstallerIds)
            {
                DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\Classes\Installer\Products\{id}");
            }
            // Step 6 is logged here, before the other main-program registry lists are processed.
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 6. 已清理主程序注册表关联信息");

            // These are vendor keys under HKLM. They include SOFTWARE\Autodesk\Revit\2019 and UPI2
            // {941030D0-...}, the two keys read at the top of the method.
            string[] mainProgSubKeys = {
                @"SOFTWARE\Autodesk\Autodesk Desktop App", @"SOFTWARE\Autodesk\Extensions\2019", @"SOFTWARE\Autodesk\Fabrication 2019",
                @"SOFTWARE\Autodesk\Revit\2019", @"SOFTWARE\Autodesk\Revit\Autodesk Revit 2019",
                @"SOFTWARE\Autodesk\Revit\Worksharing Monitor for Autodesk Revit 2019", @"SOFTWARE\Autodesk\Workflow\2017.0",
                @"SOFTWARE\Autodesk\UPI2\{5E47699C-B0DE-443F-92AE-1D1334499D5E}", @"SOFTWARE\Autodesk\UPI2\{7346B4A0-1900-0510-0000-705C0D862004}",
                @"SOFTWARE\Autodesk\UPI2\{941030D0-1900-0410-0000-818BB38A95FC}"
            };
            foreach (var path in mainProgSubKeys) DeleteRegistryKey(RegistryHive.LocalMachine, path);

            // These keys sit under HKCU, so they affect only the account running the cleaner.
            string[] mainProgCurrentUserSubKeys = {
                @"SOFTWARE\Autodesk\Revit\Autodesk Revit 2019", @"SOFTWARE\Autodesk\Revit\Shortcuts\Revit 2019",
                @"SOFTWARE\Autodesk\Revit\Shortcuts\Worksharing Monitor for Autodesk Revit 2019"
            };
            foreach (var path in mainProgCurrentUserSubKeys) DeleteRegistryKey(RegistryHive.CurrentUser, path);

            // Uninstall entries under HKLM, some named by GUID and some by display name. The last
            // six are written with their full WOW6432Node path, the 32-bit registry branch on
            // 64-bit Windows.
            string[] mainProgUninstallSubKeys = {
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{533DE806-7EC5-4A73-841B-007110126A75}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{60761FA6-E5EC-4DC2-A6D8-051DCC2A4C66}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D4CCA021-5685-4A3D-9D17-6BF8C5053E0D}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{4477F08B-1901-0010-0000-9A09D834DFF5}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5063E738-1901-0010-0000-7B7B9AB0B696}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5E47699C-B0DE-443F-92AE-1D1334499D5E}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{715812E8-1901-0010-0000-BBB894911B46}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7346B4A0-1900-0510-0000-705C0D862004}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7B1D0D58-E2A9-400B-9663-86FD56CB44B9}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{82AF00E4-1901-0010-0000-FCE0F87063F9}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{8E6AEB11-ECE7-475A-BB7D-1D6719B2F8BA}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{941030D0-1900-0410-0000-818BB38A95FC}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AA384BE4-1901-0010-0000-97E7D7D00B17}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{DE076F37-60CA-4BDC-A5A3-B300DEA4358C}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{F1AA809A-3D47-4FB9-8854-93E070C66A20}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{F9857F69-9B57-4DF2-8930-7A4D5F8D5635}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Collaboration for Revit 2019", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Revit 2019",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Revit 2019 MEP Fabrication Configuration - Imperial", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Revit 2019 MEP Fabrication Configuration - Metric",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Revit Content Libraries 2019", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Revit Model Review 2019",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Workflows 2019", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Batch Print for Autodesk Revit 2019",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Dynamo Core 1.3", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Dynamo Revit 1.3",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\eTransmit for Autodesk Revit 2019", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Revit 2019",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Revit Content Libraries 2019", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Revit 2019 SP10",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Worksharing Monitor for Autodesk Revit 2019", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Personal Accelerator for Revit",
                @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Desktop App", @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Dynamo Revit 1.3.3",
                @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\FormIt Converter For Revit 2019", @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{713bacc6-d47d-471d-8088-79217b711435}",
                @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{4a64be09-373b-4087-a69d-947ae7542012}", @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{1EBADAEA-1A0F-40E3-848C-0DD8C5E5A10D}"
            };
            foreach (var path in mainProgUninstallSubKeys) DeleteRegistryKey(RegistryHive.LocalMachine, path);

            // S-1-5-18 is the well-known LocalSystem SID, under which Windows Installer records
            // per-machine product data. This list mirrors the Products ids above, except for
            // 01D6D35F....
            string[] mainProgUserDataKeys = {
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0A4B643700910150000007C5D0680240",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0D03014900910140000018B83BA859CF",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\11BEA6E87ECEA574BBD7D176912B8FAB",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4E00FA28109101000000CF0E8F07369F",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4EB483AA109101000000797E7D0DB071",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\73F670EDAC06CDB45A3A3B00ED4A53C8",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\837E3605109101000000B7B7A90B6B69",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\85D0D1B79A2EB004693668DF65BC449B",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\8E218517109101000000BB8B4919B164",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\96F7589F75B92FD49803A7D4F5D86553",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\B80F7744109101000000A9908D43FD5F",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\120ACC4D5865D3A4D971B68F5C50E3D0",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\608ED3355CE737A448B100170121A657",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\6AF16706CE5E2CD46A8D50D1CCA2C466",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\AEADABE1F0A13E0448C8D08D5C5E1AD0"
            };
            foreach (var path in mainProgUserDataKeys) DeleteRegistryKey(RegistryHive.LocalMachine, path);

            // When this returns null or empty, the whole per-user block below is skipped, and so
            // is the per-user key in the shared-components block.
            string currentUserSid = GetCurrentUserSid();
            if (!string.IsNullOrEmpty(currentUserSid))
            {
                // The same two ids are used in three places: HKLM UserData under the user's SID,
                // HKCU Installer\Products and HKCU Installer\Features.
                string[] sidUserDataKeys = {
                    $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentUserSid}\Products\A908AA1F74D39BF48845390E076CA602",
                    $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentUserSid}\Products\C99674E5ED0BF34429EAD1314394D9E5"
                };
                // These per-user UserData keys still live in HKLM, with the SID as the path
                // segment.
                foreach (var key in sidUserDataKeys) DeleteRegistryKey(RegistryHive.LocalMachine, key);

                string[] currentUserInstallerPaths = {
                    @"SOFTWARE\Microsoft\Installer\Products\A908AA1F74D39BF48845390E076CA602", @"SOFTWARE\Microsoft\Installer\Products\C99674E5ED0BF34429EAD1314394D9E5"
                };
                // Per-user product registrations under HKCU are deleted for the same two ids.
                foreach (var path in currentUserInstallerPaths) DeleteRegistryKey(RegistryHive.CurrentUser, path);

                string[] currentUserInstallerFeatures = {
                    @"SOFTWARE\Microsoft\Installer\Features\A908AA1F74D39BF48845390E076CA602", @"SOFTWARE\Microsoft\Installer\Features\C99674E5ED0BF34429EAD1314394D9E5"
                };
                // The matching feature keys under HKCU are deleted last for those ids.
                foreach (var path in currentUserInstallerFeatures) DeleteRegistryKey(RegistryHive.CurrentUser, path);
            }

            // Step 7 covers every registry list from the Uninstall entries onward.
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 7. 已清理软件安装位置及相关注册表信息");
            // Progress jumps from 50 to 70 across all the registry work.
            if (updateProgress != null) updateProgress(70);

            // 软件用户配置及残留文件
            string localAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
            string appData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
            
            // With an empty Local AppData value, the two local folders are not attempted. This
            // avoids Path.Combine producing a relative path.
            if (!string.IsNullOrEmpty(localAppData))
            {
                DeleteDirectory(Path.Combine(localAppData, @"Autodesk\Autodesk Desktop App"));
                DeleteDirectory(Path.Combine(localAppData, @"Autodesk\Revit\Autodesk Revit 2019"));
            }
            // The four roaming folders are attempted only when AppData was found.
            if (!string.IsNullOrEmpty(appData))
            {
                DeleteDirectory(Path.Combine(appData, @"Autodesk Desktop App"));
                // The add-in folder for 2019 is removed here; the machine-wide add-in folder is
                // removed in the ProgramData step.
                DeleteDirectory(Path.Combine(appData, @"Autodesk\Revit\Addins\2019"));
                DeleteDirectory(Path.Combine(appData, @"Autodesk\Revit\Autodesk Revit 2019"));
                DeleteDirectory(Path.Combine(appData, @"Autodesk\RVT\2019"));
            }
            // Step 8 is logged even when both Shell Folders values were empty and nothing was
            // attempted.
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 8. 已清理软件用户配置信息文件");
            if (updateProgress != null) updateProgress(80);

            // 程序数据
            DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.05");
            // Unlike the install directory, these locations are written out in full on drive C
            // rather than read from the registry.
            DeleteDirectory(@"C:\ProgramData\Autodesk\Revit\Addins\2019");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Revit Server 2019");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Revit Steel Connections 2019");
            DeleteDirectory(@"C:\ProgramData\Autodesk\RVT\2019");
            // Both the "RVT\2019" and the "RVT 2019" spellings are deleted.
            DeleteDirectory(@"C:\ProgramData\Autodesk\RVT 2019");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Structural\Common Data\2019");
            // Two single files are removed from shared ProgramData folders; the folders themselves
            // stay.
            DeleteFile(@"C:\ProgramData\Autodesk\CADManagerCtrlUtility\RVT_2019.xml");
            DeleteFile(@"C:\ProgramData\Autodesk\Synergy\WorkflowHost2019.syncfg");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Workflows\9.0");
            // Program Files folders for the companion tools whose Uninstall entries were deleted
            // earlier, such as Batch Print, eTransmit and Model Review.
            DeleteDirectory(@"C:\Program Files\Autodesk\Batch Print for Revit 2019");
            DeleteDirectory(@"C:\Program Files\Autodesk\Collaboration for Revit 2019");
            DeleteDirectory(@"C:\Program Files\Autodesk\eTransmit for Revit 2019");
            DeleteDirectory(@"C:\Program Files\Autodesk\FormItConverterForRevit2019");
            DeleteDirectory(@"C:\Program Files\Autodesk\Revit Model Review 2019");
            DeleteDirectory(@"C:\Program Files\Autodesk\Workflows Application 2019");
            DeleteDirectory(@"C:\Program Files\Autodesk\Worksharing Monitor for Revit 2019");
            // These Common Files folders are limited to their 2019 subfolders, so other versions'
            // folders under the same parent are left alone.
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Extensions 2019");
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Structural\COM\2019");
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Shell\2019");
            DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App");
            // Fabrication data lives under the public Documents folder, not under ProgramData.
            DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\Fabrication 2019");
            // These Dynamo 1.3 folders match the Dynamo Core 1.3 and Dynamo Revit 1.3 Uninstall
            // entries removed above.
            DeleteDirectory(@"C:\Program Files\Dynamo\Dynamo Core\1.3");
            DeleteDirectory(@"C:\Program Files\Dynamo\Dynamo Revit\1.3");
            // Step 9 ends the unconditional part of the cleanup at progress 85.
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 9. 已清理程序数据残留文件");
            if (updateProgress != null) updateProgress(85);

            // 共享组件
            if (cleanSharedComponents)
            {
                // Everything down to the end of this branch runs only when the caller passes true
                // for cleanSharedComponents.
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 开始清理2019版本共享组件");

                // The licensing service is stopped before its Macrovision Shared folder is
                // deleted.
                StopService("FlexNet Licensing Service");
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已停止相关服务");

                // These five HKLM keys include the LocalSystem UserData entry for 01D6D35F...,
                // whose Products key the main list already removed.
                string[] generalSharedKeys = {
                    @"SOFTWARE\Autodesk\UPI2\{F53D6D10-7A75-4A39-8C53-A3D855C7C50A}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{1C891560-9ECD-4234-8BBD-752AFE0682D7}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{F53D6D10-7A75-4A39-8C53-A3D855C7C50A}", @"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{1C891560-9ECD-4234-8BBD-752AFE0682D7}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\01D6D35F57A793A4C8353A8D557C5CA0"
                };
                // Each key is deleted from HKLM with the same helper used in the main section.
                foreach (var key in generalSharedKeys) DeleteRegistryKey(RegistryHive.LocalMachine, key);

                // This reuses the SID read earlier; an empty SID skips just this one key.
                if (!string.IsNullOrEmpty(currentUserSid))
                {
                    // The per-user UserData key for the shared component sits in HKLM under the
                    // user's SID.
                    DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentUserSid}\Products\065198C1DCE94324B8DB57A2EF60287D");
                }

                // The Macrovision Shared folder is deleted after the licensing service is stopped.
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Macrovision Shared");
                // The sign-in process is ended here, before its folders are deleted below.
                KillProcess("AdSSO.exe");
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已结束相关进程");

                // Sixteen keys in total. Four UPI2 GUIDs each also appear as an Uninstall entry,
                // and four Products ids each also appear under LocalSystem UserData.
                string[] ssoKeys = {
                    @"SOFTWARE\Autodesk\UPI2\{7D4DA6F4-7498-4946-ABA3-8010F2FB8405}", @"SOFTWARE\Autodesk\UPI2\{7F0FE09D-E25D-4C59-A1AA-DB17153FC353}",
                    @"SOFTWARE\Autodesk\UPI2\{951BB060-1350-4C93-BD83-D966C51D4005}", @"SOFTWARE\Autodesk\UPI2\{E3807FC8-DD0A-4D6D-89E9-EAADE00C845C}",
                    @"SOFTWARE\Classes\Installer\Products\060BB159053139C4DB389D665CD10450", @"SOFTWARE\Classes\Installer\Products\D90EF0F7D52E95C41AAABD7151F33C35",
                    @"SOFTWARE\Classes\Installer\Products\8CF7083EA0DDD6D4989EAEDA0EC048C5", @"SOFTWARE\Classes\Installer\Products\4F6AD4D789476494BA3A08012FBF4850",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\D90EF0F7D52E95C41AAABD7151F33C35", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\060BB159053139C4DB389D665CD10450",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\8CF7083EA0DDD6D4989EAEDA0EC048C5", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4F6AD4D789476494BA3A08012FBF4850",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{951BB060-1350-4C93-BD83-D966C51D4005}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7F0FE09D-E25D-4C59-A1AA-DB17153FC353}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{E3807FC8-DD0A-4D6D-89E9-EAADE00C845C}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7D4DA6F4-7498-4946-ABA3-8010F2FB8405}"
                };
                // All sixteen keys are deleted from HKLM.
                foreach (var key in ssoKeys) DeleteRegistryKey(RegistryHive.LocalMachine, key);

                // The program folder and the ProgramData folder of the sign-in component are
                // removed after its process was ended.
                DeleteDirectory(@"C:\Program Files\Autodesk\Autodesk AdSSO");
                DeleteDirectory(@"C:\ProgramData\Autodesk\AdSSO");

                // This log line reports the registry clean-up even though the two folder deletions
                // above come after it.
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理Autodesk共享组件注册表");

                // Seven ids, each removed both under Classes\Installer\Products and under
                // LocalSystem UserData, for fourteen keys in all.
                string[] mSCSKeys = {
                    @"SOFTWARE\Classes\Installer\Products\1A181501C3107EE43A8699F97DDE59A0", @"SOFTWARE\Classes\Installer\Products\577918E2C49ECC24C9D5BA2BDABA7C2C",
                    @"SOFTWARE\Classes\Installer\Products\90DD0CCA02E72974785DDBEB04025648", @"SOFTWARE\Classes\Installer\Products\B1C4AAA3AD15D784183A2443BD9B8A9F",
                    @"SOFTWARE\Classes\Installer\Products\C2EE96F843CD6474B974571141B74D0B", @"SOFTWARE\Classes\Installer\Products\FA8968701BB81364680D9DF1EE412765",
                    @"SOFTWARE\Classes\Installer\Products\8B977F7726234104799E636D39A39140", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\1A181501C3107EE43A8699F97DDE59A0",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\577918E2C49ECC24C9D5BA2BDABA7C2C", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\90DD0CCA02E72974785DDBEB04025648",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\B1C4AAA3AD15D784183A2443BD9B8A9F", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\C2EE96F843CD6474B974571141B74D0B",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FA8968701BB81364680D9DF1EE412765", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\8B977F7726234104799E636D39A39140"
                };
                // These keys are deleted from HKLM in one pass.
                foreach (var key in mSCSKeys) DeleteRegistryKey(RegistryHive.LocalMachine, key);

                // Fourteen 32-bit Uninstall entries: seven named by GUID and seven by the 2019
                // material-library display names.
                string[] materialsKeys = {
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{078698AF-8BB1-4631-86D0-D91FEE147256}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{105181A1-013C-4EE7-A368-999FD7ED950A}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{2E819775-E94C-42CC-9C5D-ABB2ADABC7C2}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{3AAA4C1B-51DA-487D-81A3-4234DBB9A8F9}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{8F69EE2C-DC34-4746-9B47-7511147BD4B0}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{ACC0DD09-7E20-4792-87D5-BDBE40206584}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{77F779B8-3262-4014-97E9-36D6933A1904}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Advanced Material Library Base Resolution Image Library 2019",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Advanced Material Library Low Resolution Image Library 2019",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Advanced Material Library Medium Resolution Image Library 2019",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library 2019",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Base Resolution Image Library 2019",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Medium Resolution Image Library 2019",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Low Resolution Image Library 2019"
                };
                // Each entry is deleted from HKLM by its full WOW6432Node path.
                foreach (var key in materialsKeys) DeleteRegistryKey(RegistryHive.LocalMachine, key);

                // Only the 2019 material folder is deleted; material folders for other years under
                // the same parent stay.
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2019");
                // Six 2019 texture sets follow: Base, Medium, PrismBase, PrismLow, PrismMedium and
                // Low.
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2019Base");
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2019Medium");
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2019PrismBase");
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2019PrismLow");
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2019PrismMedium");
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2019Low");

                // One summary line is written for all the material directories.
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已删除2019版本共享组件目录");
            }
            else
            {
                // When the flag is false, nothing shared is touched and only this line is logged.
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已跳过共享组件清理（未勾选共享组件选项）");
            }

            // The last progress value is 90; this method never reports 100.
            if (updateProgress != null) updateProgress(90);
            // The closing log line is written whether or not the shared-component block ran.
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] ===== Revit 2019 清理完成 =====");
        }
    }
}
