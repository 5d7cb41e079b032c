/*
 * Checks that the machine code comes from the MachineGuid registry value. With the value deleted
 * the code is empty. With the value set, the code is the lowercase hex MD5 of its UTF-8 bytes, and
 * the value is left set under HKLM.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;
using Xunit;

namespace Norreren.Tests
{
    public class MachineCodeTests
    {
        [Fact]
        public void FallsBackToMachineGuidFromRegistry()
        {
            using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Cryptography"))
            {
                key.DeleteValue("MachineGuid", false);
                Assert.Equal("", MachineCodeGenerator.GetMachineCode());
                key.SetValue("MachineGuid", "4c4c4544-0042-3610-8058-b4c04f4e3732");
            }

            string expected;
            using (var md5 = MD5.Create())
                expected = BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes("4c4c4544-0042-3610-8058-b4c04f4e3732"))).Replace("-", "").ToLowerInvariant();

            Assert.Equal(expected, MachineCodeGenerator.GetMachineCode());
        }
    }
}
