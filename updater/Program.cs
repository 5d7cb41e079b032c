/*
 * Parses flag/value pairs, waits for the given process, unpacks the zip over the target's folder
 * and starts the target again. It prints each step to the console and returns 0 on success, or 1
 * on missing arguments or any exception.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;

namespace Norreren.Updater
{
    /// <summary>
    /// 更新助手：由 UpdateService.InstallUpdate 以
    /// --target "主程序exe" --source "更新包zip" --pid 主程序PID 启动。
    /// 等待主程序退出，把更新包解压覆盖到主程序所在目录，再重新启动主程序。
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            string target = null, source = null;
            int pid = 0;
            // Reads the arguments two at a time as flag and value. An unknown flag is skipped
            // together with its value, a trailing flag without a value is ignored, and a
            // non-numeric --pid leaves pid at 0.
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--target") target = args[i + 1];
                else if (args[i] == "--source") source = args[i + 1];
                else if (args[i] == "--pid") int.TryParse(args[i + 1], out pid);
            }

            // pid is optional; only target and source are required.
            if (string.IsNullOrEmpty(target) || string.IsNullOrEmpty(source))
            {
                Console.WriteLine("用法: NorrerenUpdater --target \"主程序exe\" --source \"更新包zip\" --pid 主程序PID");
                return 1;
            }

            try
            {
                Console.WriteLine("等待主程序退出...");
                // Extraction waits until this returns, so files are not replaced while the old
                // process may still hold them open.
                WaitForExit(pid);

                Console.WriteLine("正在解压更新包: " + source);
                // GetFullPath makes a bare file name resolve against the working directory before
                // its folder is taken.
                ExtractOver(source, Path.GetDirectoryName(Path.GetFullPath(target)));

                Console.WriteLine("更新完成，正在重新启动: " + target);
                // Starts the target through the shell with its own folder as the working
                // directory.
                Process.Start(new ProcessStartInfo(target)
                {
                    UseShellExecute = true,
                    WorkingDirectory = Path.GetDirectoryName(Path.GetFullPath(target))
                });
                return 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine("更新失败：" + ex.Message);
                return 1;
            }
        }

        /// <summary>
        /// Waits at most 60 seconds and then carries on regardless. GetProcessById throws
        /// ArgumentException when no process has the id, which is treated as already exited.
        /// </summary>
        private static void WaitForExit(int pid)
        {
            try
            {
                using (Process process = Process.GetProcessById(pid))
                {
                    process.WaitForExit(60000);
                }
            }
            catch (ArgumentException)
            {
                // 进程已经退出
            }
        }

        private static void ExtractOver(string zipPath, string targetDir)
        {
            using (ZipArchive archive = ZipFile.OpenRead(zipPath))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    string path = Path.Combine(targetDir, entry.FullName);
                    // An empty Name marks a directory entry, whose FullName ends in a slash, and
                    // such an entry only needs creating.
                    if (string.IsNullOrEmpty(entry.Name))
                    {
                        Directory.CreateDirectory(path);
                        continue;
                    }

                    // Parent folders are created even when the zip has no directory entries for
                    // them. ExtractToFile with true overwrites existing files, and files not in
                    // the package are left untouched.
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    entry.ExtractToFile(path, true);
                    Console.WriteLine("已更新: " + entry.FullName);
                }
            }
        }
    }
}
