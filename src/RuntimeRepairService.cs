/*
 * Inspects the machine's Visual C++ runtimes, .NET Framework releases, DirectX, the Windows
 * Installer service and a fixed set of runtime DLLs, and returns one RuntimeItem per component. It
 * reads HKLM keys, probes system folders and queries the msiserver service to do so.
 * DetectAllRuntimes calls the per-category detectors in a fixed order and reports fixed progress
 * percentages. For each VC++ runtime it merges a registry check and a DLL check into one status.
 * RepairRuntime and RepairAll take those items and dispatch on RuntimeType. The VC++ repair looks
 * for a local installer, then falls back to a VCRuntimeManager download and install. Callbacks are
 * optional and null-checked, and most probe exceptions are swallowed so that a failed probe reads
 * as "not installed".
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Win32;

namespace Norreren
{
    /// <summary>
    /// 运行库修复服务
    /// </summary>
    public class RuntimeRepairService
    {
        /// <summary>
        /// 运行库类型
        /// </summary>
        public enum RuntimeType
        {
            VCRedist,           // Visual C++ 运行库
            DotNetFramework,    // .NET Framework
            DirectX,            // DirectX修复
            WindowsInstaller,   // Windows Installer修复
            SystemDLL,          // 系统DLL修复
            /// <summary>
            /// None of the detectors in this class produce this value, and RepairRuntime has no
            /// case for it, so such an item ends in the default branch and returns a failed
            /// RepairResult.
            /// </summary>
            WindowsUpdate       // Windows更新服务修复
        }
        
        /// <summary>
        /// 运行库项目
        /// </summary>
        public class RuntimeItem
        {
            public string Name { get; set; }
            public string Version { get; set; }
            /// <summary>
            /// Together with IsCorrupted this decides whether an item needs repair: RepairAll and
            /// the DetectAllRuntimes issue count both select items where IsInstalled is false or
            /// IsCorrupted is true.
            /// </summary>
            public bool IsInstalled { get; set; }
            /// <summary>
            /// Only the VC++ rows and the Windows Installer row can set this to true; the .NET,
            /// DirectX and system DLL detectors always store false.
            /// </summary>
            public bool IsCorrupted { get; set; }
            /// <summary>
            /// A short Chinese display string chosen by the detector. Its value is never read back
            /// by this class; repair decisions use the two booleans and Type instead.
            /// </summary>
            public string Status { get; set; }
            /// <summary>
            /// Empty when no problem was found. Otherwise it holds a human-readable reason, such as
            /// how many key DLLs are missing.
            /// </summary>
            public string Issue { get; set; }
            public RuntimeType Type { get; set; }
            /// <summary>
            /// For VC++ rows this is copied from VCRuntimeInfo.Architecture and later compared
            /// against "x86" and "x64". System DLL rows hold "x86/x64", "x86", "x64" or empty. All
            /// other rows hold an empty string.
            /// </summary>
            public string Architecture { get; set; }
        }
        
        /// <summary>
        /// 检测所有运行库
        /// </summary>
        public List<RuntimeItem> DetectAllRuntimes(Action<string> logCallback = null, Action<int> progressCallback = null)
        {
            // Runs every detector synchronously on the caller's thread. Progress moves through
            // fixed bands: 0, then 5–40 for VC++, 45/60 for .NET, 65/70 for DirectX, 75/80 for the
            // installer, 85/95 for DLLs, and finally 100. The Thread.Sleep(50) calls block this
            // same thread, so a UI can only repaint during them if the caller runs this method off
            // the UI thread.
            var items = new List<RuntimeItem>();
            
            if (logCallback != null)
                logCallback("开始检测系统运行库...");
            
            // 初始化进度为0
            if (progressCallback != null)
                progressCallback(0);
            
            // 小延迟以确保UI可以更新显示进度
            System.Threading.Thread.Sleep(50);
            
            // 检测VC++运行库（从0%到40%）
            if (logCallback != null)
                logCallback("\n=== 检测VC++运行库 ===");
            // VC++ detection starts at 5 and the per-runtime formula below spreads the remaining
            // 35 points across the runtimes.
            if (progressCallback != null)
                progressCallback(5);
            
            // Rows are appended in the order this list returns. Every entry becomes exactly one
            // row, whatever its detection outcome.
            var vcRuntimes = VCRuntimeManager.GetAllRuntimes();
            int totalVCRuntimes = vcRuntimes.Count;
            int processedVCRuntimes = 0;
            
            foreach (var runtime in vcRuntimes)
            {
                // 使用详细检测方法，区分注册表信息和DLL文件
                var registryResult = CheckInstalledByRegistryDetailed(runtime, logCallback);
                // Both checks always run, even when the registry check already succeeded, because
                // the classification below needs both results. On a pre-2015 runtime the DLL check
                // can recurse through WinSxS and dominate the running time.
                var dllResult = CheckInstalledByDllDetailed(runtime, logCallback);
                
                // DLL文件存在即视为已安装
                bool isInstalled = registryResult.IsInstalled || dllResult.IsInstalled;
                
                // 如果DLL文件存在，无论注册表是否完整，都视为可能已安装
                bool isCorrupted = false;
                // Each branch below overwrites isInstalled, isCorrupted, status and issue, so
                // these initial values are never stored as they are.
                string status = "";
                string issue = "";
                
                // Classification when both checks succeed. Names containing "2015" or "2022" are
                // reported healthy without consulting IsComplete. Such a result is still
                // consistent on the DLL side, because the DLL check for those names requires every
                // DLL, so MissingDllCount is already 0. A 2015-2022 entry that has a DisplayName
                // but no UninstallString is still shown as "正常" here.
                if (registryResult.IsInstalled && dllResult.IsInstalled)
                {
                    // 注册表和DLL文件都存在
                    // 对于2015-2022，如果DLL文件都存在，说明已安装
                    if (runtime.Name.Contains("2015-2022") || runtime.Name.Contains("2015") || runtime.Name.Contains("2022"))
                    {
                        // 2015-2022版本，DLL文件存在即视为已安装（即使注册表不完整）
                        isInstalled = true;
                        isCorrupted = false;
                        status = "正常";
                        issue = "";
                    }
                    else if (!registryResult.IsComplete)
                    {
                        // 注册表不完整但DLL文件存在：视为已安装但损坏，需要重新安装以修复注册表
                        isInstalled = true;
                        isCorrupted = true;
                        status = "已损坏";
                        issue = "注册表信息不完整（版本号或路径缺失）";
                    }
                    else if (dllResult.MissingDllCount > 0)
                    {
                        // DLL文件不完整：视为已损坏
                        isInstalled = true;
                        // Only pre-2015 runtimes can reach this branch with missing DLLs, because
                        // their DLL check passes at 80%. For example, with 5 DLLs of which 4 are
                        // found, IsInstalled is true and MissingDllCount is 1, which yields "缺失 1
                        // 个关键DLL文件".
                        isCorrupted = true;
                        status = "已损坏";
                        issue = $"注册表存在，但缺失 {dllResult.MissingDllCount} 个关键DLL文件";
                    }
                    else
                    {
                        // 都完整：正常
                        isInstalled = true;
                        isCorrupted = false;
                        status = "正常";
                        issue = "";
                    }
                }
                else if (registryResult.IsInstalled && !dllResult.IsInstalled)
                {
                    // 注册表存在但DLL文件不存在：已损坏
                    isInstalled = true;
                    // Reached when a matching uninstall entry or product-code key exists but too
                    // few DLLs were found. IsCorrupted is true, so the VC++ repair first repairs
                    // the Installer registry and then reinstalls.
                    isCorrupted = true;
                    status = "已损坏";
                    issue = "注册表存在，但关键DLL文件缺失";
                }
                else if (!registryResult.IsInstalled && dllResult.IsInstalled)
                {
                    // 注册表不存在但DLL文件存在：可能已安装但注册表损坏
                    isInstalled = true;
                    // Uses the distinct status "异常" rather than "已损坏", but it still sets
                    // IsCorrupted. RepairAll therefore selects the row, and RepairVCRedist runs
                    // its registry repair and reinstall path for it.
                    isCorrupted = true;
                    status = "异常";
                    issue = "DLL文件存在但注册表信息缺失";
                }
                else
                {
                    // 都不存在：未安装
                    isInstalled = false;
                    // Only this outcome leaves IsInstalled false. RepairVCRedist then skips the
                    // Installer-registry step and goes straight to locating an installer.
                    isCorrupted = false;
                    status = "未安装";
                    issue = "未安装";
                }
                
                // Type is always VCRedist here, which is what routes the row to RepairVCRedist.
                // RepairVCRedist later looks the runtime up again by exact Name, so Name must stay
                // equal to VCRuntimeInfo.Name.
                items.Add(new RuntimeItem
                {
                    Name = runtime.Name,
                    Version = runtime.Version,
                    IsInstalled = isInstalled,
                    IsCorrupted = isCorrupted,
                    Status = status,
                    Issue = issue,
                    Type = RuntimeType.VCRedist,
                    Architecture = runtime.Architecture
                });
                
                processedVCRuntimes++;
                
                // 更新VC++运行库检测进度（5%到40%）
                if (totalVCRuntimes > 0 && progressCallback != null)
                {
                    // The float cast avoids integer division that would stay at 0 until the last
                    // item. For example, with 10 runtimes the third one gives 5 + (int)(0.3 × 35)
                    // = 15, and the last gives exactly 40.
                    int vcProgress = 5 + (int)((float)processedVCRuntimes / totalVCRuntimes * 35);
                    progressCallback(vcProgress);
                }
            }
            
            // Sends 40 even when the list was empty and the loop reported nothing, so the bar
            // still jumps to the end of the VC++ band.
            if (progressCallback != null)
                progressCallback(40); // VC++运行库检测完成后更新到40%
            
            // 小延迟以确保UI显示
            System.Threading.Thread.Sleep(50);
            
            // 检测.NET Framework（40%到60%）
            if (logCallback != null)
                logCallback("\n=== 检测.NET Framework ===");
            if (progressCallback != null)
                progressCallback(45);
            
            // The .NET detector adds one row per version in its fixed table, whether or not that
            // version is installed.
            items.AddRange(DetectDotNetFramework(logCallback));
            
            if (progressCallback != null)
                progressCallback(60);
            
            // 小延迟以确保UI显示
            System.Threading.Thread.Sleep(50);
            
            // 检测DirectX（60%到70%）
            if (logCallback != null)
                logCallback("\n=== 检测DirectX ===");
            if (progressCallback != null)
                progressCallback(65);
            
            items.AddRange(DetectDirectX(logCallback));
            
            if (progressCallback != null)
                progressCallback(70);
            
            // 小延迟以确保UI显示
            System.Threading.Thread.Sleep(50);
            
            // 检测Windows Installer（70%到80%）
            if (logCallback != null)
                logCallback("\n=== 检测Windows Installer ===");
            if (progressCallback != null)
                progressCallback(75);
            
            items.AddRange(DetectWindowsInstaller(logCallback));
            
            if (progressCallback != null)
                progressCallback(80);
            
            // 小延迟以确保UI显示
            System.Threading.Thread.Sleep(50);
            
            // 检测系统DLL（80%到95%）
            if (logCallback != null)
                logCallback("\n=== 检测系统DLL ===");
            if (progressCallback != null)
                progressCallback(85);
            
            // This stage adds one row for each of the seven DLL names in DetectSystemDLLs. These
            // rows overlap in subject with the VC++ rows but are judged on their own.
            var systemDLLs = DetectSystemDLLs(logCallback);
            items.AddRange(systemDLLs);
            
            if (progressCallback != null)
                progressCallback(95);
            
            // 小延迟以确保UI显示
            System.Threading.Thread.Sleep(50);
            
            if (progressCallback != null)
                progressCallback(100);
            
            // Uses the same predicate RepairAll uses to build its work list, so this count equals
            // the number of items a later RepairAll call would attempt.
            int issuesCount = items.Count(r => !r.IsInstalled || r.IsCorrupted);
            
            if (logCallback != null)
                logCallback($"\n检测完成：共检测到 {items.Count} 个运行库组件，发现 {issuesCount} 个问题");
                
            // The list is never empty: the .NET, DirectX, Windows Installer and system DLL stages
            // always add rows.
            return items;
        }
        
        /// <summary>
        /// 检测VC++运行库
        /// </summary>
        private List<RuntimeItem> DetectVCRedistributables(Action<string> logCallback = null)
        {
            // Builds the same kind of VC++ rows as the loop in DetectAllRuntimes, but without
            // progress reporting and without the 2015-2022 short cut. The result differs: a
            // 2015-2022 entry with an incomplete registry record becomes "已损坏" here, while
            // DetectAllRuntimes reports it as "正常".
            var items = new List<RuntimeItem>();
            
            // 复用VCRuntimeManager的检测逻辑
            var runtimes = VCRuntimeManager.GetAllRuntimes();
            
            // One row per VCRuntimeInfo, in the order GetAllRuntimes returns them.
            foreach (var runtime in runtimes)
            {
                // 使用详细检测方法，区分注册表信息和DLL文件
                var registryResult = CheckInstalledByRegistryDetailed(runtime, logCallback);
                // Evaluated unconditionally, like the registry check. The combined result of the
                // two checks decides which of the four branches applies.
                var dllResult = CheckInstalledByDllDetailed(runtime, logCallback);
                
                // 判断安装和损坏状态
                // DLL文件存在即视为已安装
                bool isInstalled = registryResult.IsInstalled || dllResult.IsInstalled;
                
                // 如果DLL文件存在，无论注册表是否完整，都视为可能已安装
                bool isCorrupted = false;
                string status = "";
                string issue = "";
                
                // Here the missing-DLL test comes before the registry-completeness test. When a
                // pre-2015 runtime has both problems, the issue text names the missing DLLs rather
                // than the incomplete registry.
                if (registryResult.IsInstalled && dllResult.IsInstalled)
                {
                    // 注册表和DLL文件都存在
                    if (dllResult.MissingDllCount > 0)
                    {
                        // DLL文件不完整：视为已损坏
                        isInstalled = true;
                        // Reachable only for pre-2015 runtimes that passed the 80% DLL threshold
                        // while still lacking at least one DLL.
                        isCorrupted = true;
                        status = "已损坏";
                        issue = $"注册表存在，但缺失 {dllResult.MissingDllCount} 个关键DLL文件";
                    }
                    else if (!registryResult.IsComplete)
                    {
                        // 注册表不完整但DLL文件存在：视为已安装但损坏，需要重新安装以修复注册表
                        isInstalled = true;
                        isCorrupted = true;
                        status = "已损坏";
                        issue = "注册表信息不完整（版本号或路径缺失）";
                    }
                    else
                    {
                        // 都完整：正常
                        isInstalled = true;
                        isCorrupted = false;
                        status = "正常";
                        issue = "";
                    }
                }
                else if (registryResult.IsInstalled && !dllResult.IsInstalled)
                {
                    // 注册表存在但DLL文件不存在：已损坏
                    isInstalled = true;
                    // A matching uninstall entry or product-code key was found, but the DLL count
                    // stayed below the threshold.
                    isCorrupted = true;
                    status = "已损坏";
                    issue = "注册表存在，但关键DLL文件缺失";
                }
                else if (!registryResult.IsInstalled && dllResult.IsInstalled)
                {
                    // 注册表不存在但DLL文件存在：可能已安装但注册表损坏
                    isInstalled = true;
                    // Status "异常" marks DLLs present without registry data, and IsCorrupted still
                    // makes the row eligible for repair.
                    isCorrupted = true;
                    status = "异常";
                    issue = "DLL文件存在但注册表信息缺失";
                }
                else
                {
                    // 都不存在：未安装
                    isInstalled = false;
                    isCorrupted = false;
                    status = "未安装";
                    issue = "未安装";
                }
                
                items.Add(new RuntimeItem
                {
                    Name = runtime.Name,
                    Version = runtime.Version,
                    IsInstalled = isInstalled,
                    IsCorrupted = isCorrupted,
                    Status = status,
                    Issue = issue,
                    Type = RuntimeType.VCRedist,
                    Architecture = runtime.Architecture
                });
            }
            
            return items;
        }
        
        
        /// <summary>
        /// IsInstalled true with IsComplete false means a matching entry was found that failed the
        /// completeness rules. DisplayName and Version describe the entry that produced the current
        /// state.
        /// </summary>
        private class RegistryCheckResult
        {
            public bool IsInstalled { get; set; }
            public bool IsComplete { get; set; } // 注册表信息是否完整
            public string DisplayName { get; set; }
            public string Version { get; set; }
        }
        
        /// <summary>
        /// FoundDllCount plus MissingDllCount equals the number of DllFiles examined before any
        /// early exit. IsInstalled is set only after the loop, by comparing FoundDllCount against
        /// the required count.
        /// </summary>
        private class DllCheckResult
        {
            public bool IsInstalled { get; set; }
            public int FoundDllCount { get; set; }
            public int MissingDllCount { get; set; }
            /// <summary>
            /// Initialised here so callers can enumerate it even when detection stops early.
            /// Entries appear in the same order as VCRuntimeInfo.DllFiles.
            /// </summary>
            public List<string> MissingDlls { get; set; } = new List<string>();
        }
        
        /// <summary>
        /// 检测注册表并返回详细结果
        /// </summary>
        private RegistryCheckResult CheckInstalledByRegistryDetailed(VCRuntimeInfo runtime, Action<string> logCallback = null)
        {
            // Works in two phases. First it scans every subkey of both uninstall roots for a
            // DisplayName that matches; the first complete match returns at once, and the first
            // incomplete match is remembered. Then it probes product-code keys. Any code whose key
            // has a DisplayName overwrites the result and returns, even if an incomplete match was
            // recorded earlier.
            var result = new RegistryCheckResult { IsInstalled = false, IsComplete = false };
            
            try
            {
                // Both the native and the WOW6432Node uninstall roots are listed because 32-bit
                // and 64-bit installers register under different views. A root that does not exist
                // simply opens as null.
                string[] uninstallKeys = {
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall",
                    "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall"
                };
                
                // 根据运行库名称设置搜索关键词
                string[] searchKeywords = ExtractKeywordsFromRuntimeName(runtime.Name);
                
                // Roots are scanned in array order, so a complete match under the native root wins
                // over one under WOW6432Node.
                foreach (string uninstallKey in uninstallKeys)
                {
                    try
                    {
                        using (RegistryKey key = Registry.LocalMachine.OpenSubKey(uninstallKey))
                        {
                            if (key != null)
                            {
                                // GetSubKeyNames returns every installed product. Each subkey is
                                // opened separately, so one unreadable entry is skipped without
                                // aborting the scan.
                                foreach (string subKeyName in key.GetSubKeyNames())
                                {
                                    try
                                    {
                                        using (RegistryKey subKey = key.OpenSubKey(subKeyName))
                                        {
                                            if (subKey != null)
                                            {
                                                // The "as string" cast yields null for non-string
                                                // values, and string.IsNullOrEmpty then rejects
                                                // those entries.
                                                string displayName = subKey.GetValue("DisplayName") as string;
                                                
                                                if (!string.IsNullOrEmpty(displayName) && MatchDisplayName(displayName, searchKeywords, runtime))
                                                {
                                                    // 检查版本号是否匹配
                                                    bool versionMatch = true;
                                                    string installedVersion = "";
                                                    
                                                    // 检查注册表是否完整
                                                    if (!string.IsNullOrEmpty(runtime.RegistryValue))
                                                    {
                                                        // RegistryValue names the value that holds the
                                                        // version. When it is set and this value is missing,
                                                        // versionMatch becomes false. When RegistryValue
                                                        // itself is empty, versionMatch stays true and
                                                        // installedVersion stays "".
                                                        object versionValue = subKey.GetValue(runtime.RegistryValue);
                                                        if (versionValue != null)
                                                        {
                                                            installedVersion = versionValue.ToString();
                                                            versionMatch = ValidateVersion(installedVersion, runtime.Version);
                                                        }
                                                        else
                                                        {
                                                            // A missing version value fails the completeness
                                                            // test only for pre-2015 runtimes; the 2015-2022
                                                            // rule below ignores versionMatch.
                                                            versionMatch = false;
                                                        }
                                                    }
                                                    
                                                    // 检查是否有其他关键注册表项
                                                    bool hasInstallLocation = subKey.GetValue("InstallLocation") != null;
                                                    // Only the presence of InstallLocation and
                                                    // UninstallString is tested, not their contents. An
                                                    // empty string still counts as present.
                                                    bool hasUninstallString = subKey.GetValue("UninstallString") != null;
                                                    
                                                    // 对于2015-2022，如果只有UninstallString也视为完整
                                                    bool isComplete = false;
                                                    // Example: for a 2013 runtime expecting
                                                    // "12.0.30501", an entry with version "12.0.40660"
                                                    // and an UninstallString is complete, since
                                                    // ValidateVersion compares "12.0" with "12.0". For a
                                                    // 2015-2022 runtime, a missing UninstallString alone
                                                    // makes the entry incomplete.
                                                    if (runtime.Name.Contains("2015-2022") || runtime.Name.Contains("2015") || runtime.Name.Contains("2022"))
                                                    {
                                                        // 2015-2022通常只有UninstallString就足够了
                                                        isComplete = hasUninstallString;
                                                    }
                                                    else
                                                    {
                                                        // 其他版本需要版本号和安装位置或卸载字符串
                                                        isComplete = versionMatch && (hasInstallLocation || hasUninstallString);
                                                    }
                                                    
                                                    // A complete match ends the search immediately. An
                                                    // incomplete one lets the scan continue, in case a
                                                    // later subkey or root holds a complete entry.
                                                    if (isComplete)
                                                    {
                                                        result.IsInstalled = true;
                                                        result.IsComplete = true;
                                                        result.DisplayName = displayName;
                                                        result.Version = installedVersion;
                                                        
                                                        if (logCallback != null)
                                                        {
                                                            logCallback($"注册表检测: {runtime.Name} - 已安装且完整 (DisplayName: {displayName}, Version: {installedVersion})");
                                                        }
                                                        // Returning here skips the product-code phase
                                                        // entirely, so that phase runs only when no complete
                                                        // entry was found.
                                                        return result; // 找到完整的，直接返回
                                                    }
                                                    else if (!result.IsInstalled)
                                                    {
                                                        // 找到但不完整，记录但不返回
                                                        result.IsInstalled = true;
                                                        // The !result.IsInstalled guard keeps the first
                                                        // incomplete match. Later incomplete entries do not
                                                        // overwrite its DisplayName and Version.
                                                        result.IsComplete = false;
                                                        result.DisplayName = displayName;
                                                        result.Version = installedVersion;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    catch (System.Exception)
                                    {
                                        // 跳过无法访问的子键
                                    }
                                }
                            }
                        }
                    }
                    catch (System.Exception)
                    {
                        // 跳过无法访问的键
                    }
                }
                
                // 如果还没找到，尝试直接通过产品代码检测（GUID方式）
                var possibleProductCodes = GetAllPossibleProductCodes(runtime);
                // Runs even after an incomplete match was recorded. An empty code list, which
                // applies to runtimes without a braced code in RegistryKey and outside 2005, skips
                // this phase.
                foreach (var productCode in possibleProductCodes)
                {
                    string[] keyPaths = {
                        "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\" + productCode,
                        "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\" + productCode
                    };
                    
                    foreach (string keyPath in keyPaths)
                    {
                        try
                        {
                            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(keyPath))
                            {
                                if (key != null)
                                {
                                    string displayName = key.GetValue("DisplayName") as string;
                                    
                                    if (!string.IsNullOrEmpty(displayName))
                                    {
                                        // This path sets IsInstalled without any DisplayName or
                                        // version matching; the existence of a named key under the
                                        // product code is enough.
                                        result.IsInstalled = true;
                                        result.DisplayName = displayName;
                                        
                                        bool hasInstallLocation = key.GetValue("InstallLocation") != null;
                                        bool hasUninstallString = key.GetValue("UninstallString") != null;
                                        // The completeness rule here is looser than in the scan
                                        // phase: no version check and no 2015-2022 special case.
                                        // Version keeps whatever the scan phase recorded, or null.
                                        result.IsComplete = hasInstallLocation || hasUninstallString;
                                        
                                        if (logCallback != null)
                                        {
                                            logCallback($"注册表检测(产品代码): {runtime.Name} - 已安装");
                                        }
                                        // The first product code with a DisplayName wins. Codes
                                        // are tried in GetAllPossibleProductCodes order, so a code
                                        // extracted from RegistryKey is tried before the built-in
                                        // 2005 codes.
                                        return result;
                                    }
                                }
                            }
                        }
                        catch (System.Exception)
                        {
                            // 跳过无法访问的键
                        }
                    }
                }
            }
            catch (System.Exception)
            {
                // 如果检测失败，返回未安装
            }

            // Reached either with IsInstalled false, when nothing matched or an outer exception
            // occurred, or with the incomplete match recorded during the scan.
            return result;
        }
        
        /// <summary>
        /// 通过注册表检测运行库是否已安装（简化版）
        /// </summary>
        private bool CheckInstalledByRegistry(VCRuntimeInfo runtime, Action<string> logCallback = null)
        {
            // Boolean form of the registry check. In the scan it accepts the first matching entry
            // whose version passes ValidateVersion and does not look at InstallLocation or
            // UninstallString. The product-code fallback accepts any key with a DisplayName.
            try
            {
                    string[] uninstallKeys = {
                        "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall",
                        "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall"
                    };
                
                    // 根据运行库名称设置搜索关键词
                    string[] searchKeywords = ExtractKeywordsFromRuntimeName(runtime.Name);
                    
                    // Scans the same two roots in the same order as the detailed check, so both
                    // checks see the same candidate entries.
                    foreach (string uninstallKey in uninstallKeys)
                    {
                        try
                        {
                            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(uninstallKey))
                            {
                                if (key != null)
                                {
                                    foreach (string subKeyName in key.GetSubKeyNames())
                                    {
                                        try
                                        {
                                            using (RegistryKey subKey = key.OpenSubKey(subKeyName))
                                            {
                                                if (subKey != null)
                                                {
                                                    string displayName = subKey.GetValue("DisplayName") as string;
                                                    
                                                    // Uses the same DisplayName matcher as the detailed
                                                    // check; year and architecture must agree with
                                                    // runtime.Name.
                                                    if (!string.IsNullOrEmpty(displayName) && MatchDisplayName(displayName, searchKeywords, runtime))
                                                    {
                                                        // 检查版本号是否匹配
                                                        bool versionMatch = true;
                                                        
                                                        // 检查注册表是否完整
                                                        if (!string.IsNullOrEmpty(runtime.RegistryValue))
                                                        {
                                                            object versionValue = subKey.GetValue(runtime.RegistryValue);
                                                            if (versionValue != null)
                                                            {
                                                                versionMatch = ValidateVersion(versionValue.ToString(), runtime.Version);
                                                            }
                                                            else
                                                            {
                                                                versionMatch = false;
                                                            }
                                                        }
                                                        
                                                        // If the version does not match, scanning continues,
                                                        // so a second entry for the same runtime with a
                                                        // matching version can still return true.
                                                        if (versionMatch)
                                                        {
                                                            if (logCallback != null)
                                                            {
                                                                logCallback($"注册表检测: {runtime.Name} - 已安装 (DisplayName: {displayName})");
                                                            }
                                                            return true;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        catch (System.Exception)
                                        {
                                            // 跳过无法访问的子键
                                        }
                                    }
                                }
                            }
                        }
                        catch (System.Exception)
                        {
                            // 跳过无法访问的键
                        }
                    }
                    
                    // 如果还没找到，尝试直接通过产品代码检测（GUID方式）
                    var possibleProductCodes = GetAllPossibleProductCodes(runtime);
                    // Reached only when no scanned entry passed the version check.
                    foreach (var productCode in possibleProductCodes)
                    {
                        string[] keyPaths = {
                            "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\" + productCode,
                            "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\" + productCode
                        };
                        
                        foreach (string keyPath in keyPaths)
                        {
                            try
                            {
                                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(keyPath))
                                {
                                    if (key != null)
                                    {
                                        string displayName = key.GetValue("DisplayName") as string;
                                        
                                        if (!string.IsNullOrEmpty(displayName))
                                        {
                                            if (logCallback != null)
                                            {
                                                logCallback($"注册表检测(产品代码): {runtime.Name} - 已安装");
                                            }
                                            // Returns on the first product-code key that has a
                                            // non-empty DisplayName, without checking its
                                            // contents.
                                            return true;
                                        }
                                    }
                                }
                            }
                            catch (System.Exception)
                            {
                                // 跳过无法访问的键
                            }
                        }
                    }
            }
            catch
            {
                // 如果检测失败，返回未安装
            }

            // False means neither phase found a qualifying entry or an exception escaped the outer
            // try.
            return false;
        }
        
        /// <summary>
        /// 根据运行库名称提取搜索关键词
        /// </summary>
        private string[] ExtractKeywordsFromRuntimeName(string runtimeName)
        {
            // The year branches are tested oldest first and only the first hit contributes. For
            // example, "... 2013 (x86)" yields {"2013","12.0","x86","86","Visual
            // C++","C++","Redistributable","Microsoft"}.
            var keywords = new List<string>();

            // 根据版本年份提取关键词
            if (runtimeName.Contains("2005"))
            {
                // Each year is paired with the matching toolset number, for example 2005 with
                // "8.0".
                keywords.AddRange(new[] { "2005", "8.0" });
            }
            else if (runtimeName.Contains("2008"))
            {
                keywords.AddRange(new[] { "2008", "9.0" });
            }
            else if (runtimeName.Contains("2010"))
            {
                keywords.AddRange(new[] { "2010", "10.0" });
            }
            else if (runtimeName.Contains("2012"))
            {
                keywords.AddRange(new[] { "2012", "11.0" });
            }
            else if (runtimeName.Contains("2013"))
            {
                keywords.AddRange(new[] { "2013", "12.0" });
            }
            else if (runtimeName.Contains("2015-2022") || runtimeName.Contains("2015") || runtimeName.Contains("2022"))
            {
                // The 2015-2022 family shares one list covering all four years plus the "14."
                // version prefix.
                keywords.AddRange(new[] { "2015", "2017", "2019", "2022", "14.", "API Sets" });
            }
            
            // 根据架构提取关键词
            if (runtimeName.Contains("(x86)"))
            {
                // Architecture is taken only from the literal substrings "(x86)" or "(x64)" in the
                // name. A name without either tag gets no architecture keywords.
                keywords.AddRange(new[] { "x86", "86" });
            }
            else if (runtimeName.Contains("(x64)"))
            {
                keywords.AddRange(new[] { "x64", "64" });
            }
            
            // 添加通用关键词
            keywords.AddRange(new[] { "Visual C++", "C++", "Redistributable", "Microsoft" });
            
            // A name with no known year and no architecture tag still gets the four generic
            // keywords.
            return keywords.ToArray();
        }
        
        /// <summary>
        /// 匹配显示名称是否是目标运行库
        /// </summary>
        private bool MatchDisplayName(string displayName, string[] keywords, VCRuntimeInfo runtime)
        {
            if (string.IsNullOrEmpty(displayName))
                return false;
            
            // ToUpper makes all later checks case-insensitive. A DisplayName must contain "VISUAL
            // C++", "REDISTRIBUTABLE" and "MICROSOFT" before the year is even tested.
            string upperName = displayName.ToUpper();
            
            // 必须包含 Visual C++ 和 Redistributable
            if (!(upperName.Contains("VISUAL C++") && upperName.Contains("REDISTRIBUTABLE")))
                return false;
            
            // 必须是 Microsoft 的
            if (!upperName.Contains("MICROSOFT"))
                return false;
            
            // 检查年份匹配
            bool yearMatch = false;
            // The year is chosen from runtime.Name, not from the display name. A runtime whose
            // name contains none of these years leaves yearMatch false, so every entry is rejected
            // for it.
            if (runtime.Name.Contains("2005"))
            {
                yearMatch = upperName.Contains("2005");
            }
            else if (runtime.Name.Contains("2008"))
            {
                yearMatch = upperName.Contains("2008");
            }
            else if (runtime.Name.Contains("2010"))
            {
                yearMatch = upperName.Contains("2010");
            }
            else if (runtime.Name.Contains("2012"))
            {
                yearMatch = upperName.Contains("2012");
            }
            else if (runtime.Name.Contains("2013"))
            {
                yearMatch = upperName.Contains("2013");
            }
            else if (runtime.Name.Contains("2015-2022") || runtime.Name.Contains("2015") || runtime.Name.Contains("2022"))
            {
                // For the 2015-2022 family, any of the four years, or a "14." version fragment in
                // the display name, counts as a match.
                yearMatch = upperName.Contains("2015") || upperName.Contains("2017") ||
                           upperName.Contains("2019") || upperName.Contains("2022") ||
                           upperName.Contains("14.");
            }
            
            // Up to this point the keywords array has played no part in the decision; only
            // runtime.Name and the display name are used.
            if (!yearMatch)
                return false;
            
            // 检查架构匹配（如果指定了）
            if (runtime.Name.Contains("(x86)"))
            {
                // 对于x86运行库，如果名称只包含x64而不包含x86，则不匹配
                if (upperName.Contains("X64") && !upperName.Contains("X86"))
                    return false;
            }
            else if (runtime.Name.Contains("(x64)"))
            {
                // 对于x64运行库，如果名称不包含x64，则不匹配
                if (!upperName.Contains("X64"))
                    return false;
            }
            
            // Reached only when the vendor text, year and architecture rules all pass. Runtimes
            // without an architecture tag accept entries of either architecture.
            return true;
        }
        
        /// <summary>
        /// 验证版本号是否匹配
        /// </summary>
        private bool ValidateVersion(string installedVersion, string expectedVersion)
        {
            // An empty value on either side counts as a match, so runtimes without an expected
            // version accept any installed version.
            if (string.IsNullOrEmpty(installedVersion) || string.IsNullOrEmpty(expectedVersion))
                return true; // 如果没有版本要求，认为匹配
            
            try
            {
                // 简单的版本号比较：提取主版本号.次版本号（缺少次版本号时按0处理）
                var installedParts = installedVersion.Split('.');
                // Split on a non-null string always yields at least one element, so index 0 below
                // is always available.
                var expectedParts = expectedVersion.Split('.');
                
                // A missing minor part is treated as "0". For example, "14" becomes "14.0" and
                // compares equal to "14.0.24215".
                string installedMajorMinor = installedParts[0] + "." + (installedParts.Length > 1 ? installedParts[1] : "0");
                string expectedMajorMinor = expectedParts[0] + "." + (expectedParts.Length > 1 ? expectedParts[1] : "0");
                
                // The prefix test also accepts versions whose major.minor differs in text. For
                // example, expected "14.3" and installed "14.38.33130" give "14.38" and "14.3",
                // which are unequal, but StartsWith still makes it a match.
                return installedMajorMinor == expectedMajorMinor || installedVersion.StartsWith(expectedVersion);
            }
            catch
            {
                // Any parsing problem is treated as a match rather than a mismatch.
                return true; // 解析失败时默认匹配
            }
        }
        
        /// <summary>
        /// 获取所有可能的产品代码
        /// </summary>
        private List<string> GetAllPossibleProductCodes(VCRuntimeInfo runtime)
        {
            // Builds the list of codes used for direct uninstall-key lookups, both during
            // detection and when looking for an install source.
            var codes = new List<string>();
            
            // 从运行库信息中提取产品代码（如果注册表路径中包含）
            if (!string.IsNullOrEmpty(runtime.RegistryKey))
            {
                // Takes the first "{...}" span in RegistryKey. For example, a path ending in
                // "\\{ABC}" yields "{ABC}" with both braces, since the length is end - start + 1.
                int start = runtime.RegistryKey.IndexOf('{');
                if (start >= 0)
                {
                    int end = runtime.RegistryKey.IndexOf('}', start);
                    if (end > start)
                    {
                        // Only one braced code is extracted, even if the path contains several.
                        codes.Add(runtime.RegistryKey.Substring(start, end - start + 1));
                    }
                }
            }
            
            // 根据运行库名称添加已知的产品代码
            if (runtime.Name.Contains("2005"))
            {
                // 2005版本的常见产品代码
                if (runtime.Architecture == "x86")
                {
                    // Fixed codes are added only for 2005 runtimes whose Architecture is exactly
                    // "x86" or "x64". Other years rely solely on the code taken from RegistryKey.
                    codes.AddRange(new[] {
                        "{A49F249F-0C91-497F-86DF-B2585E8E76B7}",
                        "{7299052B-02A4-4627-81F2-1818DA5D550D}",
                        "{837B34E3-7C30-493C-9F6A-2B0F04E2912C}"
                    });
                }
                else if (runtime.Architecture == "x64")
                {
                    codes.AddRange(new[] {
                        "{6E815EB9-5252-4BFD-9A55-9A16EF4F89A1}",
                        "{071C9B48-7C32-4621-A0AC-3F809523288F}",
                        "{6F5E2B1E-4B9C-46B7-9F3A-3B0F04E2912C}"
                    });
                }
            }
            
            return codes;
        }
        
        /// <summary>
        /// 获取DLL文件搜索路径列表
        /// </summary>
        private List<string> GetDllSearchPaths(VCRuntimeInfo runtime)
        {
            // Builds the folders scanned for a runtime's DLLs, in priority order. The list is
            // deduplicated case-insensitively at the end, so two lookups that resolve to the same
            // folder are searched once.
            var paths = new List<string>();
            string windowsPath = Environment.GetFolderPath(Environment.SpecialFolder.Windows);
            
            // Only the exact value "x64" takes this branch; any other Architecture value,
            // including empty, is treated as x86.
            if (runtime.Architecture == "x64")
            {
                // x64架构的DLL文件路径
                paths.Add(Environment.GetFolderPath(Environment.SpecialFolder.System)); // System32 (x64)
                paths.Add(Path.Combine(windowsPath, "System32")); // 备用路径
            }
            else
            {
                // x86架构的DLL文件路径
                // 在64位系统上，32位DLL通常在SysWOW64（这是最重要的路径）
                if (Environment.Is64BitOperatingSystem)
                {
                    // On 64-bit Windows the SysWOW64 path is added first, since 32-bit DLLs live
                    // there. SystemX86 usually resolves to the same folder, and Distinct removes
                    // the repeat.
                    paths.Add(Path.Combine(windowsPath, "SysWOW64")); // SysWOW64 (x86 on x64)
                }
                
                // On 32-bit Windows SystemX86 resolves to System32, which is why the System folder
                // added next also removes out as a duplicate there.
                paths.Add(Environment.GetFolderPath(Environment.SpecialFolder.SystemX86)); // SysWOW64
                
                // 在32位系统上，32位DLL在System32
                if (!Environment.Is64BitOperatingSystem)
                {
                    // Only added on 32-bit Windows, so an x86 runtime on 64-bit Windows never
                    // searches System32.
                    paths.Add(Environment.GetFolderPath(Environment.SpecialFolder.System)); // System32
                }
            }
            
            // 对于旧版本（2005-2013），还需要检查WinSxS目录（Side-by-Side程序集）
            if (runtime.Name.Contains("2005") || runtime.Name.Contains("2008") || 
                runtime.Name.Contains("2010") || runtime.Name.Contains("2012") || 
                runtime.Name.Contains("2013"))
            {
                // WinSxS is appended last and only for 2005–2013 runtimes.
                // CheckInstalledByDllDetailed recognises this entry by name and searches it
                // recursively.
                string winsxsPath = Path.Combine(windowsPath, "WinSxS");
                if (Directory.Exists(winsxsPath))
                {
                    paths.Add(winsxsPath);
                }
            }
            
            // 去重
            return paths.Distinct(StringComparer.OrdinalIgnoreCase).ToList();
        }
        
        /// <summary>
        /// 详细检测DLL文件是否存在（返回详细结果）
        /// </summary>
        private DllCheckResult CheckInstalledByDllDetailed(VCRuntimeInfo runtime, Action<string> logCallback = null)
        {
            // Counts how many of runtime.DllFiles can be found and opened in the search paths,
            // then compares that count with a threshold. 2015-2022 runtimes need every DLL. Other
            // runtimes need 80% rounded down, but at least one: 5 DLLs need 4, 3 need 2, and 1
            // needs 1.
            var result = new DllCheckResult { IsInstalled = false };
            
            try
            {
                // A runtime without DLL names returns IsInstalled false with zero counts. With no
                // registry entry either, it is classified as not installed.
                if (runtime.DllFiles == null || runtime.DllFiles.Length == 0)
                    return result;
                
                var searchPaths = GetDllSearchPaths(runtime);
                
                // 检查关键DLL文件
                int requiredDllCount;
                // The name test matches any runtime name containing "2015" or "2022", which is the
                // same family test used throughout this class.
                if (runtime.Name.Contains("2015-2022") || runtime.Name.Contains("2015") || runtime.Name.Contains("2022"))
                {
                    // 2015-2022：需要所有DLL都存在
                    requiredDllCount = runtime.DllFiles.Length;
                }
                else
                {
                    // 其他版本：80%的DLL即视为已安装
                    requiredDllCount = Math.Max(1, (int)(runtime.DllFiles.Length * 0.8));
                }
                
                // 统计找到的DLL数量
                foreach (string dllFile in runtime.DllFiles)
                {
                    // Each DLL is counted at most once: the first search path where it passes the
                    // size and open checks breaks out of the path loop.
                    bool dllFound = false;
                    
                    // 在所有可能的路径中搜索
                    foreach (string searchPath in searchPaths)
                    {
                        // Skips paths that do not exist rather than letting the file checks fail.
                        if (!Directory.Exists(searchPath))
                            continue;
                        
                        try
                        {
                            // 先尝试直接路径
                            string filePath = Path.Combine(searchPath, dllFile);
                            // The direct check looks only at the top level of each search path.
                            // Subfolders are searched only for the WinSxS entry.
                            if (File.Exists(filePath))
                            {
                                // 验证文件不是空文件（至少1KB）
                                var fileInfo = new FileInfo(filePath);
                                // Files of 1024 bytes or less are treated as absent, and the
                                // search moves on to the next path.
                                if (fileInfo.Length > 1024)
                                {
                                    try
                                    {
                                        // The file is opened for read with read sharing and then
                                        // closed without reading anything. A file that cannot be
                                        // opened this way does not count.
                                        using (var stream = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                                        {
                                            // 文件可以正常打开，DLL文件完整
                                        }
                                        // The counter and the found flag are set only after the
                                        // open succeeds, so a locked file leaves the DLL missing
                                        // unless another path supplies it.
                                        dllFound = true;
                                        result.FoundDllCount++;
                                        if (logCallback != null)
                                        {
                                            logCallback($"DLL检测: 找到 {dllFile} 在 {searchPath}");
                                        }
                                        break;
                                    }
                                    catch
                                    {
                                        // 文件损坏或无法访问，继续搜索其他路径
                                    }
                                }
                            }
                            
                            // 如果直接路径没找到，且是WinSxS目录，尝试在子目录中搜索
                            if (!dllFound && (searchPath.Contains("WinSxS") || searchPath.Contains("winsxs")))
                            {
                                try
                                {
                                    // AllDirectories walks the whole WinSxS tree and can be slow.
                                    // Only the first returned file is checked; if it is too small
                                    // or cannot be opened, other copies are ignored. Any
                                    // enumeration exception abandons this path.
                                    var foundFiles = Directory.GetFiles(searchPath, dllFile, SearchOption.AllDirectories);
                                    // 验证找到的第一个文件不是空文件
                                    if (foundFiles.Length > 0 && new FileInfo(foundFiles[0]).Length > 1024)
                                    {
                                        // The first hit from GetFiles is taken as it is; no
                                        // ordering by version or architecture is applied.
                                        string validFilePath = foundFiles[0];
                                        try
                                        {
                                            using (var stream = File.Open(validFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                                            {
                                                // 文件可以正常打开
                                            }
                                            dllFound = true;
                                            result.FoundDllCount++;
                                            if (logCallback != null)
                                            {
                                                logCallback($"DLL检测: 找到 {dllFile} 在 WinSxS");
                                            }
                                            break;
                                        }
                                        catch
                                        {
                                            // 文件损坏或无法访问
                                        }
                                    }
                                }
                                catch
                                {
                                    // 搜索失败，继续下一个路径
                                }
                            }
                        }
                        catch (System.Exception)
                        {
                            // 跳过错误的路径
                            continue;
                        }
                    }
                    
                    // A DLL that none of the paths supplied goes into the missing list, which
                    // DetectAllRuntimes reports only as a count.
                    if (!dllFound)
                    {
                        result.MissingDllCount++;
                        result.MissingDlls.Add(dllFile);
                    }
                }
                
                // 根据运行库类型调整阈值
                result.IsInstalled = result.FoundDllCount >= requiredDllCount;
                
                // 添加日志输出，显示最终判断结果
                if (!result.IsInstalled && result.FoundDllCount > 0 && logCallback != null)
                {
                    // Logged only when some, but not enough, DLLs were found. For example, 2 of 5
                    // with 4 required logs "找到 2/5, 需要至少 4".
                    logCallback($"DLL检测: {runtime.Name} - 部分DLL缺失 (找到 {result.FoundDllCount}/{runtime.DllFiles.Length}, 需要至少 {requiredDllCount})");
                }
            }
            catch (System.Exception)
            {
                // 如果检测失败，返回当前结果
            }
            
            // If an exception escaped the loop, IsInstalled keeps its initial false, because it is
            // assigned only after the loop. The counts gathered so far are still returned.
            return result;
        }
        
        /// <summary>
        /// 通过DLL文件存在性检测运行库是否已安装（简化版）
        /// </summary>
        private bool CheckInstalledByDll(VCRuntimeInfo runtime, Action<string> logCallback = null)
        {
            // Boolean shortcut over the detailed DLL check, using the same threshold rules.
            return CheckInstalledByDllDetailed(runtime, logCallback).IsInstalled;
        }
        
        /// <summary>
        /// 检测.NET Framework（使用Registry）
        /// </summary>
        private List<RuntimeItem> DetectDotNetFramework(Action<string> logCallback = null)
        {
            // Produces exactly five rows from a fixed table. A version counts as installed when
            // its Install value equals "1". The 4.x rows fall back to the Release value under
            // v4\Full. IsCorrupted is always false, so only missing versions become repair
            // candidates.
            var items = new List<RuntimeItem>();
            
            // Each anonymous entry carries its display suffix, its key path, the value to read and
            // the text that value must equal.
            var frameworks = new[]
            {
                new { Name = "2.0", RegPath = "SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\v2.0.50727", ValueName = "Install", CheckValue = "1" },
                new { Name = "3.0", RegPath = "SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\v3.0", ValueName = "Install", CheckValue = "1" },
                new { Name = "3.5", RegPath = "SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\v3.5", ValueName = "Install", CheckValue = "1" },
                new { Name = "4.0 Client", RegPath = "SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\v4\\Client", ValueName = "Install", CheckValue = "1" },
                new { Name = "4.0 Full", RegPath = "SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\v4\\Full", ValueName = "Install", CheckValue = "1" }
            };
            
            foreach (var framework in frameworks)
            {
                bool installed = false;
                string version = "";
                
                try
                {
                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(framework.RegPath))
                    {
                        if (key != null)
                        {
                            object installValue = key.GetValue(framework.ValueName);
                            // ToString turns the DWORD 1 into "1", so a numeric registry value
                            // matches the string CheckValue.
                            if (installValue != null && installValue.ToString() == framework.CheckValue)
                            {
                                installed = true;
                                version = framework.Name;
                            }
                        }
                    }
                }
                catch (System.Exception)
                {
                    // 跳过检测失败的项
                }
                
                // 对于4.x版本，还需要检查Release值
                if (!installed && framework.Name.StartsWith("4."))
                {
                    try
                    {
                        using (RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\v4\\Full"))
                        {
                            if (key != null)
                            {
                                object releaseValue = key.GetValue("Release");
                                if (releaseValue != null)
                                {
                                    // Convert.ToInt32 throws on a value that is not numeric. The
                                    // catch then leaves the row not installed.
                                    int release = Convert.ToInt32(releaseValue);
                                    // Both "4.0 Client" and "4.0 Full" consult this same Release
                                    // value. When it qualifies, both rows get the same version
                                    // text from GetDotNetVersionFromRelease.
                                    if (release >= 378389) // 4.5
                                    {
                                        installed = true;
                                        version = GetDotNetVersionFromRelease(release);
                                    }
                                }
                            }
                        }
                    }
                    catch (System.Exception)
                    {
                        // 跳过检测失败的项
                    }
                }
                
                // Name combines a fixed prefix with the table entry. Version is empty for missing
                // rows and is either the table name or the mapped Release version for installed
                // ones.
                items.Add(new RuntimeItem
                {
                    Name = $".NET Framework {framework.Name}",
                    Version = version,
                    IsInstalled = installed,
                    IsCorrupted = false, // .NET Framework损坏检测比较复杂
                    Status = installed ? "正常" : "未安装",
                    Issue = installed ? "" : "未安装",
                    Type = RuntimeType.DotNetFramework,
                    Architecture = ""
                });
            }
            
            return items;
        }
        
        /// <summary>
        /// 从Release值获取.NET版本
        /// </summary>
        private string GetDotNetVersionFromRelease(int release)
        {
            // Thresholds are tested from highest to lowest, and the first one that release reaches
            // wins. For example, 461814 is at least 461808 but below 528040, so it maps to
            // "4.7.2".
            if (release >= 533320) return "4.8.1";
            if (release >= 528040) return "4.8";
            if (release >= 461808) return "4.7.2";
            if (release >= 461308) return "4.7.1";
            if (release >= 460798) return "4.7";
            if (release >= 394802) return "4.6.2";
            if (release >= 394254) return "4.6.1";
            if (release >= 393295) return "4.6";
            if (release >= 379893) return "4.5.2";
            if (release >= 378675) return "4.5.1";
            if (release >= 378389) return "4.5";
            // Values below every threshold are returned as their raw number. DetectDotNetFramework
            // only calls this method with 378389 or more, so that caller always gets a named
            // version.
            return release.ToString();
        }
        
        /// <summary>
        /// 检测DirectX版本
        /// </summary>
        private List<RuntimeItem> DetectDirectX(Action<string> logCallback = null)
        {
            // Always returns exactly one DirectX row. The Version value under
            // SOFTWARE\Microsoft\DirectX wins; otherwise the presence of one DLL in the System
            // folder marks DirectX installed with an empty Version.
            var items = new List<RuntimeItem>();
            
            // 检测DirectX版本
            string version = "";
            bool installed = false;

            try
            {
                // 尝试从注册表获取DirectX版本
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\DirectX"))
                {
                    if (key != null)
                    {
                        // Any non-null Version value counts as installed; its content is not
                        // compared with anything.
                        object versionValue = key.GetValue("Version");
                        if (versionValue != null)
                        {
                            version = versionValue.ToString();
                            installed = true;
                        }
                    }
                }
                
                // 如果注册表没有，检查DLL文件
                if (!installed)
                {
                    string systemPath = Environment.GetFolderPath(Environment.SpecialFolder.System);
                    // Only this one file in the System folder is checked, and only for existence,
                    // not for size.
                    string d3dx9Path = Path.Combine(systemPath, "d3dx9_43.dll");
                    
                    if (File.Exists(d3dx9Path))
                    {
                        installed = true;
                    }
                }
            }
            catch (System.Exception)
            {
                // 跳过检测失败的项
            }
            
            // IsCorrupted is always false here, so RepairAll selects this row only when neither
            // the registry nor the DLL check succeeded.
            items.Add(new RuntimeItem
            {
                Name = "DirectX",
                Version = version,
                IsInstalled = installed,
                IsCorrupted = false,
                Status = installed ? "正常" : "未安装或版本过旧",
                Issue = installed ? "" : "未安装或版本过旧",
                Type = RuntimeType.DirectX,
                Architecture = ""
            });
            
            return items;
        }
        
        /// <summary>
        /// 检测Windows Installer服务
        /// </summary>
        private List<RuntimeItem> DetectWindowsInstaller(Action<string> logCallback = null)
        {
            // Reports one Windows Installer row. It is installed when the msiserver service can be
            // queried, corrupted when that service is not Running, and its Version is the service
            // display name.
            var items = new List<RuntimeItem>();
            
            bool installed = false;
            bool isCorrupted = false;
            string version = "";
            
            try
            {
                // 检查Windows Installer服务
                using (System.ServiceProcess.ServiceController sc = new System.ServiceProcess.ServiceController("msiserver"))
                {
                    // ServiceController reads the service lazily, so an unknown or unreachable
                    // service surfaces when Status is read below, not when the object is
                    // constructed.
                    try
                    {
                        // Set before reading Status on purpose: if Status or DisplayName throws,
                        // the catch resets installed to false, so true survives only a successful
                        // query.
                        installed = true;
                        // Any state other than Running, including Stopped, Paused or a pending
                        // state, is treated as corrupted.
                        isCorrupted = sc.Status != System.ServiceProcess.ServiceControllerStatus.Running;
                        version = sc.DisplayName;
                    }
                    catch
                    {
                        installed = false;
                    }
                }
                
                // 检查注册表
                if (installed)
                {
                    try
                    {
                        using (RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer"))
                        {
                            // The registry key only fills Version when DisplayName came back
                            // empty; it never changes installed or isCorrupted.
                            if (key != null && string.IsNullOrEmpty(version))
                            {
                                version = "已安装";
                            }
                        }
                    }
                    catch (System.Exception)
                    {
                        // 跳过检测失败的项
                    }
                }
            }
            catch (System.Exception)
            {
                // 跳过检测失败的项
            }
            
            // Three outcomes: not installed ("未安装"), installed but not running ("服务未运行",
            // corrupted), or running ("正常").
            items.Add(new RuntimeItem
            {
                Name = "Windows Installer",
                Version = version,
                IsInstalled = installed,
                IsCorrupted = installed && isCorrupted,
                Status = installed ? (isCorrupted ? "服务未运行" : "正常") : "未安装",
                Issue = installed ? (isCorrupted ? "服务未运行" : "") : "未安装或服务异常",
                Type = RuntimeType.WindowsInstaller,
                Architecture = ""
            });
            
            return items;
        }
        
        /// <summary>
        /// 检测系统DLL
        /// </summary>
        private List<RuntimeItem> DetectSystemDLLs(Action<string> logCallback = null)
        {
            // Checks seven fixed DLL names and emits one row each. The direct check covers
            // SystemX86 and System. WinSxS is searched only when neither direct file exists.
            // Architecture is inferred from which folder or WinSxS directory held the file.
            var items = new List<RuntimeItem>();
            
            // 检查所有VC++相关的DLL文件（旧版本使用 MSVCR 或 MSVCP，新版本使用 MSVCP 和 VCRUNTIME）
            var vcDLLs = new[]
            {
                "msvbvm60.dll",          // Visual Basic 6.0 Runtime
                "msvcp140.dll",          // ✅ 2015+
                "msvcr120.dll",          // ✅ MSVCR120.dll (2013)
                "msvcr110.dll",          // ✅ MSVCR110.dll (2012) 
                "msvcr100.dll",          // ✅ MSVCR100.dll (2010)
                "msvcr90.dll",           // ✅ MSVCR90.dll (2008)
                "msvcr80.dll"            // ✅ MSVCR80.dll (2005)
            };
            
            // 收集所有可能的路径
            var allPossiblePaths = new List<string>();
            // On 32-bit Windows System and SystemX86 both resolve to System32, so path86 and
            // path64 below name the same file and one hit sets both flags.
            string systemPath = Environment.GetFolderPath(Environment.SpecialFolder.System);
            string sysWow64Path = Environment.GetFolderPath(Environment.SpecialFolder.SystemX86);
            string windowsPath = Environment.GetFolderPath(Environment.SpecialFolder.Windows);
            
            allPossiblePaths.Add(systemPath);
            allPossiblePaths.Add(sysWow64Path);
            allPossiblePaths.Add(Path.Combine(windowsPath, "System32"));
            allPossiblePaths.Add(Path.Combine(windowsPath, "SysWOW64"));
            
            // 添加WinSxS目录（Side-by-Side程序集）
            string winsxsPath = Path.Combine(windowsPath, "WinSxS");
            // Adding WinSxS to allPossiblePaths does not affect the search; the loop below builds
            // its own paths from sysWow64Path, systemPath and winsxsPath.
            if (Directory.Exists(winsxsPath))
            {
                allPossiblePaths.Add(winsxsPath);
            }
            
            // 检查所有DLL文件
            foreach (string dll in vcDLLs)
            {
                // Both flags start false for each DLL. The row is installed when either flag ends
                // true.
                bool dll86Exists = false;
                bool dll64Exists = false;
                
                // 1. 先尝试直接路径检查（更高效）
                string path86 = Path.Combine(sysWow64Path, dll);
                string path64 = Path.Combine(systemPath, dll);
                
                // dll86Exists is set from SpecialFolder.SystemX86 and dll64Exists from
                // SpecialFolder.System. The WinSxS search below assigns the flags by directory
                // name instead.
                if (File.Exists(path86))
                    dll86Exists = true;
                
                // Direct checks use existence only, without the 1 KB size test applied to WinSxS
                // hits.
                if (File.Exists(path64))
                    dll64Exists = true;
                
                // 2. 如果直接路径不存在，在WinSxS目录中搜索（Side-by-Side程序集）
                if (!dll86Exists && !dll64Exists)
                {
                    try
                    {
                        if (Directory.Exists(winsxsPath))
                        {
                            // Lower-casing the name lets the pattern table below use lower-case
                            // tests. Names outside the table, such as msvbvm60.dll, leave
                            // searchPatterns empty, so only the direct checks apply to them.
                            string dllLower = dll.ToLower();
                            
                            // 根据DLL名称推断版本关键词
                            string[] searchPatterns = new string[0];
                            if (dllLower.Contains("msvcr80") || dllLower.Contains("msvcp80"))
                            {
                                searchPatterns = new[] { "*vc80*", "*vcredist*2005*" };
                            }
                            else if (dllLower.Contains("msvcr90") || dllLower.Contains("msvcp90"))
                            {
                                searchPatterns = new[] { "*vc90*", "*vcredist*2008*" };
                            }
                            else if (dllLower.Contains("msvcr100") || dllLower.Contains("msvcp100"))
                            {
                                searchPatterns = new[] { "*vc100*", "*vcredist*2010*" };
                            }
                            else if (dllLower.Contains("msvcr110") || dllLower.Contains("msvcp110"))
                            {
                                searchPatterns = new[] { "*vc110*", "*vcredist*2012*" };
                            }
                            else if (dllLower.Contains("msvcr120") || dllLower.Contains("msvcp120"))
                            {
                                searchPatterns = new[] { "*vc120*", "*vcredist*2013*" };
                            }
                            else if (dllLower.Contains("msvcp140") || dllLower.Contains("vcruntime140"))
                            {
                                searchPatterns = new[] { "*vc140*", "*vcredist*2015*", "*vcredist*2017*", "*vcredist*2019*", "*vcredist*2022*" };
                            }
                            
                            // 搜索特定模式的组件目录
                            foreach (string pattern in searchPatterns)
                            {
                                try
                                {
                                    // GetDirectories returns the full match array before Take
                                    // limits it, so the cap bounds the per-directory file checks,
                                    // not the directory enumeration.
                                    var matchingDirs = Directory.GetDirectories(winsxsPath, pattern)
                                        .Take(10); // 限制搜索数量
                                    
                                    foreach (string dir in matchingDirs)
                                    {
                                        string dllPath = Path.Combine(dir, dll);
                                        if (File.Exists(dllPath))
                                        {
                                            var fileInfo = new FileInfo(dllPath);
                                            // 验证文件大小（至少1KB）
                                            if (fileInfo.Length > 1024)
                                            {
                                                // 检查架构
                                                if (dir.Contains("x86") || dir.Contains("wow64"))
                                                    dll86Exists = true;
                                                else if (dir.Contains("amd64") || dir.Contains("x64"))
                                                    dll64Exists = true;
                                                else
                                                {
                                                    // 如果目录中没有明确标记，默认为x86和x64都存在的可能性
                                                    dll86Exists = true;
                                                    dll64Exists = true;
                                                }
                                                
                                                if (logCallback != null)
                                                {
                                                    logCallback($"系统DLL检测: 在WinSxS找到 {dll} 在 {dir}");
                                                }
                                                // The break leaves only the directory loop. The
                                                // pattern loop continues, and a later pattern can
                                                // still set the other architecture flag.
                                                break;
                                            }
                                        }
                                    }
                                    
                                    // 如果还没找到，在WinSxS中递归搜索
                                    if (!dll86Exists && !dll64Exists)
                                    {
                                        try
                                        {
                                            // The recursive search ignores the current pattern and
                                            // looks for the DLL name across all of WinSxS. Each
                                            // pattern that ends with nothing found repeats the
                                            // same full-tree search.
                                            var foundFiles = Directory.GetFiles(winsxsPath, dll, SearchOption.AllDirectories);
                                            if (foundFiles.Length > 0 && new FileInfo(foundFiles[0]).Length > 1024)
                                            {
                                                // 根据目录名判断架构
                                                string foundDir = Path.GetDirectoryName(foundFiles[0]);
                                                // These are case-sensitive substring tests on the
                                                // full directory path. A path without any of the
                                                // markers sets both flags.
                                                if (foundDir.Contains("x86") || foundDir.Contains("wow64"))
                                                {
                                                    dll86Exists = true;
                                                }
                                                else if (foundDir.Contains("amd64") || foundDir.Contains("x64"))
                                                {
                                                    dll64Exists = true;
                                                }
                                                else
                                                {
                                                    // 无法确定架构，两个都标记为存在（保守处理）
                                                    dll86Exists = true;
                                                    dll64Exists = true;
                                                }
                                                
                                                if (logCallback != null)
                                                {
                                                    logCallback($"系统DLL检测: 在WinSxS找到 {dll}");
                                                }
                                            }
                                        }
                                        catch
                                        {
                                            // 搜索失败，继续下一个模式
                                        }
                                    }
                                }
                                catch (System.Exception)
                                {
                                    // 跳过错误的路径
                                    continue;
                                }
                            }
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // 如果搜索失败，记录但不影响整体检测
                        if (logCallback != null)
                        {
                            logCallback($"搜索WinSxS时出错: {ex.Message}");
                        }
                    }
                }
                
                // Architecture becomes "x86/x64" when both flags are set, the single architecture
                // when only one is, and an empty string when the file was not found at all.
                bool installed = dll86Exists || dll64Exists;
                items.Add(new RuntimeItem
                {
                    Name = dll,
                    Version = "",
                    IsInstalled = installed,
                    IsCorrupted = false, // DLL损坏检测需要更深入的检查
                    Status = installed ? "正常" : "缺失",
                    Issue = installed ? "" : "文件缺失",
                    Type = RuntimeType.SystemDLL,
                    Architecture = dll86Exists && dll64Exists ? "x86/x64" : (dll86Exists ? "x86" : (dll64Exists ? "x64" : ""))
                });
            }
            
            return items;
        }
        
        /// <summary>
        /// 修复运行库
        /// </summary>
        public RepairResult RepairRuntime(RuntimeItem item, Action<string> logCallback = null, Action<int> progressCallback = null)
        {
            // Routes an item to its repair method by Type and brackets the work with progress 0
            // and 100. Only the VC++ repair receives progressCallback. An exception thrown by a
            // repair method becomes a failed RepairResult instead of propagating.
            if (logCallback != null)
                logCallback($"开始修复: {item.Name}");
            
            if (progressCallback != null)
                progressCallback(0);
            
            try
            {
                RepairResult result;
                // Dispatch depends only on item.Type. The booleans and strings on the item are
                // interpreted by the individual repair methods.
                switch (item.Type)
                {
                    case RuntimeType.VCRedist:
                        result = RepairVCRedist(item, logCallback, progressCallback);
                        break;
                    case RuntimeType.DotNetFramework:
                        result = RepairDotNetFramework(item, logCallback);
                        break;
                    case RuntimeType.DirectX:
                        result = RepairDirectX(item, logCallback);
                        break;
                    case RuntimeType.WindowsInstaller:
                        result = RepairWindowsInstaller(item, logCallback);
                        break;
                    case RuntimeType.SystemDLL:
                        result = RepairSystemDLL(item, logCallback);
                        break;
                    // Reached for RuntimeType.WindowsUpdate and any other unlisted value.
                    default:
                        result = new RepairResult { Success = false, Message = "不支持的运行库类型" };
                        break;
                }
                
                // Reports 100 even when the repair failed, so a progress bar always finishes.
                if (progressCallback != null)
                    progressCallback(100);
                return result;
            }
            catch (System.Exception ex)
            {
                if (progressCallback != null)
                    progressCallback(100);
                // Covers exceptions not already caught inside the repair methods, each of which
                // has its own try blocks except RepairSystemDLL.
                return new RepairResult { Success = false, Message = "修复失败: " + ex.Message };
            }
        }
        
        /// <summary>
        /// 修复VC++运行库
        /// </summary>
        private RepairResult RepairVCRedist(RuntimeItem item, Action<string> logCallback, Action<int> progressCallback)
        {
            // Steps: repair the Installer registry for installed-but-corrupted items, find the
            // matching VCRuntimeInfo by exact name, then get an installer from local caches or a
            // download and install it. Progress runs 10→30 for the registry step, 35–75 for
            // locating the installer and 95 after installing.
            try
            {
                // 对于已安装但损坏的运行库，需要先修复注册表
                if (item.IsInstalled && item.IsCorrupted)
                {
                    if (logCallback != null)
                        logCallback("检测到运行库已安装但可能损坏，尝试修复注册表...");
                    
                    if (progressCallback != null)
                        progressCallback(10);
                    
                    // 先修复Windows Installer注册表
                    VCRuntimeManager.RepairInstallerRegistry(logCallback);
                    
                    if (progressCallback != null)
                        progressCallback(30);
                }

                // 查找对应的运行库信息
                VCRuntimeInfo targetRuntime = VCRuntimeManager.GetAllRuntimes()
                    .FirstOrDefault(r => r.Name == item.Name);
                
                // When no VCRuntimeInfo has exactly item.Name, nothing is installed and the method
                // still reports success with "注册表修复完成".
                if (targetRuntime != null)
                {
                    // 如果运行库未安装或需要重新安装
                    if (!item.IsInstalled || item.IsCorrupted)
                    {
                        string filePath = null;
                        
                        // 首先从本地系统查找安装包
                        if (logCallback != null)
                            logCallback("正在从本地缓存查找安装包...");
                        
                        if (progressCallback != null)
                            progressCallback(35);
                        
                        // FindLocalInstaller returns null when nothing qualifies, so the check
                        // below falls through to the download branch.
                        filePath = FindLocalInstaller(targetRuntime, logCallback);
                        
                        // Re-checks existence because a path from the registry fallback was
                        // already checked, but an empty or null result must still trigger the
                        // download.
                        if (!string.IsNullOrEmpty(filePath) && System.IO.File.Exists(filePath))
                        {
                            if (logCallback != null)
                                logCallback("找到本地安装包: " + filePath);
                            
                            if (progressCallback != null)
                                progressCallback(60);
                        }
                        else
                        {
                            // 如果本地找不到，从网络下载
                            if (logCallback != null)
                                logCallback("本地未找到安装包，正在从网络下载...");
                            
                            if (progressCallback != null)
                                progressCallback(40);
                            
                            // DownloadRuntime reports its own progress, which is mapped into the
                            // 40–70 band. How it signals failure is handled below only by an empty
                            // path or a missing file.
                            filePath = VCRuntimeManager.DownloadRuntime(targetRuntime, (int progress) => 
                            {
                                // 下载进度从40%开始，到70%结束
                                int totalProgress = 40 + (int)(progress * 0.3f);
                                // For example, download progress 50 maps to 40 + (int)(50 × 0.3) =
                                // 55, and 100 maps to 70.
                                if (progressCallback != null)
                                    progressCallback(totalProgress);
                            });
                        }
                        
                        // Covers both a local hit and a downloaded file. A null, empty or
                        // non-existent path produces the "not found locally or online" failure.
                        if (!string.IsNullOrEmpty(filePath) && System.IO.File.Exists(filePath))
                        {
                            if (logCallback != null)
                                logCallback("开始安装...");
                            
                            if (progressCallback != null)
                                progressCallback(75);
                            
                            // The result of InstallRuntime decides success. The true argument is
                            // passed through unchanged to VCRuntimeManager.
                            bool success = VCRuntimeManager.InstallRuntime(filePath, targetRuntime, true, logCallback);
                            
                            if (progressCallback != null)
                                progressCallback(95);
                            
                            if (success)
                            {
                                if (logCallback != null)
                                    logCallback("安装成功！");
                                return new RepairResult { Success = true, Message = "安装成功" };
                            }
                            else
                            {
                                return new RepairResult { Success = false, Message = "安装失败，请检查日志" };
                            }
                        }
                        else
                        {
                            return new RepairResult { Success = false, Message = "未找到安装包（本地和网络都未找到）" };
                        }
                    }
                }

                // Also reached for an item that is installed and not corrupted; in that case no
                // repair step ran at all.
                return new RepairResult { Success = true, Message = "注册表修复完成" };
            }
            catch (System.Exception ex)
            {
                return new RepairResult { Success = false, Message = "修复失败: " + ex.Message };
            }
        }
        
        /// <summary>
        /// 查找本地安装包
        /// </summary>
        private string FindLocalInstaller(VCRuntimeInfo runtime, Action<string> logCallback = null)
        {
            // Searches a fixed set of roots: Package Cache, Windows\Installer, Downloaded
            // Installations, Program Files and Program Files (x86), adding only those that exist.
            // For each root and each name pattern it checks .exe files and then .msi files, and
            // returns the first one whose name fits the architecture and whose size passes the
            // check. If none qualifies, it tries the registry install source.
            try
            {
                if (logCallback != null)
                    logCallback("正在搜索本地安装源...");

                // 搜索常见的VC++安装包位置
                var searchPaths = new List<string>();
                
                // Package Cache (安装包缓存)
                string systemVolume = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                // CommonApplicationData is the all-users data folder, so this path points at its
                // Package Cache subfolder.
                string packageCache = Path.Combine(systemVolume, "Package Cache");
                
                if (Directory.Exists(packageCache))
                {
                    searchPaths.Add(packageCache);
                }
                
                // Windows Installer Cache
                string installerCachePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "Installer");
                // Roots are searched in the order they are added here, so installer caches are
                // searched before Program Files.
                if (Directory.Exists(installerCachePath))
                {
                    searchPaths.Add(installerCachePath);
                }
                
                // 常见的安装包目录
                var commonPaths = new[]
                {
                    Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Microsoft", "Windows", "Downloaded Installations")
                };

                foreach (var path in commonPaths)
                {
                    if (Directory.Exists(path))
                    {
                        searchPaths.Add(path);
                    }
                }

                // 搜索程序文件夹中的安装包
                var programFilesPaths = new[]
                {
                    Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),
                    Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86)
                };

                foreach (var path in programFilesPaths)
                {
                    if (Directory.Exists(path))
                    {
                        searchPaths.Add(path);
                    }
                }

                // 搜索文件名模式
                string[] searchPatterns;
                // Pre-2015 years search a year pattern plus the two exact legacy names. The
                // appended ".exe" turns "vcredist_x86" into the exact file name
                // "vcredist_x86.exe".
                if (runtime.Name.Contains("2005"))
                {
                    searchPatterns = new[]
                    {
                        "*vcredist*2005*", // 2005 x86/x64
                        "vcredist_x86",  // 无年份的原名安装包
                        "vcredist_x64"
                    };
                }
                else if (runtime.Name.Contains("2008"))
                {
                    searchPatterns = new[]
                    {
                        "*vcredist*2008*", // 2008 x86/x64
                        "vcredist_x86",  // 无年份的原名安装包
                        "vcredist_x64"
                    };
                }
                else if (runtime.Name.Contains("2010"))
                {
                    searchPatterns = new[]
                    {
                        "*vcredist*2010*", // 2010 x86/x64
                        "vcredist_x86",  // 无年份的原名安装包
                        "vcredist_x64"
                    };
                }
                else if (runtime.Name.Contains("2012"))
                {
                    searchPatterns = new[]
                    {
                        "*vcredist*2012*", // 2012 x86/x64
                        "vcredist_x86",  // 无年份的原名安装包
                        "vcredist_x64"
                    };
                }
                else if (runtime.Name.Contains("2013"))
                {
                    searchPatterns = new[]
                    {
                        "*vcredist*2013*", // 2013 x86/x64
                        "vcredist_x86",  // 无年份的原名安装包
                        "vcredist_x64"
                    };
                }
                else if (runtime.Name.Contains("2015-2022") || runtime.Name.Contains("2015") || runtime.Name.Contains("2022"))
                {
                    searchPatterns = new[]
                    {
                        "*vc_redist*", 
                        "*vcredist*2015*",
                        "*vcredist*2017*",
                        "*vcredist*2019*", 
                        "*vcredist*2022*"
                    };
                }
                else
                {
                    // Fallback for names with no known year: the architecture text is embedded in
                    // the pattern, so an empty Architecture produces patterns such as
                    // "*vcredist**".
                    searchPatterns = new[]
                    {
                        "*vcredist*" + runtime.Architecture + "*",
                        "*vc_redist*" + runtime.Architecture + "*",
                        "*vc_runtime*" + runtime.Architecture + "*"
                    };
                }

                // 在所有目录中搜索
                foreach (var searchPath in searchPaths)
                {
                    try
                    {
                        if (logCallback != null)
                            logCallback($"搜索目录: {searchPath}");

                        // Patterns are tried in order within each root. An exception from any
                        // GetFiles call abandons the remaining patterns for that root.
                        foreach (var pattern in searchPatterns)
                        {
                            // 搜索可执行文件
                            var files = Directory.GetFiles(searchPath, pattern + ".exe", SearchOption.AllDirectories);
                            foreach (var file in files)
                            {
                                // Lower-casing the file name makes the architecture tests below
                                // case-insensitive.
                                string fileName = Path.GetFileName(file).ToLower();
                                bool match = false;
                                
                                // An x86 runtime accepts names containing "x86" or "32", or names
                                // with no "64" at all. An x64 runtime needs "64" somewhere. Any
                                // other Architecture value leaves match false, so no file is ever
                                // accepted for it.
                                if (runtime.Architecture == "x86") 
                                {
                                    // 优先匹配x86版本
                                    match = fileName.Contains("x86") || fileName.Contains("32") || 
                                           (!fileName.Contains("x64") && !fileName.Contains("64"));
                                }
                                else if (runtime.Architecture == "x64")
                                {
                                    // 优先匹配x64版本
                                    match = fileName.Contains("x64") || fileName.Contains("64");
                                }
                                
                                if (match)
                                {
                                    if (logCallback != null)
                                        logCallback($"找到可能的安装包: {file}");
                                    
                                    var fileInfo = new FileInfo(file);
                                    // Executables of 1 MiB or less are logged as candidates but
                                    // skipped, and the scan continues with the next file.
                                    if (fileInfo.Length > 1024 * 1024) // 至少1MB
                                    {
                                        if (logCallback != null)
                                            logCallback($"确认安装包: {file} (大小: {fileInfo.Length / 1024 / 1024}MB)");
                                        return file;
                                    }
                                }
                            }
                            
                            // 也搜索MSI文件
                            var msiFiles = Directory.GetFiles(searchPath, pattern + ".msi", SearchOption.AllDirectories);
                            // MSI files are checked only after all executables for the same
                            // pattern and root, so an accepted .exe always wins within a pattern.
                            foreach (var file in msiFiles)
                            {
                                string fileName = Path.GetFileName(file).ToLower();
                                bool match = false;
                                
                                if (runtime.Architecture == "x86") 
                                {
                                    match = fileName.Contains("x86") || fileName.Contains("32") || 
                                           (!fileName.Contains("x64") && !fileName.Contains("64"));
                                }
                                else if (runtime.Architecture == "x64")
                                {
                                    match = fileName.Contains("x64") || fileName.Contains("64");
                                }
                                
                                if (match)
                                {
                                    if (logCallback != null)
                                        logCallback($"找到可能的MSI安装包: {file}");
                                    
                                    var fileInfo = new FileInfo(file);
                                    // The MSI size threshold is 100 KiB instead of the 1 MiB used
                                    // for executables.
                                    if (fileInfo.Length > 100 * 1024) // MSI至少100KB
                                    {
                                        if (logCallback != null)
                                            logCallback($"确认MSI安装包: {file}");
                                        return file;
                                    }
                                }
                            }
                        }
                    }
                    catch (System.Exception ex)
                    {
                        if (logCallback != null)
                            logCallback($"搜索目录 {searchPath} 时出错: {ex.Message}");
                    }
                }

                // 尝试从注册表获取安装源
                try
                {
                    if (logCallback != null)
                        logCallback("尝试从注册表获取安装源...");
                    
                    // Reached only after every root and pattern has been searched without a
                    // qualifying file.
                    string installSource = GetInstallSourceFromRegistry(runtime, logCallback);
                    if (!string.IsNullOrEmpty(installSource) && File.Exists(installSource))
                    {
                        if (logCallback != null)
                            logCallback($"从注册表找到安装源: {installSource}");
                        return installSource;
                    }
                }
                catch (System.Exception ex)
                {
                    if (logCallback != null)
                        logCallback($"从注册表获取安装源时出错: {ex.Message}");
                }

                if (logCallback != null)
                    logCallback("本地未找到安装包");
                // Null tells RepairVCRedist to fall back to downloading.
                return null;
            }
            catch (System.Exception ex)
            {
                if (logCallback != null)
                    logCallback($"查找本地安装包时出错: {ex.Message}");
                return null;
            }
        }
        
        /// <summary>
        /// 从注册表获取安装源
        /// </summary>
        private string GetInstallSourceFromRegistry(VCRuntimeInfo runtime, Action<string> logCallback = null)
        {
            // For each product code, both uninstall views are checked. An existing LocalPackage
            // file wins. Otherwise InstallSource is used: for a folder, its first top-level .exe;
            // for a file path, the file itself. Runtimes with no product codes return null without
            // touching the registry.
            try
            {
                // 检查产品代码对应的安装源
                var possibleCodes = GetAllPossibleProductCodes(runtime);
                
                // Codes come from GetAllPossibleProductCodes, so for most runtimes this is either
                // the single code taken from RegistryKey or nothing.
                foreach (var code in possibleCodes)
                {
                    string[] uninstallKeys = {
                        $"SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{code}",
                        $"SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{code}"
                    };
                    
                    foreach (string uninstallKey in uninstallKeys)
                    {
                        try
                        {
                            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(uninstallKey))
                            {
                                if (key != null)
                                {
                                    // LocalPackage must exist as a file. A stale path falls
                                    // through to InstallSource.
                                    string localPackage = key.GetValue("LocalPackage") as string;
                                    if (!string.IsNullOrEmpty(localPackage) && File.Exists(localPackage))
                                    {
                                        if (logCallback != null)
                                            logCallback($"从注册表LocalPackage找到: {localPackage}");
                                        return localPackage;
                                    }
                                    
                                    string installSource = key.GetValue("InstallSource") as string;
                                    if (!string.IsNullOrEmpty(installSource))
                                    {
                                        // 尝试在目录中查找
                                        if (Directory.Exists(installSource))
                                        {
                                            // Takes the first .exe in the folder's top level in
                                            // the order GetFiles returns. Neither its name nor its
                                            // architecture is checked.
                                            var files = Directory.GetFiles(installSource, "*.exe", SearchOption.TopDirectoryOnly);
                                            
                                            if (files.Length > 0)
                                            {
                                                if (logCallback != null)
                                                    logCallback($"从注册表InstallSource找到: {files[0]}");
                                                return files[0];
                                            }
                                        }
                                        else if (File.Exists(installSource))
                                        {
                                            if (logCallback != null)
                                                logCallback($"从注册表InstallSource找到: {installSource}");
                                            return installSource;
                                        }
                                    }
                                }
                            }
                        }
                        catch (System.Exception)
                        {
                            // 跳过错误的注册表项
                        }
                    }
                }
                
                // Null when no code had a usable LocalPackage or InstallSource, or when every key
                // was unreadable.
                return null;
            }
            catch (System.Exception ex)
            {
                if (logCallback != null)
                    logCallback($"从注册表获取安装源失败: {ex.Message}");
                return null;
            }
        }
        
        /// <summary>
        /// 修复.NET Framework
        /// </summary>
        private RepairResult RepairDotNetFramework(RuntimeItem item, Action<string> logCallback)
        {
            // .NET Framework修复通常需要重新安装
            if (logCallback != null)
                logCallback($"{item.Name} 需要重新安装");
            
            if (logCallback != null)
                logCallback("建议从Microsoft官网下载安装包");
            
            try
            {
                // 打开Microsoft下载页面
                Process.Start("https://dotnet.microsoft.com/download/dotnet-framework");
                // Returns Success false even when the page opened, so RepairAll always counts a
                // .NET item as a failure. If Process.Start throws, the message carries the address
                // so the user can open it by hand.
                return new RepairResult { Success = false, Message = "已打开下载页面，请从Microsoft官网下载并安装.NET Framework" };
            }
            catch (System.Exception ex)
            {
                return new RepairResult { Success = false, Message = $"无法打开下载页面: {ex.Message}\n请手动访问 https://dotnet.microsoft.com/download/dotnet-framework" };
            }
        }
        
        /// <summary>
        /// 修复DirectX
        /// </summary>
        private RepairResult RepairDirectX(RuntimeItem item, Action<string> logCallback)
        {
            if (logCallback != null)
                logCallback("正在修复DirectX...");
            
            // 尝试启动DirectX诊断工具
            try
            {
                // Success means only that the diagnostic tool was started; nothing is installed or
                // changed here.
                Process.Start("dxdiag.exe");
                
                if (logCallback != null)
                    logCallback("已启动DirectX诊断工具");
                
                if (logCallback != null)
                    logCallback("建议：如需要，可以从Microsoft官网下载DirectX最终用户运行时");
                
                // Because this reports success, RepairAll counts a DirectX item as repaired even
                // though the detection state is unchanged.
                return new RepairResult { Success = true, Message = "已启动DirectX诊断工具" };
            }
            catch (System.Exception ex)
            {
                return new RepairResult { Success = false, Message = $"启动失败: {ex.Message}" };
            }
        }
        
        /// <summary>
        /// 修复Windows Installer
        /// </summary>
        private RepairResult RepairWindowsInstaller(RuntimeItem item, Action<string> logCallback)
        {
            try
            {
                // Starts msiserver if it is not running, waiting up to 30 seconds, then runs the
                // Installer registry repair. Any exception, such as missing rights to start the
                // service or the wait timing out, becomes a failed result.
                if (logCallback != null)
                    logCallback("正在修复Windows Installer服务...");
                
                // 启动Windows Installer服务
                using (System.ServiceProcess.ServiceController sc = new System.ServiceProcess.ServiceController("msiserver"))
                {
                    // Reading Status throws when the service does not exist, which the outer catch
                    // turns into "修复失败".
                    if (sc.Status != System.ServiceProcess.ServiceControllerStatus.Running)
                    {
                        if (logCallback != null)
                            logCallback("启动Windows Installer服务...");
                        
                        sc.Start();
                        // WaitForStatus throws a timeout exception after 30 seconds. The catch
                        // then reports failure, and the registry repair below is skipped.
                        sc.WaitForStatus(System.ServiceProcess.ServiceControllerStatus.Running, TimeSpan.FromSeconds(30));
                        
                        if (logCallback != null)
                            logCallback("Windows Installer服务已启动");
                    }
                    else
                    {
                        if (logCallback != null)
                            logCallback("Windows Installer服务正在运行");
                    }
                }
                
                // 修复Installer注册表
                if (logCallback != null)
                    logCallback("修复Installer注册表...");
                
                // Runs whether the service was already running or was just started.
                VCRuntimeManager.RepairInstallerRegistry(logCallback);
                
                return new RepairResult { Success = true, Message = "修复完成" };
            }
            catch (System.Exception ex)
            {
                return new RepairResult { Success = false, Message = $"修复失败: {ex.Message}" };
            }
        }
        
        /// <summary>
        /// 修复系统DLL
        /// </summary>
        private RepairResult RepairSystemDLL(RuntimeItem item, Action<string> logCallback)
        {
            if (logCallback != null)
                logCallback($"系统DLL {item.Name} 需要从对应的运行库中获取");
            
            if (logCallback != null)
                logCallback("建议安装对应的VC++运行库");
            
            // 尝试确定DLL对应的运行库
            string runtimeName = "";
            // Maps the DLL name to a runtime label for the message. For the seven names
            // DetectSystemDLLs produces, every name maps to a label; an unrecognised name leaves
            // runtimeName empty.
            if (item.Name.Contains("msvcr80") || item.Name.Contains("msvcp80"))
            {
                runtimeName = "Visual C++ 2005";
            }
            else if (item.Name.Contains("msvcr90") || item.Name.Contains("msvcp90"))
            {
                runtimeName = "Visual C++ 2008";
            }
            else if (item.Name.Contains("msvcr100") || item.Name.Contains("msvcp100"))
            {
                runtimeName = "Visual C++ 2010";
            }
            else if (item.Name.Contains("msvcr110") || item.Name.Contains("msvcp110"))
            {
                runtimeName = "Visual C++ 2012";
            }
            else if (item.Name.Contains("msvcr120") || item.Name.Contains("msvcp120"))
            {
                runtimeName = "Visual C++ 2013";
            }
            else if (item.Name.Contains("msvcr140") || item.Name.Contains("msvcp140") || item.Name.Contains("vcruntime140"))
            {
                runtimeName = "Visual C++ 2015-2022";
            }
            else if (item.Name.Contains("msvbvm60"))
            {
                runtimeName = "Visual Basic 6.0 Runtime";
            }
            
            if (!string.IsNullOrEmpty(runtimeName) && logCallback != null)
                logCallback($"建议安装: {runtimeName}");
            
            // Always returns Success false, so RepairAll counts every system DLL row it attempts
            // as a failure. With an empty runtimeName the message ends after "推荐: ".
            return new RepairResult { Success = false, Message = $"请安装对应的VC++运行库。推荐: {runtimeName}" };
        }
        
        /// <summary>
        /// 批量修复所有问题项
        /// </summary>
        public RepairResult RepairAll(List<RuntimeItem> items, Action<string> logCallback = null, Action<int> progressCallback = null)
        {
            if (logCallback != null)
                logCallback("开始批量修复...");
            
            // Uses the same selection as the DetectAllRuntimes issue count. A null list throws
            // from Where before any repair starts.
            var issues = items.Where(i => !i.IsInstalled || i.IsCorrupted).ToList();
            int totalIssues = issues.Count;
            
            if (totalIssues == 0)
            {
                return new RepairResult { Success = true, Message = "未发现需要修复的问题" };
            }
            
            int successCount = 0;
            int failCount = 0;
            int currentIndex = 0;
            
            foreach (var item in issues)
            {
                currentIndex++;
                // Progress is reported before each item. For example, with 4 issues it sends 0,
                // 25, 50 and 75, then 100 after the loop.
                int overallProgress = (int)((currentIndex - 1) / (float)totalIssues * 100);
                
                if (progressCallback != null)
                    progressCallback(overallProgress);
                
                if (logCallback != null)
                    logCallback($"\n[{currentIndex}/{totalIssues}] 修复: {item.Name}");
                
                // progressCallback is not forwarded, so per-item progress such as the download
                // band never reaches the caller. Because RepairRuntime catches its own exceptions,
                // one failing item does not stop the batch.
                var result = RepairRuntime(item, logCallback);
                
                if (result.Success)
                {
                    successCount++;
                }
                else
                {
                    failCount++;
                    if (logCallback != null)
                        logCallback($"修复失败: {result.Message}");
                }
            }
            
            if (progressCallback != null)
                progressCallback(100);
            
            // Overall success requires every selected item to succeed, so any .NET Framework or
            // system DLL item in the list makes the batch report failure.
            return new RepairResult
            {
                Success = failCount == 0,
                Message = $"修复完成：成功 {successCount} 个，失败 {failCount} 个"
            };
        }
    }
}
