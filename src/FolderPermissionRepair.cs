/*
 * Grants the current user and the built-in Administrators group inheritable full control on the
 * Autodesk folders that exist on this machine. RepairAllAutodeskDirectories builds a fixed list of
 * candidate paths, drops the absent ones, and passes each remaining folder to GrantFullControl. It
 * reports through the caller's log and progress callbacks. GrantFullControl reads the folder's
 * ACL, adds one Allow rule per identity, and writes the whole ACL back in one call.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Norreren.Utils
{
    /// <summary>
    /// Autodesk 文件夹权限修复：为当前用户和 Administrators 授予完全控制权限
    /// </summary>
    public static class FolderPermissionRepair
    {
        /// <summary>
        /// 修复所有已存在的 Autodesk 文件夹权限，逐个记录日志并报告进度。
        /// A folder whose permissions cannot be changed is logged and the next one is tried.
        /// </summary>
        public static void RepairAllAutodeskDirectories(Action<string> log, Action<int> progress)
        {
            string appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            var directories = new[]
            {
                @"C:\Program Files\Autodesk",
                @"C:\Program Files (x86)\Autodesk",
                @"C:\ProgramData\Autodesk",
                @"C:\Program Files\Common Files\Autodesk Shared",
                @"C:\Program Files (x86)\Common Files\Autodesk Shared",
                Path.Combine(appData, "Autodesk"),
                Path.Combine(localAppData, "Autodesk")
            }.Where(Directory.Exists).ToList();

            // With no folder found, progress is still set to 100, so the caller sees completion.
            if (directories.Count == 0)
            {
                log($"[{DateTime.Now:HH:mm:ss}] 未检测到 Autodesk 文件夹，无需修复");
                progress(100);
                return;
            }

            for (int i = 0; i < directories.Count; i++)
            {
                log($"[{DateTime.Now:HH:mm:ss}] 正在修复权限：{directories[i]}");
                try
                {
                    GrantFullControl(directories[i],
                        new NTAccount(Environment.UserDomainName, Environment.UserName),
                        new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null));
                    log($"[{DateTime.Now:HH:mm:ss}] 已授予当前用户和 Administrators 完全控制权限：{directories[i]}");
                }
                catch (Exception ex)
                {
                    log($"[{DateTime.Now:HH:mm:ss}] 权限修复失败：{directories[i]} - {ex.Message}");
                }
                // Progress is the integer percent of folders handled: 3 folders report 33, 66,
                // then 100, so the last step reaches 100.
                progress((i + 1) * 100 / directories.Count);
            }
        }

        /// <summary>
        /// 为指定账户授予文件夹完全控制权限（继承到子文件夹和文件）。失败时抛出异常。
        /// </summary>
        internal static void GrantFullControl(string path, params IdentityReference[] identities)
        {
            DirectorySecurity security = Directory.GetAccessControl(path);
            foreach (var identity in identities)
            {
                // ContainerInherit and ObjectInherit with PropagationFlags.None apply the rule to
                // the folder itself, its subfolders and its files.
                security.AddAccessRule(new FileSystemAccessRule(identity, FileSystemRights.FullControl,
                    InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                    PropagationFlags.None, AccessControlType.Allow));
            }
            // Nothing is written before this call, so a failure earlier leaves the folder's ACL
            // unchanged.
            Directory.SetAccessControl(path, security);
        }
    }
}
