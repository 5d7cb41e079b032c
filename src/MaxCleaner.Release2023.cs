/*
 * Removes what is left of one hard-coded application release on a Windows machine so that it can
 * be installed again. It clears the install folder, shortcuts, Windows Installer and uninstall
 * registry entries, per-user settings folders and shared program-data folders. Clean3Dmax2023 runs
 * all of this as one fixed sequence on the calling thread. Each step calls helper methods of the
 * partial MaxCleaner class for registry reads and deletes, file and folder deletes, and process
 * and service stops. Progress goes out through updateProgress at fixed points from 0 to 90, and
 * finished steps are logged through logMessage with an HH:mm:ss timestamp. The
 * cleanSharedComponents flag adds a last step that also removes shared licensing and sign-in
 * components.
 */
using System;
using System.IO;
using System.Security.Principal;
using System.Threading;
using Microsoft.Win32;

namespace Norreren
{
    public partial class MaxCleaner : ICleaner
    {
        /// <summary>
        /// Returns nothing and runs every step in one fixed order. The order matters in two places:
        /// the install path is read from an HKLM key that step 2 deletes later, and processes and
        /// services are ended before the folders holding their files are removed. Pass false for
        /// cleanSharedComponents to leave the shared licensing and sign-in pieces in place. Either
        /// callback may be null.
        /// </summary>
        private void Clean3Dmax2023(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // Every use of logMessage and updateProgress in this method is guarded by a null check
            // like this one, so a caller can pass null for either to run without a log or without
            // progress.
            if (logMessage != null)
            {
                // Log lines are prefixed with the local time in 24-hour form, for example
                // [14:05:09], with no date part.
                logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 本次清理版本号：AutoDesk 3Dmax 2023");
            }
            
            // Progress starts at 0 and rises only at fixed points (20, 30, 40, 50, 60, 70, 80,
            // 90). It is never scaled by how much work a step actually did.
            if (updateProgress != null) updateProgress.Invoke(0);

            // 智能判断安装目录位置并判断清理
            string installDir = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\3dsMax\25.0", "Installdir", logMessage);
            // installDir comes from the Installdir value of the HKLM key that step 2 deletes
            // further down, so this read must stay ahead of that deletion or the path is lost. A
            // missing or empty value skips the folder removal, and no log line is written for it.
            if (!string.IsNullOrEmpty(installDir))
            {
                // The folder is removed only when IsRootDirectory reports false, so a registry
                // value that resolves to a drive root is passed over rather than handed to
                // DeleteDirectory.
                if (!IsRootDirectory(installDir))
                {
                    // The whole folder named by the registry value is removed, whatever its
                    // location, once the root check has passed.
                    DeleteDirectory(installDir);
                    // This numbered log line appears only when the install folder was actually
                    // handed to DeleteDirectory. With no registry value, the log jumps straight to
                    // step 2.
                    if (logMessage != null) logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 1. 已删除软件安装目录：{installDir}");
                }
            }

            // 20 is reported whether or not the install folder existed.
            if (updateProgress != null) updateProgress.Invoke(20);

            // The process is ended first so that its files are not held open when its program-data
            // folder is deleted two lines below.
            KillProcess("GenuineService");
            // The half-second pause blocks the calling thread and gives the ended process time to
            // exit before its folder is deleted. A caller on a UI thread will freeze for this
            // long.
            Thread.Sleep(500);
            // This folder path is fixed to drive C, and the same path is passed to DeleteDirectory
            // again in step 7.
            DeleteDirectory(@"C:\ProgramData\Autodesk\Genuine Service");
            if (updateProgress != null) updateProgress.Invoke(30);

            // This is the all-users Start Menu under ProgramData, so the folder removed here
            // serves every account on the machine, not just the current one.
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 3ds Max 2023");
            if (logMessage != null) logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 2. 已清理开始菜单相关信息");
            if (updateProgress != null) updateProgress.Invoke(40);

            // The shortcut on the shared Public desktop is removed by fixed path. The current
            // user's own desktop is handled next, because its location can differ.
            DeleteFile(@"C:\Users\Public\Desktop\3ds Max 2023.lnk");
            // The Desktop value under the current user's Shell Folders key gives that user's real
            // desktop path, which also covers a desktop moved off the default profile folder.
            string desktop = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Desktop", logMessage);
            if (!string.IsNullOrEmpty(desktop))
            {
                // Both language variants of the shortcut are removed by name. For a Desktop value
                // of D:\Desk, the first call gets D:\Desk plus the Chinese-variant file name
                // joined by Path.Combine.
                DeleteFile(Path.Combine(desktop, "3ds Max 2023 - Simplified Chinese.lnk"));
                DeleteFile(Path.Combine(desktop, "3ds Max 2023 - English.lnk"));
            }
            // Step 3 is logged even when the Desktop value was missing and only the Public desktop
            // shortcut was tried.
            if (logMessage != null) logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 3. 已清理桌面软件关联图标");
            if (updateProgress != null) updateProgress.Invoke(50);

            // 1-Installer Main Files
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\A77E9FFE640AAB34499B0341ABB9DC0C");
            // This block holds 30 packed product-code keys under Classes\Installer\Products, which
            // is where Windows Installer registers per-machine products. Step 5 removes the same
            // 30 names again under UserData\S-1-5-18\Products, in a slightly different order. A
            // name added or dropped here should be mirrored there so the two registrations stay in
            // step.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\58DE3E69A05D8DF49A2860AE35ABAAC7");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\6E8FAF03C1768664485FA088345B4A77");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\6295CB8191D86C54E8F56160744844CE");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\96B57483E0BF65549BDFA10DF97ED878");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\684AD7E1B3AC3974A8F950F6B9CE6B26");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\197A6B09425259E4D9F95E6C7A158BD2");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\1C409B14AE27AA84D8B71BA73A36BF91");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\3A46B630D75BEFB4B8BECD7ED5F12485");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\14A367EEAA792AC4A89349D29DD223D8");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\25EC96DD6D2BE9848B3B089ED2C9CED1");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\3569E054813639E49AE09928279DBBD6");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\EC791B48C91EA2B46BEE75C50A939C71");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\0A6F14BC7159C814283B9E9086435F2E");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\1F1BF9828236789408AD67B350366CBE");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\31CDE6983D676CF47A145A1BD4261A04");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\F81B8E8642D624644BF2A26C9D164214");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FE0E37E132CE39D4F94F0BFFC698E927");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\13F6CCDC32020094E8B95D267B60796B");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\2BD34A8ECDA983642B6F3F13536C7E7D");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\310DBEB4AF55C4A4DBFF6A8BD18ACA75");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\4C0DE2506B927FE428674B45A60FEAAF");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\2658B6FD4BCAD7D4995E635B8C654704");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\27B3E6AD880332029939549DFFA18D0D");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\37BAFE4CA89D67633A8F41F27CE8E03F");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\4C3C989659FE2D946905E10700799DDF");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\50173589BCCF77548A938261DF7EB5D5");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\6E1E075E2894F884D8026FDDE503E6F6");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\E7CBE47646B79594E9CBC5BFFB662424");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\E9F45B2E62FFEA74A91E7DFACB23EDC0");
            // The step 4 message covers only the Installer Products block above. The HKLM, HKCU
            // and Uninstall blocks that follow write no log line of their own until the step 5
            // message.
            if (logMessage != null) logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 4. 已清理主程序注册表关联信息");

            // 2-HKLM
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk Application Manager");
            // The SharedComponents GUIDs in this group recur further on: C4EFAB73 and CDCC6F31 are
            // also removed as Uninstall keys in step 4, while 8E133591 and 3B564A94 come back as
            // 32-bit Uninstall keys in the shared-components step. These lines go through
            // DeleteRegistryKey32, not DeleteRegistryKey.
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Help\3dsMax\2023");
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Installer\SharedComponents\{8E133591-B0FD-4DB0-B60E-FB593CAF72B0}");
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Installer\SharedComponents\{3B564A94-BA47-4E42-ACD6-B5C35291210B}");
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Installer\SharedComponents\{BAF67399-85CD-4555-9B49-1F80EB921C35}");
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Installer\SharedComponents\{C4EFAB73-D98A-3676-A3F8-142FC78E0EF3}");
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Installer\SharedComponents\{CDCC6F31-2023-4900-8E9B-D562B70697B6}");
            // This is the key whose Installdir value supplied installDir at the start of the
            // method. Deleting it earlier would leave step 1 with nothing to read.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\3dsMax\25.0");
            // The version folders named here (RegistryVersion27.0, R25.0 and others) are the exact
            // subkey names removed. Only the leaf keys go; sibling versions under the same parent
            // are not touched.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Inventor Interoperability\RegistryVersion27.0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\ObjectDBX\R25.0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Rx_Revit Interoperability\2023");
            // Two of the UPI2 GUIDs in this list, 8B64FC5A and 98537105, also appear as Uninstall
            // keys in step 4, so both registrations of those entries are cleared.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{66788DEC-9BE2-4426-8843-A8421A334CBA}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{B58F17AF-D060-41FC-A6B5-437944D4226D}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{C272DEF8-9E2D-4131-8F61-B37E3AA66D72}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{4F8673C4-87B9-4C5E-8EF1-A69FAD601543}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{FAEF33AF-A900-463E-B26D-B136B2AC9812}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{320D5FC7-C5A7-43B6-812A-3D40823B95CE}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{5D040D2F-62FA-48F4-84C1-9F8676752EEC}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{72040D8A-6347-406A-946C-B1ED22B1496E}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{8B64FC5A-8A21-4A4B-8D1C-5A3BE7D13660}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{98537105-FCCB-4577-A839-2816FDE75B5D}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{EA11E008-B335-4878-A2DA-541EA8CC864B}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{4CC129A4-0866-453D-AFFC-C2F7ADEEEC6B}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{B83BE110-2201-4F5F-A71D-3B349439CEFB}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{9719AC84-FAAA-4913-8EA1-8436E33E1A90}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{1F7B4860-E996-4D23-947F-335986DCD1F4}");
            // This is the last HKLM vendor key of step 2. All deletions in that group, apart from
            // the SharedComponents entries, go through the plain DeleteRegistryKey helper.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\VaultQualified 2023");

            // 3-HKCU
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\3ds Max 2023");
            // The same relative path SOFTWARE\Autodesk\3dsMax\25.0 is deleted under both HKCU and
            // HKLM. The current-user copy only affects the account running the cleaner.
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\3dsMax\25.0");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Inventor Interoperability\RegistryVersion27.0");
            // userSid is fetched before the per-user Installer entries because the HKLM UserData
            // path at the end of this block is built from it. For example, a SID of
            // S-1-5-21-1-2-3-1001 yields
            // ...\Installer\UserData\S-1-5-21-1-2-3-1001\Products\A5CF46B8....
            string userSid = GetCurrentUserSid();
            // The product code A5CF46B812A8B4A4D8C1A5B37E1D6306 is handled as a per-user
            // registration. Its Products and Features entries in HKCU and its UserData entry under
            // the user's SID are removed together, so no half of it is left behind.
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\A5CF46B812A8B4A4D8C1A5B37E1D6306");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\A5CF46B812A8B4A4D8C1A5B37E1D6306");
            // Unlike the S-1-5-18 entries in step 5, this UserData path changes with the account
            // that runs the cleaner, because it is concatenated from userSid.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + userSid + @"\Products\A5CF46B812A8B4A4D8C1A5B37E1D6306");

            // 4-Uninstall
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{EFF9E77A-A046-43BA-94B9-3014BA9BCDC0}");
            // Entries under CurrentVersion\Uninstall are what Windows reads to build its list of
            // installed programs. Deleting them removes the listing only; any files the entry
            // points to are handled by the folder steps.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{F6A25D05-DEE0-32BD-8603-184FA679F144}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{293C73E4-72C2-389D-B0D6-F739AA8DC478}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{96E3ED85-D50A-4FD8-A982-06EA53BAAA7C}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{30FAF8E6-671C-4668-84F5-0A8843B5A477}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{55C3C104-6781-33A2-B140-6D6F896A0E3C}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{18BC5926-8D19-45C6-8E5F-1606478444EC}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{6595688C-CC01-366B-9868-DB91C086B971}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A7465C6C-977F-30BD-96D0-E6EB019CD6F2}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{38475B69-FB0E-4556-B9FD-1AD09FE78D87}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{1E7DA486-CA3B-4793-8A9F-056F9BECB662}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{036B64A3-B57D-4BFE-8BEB-DCE75D1F4258}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{41B904C1-72EA-48AA-8D7B-B17AA363FB19}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{90B6A791-2524-4E95-9D9F-E5C6A751B82D}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CED7DDB2-2012-39DA-8C6A-AFAE7A13A2A4}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{8F95B963-E6D2-3058-B277-452D801E9775}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{450E9653-6318-4E93-A90E-998272D9BB6D}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{84B197CE-E19C-4B2A-B6EE-575CA039C917}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{DD69CE52-B2D6-489E-B8B3-80E92D9CEC1D}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{EE763A41-97AA-4CA2-8A39-942DD92D328D}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{1E73E0EF-EC23-4D93-9FF4-B0FF6C899E72}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{289FB1F1-6328-4987-80DA-763B0563C6EB}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{68E8B18F-6D24-4642-B42F-2AC6D9612441}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{896EDC13-76D3-4FC6-A741-A5B14D62A140}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A3D6F389-91FB-394A-94CC-BFA9C8096A85}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CB41F6A0-9517-418C-82B3-E9096834F5E2}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{052ED0C4-29B6-4EF7-8276-B4546AF0AEFA}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{4BEBD013-55FA-4A4C-BDFF-A6B81DA8AC57}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{94AE3B54-85AA-3D22-AC61-301930B25DD6}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{E8A43DB2-9ADC-4638-B2F6-F33135C6E7D7}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{674EBC7E-7B64-4959-9EBC-5CFBBF664242}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{6989C3C4-EF95-49D2-9650-1E700097D9FD}");
            // 8B64FC5A and 98537105 here match UPI2 keys removed in step 2, and C4EFAB73 and
            // CDCC6F31 just below match SharedComponents keys from the same step.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{8B64FC5A-8A21-4A4B-8D1C-5A3BE7D13660}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{96DD678F-C87E-3029-9ACE-7176F9175685}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{98537105-FCCB-4577-A839-2816FDE75B5D}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{C4EFAB73-D98A-3676-A3F8-142FC78E0EF3}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CDCC6F31-2023-4900-8E9B-D562B70697B6}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{DA6E3B72-3088-2023-9993-45D9FF1AD8D0}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{DF6B8562-ACB4-4D7D-99E5-36B5C8567440}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{E2B54F9E-FF26-47AE-9AE1-D7AFBC32DE0C}");
            // All Uninstall keys in this step use DeleteRegistryKey. The matching 32-bit Uninstall
            // entries are removed only inside the cleanSharedComponents branch.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{E570E1E6-4982-488F-8D20-F6DD5E306E6F}");

            // 5-UserData
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\A77E9FFE640AAB34499B0341ABB9DC0C");
            // S-1-5-18 is the well-known LocalSystem SID, under which Windows Installer records
            // per-machine installs. This mirrors the 30 Classes\Installer\Products names from step
            // 4 one for one.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\58DE3E69A05D8DF49A2860AE35ABAAC7");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\6E8FAF03C1768664485FA088345B4A77");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\6295CB8191D86C54E8F56160744844CE");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\96B57483E0BF65549BDFA10DF97ED878");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\684AD7E1B3AC3974A8F950F6B9CE6B26");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\197A6B09425259E4D9F95E6C7A158BD2");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\1C409B14AE27AA84D8B71BA73A36BF91");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\3A46B630D75BEFB4B8BECD7ED5F12485");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\14A367EEAA792AC4A89349D29DD223D8");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\25EC96DD6D2BE9848B3B089ED2C9CED1");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\3569E054813639E49AE09928279DBBD6");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\EC791B48C91EA2B46BEE75C50A939C71");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0A6F14BC7159C814283B9E9086435F2E");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\1F1BF9828236789408AD67B350366CBE");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\31CDE6983D676CF47A145A1BD4261A04");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F81B8E8642D624644BF2A26C9D164214");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FE0E37E132CE39D4F94F0BFFC698E927");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\2BD34A8ECDA983642B6F3F13536C7E7D");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\310DBEB4AF55C4A4DBFF6A8BD18ACA75");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4C0DE2506B927FE428674B45A60FEAAF");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\13F6CCDC32020094E8B95D267B60796B");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\2658B6FD4BCAD7D4995E635B8C654704");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\27B3E6AD880332029939549DFFA18D0D");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\37BAFE4CA89D67633A8F41F27CE8E03F");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4C3C989659FE2D946905E10700799DDF");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\50173589BCCF77548A938261DF7EB5D5");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\6E1E075E2894F884D8026FDDE503E6F6");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E7CBE47646B79594E9CBC5BFFB662424");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E9F45B2E62FFEA74A91E7DFACB23EDC0");
            // This single step 5 message stands for the HKLM, HKCU, Uninstall and UserData blocks
            // together.
            if (logMessage != null) logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 5. 已清理软件安装位置注册表信息");

            // 60 is reached only after every registry deletion outside the shared-components
            // branch has been attempted.
            if (updateProgress != null) updateProgress.Invoke(60);

            // 6-LocalAppData
            string localAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
            // Local AppData and AppData are both read from the current user's Shell Folders key,
            // so the folders below belong to the account running the cleaner.
            string appData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
            // Each target folder is made by joining a fixed relative path onto the Shell Folders
            // value with Path.Combine. For example, a Local AppData of D:\L gives
            // D:\L\Autodesk\3dsMax\2023 - 64bit.
            DeleteDirectory(Path.Combine(localAppData ?? "", @"Autodesk\3dsMax\2023 - 64bit"));
            DeleteDirectory(Path.Combine(localAppData ?? "", @"Autodesk\Genuine Autodesk Service"));
            // These two folders sit under the roaming AppData value instead of Local AppData.
            DeleteDirectory(Path.Combine(appData ?? "", @"Autodesk\Inventor Interoperability 2023"));
            DeleteDirectory(Path.Combine(appData ?? "", @"Autodesk\ADPSDK\3DSMAX\2023"));
            // Step 6 is logged after all four folder calls, whichever of them found something to
            // delete.
            if (logMessage != null) logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 6. 已清理软件用户配置信息文件");

            // 70 marks the end of the per-user folder cleanup.
            if (updateProgress != null) updateProgress.Invoke(70);

            // 7-Remnant
            string currentUser = GetCurrentUserName();
            DeleteDirectory($@"C:\Users\{currentUser}\Autodesk\3ds Max 2023");
            // The remaining folders in this step are machine-wide paths fixed to drive C, under
            // ProgramData and the 64-bit Program Files\Common Files.
            DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.09");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Revit Steel Connections 2023");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Revit Interoperability 2023");
            DeleteDirectory(@"C:\ProgramData\Autodesk\ApplicationPlugins\3dsmax-civilview-2023-1.2.0.0");
            DeleteDirectory(@"C:\ProgramData\Autodesk\ApplicationPlugins\MAXtoA_2023");
            DeleteDirectory(@"C:\ProgramData\Autodesk\ApplicationPlugins\Retopology3dsMax2023");
            DeleteDirectory(@"C:\ProgramData\Autodesk\ApplicationPlugins\AdvancedModeling3dsMax2023");
            DeleteDirectory(@"C:\ProgramData\Autodesk\ApplicationPlugins\SubstanceIn3dsMax2023");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Genuine Autodesk Service");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Genuine Service");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Uninstallers\Autodesk 3ds Max 2023");
            // This is the only single-file delete in step 7. It targets one configuration file by
            // full name, and the Synergy folder around it is left in place.
            DeleteFile(@"C:\ProgramData\Autodesk\Synergy\Max2023.25.0.64.syncfg");
            // These Common Files folders come after the ProgramData ones. No process is stopped
            // beforehand in this step.
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Interoperability Engine Manager");
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Inventor Interoperability 2023");
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Revit Interoperability 2023");
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Revit Schemas 2023");
            // The step 7 message follows all the folder and file calls above it.
            if (logMessage != null) logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 7. 已清理程序数据残留文件");

            // 80 is reported before the optional branch, so a caller cannot tell from progress
            // alone whether the shared components will be cleaned.
            if (updateProgress != null) updateProgress.Invoke(80);

            // Everything up to the step 8 log line runs only when the caller asked for shared
            // components. Otherwise progress moves straight from 80 to 90.
            if (cleanSharedComponents)
            {
                // The service is stopped before the processes are killed, and both happen before
                // the folders that hold their executables are deleted further down this branch.
                StopService("Autodesk Access Service Host");
                // Each of these processes is ended by name, one call per name, in the order
                // listed.
                KillProcess("AdSSO");
                KillProcess("AdskAccessCore");
                KillProcess("AdskAccessUIHost");
                KillProcess("ADPClientService");
                KillProcess("AdskAccessServiceHost");
                KillProcess("AdskAccessService");
                KillProcess("AdskIdentityManager");

                // 64-bit HKLM
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\50F7B0FFE580B7B3DAA5C7632D97B738");
                // Several names in this block come in pairs that must stay together: each
                // Classes\Installer\Products code here is also deleted under
                // UserData\S-1-5-18\Products. FF0B7F05 is both an Uninstall key here and a 32-bit
                // SharedComponents key below.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{FF0B7F05-085E-3B7B-AD5A-7C36D2797B83}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{CD76AFC8-825A-48A0-AB53-004A440F4E76}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\50F7B0FFE580B7B3DAA5C7632D97B738");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{6E623072-F62E-408C-B4B6-E4A5EA3D3208}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A3158B3E-5F28-358A-BF1A-9532D8EBC811}");
                // This Uninstall entry is a plain name, not a braced GUID, and it is deleted the
                // same way.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Identity Manager");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{278F16D8-5131-4663-9D5A-630806286A98}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{53E17928-20AC-425D-A3CA-D8DEFCF21869}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\8D61F87213153664D9A536806082A689");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\82971E35CA02D5243AAC8DEDCF2F8196");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{FC3FB3D4-6415-4D7B-9D78-114914962053}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{06014D49-5D64-4A3C-B2F6-F5FF58379430}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\8D61F87213153664D9A536806082A689");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\82971E35CA02D5243AAC8DEDCF2F8196");
                // The six product codes from here on are registered in both places. The six
                // UserData lines that follow remove exactly the same names under S-1-5-18.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\0CC4A09C26803CF40AF7139F30569964");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\195331E8DF0B0BD46BE0BF95C3FA270B");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\3F074DE29893D854FA42B8C234468ACC");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\49A465B374AB24E4CA6D5B3C251912B0");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\797D8A39422F8324E878EE76E3B0CAA8");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\9555B9840A9656140A44EC5B016CBCFB");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0CC4A09C26803CF40AF7139F30569964");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\195331E8DF0B0BD46BE0BF95C3FA270B");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\3F074DE29893D854FA42B8C234468ACC");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\49A465B374AB24E4CA6D5B3C251912B0");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\797D8A39422F8324E878EE76E3B0CAA8");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\9555B9840A9656140A44EC5B016CBCFB");
                
                // 32-bit HKLM
                DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{2ED470F3-3989-458D-AF24-8B2C4364A8CC}");
                // 3B564A94 and 8E133591 in this group match SharedComponents keys already removed
                // in step 2, so both registrations of each are cleared.
                DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{3B564A94-BA47-4E42-ACD6-B5C35291210B}");
                DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{489B5559-69A0-4165-A044-CEB510C6CBBF}");
                DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{8E133591-B0FD-4DB0-B60E-FB593CAF72B0}");
                DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{93A8D797-F224-4238-8E87-EE673E0BAC8A}");
                DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{C90A4CC0-0862-4FC3-A07F-31F903659946}");
                // This folder delete sits between the 32-bit registry deletions and targets the
                // x86 Common Files tree, not the 64-bit one used in step 7.
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2023");
                // The GUID here is the same FF0B7F05 whose 64-bit Uninstall key was deleted at the
                // start of this branch.
                DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Installer\SharedComponents\{FF0B7F05-085E-3B7B-AD5A-7C36D2797B83}");
                // The sign-in folders removed here belong to the processes killed at the top of
                // this branch, which is why those kills come first.
                DeleteDirectory(@"C:\ProgramData\Autodesk\AdSSO");
                DeleteDirectory(@"C:\Program Files\Autodesk\Autodesk AdSSO");
                DeleteDirectory(@"C:\Program Files\Autodesk\AdODIS");
                DeleteDirectory(@"C:\Program Files\Autodesk\AdskIdentityManager");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk\AdpDesktopSDK");
                DeleteDirectory(@"C:\ProgramData\Autodesk\ODIS");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Uninstallers\Autodesk Access");
                // This removes a second all-users Start Menu folder, beside the one from step 2.
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Access");
                // This HKLM key uses the plain DeleteRegistryKey helper even though it sits in the
                // 32-bit group.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\ODIS");

                // The licensing service is stopped and its agent process killed immediately before
                // their two folders are deleted. This is the same stop-then-delete order used for
                // the sign-in components.
                StopService("AdskLicensingService");
                KillProcess("AdskLicensingAgent");
                // This licensing folder is under the x86 Common Files tree, while its data folder
                // on the next line is under ProgramData.
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AdskLicensing");
                DeleteDirectory(@"C:\ProgramData\Autodesk\AdskLicensingService");
                // The step 8 message is logged only inside this branch, so its absence in the log
                // shows the shared components were left alone.
                if (logMessage != null) logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 8. 已清理共享组件");
            }

            // Both paths end at 90. This method never reports 100.
            if (updateProgress != null) updateProgress.Invoke(90);

            if (logMessage != null)
            {
                // The closing message is logged after progress reaches 90, in both branches.
                logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] === 本次清理已结束，请尝试安装！ ===");
            }
        }
    }
}
