using System;
using System.IO;

namespace Norreren
{
    public partial class InventorCleaner : ICleaner
    {
        /// <summary>
        /// Removes the 2014 suite in a fixed order: optional shared components first, then the
        /// install folders read from the registry, shortcuts, installer and uninstall keys,
        /// per-user settings and shared data. Both delegates may be null, and every call checks
        /// before invoking. Progress rises from 20 to 90 in steps of ten and this method never
        /// reports 100, so the caller owns the start and end of the bar.
        /// </summary>
        private void CleanInventor2014(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // Shared components are removed only when asked for; every later step runs whatever
            // this flag holds.
            if (cleanSharedComponents)
            {
                if (logMessage != null) logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 开始清理2014版本共享组件", DateTime.Now));
                // This try covers only the shared-component block. An exception here is logged
                // with its message and the main cleanup still runs. Steps past this block have no
                // catch in this method, so their exceptions reach the caller.
                try
                {
                    // F1CC92C5F81203C449A81160C6CA95BF
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\F1CC92C5F81203C449A81160C6CA95BF");
                    // 0123FB15528B2904E8D0666D9819E620
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\0123FB15528B2904E8D0666D9819E620");
                    // 91B9F446264AC994FBD403A0CBA2821B
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\91B9F446264AC994FBD403A0CBA2821B");
                    // E4D3360A2FA5E3E47AA0EFC9B28D9A85
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\E4D3360A2FA5E3E47AA0EFC9B28D9A85");
                    // {5C29CC1F-218F-4C30-948A-11066CAC59FB}
                    DeleteRegistryKey32(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5C29CC1F-218F-4C30-948A-11066CAC59FB}");
                    // {644F9B19-A462-499C-BF4D-300ABC2A28B1}
                    DeleteRegistryKey32(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{644F9B19-A462-499C-BF4D-300ABC2A28B1}");
                    // {51BF3210-B825-4092-8E0D-66D689916E02}
                    DeleteRegistryKey32(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{51BF3210-B825-4092-8E0D-66D689916E02}");
                    // {644F9B19-A462-499C-BF4D-300ABC2A28B1}
                    DeleteRegistryKey32(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{644F9B19-A462-499C-BF4D-300ABC2A28B1}");
                    // {A0633D4E-5AF2-4E3E-A70A-FE9C2BD8A958}
                    DeleteRegistryKey32(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A0633D4E-5AF2-4E3E-A70A-FE9C2BD8A958}");
                    // Autodesk Material Library Low Resolution Image Library 2014
                    DeleteRegistryKey32(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Low Resolution Image Library 2014");
                    // Autodesk Material Library 2014
                    DeleteRegistryKey32(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library 2014");
                    // Autodesk Material Library Base Resolution Image Library 2014
                    DeleteRegistryKey32(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Base Resolution Image Library 2014");
                    // Autodesk Material Library Medium Resolution Image Library 2014
                    DeleteRegistryKey32(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Medium Resolution Image Library 2014");
                    // Installer\UserData\S-1-5-18\Products\F1CC92C5F81203C449A81160C6CA95BF
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F1CC92C5F81203C449A81160C6CA95BF");
                    // Installer\UserData\S-1-5-18\Products\0123FB15528B2904E8D0666D9819E620
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0123FB15528B2904E8D0666D9819E620");
                    // Installer\UserData\S-1-5-18\Products\91B9F446264AC994FBD403A0CBA2821B
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\91B9F446264AC994FBD403A0CBA2821B");
                    // Installer\UserData\S-1-5-18\Products\E4D3360A2FA5E3E47AA0EFC9B28D9A85
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E4D3360A2FA5E3E47AA0EFC9B28D9A85");
                    // Autodesk Material Library ... libraries
                    DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2014");
                    // Only these two material folders are removed; anything else under the shared
                    // Materials path is left in place.
                    DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2014Base");
                    if (logMessage != null) logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 已清理2014版本共享组件", DateTime.Now));
                }
                catch (Exception ex)
                {
                    if (logMessage != null) logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 共享组件清理异常：{1}", DateTime.Now, ex.Message));
                }
            }
            string installDir;
            string trueViewDir;
            string reCapDir;
            string vaultDir;

            // Every install location is read before the keys that hold it are deleted in step 6
            // (RegistryVersion18.0, R12, R1.0 and 18.0). If those deletions ran first, each read
            // would find nothing and the install folders would be kept.
            installDir = GetRegistryValue(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Inventor\RegistryVersion18.0", "InstallLocation", logMessage);
            // A missing location is logged with the placeholder text instead of an empty value.
            if (logMessage != null) logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 1. 读取安装目录: {1}", DateTime.Now, installDir ?? "未找到"));
            if (updateProgress != null) updateProgress.Invoke(20);
            // 关闭 Moldflow 程序
            KillProcess("Autodesk Simulation Moldflow MITSI 2014.exe");

            // A null, empty or root value, as judged by IsRootDirectory, skips the delete, so a
            // blank or bare-drive registry value does not turn into a whole-drive removal. The
            // simulation process is ended just above, before any folder is deleted, so it is not
            // running while the tree is removed.
            if (!string.IsNullOrEmpty(installDir) && !IsRootDirectory(installDir))
            {
                // 删除软件安装目录
                DeleteDirectory(installDir);
                if (logMessage != null) logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 2. 已删除软件安装目录：{1}", DateTime.Now, installDir));
            }
            else
            {
                // This single message covers both a missing value and a root path, so the log does
                // not tell them apart.
                if (logMessage != null) logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 2. 安装目录已清理或为根目录，跳过删除", DateTime.Now));
            }
            // 删除TrueView软件安装目录.
            trueViewDir = GetRegistryValue(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\DWG TrueView\R12\dwgviewr-B001:409", "Location", logMessage);
            // This uses the same guard as the main folder, but nothing is logged when the delete
            // runs or is skipped. reCapDir and vaultDir below behave the same way.
            if (!string.IsNullOrEmpty(trueViewDir) && !IsRootDirectory(trueViewDir))
            {
                // 如果目录有效，则执行删除
                DeleteDirectory(trueViewDir);
            }
            // 删除ReCap安装目录.
            reCapDir = GetRegistryValue(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk ReCap\R1.0\ProductSpecific", "InstallLocation", logMessage);
            if (!string.IsNullOrEmpty(reCapDir) && !IsRootDirectory(reCapDir))
            {
                // 如果目录有效，则执行删除
                DeleteDirectory(reCapDir);
            }
            // 删除Autodesk Vault安装目录
            vaultDir = GetRegistryValue(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Vault Basic\18.0\VEXP-1810:804", "InstallLocation", logMessage);
            if (!string.IsNullOrEmpty(vaultDir) && !IsRootDirectory(vaultDir))
            {
                // 如果目录有效，则执行删除
                DeleteDirectory(vaultDir);
            }
            // From here on, paths are fixed, except for the two shell-folder reads in step 7.
            // Nothing else depends on values read earlier.
            if (updateProgress != null) updateProgress.Invoke(30);
            // These are shortcuts in the all-users Start Menu. A user's own Start Menu entries are
            // not touched.
            DeleteFile(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 360.lnk");
            DeleteFile(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Design Review 2013.lnk");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Data Management");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Inventor 2014");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk ReCap");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\DWG TrueView 2014");
            if (logMessage != null) logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 3. 已清理开始菜单相关信息", DateTime.Now));
            if (updateProgress != null) updateProgress.Invoke(40);

            // Only the Public desktop is cleaned, so shortcuts on individual user desktops remain.
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk Inventor Professional 2014.lnk");
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk ReCap.lnk");
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk Vault Basic 2014.lnk");
            DeleteFile(@"C:\Users\Public\Desktop\DWG TrueView 2014.lnk");
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk Design Review 2013.lnk");
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk 360.lnk");
            if (logMessage != null) logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 4. 已清理桌面软件关联图标", DateTime.Now));
            if (updateProgress != null) updateProgress.Invoke(50);

            // 删除大量 GUID 注册表项
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\0E617BB000410120000090D72C3F45FD");
            // Most names in this group appear again under Installer\UserData in step 6. When
            // adding or dropping a product, check both lists. 4168B035ED5CB574FAF617EB4D1655C2
            // appears only here.
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\195DD4F746811000000017707DF0D34B");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\195DD4F746811000022517707DF0D34B");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\1DCED64B46811FE40000227DE11878C7");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\2F3ABA1300003301102011D134183577");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\2F3ABA1301003301102011D134183577");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\4168B035ED5CB574FAF617EB4D1655C2");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\62A625FC468100000000209E05916B82");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\765BD3513FF6DA94CAF4688F3ACCDFBF");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\7D2F3875820D9040100000060BECB6AB");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\9A795662468100000225CDFBB29661B6");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\DAC82B25D94FAB74F9EF922C8EF5D0B0");
            if (logMessage != null) logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 5. 已清理主程序注册表关联信息", DateTime.Now));
            if (updateProgress != null) updateProgress.Invoke(60);

            // 删除其他相关注册表
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AOEMView\R17.0");
            // This group includes the keys that the install locations were read from at the top,
            // which is why those reads must stay ahead of it.
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk ReCap\R1.0");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk Sync");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\DesktopContent2014");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\DWG TrueView\R12");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Extensions\2013");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Inventor\RegistryVersion18.0");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Moldflow MITSI\2014");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\ObjectDBX\R19.1");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\PLM\Autodesk Vault Basic 18.0");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\RevitEngine\2014");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Rx_Inventor\2014");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Structural\RSA Engine\26.5");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Vault Basic\18.0");
            // CurrentUser entries reach only the account running the cleaner; other profiles on
            // the machine keep theirs.
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Autodesk ReCap\R1.0");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Autodesk Sync");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\DWG TrueView\R12");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Inventor\RegistryVersion18.0");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Rx_Inventor\2014");
            // This group goes through DeleteRegistryKey, while the last two entries and the
            // shared-component uninstall entries go through DeleteRegistryKey32. Keep each key
            // with the helper it already uses when editing.
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0BB716E0-1400-0210-0000-097DC2F354DF}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{266597A9-1864-0000-2052-DCBF2B69166B}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{31ABA3F2-0000-1033-0102-111D43815377}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{31ABA3F2-0010-1033-0102-111D43815377}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{52B28CAD-F49D-47BA-9FFE-29C2E85F0D0B}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-D028-0409-0100-0060B0CE6BBA}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7F4DD591-1864-0001-0000-7107D70F3DB4}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7F4DD591-1864-0001-2052-7107D70F3DB4}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{B46DECD1-1864-4EF1-0000-22D71E81877C}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CF526A26-1864-0000-0000-02E95019B628}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk 360");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Inventor Content Center Libraries 2014 (Desktop Content)");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Inventor Professional 2014");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk ReCap");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Revit Interoperability for Inventor 2014");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Vault Basic 2014 (Client)");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\DWG TrueView 2014");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Vault Basic 2014 (Client)");
            DeleteRegistryKey32(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{153DB567-6FF3-49AD-AC4F-86F8A3CCFDFB}");
            DeleteRegistryKey32(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Design Review 2013");

            // 删除用户数据中关于软件的注册表
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0E617BB000410120000090D72C3F45FD");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\195DD4F746811000000017707DF0D34B");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\195DD4F746811000022517707DF0D34B");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\1DCED64B46811FE40000227DE11878C7");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\2F3ABA1300003301102011D134183577");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\2F3ABA1301003301102011D134183577");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\62A625FC468100000000209E05916B82");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\765BD3513FF6DA94CAF4688F3ACCDFBF");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875820D9040100000060BECB6AB");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\9A795662468100000225CDFBB29661B6");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\DAC82B25D94FAB74F9EF922C8EF5D0B0");
            if (logMessage != null) logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 6. 已清理软件安装位置注册表信息", DateTime.Now));
            if (updateProgress != null) updateProgress.Invoke(70);

            // 清理用户文件目录配置文件
            string localAppData = GetRegistryValue(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
            // Both folders come from the current user's Shell Folders key, so only that profile's
            // settings are removed; other accounts keep theirs.
            string appDataPath = GetRegistryValue(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
            DeleteDirectory(System.IO.Path.Combine(localAppData ?? "", @"Autodesk\Autodesk Sync"));
            DeleteDirectory(System.IO.Path.Combine(localAppData ?? "", @"Autodesk\DWG TrueView 2014"));
            DeleteDirectory(System.IO.Path.Combine(appDataPath ?? "", @"Autodesk\Autodesk Robot Structural Analysis Engine 2013Q4"));
            DeleteDirectory(System.IO.Path.Combine(appDataPath ?? "", @"Autodesk\Autodesk\DWG TrueView 2014"));

            if (logMessage != null) logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 7. 已清理软件用户配置信息文件", DateTime.Now));
            if (updateProgress != null) updateProgress.Invoke(80);

            // 卸载 Autodesk Sync (AdSync.exe)
            KillProcess("AdSync.exe");
            // AdSync.exe is ended just above, before its ProgramData and Program Files folders are
            // deleted, so it is not running while those trees are removed.
            DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk Sync");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.00");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Inventor 2014");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Vault 2014");
            DeleteDirectory(@"C:\Program Files\Autodesk\Autodesk Sync");
            DeleteDirectory(@"C:\Program Files\Autodesk\DWG TrueView 2014");
            // The cleaner lists both the "Program Files" and "Program Files (x86)" roots on drive
            // C by full path. A system installed elsewhere is not matched by these lines.
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Autodesk Robot Structural Analysis Engine 2013Q4");
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Extensions 2013");
            DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Design Review 2013");
            DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Data Management Applications\Office Addin 2014");
            DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\Inventor 2014");
            DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\Inventor Electrical Library 2014");
            DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\DWG TrueView 2014");
            DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\Vault Basic 2014");
            if (logMessage != null) logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 8. 已清理程序数据残留文件", DateTime.Now));
            // This is the last report, at 90; reaching 100 is left to the caller.
            if (updateProgress != null) updateProgress.Invoke(90);
        }
    }
}
