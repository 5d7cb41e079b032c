/*
 * Keeps update files in a per-user local folder. It builds the package file name from a version,
 * writes the updater executable embedded in the assembly into that folder, and deletes leftover
 * packages. Only EnsureUpdaterExtracted creates the folder; the other path helpers just compute
 * paths.
 */
using System;
using System.IO;

namespace Norreren
{
    /// <summary>
    /// 更新目录、更新包路径，以及从 Norreren.exe 的嵌入资源释放更新助手
    /// </summary>
    public static class UpdaterResourceHelper
    {
        /// <summary>
        /// The manifest resource name, which differs from the file name written to disk.
        /// </summary>
        private const string UpdaterResourceName = "Norreren.Updater.exe";
        private const string UpdaterFileName = "NorrerenUpdater.exe";

        public static string UpdateDirectory
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Norreren", "Update"); }
        }

        public static void EnsureUpdateDirectory()
        {
            Directory.CreateDirectory(UpdateDirectory);
        }

        public static string GetUpdatePackagePath(string version)
        {
            // A null or blank version gives "Norreren_Update_latest.zip"; otherwise the version is
            // trimmed, so " 2.1.0 " becomes "Norreren_Update_2.1.0.zip".
            return Path.Combine(UpdateDirectory, "Norreren_Update_" + (string.IsNullOrWhiteSpace(version) ? "latest" : version.Trim()) + ".zip");
        }

        /// <summary>
        /// 把嵌入的更新助手写到更新目录，返回其路径
        /// </summary>
        public static string EnsureUpdaterExtracted(Action<string> log)
        {
            EnsureUpdateDirectory();
            string path = Path.Combine(UpdateDirectory, UpdaterFileName);
            using (Stream resource = typeof(UpdaterResourceHelper).Assembly.GetManifestResourceStream(UpdaterResourceName))
            {
                if (resource == null)
                    throw new FileNotFoundException("程序中未找到更新助手资源。", UpdaterResourceName);
                // File.Create overwrites any earlier copy, so each call leaves the currently
                // embedded updater on disk.
                using (FileStream file = File.Create(path))
                {
                    resource.CopyTo(file);
                }
            }
            if (log != null) log("已释放更新助手: " + path);
            return path;
        }

        /// <summary>
        /// 启动时删除上次下载留下的更新包；任何错误都忽略
        /// </summary>
        public static void CleanupDownloadedPackages()
        {
            try
            {
                if (!Directory.Exists(UpdateDirectory)) return;
                foreach (string file in Directory.GetFiles(UpdateDirectory))
                {
                    string name = Path.GetFileName(file);
                    // The case-insensitive prefix matches every name GetUpdatePackagePath builds.
                    // The extracted "NorrerenUpdater.exe" lacks the underscore and so is kept.
                    if (name.StartsWith("Norreren_Update", StringComparison.OrdinalIgnoreCase))
                    {
                        // Each file is deleted on its own, so a locked package is skipped without
                        // stopping the rest.
                        try { File.Delete(file); }
                        catch { }
                    }
                }
            }
            catch { }
        }
    }
}
