/*
 * Removes what a 2024 install of the targeted application leaves on Windows, so that it can be
 * installed again: folders, shortcuts, registry keys, services and background processes.
 * Clean3Dmax2024 runs as one straight sequence of numbered steps. Each step calls helpers of the
 * partial MaxCleaner class to read registry values, delete keys, files and folders, and stop
 * processes or services, then logs the step and reports progress. Some paths come from registry
 * values read at run time and others are fixed strings. Values are read before the keys holding
 * them are deleted, processes are ended before their folders are removed, and shared components
 * are touched only when the caller asks.
 */
using System;
using System.IO;
using System.Management;
using System.Threading;
using Microsoft.Win32;

namespace Norreren
{
	public partial class MaxCleaner : ICleaner
	{
		/// <summary>
		/// Both callbacks may be null, and every call to them is guarded, so passing neither still
		/// runs the full cleanup. Progress is reported as 0, 20, 30, 40, 50, 60, 70, 80 and 90, and
		/// no higher value is sent from here. cleanSharedComponents only decides whether the step 8
		/// block runs. logMessage is handed to GetRegistryValue as is, even when it is null.
		/// </summary>
		private void Clean3Dmax2024(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
		{
			// 记录版本信息
			if (logMessage != null)
			{
				// Every log line starts with the local time in brackets as HH:mm:ss, for example
				// [14:05:09], followed by the step text.
				logMessage($"[{DateTime.Now:HH:mm:ss}] 本次清理版本号：AutoDesk 3Dmax 2024");
			}

			// 0 is reported before any deletion happens, and the later values rise in fixed jumps
			// rather than being measured from the work done.
			if (updateProgress != null) updateProgress(0);

			// 清理安装目录
			string installDir = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\3dsMax\26.0", "Installdir", logMessage);
			// The install folder is read just above from the machine key that the registry step
			// deletes later. The folder is removed only when the value is non-empty and
			// IsRootDirectory returns false. An empty value or a root value therefore skips both
			// the deletion and the step 1 log line.
			if (!string.IsNullOrEmpty(installDir) && !IsRootDirectory(installDir))
			{
				DeleteDirectory(installDir);
				if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 1. 已删除软件安装目录：{installDir}");
			}
			// 20 is reported whether or not an install folder was found.
			if (updateProgress != null) updateProgress(20);

			// 清理服务和进程
			KillProcess("GenuineService");
			// Waits 500 ms after the kill request, so the folder delete is not issued while the
			// process may still be exiting and holding its files open.
			Thread.Sleep(500);
			// The same folder is passed to DeleteDirectory again in the residue step further down.
			DeleteDirectory("C:\\Program Files\\Autodesk\\Genuine Service");
			if (updateProgress != null) updateProgress(30);

			// 清理菜单信息
			DeleteDirectory("C:\\ProgramData\\Microsoft\\Windows\\Start Menu\\Programs\\Autodesk\\Autodesk 3ds Max 2024");
			// Only the Start menu folder of this release under ProgramData is removed. Per-user
			// Start menu entries are not targeted here.
			if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 2. 已清理开始菜单相关信息");
			if (updateProgress != null) updateProgress(40);

			// 清理桌面图标
			DeleteFile("C:\\Users\\Public\\Desktop\\3ds Max 2024.lnk");
			// The per-user desktop path is read from the current user's Shell Folders key, while
			// the public desktop shortcut above is removed without any check. If the value is null
			// or empty, both language-specific shortcuts are skipped, but the step 3 message is
			// still logged.
			string desktop = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Desktop", logMessage);
			if (!string.IsNullOrEmpty(desktop))
			{
				// The two shortcuts differ only in their language suffix. Each is named
				// separately, because nothing here enumerates the desktop.
				DeleteFile(Path.Combine(desktop, "3ds Max 2024 - Simplified Chinese.lnk"));
				DeleteFile(Path.Combine(desktop, "3ds Max 2024 - English.lnk"));
			}
			if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 3. 已清理桌面软件关联图标");
			if (updateProgress != null) updateProgress(50);

			// 清理注册表
			// Classes\Installer\Products
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\DCD1D26398041E9438CD63246646776A");
			// With the key above, these 20 installer product keys under Classes are repeated in
			// the same order under the S-1-5-18 UserData list of step 5.
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\F991BA5E7381E354A884CD366613F051");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\2D3AA253A48843047AEBFD297DC528DB");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\4585B1151BBC04F4D9AD33D66362B9FB");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\50F559212DABC3C4AACEBC2EFE56C14F");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\9890E3DD5323FF74483224AE6F03B861");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\8CA6C3C3A5764174A8E0CD72EF4E291D");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\9E2353D67758F0F469CB8CD42D47FD1E");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\C046EE8780B817745A7436FEA3A7FC83");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\E594E40ED1CE6CF4CB7B91334C34F2D4");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\3F6EFCE763B84E34D955B5CBC80AFECE");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\5046ED12ED1996A48ABF8483747F206C");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\E6D00383DB752AE4EB4DC7BAB6984A8E");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\002DC1B72028CF049A8940DBDD8EEE08");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\15546C8F628A58146999AF3C67167ABE");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\5B55E0BC59F53E74C8D74C46610C14D4");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\786E704C5F52D6E418BB218F0CEBB24A");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\8B763DE9F934DAE47AB795566A56E55A");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\8CBC41390B98EA14798A061266C6C346");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\92C8B214CB1F19730AAB94A0050277AF");
			// Step 4 logs but reports no progress. The next report, 60, comes only after step 5.
			if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 4. 已清理主程序注册表关联信息");

			// SOFTWARE相关
			DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk Application Manager");
			// This call and the one above go through DeleteRegistryKey32 instead of
			// DeleteRegistryKey. The GUID here appears again as an Uninstall subkey further down,
			// so both places are cleared for it.
			DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Installer\SharedComponents\{412B8C29-F1BC-3791-A0BA-490A502077FA}");
			// This deletes the key the install folder was read from at the start. Moving it above
			// that read would remove the value the folder deletion depends on.
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\3dsMax\26.0");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\ObjectDBX\R26.0");
			// Some of these UPI2 GUIDs, such as {C6D5E642-670A-4D8D-9CF0-269D295A8B43} and
			// {F3A4E577-3EDB-4C3B-8377-D53E23A1BF35}, are also deleted as Uninstall subkeys below.
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{27230C62-4474-47CB-BC18-724161987A2E}");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{5AC75DA2-A0C1-418F-B961-657B2D4308E9}");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{070E834C-1BFC-422F-81A9-1A7A45E37D50}");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{928A7A5B-2EF5-4011-9135-4B357F2E9323}");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{C6D5E642-670A-4D8D-9CF0-269D295A8B43}");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{E7D54E4A-B94E-4291-AC94-90A4FB001F92}");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{03A5E1C5-0378-49A8-8153-644044A988F5}");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{5752D348-EB45-4BF3-9682-1D13270DB864}");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{F3A4E577-3EDB-4C3B-8377-D53E23A1BF35}");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{E850C02B-B732-441B-94C9-F6920736E8FC}");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{0B76FA28-A0A4-49CD-909E-720F1E3257C7}");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{0FFCDE75-4E76-481B-80C9-B25F6642E7AF}");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{FD4B5056-48B5-4185-85C4-25984366DF02}");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\VaultQualified 2024");
			// These last two keys sit in the current user hive, so they are removed only for the
			// account the cleaner runs under.
			DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\3ds Max 2024");
			DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\3dsMax\26.0");

			// Microsoft\Windows\CurrentVersion\Installer
			string userSid = GetCurrentUserSid();
			// userSid, read just above, ties the per-user installer data together. The same two
			// product codes are removed from the current user's Installer Products and Features
			// keys, and then from the machine UserData subtree under that SID.
			DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\246E5D6CA076D8D4C90F62D992A5B834");
			DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\775E4A3FBDE3B3C438775DE3321AFB53");
			DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\246E5D6CA076D8D4C90F62D992A5B834");
			DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\775E4A3FBDE3B3C438775DE3321AFB53");
			// The SID is joined into the path by plain concatenation between two fixed segments,
			// so its text must be a bare SID string with no surrounding backslashes.
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + userSid + @"\Products\246E5D6CA076D8D4C90F62D992A5B834");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + userSid + @"\Products\775E4A3FBDE3B3C438775DE3321AFB53");

			// Microsoft\Windows\CurrentVersion\Uninstall
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{12955F05-BAD2-4C3C-AAEC-CBE2EF651CF4}");
			// Every Uninstall entry is addressed by its exact GUID and nothing is enumerated, so
			// only the entries listed here are removed.
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{2CA2EC34-07CA-3A4D-A9A7-06720470A118}");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A7A4F031-ED1F-3109-800B-7A155FF2C6F8}");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{DD3E0989-3235-47FF-8423-42EAF6308B16}");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{3C3C6AC8-675A-4714-8A0E-DC27FEE492D1}");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A5208A14-65E1-3527-B01E-71B8757A2F9F}");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{362D1DCD-4089-49E1-83DC-3642666477A6}");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{C44D5846-2AAB-376F-8E9C-064F97B97736}");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{E5AB199F-1837-453E-8A48-DC6366310F15}");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{352AA3D2-884A-4034-A7BE-DF92D75C82BD}");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{511B5854-CBB1-4F40-9DDA-336D36269BBF}");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{6D3532E9-8577-4F0F-96BC-C84DD274DFE1}");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{78EE640C-8B08-4771-A547-63EF3A7ACF38}");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{9F8A833F-E0BB-3850-9F89-F1A8B3A063B1}");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{E04E495E-EC1D-4FC6-BCB7-1933C4432F4D}");
			// This GUID matches one of the UPI2 keys removed above.
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{F3A4E577-3EDB-4C3B-8377-D53E23A1BF35}");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{21DE6405-91DE-4A69-A8FB-483847F702C6}");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{38300D6E-57BD-4EA2-BED4-7CAB6B89A4E8}");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7ECFE6F3-8B36-43E4-9D55-5BBC8CA0EFEC}");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D2F9DD7E-E0F5-4C55-8144-1DCCF1500F59}");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{DC7EF373-55FF-3B0C-AB6E-F4ED8EBABEE9}");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{412B8C29-F1BC-3791-A0BA-490A502077FA}");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7B1CD200-8202-40FC-A998-04BDDDE8EE80}");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{9314CBC8-89B0-41AE-97A8-6021666C3C64}");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{9ED367B8-439F-4EAD-A77B-5965A6655EA5}");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A54AED8B-2D32-3795-8962-12E42ED4A767}");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{C407E687-25F5-4E6D-81BB-12F8C0BE2BA4}");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{C6D5E642-670A-4D8D-9CF0-269D295A8B43}");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CB0E55B5-5F95-47E3-8C7D-C46416C0414D}");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{F8C64551-A826-4185-9699-FAC37661A7EB}");
			
			// Microsoft\Windows\CurrentVersion\Installer\UserData
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\DCD1D26398041E9438CD63246646776A");
			// S-1-5-18 is the well-known LocalSystem SID, so this list targets the machine-wide
			// install records. With the line above, it repeats the 20 Classes product codes in the
			// same order, plus E7DD9F2D5F0E55C41844D1CC1F05F095, for 21 keys in all.
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F991BA5E7381E354A884CD366613F051");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\2D3AA253A48843047AEBFD297DC528DB");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4585B1151BBC04F4D9AD33D66362B9FB");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\50F559212DABC3C4AACEBC2EFE56C14F");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\9890E3DD5323FF74483224AE6F03B861");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\8CA6C3C3A5764174A8E0CD72EF4E291D");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\9E2353D67758F0F469CB8CD42D47FD1E");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\C046EE8780B817745A7436FEA3A7FC83");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E594E40ED1CE6CF4CB7B91334C34F2D4");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\3F6EFCE763B84E34D955B5CBC80AFECE");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\5046ED12ED1996A48ABF8483747F206C");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E6D00383DB752AE4EB4DC7BAB6984A8E");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E7DD9F2D5F0E55C41844D1CC1F05F095");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\002DC1B72028CF049A8940DBDD8EEE08");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\15546C8F628A58146999AF3C67167ABE");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\5B55E0BC59F53E74C8D74C46610C14D4");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\786E704C5F52D6E418BB218F0CEBB24A");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\8B763DE9F934DAE47AB795566A56E55A");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\8CBC41390B98EA14798A061266C6C346");
			DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\92C8B214CB1F19730AAB94A0050277AF");
			if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 5. 已清理软件安装位置注册表信息");
			// A single 60 covers both registry steps, 4 and 5.
			if (updateProgress != null) updateProgress(60);

			// 清理配置文件
			string localAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
			// Local AppData is read from the current user's Shell Folders key. The ?? "" keeps a
			// null value out of Path.Combine, which throws on null arguments.
			DeleteDirectory(Path.Combine(localAppData ?? "", "Autodesk\\3dsMax\\2024 - 64bit"));
			// The variable itself is then set to empty, so the second Combine below gets the same
			// guard without repeating the ?? operator.
			if (localAppData == null) localAppData = "";
			DeleteDirectory(Path.Combine(localAppData, "Autodesk\\Genuine Autodesk Service"));
			if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 6. 已清理软件用户配置信息文件");
			if (updateProgress != null) updateProgress(70);

			// 清理残留文件
			string username = GetCurrentUserName();
			// This profile path is built from the fixed C:\Users prefix plus the name returned by
			// GetCurrentUserName, not from a Shell Folders value like the paths above.
			DeleteDirectory("C:\\Users\\" + username + "\\Autodesk\\3ds Max 2024");
			DeleteDirectory("C:\\ProgramData\\Autodesk\\Genuine Autodesk Service");
			// Both plugin versions are listed, because each sits in its own folder and no wildcard
			// or enumeration is used.
			DeleteDirectory("C:\\ProgramData\\Autodesk\\ApplicationPlugins\\3dsmax-civilview-2024-1.2.0.0");
			DeleteDirectory("C:\\ProgramData\\Autodesk\\ApplicationPlugins\\3dsmax-civilview-2024-1.2.1.0");
			DeleteDirectory("C:\\ProgramData\\Autodesk\\ApplicationPlugins\\AdvancedModeling3dsMax2024");
			DeleteDirectory("C:\\ProgramData\\Autodesk\\ApplicationPlugins\\MAXtoA_2024");
			DeleteDirectory("C:\\ProgramData\\Autodesk\\ApplicationPlugins\\Retopology3dsMax2024");
			DeleteDirectory("C:\\ProgramData\\Autodesk\\ApplicationPlugins\\SubstanceIn3dsMax2024");
			DeleteDirectory("C:\\ProgramData\\Autodesk\\Uninstallers\\Autodesk 3ds Max 2024");
			DeleteDirectory("C:\\ProgramData\\Autodesk\\Uninstallers\\Autodesk Genuine Service");
			// Only this one configuration file is removed, and the rest of the Synergy folder is
			// kept.
			DeleteFile("C:\\ProgramData\\Autodesk\\Synergy\\Max2024.26.0.64.syncfg");
			DeleteDirectory("C:\\Program Files\\Autodesk\\Genuine Service");
			DeleteDirectory("C:\\Program Files\\Common Files\\Autodesk Shared\\Interoperability Engine Manager\\1.1.0.28");
			// Only the ODIS metadata folder and Install.db are removed here. The whole ODIS folder
			// is removed later, but only when shared components are cleaned.
			DeleteDirectory("C:\\ProgramData\\Autodesk\\ODIS\\metadata");
			DeleteFile("C:\\ProgramData\\Autodesk\\ODIS\\Install.db");
			if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 7. 已清理程序数据残留文件");
			// 80 is reported before the optional block, so it is the last value sent before the
			// final 90 whether the block runs or not.
			if (updateProgress != null) updateProgress(80);

			// 清理共享组件
			if (cleanSharedComponents)
			{
				// Services and processes are stopped before their keys and folders are deleted.
				// Unlike the early kill, there is no pause between stopping them and deleting.
				StopService("Autodesk Access Service Host"); 
				KillProcess("AdskAccessCore");
				KillProcess("AdskAccessUIHost");
				KillProcess("ADPClientService");
				KillProcess("AdskAccessServiceHost");
				KillProcess("AdskAccessService");
				KillProcess("AdskIdentityManager");
				// These UPI2 keys are deleted only in this branch and are not part of the
				// release-specific keys above.
				DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{07262C1D-7AB9-3A92-BE75-F3AA6E2F72E1}");
				DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{2330C7BC-38D8-3413-ACAE-A47F1E6D49CD}");
				DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{F8AF3F77-2F7C-3C14-9261-0E21D0ACF587}");
				DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{B925F0F4-56D9-3470-993C-368BBD304479}");
				DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{C563CBF8-3C09-38DB-8839-991E9FCC8DCE}");
				DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{F818FAE8-94D3-39B8-A569-7E0866670723}");
				DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{6E623072-F62E-408C-B4B6-E4A5EA3D3208}");
				DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A3158B3E-5F28-358A-BF1A-9532D8EBC811}");
				DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Identity Manager");
				// The folders below hold the binaries of the processes ended at the top of this
				// block.
				DeleteDirectory("C:\\Program Files\\Autodesk\\AdODIS");
				DeleteDirectory("C:\\Program Files\\Autodesk\\AdskIdentityManager");
				DeleteDirectory("C:\\Program Files\\Common Files\\Autodesk\\AdpDesktopSDK");
				// This removes the parent of the metadata folder and database already deleted in
				// step 7, along with anything else inside it.
				DeleteDirectory("C:\\ProgramData\\Autodesk\\ODIS");
				DeleteDirectory("C:\\ProgramData\\Autodesk\\Uninstallers\\Autodesk Access");
				DeleteDirectory("C:\\ProgramData\\Microsoft\\Windows\\Start Menu\\Programs\\Autodesk\\Autodesk Access");
				DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\ODIS");

				// The second group follows the same order: stop the service, end its agent
				// process, then delete its folders.
				StopService("AdskLicensingService");
				KillProcess("AdskLicensingAgent");
				DeleteDirectory("C:\\Program Files (x86)\\Common Files\\Autodesk Shared\\AdskLicensing");
				DeleteDirectory("C:\\ProgramData\\Autodesk\\AdskLicensingService");
				// Step 8 is logged only inside this branch. When the flag is false, the log goes
				// from step 7 straight to the closing message.
				if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 8. 已清理共享组件");
			}
			// 90 is sent whether or not shared components were cleaned.
			if (updateProgress != null) updateProgress(90);

			// 完成
			if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] === 本次清理已结束，请尝试安装！ ===");
		}
	}
}
