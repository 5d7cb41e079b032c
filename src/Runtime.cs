/*
 * Scans a Windows machine for Autodesk leftovers: registry keys, folders, services, running
 * processes, uninstall entries, install folders and shortcuts. DetectEnvironment runs five checks
 * one after another on the calling thread and returns pass/fail DetectionResult records.
 * DetectResidues runs seven detailed scans as parallel tasks and turns their strings into
 * ResidueItem records, each tagged with a DeleteAction for a later cleanup step. Registry and
 * folder-name matching goes through ContainsAutodeskKeyword, which applies the IsExcludedProduct
 * list first. Service, process, uninstall-entry and shortcut checks use their own fixed
 * substrings.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using System.Management;

namespace Norreren
{
    /// <summary>
    /// Autodesk产品残留检测运行时
    /// 用于检测Autodesk产品卸载后可能残留的注册表项、文件、服务和进程
    /// </summary>
    public class Runtime
    {
        /// <summary>
        /// 检测结果类
        /// </summary>
        public class DetectionResult
        {
            /// <summary>
            /// The summary methods set one fixed label per check, and use the same label on found,
            /// normal and failed results, so a caller can group results by it.
            /// </summary>
            public string ItemName { get; set; }        // 检测项名称
            /// <summary>
            /// The summary methods set this to one of the literals '正常', '发现残留' or '检测失败', meaning
            /// nothing found, something found, or the check threw.
            /// </summary>
            public string Status { get; set; }           // 检测状态：正常/发现残留/检测失败
            public string Details { get; set; }          // 详细信息
            /// <summary>
            /// False both when residue was found and when a check failed, so DetectEnvironment's
            /// closing count of non-passed items mixes the two cases.
            /// </summary>
            public bool IsPassed { get; set; }            // 是否通过（true表示无残留，false表示发现残留）
            /// <summary>
            /// Set on found and failed results and left null on passing ones.
            /// </summary>
            public string Recommendation { get; set; }   // 建议操作
        }

        /// <summary>
        /// 残留项信息类
        /// </summary>
        public class ResidueItem
        {
            /// <summary>
            /// DetectResidues fills this with a fixed label for each scan. Shortcut and start-menu
            /// items instead carry the label that DetectDesktopAndStartMenuResiduesDetailed gave
            /// them.
            /// </summary>
            public string Type { get; set; }            // 残留类型：注册表/文件/目录/服务/进程/卸载信息/安装目录/桌面/开始菜单
            /// <summary>
            /// The display form of the item: a registry key path without its hive prefix, a service
            /// display name, 'name (PID: n)' for a process, an uninstall DisplayName, or a file
            /// system path.
            /// </summary>
            public string Path { get; set; }            // 残留路径
            /// <summary>
            /// Holds the unparsed string that a detailed scan returned; for install folders it
            /// holds the path followed by its registry source.
            /// </summary>
            public string Details { get; set; }         // 详细信息
            /// <summary>
            /// DetectResidues writes these forms: 'FILE|&lt;path&gt;' for folders, install folders
            /// and shortcuts; 'SERVICE|&lt;service name&gt;'; 'PROCESS|&lt;pid&gt;'; and
            /// 'REGISTRY|&lt;hive&gt;|&lt;key path&gt;' and 'UNINSTALL|&lt;hive&gt;|&lt;key path&gt;'
            /// for registry and uninstall entries, the hive being the RegistryHive name.
            /// </summary>
            public string DeleteAction { get; set; }     // 删除操作标识（用于一键清理）
            /// <summary>
            /// Set only by the install-folder task in DetectResidues, as a copy of
            /// InstallDirectoryInfo.SourceRegistry; null on every other item.
            /// </summary>
            public string SourceRegistry { get; set; }   // 来源注册表（仅安装目录类型使用）
        }

        /// <summary>
        /// 安装目录信息类（用于返回目录和来源）
        /// </summary>
        private class InstallDirectoryInfo
        {
            /// <summary>
            /// Stored with trailing '\' and '/' removed; this trimmed form is also the key in the
            /// scan's case-insensitive uniquePaths set.
            /// </summary>
            public string Path { get; set; }             // 目录路径
            /// <summary>
            /// Either 'HKEY_LOCAL_MACHINE\&lt;key path&gt;' or 'HKEY_CURRENT_USER\&lt;key path&gt;'
            /// (other hives use the enum name), sometimes followed by a value name in parentheses
            /// such as ' (Path)'.
            /// </summary>
            public string SourceRegistry { get; set; }    // 来源注册表路径
        }

        /// <summary>
        /// 桌面和开始菜单项信息类（用于返回路径和类型）
        /// </summary>
        private class DesktopStartMenuItem
        {
            /// <summary>
            /// Holds the literal label copied into ResidueItem.Type: '桌面' for desktop shortcuts and
            /// '开始菜单' for start menu folders.
            /// </summary>
            public string Type { get; set; }             // 类型：桌面或开始菜单
            /// <summary>
            /// A .lnk file path or a folder path, as returned by Directory.GetFiles or
            /// GetDirectories or built with Path.Combine.
            /// </summary>
            public string Path { get; set; }             // 路径
        }

        /// <summary>
        /// 检测Autodesk产品残留（执行所有检测）
        /// </summary>
        public List<DetectionResult> DetectEnvironment(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage)
        {
            // Runs the five summary checks in a fixed order and reports progress 0, 20, 50, 70, 90
            // and 100 as the stages finish; in its normal paths each check appends one
            // DetectionResult, so a clean run yields five. The Thread.Sleep calls add 1.6 s (200 +
            // 4×300 + 200 ms) on the calling thread. Both delegates are invoked on that same
            // thread, and either may be null.
            List<DetectionResult> results = new List<DetectionResult>();

            // If a delegate or a check throws past its own handling, the remaining stages are
            // skipped. The error is logged, the results gathered so far are returned, and progress
            // stays at the last value reported.
            try
            {
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] ===== 开始检测Autodesk产品残留 =====");
                updateProgress?.Invoke(0);
                Thread.Sleep(200);

                // 1. 检测注册表残留
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 正在检测注册表残留...");
                results.AddRange(DetectRegistryResidues(logMessage));
                updateProgress?.Invoke(20);
                Thread.Sleep(300);

                // 2. 检测文件系统残留
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 正在检测文件系统残留...");
                results.AddRange(DetectFileSystemResidues(logMessage));
                updateProgress?.Invoke(50);
                Thread.Sleep(300);

                // 3. 检测服务残留
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 正在检测服务残留...");
                results.AddRange(DetectServiceResidues(logMessage));
                updateProgress?.Invoke(70);
                Thread.Sleep(300);

                // 4. 检测进程残留
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 正在检测进程残留...");
                results.AddRange(DetectProcessResidues(logMessage));
                updateProgress?.Invoke(90);
                Thread.Sleep(300);

                // 5. 检测卸载信息残留
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 正在检测卸载信息残留...");
                results.AddRange(DetectUninstallResidues(logMessage));
                updateProgress?.Invoke(100);
                Thread.Sleep(200);

                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] ===== Autodesk产品残留检测完成 =====");
                // Non-passed results include failed checks as well as found residue. Example:
                // registry found, services failed and three normal gives '2/5'.
                int residueCount = results.Count(r => !r.IsPassed);
                int totalItems = results.Count;
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 检测完成：发现 {residueCount}/{totalItems} 项残留");
            }
            catch (Exception ex)
            {
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 检测过程中发生错误：{ex.Message}");
            }

            return results;
        }

        /// <summary>
        /// 检测注册表残留（返回详细的残留项列表）
        /// </summary>
        private List<string> DetectRegistryResiduesDetailed(LogMessageDelegate logMessage)
        {
            // Collects entries of the form '<RegistryHive name>|<key path>', for example
            // 'CurrentUser|SOFTWARE\Autodesk\Maya'. It runs SearchRegistry, SearchUninstallKeys,
            // SearchInstallerProducts and SearchInstallerUserDataProducts over a fixed list of
            // HKLM and HKCU locations, and every call appends to this one list. Each of those
            // methods opens the 64-bit registry view and swallows its own errors, so a missing or
            // unreadable key adds nothing. DetectResidues' registry task splits these strings on
            // '|'.
            List<string> detectedKeys = new List<string>();

            try
            {
                // 检测常见的Autodesk注册表路径（HKLM和HKCU）
                string[] commonPaths = new string[]
                {
                    @"SOFTWARE\Autodesk",
                    @"SOFTWARE\WOW6432Node\Autodesk",
                    // 卸载信息相关路径（使用通用关键词检测）
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData",
                    @"SOFTWARE\Classes\Installer\Features",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall",
                };

                // 使用通用关键词检测函数
                int checkedPaths = 0;
                // Each base path is searched under HKLM only, two levels deep. The progress line
                // is logged after paths 1 to 4 of 5 but not after the last, because checkedPaths <
                // commonPaths.Length fails once checkedPaths reaches 5. These progress lines carry
                // no timestamp, unlike the summary line.
                foreach (string basePath in commonPaths)
                {
                    // 检测HKLM
                    SearchRegistry(RegistryHive.LocalMachine, basePath, detectedKeys, 2);
                    checkedPaths++;
                    // 每检测一个路径就更新一次
                    if (logMessage != null && checkedPaths < commonPaths.Length)
                    {
                        logMessage.Invoke($"检测注册表路径 {checkedPaths}/{commonPaths.Length}...");
                    }
                }

                // 检测HKCU
                SearchRegistry(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk", detectedKeys, 2);

                // 卸载键（通用搜索，不依赖固定ProductCode）
                SearchUninstallKeys(RegistryHive.LocalMachine, detectedKeys);
                // OpenBaseKey with Registry64 does not redirect to the 32-bit view, so 32-bit
                // uninstall entries are reached by naming the WOW6432Node path explicitly. Without
                // this call they would not be examined.
                SearchUninstallKeys(RegistryHive.LocalMachine, detectedKeys, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall");

                // Installer Products注册表项（通过ProductName和SourceList识别）
                SearchInstallerProducts(RegistryHive.LocalMachine, detectedKeys);
                // For HKCU the path SOFTWARE\Microsoft\Installer\Products is passed explicitly;
                // without it the method would look under its default,
                // SOFTWARE\Classes\Installer\Products.
                SearchInstallerProducts(RegistryHive.CurrentUser, detectedKeys, @"SOFTWARE\Microsoft\Installer\Products");

                // Features注册表项（通过Feature名称识别）
                SearchRegistry(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features", detectedKeys, 2);

                // 还需要检测HKCU的卸载键（通用搜索）
                SearchUninstallKeys(RegistryHive.CurrentUser, detectedKeys);

                // 尝试检测WOW6432Node下的Installer Products项
                SearchInstallerProducts(RegistryHive.LocalMachine, detectedKeys, @"SOFTWARE\WOW6432Node\Classes\Installer\Products");
                SearchRegistry(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Classes\Installer\Features", detectedKeys, 2);

                // 检测HKCU下的Classes\Installer\Products和Features
                SearchInstallerProducts(RegistryHive.CurrentUser, detectedKeys, @"SOFTWARE\Classes\Installer\Products");
                SearchRegistry(RegistryHive.CurrentUser, @"SOFTWARE\Classes\Installer\Features", detectedKeys, 2);

                // 额外检测 HKLM 下的 UserData 路径（某些系统可能在此）
                SearchRegistry(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Installer\UserData", detectedKeys, 2);

                // 检测 HKLM 下的 UserData 下的产品键（通过目录结构）
                SearchInstallerUserDataProducts(RegistryHive.LocalMachine, detectedKeys);

                // 去重
                detectedKeys = detectedKeys.Distinct().ToList();

                // The logged count is taken after Distinct, which compares ordinally and
                // case-sensitively, so two entries that differ only in letter case both count.
                // Before that step, the Search methods already skip exact duplicates with
                // Contains.
                if (detectedKeys.Count > 0 && logMessage != null)
                {
                    logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 检测到 {detectedKeys.Count} 个Autodesk相关注册表项");
                }
            }
            catch (Exception ex)
            {
                // On an exception the list built so far is returned without the Distinct step, and
                // the error goes only to the log. The returned list does not show whether it is
                // partial.
                if (logMessage != null)
                {
                    logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 注册表检测失败：{ex.Message}");
                }
            }

            return detectedKeys;
        }

        /// <summary>
        /// 检测注册表残留
        /// </summary>
        private List<DetectionResult> DetectRegistryResidues(LogMessageDelegate logMessage)
        {
            // Runs the same sequence of registry searches as DetectRegistryResiduesDetailed, but
            // folds the outcome into a single DetectionResult and logs up to ten of the keys
            // found. The key list is local and is dropped once counted; DetectResidues calls the
            // detailed variant when it needs the individual keys.
            List<DetectionResult> results = new List<DetectionResult>();
            List<string> detectedKeys = new List<string>();

            try
            {
                // 检测常见的Autodesk注册表路径（HKLM和HKCU）
                string[] commonPaths = new string[]
                {
                    @"SOFTWARE\Autodesk",
                    @"SOFTWARE\WOW6432Node\Autodesk",
                    // 卸载信息相关路径（使用通用关键词检测）
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData",
                    @"SOFTWARE\Classes\Installer\Features",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall",
                };

                // 使用通用关键词检测函数
                int checkedPaths = 0;
                // As in the detailed variant, each path is searched in HKLM only at depth 2, with
                // progress text after the first four of the five paths.
                foreach (string basePath in commonPaths)
                {
                    // 检测HKLM
                    SearchRegistry(RegistryHive.LocalMachine, basePath, detectedKeys, 2);
                    checkedPaths++;
                    // 每检测一个路径就更新一次
                    if (logMessage != null && checkedPaths < commonPaths.Length)
                    {
                        logMessage.Invoke($"检测注册表路径 {checkedPaths}/{commonPaths.Length}...");
                    }
                }

                // 最终结果会添加到results中

                // 检测HKCU
                SearchRegistry(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk", detectedKeys, 2);

                // 卸载键（通用搜索，不依赖固定ProductCode）
                SearchUninstallKeys(RegistryHive.LocalMachine, detectedKeys);
                SearchUninstallKeys(RegistryHive.LocalMachine, detectedKeys, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall");

                // Installer Products注册表项（通过ProductName和SourceList识别）
                SearchInstallerProducts(RegistryHive.LocalMachine, detectedKeys);
                SearchInstallerProducts(RegistryHive.CurrentUser, detectedKeys, @"SOFTWARE\Microsoft\Installer\Products");

                // Features注册表项（通过Feature名称识别）
                SearchRegistry(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features", detectedKeys, 2);

                // 还需要检测HKCU的卸载键（通用搜索）
                SearchUninstallKeys(RegistryHive.CurrentUser, detectedKeys);

                // 尝试检测WOW6432Node下的Installer Products项
                SearchInstallerProducts(RegistryHive.LocalMachine, detectedKeys, @"SOFTWARE\WOW6432Node\Classes\Installer\Products");
                SearchRegistry(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Classes\Installer\Features", detectedKeys, 2);

                // 检测HKCU下的Classes\Installer\Products和Features
                SearchInstallerProducts(RegistryHive.CurrentUser, detectedKeys, @"SOFTWARE\Classes\Installer\Products");
                SearchRegistry(RegistryHive.CurrentUser, @"SOFTWARE\Classes\Installer\Features", detectedKeys, 2);

                // 额外检测 HKLM 下的 UserData 路径（某些系统可能在此）
                SearchRegistry(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Installer\UserData", detectedKeys, 2);

                // 检测 HKLM 下的 UserData 下的产品键（通过目录结构）
                SearchInstallerUserDataProducts(RegistryHive.LocalMachine, detectedKeys);

                // 去重
                detectedKeys = detectedKeys.Distinct().ToList();

                // One result is produced per run, whatever the count: a 'found' result with the
                // count in Details, or else a passing one. Only the first ten keys reach the log,
                // in the order the searches added them after deduplication.
                if (detectedKeys.Count > 0)
                {
                    results.Add(new DetectionResult
                    {
                        ItemName = "注册表残留",
                        Status = "发现残留",
                        Details = $"检测到 {detectedKeys.Count} 个Autodesk相关注册表项",
                        IsPassed = false,
                        Recommendation = "建议使用清理工具清理这些注册表残留"
                    });

                    // 只记录前几个到日志
                    int logCount = Math.Min(10, detectedKeys.Count);
                    // With 25 keys, i runs from 0 to 9 and the follow-up line reports 15 more.
                    // With exactly 10 keys, no follow-up line is written.
                    for (int i = 0; i < logCount; i++)
                    {
                        if (logMessage != null)
                            logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}]   发现: {detectedKeys[i]}");
                    }
                    if (detectedKeys.Count > 10 && logMessage != null)
                    {
                        logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}]   ... 还有 {detectedKeys.Count - 10} 项未显示");
                    }
                }
                else
                {
                    results.Add(new DetectionResult
                    {
                        ItemName = "注册表残留",
                        Status = "正常",
                        Details = "未发现Autodesk注册表残留",
                        IsPassed = true
                    });
                }
            }
            catch (Exception ex)
            {
                // Reached only when code outside the individual Search methods throws, since those
                // swallow their own errors. The check then counts as not passed, with the
                // exception text as Details.
                results.Add(new DetectionResult
                {
                    ItemName = "注册表残留",
                    Status = "检测失败",
                    Details = ex.Message,
                    IsPassed = false,
                    Recommendation = "请检查注册表访问权限"
                });

                if (logMessage != null)
                {
                    logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 注册表检测失败：{ex.Message}");
                }
            }

            return results;
        }

        /// <summary>
        /// 检查是否为不相关产品（排除列表）
        /// </summary>
        private bool IsExcludedProduct(string productName)
        {
            // Returns true when the lower-cased name contains any listed fragment anywhere, with
            // no word boundaries. Short entries such as 'sdk', 'crt' and 'edge' therefore also
            // fire inside longer text: 'Autodesk Revit SDK' is excluded through 'sdk', and
            // 'knowledge' contains 'edge'. Null or empty yields false, meaning not excluded.
            // Callers apply it directly to DisplayName and ProductName, and through
            // ContainsAutodeskKeyword to key names and paths.
            if (string.IsNullOrEmpty(productName))
                return false;

            string lowerName = productName.ToLower();
            string[] excludedKeywords = new string[]
            {
                "microsoft", "windows", "visual c++", "visual studio",
                "visual c#", "visual basic", "visual", "vba",
                "crt", ".net", "runtime", "sdk", "framework",
                "office", "sql server", "internet explorer",
                "edge", "azure", "xbox", "directx",
                "adobe", "adobe reader", "adobe acrobat",
                "photoshop", "illustrator", "premiere", "after effects",
                "intel", "nvidia", "amd", "java", "oracle",
                "google", "chrome", "firefox", "mozilla"
            };

            foreach (string keyword in excludedKeywords)
            {
                if (lowerName.Contains(keyword))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// 将Installer Code（32个十六进制字符）转换为GUID格式
        /// 规则：取32字符分成5段，8-4-4-4-12，前三段整段反转，后两段每两位互换
        /// </summary>
        private string ConvertInstallerCodeToGuid(string installerCode)
        {
            // Returns null for null, empty or shorter-than-32-character input and for any
            // exception. Only the first 32 characters are used, and they are not checked for being
            // hex, so any subkey name of 32 or more characters yields a brace-wrapped string.
            // ProcessProductCodes uses the result only as a subkey name to look up, so a result
            // that names no Uninstall subkey matches nothing.
            try
            {
                if (string.IsNullOrEmpty(installerCode) || installerCode.Length < 32)
                    return null;

                // 按规则分段：8-4-4-4-12
                string[] segments = new string[5];
                // The five slices cover positions 0-7, 8-11, 12-15, 16-19 and 20-31, which is
                // exactly 32 characters split 8-4-4-4-12.
                segments[0] = installerCode.Substring(0, 8);    // 前8字符
                segments[1] = installerCode.Substring(8, 4);    // 接下来的4字符
                segments[2] = installerCode.Substring(12, 4);   // 接下来的4字符
                segments[3] = installerCode.Substring(16, 4);   // 接下来的4字符
                segments[4] = installerCode.Substring(20, 12);  // 最后12字符

                // 前三段整段反转，后两段每两位互换
                for (int i = 0; i < segments.Length; i++)
                {
                    string segment = segments[i];
                    string swapped = "";
                    // Walks the segment from its last pair back to its first and takes each pair
                    // high character first. Segments 1-3 append it, so they come out fully
                    // reversed ('01234567' becomes '76543210'); segments 4-5 prepend it, so each
                    // pair keeps its place with its two characters swapped ('0123' becomes
                    // '1032'). All segment lengths are even, so every pass takes the
                    // two-character branch.
                    for (int j = segment.Length - 2; j >= 0; j -= 2)
                    {
                        if (j + 1 < segment.Length)
                        {
                            string pair = segment[j + 1].ToString() + segment[j];
                            swapped = i < 3 ? swapped + pair : pair + swapped;
                        }
                        else
                        {
                            swapped += segment[j].ToString();
                        }
                    }
                    segments[i] = swapped;
                }

                // 组装GUID：{8-4-4-4-12}
                string guid = segments[0] + "-" + segments[1] + "-" + segments[2] + "-" + segments[3] + "-" + segments[4];
                // Example: '0123456789ABCDEF0123456789ABCDEF' gives
                // '{76543210-BA98-FEDC-1032-547698BADCFE}'. Lower-case input comes out upper-case.
                return "{" + guid.ToUpper() + "}";
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 检查文本是否包含Autodesk关键词（用于检测时的宽松检查）
        /// </summary>
        private bool ContainsAutodeskKeyword(string text)
        {
            // Null or empty text never matches. The exclusion list is applied first and wins, so
            // text holding both a vendor keyword and, say, 'runtime' or 'sdk' returns false.
            // Matching is on lower-cased text. 'autodesk' counts inside a longer word or path; the
            // product keywords must not run on into further letters (see below).
            if (string.IsNullOrEmpty(text))
                return false;

            string lowerName = text.ToLower();

            // 先检查是否为不相关产品（排除列表）
            if (IsExcludedProduct(text))
                return false;

            // 检查Autodesk关键词（扩大范围）
            if (lowerName.Contains("autodesk"))
                return true;

            // 检查Autodesk相关产品关键词（扩大范围以捕获AutoCAD、3ds Max等）
            string[] autodeskProductKeywords = new string[]
            {
                "revit", "acad", "autocad", "aca &", "aca&",
                "maya", "3dsmax", "3ds max", "inventor", "civil 3d", "civil3d",
                "plant 3d", "plant3d", "navisworks", "motionbuilder", "mudbox",
                "fusion 360", "fusion360", "alias", "sketchbook", "softimage",
                "recap", "bim 360", "bim360", "results", "rex", "rsa"
            };

            // Entries of four letters or fewer match only where no letter or digit stands beside
            // them, so "acad" in a hex product code or "rsa" in "universal" does not count. A
            // longer entry that ends in a letter must not run on into another letter, so
            // "inventor" does not count in "inventory"; a digit may follow ("revit2024").
            foreach (string keyword in autodeskProductKeywords)
            {
                // Two pattern forms are built. 'acad' (four letters) becomes
                // (?<![a-z0-9])acad(?![a-z0-9]). '3ds max' becomes the escaped text plus (?![a-z])
                // because it ends in a letter. 'aca&' and 'aca &' contain '&', so they take the
                // escaped form with nothing appended, since their last character is not a letter.
                // The [a-z] classes only need lower-case letters because lowerName is already
                // lower-cased.
                string pattern = keyword.Length <= 4 && keyword.All(char.IsLetter)
                    ? "(?<![a-z0-9])" + keyword + "(?![a-z0-9])"
                    : Regex.Escape(keyword) + (char.IsLetter(keyword[keyword.Length - 1]) ? "(?![a-z])" : "");
                // Returns on the first match. Text containing 'autodesk' has already returned true
                // above, so this loop only runs for text without it.
                if (Regex.IsMatch(lowerName, pattern))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// 通用递归搜索注册表（使用关键词判断）
        /// </summary>
        private void SearchRegistry(RegistryHive hive, string basePath, List<string> detectedKeys, int maxDepth, int currentDepth = 0)
        {
            // Every caller passes maxDepth 2, so keys are opened only at depths 0 and 1. Depth 0
            // opens basePath and recurses into each child; depth 1 opens the child and tests its
            // children's names without going further. Results go into detectedKeys as
            // '<hive>|<path>'. Any error, such as a key the process may not read, ends that branch
            // silently through the empty catch.
            if (currentDepth >= maxDepth)
                return;

            try
            {
                // 使用Registry64视图以确保检测64位进程创建的注册表项
                using (RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, RegistryView.Registry64))
                using (RegistryKey key = baseKey.OpenSubKey(basePath))
                {
                    // A missing base key is not an error; nothing is added.
                    if (key == null) return;

                    string[] subKeyNames = key.GetSubKeyNames();

                    // 检查当前键本身是否包含Autodesk关键词
                    if (ContainsAutodeskKeyword(basePath))
                    {
                        string fullPath = $"{hive}|{basePath}";
                        if (!detectedKeys.Contains(fullPath))
                        {
                            detectedKeys.Add(fullPath);
                        }

                        // 只在顶层目录时，显示详细信息
                        if (currentDepth == 0)
                        {
                            // At depth 0 a matching base key also adds every direct child.
                            // Example: base SOFTWARE\Autodesk with children Maya and Revit adds
                            // three entries. The return below then keeps the search out of that
                            // subtree; at depth 1 only the matching key itself is added.
                            foreach (string subKeyName in subKeyNames)
                            {
                                string subKeyPath = basePath + @"\" + subKeyName;
                                string subKeyFullPath = $"{hive}|{subKeyPath}";
                                if (!detectedKeys.Contains(subKeyFullPath))
                                {
                                    detectedKeys.Add(subKeyFullPath);
                                }
                            }
                        }
                        return;  // 找到后不再递归子目录
                    }

                    // 遍历子键
                    int checkedCount = 0;
                    int maxCheckCount = 50;

                    foreach (string subKeyName in subKeyNames)
                    {
                        // checkedCount++ > maxCheckCount tests the value before it is incremented.
                        // Names at indexes 0 through 50 are processed, which is 51 subkeys, and
                        // the loop stops at the 52nd. Later subkeys, in GetSubKeyNames order, are
                        // not examined at this level.
                        if (checkedCount++ > maxCheckCount)
                            break;

                        // 检查子键是否包含Autodesk关键词
                        if (ContainsAutodeskKeyword(subKeyName))
                        {
                            // Every call in this class passes a non-empty basePath; an empty one
                            // would make the child name the whole path.
                            string fullPath = string.IsNullOrEmpty(basePath) ? subKeyName : basePath + @"\" + subKeyName;
                            string fullPathWithHive = $"{hive}|{fullPath}";
                            if (!detectedKeys.Contains(fullPathWithHive))
                            {
                                detectedKeys.Add(fullPathWithHive);
                            }
                        }

                        // 继续递归（如果当前深度允许）
                        if (currentDepth < maxDepth - 1)
                        {
                            string subPath = string.IsNullOrEmpty(basePath) ? subKeyName : basePath + @"\" + subKeyName;
                            // A child is recursed into whether or not its own name matched. At
                            // depth 1 the full child path is tested first; if it matches, the
                            // child is listed (entries already present are skipped) and its
                            // children are not visited.
                            SearchRegistry(hive, subPath, detectedKeys, maxDepth, currentDepth + 1);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 搜索卸载键（支持指定路径，用于WOW6432Node）
        /// </summary>
        /// <param name="hive">注册表根键（HKLM或HKCU）</param>
        /// <param name="detectedKeys">检测到的注册表项列表</param>
        /// <param name="uninstallPath">卸载键路径（默认使用Microsoft\Windows\CurrentVersion\Uninstall）</param>
        private void SearchUninstallKeys(RegistryHive hive, List<string> detectedKeys, string uninstallPath = null)
        {
            // Examines each direct subkey of an Uninstall key in the given hive, by default the
            // 64-bit SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall. It adds
            // '<hive>|<uninstallPath>\<subkey>' when the key name or its values point to Autodesk.
            // The tests run in the order key name, DisplayName, Publisher, SourceList value, then
            // SourceList\LastUsedSource, and stop at the first hit. An error on one subkey skips
            // only that subkey; an error opening the Uninstall key ends the call with nothing
            // added.
            try
            {
                if (string.IsNullOrEmpty(uninstallPath))
                {
                    uninstallPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
                }

                using (RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, RegistryView.Registry64))
                using (RegistryKey uninstallKey = baseKey.OpenSubKey(uninstallPath))
                {
                    if (uninstallKey != null)
                    {
                        foreach (string subKeyName in uninstallKey.GetSubKeyNames())
                        {
                            // 检查键名是否直接包含Autodesk
                            if (ContainsAutodeskKeyword(subKeyName))
                            {
                                // A key name that passes the keyword test, for example one
                                // containing 'Revit' as a separate word, is listed without reading
                                // any of its values.
                                string uninstallKeyPath = $"{hive}|{uninstallPath}\\{subKeyName}";
                                if (!detectedKeys.Contains(uninstallKeyPath))
                                {
                                    detectedKeys.Add(uninstallKeyPath);
                                }
                                continue;
                            }

                            // 检查卸载项的信息（DisplayName和Publisher）
                            try
                            {
                                using (RegistryKey productKey = uninstallKey.OpenSubKey(subKeyName))
                                {
                                    if (productKey != null)
                                    {
                                        object displayName = productKey.GetValue("DisplayName");
                                        object publisher = productKey.GetValue("Publisher");
                                        object sourceList = productKey.GetValue("SourceList");

                                        bool isAutodeskProduct = false;

                                        // 首先检查是否为排除的产品（Microsoft、Windows等）
                                        if (displayName != null)
                                        {
                                            string name = displayName.ToString();
                                            // An excluded DisplayName ends the checks for this
                                            // entry at once. A DisplayName containing 'runtime'
                                            // therefore skips the entry whatever its Publisher
                                            // says.
                                            if (IsExcludedProduct(name))
                                            {
                                                continue; // 跳过Microsoft、Windows等不相关产品
                                            }

                                            // 检查DisplayName是否包含Autodesk
                                            if (ContainsAutodeskKeyword(name))
                                            {
                                                isAutodeskProduct = true;
                                            }
                                        }

                                        // 检查Publisher是否为Autodesk
                                        if (!isAutodeskProduct && publisher != null)
                                        {
                                            string pubName = publisher.ToString();
                                            if (ContainsAutodeskKeyword(pubName))
                                            {
                                                isAutodeskProduct = true;
                                            }
                                        }

                                        // 检查SourceList是否包含Autodesk
                                        // 但如果已经是排除的产品，就不检查SourceList了
                                        if (!isAutodeskProduct && displayName != null && !IsExcludedProduct(displayName.ToString()) && sourceList != null)
                                        {
                                            string sourceStr = sourceList.ToString();
                                            if (ContainsAutodeskKeyword(sourceStr))
                                            {
                                                // 进一步验证：排除不相关的"Microsoft"产品
                                                if (!IsExcludedProduct(sourceStr))
                                                {
                                                    isAutodeskProduct = true;
                                                }
                                            }
                                        }

                                        // 检查LastUsedSource
                                        if (!isAutodeskProduct && displayName != null && !IsExcludedProduct(displayName.ToString()))
                                        {
                                            try
                                            {
                                                // LastUsedSource is read from a SourceList subkey,
                                                // which is a different place from the SourceList
                                                // value above. An error opening it is ignored and
                                                // leaves the entry unmatched.
                                                using (RegistryKey sourceKey = productKey.OpenSubKey("SourceList"))
                                                {
                                                    if (sourceKey != null)
                                                    {
                                                        object lastUsedSource = sourceKey.GetValue("LastUsedSource");
                                                        if (lastUsedSource != null)
                                                        {
                                                            string lastSource = lastUsedSource.ToString();
                                                            if (ContainsAutodeskKeyword(lastSource) && !IsExcludedProduct(lastSource))
                                                            {
                                                                isAutodeskProduct = true;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            catch (Exception)
                                            {
                                                // 忽略SourceList检查错误
                                            }
                                        }

                                        if (isAutodeskProduct)
                                        {
                                            // Uses the same entry format as the key-name match
                                            // above, so a key found either way produces the same
                                            // string, and the Contains check keeps it listed once.
                                            string uninstallKeyPath = $"{hive}|{uninstallPath}\\{subKeyName}";
                                            if (!detectedKeys.Contains(uninstallKeyPath))
                                            {
                                                detectedKeys.Add(uninstallKeyPath);
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception)
                            {
                                // 忽略单个子键的检查错误
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // 忽略整体搜索错误
            }
        }

        /// <summary>
        /// 搜索Installer Products注册表项（通过ProductName和SourceList识别）
        /// </summary>
        /// <param name="hive">注册表根键（HKLM或HKCU）</param>
        /// <param name="detectedKeys">检测到的注册表项列表</param>
        /// <param name="productsPath">Installer Products路径（默认：SOFTWARE\Classes\Installer\Products）</param>
        private void SearchInstallerProducts(RegistryHive hive, List<string> detectedKeys, string productsPath = null)
        {
            // Tests each subkey of an Installer Products key, by default
            // SOFTWARE\Classes\Installer\Products in the given hive's 64-bit view. The tests are
            // ProductName, then a SourceList value, then SourceList\LastUsedSource, and
            // '<hive>|<productsPath>\<code>' is added on the first hit. The subkey name itself is
            // not tested. A product with no ProductName value cannot match at all, because all
            // three tests require it.
            try
            {
                if (string.IsNullOrEmpty(productsPath))
                {
                    // 默认路径：SOFTWARE\Classes\Installer\Products
                    productsPath = @"SOFTWARE\Classes\Installer\Products";
                }

                using (RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, RegistryView.Registry64))
                using (RegistryKey productsKey = baseKey.OpenSubKey(productsPath))
                {
                    if (productsKey != null)
                    {
                        string[] productCodes = productsKey.GetSubKeyNames();

                        foreach (string productCode in productCodes)
                        {
                            try
                            {
                                // ProductCode是长数字字符串，需要检查其中的子项
                                using (RegistryKey product = productsKey.OpenSubKey(productCode))
                                {
                                    if (product != null)
                                    {
                                        bool isAutodeskProduct = false;

                                        // 首先检查ProductName（最可靠的方式）
                                        object productName = product.GetValue("ProductName");
                                        if (productName != null)
                                        {
                                            string name = productName.ToString();

                                            // 首先排除不相关产品（Microsoft、Windows等）
                                            if (IsExcludedProduct(name))
                                            {
                                                // An excluded ProductName skips the product before
                                                // its sources are read.
                                                continue; // 跳过Microsoft、Windows等不相关产品
                                            }

                                            // 检查是否包含Autodesk关键词
                                            if (ContainsAutodeskKeyword(name))
                                            {
                                                isAutodeskProduct = true;
                                            }
                                        }

                                        // 如果ProductName不包含Autodesk，检查SourceList中的URL
                                        // 但如果已经是排除的产品，就不检查SourceList了
                                        if (!isAutodeskProduct && productName != null && !IsExcludedProduct(productName.ToString()))
                                        {
                                            object sourceList = product.GetValue("SourceList");
                                            if (sourceList != null)
                                            {
                                                string sourceStr = sourceList.ToString();
                                                if (ContainsAutodeskKeyword(sourceStr))
                                                {
                                                    // 进一步验证：排除不相关的"Microsoft"产品
                                                    if (!IsExcludedProduct(sourceStr))
                                                    {
                                                        isAutodeskProduct = true;
                                                    }
                                                }
                                            }
                                        }

                                        // 如果仍然不包含Autodesk，检查LastUsedSource（最终来源）
                                        if (!isAutodeskProduct && productName != null && !IsExcludedProduct(productName.ToString()))
                                        {
                                            try
                                            {
                                                using (RegistryKey sourceKey = product.OpenSubKey("SourceList"))
                                                {
                                                    if (sourceKey != null)
                                                    {
                                                        object lastUsedSource = sourceKey.GetValue("LastUsedSource");
                                                        if (lastUsedSource != null)
                                                        {
                                                            string lastSource = lastUsedSource.ToString();
                                                            if (ContainsAutodeskKeyword(lastSource) && !IsExcludedProduct(lastSource))
                                                            {
                                                                isAutodeskProduct = true;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            catch (Exception)
                                            {
                                                // 忽略SourceList检查错误
                                            }
                                        }

                                        if (isAutodeskProduct)
                                        {
                                            // Entries look like
                                            // 'LocalMachine|SOFTWARE\Classes\Installer\Products\<code>'.
                                            // The Contains test keeps a product listed once even
                                            // when the same products key is searched twice.
                                            string productKeyPath = $"{hive}|{productsPath}\\{productCode}";
                                            if (!detectedKeys.Contains(productKeyPath))
                                            {
                                                detectedKeys.Add(productKeyPath);
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception)
                            {
                                // 忽略单个产品码的检查错误
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // 忽略整体搜索错误
            }
        }

        /// <summary>
        /// 处理产品码（通用方法，支持 HKLM 和 HKCU）
        /// </summary>
        private void ProcessProductCodes(RegistryKey baseKey, string productsPath, string[] productCodes, List<string> detectedKeys)
        {
            // Tests each product code under productsPath on an already open base key, which the
            // caller owns and disposes. Unlike SearchInstallerProducts, a missing ProductName does
            // not stop the tests. The SourceList value, the InstallProperties DisplayName and
            // Publisher, and SourceList\LastUsedSource are tried in turn. Last, the code is
            // converted with ConvertInstallerCodeToGuid and looked up under the Uninstall keys of
            // the same hive. An excluded ProductName skips the product, and an error on one
            // product skips only that product.
            foreach (string productCode in productCodes)
            {
                try
                {
                    string productPath = productsPath + @"\" + productCode;
                    using (RegistryKey product = baseKey.OpenSubKey(productPath))
                    {
                        if (product != null)
                        {
                            bool isAutodeskProduct = false;
                            bool isExcluded = false;

                            // 首先检查ProductName（最可靠的方式）
                            object productName = product.GetValue("ProductName");
                            object sourceList = product.GetValue("SourceList");

                            if (productName != null)
                            {
                                string name = productName.ToString();

                                // 首先排除不相关产品（Microsoft、Windows等）
                                if (IsExcludedProduct(name))
                                {
                                    isExcluded = true;
                                    continue; // 跳过 Microsoft、Windows 等不相关产品
                                }

                                // 检查是否包含 Autodesk 关键词
                                if (ContainsAutodeskKeyword(name))
                                {
                                    isAutodeskProduct = true;
                                }
                            }

                            // 如果不是排除的产品，继续检查
                            if (!isExcluded)
                            {
                                // 如果ProductName不包含Autodesk，检查SourceList中的URL
                                if (!isAutodeskProduct && sourceList != null)
                                {
                                    string sourceStr = sourceList.ToString();
                                    if (ContainsAutodeskKeyword(sourceStr) && !IsExcludedProduct(sourceStr))
                                    {
                                        isAutodeskProduct = true;
                                    }
                                }

                                // 如果仍然不包含 Autodesk，检查 InstallProperties 下的信息
                                if (!isAutodeskProduct)
                                {
                                    try
                                    {
                                        // The InstallProperties DisplayName and Publisher are each
                                        // filtered with IsExcludedProduct before the keyword test,
                                        // so a Publisher holding an excluded word does not match.
                                        using (RegistryKey installProps = product.OpenSubKey("InstallProperties"))
                                        {
                                            if (installProps != null)
                                            {
                                                object displayName = installProps.GetValue("DisplayName");
                                                if (displayName != null)
                                                {
                                                    string name = displayName.ToString();
                                                    if (!IsExcludedProduct(name) && ContainsAutodeskKeyword(name))
                                                    {
                                                        isAutodeskProduct = true;
                                                    }
                                                }

                                                if (!isAutodeskProduct)
                                                {
                                                    object publisher = installProps.GetValue("Publisher");
                                                    if (publisher != null)
                                                    {
                                                        string pubName = publisher.ToString();
                                                        if (!IsExcludedProduct(pubName) && ContainsAutodeskKeyword(pubName))
                                                        {
                                                            isAutodeskProduct = true;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }

                                // 检查SourceList中的LastUsedSource
                                if (!isAutodeskProduct)
                                {
                                    try
                                    {
                                        using (RegistryKey sourceKey = product.OpenSubKey("SourceList"))
                                        {
                                            if (sourceKey != null)
                                            {
                                                object lastUsedSource = sourceKey.GetValue("LastUsedSource");
                                                if (lastUsedSource != null)
                                                {
                                                    string lastSource = lastUsedSource.ToString();
                                                    if (ContainsAutodeskKeyword(lastSource) && !IsExcludedProduct(lastSource))
                                                    {
                                                        isAutodeskProduct = true;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                            }

                            // 如果还没匹配到Autodesk，尝试通过GUID映射匹配
                            // 注意：这只作为辅助方法，主要依赖上面的直接检测
                            if (!isAutodeskProduct && !isExcluded)
                            {
                                try
                                {
                                    // The packed product code is converted to brace form and
                                    // looked up as Uninstall\{GUID}; a hit on that entry's
                                    // DisplayName or Publisher marks the product. Codes shorter
                                    // than 32 characters give null, and the lookup is skipped.
                                    string guidFromInstallerCode = ConvertInstallerCodeToGuid(productCode);
                                    if (!string.IsNullOrEmpty(guidFromInstallerCode))
                                    {
                                        // 检查GUID是否在卸载注册表中存在且包含Autodesk
                                        string[] uninstallPaths = new string[]
                                        {
                                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + guidFromInstallerCode,
                                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\" + guidFromInstallerCode
                                        };

                                        // Both Uninstall paths are opened on the caller's base
                                        // key, so under HKLM the native entry is checked first and
                                        // then the WOW6432Node entry.
                                        foreach (string uninstallPath in uninstallPaths)
                                        {
                                            try
                                            {
                                                using (RegistryKey uninstallKey = baseKey.OpenSubKey(uninstallPath))
                                                {
                                                    if (uninstallKey != null)
                                                    {
                                                        object displayName = uninstallKey.GetValue("DisplayName");
                                                        if (displayName != null)
                                                        {
                                                            string name = displayName.ToString();
                                                            if (!IsExcludedProduct(name) && ContainsAutodeskKeyword(name))
                                                            {
                                                                isAutodeskProduct = true;
                                                                // The break leaves the loop over the two Uninstall
                                                                // paths as soon as one matches, so the WOW6432Node
                                                                // entry is not read after a hit in the native one.
                                                                break;
                                                            }
                                                        }

                                                        if (!isAutodeskProduct)
                                                        {
                                                            object publisher = uninstallKey.GetValue("Publisher");
                                                            if (publisher != null)
                                                            {
                                                                string pubName = publisher.ToString();
                                                                if (!IsExcludedProduct(pubName) && ContainsAutodeskKeyword(pubName))
                                                                {
                                                                    isAutodeskProduct = true;
                                                                    break;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            catch (Exception)
                                            {
                                            }
                                        }
                                    }
                                }
                                catch (Exception)
                                {
                                }
                            }

                            if (isAutodeskProduct)
                            {
                                // 确定使用的base key
                                string hiveName = baseKey.Name.Contains("LocalMachine") ? "LocalMachine" :
                                    baseKey.Name.Contains("CurrentUser") ? "CurrentUser" : "LocalMachine";
                                // The prefix is a fixed text picked by searching baseKey.Name,
                                // with LocalMachine as the fallback. Entries look like
                                // 'LocalMachine|<productsPath>\<code>'.
                                string productKeyPath = $"{hiveName}|{productPath}";
                                if (!detectedKeys.Contains(productKeyPath))
                                {
                                    detectedKeys.Add(productKeyPath);
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// 搜索Installer UserData下的Products（通用方法）
        /// 用于检测通过"程序和功能"卸载产生的残留
        /// </summary>
        private void SearchInstallerUserDataProducts(RegistryHive hive, List<string> detectedKeys, string userDataPath = null)
        {
            // Walks the subkeys of the Installer UserData key (by default under HKLM's 64-bit
            // view). For each one, it hands the product codes in '<sub>\Products' to
            // ProcessProductCodes, using the same open base key, so matches are reported in the
            // 'hive|path' strings built there. The systemSubKey entry is processed first and then
            // skipped in the loop, so it is handled once. A missing UserData key ends the call
            // with nothing added.
            try
            {
                if (string.IsNullOrEmpty(userDataPath))
                {
                    // HKLM的路径
                    userDataPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData";
                }

                using (RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, RegistryView.Registry64))
                using (RegistryKey userDataKey = baseKey.OpenSubKey(userDataPath))
                {
                    if (userDataKey == null) return;

                    // 已知的系统目录（LocalSystem），需要单独搜索
                    string systemSubKey = "S-1-5-18";

                    // 首先搜索已知的产品码子项（如果存在）
                    try
                    {
                        string systemProductsPath = userDataPath + @"\" + systemSubKey + @"\Products";
                        using (RegistryKey systemProductsKey = baseKey.OpenSubKey(systemProductsPath))
                        {
                            if (systemProductsKey != null)
                            {
                                string[] productCodes = systemProductsKey.GetSubKeyNames();
                                // The products path passed on is relative to the base key, for
                                // example '<userDataPath>\<systemSubKey>\Products';
                                // ProcessProductCodes appends '\<code>' to it.
                                ProcessProductCodes(baseKey, systemProductsPath, productCodes, detectedKeys);
                            }
                        }
                    }
                    catch
                    {
                    }

                    // 然后搜索所有其他子项
                    foreach (string subKeyName in userDataKey.GetSubKeyNames())
                    {
                        // 跳过已处理的系统子项，避免重复处理
                        if (subKeyName.Equals(systemSubKey, StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }

                        try
                        {
                            string subProductsPath = userDataPath + @"\" + subKeyName + @"\Products";
                            using (RegistryKey subProductsKey = baseKey.OpenSubKey(subProductsPath))
                            {
                                // A subkey with no Products child is skipped without error.
                                if (subProductsKey == null)
                                    continue;

                                string[] productCodes = subProductsKey.GetSubKeyNames();
                                ProcessProductCodes(baseKey, subProductsPath, productCodes, detectedKeys);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 检测文件系统残留（返回详细的目录列表）
        /// </summary>
        private List<string> DetectFileSystemResiduesDetailed(LogMessageDelegate logMessage)
        {
            // Builds a list of existing folders from several sources in a fixed order: C:\
            // top-level folders whose names pass ContainsAutodeskKeyword, a fixed list counted on
            // existence, Documents one level deep, the common-documents Autodesk folder, and,
            // under the user profile, its Autodesk folder plus one-level scans of AppData\Local,
            // AppData\Local\Programs and AppData\Roaming. uniquePaths compares without case, so a
            // path reached twice is listed once. Only folders are returned.
            List<string> detectedDirs = new List<string>();
            HashSet<string> uniquePaths = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            try
            {
                // 通用目录集合
                HashSet<string> genericDirs = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
                {
                    @"C:\",
                    @"C:\Program Files\Common Files\Autodesk",
                    @"C:\Program Files\Common Files\Macrovision Shared\FlexNet Publisher",
                    @"C:\Program Files (x86)\Common Files\Macrovision Shared\FlexNet Publisher",
                    @"C:\Program Files (x86)\Common Files\Autodesk Shared"
                };

                string[] commonPaths = new string[]
                {
                    @"C:\Program Files\Autodesk",
                    @"C:\Program Files (x86)\Autodesk",
                    @"C:\ProgramData\Autodesk",
                    @"C:\Users\Public\Documents\Autodesk",
                    @"C:\Program Files\Common Files\Autodesk Shared",
                    @"C:\Program Files\Common Files\Autodesk",
                    @"C:\Program Files\Common Files\Macrovision Shared\FlexNet Publisher",
                    @"C:\Program Files (x86)\Common Files\Macrovision Shared\FlexNet Publisher",
                    @"C:\Program Files (x86)\Common Files\Autodesk Shared"
                };

                // 先检测C盘根目录（通过扫描）
                try
                {
                    // Only the direct children of C:\ are listed, each judged by its own name, and
                    // no other drive is scanned. A failure here is logged and the remaining
                    // sources still run.
                    if (Directory.Exists(@"C:\"))
                    {
                        foreach (string dir in Directory.GetDirectories(@"C:\"))
                        {
                            string dirName = Path.GetFileName(dir);
                            if (ContainsAutodeskKeyword(dirName))
                            {
                                string normalizedPath = dir.TrimEnd('\\', '/');
                                if (uniquePaths.Add(normalizedPath))
                                {
                                    detectedDirs.Add(normalizedPath);
                                    if (logMessage != null)
                                        logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}]   发现目录: {normalizedPath}");
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (logMessage != null)
                        logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}]   检测C盘根目录时出错: {ex.Message}");
                }

                // 再检测常见路径
                foreach (string dir in commonPaths)
                {
                    if (Directory.Exists(dir))
                    {
                        // TrimEnd makes 'C:\ProgramData\Autodesk\' and 'C:\ProgramData\Autodesk'
                        // the same key in uniquePaths. Entries in commonPaths count on existence
                        // alone, with no keyword test.
                        string normalizedPath = dir.TrimEnd('\\', '/');
                        if (uniquePaths.Add(normalizedPath))
                        {
                            detectedDirs.Add(normalizedPath);
                            if (logMessage != null)
                                logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}]   发现目录: {normalizedPath}");
                        }
                    }
                }

                // 检测"我的文档"目录（不依赖于固定用户名）
                try
                {
                    // Documents is scanned one level deep by folder name, so 'Documents\Inventor'
                    // matches through 'inventor'. Errors here are swallowed without a log line,
                    // unlike in the C:\ scan.
                    string myDocuments = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    if (!string.IsNullOrEmpty(myDocuments) && Directory.Exists(myDocuments))
                    {
                        foreach (string dir in Directory.GetDirectories(myDocuments))
                        {
                            string dirName = Path.GetFileName(dir);
                            if (ContainsAutodeskKeyword(dirName))
                            {
                                string normalizedPath = dir.TrimEnd('\\', '/');
                                if (uniquePaths.Add(normalizedPath))
                                {
                                    detectedDirs.Add(normalizedPath);
                                    // 添加到通用目录集合
                                    genericDirs.Add(normalizedPath);
                                    if (logMessage != null)
                                        logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}]   发现目录: {normalizedPath}");
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // 忽略Documents目录检测错误
                }

                // 检测公用文档（CommonDocuments）
                try
                {
                    // If CommonDocuments resolves to a path already added from commonPaths
                    // (compared without case), the set drops it and nothing new is logged.
                    string commonDocs = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);
                    if (!string.IsNullOrEmpty(commonDocs))
                    {
                        string autodeskInCommonDocs = Path.Combine(commonDocs, "Autodesk");
                        if (Directory.Exists(autodeskInCommonDocs))
                        {
                            string normalizedPath = autodeskInCommonDocs.TrimEnd('\\', '/');
                            if (uniquePaths.Add(normalizedPath))
                            {
                                detectedDirs.Add(normalizedPath);
                                if (logMessage != null)
                                    logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}]   发现目录: {normalizedPath}");
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }

                // The profile folder is used directly to build the AppData paths. If GetFolderPath
                // returns an empty string, all the profile-based scans below are skipped.
                string userPublicProfile = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                if (!string.IsNullOrEmpty(userPublicProfile))
                {
                    // 用户目录下的Autodesk目录
                    string autodeskInAppData = Path.Combine(userPublicProfile, "Autodesk");
                    if (Directory.Exists(autodeskInAppData))
                    {
                        string normalizedPath = autodeskInAppData.TrimEnd('\\', '/');
                        if (uniquePaths.Add(normalizedPath))
                        {
                            detectedDirs.Add(normalizedPath);
                            genericDirs.Add(normalizedPath);
                            if (logMessage != null)
                                logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}]   发现目录: {normalizedPath}");
                        }
                    }

                    // 检测 AppData\Local 目录下的所有 Autodesk 目录（通用扫描）
                    try
                    {
                        string localAppData = Path.Combine(userPublicProfile, "AppData", "Local");
                        // Each AppData scan looks only at direct children and tests the folder
                        // name: 'AppData\Roaming\Autodesk' matches, while
                        // 'AppData\Roaming\Vendor\Autodesk' is not seen.
                        if (Directory.Exists(localAppData))
                        {
                            foreach (string dir in Directory.GetDirectories(localAppData))
                            {
                                string dirName = Path.GetFileName(dir);
                                if (ContainsAutodeskKeyword(dirName))
                                {
                                    string normalizedPath = dir.TrimEnd('\\', '/');
                                    if (uniquePaths.Add(normalizedPath))
                                    {
                                        detectedDirs.Add(normalizedPath);
                                        genericDirs.Add(normalizedPath);
                                        if (logMessage != null)
                                            logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}]   发现目录: {normalizedPath}");
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }

                    // AppData\Local\Programs 目录
                    try
                    {
                        string localPrograms = Path.Combine(userPublicProfile, "AppData", "Local", "Programs");
                        if (Directory.Exists(localPrograms))
                        {
                            foreach (string dir in Directory.GetDirectories(localPrograms))
                            {
                                string dirName = Path.GetFileName(dir);
                                if (ContainsAutodeskKeyword(dirName))
                                {
                                    string normalizedPath = dir.TrimEnd('\\', '/');
                                    if (uniquePaths.Add(normalizedPath))
                                    {
                                        detectedDirs.Add(normalizedPath);
                                        genericDirs.Add(normalizedPath);
                                        if (logMessage != null)
                                            logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}]   发现目录: {normalizedPath}");
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }

                    // AppData\Roaming 目录
                    try
                    {
                        string roamingAppData = Path.Combine(userPublicProfile, "AppData", "Roaming");
                        if (Directory.Exists(roamingAppData))
                        {
                            foreach (string dir in Directory.GetDirectories(roamingAppData))
                            {
                                string dirName = Path.GetFileName(dir);
                                if (ContainsAutodeskKeyword(dirName))
                                {
                                    string normalizedPath = dir.TrimEnd('\\', '/');
                                    if (uniquePaths.Add(normalizedPath))
                                    {
                                        detectedDirs.Add(normalizedPath);
                                        genericDirs.Add(normalizedPath);
                                        if (logMessage != null)
                                            logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}]   发现目录: {normalizedPath}");
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                // The logged count covers all sources together, after deduplication.
                if (detectedDirs.Count > 0 && logMessage != null)
                {
                    logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 检测到 {detectedDirs.Count} 个Autodesk相关目录/文件");
                }
            }
            catch (Exception ex)
            {
                // Reached only by errors outside the per-source try blocks, for example in the
                // commonPaths loop. The folders found before the error are still returned.
                if (logMessage != null)
                {
                    logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 文件系统检测失败：{ex.Message}");
                }
            }

            return detectedDirs;
        }

        /// <summary>
        /// 检测文件系统残留
        /// </summary>
        private List<DetectionResult> DetectFileSystemResidues(LogMessageDelegate logMessage)
        {
            // Wraps DetectFileSystemResiduesDetailed, which handles its own errors, so this check
            // reports only 'found' or 'normal'. A scan that failed part way and found nothing
            // counts as normal. The detailed call also writes the per-folder log lines.
            List<DetectionResult> results = new List<DetectionResult>();

            List<string> detectedDirs = DetectFileSystemResiduesDetailed(logMessage);
            if (detectedDirs.Count > 0)
            {
                results.Add(new DetectionResult
                {
                    ItemName = "文件系统残留",
                    Status = "发现残留",
                    Details = $"检测到 {detectedDirs.Count} 个Autodesk相关目录",
                    IsPassed = false,
                    Recommendation = "建议使用清理工具清理这些文件残留"
                });
            }
            else
            {
                results.Add(new DetectionResult
                {
                    ItemName = "文件系统残留",
                    Status = "正常",
                    Details = "未发现Autodesk文件系统残留",
                    IsPassed = true
                });
            }

            return results;
        }

        /// <summary>
        /// 检测服务残留（返回详细的服务列表）
        /// </summary>
        private List<string> DetectServiceResiduesDetailed(LogMessageDelegate logMessage)
        {
            // Returns 'serviceName|displayName' strings for services whose name or display name
            // contains 'Autodesk' or the full phrase 'FlexNet Licensing Service', both compared
            // without case. The two branches below build identical entries; the else-if only means
            // a service matching both tests is handled once. uniqueServices ignores case on the
            // combined string.
            List<string> detectedServices = new List<string>();
            HashSet<string> uniqueServices = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            try
            {
                // 使用ServiceController查询所有服务
                ServiceController[] services = ServiceController.GetServices();

                // The loop body has no try of its own, so an exception from one service, such as
                // while reading Status for the log line, ends the loop. The outer catch logs it,
                // and the services found so far are returned.
                foreach (ServiceController service in services)
                {
                    string displayName = service.DisplayName ?? "";
                    string serviceName = service.ServiceName ?? "";

                    // 检测Autodesk相关服务
                    bool isAutodeskService = displayName.IndexOf("Autodesk", StringComparison.OrdinalIgnoreCase) >= 0 ||
                                            serviceName.IndexOf("Autodesk", StringComparison.OrdinalIgnoreCase) >= 0;

                    // 检测FlexNet Licensing服务
                    bool isFlexNetService = displayName.IndexOf("FlexNet Licensing Service", StringComparison.OrdinalIgnoreCase) >= 0 ||
                                            serviceName.IndexOf("FlexNet Licensing Service", StringComparison.OrdinalIgnoreCase) >= 0;

                    if (isAutodeskService)
                    {
                        string serviceInfo = serviceName + "|" + displayName;
                        if (uniqueServices.Add(serviceInfo))
                        {
                            detectedServices.Add(serviceInfo);
                            if (logMessage != null)
                            {
                                logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}]   发现服务: {displayName} ({serviceName}) - 状态: {service.Status}");
                            }
                        }
                    }
                    else if (isFlexNetService)
                    {
                        string serviceInfo = serviceName + "|" + displayName;
                        if (uniqueServices.Add(serviceInfo))
                        {
                            detectedServices.Add(serviceInfo);
                            if (logMessage != null)
                            {
                                logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}]   发现服务: {displayName} ({serviceName}) - 状态: {service.Status}");
                            }
                        }
                    }
                }

                if (detectedServices.Count > 0 && logMessage != null)
                {
                    logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 检测到 {detectedServices.Count} 个Autodesk相关服务");
                }
            }
            catch (Exception ex)
            {
                if (logMessage != null)
                {
                    logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 服务检测失败：{ex.Message}");
                }
            }

            return detectedServices;
        }

        /// <summary>
        /// 检测服务残留
        /// </summary>
        private List<DetectionResult> DetectServiceResidues(LogMessageDelegate logMessage)
        {
            // Repeats the service scan of DetectServiceResiduesDetailed but keeps 'display (name)'
            // strings with no deduplication, and only their count reaches the DetectionResult. A
            // failure of GetServices or of the loop produces a failed result that recommends
            // administrator rights.
            List<DetectionResult> results = new List<DetectionResult>();
            List<string> detectedServices = new List<string>();

            try
            {
                // 使用ServiceController查询所有服务
                ServiceController[] services = ServiceController.GetServices();

                foreach (ServiceController service in services)
                {
                    string displayName = service.DisplayName ?? "";
                    string serviceName = service.ServiceName ?? "";

                    // 检测Autodesk相关服务
                    bool isAutodeskService = displayName.IndexOf("Autodesk", StringComparison.OrdinalIgnoreCase) >= 0 ||
                                             serviceName.IndexOf("Autodesk", StringComparison.OrdinalIgnoreCase) >= 0;

                    // 检测FlexNet Licensing服务
                    bool isFlexNetService = displayName.IndexOf("FlexNet Licensing Service", StringComparison.OrdinalIgnoreCase) >= 0 ||
                                            serviceName.IndexOf("FlexNet Licensing Service", StringComparison.OrdinalIgnoreCase) >= 0;

                    if (isAutodeskService || isFlexNetService)
                    {
                        detectedServices.Add($"{displayName} ({serviceName})");

                        if (logMessage != null)
                        {
                            logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}]   发现服务: {displayName} ({serviceName}) - 状态: {service.Status}");
                        }
                    }
                }

                if (detectedServices.Count > 0)
                {
                    results.Add(new DetectionResult
                    {
                        ItemName = "服务残留",
                        Status = "发现残留",
                        Details = $"检测到 {detectedServices.Count} 个Autodesk相关服务",
                        IsPassed = false,
                        Recommendation = "建议停止并删除这些服务"
                    });
                }
                else
                {
                    results.Add(new DetectionResult
                    {
                        ItemName = "服务残留",
                        Status = "正常",
                        Details = "未发现Autodesk服务残留",
                        IsPassed = true
                    });
                }
            }
            catch (Exception ex)
            {
                results.Add(new DetectionResult
                {
                    ItemName = "服务残留",
                    Status = "检测失败",
                    Details = ex.Message,
                    IsPassed = false,
                    Recommendation = "请检查服务访问权限（需要管理员权限）"
                });

                if (logMessage != null)
                {
                    logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 服务检测失败：{ex.Message}");
                }
            }

            return results;
        }

        /// <summary>
        /// 检测进程残留（返回详细的进程列表）
        /// </summary>
        private List<string> DetectProcessResiduesDetailed(LogMessageDelegate logMessage)
        {
            // Returns 'pid|ProcessName' strings, with '|modulePath' appended when the main module
            // path could be read. Name tests are plain substrings of the lower-cased process name,
            // with no word boundaries or exclusion list, so any name containing 'acad' or 'maya'
            // counts. The path test looks for 'autodesk' anywhere in the module path. Each process
            // has its own try, so one that exits or denies access mid-scan is skipped.
            List<string> detectedProcesses = new List<string>();

            try
            {
                // 使用Process.GetProcesses()
                Process[] processes = Process.GetProcesses();

                foreach (Process process in processes)
                {
                    try
                    {
                        string processName = process.ProcessName.ToLower();
                        string modulePath = "";

                        // 尝试获取进程路径（可能失败，因为某些系统进程无法访问）
                        try
                        {
                            // MainModule throws for processes the current process may not inspect,
                            // and when a 32-bit process inspects a 64-bit one. The path then stays
                            // empty, and only the name tests can match.
                            modulePath = process.MainModule?.FileName ?? "";
                        }
                        catch (Exception)
                        {
                            // 忽略无法获取路径的进程
                        }

                        // 检测Autodesk进程名
                        bool isAutodeskProcess = processName.Contains("autodesk") ||
                                               processName.Contains("adsk") ||
                                               processName.Contains("acad") ||
                                               processName.Contains("3dsmax") ||
                                               processName.Contains("maya") ||
                                               processName.Contains("revit") ||
                                               (!string.IsNullOrEmpty(modulePath) && modulePath.IndexOf("autodesk", StringComparison.OrdinalIgnoreCase) >= 0);

                        // 检测FlexNet Licensing相关进程
                        bool isFlexNetProcess = processName == "adsklicensingagent" ||
                                                processName == "wscommcntr4" ||
                                                processName == "lmu";

                        // The FlexNet list compares whole names exactly: 'lmu' matches only a
                        // process named exactly that, not one whose name merely contains it.
                        if (isAutodeskProcess || isFlexNetProcess)
                        {
                            // The PID comes first because DetectResidues takes parts[0] as the PID
                            // for the delete tag. Windows paths cannot contain '|', so the string
                            // splits into two or three parts.
                            string processInfo = $"{process.Id}|{process.ProcessName}";
                            if (!string.IsNullOrEmpty(modulePath))
                            {
                                processInfo += $"|{modulePath}";
                            }

                            detectedProcesses.Add(processInfo);

                            if (logMessage != null)
                            {
                                logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}]   发现进程: {process.ProcessName} (PID: {process.Id})");
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // 忽略无法访问的进程
                    }
                }

                if (detectedProcesses.Count > 0 && logMessage != null)
                {
                    logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 检测到 {detectedProcesses.Count} 个Autodesk相关进程");
                }
            }
            catch (Exception ex)
            {
                if (logMessage != null)
                {
                    logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 进程检测失败：{ex.Message}");
                }
            }

            return detectedProcesses;
        }

        /// <summary>
        /// 检测进程残留
        /// </summary>
        private List<DetectionResult> DetectProcessResidues(LogMessageDelegate logMessage)
        {
            // Uses the same matching as the detailed variant, but stores entries as 'name (PID: n)
            // - path'. They are logged in that form and only counted for the single
            // DetectionResult.
            List<DetectionResult> results = new List<DetectionResult>();
            List<string> detectedProcesses = new List<string>();

            try
            {
                // 使用Process.GetProcesses()
                Process[] processes = Process.GetProcesses();

                foreach (Process process in processes)
                {
                    try
                    {
                        string processName = process.ProcessName.ToLower();
                        string modulePath = "";

                        // 尝试获取进程路径（可能失败，因为某些系统进程无法访问）
                        try
                        {
                            modulePath = process.MainModule?.FileName ?? "";
                        }
                        catch (Exception)
                        {
                            // 忽略无法获取路径的进程
                        }

                        // 检测Autodesk进程名
                        bool isAutodeskProcess = processName.Contains("autodesk") ||
                                               processName.Contains("adsk") ||
                                               processName.Contains("acad") ||
                                               processName.Contains("3dsmax") ||
                                               processName.Contains("maya") ||
                                               processName.Contains("revit") ||
                                               (!string.IsNullOrEmpty(modulePath) && modulePath.IndexOf("autodesk", StringComparison.OrdinalIgnoreCase) >= 0);

                        // 检测FlexNet Licensing相关进程
                        bool isFlexNetProcess = processName == "adsklicensingagent" ||
                                                processName == "wscommcntr4" ||
                                                processName == "lmu";

                        if (isAutodeskProcess || isFlexNetProcess)
                        {
                            string processInfo = $"{process.ProcessName} (PID: {process.Id})";
                            if (!string.IsNullOrEmpty(modulePath))
                            {
                                processInfo += $" - {modulePath}";
                            }

                            detectedProcesses.Add(processInfo);

                            if (logMessage != null)
                            {
                                logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}]   发现进程: {processInfo}");
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // 忽略无法访问的进程
                    }
                }

                if (detectedProcesses.Count > 0)
                {
                    results.Add(new DetectionResult
                    {
                        ItemName = "进程残留",
                        Status = "发现残留",
                        Details = $"检测到 {detectedProcesses.Count} 个Autodesk相关进程",
                        IsPassed = false,
                        Recommendation = "建议结束这些进程后再进行清理"
                    });
                }
                else
                {
                    results.Add(new DetectionResult
                    {
                        ItemName = "进程残留",
                        Status = "正常",
                        Details = "未发现Autodesk进程残留",
                        IsPassed = true
                    });
                }
            }
            catch (Exception ex)
            {
                results.Add(new DetectionResult
                {
                    ItemName = "进程残留",
                    Status = "检测失败",
                    Details = ex.Message,
                    IsPassed = false,
                    Recommendation = "请检查进程访问权限"
                });

                if (logMessage != null)
                {
                    logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 进程检测失败：{ex.Message}");
                }
            }

            return results;
        }

        /// <summary>
        /// 检测卸载信息残留（返回详细的卸载项列表）
        /// </summary>
        private List<string> DetectUninstallResiduesDetailed(LogMessageDelegate logMessage)
        {
            // Looks only at the 64-bit HKLM Uninstall key. An entry is listed when it has a
            // DisplayName and either that name or the Publisher contains 'Autodesk', ignoring
            // case. The test is narrower than SearchUninstallKeys: no product keywords, no
            // exclusion list, and no WOW6432Node or HKCU. Entries read 'subKeyName|DisplayName',
            // for example '{GUID}|Autodesk Revit'. An error on one entry skips that entry.
            List<string> detectedItems = new List<string>();

            try
            {
                // 检查程序和功能中的残留
                using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                using (RegistryKey uninstallKey = baseKey.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall"))
                {
                    if (uninstallKey != null)
                    {
                        foreach (string subKeyName in uninstallKey.GetSubKeyNames())
                        {
                            try
                            {
                                using (RegistryKey subKey = uninstallKey.OpenSubKey(subKeyName))
                                {
                                    if (subKey != null)
                                    {
                                        object displayName = subKey.GetValue("DisplayName");
                                        object publisher = subKey.GetValue("Publisher");

                                        // An entry without a DisplayName is not listed, whatever
                                        // its Publisher says.
                                        if (displayName != null)
                                        {
                                            string name = displayName.ToString();
                                            if (name.IndexOf("Autodesk", StringComparison.OrdinalIgnoreCase) >= 0 ||
                                                (publisher != null && publisher.ToString().IndexOf("Autodesk", StringComparison.OrdinalIgnoreCase) >= 0))
                                            {
                                                string itemInfo = $"{subKeyName}|{name}";
                                                detectedItems.Add(itemInfo);

                                                if (logMessage != null)
                                                {
                                                    logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}]   发现卸载项: {name}");
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception)
                            {
                                // 忽略无法访问的子项
                            }
                        }
                    }
                }

                if (detectedItems.Count > 0 && logMessage != null)
                {
                    logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 检测到 {detectedItems.Count} 个Autodesk卸载信息项");
                }
            }
            catch (Exception ex)
            {
                if (logMessage != null)
                {
                    logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 卸载信息检测失败：{ex.Message}");
                }
            }

            return detectedItems;
        }

        /// <summary>
        /// 检测卸载信息残留
        /// </summary>
        private List<DetectionResult> DetectUninstallResidues(LogMessageDelegate logMessage)
        {
            // Runs the same scan as DetectUninstallResiduesDetailed but keeps only DisplayName
            // strings. Its Recommendation says the entries may be products that are still
            // installed, since the scan does not tell the two apart.
            List<DetectionResult> results = new List<DetectionResult>();
            List<string> detectedItems = new List<string>();

            try
            {
                // 检查程序和功能中的残留
                using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                using (RegistryKey uninstallKey = baseKey.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall"))
                {
                    if (uninstallKey != null)
                    {
                        foreach (string subKeyName in uninstallKey.GetSubKeyNames())
                        {
                            try
                            {
                                using (RegistryKey subKey = uninstallKey.OpenSubKey(subKeyName))
                                {
                                    if (subKey != null)
                                    {
                                        object displayName = subKey.GetValue("DisplayName");
                                        object publisher = subKey.GetValue("Publisher");

                                        if (displayName != null)
                                        {
                                            string name = displayName.ToString();
                                            if (name.IndexOf("Autodesk", StringComparison.OrdinalIgnoreCase) >= 0 ||
                                                (publisher != null && publisher.ToString().IndexOf("Autodesk", StringComparison.OrdinalIgnoreCase) >= 0))
                                            {
                                                detectedItems.Add(name);

                                                if (logMessage != null)
                                                {
                                                    logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}]   发现卸载项: {name}");
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception)
                            {
                                // 忽略无法访问的子项
                            }
                        }
                    }
                }

                if (detectedItems.Count > 0)
                {
                    results.Add(new DetectionResult
                    {
                        ItemName = "卸载信息残留",
                        Status = "发现残留",
                        Details = $"检测到 {detectedItems.Count} 个Autodesk卸载信息项",
                        IsPassed = false,
                        Recommendation = "这些可能是已安装的Autodesk产品，或卸载残留"
                    });
                }
                else
                {
                    results.Add(new DetectionResult
                    {
                        ItemName = "卸载信息残留",
                        Status = "正常",
                        Details = "未发现Autodesk卸载信息残留",
                        IsPassed = true
                    });
                }
            }
            catch (Exception ex)
            {
                results.Add(new DetectionResult
                {
                    ItemName = "卸载信息残留",
                    Status = "检测失败",
                    Details = ex.Message,
                    IsPassed = false,
                    Recommendation = "请检查注册表访问权限"
                });

                if (logMessage != null)
                {
                    logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 卸载信息检测失败：{ex.Message}");
                }
            }

            return results;
        }

        /// <summary>
        /// 检测安装目录残留（从注册表读取安装位置进行深度检测）
        /// 动态遍历多级注册表路径
        /// </summary>
        private List<InstallDirectoryInfo> DetectInstallDirectoriesDetailed(LogMessageDelegate logMessage)
        {
            // Collects existing folders named by install-location values anywhere under
            // HKLM\SOFTWARE\Autodesk (64-bit view, up to ten levels), then drops any folder nested
            // inside another one found. uniquePaths is shared by the whole recursive scan, so each
            // folder is recorded once, with the registry key where it was first seen.
            List<InstallDirectoryInfo> installDirs = new List<InstallDirectoryInfo>();
            HashSet<string> uniquePaths = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            try
            {
                // 检测HKLM\SOFTWARE\Autodesk下的所有子项
                if (logMessage != null)
                    logMessage.Invoke("正在检测注册表中的安装路径...");

                // 从HKLM\SOFTWARE\Autodesk开始动态遍历所有子项
                ScanAutodeskRegistryForInstallDirs(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk", installDirs, uniquePaths, logMessage);

                // 过滤子路径（如果父路径已存在，则过滤掉子路径）
                installDirs = FilterSubPaths(installDirs, logMessage);

                // The count is taken after FilterSubPaths, so nested folders dropped there are not
                // included.
                if (installDirs.Count > 0 && logMessage != null)
                {
                    logMessage.Invoke($"检测到 {installDirs.Count} 个安装目录");
                }
            }
            catch (Exception ex)
            {
                if (logMessage != null)
                {
                    logMessage.Invoke($"安装目录检测失败：{ex.Message}");
                }
            }

            return installDirs;
        }

        /// <summary>
        /// 过滤子路径（如果父路径已存在，则过滤掉子路径）
        /// </summary>
        private List<InstallDirectoryInfo> FilterSubPaths(List<InstallDirectoryInfo> installDirs, LogMessageDelegate logMessage)
        {
            // Keeps only folders that are not nested in another kept folder. Sorting by length
            // puts a parent before its children, and the separator check stops siblings that share
            // a prefix from being treated as nested. Example: C:\A\Maya, C:\A\Maya\bin and
            // C:\A\MayaX give C:\A\Maya and C:\A\MayaX. OrderBy is stable, so equal-length paths
            // keep their input order. Empty input gives an empty list.
            List<InstallDirectoryInfo> filteredDirs = new List<InstallDirectoryInfo>();
            
            // 按路径长度排序，先处理较短的路径（父路径）
            var sortedDirs = installDirs.OrderBy(d => d.Path.Length).ToList();
            
            foreach (var dir in sortedDirs)
            {
                bool isSubPath = false;
                string normalizedPath = dir.Path.TrimEnd('\\', '/');
                
                // 检查是否是已添加路径的子路径
                foreach (var existing in filteredDirs)
                {
                    string existingPath = existing.Path.TrimEnd('\\', '/');
                    // 如果当前路径是已添加路径的子路径（带路径分隔符）
                    if (normalizedPath.Length > existingPath.Length &&
                        normalizedPath.StartsWith(existingPath, StringComparison.OrdinalIgnoreCase))
                    {
                        // This character exists because normalizedPath is strictly longer than
                        // existingPath. It must be '\' or '/' for a real parent-child relation.
                        char nextChar = normalizedPath[existingPath.Length];
                        if (nextChar == '\\' || nextChar == '/')
                        {
                            isSubPath = true;
                            if (logMessage != null)
                                logMessage.Invoke($"过滤子路径: {dir.Path} (父路径: {existing.Path})");
                            break;
                        }
                    }
                }
                
                if (!isSubPath)
                {
                    filteredDirs.Add(dir);
                }
            }
            
            return filteredDirs;
        }

        /// <summary>
        /// 递归扫描Autodesk注册表键，递归查找安装目录信息
        /// </summary>
        private void ScanAutodeskRegistryForInstallDirs(
            RegistryHive hive,
            string basePath,
            List<InstallDirectoryInfo> installDirs,
            HashSet<string> uniquePaths,
            LogMessageDelegate logMessage,
            int maxDepth = 10,
            int currentDepth = 0)
        {
            // currentDepth is 0 at SOFTWARE\Autodesk, so with the default maxDepth of 10, keys
            // down to nine levels below it are read. At each key the values Location,
            // InstallationLocation, InstallLocation, Path, InstallPath (only under Add-Ons or
            // MotionBuilder paths) and MAYA_INSTALL_LOCATION are checked in that order. A value
            // counts only if it names an existing folder not already in uniquePaths; for Path, the
            // parent folder of an existing file also counts. Each call reopens the base key, and
            // errors end only the current branch.
            if (currentDepth >= maxDepth)
                return;

            try
            {
                using (RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, RegistryView.Registry64))
                using (RegistryKey key = baseKey.OpenSubKey(basePath))
                {
                    if (key == null) return;

                    // 构建完整的来源注册表路径
                    string hiveStr = hive == RegistryHive.LocalMachine ? "HKEY_LOCAL_MACHINE" : hive == RegistryHive.CurrentUser ? "HKEY_CURRENT_USER" : hive.ToString();
                    // Example: base SOFTWARE\Autodesk\Maya gives
                    // 'HKEY_LOCAL_MACHINE\SOFTWARE\Autodesk\Maya'. The Path and InstallPath
                    // branches append ' (Path)' or ' (InstallPath)'; the other branches store the
                    // path bare.
                    string fullSourcePath = $"{hiveStr}\\{basePath}";

                    // 检查当前键下是否有安装目录相关的值
                    // 检查常见的安装目录值名称
                    object location = key.GetValue("Location");
                    if (location != null)
                    {
                        // Directory.Exists is tested on the trimmed value before trailing
                        // separators are removed, and the stored form drops them, so '
                        // C:\Apps\Maya\ ' is stored as 'C:\Apps\Maya'. A value naming a folder
                        // that does not exist is ignored.
                        string loc = location.ToString().Trim();
                        if (!string.IsNullOrEmpty(loc) && Directory.Exists(loc))
                        {
                            string normalizedPath = loc.TrimEnd('\\', '/');
                            if (uniquePaths.Add(normalizedPath))
                            {
                                installDirs.Add(new InstallDirectoryInfo
                                {
                                    Path = normalizedPath,
                                    SourceRegistry = fullSourcePath
                                });
                                if (logMessage != null)
                                    logMessage.Invoke($"发现安装目录: {normalizedPath}");
                            }
                        }
                    }

                    // 检查InstallationLocation
                    object installLocation = key.GetValue("InstallationLocation");
                    if (installLocation != null)
                    {
                        string instLoc = installLocation.ToString().Trim();
                        if (!string.IsNullOrEmpty(instLoc) && Directory.Exists(instLoc))
                        {
                            string normalizedPath = instLoc.TrimEnd('\\', '/');
                            if (uniquePaths.Add(normalizedPath))
                            {
                                installDirs.Add(new InstallDirectoryInfo
                                {
                                    Path = normalizedPath,
                                    SourceRegistry = fullSourcePath
                                });
                                if (logMessage != null)
                                    logMessage.Invoke($"发现安装目录: {normalizedPath}");
                            }
                        }
                    }

                    // 检查InstallLocation
                    object installLocation2 = key.GetValue("InstallLocation");
                    if (installLocation2 != null)
                    {
                        string instLoc2 = installLocation2.ToString().Trim();
                        if (!string.IsNullOrEmpty(instLoc2) && Directory.Exists(instLoc2))
                        {
                            string normalizedPath = instLoc2.TrimEnd('\\', '/');
                            if (uniquePaths.Add(normalizedPath))
                            {
                                installDirs.Add(new InstallDirectoryInfo
                                {
                                    Path = normalizedPath,
                                    SourceRegistry = fullSourcePath
                                });
                                if (logMessage != null)
                                    logMessage.Invoke($"发现安装目录: {normalizedPath}");
                            }
                        }
                    }

                    // 检查Path（可能是完整路径或目录）
                    object pathValue = key.GetValue("Path");
                    if (pathValue != null)
                    {
                        string pathStr = pathValue.ToString().Trim();
                        if (!string.IsNullOrEmpty(pathStr))
                        {
                            string normalizedPath = pathStr.TrimEnd('\\', '/');
                            // 如果Path是文件路径，取目录
                            if (File.Exists(normalizedPath))
                            {
                                // If the Path value names an existing file, its folder is used
                                // instead, so 'C:\Apps\Tool\tool.exe' yields 'C:\Apps\Tool'.
                                // Otherwise the value itself must be an existing folder.
                                normalizedPath = Path.GetDirectoryName(normalizedPath);
                            }
                            if (!string.IsNullOrEmpty(normalizedPath) && Directory.Exists(normalizedPath))
                            {
                                normalizedPath = normalizedPath.TrimEnd('\\', '/');
                                if (uniquePaths.Add(normalizedPath))
                                {
                                    installDirs.Add(new InstallDirectoryInfo
                                    {
                                        Path = normalizedPath,
                                        SourceRegistry = fullSourcePath + " (Path)"
                                    });
                                    if (logMessage != null)
                                        logMessage.Invoke($"发现安装目录(Path): {normalizedPath}");
                                }
                            }
                        }
                    }

                    // 如果是Add-Ons或MotionBuilder下，检查InstallPath
                    if (basePath.IndexOf("Add-Ons", StringComparison.OrdinalIgnoreCase) >= 0 ||
                        basePath.IndexOf("MotionBuilder", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        object installPath = key.GetValue("InstallPath");
                        if (installPath != null)
                        {
                            string instPath = installPath.ToString().Trim();
                            if (!string.IsNullOrEmpty(instPath) && Directory.Exists(instPath))
                            {
                                string normalizedPath = instPath.TrimEnd('\\', '/');
                                if (uniquePaths.Add(normalizedPath))
                                {
                                    installDirs.Add(new InstallDirectoryInfo
                                    {
                                        Path = normalizedPath,
                                        SourceRegistry = fullSourcePath + " (InstallPath)"
                                    });
                                    if (logMessage != null)
                                        logMessage.Invoke($"发现安装目录(InstallPath): {normalizedPath}");
                                }
                            }
                        }
                    }

                    // 如果是Maya的MAYA_INSTALL_LOCATION
                    object mayaInstallLoc = key.GetValue("MAYA_INSTALL_LOCATION");
                    if (mayaInstallLoc != null)
                    {
                        string mayaLoc = mayaInstallLoc.ToString().Trim();
                        if (!string.IsNullOrEmpty(mayaLoc) && Directory.Exists(mayaLoc))
                        {
                            string normalizedPath = mayaLoc.TrimEnd('\\', '/');
                            if (uniquePaths.Add(normalizedPath))
                            {
                                installDirs.Add(new InstallDirectoryInfo
                                {
                                    Path = normalizedPath,
                                    SourceRegistry = fullSourcePath
                                });
                                if (logMessage != null)
                                    logMessage.Invoke($"发现安装目录: {normalizedPath}");
                            }
                        }
                    }

                    // 递归扫描子键
                    foreach (string subKeyName in key.GetSubKeyNames())
                    {
                        try
                        {
                            string subPath = string.IsNullOrEmpty(basePath) ? subKeyName : basePath + @"\" + subKeyName;
                            ScanAutodeskRegistryForInstallDirs(hive, subPath, installDirs, uniquePaths, logMessage, maxDepth, currentDepth + 1);
                        }
                        catch (Exception)
                        {
                            // 忽略子键扫描错误
                        }
                    }
                }
            }
            catch (Exception)
            {
                // 忽略扫描错误
            }
        }

        /// <summary>
        /// 扫描Autodesk产品键，查找安装目录
        /// </summary>
        private void ScanAutodeskProductForInstallDirs(
            RegistryHive hive,
            string productPath,
            List<InstallDirectoryInfo> installDirs,
            HashSet<string> uniquePaths,
            LogMessageDelegate logMessage)
        {
            // Reads the 'Installdir' value from a product key, its child keys and their child
            // keys, which is three levels. Each existing folder not yet in uniquePaths is
            // recorded, with the exact key it came from as SourceRegistry. Registry value names
            // are matched without case, so a value named 'InstallDir' is found too. Each level has
            // its own try, so an unreadable child skips only that child.
            try
            {
                using (RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, RegistryView.Registry64))
                using (RegistryKey key = baseKey.OpenSubKey(productPath))
                {
                    if (key == null) return;

                    // 先从产品键本身读取
                    object installDir = key.GetValue("Installdir");
                    if (installDir != null)
                    {
                        string installDirStr = installDir.ToString().Trim();
                        if (!string.IsNullOrEmpty(installDirStr) && Directory.Exists(installDirStr))
                        {
                            string normalizedPath = installDirStr.TrimEnd('\\', '/');
                            if (uniquePaths.Add(normalizedPath))
                            {
                                string hiveStr = hive == RegistryHive.LocalMachine ? "HKEY_LOCAL_MACHINE" : hive == RegistryHive.CurrentUser ? "HKEY_CURRENT_USER" : hive.ToString();
                                string fullSourcePath = $"{hiveStr}\\{productPath}";
                                installDirs.Add(new InstallDirectoryInfo
                                {
                                    Path = normalizedPath,
                                    SourceRegistry = fullSourcePath
                                });
                                if (logMessage != null)
                                    logMessage.Invoke($"发现安装目录: {normalizedPath}");
                            }
                        }
                    }

                    // 检查子键（支持版本号子键和平台子键，最多支持2层）
                    foreach (string subKeyName in key.GetSubKeyNames())
                    {
                        try
                        {
                            string subKeyPath = productPath + @"\" + subKeyName;
                            using (RegistryKey subKey = baseKey.OpenSubKey(subKeyPath))
                            {
                                if (subKey == null) continue;

                                // 从二级子键读取
                                object subInstallDir = subKey.GetValue("Installdir");
                                if (subInstallDir != null)
                                {
                                    string installDirStr = subInstallDir.ToString().Trim();
                                    if (!string.IsNullOrEmpty(installDirStr) && Directory.Exists(installDirStr))
                                    {
                                        string normalizedPath = installDirStr.TrimEnd('\\', '/');
                                        if (uniquePaths.Add(normalizedPath))
                                        {
                                            string hiveStr = hive == RegistryHive.LocalMachine ? "HKEY_LOCAL_MACHINE" : hive == RegistryHive.CurrentUser ? "HKEY_CURRENT_USER" : hive.ToString();
                                            string fullSourcePath = $"{hiveStr}\\{subKeyPath}";
                                            installDirs.Add(new InstallDirectoryInfo
                                            {
                                                Path = normalizedPath,
                                                SourceRegistry = fullSourcePath
                                            });
                                            if (logMessage != null)
                                                logMessage.Invoke($"发现安装目录: {normalizedPath}");
                                        }
                                    }
                                }

                                // 再检查三级子键（版本+平台）
                                foreach (string thirdLevelKeyName in subKey.GetSubKeyNames())
                                {
                                    try
                                    {
                                        string thirdLevelKeyPath = subKeyPath + @"\" + thirdLevelKeyName;
                                        using (RegistryKey thirdLevelKey = baseKey.OpenSubKey(thirdLevelKeyPath))
                                        {
                                            if (thirdLevelKey == null) continue;

                                            object thirdInstallDir = thirdLevelKey.GetValue("Installdir");
                                            if (thirdInstallDir != null)
                                            {
                                                string installDirStr = thirdInstallDir.ToString().Trim();
                                                if (!string.IsNullOrEmpty(installDirStr) && Directory.Exists(installDirStr))
                                                {
                                                    string normalizedPath = installDirStr.TrimEnd('\\', '/');
                                                    if (uniquePaths.Add(normalizedPath))
                                                    {
                                                        string hiveStr = hive == RegistryHive.LocalMachine ? "HKEY_LOCAL_MACHINE" : hive == RegistryHive.CurrentUser ? "HKEY_CURRENT_USER" : hive.ToString();
                                                        string fullSourcePath = $"{hiveStr}\\{thirdLevelKeyPath}";
                                                        installDirs.Add(new InstallDirectoryInfo
                                                        {
                                                            Path = normalizedPath,
                                                            SourceRegistry = fullSourcePath
                                                        });
                                                        if (logMessage != null)
                                                            logMessage.Invoke($"发现安装目录: {normalizedPath}");
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 扫描卸载注册表，查找DisplayName包含Autodesk的项
        /// </summary>
        private void ScanUninstallRegistryForInstallDirs(
            RegistryHive hive,
            List<InstallDirectoryInfo> installDirs,
            HashSet<string> uniquePaths,
            LogMessageDelegate logMessage)
        {
            // In the given hive's 64-bit Uninstall key, selects entries whose DisplayName or
            // Publisher contains 'Autodesk' (ignoring case). It records existing folders from
            // their Location, InstallationLocation, InstallLocation, Path, InstallPath and
            // MAYA_INSTALL_LOCATION values. SourceRegistry names the entry plus the value in
            // parentheses, for example '...\Uninstall\{GUID} (InstallLocation)'. Here the
            // existence test runs on the fully trimmed form.
            try
            {
                using (RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, RegistryView.Registry64))
                using (RegistryKey uninstallKey = baseKey.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall"))
                {
                    if (uninstallKey == null) return;

                    foreach (string subKeyName in uninstallKey.GetSubKeyNames())
                    {
                        try
                        {
                            using (RegistryKey subKey = uninstallKey.OpenSubKey(subKeyName))
                            {
                                if (subKey == null) continue;

                                // 检查DisplayName和Publisher
                                object displayName = subKey.GetValue("DisplayName");
                                object publisher = subKey.GetValue("Publisher");

                                bool isAutodeskProduct = false;

                                // DisplayName is tested first, and Publisher only if DisplayName
                                // did not match. Either one is enough; an entry with neither value
                                // is skipped.
                                if (displayName != null && displayName.ToString().IndexOf("Autodesk", StringComparison.OrdinalIgnoreCase) >= 0)
                                {
                                    isAutodeskProduct = true;
                                }
                                else if (publisher != null && publisher.ToString().IndexOf("Autodesk", StringComparison.OrdinalIgnoreCase) >= 0)
                                {
                                    isAutodeskProduct = true;
                                }

                                if (!isAutodeskProduct) continue;

                                // 构建完整的来源注册表路径
                                string hiveStr = hive == RegistryHive.LocalMachine ? "HKEY_LOCAL_MACHINE" : hive == RegistryHive.CurrentUser ? "HKEY_CURRENT_USER" : hive.ToString();
                                string fullSourcePath = $"{hiveStr}\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{subKeyName}";

                                // 检查多个可能的安装目录值
                                object location = subKey.GetValue("Location");
                                if (location != null)
                                {
                                    string locStr = location.ToString().Trim();
                                    if (!string.IsNullOrEmpty(locStr))
                                    {
                                        string normalizedPath = locStr.TrimEnd('\\', '/');
                                        if (Directory.Exists(normalizedPath) && uniquePaths.Add(normalizedPath))
                                        {
                                            installDirs.Add(new InstallDirectoryInfo
                                            {
                                                Path = normalizedPath,
                                                SourceRegistry = fullSourcePath + " (Location)"
                                            });
                                            if (logMessage != null)
                                                logMessage.Invoke($"发现安装目录: {normalizedPath}");
                                        }
                                    }
                                }

                                object installationLocation = subKey.GetValue("InstallationLocation");
                                if (installationLocation != null)
                                {
                                    string locStr = installationLocation.ToString().Trim();
                                    if (!string.IsNullOrEmpty(locStr))
                                    {
                                        string normalizedPath = locStr.TrimEnd('\\', '/');
                                        if (Directory.Exists(normalizedPath) && uniquePaths.Add(normalizedPath))
                                        {
                                            installDirs.Add(new InstallDirectoryInfo
                                            {
                                                Path = normalizedPath,
                                                SourceRegistry = fullSourcePath + " (InstallationLocation)"
                                            });
                                            if (logMessage != null)
                                                logMessage.Invoke($"发现安装目录: {normalizedPath}");
                                        }
                                    }
                                }

                                object installLocation = subKey.GetValue("InstallLocation");
                                if (installLocation != null)
                                {
                                    string locStr = installLocation.ToString().Trim();
                                    if (!string.IsNullOrEmpty(locStr))
                                    {
                                        string normalizedPath = locStr.TrimEnd('\\', '/');
                                        if (Directory.Exists(normalizedPath) && uniquePaths.Add(normalizedPath))
                                        {
                                            installDirs.Add(new InstallDirectoryInfo
                                            {
                                                Path = normalizedPath,
                                                SourceRegistry = fullSourcePath + " (InstallLocation)"
                                            });
                                            if (logMessage != null)
                                                logMessage.Invoke($"发现安装目录: {normalizedPath}");
                                        }
                                    }
                                }

                                // 检查Path（路径值）
                                object pathValue = subKey.GetValue("Path");
                                if (pathValue != null)
                                {
                                    string pathStr = pathValue.ToString().Trim();
                                    if (!string.IsNullOrEmpty(pathStr))
                                    {
                                        string normalizedPath = pathStr.TrimEnd('\\', '/');
                                        // 如果Path是文件路径，取目录
                                        if (File.Exists(normalizedPath))
                                        {
                                            normalizedPath = Path.GetDirectoryName(normalizedPath);
                                        }
                                        if (!string.IsNullOrEmpty(normalizedPath) && Directory.Exists(normalizedPath) && uniquePaths.Add(normalizedPath))
                                        {
                                            installDirs.Add(new InstallDirectoryInfo
                                            {
                                                Path = normalizedPath,
                                                SourceRegistry = fullSourcePath + " (Path)"
                                            });
                                            if (logMessage != null)
                                                logMessage.Invoke($"发现安装目录(Path): {normalizedPath}");
                                        }
                                    }
                                }

                                // 检查特定字段
                                // Add-Ons和MotionBuilder的InstallPath
                                string productName = displayName != null ? displayName.ToString() : fullSourcePath;
                                // Without a DisplayName the full source path is tested instead. An
                                // entry counts for InstallPath only if its DisplayName, or failing
                                // that its key path, contains 'Add-Ons' or 'MotionBuilder'.
                                if (productName.IndexOf("Add-Ons", StringComparison.OrdinalIgnoreCase) >= 0 ||
                                    productName.IndexOf("MotionBuilder", StringComparison.OrdinalIgnoreCase) >= 0)
                                {
                                    object installPath = subKey.GetValue("InstallPath");
                                    if (installPath != null)
                                    {
                                        string pathStr = installPath.ToString().Trim();
                                        if (!string.IsNullOrEmpty(pathStr))
                                        {
                                            string normalizedPath = pathStr.TrimEnd('\\', '/');
                                            if (Directory.Exists(normalizedPath) && uniquePaths.Add(normalizedPath))
                                            {
                                                installDirs.Add(new InstallDirectoryInfo
                                                {
                                                    Path = normalizedPath,
                                                    SourceRegistry = fullSourcePath + " (InstallPath)"
                                                });
                                                if (logMessage != null)
                                                    logMessage.Invoke($"发现安装目录(InstallPath): {normalizedPath}");
                                            }
                                        }
                                    }
                                }

                                // Maya的MAYA_INSTALL_LOCATION
                                object mayaInstallLoc = subKey.GetValue("MAYA_INSTALL_LOCATION");
                                if (mayaInstallLoc != null)
                                {
                                    string locStr = mayaInstallLoc.ToString().Trim();
                                    if (!string.IsNullOrEmpty(locStr))
                                    {
                                        string normalizedPath = locStr.TrimEnd('\\', '/');
                                        if (Directory.Exists(normalizedPath) && uniquePaths.Add(normalizedPath))
                                        {
                                            installDirs.Add(new InstallDirectoryInfo
                                            {
                                                Path = normalizedPath,
                                                SourceRegistry = fullSourcePath + " (MAYA_INSTALL_LOCATION)"
                                            });
                                            if (logMessage != null)
                                                logMessage.Invoke($"发现安装目录: {normalizedPath}");
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {
                            // 忽略单个子项的错误
                        }
                    }
                }
            }
            catch (Exception)
            {
                // 忽略整体扫描错误
            }
        }


        /// <summary>
        /// 检测桌面和开始菜单残留（返回详细的路径列表）
        /// </summary>
        private List<DesktopStartMenuItem> DetectDesktopAndStartMenuResiduesDetailed(LogMessageDelegate logMessage)
        {
            // Gathers .lnk files from the public and user desktops, the 'Autodesk' folders in the
            // common and per-user start menu Programs folders, and top-level common Programs
            // folders whose names contain one of six product words. uniquePaths ignores case, so
            // the common Autodesk folder is listed once even though the folder scan below finds it
            // again. In the per-user start menu, only the one Autodesk folder is checked.
            List<DesktopStartMenuItem> detectedItems = new List<DesktopStartMenuItem>();
            HashSet<string> uniquePaths = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            try
            {
                // 检测公共桌面
                string commonDesktop = @"C:\Users\Public\Desktop";
                if (Directory.Exists(commonDesktop))
                {
                    ScanDirectoryForAutodeskItems(commonDesktop, detectedItems, uniquePaths, "桌面", logMessage);
                }

                // 检测用户桌面
                try
                {
                    string userDesktop = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                    if (!string.IsNullOrEmpty(userDesktop) && Directory.Exists(userDesktop))
                    {
                        // The set is shared with the public-desktop scan, so a shortcut path
                        // reported there is not added a second time.
                        ScanDirectoryForAutodeskItems(userDesktop, detectedItems, uniquePaths, "桌面", logMessage);
                    }
                }
                catch (Exception)
                {
                }

                // 检测开始菜单（公共）
                string commonStartMenu = @"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk";
                // Exists is checked before Add, so a folder that does not exist never enters the
                // set. The same string produced later by GetDirectories(startMenuBase) is then
                // rejected as a duplicate.
                if (Directory.Exists(commonStartMenu) && uniquePaths.Add(commonStartMenu))
                {
                    detectedItems.Add(new DesktopStartMenuItem { Type = "开始菜单", Path = commonStartMenu });
                    if (logMessage != null)
                        logMessage.Invoke($"发现开始菜单目录: {commonStartMenu}");
                }

                // 检测开始菜单（用户）
                try
                {
                    // ApplicationData resolves to the roaming AppData folder. The per-user
                    // Programs\Autodesk folder is taken whole as one item, not shortcut by
                    // shortcut.
                    string userStartMenu = Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                        "Microsoft", "Windows", "Start Menu", "Programs", "Autodesk");
                    if (Directory.Exists(userStartMenu) && uniquePaths.Add(userStartMenu))
                    {
                        detectedItems.Add(new DesktopStartMenuItem { Type = "开始菜单", Path = userStartMenu });
                        if (logMessage != null)
                            logMessage.Invoke($"发现开始菜单目录: {userStartMenu}");
                    }
                }
                catch (Exception)
                {
                }

                // 检查开始菜单下的所有Autodesk文件夹
                string startMenuBase = @"C:\ProgramData\Microsoft\Windows\Start Menu\Programs";
                if (Directory.Exists(startMenuBase))
                {
                    try
                    {
                        foreach (string dir in Directory.GetDirectories(startMenuBase))
                        {
                            string dirName = Path.GetFileName(dir);
                            // Plain case-insensitive substring tests, with no word boundaries or
                            // exclusion list, so any folder name containing 'Maya' counts. Only
                            // direct children of the common Programs folder are examined.
                            if (dirName.IndexOf("Autodesk", StringComparison.OrdinalIgnoreCase) >= 0 ||
                                dirName.IndexOf("AutoCAD", StringComparison.OrdinalIgnoreCase) >= 0 ||
                                dirName.IndexOf("3ds Max", StringComparison.OrdinalIgnoreCase) >= 0 ||
                                dirName.IndexOf("Maya", StringComparison.OrdinalIgnoreCase) >= 0 ||
                                dirName.IndexOf("Revit", StringComparison.OrdinalIgnoreCase) >= 0 ||
                                dirName.IndexOf("Inventor", StringComparison.OrdinalIgnoreCase) >= 0)
                            {
                                if (uniquePaths.Add(dir))
                                {
                                    detectedItems.Add(new DesktopStartMenuItem { Type = "开始菜单", Path = dir });
                                    if (logMessage != null)
                                        logMessage.Invoke($"发现开始菜单目录: {dir}");
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                if (logMessage != null)
                {
                    logMessage.Invoke($"桌面和开始菜单检测失败：{ex.Message}");
                }
            }

            return detectedItems;
        }

        /// <summary>
        /// 扫描目录中的Autodesk相关项目
        /// </summary>
        private void ScanDirectoryForAutodeskItems(
            string directory,
            List<DesktopStartMenuItem> items,
            HashSet<string> uniquePaths,
            string type,
            LogMessageDelegate logMessage)
        {
            try
            {
                // Tests only the .lnk shortcuts directly in the directory; other files, subfolders
                // and their contents are never looked at. The lower-cased file name is matched
                // against this fixed list, so the exclusion list does not apply.
                if (!Directory.Exists(directory)) return;

                foreach (string file in Directory.GetFiles(directory))
                {
                    try
                    {
                        string fileName = Path.GetFileName(file).ToLower();
                        // A file whose lower-cased name does not end in '.lnk' is passed over, so
                        // 'AutoCAD.url' is not reported.
                        if (!fileName.EndsWith(".lnk")) continue;
                        if (fileName.Contains("autodesk") || fileName.Contains("autocad") ||
                            fileName.Contains("3dsmax") || fileName.Contains("3ds max") ||
                            fileName.Contains("maya") || fileName.Contains("revit") ||
                            fileName.Contains("inventor") || fileName.Contains("civil3d") ||
                            fileName.Contains("plant3d") || fileName.Contains("navisworks") ||
                            fileName.Contains("motionbuilder") || fileName.Contains("mudbox"))
                        {
                            // The set is shared with the caller and ignores case, so a shortcut
                            // path already reported by another scan is not added twice.
                            if (uniquePaths.Add(file))
                            {
                                items.Add(new DesktopStartMenuItem { Type = type, Path = file });
                                if (logMessage != null)
                                    logMessage.Invoke($"发现{type}文件: {file}");
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 检测残留（详细检测，用于清理）
        /// </summary>
        public List<ResidueItem> DetectResidues(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage)
        {
            // Runs seven detailed scans as parallel tasks and converts each scan's strings into
            // ResidueItem records, appended to the shared residues list under lockObject. Each
            // task increments completedTasks in its success path or, after an error, in its catch.
            // A separate polling task turns that count into progress. The delegates are called
            // from thread-pool threads, possibly several at once, so a caller that updates UI must
            // marshal the calls itself. Item order depends on which scan finishes first and can
            // differ between runs.
            List<ResidueItem> residues = new List<ResidueItem>();

            // 线程安全的进度更新
            object lockObject = new object();
            int completedTasks = 0;
            // totalTasks has to equal the number of scan tasks that increment completedTasks. With
            // a larger value the polling loop below never reaches its exit; with a smaller one it
            // stops early.
            int totalTasks = 7; // 7个不同的检测方法

            logMessage?.Invoke("开始并行检测...");
            updateProgress?.Invoke(0);

            // 创建并行任务
            var tasks = new List<Task>();

            // 注册表检测任务
            tasks.Add(Task.Factory.StartNew(() =>
            {
                try
                {
                    logMessage?.Invoke("正在检测注册表...");
                    // Entries come back as '<hive>|<key path>', hive being the RegistryHive
                    // name, e.g. 'LocalMachine|SOFTWARE\X'.
                    var registryResidues = DetectRegistryResiduesDetailed(msg => logMessage?.Invoke(msg));
                    lock (lockObject)
                    {
                        foreach (var r in registryResidues)
                        {
                            // 'LocalMachine|SOFTWARE\Autodesk' gives Path 'SOFTWARE\Autodesk' and
                            // DeleteAction 'REGISTRY|LocalMachine|SOFTWARE\Autodesk'. A string
                            // with no '|' keeps itself as Path.
                            string[] parts = r.Split('|');
                            residues.Add(new ResidueItem
                            {
                                Type = "注册表",
                                Path = parts.Length > 1 ? parts[1] : r,
                                Details = r,
                                DeleteAction = "REGISTRY|" + r
                            });
                        }
                        completedTasks++;
                        logMessage?.Invoke($"注册表检测完成，发现 {registryResidues.Count} 项");
                    }
                }
                catch (Exception ex)
                {
                    logMessage?.Invoke($"注册表检测出错: {ex.Message}");
                    lock (lockObject) { completedTasks++; }
                }
            }));

            // 文件/目录 检测任务
            tasks.Add(Task.Factory.StartNew(() =>
            {
                try
                {
                    logMessage?.Invoke("正在检测文件系统...");
                    // Each folder maps directly to a 'FILE|<path>' item; no split is needed
                    // because the strings are plain paths.
                    var filesystemResidues = DetectFileSystemResiduesDetailed(logMessage);
                    lock (lockObject)
                    {
                        foreach (var r in filesystemResidues)
                        {
                            residues.Add(new ResidueItem
                            {
                                Type = "文件/目录",
                                Path = r,
                                Details = r,
                                DeleteAction = "FILE|" + r
                            });
                        }
                        completedTasks++;
                        logMessage?.Invoke($"文件系统检测完成，发现 {filesystemResidues.Count} 项");
                    }
                }
                catch (Exception ex)
                {
                    logMessage?.Invoke($"文件系统检测出错: {ex.Message}");
                    lock (lockObject) { completedTasks++; }
                }
            }));

            // 服务 检测任务
            tasks.Add(Task.Factory.StartNew(() =>
            {
                try
                {
                    logMessage?.Invoke("正在检测服务...");
                    var serviceResidues = DetectServiceResiduesDetailed(logMessage);
                    lock (lockObject)
                    {
                        foreach (var r in serviceResidues)
                        {
                            // 'Svc|Display' becomes Path 'Display' and DeleteAction 'SERVICE|Svc':
                            // the delete tag carries the service name, while Path shows the
                            // display name.
                            string[] parts = r.Split('|');
                            residues.Add(new ResidueItem
                            {
                                Type = "服务",
                                Path = parts.Length > 1 ? parts[1] : parts[0],
                                Details = r,
                                DeleteAction = "SERVICE|" + parts[0]
                            });
                        }
                        completedTasks++;
                        logMessage?.Invoke($"服务检测完成，发现 {serviceResidues.Count} 项");
                    }
                }
                catch (Exception ex)
                {
                    logMessage?.Invoke($"服务检测出错: {ex.Message}");
                    lock (lockObject) { completedTasks++; }
                }
            }));

            // 进程 检测任务
            tasks.Add(Task.Factory.StartNew(() =>
            {
                try
                {
                    logMessage?.Invoke("正在检测进程...");
                    var processResidues = DetectProcessResiduesDetailed(logMessage);
                    lock (lockObject)
                    {
                        foreach (var r in processResidues)
                        {
                            // '1234|acad|C:\X\acad.exe' becomes Path 'acad (PID: 1234)' and
                            // DeleteAction 'PROCESS|1234'. The module path survives only in
                            // Details.
                            string[] parts = r.Split('|');
                            residues.Add(new ResidueItem
                            {
                                Type = "进程",
                                Path = parts.Length > 1 ? parts[1] + " (PID: " + parts[0] + ")" : "PID: " + parts[0],
                                Details = r,
                                DeleteAction = "PROCESS|" + parts[0]
                            });
                        }
                        completedTasks++;
                        logMessage?.Invoke($"进程检测完成，发现 {processResidues.Count} 项");
                    }
                }
                catch (Exception ex)
                {
                    logMessage?.Invoke($"进程检测出错: {ex.Message}");
                    lock (lockObject) { completedTasks++; }
                }
            }));

            // 卸载信息 检测任务
            tasks.Add(Task.Factory.StartNew(() =>
            {
                try
                {
                    logMessage?.Invoke("正在检测卸载信息...");
                    var uninstallResidues = DetectUninstallResiduesDetailed(logMessage);
                    lock (lockObject)
                    {
                        foreach (var r in uninstallResidues)
                        {
                            string[] parts = r.Split('|');
                            // Entries are 'subKeyName|DisplayName'. The delete key is rebuilt
                            // under the 64-bit HKLM Uninstall key only, the one place
                            // DetectUninstallResiduesDetailed reads.
                            string deletePath = "UNINSTALL|LocalMachine|SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\" + parts[0];
                            residues.Add(new ResidueItem
                            {
                                Type = "卸载信息",
                                Path = parts.Length > 1 ? parts[1] : parts[0],
                                Details = r,
                                DeleteAction = deletePath
                            });
                        }
                        completedTasks++;
                        logMessage?.Invoke($"卸载信息检测完成，发现 {uninstallResidues.Count} 项");
                    }
                }
                catch (Exception ex)
                {
                    logMessage?.Invoke($"卸载信息检测出错: {ex.Message}");
                    lock (lockObject) { completedTasks++; }
                }
            }));

            // 安装目录 检测任务
            tasks.Add(Task.Factory.StartNew(() =>
            {
                try
                {
                    logMessage?.Invoke("正在检测安装目录...");
                    var installDirs = DetectInstallDirectoriesDetailed(logMessage);
                    lock (lockObject)
                    {
                        // No deduplication runs across tasks, so a folder found both by the folder
                        // scan and as an install location becomes two items with the same 'FILE|'
                        // tag.
                        foreach (var dir in installDirs)
                        {
                            residues.Add(new ResidueItem
                            {
                                Type = "安装目录",
                                Path = dir.Path,
                                Details = string.IsNullOrEmpty(dir.SourceRegistry) ? dir.Path : $"{dir.Path} (来源: {dir.SourceRegistry})",
                                DeleteAction = "FILE|" + dir.Path,
                                SourceRegistry = dir.SourceRegistry
                            });
                        }
                        completedTasks++;
                        logMessage?.Invoke($"安装目录检测完成，发现 {installDirs.Count} 项");
                    }
                }
                catch (Exception ex)
                {
                    logMessage?.Invoke($"安装目录检测出错: {ex.Message}");
                    lock (lockObject) { completedTasks++; }
                }
            }));

            // 桌面和开始菜单 检测任务
            tasks.Add(Task.Factory.StartNew(() =>
            {
                try
                {
                    logMessage?.Invoke("正在检测桌面和开始菜单...");
                    var desktopStartMenu = DetectDesktopAndStartMenuResiduesDetailed(logMessage);
                    lock (lockObject)
                    {
                        foreach (var item in desktopStartMenu)
                        {
                            // Type is copied from the scan ('桌面' or '开始菜单'), so these items do not
                            // share one fixed label the way the other tasks' items do.
                            residues.Add(new ResidueItem
                            {
                                Type = item.Type,
                                Path = item.Path,
                                Details = item.Path,
                                DeleteAction = "FILE|" + item.Path
                            });
                        }
                        completedTasks++;
                        logMessage?.Invoke($"桌面和开始菜单检测完成，发现 {desktopStartMenu.Count} 项");
                    }
                }
                catch (Exception ex)
                {
                    logMessage?.Invoke($"桌面和开始菜单检测出错: {ex.Message}");
                    lock (lockObject) { completedTasks++; }
                }
            }));

            // 进度报告任务 - 持续报告直到所有主任务完成
            var progressTask = Task.Factory.StartNew(() =>
            {
                // A value is reported only when it exceeds the last one, so progress never goes
                // backwards.
                int lastReportedProgress = 0;

                while (true)
                {
                    // Because the loop sleeps before its first check, 100 is reported here no
                    // sooner than 200 ms after start, even if every scan finishes at once. The
                    // lock keeps the read of completedTasks consistent with the increments made in
                    // the scan tasks.
                    Thread.Sleep(200); // 每200ms报告一次进度

                    lock (lockObject)
                    {
                        // 先检查是否所有任务完成
                        if (completedTasks >= totalTasks)
                        {
                            // 确保最终报告100%
                            if (lastReportedProgress < 100)
                            {
                                updateProgress?.Invoke(100);
                            }
                            break; // 所有任务完成，退出循环
                        }

                        // Scaling by 99 keeps in-progress values below 100. With 3 of 7 done, 3/7
                        // × 99 = 42.43, reported as 42; with 6 of 7 done it is 84. 100 is sent
                        // only once all seven are done.
                        int currentProgress = (int)((double)completedTasks / totalTasks * 99);
                        if (currentProgress > lastReportedProgress)
                        {
                            updateProgress?.Invoke(currentProgress);
                            lastReportedProgress = currentProgress;
                        }
                    }
                }
            });

            // 等待所有任务完成
            Task.WaitAll(tasks.ToArray());
            // Task.WaitAll has returned once all scans finish. Waiting up to one second gives the
            // poller time to see the final count; the call below then sends 100 regardless, so the
            // caller can receive 100 twice.
            progressTask.Wait(1000); // 等待进度任务最后更新（最多1秒）

            // 确保最终进度显示为100%
            updateProgress?.Invoke(100);

            // The total counts items from all seven scans, with no deduplication across scans.
            logMessage?.Invoke($"检测完成！共发现 {residues.Count} 项残留");

            return residues;
        }
    }
}
