/*
 * Removes the leftovers of a 2022 install by calling the class's helper methods in a fixed
 * sequence. Registry reads supply the folder paths for the first deletions. After that, fixed
 * lists of file paths, registry key paths, service names and process names go one at a time to the
 * delete, stop and kill helpers. The method keeps no state between calls: its inputs are two
 * optional callbacks and one flag, and its results are side effects plus progress and log calls.
 * It only works in the right order: each registry value is read before its key is deleted, and
 * each service or process is stopped before its folder is removed.
 */
using System;
using System.Windows.Forms;
using System.Linq;
using System.ServiceProcess;
using Microsoft.Win32;
using System.IO;
using System.Web.Script.Serialization;

namespace Norreren
{
    public partial class RevitCleaner : ICleaner
    {
        /// <summary>
        /// Removes what one 2022 install leaves behind, in a fixed order: install folders,
        /// shortcuts, registry, user settings, program data, then optionally shared sign-in and
        /// licensing parts. Both delegates may be null; every progress and log call checks for that
        /// first. cleanSharedComponents only decides whether the shared-component step runs,
        /// because those parts can also serve other releases.
        /// </summary>
        private void CleanRevit2022(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // 开始清理
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] ===== 开始清理 Revit 2022 =====");

            // 步骤1：读取安装目录并清理
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 1. 本次清理版本号：AutoDesk Revit 2022");
            // Progress runs 20, 30, 40, 50, 70, 80, 85, 90 and only ever increases. This method
            // never reports 100.
            if (updateProgress != null) updateProgress(20);
            // This read must stay ahead of the deletion of SOFTWARE\Autodesk\Revit\2022 further
            // down. Once that key is gone, the install folder can no longer be found and the
            // folder is left on disk.
            string installLocation = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Revit\2022\REVIT-05:0804", "InstallationLocation", logMessage);
            // A null location is logged as "未找到" rather than as an empty string.
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 2. 读取安装目录: {installLocation ?? "未找到"}");
            // An empty or missing value skips the deletion instead of failing. Any path that
            // IsRootDirectory reports as a root is also skipped, so a damaged registry value
            // cannot turn into a whole-drive delete.
            if (!string.IsNullOrEmpty(installLocation) && !IsRootDirectory(installLocation))
            {
                // The line below is written as soon as DeleteDirectory returns. Nothing from that
                // call is checked here, so the message records only that the call was made on this
                // path.
                DeleteDirectory(installLocation);
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 3. 已删除软件安装目录：{installLocation}");
            }
            else
            {
                // Two different cases end up here: a null or empty value, and a value that
                // IsRootDirectory accepts as a root. Both write the same message, so the log alone
                // cannot tell them apart.
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 3. 安装目录未找到或为根目录，跳过删除");
            }

            // 清理Add-ons插件目录
            string[] addonKeys = new[]
            {
                @"SOFTWARE\Autodesk\Revit\2022\Add-Ons\Autodesk Cloud Models for Revit 2022",
                @"SOFTWARE\Autodesk\Revit\2022\Add-Ons\Batch Print for Autodesk Revit 2022",
                @"SOFTWARE\Autodesk\Revit\2022\Add-Ons\eTransmit for Autodesk Revit 2022",
                @"SOFTWARE\Autodesk\Revit\2022\Add-Ons\FormIt Converter for Revit 2022",
                @"SOFTWARE\Autodesk\Revit\2022\Add-Ons\Worksharing Monitor for Autodesk Revit 2022"
            };
            // The add-on keys sit under SOFTWARE\Autodesk\Revit\2022\Add-Ons, so this loop must
            // also run before the autodeskKeys loop removes that tree. An add-on that is not
            // installed has no value, and the loop moves on to the next one.
            foreach (var key in addonKeys)
            {
                // The FormIt converter stores its folder under "InstallPath", while the other
                // add-ons use "InstallDir". The test is a substring match on the whole key path,
                // so any key added here whose path contains "FormIt Converter" will also read
                // "InstallPath".
                string valueName = key.Contains("FormIt Converter") ? "InstallPath" : "InstallDir";
                // GetRegistryValue also receives the logMessage callback, so anything it writes
                // appears between the numbered step lines. The next line tests the result for null
                // or empty rather than assuming a path came back.
                string addonPath = GetRegistryValue(RegistryHive.LocalMachine, key, valueName, logMessage);
                // The add-on folders get the same two guards as the main install folder. Unlike
                // step 1, though, an empty or root value here is passed over without any log line.
                if (!string.IsNullOrEmpty(addonPath) && !IsRootDirectory(addonPath))
                {
                    // Add-on folders are deleted without a per-add-on message. The log therefore
                    // never shows which of the five listed add-ons were actually found.
                    DeleteDirectory(addonPath);
                }
            }
            // 清理RCL路径（安装源文件，官方未安装则不删除）
            string[] rclValueNames = new[]
            {
                "RVT_S_FAMILYTEMPLATES",
                "RVT_S_IESCONTENT",
                "RVT_S_LIBRARYCONTENT",
                "RVT_S_LOOKUPTABLES",
                "RVT_S_SAMPLES",
                "RVT_S_TEMPLATECONTENT"
            };
            // Each content value is read on its own. If only part of the content was installed,
            // only the registered folders are deleted and missing names are skipped. All values
            // live under the RCL subkey of the 2022 key, so this loop has the same ordering rule
            // as the install-location read.
            foreach (var rclName in rclValueNames)
            {
                // GetRegistryValue is called six times with the same key path, once per name. For
                // example, if only RVT_S_SAMPLES and RVT_S_TEMPLATECONTENT exist, four reads come
                // back empty and exactly two DeleteDirectory calls follow.
                string rclPath = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Revit\2022\RCL", rclName, logMessage);
                // These paths come from registry data just as the install location does. They
                // therefore get the same empty and root checks before any delete is attempted.
                if (!string.IsNullOrEmpty(rclPath) && !IsRootDirectory(rclPath))
                {
                    // Neither the loop nor its individual deletions write a log line. The progress
                    // report of 30 that follows is the only outward sign that this part has
                    // finished.
                    DeleteDirectory(rclPath);
                }
            }

            // 30 marks the end of all folder deletion driven by registry values. From here until
            // the AppData step, every path is a fixed literal, so these deletions do not depend on
            // anything read earlier.
            if (updateProgress != null) updateProgress(30);

            // 步骤2：清理开始菜单
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Revit 2022");
            // This shortcut sits beside the version folder rather than inside it, so deleting the
            // folder on the previous line does not remove it.
            DeleteFile(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Worksharing Monitor for Autodesk Revit 2022.lnk");
            // Both paths lie under the all-users Start Menu in ProgramData. Shortcuts in a single
            // user's own Start Menu are not targeted by this step, and this line is written
            // whether or not either item existed.
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 3. 已清理开始菜单相关信息");

            // Progress rises by 10 through the early stages (20, 30, 40, 50). It then jumps by 20
            // to 70 across the registry stage, which makes far more deletion calls than any other
            // step.
            if (updateProgress != null) updateProgress(40);

            // 步骤3：清理桌面图标
            DeleteFile(@"C:\Users\Public\Desktop\Revit 2022.lnk");
            // Only the Public desktop shortcut is named, the one every user sees. A copy on the
            // running user's own desktop is not targeted here.
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 5. 已清理桌面软件关联图标");

            // No try or catch surrounds the calls that follow. If any call in the registry loops
            // throws, the method exits with 50 as the last progress value reported.
            if (updateProgress != null) updateProgress(50);

            // 步骤4：清理卸载注册表 + 更新相关注册表
            string[] installerProductKeys = new[] {
                @"SOFTWARE\Classes\Installer\Products\13F6CCDC22022094E8B95D267B60796B",
                @"SOFTWARE\Classes\Installer\Products\3A0ABB24C08A9584384E319011274AAD",
                @"SOFTWARE\Classes\Installer\Products\4EB483AA102201000000797E7D0D221A",
                @"SOFTWARE\Classes\Installer\Products\DE63286FDA154AA46B206CCBE38EB39A",
                @"SOFTWARE\Classes\Installer\Products\13F6CCDC22023094E8B95D267B60796B",
                @"SOFTWARE\Classes\Installer\Products\4EB483AA102201000000797E7D0D222A",
                @"SOFTWARE\Classes\Installer\Products\138CD1E6C5416BF479CC17A40B858D04",
                @"SOFTWARE\Classes\Installer\Products\13F6CCDC22024094E8B95D267B60796B",
                @"SOFTWARE\Classes\Installer\Products\4EB483AA112201000000797E7D0D222A",
                @"SOFTWARE\Classes\Installer\Products\13F6CCDC22025094E8B95D267B60796B",
                @"SOFTWARE\Classes\Installer\Products\4EB483AA222201000000797E7D0D222A",
                @"SOFTWARE\Classes\Installer\Products\DB15DC93886962C4BAEC20829EEAD3E4",
                @"SOFTWARE\Classes\Installer\Products\13F6CCDC22026094E8B95D267B60796B",
                @"SOFTWARE\Classes\Installer\Products\30DD192F48D3A314685A483BC4FFEA4E",
                @"SOFTWARE\Classes\Installer\Products\4EB483AA032201000000797E7D0D222A",
                @"SOFTWARE\Classes\Installer\Products\600BE97855A43784B85C12382B5B0E5F",
                @"SOFTWARE\Classes\Installer\Products\67D6C502220225022B72CD36677F20CD",
                @"SOFTWARE\Classes\Installer\Products\F0F80625176EBC24699FE74049A8ECA4",
                @"SOFTWARE\Classes\Installer\Products\13F6CCDC22020194E8B95D267B60796B",
                @"SOFTWARE\Classes\Installer\Products\1A7BF9DA41D72974A9F096702593B5D9",
                @"SOFTWARE\Classes\Installer\Products\3B2CEE055CDB6714CB0D78BD9201D361",
                @"SOFTWARE\Classes\Installer\Products\3B555832C35F6004E9B9B0C0442BDFEC",
                @"SOFTWARE\Classes\Installer\Products\4CDB8E8CC513ACC4BB74F75C00F28EE1",
                @"SOFTWARE\Classes\Installer\Products\4EB483AA072201000000797E7D0D222A",
                @"SOFTWARE\Classes\Installer\Products\5046ED12ED1996A48ABF8483747F206C",
                @"SOFTWARE\Classes\Installer\Products\71D71B6DF1864034CB39F3E12FA09B2C",
                @"SOFTWARE\Classes\Installer\Products\0A4B643700220150000007C5D0680240",
                @"SOFTWARE\Classes\Installer\Products\0DE1D7CC220201400000C19C52691920",
                @"SOFTWARE\Classes\Installer\Products\266D21E735D6A294C8CCF77AAA581A40",
                @"SOFTWARE\Classes\Installer\Products\13F6CCDC22021094E8B95D267B60796B",
                @"SOFTWARE\Classes\Installer\Products\15E20BA262D62234D8927AC79CE0EBE2",
                @"SOFTWARE\Classes\Installer\Products\17EE48F7FAD7EEC40B36AFC339E12160",
                @"SOFTWARE\Classes\Installer\Products\1ECAB848220204019A18A1F680895ECB",
                @"SOFTWARE\Classes\Installer\Products\1ECAB848220213019A18A1F680895ECB",
                @"SOFTWARE\Classes\Installer\Products\1ECAB848220214019A18A1F680895ECB",
                @"SOFTWARE\Classes\Installer\Products\1ECAB848220224019A18A1F680895ECB",
                @"SOFTWARE\Classes\Installer\Products\1ECAB848220225029A18A1F680895ECB",
                @"SOFTWARE\Classes\Installer\Products\1ECAB848220233019A18A1F680895ECB",
                @"SOFTWARE\Classes\Installer\Products\1ECAB848220243019A18A1F680895ECB",
                @"SOFTWARE\Classes\Installer\Products\1ECAB848220254019A18A1F680895ECB",
                @"SOFTWARE\Classes\Installer\Products\1ECAB848220263019A18A1F680895ECB",
                @"SOFTWARE\Classes\Installer\Products\1ECAB848220264019A18A1F680895ECB",
                @"SOFTWARE\Classes\Installer\Products\1ECAB848220275029A18A1F680895ECB",
                @"SOFTWARE\Classes\Installer\Products\1ECAB848220282019A18A1F680895ECB",
                @"SOFTWARE\Classes\Installer\Products\1ECAB848220292019A18A1F680895ECB",
                @"SOFTWARE\Classes\Installer\Products\1ECAB848220294019A18A1F680895ECB",
                @"SOFTWARE\Classes\Installer\Products\4E00FA28102201000000CF0E8F07120A",
                @"SOFTWARE\Classes\Installer\Products\4EB483AA102201000000797E7D0D120A",
                @"SOFTWARE\Classes\Installer\Products\4EB483AA2202014000002914DA00D25A",
                @"SOFTWARE\Classes\Installer\Products\5F00AA0D22020094BBC71229D92C2B14",
                @"SOFTWARE\Classes\Installer\Products\76B25606B2840D440B4F6097CBA387AB",
                @"SOFTWARE\Classes\Installer\Products\837E3605102201000000B7B7A90B120A",
                @"SOFTWARE\Classes\Installer\Products\A650C1EAA827CC4468A35E124249A12A",
                @"SOFTWARE\Classes\Installer\Products\B80F7744102201000000A9908D43120A",
                @"SOFTWARE\Classes\Installer\Products\B9F37385021D71043B1649DBEDBB39DD",
                @"SOFTWARE\Classes\Installer\Products\C54F1B146F6E05A419F6C2E54F49B21A",
                @"SOFTWARE\Classes\Installer\Products\CA932B2C51BF7D74E9DAC38CA4A2A93F",
                @"SOFTWARE\Classes\Installer\Products\F0545ED19EE7BE749A9E8FD93C61C8E4",
                @"SOFTWARE\Classes\Installer\Products\F957A778D2E22D74381E1796F0A4F21C",
                @"SOFTWARE\Classes\Installer\Products\FBD5E42AF6C79854EA76D201944C03E8"
            };
            // The summary line after this loop is written whether or not any of these keys
            // existed.
            foreach (var key in installerProductKeys)
            {
                // Each key path is handed over on its own and none depends on another, so the
                // order inside this array has no effect. The hex names are used only as literal
                // key names under Installer\Products.
                DeleteRegistryKey(RegistryHive.LocalMachine, key);
            }
            // This line covers only the installerProductKeys loop. The autodeskKeys and hkcuKeys
            // loops that follow write no log output of their own.
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 6. 已清理主程序注册表关联信息");

            // This list contains SOFTWARE\Autodesk\Revit\2022, which holds every value read in
            // step 1. Moving this loop above step 1 would leave the install, add-on and content
            // folders on disk.
            string[] autodeskKeys = new[] {
                @"SOFTWARE\Autodesk\AecGenerativeDesign\{6F466AB7-FB75-4A57-AAE2-B42E7543A679}",
                @"SOFTWARE\Autodesk\Extensions\2022",
                @"SOFTWARE\Autodesk\Fabrication 2022",
                @"SOFTWARE\Autodesk\Revit\2022",
                @"SOFTWARE\Autodesk\Revit\Autodesk Revit 2022",
                @"SOFTWARE\Autodesk\Revit\Worksharing Monitor for Autodesk Revit 2022",
                @"SOFTWARE\Autodesk\UPI2\{4EC6E083-47D8-3656-8D70-72A4CBF2DBFB}",
                @"SOFTWARE\Autodesk\UPI2\{7B15C5EB-37AD-40C8-8E56-C3BD1C2E1EFB}",
                @"SOFTWARE\Autodesk\UPI2\{A01E5BBD-D544-4889-8882-1323D6498D57}",
                @"SOFTWARE\Autodesk\UPI2\{B5EDDB87-394E-410F-B253-1440F0611553}",
                @"SOFTWARE\Autodesk\UPI2\{D7BA21EF-B621-4A2D-88FD-62CAFB795972}",
                @"SOFTWARE\Autodesk\UPI2\{27F65F5A-6F35-4374-8F92-4DD6361DCE7D}",
                @"SOFTWARE\Autodesk\UPI2\{C56C65AF-5A33-40BA-A6C3-D9E1A76C99D7}",
                @"SOFTWARE\Autodesk\UPI2\{40F76199-8E53-4980-9D53-93C3DC7C796B}",
                @"SOFTWARE\Autodesk\UPI2\{AEB1193A-9936-477A-9FA2-7C53CEB6894C}",
                @"SOFTWARE\Autodesk\UPI2\{FF243A8C-9E9B-33C4-AD86-F5A5A6A8D1BC}",
                @"SOFTWARE\Autodesk\UPI2\{2B2B343F-FE64-45AF-9E49-26FB8CE87BF4}",
                @"SOFTWARE\Autodesk\UPI2\{3E860B0C-3E92-4B4D-9875-9A0F9A9DD83B}",
                @"SOFTWARE\Autodesk\UPI2\{4D1A4F71-DD81-4746-B98D-A9E12828A2C6}",
                @"SOFTWARE\Autodesk\UPI2\{790C3C40-E32A-3979-81CB-AEA5578DD49C}",
                @"SOFTWARE\Autodesk\UPI2\{25F652E9-BD2A-49A8-B071-53DE1E354D3A}",
                @"SOFTWARE\Autodesk\UPI2\{2E8A691B-D5E5-4EA1-94B8-DF0A6EAB3D16}",
                @"SOFTWARE\Autodesk\UPI2\{40C7D444-6BF9-45F8-8FED-4872BF6E5E4A}",
                @"SOFTWARE\Autodesk\UPI2\{4CEB723D-6C24-4BA1-A85C-9BE73A2B8439}",
                @"SOFTWARE\Autodesk\UPI2\{53145925-644C-37B7-AE17-96C73062A832}",
                @"SOFTWARE\Autodesk\UPI2\{8A269526-700F-38F4-A481-25BB1B628B9A}",
                @"SOFTWARE\Autodesk\UPI2\{0A956E9E-0EEA-47F6-8B67-B05D0C209621}",
                @"SOFTWARE\Autodesk\UPI2\{0ABCD437-693A-41A4-8216-8E12FFD2D854}",
                @"SOFTWARE\Autodesk\UPI2\{15C9F741-0E36-432D-A096-E109E66122B6}",
                @"SOFTWARE\Autodesk\UPI2\{221F8B99-7481-406A-9800-095E4E94EEC4}",
                @"SOFTWARE\Autodesk\UPI2\{22E71749-E30C-419F-BBEF-F53773FB67AE}",
                @"SOFTWARE\Autodesk\UPI2\{4278D950-98CA-45E7-A51C-4A1BF50E4111}",
                @"SOFTWARE\Autodesk\UPI2\{616C4747-3C3A-4FEA-8CFF-91C720E9E960}",
                @"SOFTWARE\Autodesk\UPI2\{65089970-FEA5-4873-AA76-F511B58DD675}",
                @"SOFTWARE\Autodesk\UPI2\{682EE8A4-6F1F-4EAF-A790-2EE6FB06F42D}",
                @"SOFTWARE\Autodesk\UPI2\{6E50643A-A477-44CB-905D-1EC8B8DAA024}",
                @"SOFTWARE\Autodesk\UPI2\{6E78F3B0-1271-410C-B4B0-56A0D8C24FCE}",
                @"SOFTWARE\Autodesk\UPI2\{71A21892-DDD1-4C5E-B80A-6F5425C19EE6}",
                @"SOFTWARE\Autodesk\UPI2\{88EE1F66-BC67-461E-86A7-0C4073A7DCB5}",
                @"SOFTWARE\Autodesk\UPI2\{8BABBC12-70F7-49A4-9535-D4798FE7DA8D}",
                @"SOFTWARE\Autodesk\UPI2\{95C04AB2-3E4D-4B0B-B630-4D6C61CDCCA4}",
                @"SOFTWARE\Autodesk\UPI2\{A4AF9919-F673-4BFB-92E5-156202994EFC}",
                @"SOFTWARE\Autodesk\UPI2\{A5BBBBFF-3E86-49A9-8829-E1AC6E2F2E3E}",
                @"SOFTWARE\Autodesk\UPI2\{A7DE60FF-710E-48D2-8E13-FE43754BB32A}",
                @"SOFTWARE\Autodesk\UPI2\{A9F6B42D-FBF6-4CB7-AC45-70DEC5059D6D}",
                @"SOFTWARE\Autodesk\UPI2\{AE0DD599-8EAA-45A4-9613-F1678C54365E}",
                @"SOFTWARE\Autodesk\UPI2\{AEEDBBA3-FB82-4CD4-893A-78E77BF95872}",
                @"SOFTWARE\Autodesk\UPI2\{B095F574-4023-454E-9C3B-C5A03C94C3F6}",
                @"SOFTWARE\Autodesk\UPI2\{B11CCF6E-1984-4861-A71E-D13211F3CB43}",
                @"SOFTWARE\Autodesk\UPI2\{BE42425D-FD56-4B07-9ECB-65B92AE5C01D}",
                @"SOFTWARE\Autodesk\UPI2\{BFA852A0-C76A-4919-955F-1A8A2A65BDDA}",
                @"SOFTWARE\Autodesk\UPI2\{BFC257B3-A003-443B-806A-2E1016847765}",
                @"SOFTWARE\Autodesk\UPI2\{D4DDBAD6-36A2-4F54-9192-A369F932C327}",
                @"SOFTWARE\Autodesk\UPI2\{D6E5BEED-D438-4018-A975-4782CBB644F4}",
                @"SOFTWARE\Autodesk\UPI2\{E1380CB8-7A77-42F6-AE5D-D0FE0ACAAB4E}",
                @"SOFTWARE\Autodesk\UPI2\{B1A13BFE-45D9-477C-A71E-FCD027B9D3A9}",
                @"SOFTWARE\Autodesk\UPI2\{E585F864-5FD8-4284-B445-028B5068AD88}",
                @"SOFTWARE\Autodesk\UPI2\{E6B7B8C9-DFE2-410B-84C5-E5C28C8A129D}",
                @"SOFTWARE\Autodesk\UPI2\{EE0EC556-8097-4FD4-ACD0-752E12259EDC}",
                @"SOFTWARE\Autodesk\UPI2\{EE6BFC0B-EFC8-4B41-844B-93F3956AACFB}",
                @"SOFTWARE\Autodesk\UPI2\{3F03A7FE-A7FC-48D2-9A77-5E631E5357D8}",
                @"SOFTWARE\Autodesk\UPI2\{5752D348-EB45-4BF3-9682-1D13270DB864}",
                @"SOFTWARE\Autodesk\UPI2\{90A4CD03-2B84-4F26-A487-F4F1E41F52FE}",
                @"SOFTWARE\Autodesk\UPI2\{B8AE4763-7D84-4A77-A1DF-9AEC0400BDDD}",
                @"SOFTWARE\Autodesk\UPI2\{CAF2A163-0CDD-4701-957A-5AEA0FDE4583}",
                @"SOFTWARE\Autodesk\UPI2\{D2FE9236-4E5E-3450-8ED2-272AF89C9F74}",
                @"SOFTWARE\Autodesk\UPI2\{E9C63158-2E40-4336-BCB0-DC05F1B13942}",
                @"SOFTWARE\Autodesk\UPI2\{F049ACC2-8F1C-38C2-8CC9-9C39672807B1}",
                @"SOFTWARE\Autodesk\UPI2\{F626D964-990A-4A2A-9C81-AEF18874F3F0}"
            };
            // No path in this list lies under another path in the list, so the order of deletion
            // does not change the end result. Every entry is deleted under LocalMachine.
            foreach (var key in autodeskKeys)
            {
                // This method makes no rights check of its own before these LocalMachine
                // deletions. Windows lets only an elevated process remove keys under
                // HKLM\SOFTWARE.
                DeleteRegistryKey(RegistryHive.LocalMachine, key);
            }

            // CurrentUser is the profile of the account running the cleaner. Settings in other
            // users' profiles on the same machine are not touched.
            string[] hkcuKeys = new[] {
                @"SOFTWARE\Autodesk\Revit\2022",
                @"SOFTWARE\Autodesk\Revit\Autodesk Revit 2022",
                @"SOFTWARE\Autodesk\Revit Precast Tools 2022",
                @"SOFTWARE\Autodesk\Revit\Shortcuts\Revit 2022",
                @"SOFTWARE\Autodesk\Revit\Shortcuts\Worksharing Monitor for Autodesk Revit 2022"
            };
            // Two of these five paths also appear in autodeskKeys. There they were removed from
            // LocalMachine; here the same names are removed from the running user's hive.
            foreach (var key in hkcuKeys)
            {
                // Only the hive argument differs from the loops above. Each path is taken relative
                // to CurrentUser, so the same relative path can name a different key than it did
                // under LocalMachine.
                DeleteRegistryKey(RegistryHive.CurrentUser, key);
            }

            // These are per-product entries under the machine-wide Uninstall key. Removing them
            // takes the products out of the installed-programs list without running their
            // uninstallers.
            string[] updateKeys = new[] {
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{2D505762-4D57-36D6-8D6A-15312B2D8810}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{42BBA0A3-A80C-4859-83E4-13091172A4DA}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AA384BE4-2201-0010-0000-97E7D7D022A1}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CDCC6F31-2022-4902-8E9B-D562B70697B6}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{F68236ED-51AD-4AA4-B602-C6BC3EE83BA9}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{211B8FB3-8E4C-4DBE-2210-0BC47C3F5953}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AA384BE4-2201-0010-0000-97E7D7D022A2}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CDCC6F31-2022-4903-8E9B-D562B70697B6}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{211B8FB3-8E4C-4DBE-2211-0BC47C3F5953}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{98FBEA22-166B-35AE-BB1D-1F9724C3AE90}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AA384BE4-2211-0010-0000-97E7D7D022A2}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CDCC6F31-2022-4904-8E9B-D562B70697B6}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{17AB5D62-9F85-3A8C-AB2C-1B58BDF9091C}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{211B8FB3-8E4C-4DBE-2212-0BC47C3F5953}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{39CD51BD-9688-4C26-ABCE-0228E9AE3D4E}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AA384BE4-2222-0010-0000-97E7D7D022A2}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CDCC6F31-2022-4905-8E9B-D562B70697B6}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{1FC2E1B8-D09A-369A-A6F7-70B1D55F0B1B}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{205C6D76-2022-2052-B227-DC6376F702DC}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{211B8FB3-8E4C-4DBE-2230-0BC47C3F5953}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{52608F0F-E671-42CB-96F9-7E04948ACE4A}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{879EB006-4A55-4873-8BC5-2183B2B5E0F5}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AA384BE4-2230-0010-0000-97E7D7D022A2}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{B209C895-A3E9-3B03-8A58-83D2C952A281}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CDCC6F31-2022-4906-8E9B-D562B70697B6}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{F291DD03-3D84-413A-86A5-84B34CFFAEE4}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0266110E-1ADD-301E-A0D5-E970DDF85E8B}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{211B8FB3-8E4C-4DBE-2270-0BC47C3F5953}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{21DE6405-91DE-4A69-A8FB-483847F702C6}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AA384BE4-2270-0010-0000-97E7D7D022A2}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AD9FB7A1-7D14-4792-9A0F-690752395B9D}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{C6733EB6-011F-3894-A13B-0BF965B44D85}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{C8E8BDC4-315C-4CCA-BB47-7FC5002FE81E}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CDCC6F31-2022-4910-8E9B-D562B70697B6}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D6B17D17-681F-4304-BC93-3F1EF20AB9C2}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{03BD6A4A-C858-3AD2-9353-DF2974C9918B}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{1DE5450F-7EE9-47EB-A9E9-F89DC3168C4E}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{50EEC2B3-BDC5-4176-BCD0-87DB29103D16}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{211B8FB3-8E4C-4DBE-80EE-0BC47C3F5953}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{238555B3-F53C-4006-9E9B-0B0C44B2FDCE}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{2AB02E51-6D26-4322-8D29-A77CC90EBE2E}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{41B1F45C-E6F6-4A50-916F-2C5EF4942BA1}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{4477F08B-2201-0010-0000-9A09D83421A0}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5063E738-2201-0010-0000-7B7B9AB021A0}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{58373F9B-D120-4017-B361-94BDDEBB93DD}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{60652B67-482B-44D0-B0F4-0679BC3A78BA}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{6E1DC831-145C-4FB6-97CC-714AB058D840}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7E12D662-6D53-492A-8CCC-7FA7AA85A104}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7346B4A0-2200-0510-0000-705C0D862004}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7F84EE71-7DAF-4CEE-B063-FA3C931E1206}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{82AF00E4-2201-0010-0000-FCE0F87021A0}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{848BACE1-2022-1028-A981-1A6F0898E5BC}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{848BACE1-2022-1029-A981-1A6F0898E5BC}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{848BACE1-2022-1031-A981-1A6F0898E5BC}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{848BACE1-2022-1033-A981-1A6F0898E5BC}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{848BACE1-2022-1034-A981-1A6F0898E5BC}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{848BACE1-2022-1036-A981-1A6F0898E5BC}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{848BACE1-2022-1040-A981-1A6F0898E5BC}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{848BACE1-2022-1041-A981-1A6F0898E5BC}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{848BACE1-2022-1042-A981-1A6F0898E5BC}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{848BACE1-2022-1045-A981-1A6F0898E5BC}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{848BACE1-2022-1046-A981-1A6F0898E5BC}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{848BACE1-2022-1049-A981-1A6F0898E5BC}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{848BACE1-2022-2052-A981-1A6F0898E5BC}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{848BACE1-2022-2057-A981-1A6F0898E5BC}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{877A759F-2E2D-47D2-83E1-71690F4A2FC1}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A24E5DBF-7C6F-4589-AE67-2D1049C4308E}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AA384BE4-2022-0410-0000-9241AD002DA5}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AE1C056A-728A-44CC-863A-E52124941AA2}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{C2B239AC-FB15-47D7-9EAD-3CC84A2A9AF3}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CC7D1ED0-2022-0410-0000-1CC925969102}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CDCC6F31-2022-4901-8E9B-D562B70697B6}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D0AA00F5-2022-4900-BB7C-21929DC2B241}"
            };
            // Every listed key is attempted in turn, and the log line that follows is written
            // unconditionally.
            foreach (var key in updateKeys)
            {
                // Keys are matched by their exact path. Many GUIDs in this list differ from a
                // neighbour by only one group, and each of them names a separate entry, so every
                // string must stay exactly as written.
                DeleteRegistryKey(RegistryHive.LocalMachine, key);
            }
            // This line is written after the autodeskKeys, hkcuKeys and updateKeys loops have all
            // run. None of those loops logs anything itself, so this one line stands for all
            // three.
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 6. 已清理软件安装位置及更新相关注册表信息");

            // The jump from 50 to 70 spans all four registry loops of step 4, the longest stretch
            // of the method without a progress report.
            if (updateProgress != null) updateProgress(70);

            // 步骤5：清理用户配置
            string localAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
            // Both reads go to the running user's Shell Folders key and do not depend on each
            // other. One can return a path while the other returns nothing, and the checks below
            // handle each on its own.
            string roamingAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
            // If either value is missing, that group of folders is skipped. Path.Combine with an
            // empty first part would otherwise give a relative path, resolved against the working
            // directory.
            if (!string.IsNullOrEmpty(localAppData))
            {
                // Desktop App and Genuine Service data are shared between releases, yet they are
                // removed here without checking cleanSharedComponents.
                DeleteDirectory(Path.Combine(localAppData, @"Autodesk\Autodesk Desktop App"));
                // Path.Combine adds the separator between the two parts. For example, a Local
                // AppData value ending in \AppData\Local gives that folder followed by the
                // relative part, whether or not the registry value ends in a backslash.
                DeleteDirectory(Path.Combine(localAppData, @"Autodesk\Genuine Autodesk Service"));
                // Only the 2022 version folder is removed. Folders for other releases beside it in
                // the same parent are not named here.
                DeleteDirectory(Path.Combine(localAppData, @"Autodesk\Revit\Autodesk Revit 2022"));
            }
            // This check is separate from the localAppData check. A missing Local AppData value
            // does not stop the Roaming folders from being cleaned, and a missing Roaming value
            // does not stop the Local ones.
            if (!string.IsNullOrEmpty(roamingAppData))
            {
                // The same relative folder name also appears under ProgramData further down. Each
                // root is cleaned by its own call, because deleting one copy does not reach the
                // others.
                DeleteDirectory(Path.Combine(roamingAppData, @"Autodesk\ADSKAPP"));
                DeleteDirectory(Path.Combine(roamingAppData, @"Autodesk\Autodesk Desktop App"));
                // Only the 2022 subfolder of Addins is removed, so add-ins registered for other
                // releases stay in place. The same applies to the ProgramData Addins folder below.
                DeleteDirectory(Path.Combine(roamingAppData, @"Autodesk\Revit\Addins\2022"));
                // The Roaming version folder mirrors the Local one removed in the localAppData
                // block. Each lives under its own root and needs its own call.
                DeleteDirectory(Path.Combine(roamingAppData, @"Autodesk\Revit\Autodesk Revit 2022"));
            }
            // This line is logged even when both AppData values were missing and no folder in this
            // step was attempted.
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 8. 已清理软件用户配置信息文件");

            if (updateProgress != null) updateProgress(80);

            // 步骤6：清理程序数据
            DeleteDirectory(@"C:\ProgramData\Autodesk\ADSKAPP");
            // Every path in this step is a fixed literal rooted at C:, not looked up from the
            // system; only the AppData folders in step 5 are resolved through the registry. From
            // this line on, each path carries the 2022 release in its name. The folder on the line
            // above does not, and it is removed however many releases are installed.
            DeleteDirectory(@"C:\ProgramData\Autodesk\Revit\Addins\2022");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Revit Server 2022");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Revit Steel Connections 2022");
            DeleteDirectory(@"C:\ProgramData\Autodesk\RVT 2022");
            // Only the 2022 subfolder is named, so the Common Data folder that holds it is kept
            // along with any other versions inside it.
            DeleteDirectory(@"C:\ProgramData\Autodesk\Structural\Common Data\2022");
            // Only the 2022 XML file is deleted; the CADManagerCtrlUtility folder itself stays.
            DeleteFile(@"C:\ProgramData\Autodesk\CADManagerCtrlUtility\RVT_2022.xml");
            // This and the next Program Files paths point at the non-(x86) folder. The licensing
            // step further down uses the (x86) folder instead, so each path has to match where
            // that part was placed.
            DeleteDirectory(@"C:\Program Files\Autodesk\FormItConverterForRevit2022");
            // Only version-named subfolders of the Common Files shared area are deleted here. The
            // shared parent folders and their other versions remain.
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Extensions 2022");
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Revit Schemas 2022");
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Structural\COM\2022");
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Shell\2022");
            // Public Documents is the all-users documents folder. It is written as a fixed C: path
            // here, like the rest of this step.
            DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\Fabrication 2022");
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 9. 已清理程序数据残留文件");

            // 85 is reported whether or not shared components will be cleaned. With the option
            // off, progress goes straight from 85 to 90.
            if (updateProgress != null) updateProgress(85);

            // Shared components are cleaned only when the caller asks for it. Everything above
            // this point runs either way.
            if (cleanSharedComponents)
            {
                // 步骤7：清理共享组件
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 9. 开始清理共享组件（Autodesk Access / AdSSO / 许可服务 等）");
                // Services are stopped and processes ended before their folders are deleted.
                // Windows keeps a running executable's files locked, so deleting first would leave
                // those files behind.
                StopService("Autodesk Access Service Host");
                // Seven KillProcess calls follow, one per executable name. Each call is
                // independent of the others, and none waits on the one before.
                KillProcess("AdSSO.exe");
                KillProcess("AdskAccessCore.exe");
                KillProcess("AdskAccessUIHost.exe");
                KillProcess("ADPClientService.exe");
                KillProcess("AdskAccessServiceHost.exe");
                KillProcess("AdskAccessService.exe");
                // This is the last process ended before the folder deletions start. Every name in
                // this group is handled before any sign-in folder is touched.
                KillProcess("AdskIdentityManager.exe");
                // The sign-in component has one folder under Program Files and another under
                // ProgramData. Both are listed, because deleting one leaves the other in place.
                DeleteDirectory(@"C:\Program Files\Autodesk\Autodesk AdSSO");
                DeleteDirectory(@"C:\ProgramData\Autodesk\AdSSO");
                DeleteDirectory(@"C:\Program Files\Autodesk\AdODIS");
                DeleteDirectory(@"C:\Program Files\Autodesk\AdskIdentityManager");
                // This folder sits under Common Files rather than directly under Program Files, so
                // it needs its own literal path.
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk\AdpDesktopSDK");
                DeleteDirectory(@"C:\ProgramData\Autodesk\ODIS");
                // This Start Menu folder is a sibling of the version folder removed in step 2, not
                // inside it. It is therefore removed here, and only when the option is on.
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Access");
                // The ODIS registry key is removed together with the ODIS folders, so no registry
                // entry points at a folder that no longer exists.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\ODIS");

                // The licensing service is stopped before its agent process is ended and its two
                // folders are deleted, following the same stop-then-delete order as the sign-in
                // components.
                StopService("AdskLicensingService");
                // The agent process is ended after StopService returns. How far the service has
                // shut down by then depends on StopService.
                KillProcess("AdskLicensingAgent.exe");
                // The licensing folder is under the (x86) Common Files path, not the non-(x86)
                // path used by the other shared folders above.
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AdskLicensing");
                DeleteDirectory(@"C:\ProgramData\Autodesk\AdskLicensingService");
                // This completion line is written once every call in the block has returned. It
                // does not say which of the services, processes or folders actually existed.
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 9. 共享组件清理完成（Access / AdSSO / 许可服务）");
            }
            else
            {
                // When the option is off, the log still records that this step was skipped, so the
                // step numbering in the log stays complete.
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 9. 已跳过共享组件清理（未勾选共享组件选项）");
            }

            // 90 is reported only after the shared-component branch has finished, whether it ran
            // or was skipped. It marks the end of all deletion work before the closing log line.
            if (updateProgress != null) updateProgress(90);

            // 完成
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] ===== Revit 2022 清理完成 =====");
        }
    }
}
