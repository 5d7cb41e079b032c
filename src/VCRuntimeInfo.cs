/*
 * Plain settable properties describing one runtime package: its name, version, architecture,
 * download address and matching configuration key, installer arguments, and the registry key,
 * registry value and DLL file names associated with it.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using Microsoft.Win32;

namespace Norreren
{
    public class VCRuntimeInfo
    {
        public string Name { get; set; }
        public string Version { get; set; }
        public string Architecture { get; set; }  // x64 or x86
        public string DownloadUrl { get; set; }
        public string DownloadConfigKey { get; set; }
        public string InstallArgs { get; set; }
        public string RegistryKey { get; set; }
        public string RegistryValue { get; set; }
        public string[] DllFiles { get; set; }
    }
}
