using System;
using System.Collections.Generic;
using System.IO;

namespace Norreren
{
    /// <summary>
    /// 磁盘清理服务：扫描临时文件和 Autodesk 缓存、日志，并清理选中的项
    /// </summary>
    public class DiskCleanupService
    {
        /// <summary>单项清理结果回调</summary>
        public delegate void UpdateItemStatusDelegate(CleanupItem item, bool success, string message);

        /// <summary>
        /// Scans on the calling thread. Temporary folders and the installer folder give one item
        /// per file or folder directly inside them; the user's Autodesk folders give one item per
        /// log or cache folder found in them. Items of size 0 and locations that are missing or
        /// cannot be read are left out. Every item starts selected.
        /// </summary>
        public List<CleanupItem> ScanCleanupItems(UpdateProgressDelegate updateProgress)
        {
            var items = new List<CleanupItem>();
            updateProgress?.Invoke(0);

            // 临时文件：用户临时目录和 Windows\Temp（Mono 下没有 Windows 目录）
            AddFolderEntries(items, "临时文件", Path.GetTempPath());
            string windowsPath = Environment.GetFolderPath(Environment.SpecialFolder.Windows);
            if (!string.IsNullOrEmpty(windowsPath))
                AddFolderEntries(items, "临时文件", Path.Combine(windowsPath, "Temp"));
            updateProgress?.Invoke(40);

            // Autodesk 安装程序默认解压和网络安装下载到 C:\Autodesk
            AddFolderEntries(items, "Autodesk安装及下载缓存", @"C:\Autodesk");
            updateProgress?.Invoke(60);

            // 用户目录下 Autodesk 的日志和缓存文件夹
            foreach (var folder in new[] { Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolder.ApplicationData })
            {
                string autodeskPath = Path.Combine(Environment.GetFolderPath(folder), "Autodesk");
                var found = new List<string>();
                FindLogAndCacheFolders(autodeskPath, found);
                foreach (string path in found)
                    AddItem(items, "Autodesk日志及缓存", autodeskPath, path);
            }
            updateProgress?.Invoke(100);
            return items;
        }

        /// <summary>
        /// Deletes each item's file or folder in list order and reports every item. An item
        /// counts as cleaned only when its path no longer exists afterwards; a folder that is
        /// partly deleted is reported as failed. Progress goes up after each item.
        /// </summary>
        public void CleanSelectedItems(List<CleanupItem> items, UpdateProgressDelegate updateProgress, UpdateItemStatusDelegate updateItemStatus)
        {
            for (int i = 0; i < items.Count; i++)
            {
                CleanupItem item = items[i];
                if (Directory.Exists(item.Path))
                    DeleteDirectory(item.Path);
                else
                    DeleteFile(item.Path);

                bool success = !Directory.Exists(item.Path) && !File.Exists(item.Path);
                updateItemStatus?.Invoke(item, success, success ? "已清理" : "清理失败，文件可能正在使用");
                updateProgress?.Invoke((i + 1) * 100 / items.Count);
            }
        }

        private static void AddFolderEntries(List<CleanupItem> items, string category, string folder)
        {
            if (!Directory.Exists(folder)) return;

            try
            {
                foreach (string path in Directory.GetFileSystemEntries(folder))
                {
                    try
                    {
                        AddItem(items, category, folder, path);
                    }
                    catch (Exception)
                    {
                        // 扫描期间被删除或无法读取的项跳过
                    }
                }
            }
            catch (Exception)
            {
                // 无权访问的位置跳过
            }
        }

        private static void AddItem(List<CleanupItem> items, string category, string basePath, string path)
        {
            long size = File.Exists(path) ? new FileInfo(path).Length : GetDirectorySize(new DirectoryInfo(path));
            if (size == 0) return;

            items.Add(new CleanupItem
            {
                Name = path.Substring(basePath.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar),
                Category = category,
                Path = path,
                Size = size,
                IsSelected = true
            });
        }

        /// <summary>
        /// Folders named Log or Logs, or whose name ends in Cache, are collected without looking
        /// inside them; other folders are searched further. Links are not followed.
        /// </summary>
        private static void FindLogAndCacheFolders(string folder, List<string> found)
        {
            if (!Directory.Exists(folder)) return;

            try
            {
                foreach (var dir in new DirectoryInfo(folder).GetDirectories())
                {
                    if ((dir.Attributes & FileAttributes.ReparsePoint) != 0) continue;

                    if (dir.Name.Equals("Log", StringComparison.OrdinalIgnoreCase) ||
                        dir.Name.Equals("Logs", StringComparison.OrdinalIgnoreCase) ||
                        dir.Name.EndsWith("Cache", StringComparison.OrdinalIgnoreCase))
                        found.Add(dir.FullName);
                    else
                        FindLogAndCacheFolders(dir.FullName, found);
                }
            }
            catch (Exception)
            {
                // 无权访问的文件夹跳过
            }
        }

        /// <summary>
        /// Sums every file below the folder. Subfolders that cannot be read count as 0, and links
        /// are not followed.
        /// </summary>
        private static long GetDirectorySize(DirectoryInfo dir)
        {
            long size = 0;
            try
            {
                foreach (var file in dir.GetFiles())
                    size += file.Length;
                foreach (var subDir in dir.GetDirectories())
                {
                    if ((subDir.Attributes & FileAttributes.ReparsePoint) == 0)
                        size += GetDirectorySize(subDir);
                }
            }
            catch (Exception)
            {
                // 无权访问的文件夹按 0 计
            }
            return size;
        }
    }
}
