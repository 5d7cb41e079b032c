using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.Win32;
using Xunit;

// The tests share one registry and one working directory, so they run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Norreren.Tests
{
    internal static class TestSetup
    {
        /// <summary>
        /// Mono's emulated registry keeps its open keys in a table that counts two open keys of the
        /// same path as one, so closing one of them makes the other read nothing (no values, a null
        /// subkey list). Runtime.DetectResidues reads the Uninstall keys from several tasks at once,
        /// and so missed entries at random. The table is made to tell open keys apart, as the
        /// Windows registry does, before any test opens a key.
        /// </summary>
        [ModuleInitializer]
        internal static void SeparateMonoRegistryHandles()
        {
            FieldInfo openKeys = typeof(RegistryKey).Assembly.GetType("Microsoft.Win32.KeyHandler")?
                .GetField("key_to_handler", BindingFlags.NonPublic | BindingFlags.Static);
            if (openKeys != null)
                openKeys.SetValue(null, new Hashtable((Hashtable)openKeys.GetValue(null)));
        }
    }
}

namespace System.Runtime.CompilerServices
{
    /// <summary>net48 lacks this attribute; the compiler only needs its name.</summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class ModuleInitializerAttribute : Attribute { }
}
