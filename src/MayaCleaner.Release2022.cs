/*
 * Removes what one installation of this application release leaves on the machine. The single
 * method CleanMaya2022 runs a fixed sequence: it reads the install folder from the registry and
 * deletes it, kills a process, then removes Start Menu folders, shortcuts, Windows Installer and
 * uninstall registry keys, and per-user and ProgramData folders. Only when cleanSharedComponents
 * is true does it go on to the shared sign-in and licensing components. Every removal goes through
 * the DeleteDirectory, DeleteFile, DeleteRegistryKey, KillProcess and StopService helpers of the
 * partial MayaCleaner class, and the method uses no result from any of them. Progress is reported
 * as fixed, rising percentages, and each stage writes a time-stamped, numbered line; both
 * callbacks may be null and are checked before every call.
 */
using System;
using System.IO;
using System.Management;
using System.ServiceProcess;
using Microsoft.Win32;

namespace Norreren
{
    public partial class MayaCleaner : ICleaner
    {
        /// <summary>
        /// 清理Maya 2022软件残留信息
        /// </summary>
        /// <param name="updateProgress">进度更新回调</param>
        /// <param name="logMessage">日志回调</param>
        /// <param name="cleanSharedComponents">是否清理共享组件</param>
        private void CleanMaya2022(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // 获取程序安装目录（HKEY_LOCAL_MACHINE\SOFTWARE\Autodesk\Maya\2022\Setup\InstallPath）
            string installDir = GetRegistryValue(RegistryHive.LocalMachine,
                @"SOFTWARE\Autodesk\Maya\2022\Setup\InstallPath", "MAYA_INSTALL_LOCATION", logMessage);
            // installDir is null when the registry value is absent. The log then shows the
            // fallback text instead of an empty path, and the run continues because the later
            // steps use fixed or separately read paths that do not depend on it.
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 1. 读取安装目录: {1}", DateTime.Now, installDir ?? "未找到"));
            // Progress values are fixed milestones, not counts of deleted items: 20 here, then 25,
            // 35, 45, 60, 70, 80, 90 and 100. The callback therefore sees the same nine rising
            // values whether or not shared components are cleaned.
            if (updateProgress != null) updateProgress(20);

            // 删除安装目录
            if (!string.IsNullOrEmpty(installDir) && !IsRootDirectory(installDir))
            {
                // Reached only for a non-empty path that IsRootDirectory does not flag. A registry
                // value that IsRootDirectory treats as a root is therefore never passed to
                // DeleteDirectory.
                DeleteDirectory(installDir);
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 2. 已删除安装目录：{1}", DateTime.Now, installDir));
            }
            else
            {
                // One message covers both cases, a null or empty value and a value flagged as a
                // root, so the log does not say which of the two applied.
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 2. 安装目录未找到或为根目录，跳过删除", DateTime.Now));
            }
            // 终止相关进程
            KillProcess("GenuineService.exe");
            // Written unconditionally, whether or not a matching process was running. The process
            // is killed before the Genuine Service folder is deleted on the next step, since files
            // held open by a running process typically cannot be removed.
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 3. 已终止相关进程", DateTime.Now));
            if (updateProgress != null)
                updateProgress(25);

            // 删除Autodesk Genuine Service相关目录
            DeleteDirectory(@"C:\ProgramData\Autodesk\Genuine Service");
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 4. 已删除Genuine Service目录", DateTime.Now));

            // 删除开始菜单下的相关目录（Autodesk）
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Maya 2022");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Licensing");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Access");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Allegorithmic\Substance in Maya");
            // Reads the current user's roaming AppData folder from the Shell Folders key. The same
            // value is reused below for the Quick Launch shortcut and for the per-user settings
            // folder, so it is read once here, before all three uses.
            string appData = GetRegistryValue(RegistryHive.CurrentUser,
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
            // The null-coalescing to an empty string keeps Path.Combine from receiving null, which
            // it rejects with an exception. With an empty first part, the result is just the
            // relative path that follows it.
            DeleteDirectory(Path.Combine(appData ?? "", @"Microsoft\Windows\Start Menu\Programs\Arnold for Maya 2022"));
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 5. 已清理开始菜单相关信息", DateTime.Now));
            if (updateProgress != null)
                updateProgress(35);

            // 删除桌面及快速启动栏快捷方式
            DeleteFile(@"C:\Users\Public\Desktop\Maya 2022.lnk");
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk Maya 2022.lnk");
            // Uses the same empty-string guard as the Start Menu path above, so a missing AppData
            // value cannot make Path.Combine throw here either.
            DeleteFile(Path.Combine(appData ?? "", @"Microsoft\Internet Explorer\Quick Launch\Maya 2022.lnk"));
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 6. 已清理桌面软件关联图标", DateTime.Now));
            if (updateProgress != null)
                updateProgress(45);

            // 删除Installer Products相关注册表（LocalMachine）
            string[] regPaths1 = new string[] {
                @"SOFTWARE\Classes\Installer\Products\F62CE7920D9624943A5214ECF8B1DDF3",
                @"SOFTWARE\Classes\Installer\Products\25A02757589D97C4DBCD246834B7DDB8",
                @"SOFTWARE\Classes\Installer\Products\2965A6C30878D5844ABEBF4D5E7C496E",
                @"SOFTWARE\Classes\Installer\Products\600BE97855A43784B85C12382B5B0E5F",
                @"SOFTWARE\Classes\Installer\Products\96609DD0BAC5C9849B5D8DEFE43E2553",
                @"SOFTWARE\Classes\Installer\Products\BA52CB2DC8C9B984B99B0E4CDF5FBB22",
                @"SOFTWARE\Classes\Installer\Products\C651AE2FFCBF33945B15E72F6E79F066",
                @"SOFTWARE\Classes\Installer\Products\5E2DD7914638A3144980034384135EDA",
                @"SOFTWARE\Classes\Installer\Products\7B8F8A2838CA1B34597684CAD8E4E5C5",
                @"SOFTWARE\Classes\Installer\Products\CB2B490552D340C4C90205DDFD1F017B",
                @"SOFTWARE\Classes\Installer\Products\1B7BD5C181ECC8340B17A36D8BDA5A0A",
                @"SOFTWARE\Classes\Installer\Products\52BA70FADE3490746836D4623ADDAA90",
                @"SOFTWARE\Classes\Installer\Products\547122727387E104E8A2B2218789762B",
                @"SOFTWARE\Classes\Installer\Products\BB3B430DD0942A6419C4A36EE84F1692",
                @"SOFTWARE\Classes\Installer\Products\31781405F5619A04596BD5E093123F23",
                @"SOFTWARE\Classes\Installer\Products\3FAD13CAA579F5140AD2AFA54EB19AC5",
                @"SOFTWARE\Classes\Installer\Products\5046ED12ED1996A48ABF8483747F206C",
                @"SOFTWARE\Classes\Installer\Products\C881262EDE606584D83F2F1C5FB3AA80",
                @"SOFTWARE\Classes\Installer\Products\2910CF2EB040FF4458CB4DC6586C292F",
                @"SOFTWARE\Classes\Installer\Products\0B8FF7D8D47846046A9BAFDF55CE3365"
            };
            // Each entry is a key under the Windows Installer product registrations, named by an
            // installer product code. The same twenty codes are deleted again under the S-1-5-18
            // UserData tree in regPaths3, so each product is cleared in both places.
            foreach (string reg in regPaths1)
            {
                DeleteRegistryKey(RegistryHive.LocalMachine, reg);
            }
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 7. 已清理主程序注册表关联信息", DateTime.Now));

            // 删除主程序的注册表（LocalMachine）
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Maya\2022");
            // The whole 2022 key under SOFTWARE\Autodesk\Maya was removed just above, taking the
            // Setup\InstallPath entry with it. That is why the install path has to be read at the
            // very start of the method, before this point.
            string[] upiPaths = new string[] {
                @"SOFTWARE\Autodesk\UPI2\{71F97BBD-FED4-444D-8197-96A925247570}",
                @"SOFTWARE\Autodesk\UPI2\{0E80239C-A7D6-4837-A25E-797906A9A127}",
                @"SOFTWARE\Autodesk\UPI2\{185CE8F0-BDD5-4B92-9C0A-037DA43C738B}",
                @"SOFTWARE\Autodesk\UPI2\{5752D348-EB45-4BF3-9682-1D13270DB864}",
                @"SOFTWARE\Autodesk\UPI2\{98B87E8B-9202-408C-A023-CDE27EFD7BE4}",
                @"SOFTWARE\Autodesk\UPI2\{C9DEBFD3-72D9-3A3F-8733-EE2AB4290F0D}",
                @"SOFTWARE\Autodesk\UPI2\{766D85C8-968B-4A77-8A03-456D1595124E}",
                @"SOFTWARE\Autodesk\UPI2\{90AE2199-5E04-4BEB-8CF9-6A8E43FDEFD3}",
                @"SOFTWARE\Autodesk\UPI2\{DBFA49F3-AF6D-484A-9587-95D0618D41CF}"
            };
            foreach (string reg in upiPaths)
            {
                DeleteRegistryKey(RegistryHive.LocalMachine, reg);
            }
            // 删除阿诺德渲染器安装路径
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Maya2022");
            // The empty value name selects the key's default (unnamed) value. This read must come
            // before the MtoA2022 key itself is deleted a few lines below, or the folder path
            // could no longer be read.
            string alembicPath = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\MtoA2022", "", logMessage);
            // Only a null or empty value is skipped here. Any other string read from the key is
            // handed straight to DeleteDirectory.
            if (!string.IsNullOrEmpty(alembicPath))
                DeleteDirectory(alembicPath);
            // 删除MtoA2022及相关卸载键（CurrentUser）
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\MtoA2022");
            // This uninstall entry is removed from the current user's hive. The machine-wide
            // uninstall entries that follow are removed from LocalMachine instead.
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\MtoA2022");
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 8. 已清理阿诺德渲染器相关信息", DateTime.Now));

            // 删除卸载注册表信息（LocalMachine）
            string[] regPaths2 = new string[] {
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{1C5DB7B1-CE18-438C-B071-3AD6B8ADA5A0}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{297EC26F-69D0-4942-A325-41CE8F1BDD3F}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{15719EED-B266-3AFE-9C42-6FDEE054EE2B}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0DD90669-5CAB-489C-B9D5-D8FE4EE35235}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{3275b177-e217-4a4d-9a5f-c215a422d225}_is1",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{3C6A5692-8780-485D-A4EB-FBD4E5C794E6}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{75720A52-D985-4C79-BDDC-4286437BDD8B}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{879EB006-4A55-4873-8BC5-2183B2B5E0F5}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{9D725D29-4BE6-3ED9-A585-F4D5E20CECEE}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D2BC25AB-9C8C-489B-9BB9-E0C4FDF5BB22}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{F2EA156C-FBCF-4933-B551-7EF2E6970F66}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{197DD2E5-8364-413A-9408-30344831E5AD}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5094B2BC-3D25-4C04-9C20-50DDDFF110B7}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{82A8F8B7-AC83-43B1-9567-48AC8D4E5E5C}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{9CF605B0-2F2D-378F-9603-68A2199ECE65}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{21DE6405-91DE-4A69-A8FB-483847F702C6}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{27221745-7837-401E-8E2A-2B12789867B2}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AF07AB25-43ED-4709-8663-4D26A3DDAA09}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D034B3BB-490D-46A2-914C-3AE68EF46129}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D89F8901-70E4-303B-8299-0F706CEB5057}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{50418713-165F-40A9-95B6-5D0E3921F332}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5563FA4B-81AF-3CF5-BAFB-8003FF495BCC}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AC31DAF3-975A-415F-A02D-FA5AE41BA95C}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{E262188C-06ED-4856-8DF3-F2C1F53BAA08}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{eeb3668b-f537-4419-a91d-a9286c317893}_is1",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{E2FC0192-040B-44FF-85BC-D46C85C692F2}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{E98689A3-7C58-337A-9B98-61D615E97964}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{6F2BE07F-E6DC-34DF-AB24-C57E3470BF69}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{8D7FF8B0-874D-4064-A6B9-FAFD55EC3356}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Rokoko Motion Library 2.0.0",
                @"SOFTWARE\WOW6432Node\Autodesk\Autodesk Application Manager"
            };
            // regPaths2 mixes uninstall entries keyed by GUID, two keyed by GUID with an _is1
            // suffix, one keyed by a display name, and one WOW6432Node path in the 32-bit registry
            // view. All of them are deleted from LocalMachine in the listed order.
            foreach (string reg in regPaths2)
            {
                DeleteRegistryKey(RegistryHive.LocalMachine, reg);
            }

            // 删除Installer UserData相关注册表（LocalMachine）
            string[] regPaths3 = new string[] {
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\1B7BD5C181ECC8340B17A36D8BDA5A0A",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F62CE7920D9624943A5214ECF8B1DDF3",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\25A02757589D97C4DBCD246834B7DDB8",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\2965A6C30878D5844ABEBF4D5E7C496E",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\600BE97855A43784B85C12382B5B0E5F",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\96609DD0BAC5C9849B5D8DEFE43E2553",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\BA52CB2DC8C9B984B99B0E4CDF5FBB22",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\C651AE2FFCBF33945B15E72F6E79F066",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\5E2DD7914638A3144980034384135EDA",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7B8F8A2838CA1B34597684CAD8E4E5C5",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\CB2B490552D340C4C90205DDFD1F017B",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\5046ED12ED1996A48ABF8483747F206C",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\52BA70FADE3490746836D4623ADDAA90",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\547122727387E104E8A2B2218789762B",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\BB3B430DD0942A6419C4A36EE84F1692",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\31781405F5619A04596BD5E093123F23",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\3FAD13CAA579F5140AD2AFA54EB19AC5",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\C881262EDE606584D83F2F1C5FB3AA80",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\2910CF2EB040FF4458CB4DC6586C292F",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0B8FF7D8D47846046A9BAFDF55CE3365"
            };
            // These are the same twenty product codes as in regPaths1, listed in a different
            // order, here under the installer data of the S-1-5-18 account. Order does not matter,
            // since each key is deleted by its own call.
            foreach (string reg in regPaths3)
            {
                DeleteRegistryKey(RegistryHive.LocalMachine, reg);
            }
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 9. 已清理软件安装位置注册表信息", DateTime.Now));
            // Progress jumps from 45 to 60 here because this milestone covers all of the registry
            // lists processed since the shortcut step.
            if (updateProgress != null)
                updateProgress(60);

            // 删除残留文件
            string localAppData = GetRegistryValue(RegistryHive.CurrentUser,
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
            // The local AppData folder comes from the same Shell Folders key as AppData and gets
            // the same empty-string guard, so a missing value cannot make Path.Combine throw.
            DeleteDirectory(Path.Combine(localAppData ?? "", @"Genuine Autodesk Service"));
            // Only the 2022 settings folder under roaming AppData is removed. Sibling folders for
            // other versions under the same parent are left in place.
            DeleteDirectory(Path.Combine(appData ?? "", @"Autodesk\MAYA\2022"));
            DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\Maya\2022");
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 10. 已清理软件用户配置信息文件", DateTime.Now));
            if (updateProgress != null)
                updateProgress(70);

            DeleteDirectory(@"C:\ProgramData\Autodesk\Genuine Service");
            // Where this list names a Program Files folder of an add-on, it targets only its 2022
            // or Maya2022 subfolder. The parent folders of those add-ons remain.
            DeleteDirectory(@"C:\Program Files\Autodesk\Genuine Service");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Genuine Autodesk Service");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Uninstallers\Autodesk Maya 2022");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Uninstallers\Autodesk Genuine Service");
            DeleteDirectory(@"C:\Program Files\Autodesk\Bifrost\Maya2022");
            DeleteDirectory(@"C:\Program Files\Autodesk\MayaUSD\Maya2022");
            DeleteDirectory(@"C:\Program Files\Rokoko Motion Library\Maya\2022");
            DeleteDirectory(@"C:\Program Files\Allegorithmic\Substance in Maya\2022");
            DeleteDirectory(@"C:\Program Files\Allegorithmic\Adobe Substance 3D for Maya\2022");
            DeleteDirectory(@"C:\ProgramData\Autodesk\ODIS\metadata");
            // Only the metadata folder and Install.db under ODIS are removed unconditionally. The
            // whole ODIS folder is deleted only in the shared-components branch below.
            DeleteFile(@"C:\ProgramData\Autodesk\ODIS\Install.db");
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 11. 已清理程序数据残留文件", DateTime.Now));
            if (updateProgress != null)
                updateProgress(80);

            // 删除共享组件
            if (cleanSharedComponents)
            {
                // The service stop and process kills come first in this branch because the folders
                // deleted afterwards hold these programs' files, which can stay in use while they
                // run.
                StopService("Autodesk Access Service Host");
                KillProcess("AdSSO.exe");
                KillProcess("AdskAccessCore.exe");
                KillProcess("AdskAccessUIHost.exe");
                KillProcess("ADPClientService.exe");
                KillProcess("AdskAccessServiceHost.exe");
                KillProcess("AdskAccessService.exe");
                KillProcess("AdskIdentityManager.exe");
                // This product code is removed from both the Installer Products tree and the
                // S-1-5-18 UserData tree, the same pairing used for the main product codes in
                // regPaths1 and regPaths3.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\82971E35CA02D5243AAC8DEDCF2F8196");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{6E623072-F62E-408C-B4B6-E4A5EA3D3208}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{06014D49-5D64-4A3C-B2F6-F5FF58379430}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A3158B3E-5F28-358A-BF1A-9532D8EBC811}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{53E17928-20AC-425D-A3CA-D8DEFCF21869}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Identity Manager");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\82971E35CA02D5243AAC8DEDCF2F8196");
                DeleteDirectory(@"C:\Program Files\Autodesk\AdODIS");
                DeleteDirectory(@"C:\Program Files\Autodesk\AdskIdentityManager");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk\AdpDesktopSDK");
                DeleteDirectory(@"C:\Program Files\Autodesk\Autodesk AdSSO");
                // Deletes the entire ODIS folder under ProgramData, which contains the metadata
                // folder and Install.db already targeted unconditionally above.
                DeleteDirectory(@"C:\ProgramData\Autodesk\ODIS");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Access");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\ODIS");
                // The licensing service and its agent are handled last within the branch. Each is
                // stopped right before its own two folders are deleted.
                StopService("AdskLicensingService");
                KillProcess("AdskLicensingAgent.exe");
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AdskLicensing");
                DeleteDirectory(@"C:\ProgramData\Autodesk\AdskLicensingService");
                // Step 12 is logged only inside this branch, so without shared cleanup the log
                // numbering goes from step 11 straight to step 13.
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 12. 已清理共享组件", DateTime.Now));
            }
            // Reported outside the branch, so progress moves from 80 to 90 whether or not shared
            // components were cleaned.
            if (updateProgress != null)
                updateProgress(90);

            // The completion message and the final 100 are sent every time the method reaches its
            // end, regardless of which earlier items actually existed.
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 13. Maya 2022 清理完成", DateTime.Now));
            if (updateProgress != null)
                updateProgress(100);
        }
    }
}
