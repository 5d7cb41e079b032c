/*
 * Removes what an AutoCAD 2022 installation leaves behind on Windows, in three phases, and reports
 * progress through two optional callbacks. The first phase runs only when the caller asks for
 * shared components: it stops services and ends processes, then deletes their registry keys and
 * folders. The second phase reads the install location from the registry and deletes that folder,
 * then removes shortcuts, file associations, installer, uninstall, COM and per-user registry
 * records. The third phase deletes per-user and machine-wide data folders. Every removal goes
 * through the class's StopService, KillProcess, DeleteRegistryKey, DeleteDirectory and DeleteFile
 * helpers, and the install path has to be read before the key that holds it is deleted.
 */
using System;
using Microsoft.Win32;
using System.IO;
using System.ServiceProcess;

namespace Norreren
{
    public partial class AutoCADCleaner : ICleaner
    {
        /// <summary>
        /// Both callbacks may be null because every call to them is guarded. Progress goes up in
        /// steps of ten from 25 to 95, with an extra 15 first when cleanSharedComponents is true.
        /// Only phase one sits inside a try block, so an exception thrown in phase two or three
        /// leaves the method at that point and skips the remaining deletions and progress reports.
        /// </summary>
        public void CleanAutoCAD2022(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // 阶段一：共享组件清理（复选框勾选时执行）
            if (cleanSharedComponents)
            {
                // Every log line starts with the local time in HH:mm:ss form, for example
                // "[14:03:09] " followed by the message text.
                if (logMessage != null) logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 开始清理2022版本共享组件");
                // The try covers all of phase one, so an exception from any call skips the rest of
                // the phase, logs only the exception message, and still lets the method report 15
                // and carry on into phase two.
                try
                {
                    // 先停止服务并杀掉进程
                    StopService("Autodesk Access Service Host");
                    // These processes are ended after the service stop and before any deletion,
                    // because a running process can keep its executables and data files open, and
                    // the directory deletions below would then be blocked.
                    KillProcess("AdskAccessCore.exe");
                    KillProcess("AdskAccessUIHost.exe");
                    KillProcess("ADPClientService.exe");
                    KillProcess("AdskAccessServiceHost.exe");
                    KillProcess("AdskAccessService.exe");
                    KillProcess("AdskIdentityManager.exe");

                    // ========== 注册表清理（含Autodesk Access Service Host相关键） ==========
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\ODIS");
                    // The doubled braces in these interpolated strings produce single literal
                    // braces, so the key ends in a braced GUID, the same as the plain string paths
                    // elsewhere in the file.
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, $"SOFTWARE\\Autodesk\\UPI2\\{{6E623072-F62E-408C-B4B6-E4A5EA3D3208}}");
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, $"SOFTWARE\\Autodesk\\UPI2\\{{B9F5BDED-021C-4926-8518-4FA7114B7040}}");
                    // Codes under Classes\Installer\Products are removed together with the same
                    // code under UserData\S-1-5-18\Products, which clears both the product
                    // registration and the LocalSystem user-data record for it.
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Classes\\Installer\\Products\\86A1229A0DA551245BF4BCD5ABF42BC7");
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Classes\\Installer\\Products\\F4856526B40B4D14A895447E90044C37");
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\86A1229A0DA551245BF4BCD5ABF42BC7");
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\F4856526B40B4D14A895447E90044C37");
                    // Uninstall\{6256584F-B04B-41D4-8A59-44E70940C473}
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{6256584F-B04B-41D4-8A59-44E70940C473}");
                    // Uninstall\{A9221A68-5AD0-4215-B54F-CB5DBA4FB27C}
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{A9221A68-5AD0-4215-B54F-CB5DBA4FB27C}");
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\WOW6432Node\\Autodesk\\Installer\\SharedComponents\\{A9221A68-5AD0-4215-B54F-CB5DBA4FB27C}");
                    
                    // ===== 标准卸载注册表项 =====
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Classes\\Installer\\Products\\DEDB5F9BC12062945881F47A11B40704");
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\DEDB5F9BC12062945881F47A11B40704");
                    // Each Uninstall key removed takes one entry out of the installed-programs
                    // list; the 32-bit entries above sit under WOW6432Node and have to be deleted
                    // through that separate path.
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{B9F5BDED-021C-4926-8518-4FA7114B7040}");
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{A3158B3E-5F28-358A-BF1A-9532D8EBC811}");
                    // An Uninstall key can be a plain name instead of a GUID, as this one is.
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk Identity Manager");
                    // =====================================

                    if (logMessage != null) logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理2022版本材质库注册表");

                    // ========== 删除共享组件目录（含勾选时才删除的目录） ==========
                    DeleteDirectory(@"C:\Program Files\Autodesk\AdODIS");
                    // These absolute paths assume Program Files and ProgramData are on drive C; on
                    // a system installed to another drive, these calls target paths that do not
                    // exist.
                    DeleteDirectory(@"C:\Program Files\Autodesk\Autodesk AdSSO");
                    DeleteDirectory(@"C:\Program Files\Autodesk\AdskIdentityManager");
                    DeleteDirectory(@"C:\ProgramData\Autodesk\AdSSO");
                    DeleteDirectory(@"C:\ProgramData\Autodesk\ODIS");
                    // ===== 共享组件目录 =====
                    DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2022");
                    // Only the 2022 material and texture folders are deleted, so libraries for
                    // other years under Materials stay in place.
                    DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2022Base");
                    // Software\Autodesk\ODIS
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\ODIS");
                    
                    // ==== 执行许可清理 ====
                    // 1. 服务和进程
                    StopService("AdskLicensingService");
                    // The licensing service is stopped and its agent ended before the two
                    // licensing folders below are deleted, the same stop-then-delete order used at
                    // the top of the phase.
                    KillProcess("AdskLicensingAgent.exe");

                    // 2. 文件系统
                    DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AdskLicensing");
                    DeleteDirectory(@"C:\ProgramData\Autodesk\AdskLicensingService");

                    // =====================
                    if (logMessage != null) logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 已删除2022版本共享组件目录");
                }
                catch (Exception ex)
                {
                    // Only ex.Message is logged, without the stack trace, and phase-one steps
                    // after the call that threw are not retried.
                    if (logMessage != null) logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 2022共享组件清理异常：{ex.Message}");
                }
                // This sits outside the try, so 15 is reported whether phase one completed or
                // stopped early.
                if (updateProgress != null) updateProgress.Invoke(15);
            }

            // 阶段二：始终执行的软件普通注册表清理
            // 1. 读取安装目录
            string installDir = GetRegistryValue(
                Microsoft.Win32.RegistryHive.LocalMachine,
                "SOFTWARE\\Autodesk\\AutoCAD\\R24.1\\ACAD-5101:804",
                "AcadLocation", logMessage);
            // The install location is read here because step 7 deletes the whole R24.1 key it
            // lives under; reading it after that step would find no path. When the lookup returns
            // null, the log shows the fallback text in place of a path.
            if (logMessage != null) logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 1. 读取安装目录: {installDir ?? "已清理"}");

            // 2. 删除安装目录（添加根目录校验）
            if (!string.IsNullOrEmpty(installDir) && !IsRootDirectory(installDir))
            {
                // The IsRootDirectory check stops a value such as "C:\" from causing a whole drive
                // to be deleted, and a null or empty value also skips the deletion.
                DeleteDirectory(installDir);
                if (logMessage != null) logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 2. 已删除软件安装目录：{installDir}");
            }
            else
            {
                if (logMessage != null) logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 2. 安装目录未找到或为根目录，跳过删除");
            }
            // 25 is reported even when the install folder deletion was skipped.
            if (updateProgress != null) updateProgress.Invoke(25);

            // 3. 清理开始菜单目录
            KillProcess("GenuineService.exe");
            // GenuineService.exe is ended just before this, ahead of the Genuine Service folders
            // deleted in phase three, so a running copy cannot keep those files in use. The Start
            // menu folder name includes the Simplified Chinese product title, so folders for
            // installs in other languages are not matched.
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\AutoCAD 2022 - 简体中文 (Simplified Chinese)");
            
            if (logMessage != null) logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 3. 已清理开始菜单相关信息");
            if (updateProgress != null) updateProgress.Invoke(35);

            // 4. 清理桌面快捷方式 
            DeleteFile(@"C:\Users\Public\Desktop\AutoCAD 2022 - 简体中文 (Simplified Chinese).lnk");
            // Only the shortcut on the Public desktop is deleted; a shortcut on the current user's
            // own desktop is not targeted.
            if (logMessage != null) logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 4. 已清理桌面软件关联图标");
            if (updateProgress != null) updateProgress.Invoke(45);

            // 5. 清理文件关联
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.ClassesRoot, "acad.5101.804");
            // Both ProgID keys are deleted from HKEY_CLASSES_ROOT, which removes the drawing file
            // associations registered under those names.
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.ClassesRoot, "AutoCAD.Drawing.24");
            if (logMessage != null) logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 5. 已清理文件打开方式关联残留");
            if (updateProgress != null) updateProgress.Invoke(55);

            // 6. 清理产品注册表
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Classes\\Installer\\Products\\969CFD8CE14270749AB3808C88122DB2");
            // Step 6 and step 10 clear the same product codes in two places: here under
            // Classes\Installer\Products, and later under UserData\S-1-5-18\Products. Step 10 also
            // removes one code that is not in this list.
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Classes\\Installer\\Products\\FEE98B82101500001020FCF3A3907BD7");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Classes\\Installer\\Products\\FEE98B82101500001320FCF3A3907BD7");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Classes\\Installer\\Products\\FEE98B82101540801120FCF3A3907BD7");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Classes\\Installer\\Products\\FEE98B82101540801220FCF3A3907BD7");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Classes\\Installer\\Products\\F7D9DDE3503EB5840A5EF7D6428A0739");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Classes\\Installer\\Products\\600BE97855A43784B85C12382B5B0E5F");
            if (logMessage != null) logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 6. 已清理主程序注册表关联信息");
            if (updateProgress != null) updateProgress.Invoke(65);

            // 7. 清理UPI2及核心注册表
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\UPI2\\{27401A23-9582-4E03-B9AE-5838C742CD2C}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\UPI2\\{9FB62B25-F77C-4B6E-BC6A-4C0C5797F2B8}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\UPI2\\{AA94B568-5901-4325-A780-5398A6303FF3}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\UPI2\\{C54CBE6F-7D81-4B6D-8BA1-49580C3B8A4E}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\UPI2\\{C8DFC969-241E-4707-A93B-08C88821D22B}");
            // Deleting R24.1 removes the ACAD-5101:804 key that the install path was read from,
            // which is why that read has to come first.
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\AutoCAD\\R24.1");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\Inventor Server for AutoCAD\\RegistryVersion26.0");
            // The same two product paths are removed from both HKLM and HKCU, so machine-wide and
            // current-user registrations are cleared; other users' HKCU hives are not touched.
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, "SOFTWARE\\Autodesk\\AutoCAD\\R24.1");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, "SOFTWARE\\Autodesk\\Inventor Server for AutoCAD\\RegistryVersion26.0");

            // 8. 清理卸载残留
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{28B89EEF-5101-0000-0102-CF3F3A09B77D}");
            // These ten Uninstall entries are in the 64-bit registry view; the three in step 9 use
            // the WOW6432Node path for 32-bit entries.
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{28B89EEF-5101-0000-3102-CF3F3A09B77D}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{28B89EEF-5101-0804-1102-CF3F3A09B77D}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{28B89EEF-5101-0804-2102-CF3F3A09B77D}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{7EE008AE-5D6A-3AA3-ACDF-EC695BCCA205}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{C8DFC969-241E-4707-A93B-08C88821D22B}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{192B349F-C3F7-4BBE-B49E-00DD4BD28373}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{1C66A0B0-784E-4777-97B3-93F843D1C8CF}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{879EB006-4A55-4873-8BC5-2183B2B5E0F5}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{21DE6405-91DE-4A69-A8FB-483847F702C6}");

            // 9. 清理卸载程序(32位)
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{3EDD9D7F-E305-485B-A0E5-7F6D24A87093}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{46EA8955-D629-4B3E-AAF0-D136031D7C95}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{9C2E49CB-F671-47EC-8093-CC1A8749A92A}");
            // This SharedComponents entry is removed even when shared components are not selected,
            // unlike the SharedComponents entry in phase one.
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\WOW6432Node\\Autodesk\\Installer\\SharedComponents\\{B9F5BDED-021C-4926-8518-4FA7114B7040}");

            // 10. 清理卸载清单
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\600BE97855A43784B85C12382B5B0E5F");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\FEE98B82101500001020FCF3A3907BD7");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\FEE98B82101500001320FCF3A3907BD7");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\FEE98B82101540801120FCF3A3907BD7");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\FEE98B82101540801220FCF3A3907BD7");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\969CFD8CE14270749AB3808C88122DB2");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\F7D9DDE3503EB5840A5EF7D6428A0739");
            // This code appears only in this step and not in step 6.
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\5046ED12ED1996A48ABF8483747F206C");

            // 11. 清理当前用户相关GUID
            string userSid = GetCurrentUserSid();
            // userSid is the current user's SID, a value of the form S-1-5-21-…, and it places
            // these four product keys under that user's Installer UserData branch in HKLM. The
            // same four codes are removed from HKCU in step 13.
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, $"SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\{userSid}\\Products\\0B0A66C1E4877774793B398F341D8CFC");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, $"SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\{userSid}\\Products\\5598AE64926DE3B4AA0F1D6330D1C759");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, $"SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\{userSid}\\Products\\BC94E2C9176FCE740839CCA178949AA2");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, $"SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\{userSid}\\Products\\F943B2917F3CEBB44BE900DDB42D3837");

            // 12. 清理CLSID
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Classes\\CLSID\\{1B5A5613-030E-4620-AFBA-1E08C0B40AB2}");
            // Each key deleted under HKLM\SOFTWARE\Classes\CLSID removes the machine-wide COM
            // class registration for that GUID.
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Classes\\CLSID\\{1BD01B67-6990-47C8-9ECA-B12C4105ED3A}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Classes\\CLSID\\{2324CFE1-89C9-4D8D-B2DE-FB4A7ED55A7F}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Classes\\CLSID\\{2CACA43A-2C5D-49F9-8A68-5A320B02BA37}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Classes\\CLSID\\{345D3165-3889-4694-AB75-A91A27B217E8}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Classes\\CLSID\\{352ca73d-32a6-4a77-bd75-4c45b522015c}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Classes\\CLSID\\{8B4929F8-076F-4AEC-AFEE-8928747B7AE3}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Classes\\CLSID\\{AA46BA8A-9825-40FD-8493-0BA3C4D5CEB5}");

            // 13. 清理用户安装记录
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, "SOFTWARE\\Microsoft\\Installer\\Products\\0B0A66C1E4877774793B398F341D8CFC");
            // Each of the four codes is removed from both Installer\Products and
            // Installer\Features for the current user, matching the UserData keys cleared in step
            // 11.
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, "SOFTWARE\\Microsoft\\Installer\\Products\\5598AE64926DE3B4AA0F1D6330D1C759");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, "SOFTWARE\\Microsoft\\Installer\\Products\\BC94E2C9176FCE740839CCA178949AA2");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, "SOFTWARE\\Microsoft\\Installer\\Products\\F943B2917F3CEBB44BE900DDB42D3837");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, "SOFTWARE\\Microsoft\\Installer\\Features\\0B0A66C1E4877774793B398F341D8CFC");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, "SOFTWARE\\Microsoft\\Installer\\Features\\5598AE64926DE3B4AA0F1D6330D1C759");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, "SOFTWARE\\Microsoft\\Installer\\Features\\BC94E2C9176FCE740839CCA178949AA2");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, "SOFTWARE\\Microsoft\\Installer\\Features\\F943B2917F3CEBB44BE900DDB42D3837");

            // 14. 清理AppDataLow注册表
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, "SOFTWARE\\AppDataLow\\Software\\Autodesk\\AutoCAD\\R24.1");
            // Message 7 is logged once, after steps 7 through 14 have all run, so the numbers in
            // the log do not match the step numbers in the comments.
            if (logMessage != null) logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 7. 已清理软件安装位置注册表信息");
            // Reported only after all registry work is done.
            if (updateProgress != null) updateProgress.Invoke(75);

            // 阶段三：配置目录清理
            // 1. 获取目录并清理
            string localAppDataPath = GetRegistryValue(
                Microsoft.Win32.RegistryHive.CurrentUser,
                "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Shell Folders",
                "Local AppData", logMessage);
            // Both folders are read from Explorer's Shell Folders key instead of being built from
            // the profile path, so relocated folders are followed. The IsNullOrEmpty checks below
            // skip a whole group of deletions when its value is missing.
            string appDataPath = GetRegistryValue(
                Microsoft.Win32.RegistryHive.CurrentUser,
                "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Shell Folders",
                "AppData", logMessage);

            if (!string.IsNullOrEmpty(localAppDataPath))
            {
                DeleteDirectory(Path.Combine(localAppDataPath, @"Autodesk\AutoCAD 2022"));
                DeleteDirectory(Path.Combine(localAppDataPath, @"Autodesk\AutoCAD-OpenInDesktop"));
                DeleteDirectory(Path.Combine(localAppDataPath, @"Autodesk\Genuine Autodesk Service"));
                // This ODIS subfolder name is tied to the Simplified Chinese product title, as the
                // Start menu and shortcut names are.
                DeleteDirectory(Path.Combine(localAppDataPath, @"Autodesk\ODIS\AutoCAD_2022_-_简体中文_Simplified_Chinese"));
            }
            if (!string.IsNullOrEmpty(appDataPath))
            {
                // Roaming data is handled separately from local data, with its own null check, so
                // a missing Local AppData value does not stop these deletions.
                DeleteDirectory(Path.Combine(appDataPath, @"Autodesk\AutoCAD 2022"));
                DeleteDirectory(Path.Combine(appDataPath, @"Autodesk\ADPSDK\ACD\2022"));
                DeleteDirectory(Path.Combine(appDataPath, @"Autodesk\Inventor Server for AutoCAD 2022"));
            }
            if (logMessage != null) logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 8. 已清理软件用户配置信息文件");
            // 85 is reported even when neither AppData path was found.
            if (updateProgress != null) updateProgress.Invoke(85);

            // 2. 清理程序数据目录
            DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD 2022");
            // Machine-wide data under ProgramData and Program Files is deleted whether or not the
            // per-user paths were found.
            DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.08");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Uninstallers\Autodesk AutoCAD 2022 - 简体中文 (Simplified Chinese)");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Uninstallers\Autodesk Genuine Service");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Genuine Autodesk Service");
            // Only this one XML file is deleted; the rest of the CADManagerCtrlUtility folder is
            // left in place.
            DeleteFile(@"C:\ProgramData\Autodesk\CADManagerCtrlUtility\AutoCAD 2022.xml");
            // The Genuine Service program folder is deleted here, after its process was ended in
            // step 3.
            DeleteDirectory(@"C:\Program Files\Autodesk\Genuine Service");
            // Both plugin bundles under ApplicationPlugins are deleted in full; other bundles in
            // that folder are left alone.
            DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk AppManager.bundle");
            DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk FeaturedApps.bundle");

            if (logMessage != null) logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 9. 已清理程序数据残留文件");
            // The last report is 95, and this method never reports 100.
            if (updateProgress != null) updateProgress.Invoke(95);
        }
    }
}
