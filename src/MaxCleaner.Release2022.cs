/*
 * Removes what a 2022 desktop application install leaves behind: its install directory, shortcuts,
 * Windows Installer product and uninstall registry entries, per-user settings folders and
 * program-data leftovers, in numbered steps. Clean3Dmax2022 runs the whole sequence by calling
 * helpers of the partial MaxCleaner class. It reports through two optional callbacks: a progress
 * value that climbs from 10 and ends at 90, and timestamped log lines. Paths that differ per
 * machine or user are read from the registry before the keys that hold them are deleted. A flag
 * adds a final step that stops shared services and processes, removes shared-component keys and
 * folders, and then calls CleanSharedComponents.
 */
using System;
using System.IO;
using System.Security.Principal;
using System.ServiceProcess;
using Microsoft.Win32;

namespace Norreren
{
    /// <summary>
    /// 3ds Max清理工具，包含共享组件清理
    /// </summary>
    public partial class MaxCleaner : ICleaner
    {
        #region 3ds Max 2022 清理
        /// <summary>
        /// Runs every cleanup step in a fixed order on the calling thread and returns nothing; all
        /// of its effects are deletions done by the helpers it calls. updateProgress and logMessage
        /// may each be null, because every call to them is guarded. cleanSharedComponents only
        /// decides whether step 10 runs; steps 1 to 9 run either way.
        /// </summary>
        private void Clean3Dmax2022(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // A null logMessage turns off logging without changing which deletions happen. The
            // same null check is repeated before every log call below.
            if (logMessage != null)
            {
                // The {0:HH:mm:ss} format gives a 24-hour time prefix, so a call at 2:05:09 PM
                // writes "[14:05:09]" before the text.
                logMessage(string.Format("[{0:HH:mm:ss}] ===== 开始清理 3ds Max 2022 =====", DateTime.Now));
            }

            // The install path has to be read now, because step 7 deletes this same 24.0 key
            // further down. Read after that, the value would be gone. GetRegistryValue returns
            // null when the value is missing, and the log line then shows the not-found text
            // instead.
            string installDir = GetRegistryValue(RegistryHive.LocalMachine,
                @"SOFTWARE\Autodesk\3dsMax\24.0", "Installdir", logMessage);
            if (logMessage != null)
            {
                logMessage(string.Format("[{0:HH:mm:ss}] 1. 读取安装目录: {1}", DateTime.Now, installDir ?? "未找到"));
            }
            // Progress values are fixed checkpoints, not measured work: 10, 15, 18, 20, 25, 30,
            // 40, 50, 60, 70 and then 90. 80 is never sent.
            if (updateProgress != null) updateProgress(10);

            if (!string.IsNullOrEmpty(installDir) && !IsRootDirectory(installDir))
            {
                DeleteDirectory(installDir);
                if (logMessage != null)
                {
                    logMessage(string.Format("[{0:HH:mm:ss}] 2. 已删除安装目录：{1}", DateTime.Now, installDir));
                }
            }
            if (updateProgress != null) updateProgress(15);

            KillProcess("GenuineService");
            if (logMessage != null)
            {
                logMessage(string.Format("[{0:HH:mm:ss}] 3. 已终止GenuineService进程", DateTime.Now));
            }
            if (updateProgress != null) updateProgress(18);

            // This folder removal has no log line of its own; it shows only as progress 20.
            DeleteDirectory(@"C:\ProgramData\Autodesk\Genuine Service");
            if (updateProgress != null) updateProgress(20);

            // The Start Menu folder sits under ProgramData, so it is the shortcut folder shared by
            // all users, not one user's own menu.
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 3ds Max 2022");
            if (logMessage != null)
            {
                logMessage(string.Format("[{0:HH:mm:ss}] 4. 已清理开始菜单相关信息", DateTime.Now));
            }
            if (updateProgress != null) updateProgress(25);

            // The public desktop path is fixed. The current user's desktop is looked up in the
            // Shell Folders key instead, so it works for desktops that have been moved.
            DeleteFile(@"C:\Users\Public\Desktop\3ds Max 2022.lnk");
            string userDesktop = GetRegistryValue(RegistryHive.CurrentUser,
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Desktop", logMessage);
            // When the Desktop value is missing, userDesktop ?? "" makes Path.Combine return only
            // the shortcut's file name. DeleteFile then gets a relative name, which resolves
            // against the process's current directory.
            DeleteFile(Path.Combine(userDesktop ?? "", "3ds Max 2022 - Simplified Chinese.lnk"));
            DeleteFile(Path.Combine(userDesktop ?? "", "3ds Max 2022 - English.lnk"));
            if (logMessage != null)
            {
                logMessage(string.Format("[{0:HH:mm:ss}] 5. 已清理桌面软件关联图标", DateTime.Now));
            }
            if (updateProgress != null) updateProgress(30);

            // These twenty 32-character product names under Classes\Installer\Products are the
            // same twenty removed again under UserData\S-1-5-18 in step 7. Each call stands alone,
            // so their order does not matter, but a product added here should be added there too.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\078E702D7936E7147BDD27B0BF5E983A");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\13F6CCDC22029094E8B95D267B60796B");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\2178D3DDCB7E2F2479249424E70BF38E");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\27B3E6AD880322020139549DFFA18D0D");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\469139ACB434C7948A872285912B404A");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\366BD675761941D468C85006DD1BF07D");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\525D6614A1F59C1419C80FF40FB6B3FA");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\7A68FE36EC5A3EB4B8ECB8E4EB926A3C");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\7D1F7EBAD0F4F1C4FB89941FE0961D1F");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\13F6CCDC22020094E8B95D267B60796B");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\1EB19E4E047BA974C895D578CBA32FCE");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\13F6CCDC22021094E8B95D267B60796B");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\594F79EEC2D856344ACB3D76DF6D7F85");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\0CC62520DEA5D724996CE6C06011CCAE");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\27B3E6AD880322029939549DFFA18D0D");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\357C8AA54EF76A042A35D65C0655449D");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\3C7BA723EC373F5468AD11D3A2BF811A");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\5CC9DFAEB32E8B44E854D46C678B5324");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\600BE97855A43784B85C12382B5B0E5F");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\A4111242FB509874185701F2EC48333F");
            if (logMessage != null)
            {
                logMessage(string.Format("[{0:HH:mm:ss}] 6. 已清理主程序注册表关联信息", DateTime.Now));
            }
            // Progress jumps from 30 to 40 for the product-key removals, which have no per-key
            // progress.
            if (updateProgress != null) updateProgress(40);

            // Only these four calls use DeleteRegistryKey32; every other key in this method goes
            // through DeleteRegistryKey. A new key must use the same helper as the list it joins.
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk Application Manager");
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\backburner\2022.0");
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Help\3dsMax\2022");
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Installer\SharedComponents\{BAF67399-85CD-4555-9B49-1F80EB921C35}");
            // This is the key Installdir was read from in step 1, which is why that read comes
            // first.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\3dsMax\24.0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\3dsMax\RegistryVersion26.0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\ObjectDBX\R24.0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\ObjectDBX\R24.2");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\RevitEngine\2022");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Rx_Revit Interoperability\2022");
            // These UPI2 GUID subkeys are removed one by one under fixed names, not found by
            // enumeration. A subkey not listed here stays behind.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{5BEC7E12-F6BB-46FE-B242-D504D39520DD}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{C25D0B00-C11F-487E-816B-5ABB92DED2E2}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{F8DFF35F-C895-4BD6-93C8-CDBA865B8CE9}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{446F9E40-E4DC-4071-8957-F5A184B88291}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{19CE29B3-65C6-4C40-8AF3-2E141070F894}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{C21A2088-38CA-48FB-9707-1FC8AAC66FA9}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{D9845E4A-8589-4B4A-AC04-1F0F05AF14F3}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{1A857DB6-9F15-4DDF-8C5C-B86BDA12819E}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{E0537AC6-34A8-4872-B02C-17D9842BC9EA}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{A078BCC2-FD49-4D8B-AEEA-EFCBAC31D4AC}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{A4A5A757-1D08-4349-9011-11712F552C7F}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\VaultQualified 2022");
            // CurrentUser keys affect only the account running this process. Other users' profiles
            // on the machine keep their own copies.
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\3ds Max 2022");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\3dsMax\24.0");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\3dsMax\RegistryVersion26.0");
            string userSid = GetCurrentUserSid();
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\8802A12CAC83BF847970F18CAA6CF69A");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\8802A12CAC83BF847970F18CAA6CF69A");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + userSid + @"\Products\8802A12CAC83BF847970F18CAA6CF69A");
            // The keys under CurrentVersion\Uninstall are the ones Windows reads to list installed
            // programs. Removing them takes those entries out of the installed-programs list but
            // does not run any uninstaller.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CA931964-434B-497C-A878-225819B204A4}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CDCC6F31-2022-4909-8E9B-D562B70697B6}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D207E870-6397-417E-B7DD-720BFBE589A3}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{DA6E3B72-3088-2022-1093-45D9FF1AD8D0}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{DD3D8712-E7BC-42F2-9742-49427EB03FE8}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{FCB0FD7F-C0C9-3C8A-9465-82AC258BE00F}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{ABE7F1D7-4F0D-4C1F-BF98-49F10E69D1F1}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{85B6EF45-16E1-312A-9F8F-00E973E3F572}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{63EF86A7-A5CE-4BE3-8BCE-8B4EBE29A6C3}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{2421114A-05BF-4789-8175-102FCE8433F3}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{576DB663-9167-4D14-868C-0560DDB10FD7}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{4166D525-5F1A-41C9-918C-F04FF06B3BAF}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{8ADAEF18-AFA8-3145-9630-81CB91E0B286}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{E4E91BE1-B740-479A-8C59-5D87BC3AF2EC}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{02526CC0-5AED-427D-99C6-6E0C0611CCEA}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AEE15D53-B927-31C0-ACEF-F60C7D6C6678}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{C21A2088-38CA-48FB-9707-1FC8AAC66FA9}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CDCC6F31-2022-4901-8E9B-D562B70697B6}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{EE97F495-8D2C-4365-A4BC-D367FDD6F758}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{327AB7C3-73CE-45F3-86DA-113D2AFB18A1}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5AA8C753-7FE4-40A6-A253-6DC5605544D9}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{879EB006-4A55-4873-8BC5-2183B2B5E0F5}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{B2EF7E27-4824-3656-A115-BFF401F11F7C}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CDCC6F31-2022-4900-8E9B-D562B70697B6}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{DA6E3B72-3088-2022-9993-45D9FF1AD8D0}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{EAFD9CC5-E23B-44B8-8E45-4DC676B83542}");
            // S-1-5-18 is the well-known LocalSystem SID, under which Windows Installer records
            // per-machine installs. This block mirrors the twenty Classes\Installer\Products names
            // from step 6, so both records of each product are removed.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\078E702D7936E7147BDD27B0BF5E983A");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\13F6CCDC22029094E8B95D267B60796B");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\2178D3DDCB7E2F2479249424E70BF38E");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\27B3E6AD880322020139549DFFA18D0D");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\469139ACB434C7948A872285912B404A");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D1F7EBAD0F4F1C4FB89941FE0961D1F");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7A68FE36EC5A3EB4B8ECB8E4EB926A3C");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\366BD675761941D468C85006DD1BF07D");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\525D6614A1F59C1419C80FF40FB6B3FA");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\1EB19E4E047BA974C895D578CBA32FCE");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\13F6CCDC22021094E8B95D267B60796B");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\13F6CCDC22020094E8B95D267B60796B");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0CC62520DEA5D724996CE6C06011CCAE");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\594F79EEC2D856344ACB3D76DF6D7F85");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\13F6CCDC22020094E8B95D267B60796B");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\27B3E6AD880322029939549DFFA18D0D");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\357C8AA54EF76A042A35D65C0655449D");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\3C7BA723EC373F5468AD11D3A2BF811A");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\5CC9DFAEB32E8B44E854D46C678B5324");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\600BE97855A43784B85C12382B5B0E5F");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\A4111242FB509874185701F2EC48333F");
            if (logMessage != null)
            {
                logMessage(string.Format("[{0:HH:mm:ss}] 7. 已清理软件安装位置注册表信息", DateTime.Now));
            }
            // Progress reaches 50 only after every registry deletion in steps 6 and 7 has been
            // attempted.
            if (updateProgress != null) updateProgress(50);

            // AppData (roaming) and Local AppData are read from the same Shell Folders key as
            // Desktop. As with the desktop, a missing value falls back to "" and leaves the
            // relative subpaths below with no root.
            string appDataDir = GetRegistryValue(RegistryHive.CurrentUser,
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
            string localAppDataDir = GetRegistryValue(RegistryHive.CurrentUser,
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
            DeleteDirectory(Path.Combine(localAppDataDir ?? "", @"Autodesk\3dsMax\2022 - 64bit"));
            DeleteDirectory(Path.Combine(localAppDataDir ?? "", @"Autodesk\Genuine Autodesk Service"));
            DeleteDirectory(Path.Combine(appDataDir ?? "", @"Autodesk\3dsMax 2022"));
            DeleteDirectory(Path.Combine(appDataDir ?? "", @"Autodesk\ADPSDK\3DSMAX\2022"));
            if (logMessage != null)
            {
                logMessage(string.Format("[{0:HH:mm:ss}] 8. 已清理软件用户配置信息文件", DateTime.Now));
            }
            if (updateProgress != null) updateProgress(60);

            // This profile path is built from the user name under a fixed C:\Users root, not read
            // from Shell Folders like the AppData paths. It only matches profiles stored in that
            // default location.
            string currentUserName = GetCurrentUserName();
            DeleteDirectory(@"C:\Users\" + currentUserName + @"\Autodesk\3ds Max 2022");
            DeleteDirectory(@"C:\ProgramData\Autodesk\ApplicationPlugins\3dsmax-civilview-2022-1.0.0");
            DeleteDirectory(@"C:\ProgramData\Autodesk\ApplicationPlugins\MAXtoA_2022");
            DeleteDirectory(@"C:\ProgramData\Autodesk\ApplicationPlugins\Retopology3dsMax2022");
            DeleteDirectory(@"C:\ProgramData\Autodesk\ApplicationPlugins\SubstanceIn3dsMax2022");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.08");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Revit Steel Connections 2022");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Revit Interoperability 2022");
            // The uninstaller folder is removed together with the registry uninstall entries, so
            // nothing remains for a later uninstall to run from.
            DeleteDirectory(@"C:\ProgramData\Autodesk\Uninstallers\Autodesk 3ds Max 2022");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Genuine Autodesk Service");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Genuine Service");
            // This is the only single-file deletion in step 9; the rest remove whole directory
            // trees.
            DeleteFile(@"C:\ProgramData\Autodesk\Synergy\Max2022.24.0.64.syncfg");
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Revit Interoperability 2022");
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Revit Schemas 2022");
            if (logMessage != null)
            {
                logMessage(string.Format("[{0:HH:mm:ss}] 9. 已清理程序数据残留文件", DateTime.Now));
            }
            // Progress 70 is the last checkpoint that is always reached before the optional
            // shared-component step.
            if (updateProgress != null) updateProgress(70);

            // When the flag is false, none of the services, processes, keys or folders in this
            // block are touched. Progress then jumps from 70 straight to 90, and the step 10 log
            // line is not written.
            if (cleanSharedComponents)
            {
                // The service is stopped and its related processes are killed before any of their
                // keys or folders are deleted below, so files they hold open do not block
                // DeleteDirectory.
                StopService("Autodesk Access Service Host");
                KillProcess("AdskAccessCore");
                KillProcess("AdskAccessUIHost");
                KillProcess("ADPClientService");
                KillProcess("AdskAccessServiceHost");
                KillProcess("AdskAccessService");
                KillProcess("AdskIdentityManager");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{6E623072-F62E-408C-B4B6-E4A5EA3D3208}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A3158B3E-5F28-358A-BF1A-9532D8EBC811}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Identity Manager");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\315B87E7453B33848879E35D5C513DF0");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\3CC8DAEE7B6BB4D4FAD0B4DBD3396DC7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\86A1229A0DA551245BF4BCD5ABF42BC7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\C3CCA394FBA3BBC4F8E64E3403095A98");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\F3AA0038FDA633241ABF371B9814200F");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\F4856526B40B4D14A895447E90044C37");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\315B87E7453B33848879E35D5C513DF0");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\3CC8DAEE7B6BB4D4FAD0B4DBD3396DC7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\86A1229A0DA551245BF4BCD5ABF42BC7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\C3CCA394FBA3BBC4F8E64E3403095A98");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F3AA0038FDA633241ABF371B9814200F");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F4856526B40B4D14A895447E90044C37");
                // These Uninstall entries and the SharedComponents key go through
                // DeleteRegistryKey32, unlike the Uninstall entries earlier in this block, which
                // use DeleteRegistryKey.
                DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{493ACC3C-3ABF-4CBB-8F6E-E4433090A589}");
                DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{6256584F-B04B-41D4-8A59-44E70940C473}");
                DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7E78B513-B354-4833-8897-3ED5C515D30F}");
                DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{8300AA3F-6ADF-4233-A1FB-73B1894102F0}");
                DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A9221A68-5AD0-4215-B54F-CB5DBA4FB27C}");
                DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{EEAD8CC3-B6B7-4D4B-AF0D-4BBD3D93D67C}");
                DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Installer\SharedComponents\{FF0B7F05-085E-3B7B-AD5A-7C36D2797B83}");
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2022");
                DeleteDirectory(@"C:\Program Files\Autodesk\AdODIS");
                DeleteDirectory(@"C:\Program Files\Autodesk\AdskIdentityManager");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk\AdpDesktopSDK");
                DeleteDirectory(@"C:\ProgramData\Autodesk\ODIS");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Access");
                // The ODIS registry key is removed after its ProgramData and Program Files
                // folders, which completes that component's cleanup within this block.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\ODIS");
                StopService("AdskLicensingService");
                KillProcess("AdskLicensingAgent");
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AdskLicensing");
                DeleteDirectory(@"C:\ProgramData\Autodesk\AdskLicensingService");
                // CleanSharedComponents receives only logMessage and not updateProgress, so it
                // cannot move the progress value. Whatever it does finishes before the step 10
                // summary line is logged.
                CleanSharedComponents(logMessage);
                if (logMessage != null)
                {
                    logMessage(string.Format("[{0:HH:mm:ss}] 10. 共享组件清理完成（2022 Access/材质库/Licensing Service/ODIS等）", DateTime.Now));
                }
            }
            // 90 is the last progress value this method sends, reached whether or not the shared
            // step ran. Any move to a final value is left to the caller.
            if (updateProgress != null) updateProgress(90);

            if (logMessage != null)
            {
                // The closing line is logged after every step has returned, giving the log a
                // matching start and end marker around this run.
                logMessage(string.Format("[{0:HH:mm:ss}] ===== 3ds Max 2022 清理完成 =====", DateTime.Now));
            }
        }
        #endregion
    }
}
