/*
 * Removes what a 3ds Max 2020 installation leaves behind, as one fixed sequence in Clean3Dmax2020.
 * It reads the install directory from the registry and deletes it, stops a service and kills
 * processes, then deletes Start menu folders, desktop shortcuts, registry keys under LocalMachine
 * and CurrentUser, per-user folders and ProgramData folders, and optionally shared components.
 * Helper methods of MaxCleaner such as GetRegistryValue, DeleteDirectory, DeleteFile,
 * DeleteRegistryKey and KillProcess do the work, each called with hard-coded paths. Progress rises
 * through fixed percentages from 10 to 90, and each step logs a timestamped line. The install
 * directory must be read before its own registry key is deleted further down.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace Norreren
{
    public partial class MaxCleaner : ICleaner
    {
        /// <summary>
        /// Both delegates are invoked with ?. so either may be null and the cleanup still runs,
        /// just without progress or log output. cleanSharedComponents decides whether the final
        /// SSO, material library and licensing block runs. No helper's return value is checked, so
        /// the method carries on to the end whatever each deletion does.
        /// </summary>
        private void Clean3Dmax2020(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // 开始清理
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] ===== 开始清理 3ds Max 2020 =====");
            
            // 1. 读取注册表获取安装目录
            string installDir = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\3dsMax\22.0", "Installdir", logMessage);
            // When the registry value is missing (null) the log shows the placeholder text
            // instead; an empty string is logged as it is.
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 1. 读取安装目录: {installDir ?? "未找到"}");
            updateProgress?.Invoke(10);

            // The directory is skipped when the value is null or empty, or when IsRootDirectory
            // returns true for it. The step-2 log line is written only inside this branch, so a
            // skipped directory leaves no step 2 in the log.
            if (!string.IsNullOrEmpty(installDir) && !IsRootDirectory(installDir))
            {
                DeleteDirectory(installDir);
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 2. 已删除安装目录：{installDir}");
            }
            // Progress 15 is reported whether or not the install directory was deleted.
            updateProgress?.Invoke(15);

            // 2. 停止服务并终止进程
            StopService("AdAppMgrSvc");
            // The service is stopped and these four processes are killed before the Desktop App
            // and Genuine Service folders below are deleted, since Windows will not delete files
            // that a running process holds open.
            KillProcess("ADPClientService");
            KillProcess("AutodeskDesktopApp");
            KillProcess("AdAppMgrSvc");
            KillProcess("GenuineService");
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 3. 已停止AdAppMgrSvc服务并终止相关进程");
            updateProgress?.Invoke(18);

            // 删除硬编码路径
            DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App");
            
            // The user name is put into C:\Users\{name} paths here and again in step 8.
            string currentUserName = GetCurrentUserName();
            DeleteDirectory($@"C:\Users\{currentUserName}\Autodesk\Genuine Service");
            updateProgress?.Invoke(20);

            // 3. 清理开始菜单
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 3ds Max 2020");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Desktop App");
            // The English and the Chinese folder names are both listed, so whichever variant
            // exists is removed.
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 桌面应用程序");
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 4. 已清理开始菜单相关信息");
            updateProgress?.Invoke(25);

            // 4. 清理桌面图标
            DeleteFile(@"C:\Users\Public\Desktop\3ds Max 2020.lnk");
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk Desktop App.lnk");
            // These shortcuts sit on the Public desktop, which is shared by all accounts.
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk 桌面应用程序.lnk");
            
            // This reads the current user's own Desktop folder from Shell Folders. The ?? "" on
            // the next two lines keeps Path.Combine from getting null, which it rejects with an
            // exception.
            string desktop = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Desktop", logMessage);
            DeleteFile(Path.Combine(desktop ?? "", @"3ds Max 2020 - Simplified Chinese.lnk"));
            DeleteFile(Path.Combine(desktop ?? "", @"3ds Max 2020 - English.lnk"));
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 5. 已清理桌面软件关联图标");
            updateProgress?.Invoke(30);

            // 5. 清理主程序注册表
            string[] keysToDelete = new[]
            {
                @"SOFTWARE\Classes\Installer\Products\077B5076A64DCB6438F1F236AD92631B",
                @"SOFTWARE\Classes\Installer\Products\0E617BB000020160000090D72C3F45FD",
                @"SOFTWARE\Classes\Installer\Products\5A140B65295FA9B4DAD58619B529A69E",
                @"SOFTWARE\Classes\Installer\Products\72F93D6309B7C5F4287D29D4178267C0",
                @"SOFTWARE\Classes\Installer\Products\E3BBCD871F0D174489A5665907E7397A",
                @"SOFTWARE\Classes\Installer\Products\FEC820DBD02AEF24CBA813FEA3061F49"
            };

            // Each Installer\Products key is deleted, and then its last path segment is reused as
            // the name of the matching key under the S-1-5-18 UserData branch. Example:
            // "SOFTWARE\Classes\Installer\Products\077B5076A64DCB6438F1F236AD92631B" splits on
            // backslashes into five parts. The last part, "077B5076A64DCB6438F1F236AD92631B",
            // becomes productCode, and the inner call deletes
            // ...\S-1-5-18\Products\077B5076A64DCB6438F1F236AD92631B.
            foreach (string key in keysToDelete)
            {
                DeleteRegistryKey(RegistryHive.LocalMachine, key);
                var match = key.Split('\\');
                // string.Split always returns at least one element, so the Length check always
                // passes. The IsNullOrEmpty test below would only stop a key that ends in a
                // backslash.
                string productCode = match.Length > 0 ? match[match.Length - 1] : null;
                
                if (!string.IsNullOrEmpty(productCode))
                {
                    // S-1-5-18 is the well-known LocalSystem SID, so this targets the UserData
                    // entry filed under that account.
                    DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\{productCode}");
                }
            }
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 6. 已清理主程序注册表关联信息");
            updateProgress?.Invoke(40);

            // 6. 清理软件安装位置注册表
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk Application Manager");
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\backburner\2020.0");
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Help\3dsMax\2020");
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{082F51CE-D023-4939-AAF9-8869A6F64686}");
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{317D67F2-9027-4E85-9ED1-ADF4D765AE02}");
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Desktop App");

            // This is the key the install directory was read from at the start. That read must
            // stay before this deletion, or it would find nothing and the install folder would be
            // left in place.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\3dsMax\22.0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\3dsMax\RegistryVersion24.0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk Desktop App");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\ObjectDBX\R22.0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\RevitEngine\2020");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Rx_3dsMax\2020");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{0BB716E0-2000-0610-0000-097DC2F354DF}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{36D39F27-7B90-4F5C-82D7-924D7128760C}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{56B041A5-F592-4B9A-AD5D-68915B926AE9}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{6705B770-D46A-46BC-831F-2F63DA2936B1}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{BD028CEF-A20D-42FE-BC8A-31EF3A60F194}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\VaultQualified 2020");
            
            // CurrentUser keys cover only the account running the cleaner, not other profiles on
            // the machine.
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\3ds Max 2020");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\3dsMax\22.0");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\3dsMax\RegistryVersion25.0");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Rx_3dsMax\2020");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Autodesk Desktop App");
            
            // The current user's SID names the UserData branch under LocalMachine. It pairs the
            // per-user Installer Products and Features keys deleted from CurrentUser with the
            // machine-side record for the same product code.
            string userSid = GetCurrentUserSid();
            
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\2F76D713720958E4E91DDA4F7D56EA20");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\2F76D713720958E4E91DDA4F7D56EA20");
            DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{userSid}\Products\2F76D713720958E4E91DDA4F7D56EA20");

            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0BB716E0-2000-0610-0000-097DC2F354DF}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{36D39F27-7B90-4F5C-82D7-924D7128760C}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{56B041A5-F592-4B9A-AD5D-68915B926AE9}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{6705B770-D46A-46BC-831F-2F63DA2936B1}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{78DCBB3E-D0F1-4471-985A-6695707E93A7}");
            // Registry key names are case-insensitive, so the lowercase "42fe" here matches the
            // key whatever case it was created with.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{BD028CEF-A20D-42fe-BC8A-31EF3A60F194}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk 3ds Max 2020");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Civil View for 3ds Max 2020 64-bit");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Inventor Server Engine for 3ds Max 2020");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Revit Interoperability for 3ds Max 2020");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\NVIDIA mental ray and IRay feature plugins for 3ds Max 2020");

            // These six paths are the same UserData keys the keysToDelete loop builds. Dropping a
            // code from keysToDelete still leaves its UserData key deleted here unless it is also
            // removed from this list.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\077B5076A64DCB6438F1F236AD92631B");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0E617BB000020160000090D72C3F45FD");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\5A140B65295FA9B4DAD58619B529A69E");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\72F93D6309B7C5F4287D29D4178267C0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E3BBCD871F0D174489A5665907E7397A");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEC820DBD02AEF24CBA813FEA3061F49");
            
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 7. 已清理软件安装位置注册表信息");
            updateProgress?.Invoke(50);

            // 7. 清理用户配置信息
            string appData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
            string localAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);

            DeleteDirectory(Path.Combine(localAppData ?? "", @"Autodesk\3dsMax\2020 - 64bit"));
            DeleteDirectory(Path.Combine(localAppData ?? "", @"Autodesk\Autodesk Desktop App"));
            DeleteDirectory(Path.Combine(localAppData ?? "", @"Autodesk\Genuine Autodesk Service"));

            // Only the 2020 subfolders are named, so settings folders of other 3ds Max releases
            // under the same Autodesk roots are left alone.
            DeleteDirectory(Path.Combine(appData ?? "", @"Autodesk\3dsMax 2020"));
            DeleteDirectory(Path.Combine(appData ?? "", @"Autodesk\Autodesk Desktop App"));
            DeleteDirectory(Path.Combine(appData ?? "", @"Autodesk\ADPSDK\3DSMAX\2020"));
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 8. 已清理软件用户配置信息文件");
            updateProgress?.Invoke(60);

            // 8. 清理程序数据残留
            DeleteDirectory($@"C:\Users\{currentUserName}\Autodesk\3ds Max 2020");
            DeleteDirectory($@"C:\Users\{currentUserName}\Autodesk\Genuine Service");
            // The ProgramData paths are machine-wide, unlike the per-user folders in the step
            // before.
            DeleteDirectory(@"C:\ProgramData\Autodesk\3dsMax 2020");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Civil View\2020");
            DeleteDirectory(@"C:\ProgramData\Autodesk\ApplicationPlugins\MAXtoA_2020");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Revit Steel Connections 2020");
            // This is the only single file in this step, so it goes through DeleteFile rather than
            // DeleteDirectory.
            DeleteFile(@"C:\ProgramData\Autodesk\Synergy\Max2020.22.0.64.syncfg");
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Revit Interoperability 2020");
            DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App");
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 9. 已清理程序数据残留文件");
            // 70 is the last progress value before the shared block. That block reports no
            // progress of its own, so the bar jumps from 70 to 90 whether or not it runs.
            updateProgress?.Invoke(70);

            // 9. 如果清理共享组件
            if (cleanSharedComponents)
            {
                // This runs only when cleanSharedComponents is true. AdSSO is killed first so that
                // a running process does not hold its folders when they are deleted further down.
                KillProcess("AdSSO");
                
                // SSO组件注册表 (1)
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{7F0FE09D-E25D-4C59-A1AA-DB17153FC353}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{951BB060-1350-4C93-BD83-D966C51D4005}");
                // The same three UPI2 GUIDs come back under Uninstall, and the three Installer
                // product codes come back under S-1-5-18 UserData in a different order. Each set
                // should be edited together across all four lists.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{E3807FC8-DD0A-4D6D-89E9-EAADE00C845C}");
                
                // SSO组件注册表 (2)
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\060BB159053139C4DB389D665CD10450");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\D90EF0F7D52E95C41AAABD7151F33C35");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\8CF7083EA0DDD6D4989EAEDA0EC048C5");
                
                // SSO组件注册表 (3)
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\D90EF0F7D52E95C41AAABD7151F33C35");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\060BB159053139C4DB389D665CD10450");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\8CF7083EA0DDD6D4989EAEDA0EC048C5");
                
                // SSO组件注册表 (4)
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{951BB060-1350-4C93-BD83-D966C51D4005}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7F0FE09D-E25D-4C59-A1AA-DB17153FC353}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{E3807FC8-DD0A-4D6D-89E9-EAADE00C845C}");
                
                // SSO文件路径
                DeleteDirectory(@"C:\Program Files\Autodesk\Autodesk AdSSO");
                // With the registry entries gone, the SSO program folder and its ProgramData
                // folder are removed.
                DeleteDirectory(@"C:\ProgramData\Autodesk\AdSSO");
                
                // 3dsmax2020材质库组件注册表 (1)
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\15A2139B5B14D974F9277E44A8D298FA");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\889679E0357E18C4DB6934C43E501B67");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\C0C3B25BD65FBC44CA188FB6BC7B55F0");
                
                // 3dsmax2020材质库组件注册表 (2)
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\15A2139B5B14D974F9277E44A8D298FA");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\889679E0357E18C4DB6934C43E501B67");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\C0C3B25BD65FBC44CA188FB6BC7B55F0");
                
                // 3dsmax2020材质库组件注册表 (3)
                DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0E976988-E753-4C81-BD96-434CE305B176}");
                // Unlike the SSO Uninstall keys, the material library's Uninstall keys go through
                // DeleteRegistryKey32.
                DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{B52B3C0C-F56D-44CB-AC81-F86BCBB7550F}");
                DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{B9312A51-41B5-479D-9F72-E7448A2D89AF}");
                
                // 材质库文件路径和目录
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2020");
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2020Base");
                // The texture folders are removed on their own because they sit under
                // Materials\Textures, outside the Materials\2020 folder above.
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2020Medium");
                
                // Licensing Service相关
                StopService("AdskLicensingService");
                // The licensing service is stopped and its agent killed before the AdskLicensing
                // folders below are deleted, for the same file-lock reason as the earlier kills.
                KillProcess("AdskLicensingAgent");
                
                // Licensing Service文件删除
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AdskLicensing");
                DeleteDirectory(@"C:\ProgramData\Autodesk\AdskLicensingService");
                
                // 原有的共享组件清理
                CleanSharedComponents(logMessage);
                
                // CleanSharedComponents, called just above with logMessage only, runs after the
                // 2020-specific shared removal. This step-10 line is logged only when the flag is
                // set.
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 10. 共享组件清理完成（2020 SSO/材质库/Licensing Service等）");
            }
            
            // 90 is the highest value reported here, whether or not the shared branch ran.
            updateProgress?.Invoke(90);
            // The closing log line is written in both cases, after any shared-component cleanup.
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] ===== 3ds Max 2020 清理完成 =====");
        }
    }
}
