/*
 * Removes the files, folders, registry keys, services and processes left by AutoCAD Architecture
 * 2023 in a fixed sequence of stages. It reports each stage through the optional logging callback
 * and moves the optional progress callback from 10 to 100. The install folder is read from the
 * product's own registry key first, because that key is deleted in a later stage. Registry work
 * goes through DeleteRegistryKey with an explicit hive per call, file-system work through
 * DeleteDirectory and DeleteFile, and shutdown through KillProcess and StopService. Shared
 * components are cleaned only when the caller asks, under their own error handler, so a failure
 * there still lets the run reach 100.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Management;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Security.Principal;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using Microsoft.Win32;
using RegistryWithSecurity = System.Security.AccessControl.RegistrySecurity;
using RegistryRights = System.Security.AccessControl.RegistryRights;

namespace Norreren
{
    public partial class AutoCADArchitectureCleaner : ICleaner
    {
        /// <summary>
        /// 执行 AutoCAD Architecture 2023 清理
        /// </summary>
        private void CleanAutoCADArchitecture2023(
            UpdateProgressDelegate updateProgress,
            LogMessageDelegate logMessage,
            bool cleanSharedComponents)
        {
            // One handler wraps every stage. The first exception from any stage skips all
            // remaining stages, is logged with its message, and still drives progress to 100, so a
            // caller waiting for that value is not left short. Both callbacks are optional and
            // every use is null-checked, so passing null for either one skips logging or progress
            // without error.
            try
            {
                // Each log line starts with the local time in 24-hour form, so a message written
                // at 2:05:09 pm reads "[14:05:09] ...".
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 本次清理版本号：AutoCAD Architecture 2023", DateTime.Now));
                // Progress values are fixed milestones, not measured work: 10, 20 and so on up to
                // 90, then 95 before the optional shared-component stage, then 100 whether or not
                // that stage runs.
                if (updateProgress != null) updateProgress(10);

                // 获取安装路径
                string acadRegLocation = GetRegistryValue(
                    RegistryHive.LocalMachine,
                    @"SOFTWARE\Autodesk\AutoCAD\R24.2\ACAD-6104:804",
                    "AcadLocation",
                    logMessage);

                // The install path goes to DeleteDirectory only when it is non-empty and
                // IsRootDirectory rejects it, so a missing value or one naming a drive root such
                // as C:\ never starts a whole-volume delete. This read must come before the R24.2
                // keys are removed in the later registry stage, or the location would no longer be
                // available.
                if (!string.IsNullOrEmpty(acadRegLocation) && !IsRootDirectory(acadRegLocation))
                    DeleteDirectory(acadRegLocation);
                if (!string.IsNullOrEmpty(acadRegLocation) && logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 已删除软件安装目录：{1}", DateTime.Now, acadRegLocation));

                if (updateProgress != null) updateProgress(20);

                // 删除开始菜单文件夹和相关项
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\AutoCAD Architecture 2023 - 简体中文 (Simplified Chinese)");
                // Both Start Menu folders sit under the all-users ProgramData tree, so per-user
                // Start Menus are not touched. GenuineService.exe is ended here and again before
                // the user-profile folders are removed.
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 桌面应用程序");
                // 终止相关进程
                KillProcess("GenuineService.exe");
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理开始菜单相关信息", DateTime.Now));

                if (updateProgress != null) updateProgress(30);

                // 删除桌面上的快捷方式
                DeleteFile(@"C:\Users\Public\Desktop\AutoCAD Architecture 2023 (美国公制) - 简体中文 (Simplified Chinese).lnk");
                // Shortcuts are removed only from the Public desktop; links on individual users'
                // desktops are outside this step.
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk 桌面应用程序.lnk");
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理桌面软件关联图标", DateTime.Now));

                if (updateProgress != null) updateProgress(40);

                // 清理注册表项
                DeleteRegistryKey(
                    RegistryHive.ClassesRoot,
                    @"acad.6104.804");
                // Both keys are removed through HKEY_CLASSES_ROOT, the merged view of per-machine
                // and per-user class registrations; the file-association log message below reports
                // this step.
                DeleteRegistryKey(
                    RegistryHive.ClassesRoot,
                    @"AutoCAD.Drawing.24");
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理文件文件打开方式关联残留", DateTime.Now));

                if (updateProgress != null) updateProgress(50);

                // Each entry is a Windows Installer product key in its packed 32-hex-digit form.
                // The same thirteen codes are removed again in registryPaths004 under the UserData
                // tree for S-1-5-18, the LocalSystem account, where per-machine installs keep
                // their installer data.
                string[] registryPaths001 = new[]
                {
                    @"SOFTWARE\Classes\Installer\Products\2BA8C392AF95E6C47A70EE47758D5F76",
                    @"SOFTWARE\Classes\Installer\Products\37BAFE4CA89D67633A8F41F27CE8E03F",
                    @"SOFTWARE\Classes\Installer\Products\50173589BCCF77548A938261DF7EB5D5",
                    @"SOFTWARE\Classes\Installer\Products\68A582B614C3B8E448CE9772730D15AB",
                    @"SOFTWARE\Classes\Installer\Products\E9F45B2E62FFEA74A91E7DFACB23EDC0",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82101600001420FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82101640801520FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82401600001020FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82401600001320FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82401600001420FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82401640801120FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82401640801220FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82401640801420FCF3A3907BD7"
                };
                // Keys are deleted one at a time in array order. Nothing here checks whether a key
                // existed, so the handling of an absent key is left to DeleteRegistryKey.
                foreach (string regPath in registryPaths001)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, regPath);
                }
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理主程序注册表关联信息", DateTime.Now));

                if (updateProgress != null) updateProgress(60);

                // Besides the R24.2 product branch, this list removes UPI2 entries keyed by GUID.
                // Some of those GUIDs, such as {19D3B984-...} and {1BB0FCC3-...}, also name
                // Uninstall keys in registryPaths003, so the two lists clear matching records in
                // different trees.
                string[] registryPaths002 = new[]
                {
                    @"SOFTWARE\Autodesk\AutoCAD\R24.2",
                    @"SOFTWARE\Autodesk\Autodesk Content Browser\85",
                    @"SOFTWARE\Autodesk\Autodesk Desktop App",
                    @"SOFTWARE\Autodesk\Inventor Interoperability\RegistryVersion27.0",
                    @"SOFTWARE\Autodesk\UPI2\{19D3B984-2235-3502-B419-4D91718C93E1}",
                    @"SOFTWARE\Autodesk\UPI2\{1BB0FCC3-FC77-4155-BD66-73696974E1E5}",
                    @"SOFTWARE\Autodesk\UPI2\{2F24713E-9B9A-45E7-BEAB-8AD0DF0E12B1}",
                    @"SOFTWARE\Autodesk\UPI2\{320D5FC7-C5A7-43B6-812A-3D40823B95CE}",
                    @"SOFTWARE\Autodesk\UPI2\{89D9326A-2506-3DAC-8592-2DBCBDC6BC22}",
                    @"SOFTWARE\Autodesk\UPI2\{9366CC0E-5E6D-4964-8601-2B2E29D98F98}",
                    @"SOFTWARE\Autodesk\UPI2\{B6684472-E058-495A-8654-007B6BB0DA41}",
                    @"SOFTWARE\Autodesk\UPI2\{C50ACB5F-0533-497C-8B92-1A71BAD83A1E}"
                };

                // HKEY_LOCAL_MACHINE 下的注册表路径
                foreach (string regPath in registryPaths002)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, regPath);
                }

                // HKEY_CURRENT_USER 下的注册表路径
                string[] registryPathsUser002 = new[]
                {
                    @"SOFTWARE\Autodesk\AutoCAD\R24.2"
                };
                // The same R24.2 branch is removed from HKEY_CURRENT_USER, which reaches only the
                // profile of the account running this process.
                foreach (string regPath in registryPathsUser002)
                {
                    DeleteRegistryKey(RegistryHive.CurrentUser, regPath);
                }

                // These are the Uninstall entries that Windows reads to list installed programs.
                // GUID-named entries and the product's own codes are mixed in one list.
                string[] registryPaths003 = new[]
                {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{19D3B984-2235-3502-B419-4D91718C93E1}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{1BB0FCC3-FC77-4155-BD66-73696974E1E5}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-6101-0000-4102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-6101-0804-5102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-6104-0000-0102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AC9D2EAD-0DA0-4E0B-8672-546F5B1E6E73}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{E03EC70C-079C-4B5D-86D1-75759A46ED71}"
                };

                // HKEY_LOCAL_MACHINE 下的卸载注册表路径
                foreach (string regPath in registryPaths003)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, regPath);
                }

                // HKEY_LOCAL_MACHINE (32-bit) 下的注册表路径
                string[] registryPathsWow003 = new[]
                {
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{00A2237F-C1A4-4498-8B21-24CA66D8C756}"
                };
                // The 32-bit Uninstall entry is reached by writing WOW6432Node into the path under
                // LocalMachine, not by passing a different hive value.
                foreach (string regPath in registryPathsWow003)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, regPath);
                }

                // Windows Installer 注册表项
                string[] registryPaths004 = new[]
                {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\2BA8C392AF95E6C47A70EE47758D5F76",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\37BAFE4CA89D67633A8F41F27CE8E03F",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\50173589BCCF77548A938261DF7EB5D5",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\68A582B614C3B8E448CE9772730D15AB",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E9F45B2E62FFEA74A91E7DFACB23EDC0",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82101600001420FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82101640801520FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82401600001020FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82401600001320FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82401600001420FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82401640801120FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82401640801220FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82401640801420FCF3A3907BD7"
                };
                foreach (string regPath in registryPaths004)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, regPath);
                }

                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理软件安装位置注册表信息", DateTime.Now));

                // Stages after 70 work on file-system leftovers. GenuineService.exe is ended once
                // more first, then the per-user AppData folders are located.
                if (updateProgress != null) updateProgress(70);

                // 终止剩余相关进程
                KillProcess("GenuineService.exe");

                // 获取用户目录并删除相关文件夹
                string localAppData = GetRegistryValue(RegistryHive.CurrentUser,
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders",
                    "Local AppData",
                    logMessage);
                // Both folders are read from the current user's Explorer "Shell Folders" key, so
                // the paths belong to the account running the cleaner; other Windows profiles keep
                // their copies.
                string appData = GetRegistryValue(RegistryHive.CurrentUser,
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders",
                    "AppData",
                    logMessage);

                // The ?? string.Empty keeps a null registry value away from Path.Combine, which
                // throws ArgumentNullException on null. With a value of C:\Users\X\AppData\Local,
                // the first call targets C:\Users\X\AppData\Local\Autodesk\ACA 2023.
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\ACA 2023"));
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\Autodesk Desktop App"));
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\Genuine Autodesk Service"));
                // Roaming AppData gets only two of the three folder names; the Genuine Autodesk
                // Service folder is removed from Local AppData alone.
                DeleteDirectory(Path.Combine(appData ?? string.Empty, @"Autodesk\ACA 2023"));
                DeleteDirectory(Path.Combine(appData ?? string.Empty, @"Autodesk\Autodesk Desktop App"));
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理软件用户配置信息文件", DateTime.Now));

                if (updateProgress != null) updateProgress(80);

                // 删除其他文件夹
                DeleteDirectory(@"C:\ProgramData\Autodesk\ACA 2023");
                DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD 2023");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.09");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Uninstallers\Autodesk AutoCAD 2023 - 简体中文 (Simplified Chinese)");
                // This entry is a single XML file next to the ProgramData folders, so DeleteFile
                // is used instead of DeleteDirectory.
                DeleteFile(@"C:\ProgramData\Autodesk\AutoCAD Architecture 2023.xml");
                // The remaining paths are under Program Files and Program Files (x86). They are
                // written as absolute drive paths and are not resolved from the environment.
                DeleteDirectory(@"C:\Program Files\Autodesk\AutoCAD Activity Insights");
                DeleteDirectory(@"C:\Program Files\Autodesk\Genuine Service");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Interoperability Engine Manager");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk AppManager.bundle");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk FeaturedApps.bundle");
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理程序数据残留文件", DateTime.Now));

                if (updateProgress != null) updateProgress(90);

                // Public Documents content is removed after the program data, just before the 95
                // milestone.
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\AutoCAD Architecture 2023");

                if (updateProgress != null) updateProgress(95);

                // 清理共享组件
                if (cleanSharedComponents)
                {
                    // This stage runs only when cleanSharedComponents is true. Its start message
                    // lets a later failure from the inner handler be told apart from failures in
                    // the main stages.
                    if (logMessage != null)
                        logMessage(string.Format("[{0:HH:mm:ss}] 开始清理2023版本共享组件", DateTime.Now));
                    // This inner handler catches any exception from the shared stage, logs it with
                    // its own prefix and falls through to progress 100, so the outer handler sees
                    // only failures from earlier stages. The service is stopped before the five
                    // processes are ended by image name, which leaves fewer running programs
                    // holding the folders removed further down.
                    try
                    {
                        // 停止 Autodesk Access Service Host 服务
                        StopService("Autodesk Access Service Host");

                        // 终止相关进程
                        KillProcess("AdskAccessServiceHost.exe");
                        KillProcess("AdskAccessService.exe");
                        KillProcess("AdskAccessCore.exe");
                        KillProcess("AdskAccessUIHost.exe");
                        KillProcess("AdskIdentityManager.exe");

                        // 删除注册表项
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\ODIS");

                        // These UPI2 GUIDs cover the shared components. {88003D19-...} also
                        // appears as an Uninstall key in registryPathsComp04.
                        string[] registryPathsComp01 = new[]
                        {
                            @"SOFTWARE\Autodesk\UPI2\{6E623072-F62E-408C-B4B6-E4A5EA3D3208}",
                            @"SOFTWARE\Autodesk\UPI2\{88003D19-C1C3-402D-A162-42D9B924266C}",
                            @"SOFTWARE\Autodesk\UPI2\{EA11E008-B335-4878-A2DA-541EA8CC864B}"
                        };
                        foreach (string regPath in registryPathsComp01)
                        {
                            DeleteRegistryKey(RegistryHive.LocalMachine, regPath);
                        }

                        // The first code here, 37BAFE4C..., was already deleted with
                        // registryPaths001, and its UserData copy with registryPaths004, so this
                        // call repeats an earlier removal. The other three codes are new and are
                        // also removed from the S-1-5-18 UserData tree in registryPathsComp03.
                        string[] registryPathsComp02 = new[]
                        {
                            @"SOFTWARE\Classes\Installer\Products\37BAFE4CA89D67633A8F41F27CE8E03F",
                            @"SOFTWARE\Classes\Installer\Products\91D300883C1CD2041A26249D9B4262C6",
                            @"SOFTWARE\Classes\Installer\Products\195331E8DF0B0BD46BE0BF95C3FA270B",
                            @"SOFTWARE\Classes\Installer\Products\49A465B374AB24E4CA6D5B3C251912B0"
                        };
                        foreach (string regPath in registryPathsComp02)
                        {
                            DeleteRegistryKey(RegistryHive.LocalMachine, regPath);
                        }

                        string[] registryPathsComp03 = new[]
                        {
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\91D300883C1CD2041A26249D9B4262C6",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\195331E8DF0B0BD46BE0BF95C3FA270B",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\49A465B374AB24E4CA6D5B3C251912B0"
                        };
                        foreach (string regPath in registryPathsComp03)
                        {
                            DeleteRegistryKey(RegistryHive.LocalMachine, regPath);
                        }

                        // Uninstall entries can be keyed by a GUID or by a plain name, as
                        // "Autodesk Identity Manager" shows; DeleteRegistryKey receives both forms
                        // the same way.
                        string[] registryPathsComp04 = new[]
                        {
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{88003D19-C1C3-402D-A162-42D9B924266C}",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{C4EFAB73-D98A-3676-A3F8-142FC78E0EF3}",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A3158B3E-5F28-358A-BF1A-9532D8EBC811}",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Identity Manager"
                        };
                        foreach (string regPath in registryPathsComp04)
                        {
                            DeleteRegistryKey(RegistryHive.LocalMachine, regPath);
                        }

                        string[] registryPathsCompWow05 = new[]
                        {
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{3B564A94-BA47-4E42-ACD6-B5C35291210B}",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{8E133591-B0FD-4DB0-B60E-FB593CAF72B0}"
                        };
                        // The two 32-bit Uninstall entries use the same WOW6432Node path form as
                        // registryPathsWow003.
                        foreach (string regPath in registryPathsCompWow05)
                        {
                            DeleteRegistryKey(RegistryHive.LocalMachine, regPath);
                        }

                        // 删除文件夹
                        DeleteDirectory(@"C:\Program Files\Autodesk\AdODIS");
                        // Folders are deleted only after the processes above have been ended,
                        // because Windows does not allow deleting a running executable's files.
                        DeleteDirectory(@"C:\Program Files\Autodesk\AdskIdentityManager");
                        DeleteDirectory(@"C:\ProgramData\Autodesk\AdSSO");
                        DeleteDirectory(@"C:\ProgramData\Autodesk\ODIS");
                        // Materials folders are versioned by year, so only the 2023 library and
                        // its UPI2023Base textures are removed.
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2023");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2023Base");

                        // 单独停止 AdskLicensingService 服务并终止相关进程
                        StopService("AdskLicensingService");
                        // The licensing service is handled last and on its own: it is stopped, its
                        // agent process is ended, and only then are its program and data folders
                        // deleted.
                        KillProcess("AdskLicensingAgent.exe");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AdskLicensing");
                        DeleteDirectory(@"C:\ProgramData\Autodesk\AdskLicensingService");
                        if (logMessage != null)
                            logMessage(string.Format("[{0:HH:mm:ss}] 已清理2023版本共享组件", DateTime.Now));
                    }
                    catch (Exception ex)
                    {
                        // Only ex.Message is logged, so the exception type and stack trace are not
                        // recorded.
                        if (logMessage != null)
                            logMessage(string.Format("[{0:HH:mm:ss}] 共享组件清理异常：{1}", DateTime.Now, ex.Message));
                    }
                }

                // This line runs after a normal run and also after the inner handler has logged a
                // shared-component failure.
                if (updateProgress != null) updateProgress(100);
            }
            catch (Exception ex)
            {
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 清理 AutoCAD Architecture 2023 异常：{1}", DateTime.Now, ex.Message));
                // Progress is forced to 100 on failure as well, so the progress value does not
                // show whether the clean succeeded; only the log does.
                if (updateProgress != null) updateProgress(100);
            }
        }
    }
}
