/*
 * Builds a per-device identifier string and returns it as the lowercase hex MD5 of the
 * concatenated hardware values. GetMachineCode reads the system UUID from the raw SMBIOS firmware
 * table. If that fails it asks WMI, and then it reads the registry MachineGuid. It appends the
 * baseboard product name and the joined processor IDs, hashes the result, and caches it for the
 * rest of the process. WMI availability is probed once and cached in a shared nullable flag, and
 * any WMI query that throws a ManagementException or COMException turns the flag off for all later
 * calls. The Legacy methods form a separate path with no cache, no availability check and no
 * MachineGuid fallback.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Management;
using System.ServiceProcess;

namespace Norreren
{
    /// <summary>
    /// 设备机器码生成器类
    /// 采用混合方案：UUID（固件表）+ 主板型号 + CPU序列号
    /// </summary>
    public static class MachineCodeGenerator
    {
        #region Windows API 声明

        /// <summary>
        /// 获取系统固件表
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern int GetSystemFirmwareTable(
            uint FirmwareTableProviderSignature,
            uint FirmwareTableID,
            IntPtr pFirmwareTableBuffer,
            int BufferSize);

        // SMBIOS 固件表标识符
        private const uint FIRMWARE_TABLE_PROVIDER = 0x52534D42; // 'RSMB'

        #endregion

        #region 缓存机制

        /// <summary>
        /// Holds the first non-null code that GetMachineCode computed. Failed attempts return ""
        /// before the store, so they are never cached and the next call tries the hardware again.
        /// </summary>
        private static string _cachedMachineCode = null;
        private static readonly object _cacheLock = new object();

        #endregion

        #region WMI 服务可用性检测

        /// <summary>
        /// A null value means WMI has not been probed yet. After the first probe it holds the
        /// verdict, and the catch blocks of the query methods can later set it to false, but
        /// nothing sets it back to true.
        /// </summary>
        private static bool? _wmiAvailable = null;
        private static readonly object _wmiCheckLock = new object();

        /// <summary>
        /// 检测 WMI 服务是否可用
        /// </summary>
        private static bool IsWmiAvailable()
        {
            // The whole probe runs under the lock, so concurrent first callers wait for one probe
            // and then all read the same cached verdict.
            lock (_wmiCheckLock)
            {
                // Once a verdict exists, it is returned without touching the service or WMI again,
                // even if WMI later starts or stops.
                if (_wmiAvailable.HasValue)
                {
                    return _wmiAvailable.Value;
                }

                // 默认设为不可用
                _wmiAvailable = false;

                // The flag is already false at this point, so any exit that does not reach the
                // success branch, including an empty query result, leaves WMI marked as
                // unavailable.
                try
                {
                    // 首先检查 WMI 服务是否运行
                    try
                    {
                        // Checks the Windows Management Instrumentation service first. If the
                        // service controller itself throws, for example because of access rights,
                        // the exception is swallowed and the test query below decides instead.
                        using (ServiceController service = new ServiceController("WinMgmt"))
                        {
                            if (service.Status != ServiceControllerStatus.Running)
                            {
                                _wmiAvailable = false;
                                return false;
                            }
                        }
                    }
                    catch
                    {
                        // 服务检查失败，继续尝试 WMI 查询
                    }

                    // 尝试一个简单的 WMI 查询来验证可用性
                    try
                    {
                        // A cheap query with a two-second timeout serves as the real test. WMI
                        // counts as available only if this query returns at least one row.
                        using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT Name FROM Win32_ComputerSystem"))
                        {
                            searcher.Options.Timeout = TimeSpan.FromSeconds(2);
                            using (ManagementObjectCollection collection = searcher.Get())
                            {
                                // Only the first row is needed. An empty collection falls through
                                // with the flag still false.
                                if (collection.GetEnumerator().MoveNext())
                                {
                                    _wmiAvailable = true;
                                    return true;
                                }
                            }
                        }
                    }
                    catch (ManagementException)
                    {
                        // WMI 查询失败，可能是权限不足或服务不可用
                        _wmiAvailable = false;
                    }
                    catch (COMException)
                    {
                        // COM 异常也表示 WMI 不可用
                        _wmiAvailable = false;
                    }
                    catch
                    {
                        _wmiAvailable = false;
                    }
                }
                catch
                {
                    _wmiAvailable = false;
                }

                // This is reached when the query returned no rows or one of the catch blocks ran,
                // and the flag is false in those cases.
                return _wmiAvailable.Value;
            }
        }

        #endregion

        #region 公共方法

        /// <summary>
        /// 获取设备机器码（混合方案：UUID + 主板型号 + CPU序列号）
        /// </summary>
        /// <returns>32位md5 string</returns>
        public static string GetMachineCode()
        {
            // 检查缓存
            lock (_cacheLock)
            {
                // A cache hit returns at once, so no firmware, registry or WMI access happens
                // after the first success.
                if (_cachedMachineCode != null)
                {
                    return _cachedMachineCode;
                }
            }

            // The lock is not held while the hardware is read, so two concurrent first calls can
            // each run the full sequence. The later store then overwrites the earlier one.
            try
            {
                // 主板 UUID（最稳定的硬件标识）
                string uuid = ExtractUUIDFromFirmwareTable();

                // 降级方案：尝试通过 WMI 获取 UUID（仅在 WMI 可用时）
                if (string.IsNullOrEmpty(uuid) && IsWmiAvailable())
                {
                    // The two UUID sources produce text in different formats (variable-length
                    // unpadded hex from the firmware table, fixed 32 characters from WMI), so the
                    // final hash depends on which source answered.
                    uuid = GetBaseBoardUUIDFromWMI();
                }

                // 如果 UUID 仍然无法获取，尝试使用 MachineGuid 作为最后的降级方案
                if (string.IsNullOrEmpty(uuid))
                {
                    // The registry MachineGuid is the last source for the UUID part. Its dashes
                    // are kept, so it also hashes differently from the other two forms.
                    uuid = GetMachineGuidFallback();
                }

                // 如果所有方案都失败，返回空字符串
                if (string.IsNullOrEmpty(uuid))
                {
                    // With no identifier at all, the method returns "" without caching it.
                    return "";
                }

                // 主板型号（增强区分度）
                string baseBoardProduct = GetBaseBoardProduct();
                // An empty product name adds nothing, and the concatenation has no separator, so
                // "ABC" + "X1" and "ABCX" + "1" give the same input.
                uuid = uuid + baseBoardProduct;

                // CPU 序列号（增强独特性）
                string cpuSerial = GetCPUSerialNumber();
                // If the product lookup just failed with a WMI exception, the flag is now false
                // and this call returns "" too, which changes the hash compared with a run where
                // WMI worked.
                uuid = uuid + cpuSerial;

                // 生成 MD5 哈希
                string machineCode = CalculateMD5(uuid);

                // 缓存结果
                lock (_cacheLock)
                {
                    // This is the only place the cache is written. The value is always a
                    // 32-character hash here because the input is non-empty.
                    _cachedMachineCode = machineCode;
                }

                return machineCode;
            }
            catch
            {
                // Any unexpected exception yields "" and leaves the cache empty.
                return "";
            }
        }

        /// <summary>
        /// 从 Windows 注册表获取 MachineGuid 作为降级方案
        /// </summary>
        /// <returns>Machine GUID，失败返回空字符串</returns>
        private static string GetMachineGuidFallback()
        {
            try
            {
                // A missing key, a missing value or any exception all yield "", and that "" lets
                // GetMachineCode fall through to its own empty result.
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Cryptography"))
                {
                    if (key == null)
                    {
                        return "";
                    }

                    object value = key.GetValue("MachineGuid");
                    // Only surrounding whitespace is removed, and the text is otherwise used as
                    // stored.
                    return value != null ? value.ToString().Trim() : "";
                }
            }
            catch
            {
                return "";
            }
        }

        #endregion

        #region 核心方法

        /// <summary>
        /// 从固件表中提取主板 UUID
        /// </summary>
        /// <returns>主板 UUID，失败返回空字符串</returns>
        private static string ExtractUUIDFromFirmwareTable()
        {
            try
            {
                // 第一次调用获取缓冲区大小
                int bufferSize = GetSystemFirmwareTable(FIRMWARE_TABLE_PROVIDER, 0, IntPtr.Zero, 0);
                // Passing a null buffer of size zero makes the API return the required byte count.
                // Zero means the SMBIOS table could not be read.
                if (bufferSize < 1)
                {
                    return "";
                }

                // 分配缓冲区并读取固件表
                byte[] buffer = new byte[bufferSize];
                // The unmanaged buffer is freed in the finally block, including on the early
                // return when the second call fails.
                IntPtr pBuffer = Marshal.AllocHGlobal(bufferSize);

                try
                {
                    if (GetSystemFirmwareTable(FIRMWARE_TABLE_PROVIDER, 0, pBuffer, bufferSize) < 1)
                    {
                        return "";
                    }
                    // After the copy, all parsing works on the managed array.
                    Marshal.Copy(pBuffer, buffer, 0, bufferSize);
                }
                finally
                {
                    Marshal.FreeHGlobal(pBuffer);
                }

                // 解析 SMBIOS 固件表
                int pos = 8; // 跳过固件表数据头部

                // 查找 Type 1 (System Information) 表
                while (pos < buffer.Length)
                {
                    // Parsing starts at offset 8, past the header of the raw SMBIOS data that
                    // Windows returns. Each pass either stops on a structure whose type byte is 1
                    // (System Information) or skips one whole structure.
                    if (buffer[pos] == 1 || pos + 1 >= buffer.Length)
                    {
                        break;
                    }

                    // The second byte of a structure is the length of its formatted area, so
                    // adding it lands on the start of the string area that follows.
                    int length = buffer[pos + 1];
                    pos += length;

                    // 跳过字符串区域
                    while (pos < buffer.Length - 1)
                    {
                        // The string area ends with two zero bytes. Skipping both puts pos on the
                        // type byte of the next structure.
                        if (buffer[pos] == 0 && buffer[pos + 1] == 0)
                        {
                            pos += 2;
                            break;
                        }
                        pos++;
                    }

                    // Running off the end without finding type 1 exits the loop with pos at or
                    // past the end.
                    if (pos >= buffer.Length)
                    {
                        break;
                    }
                }

                // A position at or past the end means no type 1 structure was found.
                if (pos >= buffer.Length)
                {
                    return "";
                }

                // 跳过 Type 1 表头部并处理 UUID
                pos += 8;

                // After the 8-byte skip, pos points at the 16-byte UUID inside the type 1
                // structure. Each bounds check below guards the next read.
                if (pos + 4 > buffer.Length)
                {
                    return "";
                }

                // The first 4 UUID bytes are read as a little-endian integer on the usual x86/x64
                // host. For example, bytes 78 56 34 12 give 0x12345678 and the text "12345678".
                string result = DecimalToHex((uint)BitConverter.ToInt32(buffer, pos));

                // This checks that UUID bytes 4 to 7 exist before they are copied.
                if (pos + 8 > buffer.Length)
                {
                    return "";
                }

                byte[] uuid = new byte[4];
                Array.Copy(buffer, pos + 4, uuid, 0, 4);
                // The pairs are swapped. For example, bytes CD AB 01 EF become AB CD EF 01, which
                // append "AB", "CD", "EF" and "1".
                uuid = SwapBytes(uuid); // 字节序转换

                for (int i = 0; i < 4; i++)
                {
                    result += DecimalToHex(uuid[i]);
                }

                // Moves to UUID byte 8. The last 8 bytes are taken in stored order.
                pos += 8;

                if (pos + 8 > buffer.Length)
                {
                    return "";
                }

                for (int i = 0; i < 8; i++)
                {
                    // Each byte is formatted separately without padding, so 0x0A appends "A" and
                    // 0x00 appends "0". The result length therefore varies with the byte values.
                    result += DecimalToHex(buffer[pos + i]);
                }

                // For example, the parts "12345678", "ABCDEF1" and eight one- or two-digit byte
                // strings are joined with no separators.
                return result;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// 十进制转十六进制字符串
        /// </summary>
        private static string DecimalToHex(long value)
        {
            // The value is converted by repeated division by 16, taking each remainder as the next
            // digit from the right. For example, 255 gives remainders 15 and 15, which is "FF",
            // and 10 gives "A".
            string[] baseRes = new string[] { "0", "1", "2", "3", "4", "5", "6",
                                              "7", "8", "9", "A", "B", "C", "D", "E", "F" };
            string res = "";
            long num = value;

            while (num > 0)
            {
                int temp = (int)(num % 16);
                res = baseRes[temp] + res;
                num = num / 16;
            }

            // Zero never enters the loop, so it is handled here to return "0" instead of "".
            // Negative input would also skip the loop and return "".
            return value == 0 ? "0" : res;
        }

        /// <summary>
        /// 字节序转换
        /// </summary>
        private static byte[] SwapBytes(byte[] data)
        {
            // Any array that is null or not exactly 4 bytes is returned as it is, unchanged.
            if (data == null || data.Length != 4)
            {
                return data;
            }

            // A new array is built with each adjacent pair swapped, and the caller's array is not
            // modified.
            return new byte[]
            {
                data[1],
                data[0],
                data[3],
                data[2]
            };
        }

        /// <summary>
        /// 获取主板产品名称（增强区分度）
        /// </summary>
        /// <returns>主板产品名称，失败返回空字符串</returns>
        private static string GetBaseBoardProduct()
        {
            // The registry is tried first. WMI is queried only when the registry gave no value and
            // WMI is still marked as available.
            string product = "";

            // 优先从注册表读取（更快更稳定）
            try
            {
                // A missing key or value just leaves product empty so that the WMI step can run.
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"HARDWARE\DESCRIPTION\System\BIOS"))
                {
                    if (key != null)
                    {
                        object regValue = key.GetValue("BaseBoardProduct");
                        if (regValue != null)
                        {
                            product = regValue.ToString().Trim();
                        }
                    }
                }
            }
            catch
            {
                // 注册表读取失败，继续尝试 WMI（仅在 WMI 可用时）
            }

            // 降级方案：通过 WMI 获取（仅在 WMI 可用时）
            if (string.IsNullOrEmpty(product) && IsWmiAvailable())
            {
                try
                {
                    // The query uses a three-second timeout, and the first row that has a non-null
                    // Product value wins.
                    using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT Product FROM Win32_BaseBoard"))
                    {
                        searcher.Options.Timeout = TimeSpan.FromSeconds(3);
                        ManagementObjectCollection collection = searcher.Get();
                        foreach (ManagementObject obj in collection)
                        {
                            object value = obj["Product"];
                            if (value != null)
                            {
                                product = value.ToString().Trim();
                                break;
                            }
                        }
                    }
                }
                catch (ManagementException)
                {
                    // WMI 查询失败，标记为不可用
                    lock (_wmiCheckLock)
                    {
                        // Marking WMI unavailable here also makes GetCPUSerialNumber and later
                        // GetMachineCode calls skip WMI for the rest of the process.
                        _wmiAvailable = false;
                    }
                }
                catch (COMException)
                {
                    // COM 异常，标记为不可用
                    lock (_wmiCheckLock)
                    {
                        _wmiAvailable = false;
                    }
                }
                catch
                {
                    // 其他异常，忽略
                }
            }

            // The method returns "" when neither source produced a value.
            return product ?? "";
        }

        /// <summary>
        /// 获取 CPU 序列号（使用 WMI API）
        /// </summary>
        /// <returns>CPU 序列号，失败返回空字符串</returns>
        private static string GetCPUSerialNumber()
        {
            // 仅在 WMI 可用时才尝试
            if (!IsWmiAvailable())
            {
                // When WMI is marked unavailable, the CPU part is simply empty and the machine
                // code is hashed without it.
                return "";
            }

            try
            {
                // Ordering by DeviceID keeps the processor IDs in a stable sequence on
                // multi-socket machines, so the joined string does not change between runs.
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT ProcessorId FROM Win32_Processor ORDER BY DeviceID"))
                {
                    searcher.Options.Timeout = TimeSpan.FromSeconds(3);
                    ManagementObjectCollection collection = searcher.Get();
                    StringBuilder sb = new StringBuilder();
                    bool first = true;

                    foreach (ManagementObject obj in collection)
                    {
                        object value = obj["ProcessorId"];
                        if (value != null)
                        {
                            string cpuId = value.ToString().Trim();
                            if (!string.IsNullOrEmpty(cpuId))
                            {
                                if (!first)
                                {
                                    // Non-empty IDs are joined with "|". For example, two
                                    // processors reporting "AAA" and "BBB" give "AAA|BBB".
                                    sb.Append("|");
                                }
                                sb.Append(cpuId);
                                first = false;
                            }
                        }
                    }

                    // The first flag stays true when no processor reported a non-empty ID, and
                    // that case falls through to "".
                    if (!first)
                    {
                        return sb.ToString();
                    }
                }
            }
            catch (ManagementException)
            {
                // WMI 查询失败，标记为不可用
                lock (_wmiCheckLock)
                {
                    _wmiAvailable = false;
                }
            }
            catch (COMException)
            {
                // COM 异常，标记为不可用
                lock (_wmiCheckLock)
                {
                    _wmiAvailable = false;
                }
            }
            catch
            {
                // 其他异常，忽略
            }

            return "";
        }

        /// <summary>
        /// 从 WMI 获取主板 UUID（降级方案）
        /// </summary>
        /// <returns>主板 UUID，失败返回空字符串</returns>
        private static string GetBaseBoardUUIDFromWMI()
        {
            // 仅在 WMI 可用时才尝试
            if (!IsWmiAvailable())
            {
                return "";
            }

            try
            {
                // This query is reached only when the firmware-table read returned nothing.
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT UUID FROM Win32_ComputerSystemProduct"))
                {
                    searcher.Options.Timeout = TimeSpan.FromSeconds(3);
                    ManagementObjectCollection collection = searcher.Get();
                    foreach (ManagementObject obj in collection)
                    {
                        object value = obj["UUID"];
                        if (value != null && !string.IsNullOrEmpty(value.ToString()))
                        {
                            // Dashes and braces are removed and the text is uppercased, then cut
                            // or right-padded with '0' to exactly 32 characters. For example, a
                            // 30-character result gets "00" appended.
                            string uuid = value.ToString().Replace("-", "").Replace("{", "").Replace("}", "").ToUpper();
                            // 确保返回 32 位格式
                            return uuid.Length >= 32 ? uuid.Substring(0, 32) : uuid.PadRight(32, '0');
                        }
                    }
                }
            }
            catch (ManagementException)
            {
                // WMI 查询失败，标记为不可用
                lock (_wmiCheckLock)
                {
                    _wmiAvailable = false;
                }
            }
            catch (COMException)
            {
                // COM 异常，标记为不可用
                lock (_wmiCheckLock)
                {
                    _wmiAvailable = false;
                }
            }
            catch
            {
                // 其他异常，忽略
            }

            return "";
        }

        /// <summary>
        /// Empty or null input gives "". Otherwise the input is hashed as UTF-8 with MD5.
        /// </summary>
        private static string CalculateMD5(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return "";
            }

            using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
            {
                byte[] inputBytes = Encoding.UTF8.GetBytes(input);
                byte[] hashBytes = md5.ComputeHash(inputBytes);

                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < hashBytes.Length; i++)
                {
                    // The "x2" format gives two lowercase digits per byte, so the 16-byte hash
                    // always becomes 32 characters.
                    sb.Append(hashBytes[i].ToString("x2"));
                }

                return sb.ToString();
            }
        }

        #endregion

        #region 向后兼容的方法

        /// <summary>
        /// 获取设备机器码（原始版本：UUID + 主板型号 + CPU序列号，不含降级方案）
        /// 保留用于向后兼容
        /// </summary>
        /// <returns>32位md5 string</returns>
        public static string GetMachineCodeLegacy()
        {
            // Each call recomputes the code. There is no cache, no WMI availability check and no
            // MachineGuid fallback, so a firmware-table failure returns "".
            try
            {
                string uuid = ExtractUUIDFromFirmwareTableLegacy();

                if (string.IsNullOrEmpty(uuid))
                {
                    return "";
                }

                string baseBoardProduct = GetBaseBoardProductLegacy();
                uuid = uuid + baseBoardProduct;

                string cpuSerial = GetCPUSerialNumberLegacy();
                uuid = uuid + cpuSerial;

                return CalculateMD5(uuid);
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// The parsing steps match ExtractUUIDFromFirmwareTable, so for the same firmware data both
        /// methods return the same string.
        /// </summary>
        private static string ExtractUUIDFromFirmwareTableLegacy()
        {
            try
            {
                int bufferSize = GetSystemFirmwareTable(FIRMWARE_TABLE_PROVIDER, 0, IntPtr.Zero, 0);
                if (bufferSize < 1)
                {
                    return "";
                }

                byte[] buffer = new byte[bufferSize];
                IntPtr pBuffer = Marshal.AllocHGlobal(bufferSize);

                try
                {
                    if (GetSystemFirmwareTable(FIRMWARE_TABLE_PROVIDER, 0, pBuffer, bufferSize) < 1)
                    {
                        return "";
                    }
                    Marshal.Copy(pBuffer, buffer, 0, bufferSize);
                }
                finally
                {
                    Marshal.FreeHGlobal(pBuffer);
                }

                int pos = 8;

                while (pos < buffer.Length)
                {
                    if (buffer[pos] == 1 || pos + 1 >= buffer.Length)
                    {
                        break;
                    }

                    int length = buffer[pos + 1];
                    pos += length;

                    while (pos < buffer.Length - 1)
                    {
                        if (buffer[pos] == 0 && buffer[pos + 1] == 0)
                        {
                            pos += 2;
                            break;
                        }
                        pos++;
                    }

                    if (pos >= buffer.Length)
                    {
                        break;
                    }
                }

                if (pos >= buffer.Length)
                {
                    return "";
                }

                pos += 8;

                if (pos + 4 > buffer.Length)
                {
                    return "";
                }

                string result = DecimalToHex((uint)BitConverter.ToInt32(buffer, pos));

                if (pos + 8 > buffer.Length)
                {
                    return "";
                }

                // 旧版字节序转换逻辑
                byte[] uuid = new byte[4];
                Array.Copy(buffer, pos + 4, uuid, 0, 4);
                // The inline pair swap gives the same order as SwapBytes for the 4-byte slice.
                uuid = new byte[]
                {
                    uuid[1],
                    uuid[0],
                    uuid[3],
                    uuid[2]
                };

                for (int i = 0; i < 4; i++)
                {
                    result += DecimalToHex(uuid[i]);
                }

                pos += 8;

                if (pos + 8 > buffer.Length)
                {
                    return "";
                }

                for (int i = 0; i < 8; i++)
                {
                    result += DecimalToHex(buffer[pos + i]);
                }

                return result;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Reads the product only from the registry, with no WMI fallback. Any failure yields "".
        /// </summary>
        private static string GetBaseBoardProductLegacy()
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"HARDWARE\DESCRIPTION\System\BIOS"))
                {
                    if (key != null)
                    {
                        object value = key.GetValue("BaseBoardProduct");
                        if (value != null)
                        {
                            return value.ToString().Trim();
                        }
                    }
                }
            }
            catch
            {
            }

            return "";
        }

        private static string GetCPUSerialNumberLegacy()
        {
            try
            {
                // There is no ORDER BY and the timeout is five seconds. Only the first non-empty
                // ProcessorId is used, so with several processors the result depends on WMI
                // enumeration order.
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT ProcessorId FROM Win32_Processor"))
                {
                    searcher.Options.Timeout = TimeSpan.FromSeconds(5);
                    ManagementObjectCollection collection = searcher.Get();
                    foreach (ManagementObject obj in collection)
                    {
                        object value = obj["ProcessorId"];
                        if (value != null)
                        {
                            string cpuId = value.ToString().Trim();
                            if (!string.IsNullOrEmpty(cpuId))
                            {
                                // Returns at the first usable ID instead of joining all of them as
                                // GetCPUSerialNumber does.
                                return cpuId;
                            }
                        }
                    }
                }
            }
            catch (ManagementException)
            {
            }
            catch (COMException)
            {
            }
            catch
            {
            }

            return "";
        }

        #endregion
    }
}
