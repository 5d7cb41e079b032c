/*
 * Removes what an AutoCAD Civil 3D 2024 install leaves on a Windows machine: install folders,
 * Start menu and desktop shortcuts, file association keys, installer and uninstall registry
 * records, per-user settings folders and ProgramData remnants. CleanCivil3D2024 works through
 * these as a fixed sequence of phases. After each phase it writes a timestamped log line through
 * logMessage and raises progress through updateProgress, from 10 up to 100 in steps of 10. Install
 * folders are read from the registry before anything is deleted, because later phases remove the
 * very keys they are read from. All work goes through helpers of the partial Civil3DCleaner class,
 * and one catch around the whole sequence logs the exception message and still reports 100.
 */
using System;

namespace Norreren
{
    public partial class Civil3DCleaner : ICleaner
    {
    /// <summary>
    /// Runs the whole cleanup in a fixed order. Either delegate may be null, and every use is
    /// guarded, so the method also runs with no progress or log sink attached.
    /// cleanSharedComponents only controls the Program Files folder deletions guarded with it near
    /// the end. The registry keys of some of those components, such as AutoCAD Activity Insights,
    /// are deleted either way.
    /// </summary>
    private void CleanCivil3D2024(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // An exception escaping any helper call ends the sequence at that point. Control jumps
            // to the catch and every later phase is skipped, so a failure in an early phase leaves
            // all later residue in place.
            try
            {
                if (logMessage != null)
                {
                    // The prefix uses the local clock in 24-hour form, for example [14:05:09], and
                    // every log line in this method starts with it.
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 本次清理版本号：AutoCAD Civil3D 2024");
                }
                
                if (updateProgress != null)
                {
                    // Progress is reported once before any work is done, then once after each
                    // phase.
                    updateProgress(10);
                }

                // 从注册表获取软件安装目录
                string acadDir = GetRegistryValue(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R24.3\ACAD-7100:804", "AcadLocation", logMessage); // 主程序软件安装目录
                // All five locations are read here, before the registry phases below delete the
                // keys they come from. Those phases remove R24.3 (parent of the ACAD key read just
                // above), the Object Enabler and Vehicle Tracking keys in HKLM, and the Batch Save
                // Utility key in HKCU. The Batch Save and Subassembly Composer reads use the
                // current user's hive; the other three use the machine hive.
                string avtDir = GetRegistryValue(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Vehicle Tracking\2024", "AVT_INSTALLDIR", logMessage); // 通用-Autodesk Vehicle Tracking
                string oeDir = GetRegistryValue(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk Civil 3D 2024 Object Enabler", "OEINSTALLDIR", logMessage); // Civil3D-Civil 3D Object Enabler 2024
                string batchSaveDir = GetRegistryValue(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Autodesk Batch Save Utility (Standalone)", "location", logMessage); // 通用-Autodesk Batch Save Utility
                string subassemblyDir = GetRegistryValue(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Autodesk Subassembly Composer 2024", "location", logMessage); // Civil3D-Autodesk Subassembly Composer 2024

                // 删除主程序软件安装目录
                string[] directoriesToDelete = new string[]
                {
                    avtDir, // 备用 Autodesk Vehicle Tracking
                    oeDir, // 备用 Civil 3D Object Enabler，如D:\Program Files\Autodesk\Civil 3D STOCK\Objectenabler
                    batchSaveDir, // 备用 Autodesk Batch Save Utility，如C:\Program Files\Autodesk Batch Save Utility (Standalone)
                    subassemblyDir, // 备用 Autodesk Subassembly Composer 2024，如D:\Autodesk\Subassembly Composer 2024
                    acadDir // 主程序软件安装目录
                };

                // The four component folders come first and the main install folder last. Each
                // entry is a registry value, so the check below treats a null or empty value as a
                // location that was not found.
                foreach (string dir in directoriesToDelete)
                {
                    // Null and empty entries are skipped, and so is any path for which
                    // IsRootDirectory returns true. A registry value naming a bare drive such as
                    // D:\ therefore never reaches DeleteDirectory.
                    if (!string.IsNullOrEmpty(dir) && !IsRootDirectory(dir))
                    {
                        DeleteDirectory(dir);
                    }
                }
                
                // 记录清理后的状态
                if (!string.IsNullOrEmpty(acadDir) && logMessage != null)
                {
                    // Only the main folder gets a log line, and only when its registry value was
                    // found. The component folders are deleted without a log line of their own.
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已删除软件安装目录：{acadDir}");
                }
                if (updateProgress != null)
                {
                    updateProgress(20);
                }

                // 删除开始菜单关联图标
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Civil 3D 2024 - 简体中文(Simplified Chinese)");
                // These entries live in the all-users Start Menu under ProgramData. Three are
                // folders removed whole. Subassembly Composer has only a single shortcut file
                // there, so it is removed with DeleteFile.
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Batch Save Utility (Standalone)");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Access");
                DeleteFile(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Subassembly Composer 2024.lnk");
                
                // 记录清理后的状态
                if (logMessage != null)
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理开始菜单相关信息");
                }
                
                if (updateProgress != null)
                {
                    updateProgress(30);
                }

                // 删除桌面图标等
        DeleteFile(@"C:\Users\Public\Desktop\Civil 3D 2024 - 简体中文英制 (Simplified Chinese Imperial).lnk");
        // Only the Public desktop is cleaned, meaning shortcuts created for all users. The
        // Imperial shortcut above and the Metric shortcut here are both removed by exact file
        // name.
        DeleteFile(@"C:\Users\Public\Desktop\Civil 3D 2024 - 简体中文公制 (Simplified Chinese Metric).lnk");
                
                // 记录清理后的状态
                if (logMessage != null)
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理桌面软件关联图标");
                }
                
                if (updateProgress != null)
                {
                    updateProgress(40);
                }

                // 删除文件打开方式关联残留
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.ClassesRoot, "acad.7100:804");
                // Both association keys are deleted from HKEY_CLASSES_ROOT by their fixed names.
                // Nothing here reads or checks what the keys point to first.
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.ClassesRoot, "AutoCAD.Drawing.24");
                
                // 记录清理后的状态
                if (logMessage != null)
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理文件打开方式关联残留");
                }
                
                if (updateProgress != null)
                {
                    updateProgress(50);
                }

                // 删除主程序注册表关联信息
                string[] installerProductKeys = {
                    @"SOFTWARE\Classes\Installer\Products\07E56304001785A43024C3B0BA4CDE8B",
                    @"SOFTWARE\Classes\Installer\Products\15546C8F628A58146999AF3C67167ABE",
                    @"SOFTWARE\Classes\Installer\Products\52DB97960017A97401102786B4953024",
                    @"SOFTWARE\Classes\Installer\Products\561FE9E317587DB4CB5F49E5A38B8D78",
                    @"SOFTWARE\Classes\Installer\Products\8702E5810017924410139C083F4CCBBF",
                    @"SOFTWARE\Classes\Installer\Products\92C8B214CB1F19730AAB94A0050277AF",
                    @"SOFTWARE\Classes\Installer\Products\9C55C33E001768D4CA29D03B2A1AAEC1",
                    @"SOFTWARE\Classes\Installer\Products\F899D9BF0017821428AD49D7C6129D80",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82001700001020FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82001700001320FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82001740801120FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82001740801220FCF3A3907BD7"
                };
                // Installer product records under HKLM Classes. The same codes reappear in
                // systemUserDataKeys below.
                foreach (string key in installerProductKeys)
                {
                    // Every path is relative to HKLM, so these are the machine-wide Windows
                    // Installer product records kept under SOFTWARE\Classes.
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, key);
                }
                
                // 记录清理后的状态
                if (logMessage != null)
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理主程序注册表关联信息");
                }
                
                if (updateProgress != null)
                {
                    // 60 covers only the product records above. All the registry subphases that
                    // follow count toward the next step, 70.
                    updateProgress(60);
                }
                
                // 删除软件安装位置注册表信息
                // 软件本体及相关组件在 HKLM 下
                string[] hklmKeysToDelete = {
                    @"SOFTWARE\Autodesk\AutoCAD\R24.3",
                    @"SOFTWARE\Autodesk\AutoCAD Activity Insights",
                    @"SOFTWARE\Autodesk\Autodesk Civil 3D 2024 Object Enabler",
                    @"SOFTWARE\Autodesk\Inventor Interoperability\RegistryVersion28.0",
                    @"SOFTWARE\Autodesk\ObjectDBX\R24.3",
                    @"SOFTWARE\Autodesk\RealDWGShared\R24.3",
                    @"SOFTWARE\Autodesk\Vehicle Tracking\2024"
                };
                // Deleting SOFTWARE\Autodesk\AutoCAD\R24.3 also removes the ACAD-7100:804 subkey
                // that acadDir was read from. That is why the directories had to be resolved at
                // the very start.
                foreach (string key in hklmKeysToDelete)
                {
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, key);
                }
                
                // 删除 HKLM 下 UPI2 项下的特定子项
                string[] upi2SubKeys = {
                    "{008C258E-8746-3386-98FE-9A812A3085C5}",
                    "{1203A726-F3DB-48A6-97ED-402619534799}",
                    "{13C62472-0C24-3589-B9A5-DFF1752027CD}",
                    "{1A01B04D-079B-3767-8689-D3299ACA21C0}",
                    "{22718AE3-12BB-3C6A-ABC2-B2AFD60DBF8D}",
                    "{2400D718-03AD-3524-9367-C497EC1782C4}",
                    "{26351FFB-6EAC-375F-9AC3-1EBBDBEE9336}",
                    "{38AABA4D-F2C6-400D-9845-90953C12096A}",
                    "{3FE5190A-7678-3E8D-B78E-C4312D4E0A05}",
                    "{5AD130DE-ABA9-4D62-B838-73BEB753B86B}",
                    "{5ADF28EA-C68C-4D1F-BD76-28F30201EB74}",
                    "{69787380-0AD9-4AAD-8F4B-AB62076C00D4}",
                    "{6A6CED7D-98BB-426F-B911-8E54202FFBF1}",
                    "{769F31F0-3F93-4515-B447-BDA1B612E2CD}",
                    "{7E8A761D-E5EE-3A6D-ABCA-DA15BAEA563C}",
                    "{928A7A5B-2EF5-4011-9135-4B357F2E9323}",
                    "{99D4B969-352F-463D-85DC-DE2EA62B72B6}",
                    "{9B9FD18B-898E-39FB-B5EF-4644740FC314}",
                    "{B3CA6FA7-3041-3390-AEB3-18F9FB78DBFE}",
                    "{B6457ED6-5B90-3E10-B8B6-D2C3CA009C62}",
                    "{D3760687-233A-3F71-B822-1689E819AEDB}",
                    "{DB6D2BE9-D6C0-36F6-97A4-402A013FE4D0}",
                    "{DBA3CDDA-69E7-3874-A725-567354E78B94}",
                    "{E7D54E4A-B94E-4291-AC94-90A4FB001F92}",
                    "{E9DA81DE-F1CC-3690-81BA-F3712B2DAE2D}",
                    "{ECAABD9F-3FE7-38D7-A744-8A6E2ADDD1D3}",
                    "{F0F83866-7B29-3845-B384-BC107B3A951B}",
                    "{FA8F4811-2CC1-43AE-8637-4E4420612E99}"
                };
                foreach (string subKey in upi2SubKeys)
                {
                    // Each GUID is appended under UPI2. For example, the first entry gives
                    // SOFTWARE\Autodesk\UPI2\{008C258E-8746-3386-98FE-9A812A3085C5}. The doubled
                    // backslashes are escapes in a regular interpolated string, not doubled
                    // separators in the path.
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, $"SOFTWARE\\Autodesk\\UPI2\\{subKey}");
                }
                
                // 软件与临时信息文件等在 HKCU 下（仅当前用户）
                string[] hkcuKeysToDelete = {
                    @"SOFTWARE\Autodesk\AutoCAD\R24.3",
                    @"SOFTWARE\Autodesk\Autodesk Batch Save Utility (Standalone)",
                    @"SOFTWARE\AppDataLow\Software\Autodesk\AutoCAD\R24.3"
                };
                foreach (string key in hkcuKeysToDelete)
                {
                    // HKCU is the hive of the account running this process, so other users'
                    // settings stay untouched. The R24.3 key is removed from both the SOFTWARE
                    // branch and the AppDataLow branch.
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, key);
                }
                
                // 控制面板程序和功能所使用的注册表信息查找 HKLM 项
                string[] controlPanelKeys = {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{185E2078-7100-4429-0131-C980F3C4BCFB}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-7100-0000-0102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-7100-0000-3102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-7100-0804-1102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-7100-0804-2102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{3E9EF165-8571-4BD7-BCF5-945E3AB8D887}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{40365E70-7100-4A58-0342-3C0BABC4EDB8}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{412B8C29-F1BC-3791-A0BA-490A502077FA}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{6979BD25-7100-479A-1001-72684B590342}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7F836E27-9361-3B37-8668-761FAA962B4E}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AC9D2EAD-0DA0-4E0B-8672-546F5B1E6E73}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{E03EC70C-079C-4B5D-86D1-75759A46ED71}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{E33C55C9-7100-4D86-AC92-0DB3A2A1EA1C}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{F8C64551-A826-4185-9699-FAC37661A7EB}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{FB9D998F-7100-4128-82DA-947D6C21D908}"
                };
                foreach (string key in controlPanelKeys)
                {
                    // These are the per-product entries that Programs and Features lists. Removing
                    // them drops the products from that list; this code runs no uninstaller.
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, key);
                }
                
                // 控制面板程序和功能所使用的注册表信息查找 WOW6432Node 项（64 位系统下）
        string[] wow6432NodeControlPanelKeys = {
          @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{00A2237F-C1A4-4498-8B21-24CA66D8C756}",
          @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{8ECA94E8-BB0D-4E0C-AD18-817EA930E700}"
        };
        foreach (string key in wow6432NodeControlPanelKeys)
        {
          // Two further uninstall entries are addressed through the WOW6432Node branch, with the
          // full path written out.
          DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, key);
        }
                
                // 控制面板程序和功能所使用的注册表信息查找 S-1-5-18 项（软件安装程序临时项）
                string[] systemUserDataKeys = {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\07E56304001785A43024C3B0BA4CDE8B",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\15546C8F628A58146999AF3C67167ABE",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\52DB97960017A97401102786B4953024",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\561FE9E317587DB4CB5F49E5A38B8D78",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\8702E5810017924410139C083F4CCBBF",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\92C8B214CB1F19730AAB94A0050277AF",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\9C55C33E001768D4CA29D03B2A1AAEC1",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F899D9BF0017821428AD49D7C6129D80",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82001700001020FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82001700001320FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82001740801120FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82001740801220FCF3A3907BD7"
                };
                foreach (string key in systemUserDataKeys)
                {
                    // S-1-5-18 is the LocalSystem account, whose UserData branch holds per-machine
                    // installs. The twelve product codes match installerProductKeys one for one,
                    // in the same order.
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, key);
                }
                
                // 控制面板程序和功能所使用的注册表信息查找 [当前计算机账户SID 值(User Account)] 项
                string currentUserSid = System.Security.Principal.WindowsIdentity.GetCurrent().User?.Value ?? string.Empty;
        // WindowsIdentity.GetCurrent().User can be null. In that case the SID falls back to an
        // empty string and this block is skipped. Otherwise it is the SID of the account running
        // the cleaner, so only that user's per-user install records are targeted.
        if (!string.IsNullOrEmpty(currentUserSid))
        {
          string[] sidKeys = {
            $"SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\{currentUserSid}\\Products\\8E49ACE8D0BBC0E4DA8118E79A037E00",
            $"SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\{currentUserSid}\\Products\\C07CE30EC970D5B4681D5757A964DE17",
            $"SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\{currentUserSid}\\Products\\DAE2D9CA0AD0B0E4682745F6B5E1E637",
            $"SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\{currentUserSid}\\Products\\F7322A004A1C8944B81242AC668D7C65"
          };
          foreach (string key in sidKeys)
          {
            // The UserData records sit under HKLM, keyed by the SID. The same four product codes
            // are cleaned from the HKCU Products and Features branches below.
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, key);
          }
        }
                
                // 控制面板程序和功能所使用的注册表信息查找 HKCU 项
                string[] hkcuControlPanelKeys = {
                    @"SOFTWARE\Microsoft\Installer\Products\8E49ACE8D0BBC0E4DA8118E79A037E00",
                    @"SOFTWARE\Microsoft\Installer\Products\C07CE30EC970D5B4681D5757A964DE17",
                    @"SOFTWARE\Microsoft\Installer\Products\DAE2D9CA0AD0B0E4682745F6B5E1E637",
                    @"SOFTWARE\Microsoft\Installer\Products\F7322A004A1C8944B81242AC668D7C65",
                    @"SOFTWARE\Microsoft\Installer\Features\8E49ACE8D0BBC0E4DA8118E79A037E00",
                    @"SOFTWARE\Microsoft\Installer\Features\C07CE30EC970D5B4681D5757A964DE17",
                    @"SOFTWARE\Microsoft\Installer\Features\DAE2D9CA0AD0B0E4682745F6B5E1E637",
                    @"SOFTWARE\Microsoft\Installer\Features\F7322A004A1C8944B81242AC668D7C65"
                };
                foreach (string key in hkcuControlPanelKeys)
                {
                    // Each of the four codes is removed from both the Products and the Features
                    // branch, eight keys in all.
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, key);
                }
                
                // 记录清理后的状态
                if (logMessage != null)
                {
                    // One log line and one progress step stand for every registry subphase since
                    // 60, from the HKLM software keys through these HKCU installer records.
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理软件安装位置注册表信息");
                }
                
                if (updateProgress != null)
                {
                    updateProgress(70);
                }

                // 停止相关进程
                KillProcess("GenuineService.exe");
                // The three processes are stopped after the registry phase and before every folder
                // deletion that follows. They are therefore no longer running when the AppData and
                // ProgramData folders are removed.
                KillProcess("AcEventSync.exe");
                KillProcess("AcQMod.exe");

                // 删除软件用户配置信息文件
                string localAppData = GetRegistryValue(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
                // Both base folders come from the current user's Explorer Shell Folders values,
                // not from environment variables.
                string appData = GetRegistryValue(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
                
                // A null base is replaced by an empty string because Path.Combine throws on a null
                // argument. The relative part is appended to the base, for example the Local
                // AppData folder plus Autodesk\C3D 2024.
                DeleteDirectory(System.IO.Path.Combine(localAppData ?? string.Empty, @"Autodesk\C3D 2024"));
        DeleteDirectory(System.IO.Path.Combine(localAppData ?? string.Empty, @"Autodesk\AutoCAD-OpenInDesktop"));
        DeleteDirectory(System.IO.Path.Combine(localAppData ?? string.Empty, @"Autodesk\ODIS\AutoCAD_2024"));
        DeleteDirectory(System.IO.Path.Combine(localAppData ?? string.Empty, @"Autodesk\ODIS\Autodesk_Civil_3D_2024_-_简体中文Simplified_Chinese"));
        // From here the same pattern uses the roaming AppData base. C3D 2024 is removed under both
        // bases.
        DeleteDirectory(System.IO.Path.Combine(appData ?? string.Empty, @"Autodesk\C3D 2024"));
        DeleteDirectory(System.IO.Path.Combine(appData ?? string.Empty, @"Autodesk\Content Catalog Editor 2024"));
        DeleteDirectory(System.IO.Path.Combine(appData ?? string.Empty, @"Autodesk\Inventor Interoperability 2024"));
                
                // 记录清理后的状态
                if (logMessage != null)
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理软件用户配置信息文件");
                }
                
                if (updateProgress != null)
                {
                    // 80 marks the end of the per-user folder phase. Everything after this point
                    // is machine-wide.
                    updateProgress(80);
                }

                // 删除程序数据残留文件
                DeleteDirectory(@"C:\ProgramData\Autodesk\AcNGEN\24.3.61.0");
                DeleteDirectory(@"C:\ProgramData\Autodesk\C3D 2024");
                DeleteFile(@"C:\ProgramData\Autodesk\CADManagerCtrlUtility\Autodesk Civil 3D 2024.xml");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Genuine Autodesk Service");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.10");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Vehicle Tracking 2024");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Uninstallers\Autodesk Civil 3D 2024 - 简体中文(Simplified Chinese)");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Uninstallers\Autodesk Genuine Service");
                // Each line guarded by cleanSharedComponents runs only when the flag is true. The
                // unguarded lines between them, such as the ProjectExplorer bundle and Program
                // Files (x86)\Autodesk\AutoCAD 2024, run every time.
                if (cleanSharedComponents) DeleteDirectory(@"C:\Program Files\Autodesk\AutoCAD Activity Insights");
                DeleteDirectory(@"C:\Program Files\Autodesk\ApplicationPlugins\ADSK-ProjectExplorer-2024.bundle");
                if (cleanSharedComponents) DeleteDirectory(@"C:\Program Files\Autodesk\Genuine Service");
                if (cleanSharedComponents) DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Civil Engineering 136");
                if (cleanSharedComponents) DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Inventor Interoperability 2024");
                if (cleanSharedComponents) DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\RealDWG Shared 2024");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\AutoCAD 2024");
                if (cleanSharedComponents) DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk AppManager.bundle");
                if (cleanSharedComponents) DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk FeaturedApps.bundle");
                
                // 记录清理后的状态
                if (logMessage != null)
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理程序数据残留文件");
                }
                
                if (updateProgress != null)
                {
                    updateProgress(90);
                }

                // No work runs between the 90 and 100 reports, so on success the last two progress
                // calls come back to back.
                if (updateProgress != null)
                {
                    updateProgress(100);
                }
            }
            catch (Exception ex)
            {
                if (logMessage != null)
                {
                    // Only the exception message is logged, not its type or stack trace. Whatever
                    // the remaining phases would have removed stays in place.
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 清理 Civil3D 2024 异常：{ex.Message}");
                }
                // 即使出现异常，也将进度更新到 100%
                if (updateProgress != null)
                {
                    // Progress is raised to 100 on this path too, so both the normal path and the
                    // exception path end with a 100 report.
                    updateProgress(100);
                }
            }
        }
    }
}
