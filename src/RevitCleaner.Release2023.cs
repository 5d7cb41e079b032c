/*
 * Removes what a Revit 2023 installation leaves behind on a Windows machine: program, add-on and
 * content directories found through registry values, shortcuts, Windows Installer and uninstall
 * registrations in both HKLM and HKCU, per-user profile folders, and program-data folders, plus an
 * optional pass over shared Autodesk components. CleanRevit2023 runs as one straight sequence
 * inside the partial RevitCleaner class, calling helpers such as GetRegistryValue,
 * DeleteDirectory, DeleteFile, DeleteRegistryKey, KillProcess and StopService, and it ignores the
 * results of the deleting, killing and stopping calls. Order matters: each registry value that
 * names a directory is read before the key holding it is deleted, and processes or services are
 * ended before their folders are removed. Progress goes from 20 to 90 through the optional
 * updateProgress callback, and timestamped lines go to the optional logMessage callback.
 */
using System;
using System.IO;
using Microsoft.Win32;
using System.Linq;
using System.ServiceProcess;

namespace Norreren
{
    // RevitCleaner.cs
    public partial class RevitCleaner : ICleaner
    {
        /// <summary>
        /// Both callbacks may be null, so every report goes through its own null check and the
        /// cleanup runs the same way without a UI attached. cleanSharedComponents only decides
        /// whether the block near the end runs, which touches Access, SSO, material library, ODIS
        /// and licensing leftovers. Everything before that block runs on every call. No step
        /// returns early, so a missing key or folder in one step does not stop the later steps.
        /// Whether a single failing delete can stop the run depends on the helpers, because nothing
        /// here catches exceptions.
        /// </summary>
        private void CleanRevit2023(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // Each log line starts with the local time in 24-hour HH:mm:ss form inside brackets,
            // for example "[14:05:09]", so the lines in the log view can be lined up with the
            // order of the steps.
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] ===== 开始清理 Revit 2023 =====", DateTime.Now));

            // Reports which product version this run targets, so a log that holds output from
            // several cleaner methods shows which block each line belongs to.
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 1. 本次清理版本号：AutoDesk Revit 2023", DateTime.Now));

            // The first progress report for this method is 20, not 0. Later steps raise it in
            // fixed increments, and the value rises and never falls.
            if (updateProgress != null) updateProgress(20);

            // The install folder is read from the REVIT-05:0804 key under HKLM before anything is
            // deleted, because the Revit\2023 key is removed later in the upi2Keys2023 loop. If
            // that loop ran first, this lookup would find nothing and the program folder would be
            // left on disk.
            string path1 = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Revit\2023\REVIT-05:0804", "InstallationLocation", logMessage);
            // A null result is logged as the not-found text through the null-coalescing operator,
            // so a missing value still gives a readable line instead of an empty path.
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 2. 读取安装目录: {1}", DateTime.Now, path1 ?? "未找到"));

            // An empty or missing value skips the delete. The IsRootDirectory check also skips it
            // when the registry value names a root directory, so a value such as "C:\" never
            // becomes the target of a recursive directory delete.
            if (!string.IsNullOrEmpty(path1) && !IsRootDirectory(path1))
            {
                // The install folder is removed in one call. The log line below reports the path
                // as deleted without checking whether DeleteDirectory succeeded.
                DeleteDirectory(path1);
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 3. 已删除软件安装目录：{1}", DateTime.Now, path1));
            }
            else
            {
                // The same log line covers both reasons for skipping, a missing value and a root
                // path, so the log alone cannot tell which one applied.
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 3. 安装目录未找到或为根目录，跳过删除", DateTime.Now));
            }

            // Each entry is a registry key for one Revit 2023 add-on. The key holds the add-on's
            // own install folder, which is read and deleted in the loop below. The keys themselves
            // sit under Revit\2023, so they are removed later along with that key.
            string[] addons2023 = {
                @"SOFTWARE\Autodesk\Revit\2023\Add-Ons\Autodesk Carbon Insights for Revit 2023",
                @"SOFTWARE\Autodesk\Revit\2023\Add-Ons\Autodesk Cloud Models for Revit 2023",
                @"SOFTWARE\Autodesk\Revit\2023\Add-Ons\Batch Print for Autodesk Revit 2023",
                @"SOFTWARE\Autodesk\Revit\2023\Add-Ons\eTransmit for Autodesk Revit 2023",
                @"SOFTWARE\Autodesk\Revit\2023\Add-Ons\FormIt Converter for Revit 2023",
                @"SOFTWARE\Autodesk\Revit\2023\Add-Ons\Worksharing Monitor for Autodesk Revit 2023",
            };
            // The add-ons are handled one at a time, and a missing key or value only skips that
            // add-on. The loop still reaches the remaining entries.
            foreach (string addon in addons2023)
            {
                // The add-ons do not all store their folder under the same value name. The FormIt
                // Converter key uses InstallPath, and every other entry in the list uses
                // InstallDir. For example, "…\FormIt Converter for Revit 2023" reads InstallPath,
                // while "…\eTransmit for Autodesk Revit 2023" reads InstallDir.
                string valueName = addon.Contains("FormIt Converter") ? "InstallPath" : "InstallDir";
                string addonPath = GetRegistryValue(RegistryHive.LocalMachine, addon, valueName, logMessage);
                // This applies the same empty-value and root-directory guard as the main install
                // folder, so a bad or missing add-on path is skipped quietly. Unlike the main
                // folder, no log line is written for each add-on.
                if (!string.IsNullOrEmpty(addonPath) && !IsRootDirectory(addonPath))
                {
                    DeleteDirectory(addonPath);
                }
            }

            // These six names are value names inside the single HKLM key Revit\2023\RCL, not
            // separate keys. Each value is expected to hold a content folder path, such as the
            // templates or samples location.
            string[] rclPaths = { "RVT_S_FAMILYTEMPLATES", "RVT_S_IESCONTENT", "RVT_S_LIBRARYCONTENT", "RVT_S_LOOKUPTABLES", "RVT_S_SAMPLES", "RVT_S_TEMPLATECONTENT" };
            foreach (string rclKey in rclPaths)
            {
                // All six reads use the same key path and change only the value name. Like the
                // add-on reads, they must run before the Revit\2023 key is deleted further down.
                string rclValue = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Revit\2023\RCL", rclKey, logMessage);
                // Content folders can be configured to any location, so the root-directory guard
                // also applies here before each recursive delete. An empty value for one name does
                // not affect the others.
                if (!string.IsNullOrEmpty(rclValue) && !IsRootDirectory(rclValue))
                {
                    DeleteDirectory(rclValue);
                }
            }

            // The directory-removal phase that is driven by registry values ends at 30. From here
            // on, paths are fixed literals.
            if (updateProgress != null) updateProgress(30);

            // The all-users Start Menu folder and the separate Worksharing Monitor shortcut are
            // both fixed paths on drive C. They are not derived from the environment, so the code
            // assumes a system drive of C.
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Revit 2023");
            DeleteFile(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Worksharing Monitor for Autodesk Revit 2023.lnk");
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 4. 已清理开始菜单相关信息", DateTime.Now));

            // Progress moves to 40 before the desktop and Genuine Service step.
            if (updateProgress != null) updateProgress(40);

            // Only the shortcut on the Public desktop is removed. Shortcuts on individual users'
            // desktops are not touched by this method.
            DeleteFile(@"C:\Users\Public\Desktop\Revit 2023.lnk");
            // The process is ended before its directory is deleted on the next line, because
            // Windows does not allow a running executable's file to be deleted. If this order were
            // reversed, the directory delete would meet a locked file.
            KillProcess("GenuineService.exe");
            DeleteDirectory(@"C:\Program Files\Autodesk\Genuine Service");
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 5. 已清理桌面图标与 Genuine Service 目录", DateTime.Now));

            // Progress moves to 50 once the file-system work of the first half is done. The steps
            // that follow work on the registry.
            if (updateProgress != null) updateProgress(50);

            // These are HKLM keys under SOFTWARE\Classes\Installer\Products, where Windows
            // Installer records installed products. The entries are opaque identifiers and are
            // used only as key names. Many of the same identifiers appear again in
            // winInstaller2023, where the matching per-machine UserData registrations are removed.
            string[] products2023 = {
                @"SOFTWARE\Classes\Installer\Products\13F6CCDC32021194E8B95D267B60796B", @"SOFTWARE\Classes\Installer\Products\14C2D62832021B34D82591F5375C1BBA", @"SOFTWARE\Classes\Installer\Products\4EB483AA713201000000797E7D0D3200", @"SOFTWARE\Classes\Installer\Products\5F00AA0D32021194BBC71229D92C2B14", @"SOFTWARE\Classes\Installer\Products\E31D99B930328774000014F1193D3200", @"SOFTWARE\Classes\Installer\Products\13F6CCDC32020194E8B95D267B60796B", @"SOFTWARE\Classes\Installer\Products\4EB483AA613201000000797E7D0D3200", @"SOFTWARE\Classes\Installer\Products\5F00AA0D32020194BBC71229D92C2B14", @"SOFTWARE\Classes\Installer\Products\E31D99B920328774000014F1193D3200", @"SOFTWARE\Classes\Installer\Products\13F6CCDC32029094E8B95D267B60796B", @"SOFTWARE\Classes\Installer\Products\4EB483AA513201000000797E7D0D3200", @"SOFTWARE\Classes\Installer\Products\5F00AA0D32029094BBC71229D92C2B14", @"SOFTWARE\Classes\Installer\Products\D7CF56BB531D68944AA6F08351235982", @"SOFTWARE\Classes\Installer\Products\13F6CCDC32028094E8B95D267B60796B", @"SOFTWARE\Classes\Installer\Products\4EB483AA413201000000797E7D0D3200", @"SOFTWARE\Classes\Installer\Products\5F00AA0D32028094BBC71229D92C2B14", @"SOFTWARE\Classes\Installer\Products\868438E3994119448B5F64E1D048576B", @"SOFTWARE\Classes\Installer\Products\13F6CCDC32027094E8B95D267B60796B", @"SOFTWARE\Classes\Installer\Products\4EB483AA313201000000797E7D0D3200", @"SOFTWARE\Classes\Installer\Products\5B9EF05E912C8A541B2EA8A84D0AF23B", @"SOFTWARE\Classes\Installer\Products\5F00AA0D32021094BBC71229D92C2B14", @"SOFTWARE\Classes\Installer\Products\0DE1D7CC320201401000C19C52691920", @"SOFTWARE\Classes\Installer\Products\13F6CCDC32026094E8B95D267B60796B", @"SOFTWARE\Classes\Installer\Products\4EB483AA213201000000797E7D0D3200", @"SOFTWARE\Classes\Installer\Products\57D71121E997C6146A8CDF62B46FEF46", @"SOFTWARE\Classes\Installer\Products\72E328DBE71DE4A45BC9E48CFC515833", @"SOFTWARE\Classes\Installer\Products\C585034C320261542A350D7CD033DA5D", @"SOFTWARE\Classes\Installer\Products\13F6CCDC32023094E8B95D267B60796B", @"SOFTWARE\Classes\Installer\Products\4EB483AA303201000000797E7D0D3200", @"SOFTWARE\Classes\Installer\Products\B186FC250BCD7BD49BFBADB53EBA6F42", @"SOFTWARE\Classes\Installer\Products\0DE1D7CC320201401002C19C52691920", @"SOFTWARE\Classes\Installer\Products\13F6CCDC32023194E8B95D267B60796B", @"SOFTWARE\Classes\Installer\Products\14C2D62832023134D82591F5375C1BBA", @"SOFTWARE\Classes\Installer\Products\266D21E735D6A294C8CCF77AAA581A40", @"SOFTWARE\Classes\Installer\Products\4EB483AA913201000000797E7D0D3200", @"SOFTWARE\Classes\Installer\Products\50173589BCCF77548A938261DF7EB5D5", @"SOFTWARE\Classes\Installer\Products\5DF6654F2813EAE4DBC7B56EDAF1D553", @"SOFTWARE\Classes\Installer\Products\5F00AA0D32023194BBC71229D92C2B14", @"SOFTWARE\Classes\Installer\Products\67D6C502320225022B72CD36677F20CD", @"SOFTWARE\Classes\Installer\Products\8E0AEC0FC4959154E948E3FBE902F76D", @"SOFTWARE\Classes\Installer\Products\C585034C320271542A350D7CD033DA5D", @"SOFTWARE\Classes\Installer\Products\E31D99B931328774000014F1193D3200", @"SOFTWARE\Classes\Installer\Products\F6347ACFA4244A84580E3E4F00532597", @"SOFTWARE\Classes\Installer\Products\13F6CCDC32022094E8B95D267B60796B", @"SOFTWARE\Classes\Installer\Products\0A4B643700320150000007C5D0680240", @"SOFTWARE\Classes\Installer\Products\0DE1D7CC320201400000C19C52691920", @"SOFTWARE\Classes\Installer\Products\13F6CCDC32021094E8B95D267B60796B", @"SOFTWARE\Classes\Installer\Products\146972863C30E5648AC16C3F4B621C51", @"SOFTWARE\Classes\Installer\Products\1ECAB848320204019A18A1F680895ECB", @"SOFTWARE\Classes\Installer\Products\1ECAB848320213019A18A1F680895ECB", @"SOFTWARE\Classes\Installer\Products\1ECAB848320214019A18A1F680895ECB", @"SOFTWARE\Classes\Installer\Products\1ECAB848320224019A18A1F680895ECB", @"SOFTWARE\Classes\Installer\Products\1ECAB848320225029A18A1F680895ECB", @"SOFTWARE\Classes\Installer\Products\1ECAB848320233019A18A1F680895ECB", @"SOFTWARE\Classes\Installer\Products\1ECAB848320243019A18A1F680895ECB", @"SOFTWARE\Classes\Installer\Products\1ECAB848320254019A18A1F680895ECB", @"SOFTWARE\Classes\Installer\Products\1ECAB848320263019A18A1F680895ECB", @"SOFTWARE\Classes\Installer\Products\1ECAB848320264019A18A1F680895ECB", @"SOFTWARE\Classes\Installer\Products\1ECAB848320275029A18A1F680895ECB", @"SOFTWARE\Classes\Installer\Products\1ECAB848320282019A18A1F680895ECB", @"SOFTWARE\Classes\Installer\Products\1ECAB848320292019A18A1F680895ECB", @"SOFTWARE\Classes\Installer\Products\1ECAB848320294019A18A1F680895ECB", @"SOFTWARE\Classes\Installer\Products\21EAACE8B914EDC47A539178F0893022", @"SOFTWARE\Classes\Installer\Products\229A098B1619E4143A1D84072469EDAA", @"SOFTWARE\Classes\Installer\Products\3AA20F97692621D4C87B03B34EEADC2E", @"SOFTWARE\Classes\Installer\Products\3B555832C35F6004E9B9B0C0442BDFEC", @"SOFTWARE\Classes\Installer\Products\488043955314A96459A40D18686F1BBD", @"SOFTWARE\Classes\Installer\Products\4E00FA28103201000000CF0E8F073200", @"SOFTWARE\Classes\Installer\Products\4EB483AA103201000000797E7D0D3200", @"SOFTWARE\Classes\Installer\Products\4EB483AA3202014000002914DA00D25A", @"SOFTWARE\Classes\Installer\Products\5046ED12ED1996A48ABF8483747F206C", @"SOFTWARE\Classes\Installer\Products\53888E94209003C44A8AA69E6D36FA18", @"SOFTWARE\Classes\Installer\Products\5F00AA0D32020094BBC71229D92C2B14", @"SOFTWARE\Classes\Installer\Products\65DF30B68E4C0AE4BB5C5F4801C891E7", @"SOFTWARE\Classes\Installer\Products\7039611416780314D94970BCE84CE19C", @"SOFTWARE\Classes\Installer\Products\837E3605103201000000B7B7A90B3200", @"SOFTWARE\Classes\Installer\Products\B80F7744103201000000A9908D433200", @"SOFTWARE\Classes\Installer\Products\C7613A4930491244F8523454197B1DD6", @"SOFTWARE\Classes\Installer\Products\C9020C0605E4DB8479C06CF0DF8C8E9D", @"SOFTWARE\Classes\Installer\Products\EA6511D2B35578344A32238EA98126E0", @"SOFTWARE\Classes\Installer\Products\C585034C320241542A350D7CD033DA5D", @"SOFTWARE\Classes\Installer\Products\FDA79A5692AEADA4E8FD3E9B2375B2CD", @"SOFTWARE\Classes\Installer\Products\3D6D3A93E5EE5F0419BE25C8F86B80AA", @"SOFTWARE\Classes\Installer\Products\4EB483AA203201000000797E7D0D3200"
            };
            // Each key is deleted on its own, so one missing identifier does not stop the rest.
            // The loop does not check whether anything was actually removed.
            foreach (string product in products2023)
            {
                DeleteRegistryKey(RegistryHive.LocalMachine, product);
            }
            // This log line is written once, after the whole Products list has been processed, not
            // once per key.
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 6. 已清理主程序注册表关联信息", DateTime.Now));

            // Progress moves to 60 before the larger group of Autodesk, uninstall and installer
            // registry lists.
            if (updateProgress != null) updateProgress(60);

            // This HKLM list mixes Autodesk product keys with UPI2 entries. Among the product keys
            // is SOFTWARE\Autodesk\Revit\2023, the key the install folder, add-on and RCL paths
            // were read from above, which is why all of those reads come earlier. Several of these
            // UPI2 identifiers also appear as Uninstall keys below, for example
            // {89838133-9338-4C85-A663-BA979F0D7574} and {6B6C3925-617A-471C-A414-946EA76AD73B}.
            string[] upi2Keys2023 = {
                @"SOFTWARE\Autodesk\AecGenerativeDesign\{42C34486-F398-45FC-884A-4B0314F42D37}", @"SOFTWARE\Autodesk\Extensions\2023", @"SOFTWARE\Autodesk\Fabrication 2023", @"SOFTWARE\Autodesk\Revit\2023", @"SOFTWARE\Autodesk\Revit\Autodesk Revit 2023", @"SOFTWARE\Autodesk\Revit\Worksharing Monitor for Autodesk Revit 2023", @"SOFTWARE\Autodesk\UPI2\{089DC643-C9E4-486F-9549-11A9CA466185}", @"SOFTWARE\Autodesk\UPI2\{49127ACC-F3BB-4882-A11F-37BDD6FA8AD9}", @"SOFTWARE\Autodesk\UPI2\{70E9B59D-D2B7-4433-B04C-C0239FE35599}", @"SOFTWARE\Autodesk\UPI2\{89838133-9338-4C85-A663-BA979F0D7574}", @"SOFTWARE\Autodesk\UPI2\{9CF8EEEC-9FC3-47A9-B2CD-0D7A7B80456D}", @"SOFTWARE\Autodesk\UPI2\{B27B1A74-EEC0-40E5-95ED-98E2A155A230}", @"SOFTWARE\Autodesk\UPI2\{F05F1B9A-0CDB-3B3F-B461-46B603F6AF41}", @"SOFTWARE\Autodesk\UPI2\{1D7E1CEB-A91C-43A9-86D4-055CADEA3637}", @"SOFTWARE\Autodesk\UPI2\{48927256-12BC-37EF-930A-F1305330F387}", @"SOFTWARE\Autodesk\UPI2\{5BF531D2-88AE-4BB7-B01A-43F4FFE4D6CD}", @"SOFTWARE\Autodesk\UPI2\{60A0A1ED-60FE-411B-8AA3-A78652CE4802}", @"SOFTWARE\Autodesk\UPI2\{6B6C3925-617A-471C-A414-946EA76AD73B}", @"SOFTWARE\Autodesk\UPI2\{74782F42-7ACA-4D61-B917-25862D0BF505}", @"SOFTWARE\Autodesk\UPI2\{CA16BDB0-FD21-4E4F-BC6E-68410818F119}", @"SOFTWARE\Autodesk\UPI2\{224DEF23-26FB-4F5E-92E8-4E31FA184E55}", @"SOFTWARE\Autodesk\UPI2\{452BDBCA-1F00-3B7F-8319-72EBF00CBF75}", @"SOFTWARE\Autodesk\UPI2\{6FCF4BC5-9E66-4D24-94D3-0BDF75890261}", @"SOFTWARE\Autodesk\UPI2\{79D76EEF-0948-4706-A583-D59519FFEDAF}", @"SOFTWARE\Autodesk\UPI2\{90A4CD03-2B84-4F26-A487-F4F1E41F52FE}", @"SOFTWARE\Autodesk\UPI2\{DE2A5222-185B-4EDC-ABA8-52B9AAFEDD36}", @"SOFTWARE\Autodesk\UPI2\{EE6536C6-46A1-4901-BA0C-17CB8FB8B1FF}", @"SOFTWARE\Autodesk\UPI2\{00DDA0E5-BD02-4F0F-9726-DDF458E983E4}", @"SOFTWARE\Autodesk\UPI2\{21E8D47B-FCDE-4F07-8EDC-5240B5C603AC}", @"SOFTWARE\Autodesk\UPI2\{82F6E1E2-EE31-4FA4-BE96-EEE30E3540FA}", @"SOFTWARE\Autodesk\UPI2\{C0C52EE9-8715-442B-9AE6-57705DD12DD9}", @"SOFTWARE\Autodesk\UPI2\{F8B19ED3-0B5F-3CF2-BA38-8EA54DECEE24}", @"SOFTWARE\Autodesk\UPI2\{F92E7497-9299-4877-9343-BEE2A1FC92D6}", @"SOFTWARE\Autodesk\UPI2\{31217BB7-CA6E-3911-81D5-23D1783EEC8B}", @"SOFTWARE\Autodesk\UPI2\{3566B02F-A0E8-4572-92DF-28B0D7D195D8}", @"SOFTWARE\Autodesk\UPI2\{49BD98C0-65F0-4A18-96E0-10A84762EC72}", @"SOFTWARE\Autodesk\UPI2\{5C487D6C-9558-4E5A-9577-E0B6F7CC24F2}", @"SOFTWARE\Autodesk\UPI2\{AB670BFF-D4DE-4DA8-B93A-5B9371DCAA5F}", @"SOFTWARE\Autodesk\UPI2\{12497E74-E186-43B8-8817-C6A7AB040EC5}", @"SOFTWARE\Autodesk\UPI2\{281813F4-E674-3EE0-9216-6AC8D923F7D3}", @"SOFTWARE\Autodesk\UPI2\{44E49E94-FEE1-4135-A6E0-E24E6458337B}", @"SOFTWARE\Autodesk\UPI2\{851042A2-ED48-4ED3-96BE-AC9F3DE28F52}", @"SOFTWARE\Autodesk\UPI2\{BA8FF02A-37EB-465C-A51B-1F53DFD43A9B}", @"SOFTWARE\Autodesk\UPI2\{C1E438B9-915F-4FE2-9580-96922C942C30}", @"SOFTWARE\Autodesk\UPI2\{C51F2B53-0922-4F56-A57F-6831A900B79A}", @"SOFTWARE\Autodesk\UPI2\{3D728A24-E5B2-49B0-9B51-5096C1E39139}", @"SOFTWARE\Autodesk\UPI2\{90D5C6F4-052F-41FB-A032-85CD51FE8AE0}", @"SOFTWARE\Autodesk\UPI2\{98174D78-8000-432C-AE84-54A401993AF9}", @"SOFTWARE\Autodesk\UPI2\{DF784390-3278-45BF-8D4C-95AF550CC214}", @"SOFTWARE\Autodesk\UPI2\{0F3A4A5B-35B4-32CD-9ED7-6765B4D6982E}", @"SOFTWARE\Autodesk\UPI2\{D4C67F35-C44C-3181-A1CD-C05164EBB2D8}", @"SOFTWARE\Autodesk\UPI2\{4B4B60FC-A25B-4DF6-AEB8-756F216BB016}", @"SOFTWARE\Autodesk\UPI2\{4C7040F6-603D-4FA8-87E8-5A12E0BBE4D3}", @"SOFTWARE\Autodesk\UPI2\{04666D6A-349A-4056-BEAB-8C5E9D8F635F}", @"SOFTWARE\Autodesk\UPI2\{1B5A7023-11A9-4C39-A71F-6F3563E50F56}", @"SOFTWARE\Autodesk\UPI2\{1F8507C7-4681-4DDB-A067-DA8B70F157FD}", @"SOFTWARE\Autodesk\UPI2\{1FF8DA38-A0D5-4E0B-99D0-077D19BBEF18}", @"SOFTWARE\Autodesk\UPI2\{20B6A114-0F29-45AA-93DD-184EA04C9CD3}", @"SOFTWARE\Autodesk\UPI2\{23AE6196-6B93-4588-8E7D-D98068123511}", @"SOFTWARE\Autodesk\UPI2\{2595F63D-FD46-4F63-B77D-205B96080B96}", @"SOFTWARE\Autodesk\UPI2\{4942023F-C3CC-49FB-B177-D67696EF3F0A}", @"SOFTWARE\Autodesk\UPI2\{5026040B-07E9-4FDB-A22D-F75C92F5A135}", @"SOFTWARE\Autodesk\UPI2\{51304F36-D3B4-4F35-ACD6-D6D1B7EE0C05}", @"SOFTWARE\Autodesk\UPI2\{98537105-FCCB-4577-A839-2816FDE75B5D}", @"SOFTWARE\Autodesk\UPI2\{5752D348-EB45-4BF3-9682-1D13270DB864}", @"SOFTWARE\Autodesk\UPI2\{603C8FFA-D0D4-48C2-87EF-8E8F03AF14FA}", @"SOFTWARE\Autodesk\UPI2\{7595646F-788B-48D3-978F-CBC7FC179D20}", @"SOFTWARE\Autodesk\UPI2\{768BE696-3756-485A-9E96-722FC52070DA}", @"SOFTWARE\Autodesk\UPI2\{78E9483D-2BC1-469B-8141-D64A96F5F590}", @"SOFTWARE\Autodesk\UPI2\{7DC8ED98-7BD1-422B-887D-99612E0DDCBE}", @"SOFTWARE\Autodesk\UPI2\{80682E68-26FA-4D8F-915D-EB3407D2E8EF}", @"SOFTWARE\Autodesk\UPI2\{86956F79-6DBD-4101-BCB9-DA477AE074D1}", @"SOFTWARE\Autodesk\UPI2\{8A405846-49D0-4EF9-B650-78DCEE0B3FBA}", @"SOFTWARE\Autodesk\UPI2\{95E5A509-F611-4C80-A03B-AE2611134E2F}", @"SOFTWARE\Autodesk\UPI2\{B9B6641C-0EA6-46B4-BB8E-D9A4C4E36376}", @"SOFTWARE\Autodesk\UPI2\{BCA7BAF4-2955-433E-829D-8E9DC2A08EC6}", @"SOFTWARE\Autodesk\UPI2\{BE7DDB89-93E0-42CA-A897-38FF8EAA4218}", @"SOFTWARE\Autodesk\UPI2\{C71FE6D9-8190-415A-BE55-3A0A92BE55AC}", @"SOFTWARE\Autodesk\UPI2\{D6FE1E74-10B1-4B92-9EE6-197834DDB681}", @"SOFTWARE\Autodesk\UPI2\{DCF9C04E-20E0-449D-A7A5-75B11D479603}", @"SOFTWARE\Autodesk\UPI2\{E3B5F403-A674-4B29-8A7C-72DCEE358A0D}", @"SOFTWARE\Autodesk\UPI2\{E54ABF44-5ACF-4010-A9E0-051ABF1243B3}"
            };
            // Every entry is deleted from LocalMachine. The next list repeats some of the same
            // paths under CurrentUser.
            foreach (string key in upi2Keys2023)
            {
                DeleteRegistryKey(RegistryHive.LocalMachine, key);
            }

            // The first two paths also appear in upi2Keys2023, but here they are deleted from
            // HKCU. The two lists therefore remove different copies and do not repeat each other's
            // work. The Shortcuts entries exist only in this per-user list.
            string[] revitKeys = {
                @"SOFTWARE\Autodesk\Revit\2023", @"SOFTWARE\Autodesk\Revit\Autodesk Revit 2023", @"SOFTWARE\Autodesk\Revit Precast Tools 2023", @"SOFTWARE\Autodesk\Revit\Shortcuts\Revit 2023", @"SOFTWARE\Autodesk\Revit\Shortcuts\Worksharing Monitor for Autodesk Revit 2023"
            };
            foreach (string key in revitKeys)
            {
                // This uses the hive of the account running the cleaner, so only that user's Revit
                // 2023 settings are removed.
                DeleteRegistryKey(RegistryHive.CurrentUser, key);
            }

            // Uninstall entries are what Windows lists as installed programs. Most are GUID-named
            // keys, but the last two are the plain names Generative Design For Revit and Personal
            // Accelerator for Revit. Deleting them removes the entries from the installed-programs
            // list whether or not their files are still present.
            string[] uninstallKeys2023 = {
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{9B99D13E-2303-4778-0000-411F91D32300}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5D50C1AC-5F5D-3C0E-AABD-29A312914BFA}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{64CDE5FF-7A65-4833-9916-374EA946C68F}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{826D2C41-2023-43B1-8D52-195F73C5B1AB}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{89838133-9338-4C85-A663-BA979F0D7574}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AA384BE4-2317-0010-0000-97E7D7D02300}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CDCC6F31-2023-4911-8E9B-D562B70697B6}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D0AA00F5-2023-4911-BB7C-21929DC2B241}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{3B881112-A919-36B6-8EA4-8E08CD0E86D1}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{64CDE5FF-7A65-4833-9915-374EA946C68F}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{6B6C3925-617A-471C-A414-946EA76AD73B}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{9B99D13E-2302-4778-0000-411F91D32300}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AA384BE4-2316-0010-0000-97E7D7D02300}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CDCC6F31-2023-4909-8E9B-D562B70697B6}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D0AA00F5-2023-4909-BB7C-21929DC2B241}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{3E834868-1499-4491-B8F5-461E0D8475B6}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{64CDE5FF-7A65-4833-9913-374EA946C68F}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{8DDE773D-19CB-3E83-A8D4-2ED2BBFB1F0E}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AA384BE4-2314-0010-0000-97E7D7D02300}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CDCC6F31-2023-4908-8E9B-D562B70697B6}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D0AA00F5-2023-4908-BB7C-21929DC2B241}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{64CDE5FF-7A65-4833-9912-374EA946C68F}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AA384BE4-2313-0010-0000-97E7D7D02300}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CDCC6F31-2023-4907-8E9B-D562B70697B6}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D0AA00F5-2023-4901-BB7C-21929DC2B241}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{E50FE9B5-C219-45A8-B1E2-8A8AD4A02FB3}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{EB3CD5D4-B3B0-3DD2-85DD-0E48169D976C}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{12117D75-799E-416C-A6C8-FD264BF6FE64}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{43167F2C-B281-3B31-9A02-D68DDC2C9A4F}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{64CDE5FF-7A65-4833-9911-374EA946C68F}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AA384BE4-2312-0010-0000-97E7D7D02300}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{BD823E27-D17E-4A4E-B59C-4EC8CF158533}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{C430585C-2023-4516-A253-D0C70D33ADD5}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CC7D1ED0-2023-0410-0100-1CC925969102}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CDCC6F31-2023-4906-8E9B-D562B70697B6}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{52CF681B-DCB0-4DB7-B9BF-DA5BE3ABF624}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{64CDE5FF-7A65-4833-9906-374EA946C68F}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AA384BE4-2303-0010-0000-97E7D7D02300}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CDCC6F31-2023-4903-8E9B-D562B70697B6}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{F032E23D-7D0D-374E-A0BF-FCDD390BD5DF}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{F67CCF76-8340-3BE5-9DB9-DC2154A22296}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{1706458F-5773-3774-A82D-355D953F4183}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{205C6D76-2023-2052-B227-DC6376F702DC}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{392B8D3E-993D-4837-A6E8-68F5EA1B937D}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{64CDE5FF-7A65-4813-9916-374EA946C68F}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7E12D662-6D53-492A-8CCC-7FA7AA85A104}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{826D2C41-2023-4313-8D52-195F73C5B1AB}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{98537105-FCCB-4577-A839-2816FDE75B5D}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{9B99D13E-2313-4778-0000-411F91D32300}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AA384BE4-2319-0010-0000-97E7D7D02300}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{C430585C-2023-4517-A253-D0C70D33ADD5}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CC7D1ED0-2023-0410-0120-1CC925969102}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CDCB9893-947F-3A06-BEDA-C0286277A3B8}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CDCC6F31-2023-4913-8E9B-D562B70697B6}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D0AA00F5-2023-4913-BB7C-21929DC2B241}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{F0CEA0E8-594C-4519-9E84-3EBF9E207FD6}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{F4566FD5-3182-4EAE-BD7C-5BE6AD1F5D35}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{FCA7436F-424A-48A4-85E0-E3F400355279}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{21DE6405-91DE-4A69-A8FB-483847F702C6}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{2D1156AE-553B-4387-A423-32E89A18620E}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{41169307-8761-4130-9D94-07CB8EC41EC9}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{4477F08B-2301-0010-0000-9A09D8342300}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{49E88835-0902-4C30-A4A8-6AE9D663AF81}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5063E738-2301-0010-0000-7B7B9AB02300}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{59340884-4135-469A-954A-D08186F6B1DB}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5A37FF7C-EA37-3FE6-8EF6-7382D03DEE46}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{60C0209C-4E50-48BD-970C-C60FFDC8E8D9}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{64CDE5FF-7A65-4833-9904-374EA946C68F}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{64CDE5FF-7A65-4833-9905-374EA946C68F}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{65A97ADF-EA29-4ADA-8EDF-E3B932572BDC}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{39A3D6D3-EE5E-40F5-91EB-528C8FB608AA}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{68279641-03C3-465E-A81C-C6F3B426C115}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{6B03FD56-C4E8-4EA0-BBC5-F584108C197E}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7346B4A0-2300-0510-0000-705C0D862004}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{79F02AA3-6296-4D12-8CB7-303BE4AECDE2}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{82AF00E4-2301-0010-0000-FCE0F8702300}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{848BACE1-2023-1028-A981-1A6F0898E5BC}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{848BACE1-2023-1029-A981-1A6F0898E5BC}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{848BACE1-2023-1031-A981-1A6F0898E5BC}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{848BACE1-2023-1033-A981-1A6F0898E5BC}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{848BACE1-2023-1034-A981-1A6F0898E5BC}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{848BACE1-2023-1036-A981-1A6F0898E5BC}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{848BACE1-2023-1040-A981-1A6F0898E5BC}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{848BACE1-2023-1041-A981-1A6F0898E5BC}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{848BACE1-2023-1042-A981-1A6F0898E5BC}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{848BACE1-2023-1045-A981-1A6F0898E5BC}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{848BACE1-2023-1046-A981-1A6F0898E5BC}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{848BACE1-2023-1049-A981-1A6F0898E5BC}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{848BACE1-2023-2052-A981-1A6F0898E5BC}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{848BACE1-2023-2057-A981-1A6F0898E5BC}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{8ECAAE12-419B-4CDE-A735-19870F980322}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{94A3167C-9403-4421-8F25-434591B7D16D}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AA384BE4-2023-0410-0000-9241AD002DA5}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AA384BE4-2301-0010-0000-97E7D7D02300}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AA384BE4-2302-0010-0000-97E7D7D02300}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{B4E35F04-D559-35E9-AB70-E0131AF7AB5B}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{B890A922-9161-414E-A3D1-48704296DEAA}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{C430585C-2023-4514-A253-D0C70D33ADD5}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CC7D1ED0-2023-0410-0000-1CC925969102}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CDCC6F31-2023-4901-8E9B-D562B70697B6}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CDCC6F31-2023-4902-8E9B-D562B70697B6}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D0AA00F5-2023-4900-BB7C-21929DC2B241}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Generative Design For Revit", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Personal Accelerator for Revit"
            };
            // Each HKLM Uninstall key is deleted on its own. The WOW6432Node copies of Uninstall
            // are handled only in the optional shared-component block.
            foreach (string key in uninstallKeys2023)
            {
                DeleteRegistryKey(RegistryHive.LocalMachine, key);
            }

            // S-1-5-18 is the well-known LocalSystem SID, under which Windows Installer records
            // per-machine installs. These keys pair with the Classes\Installer\Products list
            // above, and together the two lists clear both places where a per-machine product is
            // registered.
            string[] winInstaller2023 = {
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\13F6CCDC32021194E8B95D267B60796B", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\14C2D62832021B34D82591F5375C1BBA", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4EB483AA713201000000797E7D0D3200", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\5F00AA0D32021194BBC71229D92C2B14", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E31D99B930328774000014F1193D3200", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\13F6CCDC32020194E8B95D267B60796B", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4EB483AA613201000000797E7D0D3200", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\5F00AA0D32020194BBC71229D92C2B14", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E31D99B920328774000014F1193D3200", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\13F6CCDC32029094E8B95D267B60796B", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4EB483AA513201000000797E7D0D3200", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\5F00AA0D32029094BBC71229D92C2B14", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\D7CF56BB531D68944AA6F08351235982", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\13F6CCDC32028094E8B95D267B60796B", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4EB483AA413201000000797E7D0D3200", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\5F00AA0D32028094BBC71229D92C2B14", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\868438E3994119448B5F64E1D048576B", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\13F6CCDC32027094E8B95D267B60796B", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4EB483AA313201000000797E7D0D3200", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\5B9EF05E912C8A541B2EA8A84D0AF23B", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\5F00AA0D32021094BBC71229D92C2B14", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0DE1D7CC320201401000C19C52691920", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\13F6CCDC32026094E8B95D267B60796B", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4EB483AA213201000000797E7D0D3200", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\57D71121E997C6146A8CDF62B46FEF46", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\72E328DBE71DE4A45BC9E48CFC515833", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\C585034C320261542A350D7CD033DA5D", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\13F6CCDC32023094E8B95D267B60796B", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4EB483AA303201000000797E7D0D3200", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\B186FC250BCD7BD49BFBADB53EBA6F42", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0DE1D7CC320201401002C19C52691920", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\13F6CCDC32023194E8B95D267B60796B", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\14C2D62832023134D82591F5375C1BBA", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\266D21E735D6A294C8CCF77AAA581A40", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4EB483AA913201000000797E7D0D3200", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\50173589BCCF77548A938261DF7EB5D5", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\5DF6654F2813EAE4DBC7B56EDAF1D553", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\5F00AA0D32023194BBC71229D92C2B14", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\67D6C502320225022B72CD36677F20CD", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\8E0AEC0FC4959154E948E3FBE902F76D", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\C585034C320271542A350D7CD033DA5D", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E31D99B931328774000014F1193D3200", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F6347ACFA4244A84580E3E4F00532597", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0A4B643700320150000007C5D0680240", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0DE1D7CC320201400000C19C52691920", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\13F6CCDC32021094E8B95D267B60796B", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\146972863C30E5648AC16C3F4B621C51", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\1ECAB848320204019A18A1F680895ECB", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\1ECAB848320213019A18A1F680895ECB", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\1ECAB848320214019A18A1F680895ECB", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\1ECAB848320224019A18A1F680895ECB", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\1ECAB848320225029A18A1F680895ECB", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\1ECAB848320233019A18A1F680895ECB", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\1ECAB848320243019A18A1F680895ECB", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\1ECAB848320254019A18A1F680895ECB", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\1ECAB848320263019A18A1F680895ECB", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\1ECAB848320264019A18A1F680895ECB", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\1ECAB848320275029A18A1F680895ECB", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\1ECAB848320282019A18A1F680895ECB", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\1ECAB848320292019A18A1F680895ECB", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\1ECAB848320294019A18A1F680895ECB", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\21EAACE8B914EDC47A539178F0893022", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\229A098B1619E4143A1D84072469EDAA", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\3AA20F97692621D4C87B03B34EEADC2E", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\488043955314A96459A40D18686F1BBD", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4E00FA28103201000000CF0E8F073200", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4EB483AA103201000000797E7D0D3200", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4EB483AA3202014000002914DA00D25A", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\5046ED12ED1996A48ABF8483747F206C", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\53888E94209003C44A8AA69E6D36FA18", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\5F00AA0D32020094BBC71229D92C2B14", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\65DF30B68E4C0AE4BB5C5F4801C891E7", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7039611416780314D94970BCE84CE19C", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\837E3605103201000000B7B7A90B3200", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\B80F7744103201000000A9908D433200", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\C585034C320241542A350D7CD033DA5D", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\C7613A4930491244F8523454197B1DD6", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\C9020C0605E4DB8479C06CF0DF8C8E9D", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\EA6511D2B35578344A32238EA98126E0", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FDA79A5692AEADA4E8FD3E9B2375B2CD", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\3D6D3A93E5EE5F0419BE25C8F86B80AA", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\13F6CCDC32022094E8B95D267B60796B", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4EB483AA203201000000797E7D0D3200"
            };
            // Like the earlier installer loops, this one does not stop on a missing key. Every
            // entry in the list is attempted.
            foreach (string key in winInstaller2023)
            {
                DeleteRegistryKey(RegistryHive.LocalMachine, key);
            }

            // Per-user installs are recorded under UserData with the installing user's SID in
            // place of S-1-5-18, so this section needs the current SID to build its paths.
            string userSid = GetCurrentUserSid();
            // Without a SID the built path would collapse to "…\UserData\\Products\<id>", which
            // names no real key, so the whole per-user UserData step is skipped instead.
            if (!string.IsNullOrEmpty(userSid))
            {
                // These ten identifiers are the bare key names that this block and the next two
                // lists use. installerCurrentUser and installerFeatures hold the same ten values
                // with their full paths, and installerFeatures lists them in a different order.
                string[] userData = {
                    "FF5EDC4656A73384994073E49A646CF8", "FF5EDC4656A73384995073E49A646CF8", "FF5EDC4656A73184996173E49A646CF8", "FF5EDC4656A73384996073E49A646CF8", "FF5EDC4656A73384991173E49A646CF8", "FF5EDC4656A73384992173E49A646CF8", "FF5EDC4656A73384993173E49A646CF8", "FF5EDC4656A73384994173E49A646CF8", "FF5EDC4656A73384995173E49A646CF8", "FF5EDC4656A73384996173E49A646CF8"
                };
                foreach (string id in userData)
                {
                    // With a SID such as "S-1-5-21-…-1001" and the first id, the path becomes
                    // SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-21-…-1001\Products\FF5EDC4656A73384994073E49A646CF8.
                    // The key is still opened in HKLM, because UserData lives under LocalMachine
                    // even for per-user installs.
                    string fullPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + userSid + "\\Products\\" + id;
                    // The key is deleted from LocalMachine, not CurrentUser, because the UserData
                    // tree built above sits under HKLM.
                    DeleteRegistryKey(RegistryHive.LocalMachine, fullPath);
                }
            }

            // These are per-user product registrations in HKCU, so they are removed for the
            // account running the cleaner only. The list uses the same ten identifiers as
            // userData.
            string[] installerCurrentUser = {
                @"SOFTWARE\Microsoft\Installer\Products\FF5EDC4656A73384994073E49A646CF8", @"SOFTWARE\Microsoft\Installer\Products\FF5EDC4656A73384995073E49A646CF8", @"SOFTWARE\Microsoft\Installer\Products\FF5EDC4656A73184996173E49A646CF8", @"SOFTWARE\Microsoft\Installer\Products\FF5EDC4656A73384996073E49A646CF8", @"SOFTWARE\Microsoft\Installer\Products\FF5EDC4656A73384991173E49A646CF8", @"SOFTWARE\Microsoft\Installer\Products\FF5EDC4656A73384992173E49A646CF8", @"SOFTWARE\Microsoft\Installer\Products\FF5EDC4656A73384993173E49A646CF8", @"SOFTWARE\Microsoft\Installer\Products\FF5EDC4656A73384994173E49A646CF8", @"SOFTWARE\Microsoft\Installer\Products\FF5EDC4656A73384995173E49A646CF8", @"SOFTWARE\Microsoft\Installer\Products\FF5EDC4656A73384996173E49A646CF8"
            };
            foreach (string key in installerCurrentUser)
            {
                // This runs whether or not a SID was found, because HKCU paths do not need the
                // SID.
                DeleteRegistryKey(RegistryHive.CurrentUser, key);
            }

            // Feature registrations are stored apart from the product keys in HKCU. Removing both
            // keeps Windows Installer from still seeing per-user features for a product whose
            // registration is gone.
            string[] installerFeatures = {
                @"SOFTWARE\Microsoft\Installer\Features\FF5EDC4656A73384996173E49A646CF8", @"SOFTWARE\Microsoft\Installer\Features\FF5EDC4656A73384995173E49A646CF8", @"SOFTWARE\Microsoft\Installer\Features\FF5EDC4656A73384994173E49A646CF8", @"SOFTWARE\Microsoft\Installer\Features\FF5EDC4656A73384993173E49A646CF8", @"SOFTWARE\Microsoft\Installer\Features\FF5EDC4656A73384992173E49A646CF8", @"SOFTWARE\Microsoft\Installer\Features\FF5EDC4656A73384991173E49A646CF8", @"SOFTWARE\Microsoft\Installer\Features\FF5EDC4656A73384996073E49A646CF8", @"SOFTWARE\Microsoft\Installer\Features\FF5EDC4656A73384994073E49A646CF8", @"SOFTWARE\Microsoft\Installer\Features\FF5EDC4656A73384995073E49A646CF8", @"SOFTWARE\Microsoft\Installer\Features\FF5EDC4656A73184996173E49A646CF8"
            };
            foreach (string key in installerFeatures)
            {
                // These are deleted from CurrentUser, the same as the per-user product keys above.
                DeleteRegistryKey(RegistryHive.CurrentUser, key);
            }

            // These SharedComponents keys are removed on every run, even when
            // cleanSharedComponents is false. {7346B4A0-2300-0510-0000-705C0D862004} also appears
            // in uninstallKeys2023, and {278F16D8-5131-4663-9D5A-630806286A98} also appears as an
            // Uninstall key in the optional shared block.
            string[] sharedComponents = {
                @"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{278F16D8-5131-4663-9D5A-630806286A98}",
                @"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{7346B4A0-2300-0510-0000-705C0D862004}",
                @"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{BAF67399-85CD-4555-9B49-1F80EB921C35}"
            };
            foreach (string key in sharedComponents)
            {
                // The WOW6432Node part is written into the path itself, so this loop reaches the
                // 32-bit view of HKLM by name instead of through a registry-view setting.
                DeleteRegistryKey(RegistryHive.LocalMachine, key);
            }

            // One line covers everything from the UPI2 list to the SharedComponents keys. It
            // reuses the step number 6 of the earlier Products line.
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 6. 已清理软件安装位置及更新相关注册表信息", DateTime.Now));

            // Progress moves to 70 before the per-user folder cleanup.
            if (updateProgress != null) updateProgress(70);

            // The Local AppData folder path is read from the current user's Shell Folders key
            // instead of being built from a fixed drive, so a redirected profile is still found.
            // The value is kept in this local variable and used again in the shared-component
            // block.
            string localAppData = GetRegistryValue(RegistryHive.CurrentUser,
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
            // The roaming AppData path comes from the same key. It is read separately, because a
            // missing Local AppData value must not stop the roaming folders from being cleaned.
            string appData = GetRegistryValue(RegistryHive.CurrentUser,
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);

            // Path.Combine with an empty first part returns the second part unchanged, giving a
            // relative path such as "Autodesk\Genuine Autodesk Service" that would be resolved
            // against the current directory. This check prevents a delete in the wrong place.
            if (!string.IsNullOrEmpty(localAppData))
            {
                // In this per-user part of the method, the Genuine Service data is removed
                // alongside the Revit 2023 local cache folder.
                DeleteDirectory(Path.Combine(localAppData, "Autodesk\\Genuine Autodesk Service"));
                DeleteDirectory(Path.Combine(localAppData, "Autodesk\\Revit\\Autodesk Revit 2023"));
            }
            // The same guard applies to roaming AppData, for the same reason: an empty base path
            // would turn the folders below into relative paths.
            if (!string.IsNullOrEmpty(appData))
            {
                // The roaming Addins\2023 folder holds the per-user add-in manifests. The
                // ProgramData copy of the same folder is removed in the next group.
                DeleteDirectory(Path.Combine(appData, "Autodesk\\Revit\\Addins\\2023"));
                DeleteDirectory(Path.Combine(appData, "Autodesk\\Revit\\Autodesk Revit 2023"));
            }
            // This line is written even if both AppData values were missing and nothing was
            // deleted.
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 8. 已清理软件用户配置信息文件", DateTime.Now));

            // Progress moves to 80 before the fixed machine-wide folders.
            if (updateProgress != null) updateProgress(80);

            // All paths in this group are fixed literals on drive C and do not depend on any
            // registry value. They are removed whether or not the registry steps above found
            // anything.
            DeleteDirectory(@"C:\ProgramData\Autodesk\Genuine Autodesk Service");
            DeleteDirectory(@"C:\ProgramData\Autodesk\AECGD\Revit\Samples 2023");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.09");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Revit\Addins\2023");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Revit Server 2023");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Revit Steel Connections 2023");
            DeleteDirectory(@"C:\ProgramData\Autodesk\RVT 2023");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Structural\Common Data\2023");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Uninstallers\Autodesk Revit 2023");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Uninstallers\Autodesk Genuine Service");
            // The folders under Common Files\Autodesk Shared removed here are only the
            // year-specific ones. The Materials folders under Program Files (x86) are handled only
            // in the optional block.
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Extensions 2023");
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Revit Schemas 2023");
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Structural\COM\2023");
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Shell\2023");
            // The Fabrication 2023 folder under Public Documents is shared by all users, so it is
            // removed here instead of in the per-user step above.
            DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\Fabrication 2023");
            // Only the ODIS metadata folder and Install.db are removed at this point, which leaves
            // the rest of the ODIS folder in place. The whole C:\ProgramData\Autodesk\ODIS folder
            // is deleted later only when cleanSharedComponents is true.
            DeleteDirectory(@"C:\ProgramData\Autodesk\ODIS\metadata");
            DeleteFile(@"C:\ProgramData\Autodesk\ODIS\Install.db");
            // This log line marks the end of the cleanup that runs on every call. Everything after
            // it depends on the shared-component flag.
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 9. 已清理程序数据残留文件", DateTime.Now));

            // Progress stops at 85 before the optional block, so a run without shared cleanup goes
            // from 85 straight to 90.
            if (updateProgress != null) updateProgress(85);

            // The shared components handled in this block are separate Autodesk products: Access,
            // SSO, identity manager, material libraries, ODIS and licensing. This whole block is
            // skipped unless the caller passes true.
            if (cleanSharedComponents)
            {
                // The start of the optional block is logged separately so that a failure inside it
                // can be placed in the log.
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 10. 开始清理共享组件（Autodesk Access / SSO / 材质库 / AdSSO / 许可服务 等）", DateTime.Now));
                
                // The service is stopped and the listed processes are ended before any of their
                // folders are deleted, because running executables keep their files locked. Each
                // KillProcess call names one executable, and the calls do not depend on each
                // other's order.
                StopService("Autodesk Access Service Host");
                KillProcess("AdSSO.exe");
                KillProcess("AdskAccessCore.exe");
                KillProcess("AdskAccessUIHost.exe");
                KillProcess("ADPClientService.exe");
                KillProcess("AdskAccessServiceHost.exe");
                KillProcess("AdskAccessService.exe");
                KillProcess("AdskIdentityManager.exe");

                // This list mixes UPI2, Uninstall, Classes\Installer\Products and S-1-5-18
                // UserData keys, all in HKLM. The Products and UserData entries share the suffix
                // 8D61F87213153664D9A536806082A689, so both registrations of that product are
                // cleared together.
                string[] sharedRegsToRemove = {
                    @"SOFTWARE\Autodesk\UPI2\{6E623072-F62E-408C-B4B6-E4A5EA3D3208}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A3158B3E-5F28-358A-BF1A-9532D8EBC811}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Identity Manager",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{278F16D8-5131-4663-9D5A-630806286A98}",
                    @"SOFTWARE\Classes\Installer\Products\8D61F87213153664D9A536806082A689",
                    @"SOFTWARE\Autodesk\UPI2\{FC3FB3D4-6415-4D7B-9D78-114914962053}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\8D61F87213153664D9A536806082A689"
                };
                // Each key is deleted on its own, so a missing UPI2 or Uninstall key does not stop
                // the installer keys that follow it.
                foreach (string key in sharedRegsToRemove)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }

                // These seven Classes\Installer\Products keys pair with the seven S-1-5-18
                // UserData keys in the next list, which use the same suffixes. Both lists must run
                // to clear each product from both places.
                string[] sharedInstallerProducts = {
                    @"SOFTWARE\Classes\Installer\Products\0CC4A09C26803CF40AF7139F30569964",
                    @"SOFTWARE\Classes\Installer\Products\195331E8DF0B0BD46BE0BF95C3FA270B",
                    @"SOFTWARE\Classes\Installer\Products\3F074DE29893D854FA42B8C234468ACC",
                    @"SOFTWARE\Classes\Installer\Products\49A465B374AB24E4CA6D5B3C251912B0",
                    @"SOFTWARE\Classes\Installer\Products\797D8A39422F8324E878EE76E3B0CAA8",
                    @"SOFTWARE\Classes\Installer\Products\7CF827E988CCDBC41A2A90E4720FE51F",
                    @"SOFTWARE\Classes\Installer\Products\9555B9840A9656140A44EC5B016CBCFB"
                };
                foreach (string key in sharedInstallerProducts)
                {
                    // These keys are deleted from LocalMachine, like the main Products list
                    // earlier in the method.
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }

                // These are the UserData copies of the seven products in the list above. They use
                // the LocalSystem SID, like the main winInstaller2023 list.
                string[] sharedUserData = {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0CC4A09C26803CF40AF7139F30569964",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\195331E8DF0B0BD46BE0BF95C3FA270B",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\3F074DE29893D854FA42B8C234468ACC",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\49A465B374AB24E4CA6D5B3C251912B0",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\797D8A39422F8324E878EE76E3B0CAA8",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7CF827E988CCDBC41A2A90E4720FE51F",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\9555B9840A9656140A44EC5B016CBCFB"
                };
                foreach (string key in sharedUserData)
                {
                    // Each of the seven UserData keys is attempted, even if its Products
                    // counterpart in the list above was not found.
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }

                // These Uninstall entries sit in the 32-bit registry view under WOW6432Node, which
                // the main uninstallKeys2023 list does not cover.
                // {8E133591-B0FD-4DB0-B60E-FB593CAF72B0} here matches the SharedComponents key
                // deleted a few lines below.
                string[] sharedUninstall64 = {
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{2ED470F3-3989-458D-AF24-8B2C4364A8CC}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{3B564A94-BA47-4E42-ACD6-B5C35291210B}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{489B5559-69A0-4165-A044-CEB510C6CBBF}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{8E133591-B0FD-4DB0-B60E-FB593CAF72B0}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{93A8D797-F224-4238-8E87-EE673E0BAC8A}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{9E728FC7-CC88-4CBD-A1A2-094E27F05EF1}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{C90A4CC0-0862-4FC3-A07F-31F903659946}"
                };
                foreach (string key in sharedUninstall64)
                {
                    // Each key is attempted separately, so one missing key does not stop the rest
                    // of the list.
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }

                // The Materials 2023 folder and the six UPI2023 texture folders under Program
                // Files (x86) are removed in this block only. Materials folders for other years
                // are not touched by this method.
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2023");
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2023Base");
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2023Low");
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2023Medium");
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2023PrismBase");
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2023PrismLow");
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2023PrismMedium");

                // This removes the SharedComponents record for the same identifier whose
                // WOW6432Node Uninstall key was deleted above. It is kept out of the unconditional
                // sharedComponents list, so it is removed only when shared cleanup is requested.
                DeleteRegistryKey(RegistryHive.LocalMachine,
                    @"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{8E133591-B0FD-4DB0-B60E-FB593CAF72B0}");

                // Both AdSSO folders are removed after AdSSO.exe was ended at the start of this
                // block, so the executable no longer holds its files open.
                DeleteDirectory(@"C:\ProgramData\Autodesk\AdSSO");
                DeleteDirectory(@"C:\Program Files\Autodesk\Autodesk AdSSO");

                // These folders belong to components whose processes were ended at the start of
                // the block. This includes the Start Menu folder for Access, which sits beside the
                // Revit 2023 one removed earlier.
                DeleteDirectory(@"C:\Program Files\Autodesk\AdODIS");
                DeleteDirectory(@"C:\Program Files\Autodesk\AdskIdentityManager");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk\AdpDesktopSDK");
                // This removes the whole ODIS folder, not just the metadata and Install.db deleted
                // earlier, which the earlier step leaves in place when shared cleanup is off.
                DeleteDirectory(@"C:\ProgramData\Autodesk\ODIS");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Uninstallers\Autodesk Access");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Access");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Interoperability Engine Manager");

                // This deletes the HKLM ODIS key together with the per-user ODIS folder below, so
                // the registry and the local cache are cleared together.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\ODIS");
                // localAppData was read earlier and may still be null or empty, so the same guard
                // used in the per-user step prevents a relative "Autodesk\ODIS" path.
                if (!string.IsNullOrEmpty(localAppData))
                {
                    DeleteDirectory(Path.Combine(localAppData, "Autodesk\\ODIS"));
                }

                // Licensing is handled last. The service is stopped and its agent is ended before
                // the two licensing folders are deleted, because running files there would be
                // locked.
                StopService("AdskLicensingService");
                KillProcess("AdskLicensingAgent.exe");
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AdskLicensing");
                DeleteDirectory(@"C:\ProgramData\Autodesk\AdskLicensingService");

                // The completion line is logged once, after all the shared deletes. It does not
                // depend on whether any of them succeeded.
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 10. 共享组件清理完成（2023 Access / SSO / 材质库 / CER / Licensing 等）", DateTime.Now));
            }
            else
            {
                // When the flag is false, only this line records that the optional block was
                // skipped. The unconditional SharedComponents keys above were still removed.
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 10. 已跳过共享组件清理（未勾选共享组件选项）", DateTime.Now));
            }

            // The method ends at 90, not 100. The last progress value reported here is the same
            // whether or not the shared block ran.
            if (updateProgress != null) updateProgress(90);

            // This closing log line always comes last, after either branch of the shared-component
            // block.
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] ===== Revit 2023 清理完成 =====", DateTime.Now));
        }
    }
}
