/*
 * Downloads a font ZIP, unpacks it into a temporary folder and copies its top-level .shx and .ttf
 * files into the font folder of each chosen AutoCAD version, reporting every outcome as a
 * user-facing string rather than throwing. InstallCadFonts drives the flow: DownloadFontZip tries
 * a primary and then a fallback URL and checks each result with ValidateDownloadedFile,
 * ExtractZipFile unpacks through the Windows Shell COM object and polls until the file count
 * settles, and InstallFontsToVersion finds each install directory in the registry. Per-version
 * results are told apart only by whether the returned text starts with the success prefix.
 * Temporary files are removed in a finally block whatever the outcome.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using System.Threading;
using Microsoft.Win32;

namespace Norreren
{
    /// <summary>
    /// CAD 字体安装服务
    /// 负责将常用 CAD 字体包安装到选定的 AutoCAD 版本目录中
    /// </summary>
    public class CadFontInstallService
    {
        /// <summary>
        /// 安装字体到选定的 CAD 版本
        /// </summary>
        public string InstallCadFonts(List<ErrorRepairService.CadVersionInfo> selectedVersions)
        {
            // Any exception below, including download and extraction failures rethrown by the
            // helpers, reaches the outer catch and is returned as text.
            try
            {
                var service = new ErrorRepairService();
                var allVersions = service.GetInstalledCadVersions();
                // Installed versions are queried even when the caller passes a list, so a machine
                // with none stops here regardless of the selection.
                if (allVersions == null || allVersions.Count == 0)
                {
                    return "未检测到已安装的 AutoCAD 版本，请先安装 AutoCAD！";
                }

                // 如果没有指定版本，则默认对全部已安装版本安装字体
                var targetVersions = selectedVersions != null && selectedVersions.Count > 0
                    ? selectedVersions
                    : allVersions;

                // 创建临时目录
                string zipPath = Path.Combine(Path.GetTempPath(), "CadFonts_" + DateTime.Now.Ticks + ".zip");
                // Each name reads DateTime.Now.Ticks separately, so the folder name need not match
                // the zip name; each path is only ever used through its own variable.
                string tempFolder = Path.Combine(Path.GetTempPath(), "CadFonts_" + DateTime.Now.Ticks);

                // The inner try/finally removes the temp zip and folder on success, on early
                // return and on exception alike, before the outer catch formats any error.
                try
                {
                    // 下载字体包 ZIP
                    DownloadFontZip(zipPath);

                    // 解压字体包
                    Directory.CreateDirectory(tempFolder);
                    ExtractZipFile(zipPath, tempFolder);

                    // 获取所有字体文件（*.shx, *.ttf）
                    var fontFiles = Directory.GetFiles(tempFolder, "*.shx", SearchOption.TopDirectoryOnly)
                                             .Concat(Directory.GetFiles(tempFolder, "*.ttf", SearchOption.TopDirectoryOnly))
                                             .ToArray();
                    // Only the top level of the extracted folder is searched, so fonts stored in
                    // subfolders of the archive are not found and do not count here.
                    if (fontFiles.Length == 0)
                    {
                        return "字体包中未找到任何字体文件，请联系软件作者检查服务器配置！";
                    }

                    // 逐个 CAD 版本安装字体，收集结果
                    var successVersions = new List<string>();
                    var failedVersions = new List<string>();

                    // Versions are processed oldest first, and a failure in one is recorded
                    // without stopping the rest.
                    foreach (var versionInfo in targetVersions.OrderBy(v => v.Year))
                    {
                        string result = InstallFontsToVersion(versionInfo, fontFiles);
                        // InstallFontsToVersion reports success only through text starting with
                        // 成功; any other message, including caught exceptions, is filed as a
                        // failure together with its text.
                        if (result.StartsWith("成功"))
                        {
                            successVersions.Add("CAD" + versionInfo.Year.ToString());
                        }
                        else
                        {
                            failedVersions.Add("CAD" + versionInfo.Year.ToString() + "： " + result);
                        }
                    }

                    if (successVersions.Count == 0 && failedVersions.Count == 0)
                    {
                        return "未对任何 CAD 版本执行字体安装操作。";
                    }

                    string summary = "";
                    if (successVersions.Count > 0)
                    {
                        // The file count is the number of font files in the package, not a total
                        // across versions. Example: two versions succeeding with a 30-file package
                        // give one line naming both versions and a count of 30.
                        summary += "字体安装成功！\n\n成功版本：" + string.Join("、", successVersions) +
                                   "\n\n共安装 " + fontFiles.Length + " 个字体文件。";
                    }
                    if (failedVersions.Count > 0)
                    {
                        if (!string.IsNullOrEmpty(summary))
                        {
                            summary += "\n\n";
                        }
                        summary += "以下版本安装过程中遇到问题（不影响其它版本）：\n" + string.Join("\n", failedVersions);
                    }

                    return summary;
                }
                finally
                {
                    // 清理临时文件
                    try
                    {
                        // Cleanup errors are swallowed so they cannot replace the summary being
                        // returned or the exception already in flight.
                        if (File.Exists(zipPath))
                        {
                            File.Delete(zipPath);
                        }
                        if (Directory.Exists(tempFolder))
                        {
                            Directory.Delete(tempFolder, true);
                        }
                    }
                    catch
                    {
                        // 忽略清理错误
                    }
                }
            }
            catch (Exception ex)
            {
                return "安装字体时发生错误：" + ex.Message;
            }
        }

        /// <summary>
        /// 从服务器下载字体 zip 压缩包
        /// </summary>
        private void DownloadFontZip(string localPath)
        {
            // Both URLs come from UpdateService; the fallback is tried only when the primary
            // download throws or fails validation.
            string primaryUrl = UpdateService.GetFontDownloadPrimaryUrl();
            string fallbackUrl = UpdateService.GetFontDownloadFallbackUrl();

            // 尝试从主服务器下载
            Exception primaryException = null;
            try
            {
                using (var client = new WebClient())
                {
                    client.DownloadFile(primaryUrl, localPath);
                }

                // 验证下载的文件是否有效
                if (!ValidateDownloadedFile(localPath))
                {
                    // Throwing here sends an invalid file into the same catch as a network error,
                    // so both lead to deleting the file and trying the fallback.
                    throw new Exception("下载的文件无效，可能不是有效的ZIP文件");
                }
            }
            catch (Exception ex)
            {
                primaryException = ex;
                // 主服务器失败，清理可能存在的无效文件
                try
                {
                    if (File.Exists(localPath))
                    {
                        // The partial or rejected file is removed so the fallback download writes
                        // to a fresh path.
                        File.Delete(localPath);
                    }
                }
                catch { }
            }

            // 如果主服务器失败，尝试备用服务器
            if (primaryException != null)
            {
                try
                {
                    using (var client = new WebClient())
                    {
                        // TLS settings are applied only for an https fallback URL; the primary
                        // download runs with whatever protocol settings are already in effect.
                        if (fallbackUrl.StartsWith("https://"))
                        {
                            // 使用安全协议
                            LoginService.SetTlsProtocol();
                        }

                        client.DownloadFile(fallbackUrl, localPath);
                    }

                    // 验证下载的文件是否有效
                    if (!ValidateDownloadedFile(localPath))
                    {
                        throw new Exception("下载的文件无效，可能不是有效的ZIP文件");
                    }
                }
                catch (Exception fallbackEx)
                {
                    // 清理可能存在的无效文件
                    try
                    {
                        if (File.Exists(localPath))
                        {
                            File.Delete(localPath);
                        }
                    }
                    catch { }
                    
                    // The message shown to the user carries the fallback error's text; this
                    // exception propagates to InstallCadFonts, whose catch turns it into the
                    // returned message.
                    throw new Exception("下载字体包失败：无法连接到字体服务器。\n\n" +
                                        "可能原因：网络不稳定、服务器暂时不可用或安全软件拦截。\n\n" +
                                        "技术信息：" + fallbackEx.Message);
                }
            }
        }

        /// <summary>
        /// 验证下载的文件是否为有效的ZIP文件
        /// </summary>
        private bool ValidateDownloadedFile(string filePath)
        {
            if (!File.Exists(filePath))
            {
                return false;
            }

            // 检查文件大小（至少应该有几十KB）
            var fileInfo = new System.IO.FileInfo(filePath);
            // 100 * 1024 = 102400 bytes; a smaller file is rejected before its header is even
            // opened.
            if (fileInfo.Length < 100 * 1024) // 至少100KB
            {
                return false;
            }

            // 简单检查ZIP文件头（ZIP文件的魔数是 "PK\x03\x04" 或 "PK\x05\x06"）
            try
            {
                using (var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    byte[] header = new byte[2];
                    // Read may return fewer bytes than asked for; a short read is treated as an
                    // invalid file rather than checking a header that was not filled.
                    if (fs.Read(header, 0, 2) != 2)
                    {
                        return false;
                    }
                    
                    // ZIP文件头应该是 "PK"
                    if (header[0] != 0x50 || header[1] != 0x4B)
                    {
                        return false;
                    }
                }
            }
            catch (Exception)
            {
                // Any error while opening or reading the file counts as invalid instead of
                // propagating to the caller.
                return false;
            }

            return true;
        }



        /// <summary>
        /// 解压 ZIP 文件到指定目录
        /// </summary>
        private void ExtractZipFile(string zipPath, string extractDir)
        {
            // Inputs are checked and the target directory is ensured before delegating, so the
            // shell step receives an existing zip and an existing folder.
            if (!File.Exists(zipPath))
            {
                throw new FileNotFoundException("未找到 ZIP 文件：" + zipPath);
            }

            // 确保目标目录存在
            if (!Directory.Exists(extractDir))
            {
                Directory.CreateDirectory(extractDir);
            }

            // 使用 Shell.Application 组件作为唯一可靠的解压方案（兼容性最好）
            ExtractZipFileUsingShell(zipPath, extractDir);
        }

        /// <summary>
        /// 使用 Shell.Application COM 组件解压文件（同步方式）
        /// </summary>
        private void ExtractZipFileUsingShell(string zipPath, string extractDir)
        {
            // Declared outside the try so the finally block can release whichever COM objects were
            // created before a failure.
            dynamic shellApp = null;
            dynamic sourceFolder = null;
            dynamic targetFolder = null;
            
            try
            {
                // Resolving the class by ProgID at run time needs no compile-time COM reference; a
                // null type means the class is not registered on this system.
                Type shellType = Type.GetTypeFromProgID("Shell.Application");
                if (shellType == null)
                {
                    throw new InvalidOperationException("当前系统不支持 Shell.Application 组件，无法解压字体包。");
                }

                shellApp = Activator.CreateInstance(shellType);

                // 获取源压缩包
                sourceFolder = shellApp.NameSpace(zipPath);
                // NameSpace returns null when the path cannot be opened as a shell folder, which
                // here covers a zip the shell cannot read.
                if (sourceFolder == null)
                {
                    throw new InvalidOperationException("无法打开字体压缩包，请检查文件是否损坏或路径是否正确。");
                }

                // 获取目标目录
                targetFolder = shellApp.NameSpace(extractDir);
                if (targetFolder == null)
                {
                    throw new InvalidOperationException("无法创建解压目标目录：" + extractDir);
                }

                // 检查ZIP文件是否有内容
                var items = sourceFolder.Items();
                // Count comes back as a dynamic value, so it is cast to int before the comparison.
                if ((int)items.Count == 0)
                {
                    throw new InvalidOperationException("ZIP文件中没有找到任何文件，可能文件已损坏。");
                }

                // CopyHere 解压文件
                // 20 = 静默模式，不显示对话框
                const int flags = 0x14; // 16 + 4 = SILENT + NO_CONFIRMATION
                // CopyHere can return before the copy has finished, which is why the loop below
                // polls the directory instead of continuing at once.
                targetFolder.CopyHere(items, flags);

                // 等待解压完成
                const int maxWaitTime = 60000; // 最多等60秒（小文件也有可能因为系统繁忙导致解压慢）
                const int checkInterval = 500; // 每0.5秒检查一次
                int elapsed = 0;
                int lastFileCount = 0;
                int stableCount = 0;
                
                // Polling stops when the recursive file count is non-zero and unchanged for three
                // checks in a row, or after 60 seconds. Example: counts 0, 12, 30, 30, 30, 30 stop
                // at the sixth check, 3 seconds in; a count that stays at 0 runs the full 60
                // seconds.
                while (elapsed < maxWaitTime)
                {
                    Thread.Sleep(checkInterval);
                    elapsed += checkInterval;
                    
                    // 检查解压后的文件数量
                    int currentFileCount = Directory.GetFiles(extractDir, "*.*", SearchOption.AllDirectories).Length;
                    
                    if (currentFileCount == lastFileCount && currentFileCount > 0)
                    {
                        stableCount++;
                        // 文件数量连续3次0.5秒无变化，认为解压完成
                        if (stableCount >= 3)
                        {
                            break;
                        }
                    }
                    else
                    {
                        stableCount = 0;
                        lastFileCount = currentFileCount;
                    }
                }

                // 验证解压结果
                var extractedFiles = Directory.GetFiles(extractDir, "*.*", SearchOption.AllDirectories);
                // Reaching the time limit does not throw by itself; only a folder that is still
                // empty afterwards is treated as an error.
                if (extractedFiles.Length == 0)
                {
                    throw new InvalidOperationException("解压后未找到任何文件，可能ZIP文件已损坏或解压失败。");
                }

                // 解压成功
            }
            catch (System.Reflection.TargetInvocationException tie)
            {
                // Activator.CreateInstance wraps constructor failures in
                // TargetInvocationException, so the inner exception's message is used when there
                // is one.
                var inner = tie.InnerException ?? tie;
                throw new Exception("解压 ZIP 文件失败：" + inner.Message, inner);
            }
            catch (Exception ex)
            {
                // Every other failure, including the InvalidOperationExceptions above, is
                // rewrapped with the same prefix and kept as the inner exception.
                throw new Exception("解压 ZIP 文件失败：" + ex.Message, ex);
            }
            finally
            {
                // 彻底释放COM对象，避免CLIENT_E_CANTOPENFILE错误
                try
                {
                    // Each object is released only if it was created, so a failure partway through
                    // still frees the ones obtained before it.
                    if (sourceFolder != null)
                    {
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(sourceFolder);
                    }
                    if (targetFolder != null)
                    {
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(targetFolder);
                    }
                    if (shellApp != null)
                    {
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(shellApp);
                    }
                }
                catch
                {
                    // 忽略COM释放错误
                }
            }
        }

        /// <summary>
        /// 将字体文件智能安装到指定的 CAD 版本目录
        /// 1. 首先读取注册表获取真实安装路径
        /// 2. 复制到 CAD 安装目录下的 Fonts 文件夹
        /// 3. 备用：CAD 安装目录下的 Support\Fonts 文件夹
        /// </summary>
        private string InstallFontsToVersion(
            ErrorRepairService.CadVersionInfo versionInfo,
            string[] fontFiles)
        {
            try
            {
                // 1. 尝试从注册表获取CAD安装路径
                string productKeyPath = @"SOFTWARE\Autodesk\AutoCAD\" + versionInfo.RegistryVersion + "\\" + versionInfo.ProductId;
                // Looked up under HKLM at SOFTWARE\Autodesk\AutoCAD, then RegistryVersion, then
                // ProductId; the AcadLocation value there holds the install directory.
                string acadLocation = null;

                // The 64-bit view is read first; a missing key leaves productKey null and
                // acadLocation unset, so the 32-bit view is tried next.
                using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                using (RegistryKey productKey = baseKey.OpenSubKey(productKeyPath))
                {
                    if (productKey != null)
                    {
                        acadLocation = productKey.GetValue("AcadLocation") as string;
                    }
                }

                // 2. 如果64位注册表读取失败，尝试32位视图
                if (string.IsNullOrEmpty(acadLocation))
                {
                    // The 32-bit view is consulted when the 64-bit view has no key, no
                    // AcadLocation value, or an empty one.
                    using (RegistryKey baseKeyX86 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                    using (RegistryKey productKey32 = baseKeyX86.OpenSubKey(productKeyPath))
                    {
                        if (productKey32 != null)
                        {
                            acadLocation = productKey32.GetValue("AcadLocation") as string;
                        }
                    }
                }

                // 3. 如果找到CAD安装路径，复制到 Fonts 文件夹
                if (!string.IsNullOrEmpty(acadLocation))
                {
                    // Fonts under the install directory is preferred; Support\Fonts is used, and
                    // created if needed, only when Fonts does not exist.
                    string cadFontPath = Path.Combine(acadLocation, "Fonts");
                    
                    // 确保目标目录存在
                    if (!Directory.Exists(cadFontPath))
                    {
                        // 如果没有Fonts目录，放到Support/Fonts目录，必要时创建
                        string altPath = Path.Combine(acadLocation, "Support", "Fonts");
                        if (!Directory.Exists(altPath))
                        {
                            Directory.CreateDirectory(altPath);
                        }
                        cadFontPath = altPath;
                    }

                    int installed = 0;
                    // All files go into one folder, so a package file replaces any existing font
                    // with the same name.
                    foreach (var fontFile in fontFiles)
                    {
                        string fileName = Path.GetFileName(fontFile);
                        if (!string.IsNullOrEmpty(fileName))
                        {
                            string targetPath = Path.Combine(cadFontPath, fileName);
                            // 如果已存在则先删除
                            if (File.Exists(targetPath))
                            {
                                // An existing target is deleted before a copy that would overwrite
                                // anyway; a file that cannot be deleted or overwritten throws, and
                                // the catch turns that into a failure message for this version
                                // only.
                                File.Delete(targetPath);
                            }
                            File.Copy(fontFile, targetPath, true);
                            installed++;
                        }
                    }

                    if (installed <= 0)
                    {
                        return "未成功复制任何字体文件。";
                    }

                    // The 成功 prefix is what InstallCadFonts checks to count this version as
                    // installed.
                    return "成功安装 " + installed + " 个字体文件。";
                }

                // 4. 如果没有找到CAD安装路径
                return "未找到产品注册表项：" + versionInfo.ProductId + "（已检查64位和32位注册表）";
            }
            catch (Exception ex)
            {
                // Exceptions become a message without the success prefix, so the caller records
                // this version as failed and continues with the next one.
                return "安装失败：" + ex.Message;
            }
        }
    }
}
