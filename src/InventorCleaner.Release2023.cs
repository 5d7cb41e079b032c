/*
 * Removes leftover files, folders, shortcuts and registry keys of a 2023 release from both the
 * LocalMachine and CurrentUser hives. One method runs a fixed sequence. An optional
 * shared-components pass comes first, guarded by its own try/catch. The main pass then stops
 * processes, reads install paths from the registry, deletes folders and shortcuts, removes
 * registry keys in groups, and finally clears per-user and machine-wide data folders. Along the
 * way it calls the class's StopService, KillProcess, GetRegistryValue, DeleteRegistryKey,
 * DeleteDirectory and DeleteFile helpers, and reports timestamped log lines and a percentage that
 * climbs from 10 to 100. Every install-location lookup has to run before the key that holds it is
 * deleted.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace Norreren
{
    public partial class InventorCleaner : ICleaner
    {
        // 清理 Inventor 2023 残留
        private void CleanInventor2023(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // Outer handler: any exception not caught by the inner shared-components block stops
            // every later step and is logged with the timestamp prefix. The method never rethrows,
            // so callers learn of a failure only through the log. Progress stays at the last value
            // reported: a failure while clearing user folders, for example, leaves the bar at 60.
            try
            {
                // Each log line starts with the local time in 24-hour form in brackets, so a
                // message at 2:05:09 pm reads "[14:05:09] ...". Both delegates are null-checked
                // before every call, so either may be passed as null to run without logging or
                // progress.
                if (logMessage != null) logMessage("[" + DateTime.Now.ToString("HH:mm:ss") + "] 本次清理版本号：AutoDesk Inventor 2023");
                // Progress goes 10, 20, 30, 40, 60, 70, 80, 100 over the run. The
                // shared-components pass reports nothing of its own and runs entirely at 10.
                if (updateProgress != null) updateProgress(10);

                // When cleanSharedComponents is false the whole block is skipped, including
                // stopping the two services and killing the seven processes listed here. The main
                // pass below still kills its own four processes.
                if (cleanSharedComponents)
                {
                    // Inner handler: a failure anywhere in this block logs its own message and
                    // skips the rest of the block, but the main pass still runs. Deletions made
                    // before the failing call stay done.
                    try
                    {
                        // The service is stopped and its related processes are killed before any
                        // of their folders are deleted further down, so running executables do not
                        // hold files in those folders open.
                        StopService("Autodesk Access Service Host");
                        KillProcess("AdSSO.exe");
                        KillProcess("AdskAccessCore.exe");
                        KillProcess("AdskAccessUIHost.exe");
                        KillProcess("ADPClientService.exe");
                        KillProcess("AdskAccessServiceHost.exe");
                        KillProcess("AdskAccessService.exe");
                        KillProcess("AdskIdentityManager.exe");

                        // Keys under SOFTWARE\Classes\Installer\Products are Windows Installer
                        // product registrations keyed by packed product codes. Removing them drops
                        // the machine-wide registration for each product.
                        string[] shadowKeysLM = new string[]
                        {
                            @"SOFTWARE\Classes\Installer\Products\92C8B214CB1F19730AAB94A0050277AF",
                            @"SOFTWARE\Classes\Installer\Products\50F7B0FFE580B7B3DAA5C7632D97B738"
                        };
                        foreach (var key in shadowKeysLM) DeleteRegistryKey(RegistryHive.LocalMachine, key);

                        string[] shadowKeysLM64 = new string[]
                        {
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{412B8C29-F1BC-3791-A0BA-490A502077FA}",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{FF0B7F05-085E-3B7B-AD5A-7C36D2797B83}"
                        };
                        // These use the plain Uninstall path, not the WOW6432Node path that
                        // inventorWow6432 names explicitly.
                        foreach (var key in shadowKeysLM64) DeleteRegistryKey(RegistryHive.LocalMachine, key);

                        // UPI2 entries are keyed by braced GUIDs. Here the full path is written
                        // out, whereas the later upiKeys list holds only the GUIDs and adds the
                        // prefix in its loop.
                        string[] upiKeysLM = new string[]
                        {
                            @"SOFTWARE\Autodesk\UPI2\{E7D54E4A-B94E-4291-AC94-90A4FB001F92}",
                            @"SOFTWARE\Autodesk\UPI2\{CD76AFC8-825A-48A0-AB53-004A440F4E76}"
                        };
                        foreach (var key in upiKeysLM) DeleteRegistryKey(RegistryHive.LocalMachine, key);

                        // UserData\S-1-5-18\Products holds per-product installer data for the
                        // LocalSystem account. The two codes here match shadowKeysLM, so both
                        // halves of each registration are removed.
                        string[] upiPropsLM = new string[]
                        {
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\92C8B214CB1F19730AAB94A0050277AF",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\50F7B0FFE580B7B3DAA5C7632D97B738"
                        };
                        foreach (var key in upiPropsLM) DeleteRegistryKey(RegistryHive.LocalMachine, key);

                        // Three single keys are removed outside any list. The last one names its
                        // Uninstall entry by a plain name rather than a GUID.
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{6E623072-F62E-408C-B4B6-E4A5EA3D3208}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A3158B3E-5F28-358A-BF1A-9532D8EBC811}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Identity Manager");

                        // The cc groups follow the same pattern as above, with three entries each:
                        // Uninstall entries, Installer\Products registrations, UPI2 entries and
                        // UserData entries. The first Uninstall GUID here reappears as the first
                        // entry of ccUpiKeysLM.
                        string[] ccKeysLM64 = new string[]
                        {
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{88003D19-C1C3-402D-A162-42D9B924266C}",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{278F16D8-5131-4663-9D5A-630806286A98}",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{53E17928-20AC-425D-A3CA-D8DEFCF21869}"
                        };
                        foreach (var key in ccKeysLM64) DeleteRegistryKey(RegistryHive.LocalMachine, key);

                        // These codes match ccUpiPropsLM one for one, so changing one list means
                        // changing the other.
                        string[] ccShadowKeysLM = new string[]
                        {
                            @"SOFTWARE\Classes\Installer\Products\91D300883C1CD2041A26249D9B4262C6",
                            @"SOFTWARE\Classes\Installer\Products\8D61F87213153664D9A536806082A689",
                            @"SOFTWARE\Classes\Installer\Products\82971E35CA02D5243AAC8DEDCF2F8196"
                        };
                        foreach (var key in ccShadowKeysLM) DeleteRegistryKey(RegistryHive.LocalMachine, key);

                        string[] ccUpiKeysLM = new string[]
                        {
                            @"SOFTWARE\Autodesk\UPI2\{88003D19-C1C3-402D-A162-42D9B924266C}",
                            @"SOFTWARE\Autodesk\UPI2\{FC3FB3D4-6415-4D7B-9D78-114914962053}",
                            @"SOFTWARE\Autodesk\UPI2\{06014D49-5D64-4A3C-B2F6-F5FF58379430}"
                        };
                        foreach (var key in ccUpiKeysLM) DeleteRegistryKey(RegistryHive.LocalMachine, key);

                        string[] ccUpiPropsLM = new string[]
                        {
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\91D300883C1CD2041A26249D9B4262C6",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\8D61F87213153664D9A536806082A689",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\82971E35CA02D5243AAC8DEDCF2F8196"
                        };
                        foreach (var key in ccUpiPropsLM) DeleteRegistryKey(RegistryHive.LocalMachine, key);

                        // The ddc group has no Uninstall or UPI2 list. Its three codes are removed
                        // from Installer\Products here and again from UserData in ddcPropsLM.
                        string[] ddcShadowKeysLM = new string[]
                        {
                            @"SOFTWARE\Classes\Installer\Products\195331E8DF0B0BD46BE0BF95C3FA270B",
                            @"SOFTWARE\Classes\Installer\Products\49A465B374AB24E4CA6D5B3C251912B0",
                            @"SOFTWARE\Classes\Installer\Products\7CF827E988CCDBC41A2A90E4720FE51F"
                        };
                        foreach (var key in ddcShadowKeysLM) DeleteRegistryKey(RegistryHive.LocalMachine, key);

                        string[] ddcPropsLM = new string[]
                        {
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\195331E8DF0B0BD46BE0BF95C3FA270B",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\49A465B374AB24E4CA6D5B3C251912B0",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7CF827E988CCDBC41A2A90E4720FE51F"
                        };
                        foreach (var key in ddcPropsLM) DeleteRegistryKey(RegistryHive.LocalMachine, key);

                        // This is a mixed list: three Uninstall entries in the 32-bit registry
                        // view plus one SharedComponents entry. The SharedComponents GUID repeats
                        // that of the second Uninstall entry.
                        string[] inventorWow6432 = new string[]
                        {
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{3B564A94-BA47-4E42-ACD6-B5C35291210B}",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{8E133591-B0FD-4DB0-B60E-FB593CAF72B0}",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{9E728FC7-CC88-4CBD-A1A2-094E27F05EF1}",
                            @"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{8E133591-B0FD-4DB0-B60E-FB593CAF72B0}"
                        };
                        foreach (var key in inventorWow6432) DeleteRegistryKey(RegistryHive.LocalMachine, key);

                        // Every path from here on is a fixed string on drive C:, so folders placed
                        // elsewhere are not reached. The 2023 materials folder goes first, then
                        // two texture folders.
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2023");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2023Base");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2023Low");
                        DeleteDirectory(@"C:\ProgramData\Autodesk\AdSSO");
                        DeleteDirectory(@"C:\Program Files\Autodesk\Autodesk AdSSO");
                        DeleteDirectory(@"C:\Program Files\Autodesk\AdODIS");
                        DeleteDirectory(@"C:\Program Files\Autodesk\AdskIdentityManager");
                        DeleteDirectory(@"C:\Program Files\Common Files\Autodesk\AdpDesktopSDK");
                        DeleteDirectory(@"C:\ProgramData\Autodesk\ODIS");
                        DeleteDirectory(@"C:\ProgramData\Autodesk\Uninstallers\Autodesk Access");
                        DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Access");

                        // The ODIS registry key is removed after both ODIS folders above, AdODIS
                        // under Program Files and ODIS under ProgramData.
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\ODIS");

                        // The same stop-then-delete order as at the start of the block: the
                        // licensing service is stopped and its agent killed just before its two
                        // folders are deleted.
                        StopService("AdskLicensingService");
                        KillProcess("AdskLicensingAgent.exe");

                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AdskLicensing");
                        DeleteDirectory(@"C:\ProgramData\Autodesk\AdskLicensingService");

                        // This line is logged only when every step of the block ran without
                        // throwing.
                        if (logMessage != null) logMessage("[" + DateTime.Now.ToString("HH:mm:ss") + "] 已清理 2023 共享组件");
                    }
                    catch (Exception ex)
                    {
                        // Only ex.Message is logged. The exception type and stack trace are
                        // dropped.
                        if (logMessage != null) logMessage("[" + DateTime.Now.ToString("HH:mm:ss") + "] 共享组件清理异常：" + ex.Message);
                    }
                }

                // Read the install location before the RegistryVersion27.0 key is deleted in
                // inventorKeys. After that deletion the path can no longer be found.
                string inventorInstallDir = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Inventor\RegistryVersion27.0", "InstallLocation", logMessage);

                // These four processes are killed on every run, whatever cleanSharedComponents
                // says. This happens after the install location is read and before the install
                // folders are removed.
                KillProcess("LMU.exe");
                KillProcess("AutodeskDesktopApp.exe");
                KillProcess("AdAppMgrSvc.exe");
                KillProcess("GenuineService.exe");

                // The folder found through RegistryVersion27.0 is removed once the processes above
                // are gone.
                DeleteDirectory(inventorInstallDir);
                // Like inventorInstallDir, these two lookups must run before their keys, DWG TrueView\R21 and
                // DesktopContent2023, are deleted in inventorKeys.
                DeleteDirectory(GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\DWG TrueView\R21\dwgviewr-6101:409", "Location", logMessage));
                DeleteDirectory(GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\DesktopContent2023", "InstallLocation", logMessage));
                // The log names only inventorInstallDir. If the lookup returned null, string
                // concatenation renders it as empty text and the line still prints.
                if (logMessage != null) logMessage("[" + DateTime.Now.ToString("HH:mm:ss") + "] 已删除软件安装目录：" + inventorInstallDir);
                // The Start Menu folders under ProgramData and the shortcuts on the Public desktop
                // show for every user, so removing them affects all accounts.
                if (updateProgress != null) updateProgress(20);

                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 桌面应用程序");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Inventor 2023");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\DWG TrueView 2023 - English");
                // Shortcut .lnk files are single files and go through DeleteFile, not
                // DeleteDirectory.
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk Inventor Professional 2023.lnk");
                DeleteFile(@"C:\Users\Public\Desktop\DWG TrueView 2023 - English.lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk 桌面应用程序.lnk");
                if (logMessage != null) logMessage("[" + DateTime.Now.ToString("HH:mm:ss") + "] 已清理开始菜单和桌面图标");
                if (updateProgress != null) updateProgress(30);

                // These are Windows Installer product registrations for the main program, 16 in
                // all. Their UserData halves are removed later in inventorLocPropsKeys.
                string[] inventorInstKeys = new string[]
                {
                    @"SOFTWARE\Classes\Installer\Products\454277CF91BB00008002444B95252072",
                    @"SOFTWARE\Classes\Installer\Products\073699C633A5D7C44994F34E436D2A37",
                    @"SOFTWARE\Classes\Installer\Products\195DD4F746721000000017707DF0D34B",
                    @"SOFTWARE\Classes\Installer\Products\195DD4F746721000022517707DF0D34B",
                    @"SOFTWARE\Classes\Installer\Products\1DCED64B46721FE40000227DE11878C7",
                    @"SOFTWARE\Classes\Installer\Products\3229EF17D28A59F4D9FE3AB21EF93E89",
                    @"SOFTWARE\Classes\Installer\Products\37BAFE4CA89D67633A8F41F27CE8E03F",
                    @"SOFTWARE\Classes\Installer\Products\454277CF91BB00008001444B95252072",
                    @"SOFTWARE\Classes\Installer\Products\5046ED12ED1996A48ABF8483747F206C",
                    @"SOFTWARE\Classes\Installer\Products\078E702D7936E7147BDD27B0BF5E983A",
                    @"SOFTWARE\Classes\Installer\Products\50173589BCCF77548A938261DF7EB5D5",
                    @"SOFTWARE\Classes\Installer\Products\65DF30B68E4C0AE4BB5C5F4801C891E7",
                    @"SOFTWARE\Classes\Installer\Products\7AF5EDACC48AD5C42AE28F08D34A0628",
                    @"SOFTWARE\Classes\Installer\Products\806CFA3B118D3000800612BF524BD8E6",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82701600001720FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82701640801820FCF3A3907BD7"
                };
                // The same 16 packed codes appear in inventorLocPropsKeys, in a different order. Update
                // both lists together.
                foreach (var key in inventorInstKeys) DeleteRegistryKey(RegistryHive.LocalMachine, key);
                if (logMessage != null) logMessage("[" + DateTime.Now.ToString("HH:mm:ss") + "] 已清理主程序注册表关联信息");
                // Progress jumps from 40 to 60 across the next five deletion groups, with no
                // report in between.
                if (updateProgress != null) updateProgress(40);

                // These are product keys under LocalMachine. Three of them (DesktopContent2023,
                // DWG TrueView\R21 and Inventor\RegistryVersion27.0) hold the install locations
                // read earlier. Moving this list above those lookups would make the lookups miss
                // and leave the folders behind.
                string[] inventorKeys = new string[]
                {
                    @"SOFTWARE\Autodesk\Autodesk Desktop App",
                    @"SOFTWARE\Autodesk\CatalogBrowserAddin2023",
                    @"SOFTWARE\Autodesk\DesktopContent2023",
                    @"SOFTWARE\Autodesk\DWG TrueView\R21",
                    @"SOFTWARE\Autodesk\Extensions\2023",
                    @"SOFTWARE\Autodesk\Inventor\RegistryVersion27.0",
                    @"SOFTWARE\Autodesk\Inventor Read-only Mode\RegistryVersion27.0",
                    @"SOFTWARE\Autodesk\ObjectDBX\R24.2",
                    @"SOFTWARE\Autodesk\Structural\RSA Engine\36.0"
                };
                foreach (var key in inventorKeys) DeleteRegistryKey(RegistryHive.LocalMachine, key);

                // These are bare braced GUIDs, 15 in all. The loop adds the
                // SOFTWARE\Autodesk\UPI2\ prefix, so a new entry needs only the GUID with its
                // braces.
                string[] upiKeys = new string[]
                {
                    @"{545906A5-CA76-3B06-A5F6-CA73F7CA00CE}",
                    @"{7AD62B05-0DE7-342E-8370-AB278DBC813E}",
                    @"{7C73D8D7-D3E2-4E7C-B506-7B3596130867}",
                    @"{00D1017B-B8E9-4074-B00C-8143D699B921}",
                    @"{2C46A73D-D3E8-4D2B-A095-592C24AD611F}",
                    @"{36EAE9DD-5A4A-4A9D-A52A-8295F74017CC}",
                    @"{46E8FBFF-0C07-49C1-B3A8-D4B66A477A6C}",
                    @"{98537105-FCCB-4577-A839-2816FDE75B5D}",
                    @"{5752D348-EB45-4BF3-9682-1D13270DB864}",
                    @"{78E9483D-2BC1-469B-8141-D64A96F5F590}",
                    @"{9BA5E449-04A7-4CCD-8532-778CE62A6944}",
                    @"{A3FA1392-6684-4847-A28B-5ACC724D2F0A}",
                    @"{EA11E008-B335-4878-A2DA-541EA8CC864B}",
                    @"{EB8768E8-B694-4478-9308-00D67A2DFFC8}",
                    @"{FE68B0A7-9C47-4D51-962F-5F7FF57352A8}"
                };
                // The {98537105-...} entry is also removed as an Uninstall key in inventorLocKeys.
                foreach (var key in upiKeys) DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\" + key);

                // These three CurrentUser deletions affect only the account running the cleaner.
                // Other user profiles keep their copies.
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\DWG TrueView\R21");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Inventor\RegistryVersion27.0");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Inventor Electrical Catalog Browser 2023");

                // These are 20 Uninstall entries in the native view plus one 32-bit-view entry at
                // the end, keyed by name. Some entries come in near-identical pairs, for example
                // {FC772454-BB19-0000-0820-...} and {FC772454-BB19-0000-0810-...}, and each pair
                // member is listed and removed separately.
                string[] inventorLocKeys = new string[]
                {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{EB10BACF-D730-30E9-8165-8809C7D40907}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{B1FACC64-6C30-3AF7-BA26-19BB75556E91}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{FC772454-BB19-0000-0820-44B459520227}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{21DE6405-91DE-4A69-A8FB-483847F702C6}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D207E870-6397-417E-B7DD-720BFBE589A3}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{98537105-FCCB-4577-A839-2816FDE75B5D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-6107-0000-7102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-6107-0804-8102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{6B03FD56-C4E8-4EA0-BBC5-F584108C197E}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{6C996370-5A33-4C7D-9449-3FE434D6A273}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{71FE9223-A82D-4F95-9DEF-A32BE19FE398}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7F4DD591-2764-0001-0000-7107D70F3DB4}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7F4DD591-2764-0001-2052-7107D70F3DB4}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A5E3BF3E-991A-37E2-8091-A00C6D13CAE6}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{B3AFC608-D811-0003-0860-21FB25B48D6E}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{B46DECD1-2764-4EF1-0000-22D71E81877C}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{C4EFAB73-D98A-3676-A3F8-142FC78E0EF3}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CADE5FA7-A84C-4C5D-A22E-F8803DA46082}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{FC772454-BB19-0000-0810-44B459520227}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Desktop App"
                };
                foreach (var key in inventorLocKeys) DeleteRegistryKey(RegistryHive.LocalMachine, key);

                // The order differs from inventorInstKeys: the first three codes here are the
                // tenth, eleventh and ninth there. Deletion order does not matter, so only
                // membership has to match.
                string[] inventorLocPropsKeys = new string[]
                {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\078E702D7936E7147BDD27B0BF5E983A",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\50173589BCCF77548A938261DF7EB5D5",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\5046ED12ED1996A48ABF8483747F206C",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\454277CF91BB00008002444B95252072",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\073699C633A5D7C44994F34E436D2A37",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\195DD4F746721000000017707DF0D34B",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\195DD4F746721000022517707DF0D34B",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\1DCED64B46721FE40000227DE11878C7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\3229EF17D28A59F4D9FE3AB21EF93E89",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\37BAFE4CA89D67633A8F41F27CE8E03F",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\454277CF91BB00008001444B95252072",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\65DF30B68E4C0AE4BB5C5F4801C891E7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7AF5EDACC48AD5C42AE28F08D34A0628",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\806CFA3B118D3000800612BF524BD8E6",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82701600001720FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82701640801820FCF3A3907BD7"
                };
                // Same code set as inventorInstKeys. This list covers the LocalSystem UserData side of
                // each product.
                foreach (var key in inventorLocPropsKeys) DeleteRegistryKey(RegistryHive.LocalMachine, key);
                if (logMessage != null) logMessage("[" + DateTime.Now.ToString("HH:mm:ss") + "] 已清理软件安装位置注册表信息");
                // 60 is reported once all registry groups are done. Everything after this point
                // works on the file system.
                if (updateProgress != null) updateProgress(60);

                // Per-user folder paths are read from the Shell Folders values under CurrentUser,
                // so they point into the running account's profile only.
                string localAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
                string appData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);

                // The ?? "" fallback keeps Path.Combine from throwing ArgumentNullException when a
                // lookup yields null.
                DeleteDirectory(Path.Combine(localAppData ?? "", @"Autodesk,_Inc\DefaultDomain_Path_f2oaltvamqshxdrrqyrh2bdeu5b1tolf"));
                DeleteDirectory(Path.Combine(localAppData ?? "", @"Autodesk\Autodesk Desktop App"));
                DeleteDirectory(Path.Combine(localAppData ?? "", @"Autodesk\DWG TrueView 2023 - English"));
                DeleteDirectory(Path.Combine(localAppData ?? "", @"Autodesk\Genuine Autodesk Service"));
                DeleteDirectory(Path.Combine(localAppData ?? "", @"Autodesk\Inventor 2023"));
                // These are the roaming AppData counterparts of three of the local folders above.
                DeleteDirectory(Path.Combine(appData ?? "", @"Autodesk\Autodesk Desktop App"));
                DeleteDirectory(Path.Combine(appData ?? "", @"Autodesk\DWG TrueView 2023 - English"));
                DeleteDirectory(Path.Combine(appData ?? "", @"Autodesk\Inventor 2023"));
                if (logMessage != null) logMessage("[" + DateTime.Now.ToString("HH:mm:ss") + "] 已清理软件用户配置信息文件");
                if (updateProgress != null) updateProgress(70);

                // These are machine-wide data and shared program folders. Folders whose names
                // carry a version are matched exactly, so a folder for any other version stays.
                DeleteDirectory(@"C:\ProgramData\Autodesk\DWG TrueView 2023 - English");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Genuine Autodesk Service");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.09");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Inventor 2023");
                DeleteDirectory(@"C:\Program Files\Autodesk\Genuine Service");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Autodesk Robot Structural Analysis Engine 2023");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Extensions 2023");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Interoperability Engine Manager\1.0.0.11");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App");
                if (logMessage != null) logMessage("[" + DateTime.Now.ToString("HH:mm:ss") + "] 已清理程序数据残留文件");
                if (updateProgress != null) updateProgress(80);

                // The Public Documents folders are shared by all users. This is the last group
                // before the final progress report.
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\Inventor 2023");
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\Inventor Electrical Library 2023");
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\DWG TrueView 2023 - English");
                if (logMessage != null) logMessage("[" + DateTime.Now.ToString("HH:mm:ss") + "] 已清理公共文档残留");
                // 100 is reached only if every step ran without throwing. An earlier exception
                // leaves the bar at the last value reported.
                if (updateProgress != null) updateProgress(100);
            }
            catch (Exception ex)
            {
                // The message names the release, so a failure here can be told apart from the
                // shared-components failure logged earlier.
                if (logMessage != null) logMessage("[" + DateTime.Now.ToString("HH:mm:ss") + "] 清理 Inventor 2023 异常：" + ex.Message);
            }
        }
    }
}
