/*
 * Helpers for removing leftover files, folders and registry keys, with every failure swallowed so
 * a cleanup pass keeps going. DeleteDirectory grants the current user full control, clears
 * attributes and deletes recursively from the bottom up. Registry reads try the 64-bit view before
 * the 32-bit one. Deletes act on both views, except that a path containing WOW6432Node is stripped
 * and deleted in the 32-bit view only. IsRootDirectory and UpdateProgress guard callers against
 * drive roots and null callbacks.
 */
using System;
using System.Collections.Concurrent;
using System.Data;
using System.IO;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Windows.Forms;
using System.Threading;
using Microsoft.Win32;
using static Norreren.MayaCleaner;

namespace Norreren
{
	// Maya 清理实现类
	public partial class MayaCleaner : ICleaner
	{
		private readonly int[] _supportedVersions =
			{ 2011, 2012, 2013, 2014, 2015, 2016, 2017, 2018, 2019, 2020, 2022, 2023, 2024, 2025, 2026, 2027 };

		private void DeleteDirectory(string path)
		{
			if (!Directory.Exists(path))
			{
				return;
			}
			try
			{
				// Access is granted first so the entries below can be listed and removed; if this
				// fails, the deletes are still attempted.
				SetDirectoryPermission(path);
				foreach (string file in Directory.GetFiles(path))
				{
					// Setting Normal clears the read-only flag, which would otherwise make Delete
					// throw.
					new FileInfo(file) { Attributes = FileAttributes.Normal }.Delete();
				}
				foreach (string dir in Directory.GetDirectories(path))
				{
					DeleteDirectory(dir);
				}
				// Non-recursive Delete needs an empty folder, so any entry left behind throws
				// here, and the folder stays silently.
				Directory.Delete(path);
			}
			catch (Exception)
			{
			}
		}

		private void DeleteFile(string path)
		{
			if (!File.Exists(path))
			{
				return;
			}
			try
			{
				new FileInfo(path) { Attributes = FileAttributes.Normal }.Delete();
			}
			catch (Exception)
			{
			}
		}

		private string GetRegistryValue(RegistryHive hive, string keyPath, string valueName, LogMessageDelegate logMessage)
		{
			try
			{
				// First try 64-bit view
				using (RegistryKey baseKey64 = RegistryKey.OpenBaseKey(hive, RegistryView.Registry64))
				using (RegistryKey key64 = baseKey64.OpenSubKey(keyPath))
				{
					// Once the key exists in the 64-bit view, its value is returned even if null
					// or not a string; the 32-bit view is tried only when the key is missing.
					if (key64 != null)
					{
						return key64.GetValue(valueName) as string;
					}
				}
				
				// If not found, try 32-bit view
				using (RegistryKey baseKey32 = RegistryKey.OpenBaseKey(hive, RegistryView.Registry32))
				using (RegistryKey key32 = baseKey32.OpenSubKey(keyPath))
				{
					if (key32 != null)
					{
						return key32.GetValue(valueName) as string;
					}
				}
			}
			catch (Exception ex)
			{
				if (logMessage != null)
				{
					logMessage(string.Format("[{0:HH:mm:ss}] 读取注册表失败：{1}", DateTime.Now, ex.Message));
				}
			}
			return null;
		}

		private static void DeleteRegistryKey32(RegistryHive hive,string subKey)
		{
			try
			{
				using (RegistryKey root32 = RegistryKey.OpenBaseKey(hive, RegistryView.Registry32))
				{
					// Passing false means a missing key raises no exception.
					root32.DeleteSubKeyTree(subKey, false);
				}
			}
			catch (Exception)
			{
			}
		}

		private void DeleteRegistryKey(RegistryHive hive, string keyPath)
		{
			if (keyPath.Contains(@"WOW6432Node\"))
			{
				// For example, SOFTWARE\WOW6432Node\X becomes SOFTWARE\X, which the 32-bit view
				// maps back to the same node.
				string deWow64 = keyPath.Replace(@"WOW6432Node\", "");
				DeleteRegistryKey32(hive,deWow64); // For these 32bit cache
				return;
			}
			try
			{
				using (RegistryKey root64 = RegistryKey.OpenBaseKey(hive, RegistryView.Registry64))
				{
					root64.DeleteSubKeyTree(keyPath, false);
				}
			}
			catch { }

			try
			{
				using (RegistryKey root32 = RegistryKey.OpenBaseKey(hive, RegistryView.Registry32))
				{
					root32.DeleteSubKeyTree(keyPath, false);
				}
			}
			catch { }
		}

		private void SetDirectoryPermission(string path)
		{
			try
			{
				DirectoryInfo dirInfo = new DirectoryInfo(path);
				DirectorySecurity dirSecurity = dirInfo.GetAccessControl();
				FileSystemAccessRule rule = new FileSystemAccessRule(
					WindowsIdentity.GetCurrent().User,
					FileSystemRights.FullControl,
					AccessControlType.Allow);
				// The rule is added to the existing list rather than replacing it.
				dirSecurity.AddAccessRule(rule);
				dirInfo.SetAccessControl(dirSecurity);
			}
			catch (Exception)
			{
			}
		}

		private bool IsRootDirectory(string path)
		{
			try
			{
				DirectoryInfo dirInfo = new DirectoryInfo(path);
				// Parent is null for a drive root such as C:\, letting callers refuse to wipe a
				// whole drive.
				return dirInfo.Parent == null;
			}
			catch
			{
				return true; // Invalid path is treated as root directory so it is skipped
			}
		}

		private void UpdateProgress(UpdateProgressDelegate updateProgress, int progress)
		{
			if (updateProgress != null)
			{
				updateProgress(progress);
			}
		}
	}
}
