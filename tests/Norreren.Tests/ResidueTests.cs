/*
 * Checks residue detection and deletion against seeded leftovers: vendor registry keys in both
 * hives, an uninstall entry, an install folder, a running process and a desktop shortcut.
 * DetectResidues returns items whose DeleteAction strings, such as "REGISTRY|root|path",
 * "FILE|path" or "PROCESS|pid", are what the tests compare after lowercasing. The delete test runs
 * Form1's private DeleteResidues on an object built without Form1's constructor, with a timer
 * answering the dialogs. The last test checks that a packed product key under Installer\UserData
 * is reported.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace Norreren.Tests
{
    public class ResidueTests
    {
        /// <summary>
        /// Both the seeding helper and the packed-code test write this uninstall entry; the braces
        /// are part of the key name.
        /// </summary>
        const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-D001-0000-0102-0060B0CE6BBA}";
        /// <summary>
        /// The delete test expects this folder to be gone afterwards.
        /// </summary>
        const string Folder = @"C:\Program Files\Autodesk";

        /// <summary>
        /// Seeds a vendor key with a release subkey under both HKLM and HKCU, an uninstall entry
        /// naming the vendor's product, and the install folder. CreateSubKey returns the key open,
        /// so each key is disposed at once.
        /// </summary>
        static void SeedRegistryAndFolder()
        {
            Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Autodesk\AutoCAD\R24.3").Dispose();
            Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Autodesk\AutoCAD\R24.3").Dispose();
            using (var key = Registry.LocalMachine.CreateSubKey(UninstallKey))
            {
                key.SetValue("DisplayName", "AutoCAD 2024 - 简体中文 (Simplified Chinese)");
                key.SetValue("Publisher", "Autodesk");
            }
            Directory.CreateDirectory(Folder);
        }

        /// <summary>
        /// OpenSubKey returns null for a missing path, and a using statement accepts null.
        /// </summary>
        static bool KeyExists(RegistryKey root, string path)
        {
            using (var key = root.OpenSubKey(path))
                return key != null;
        }

        [Fact]
        public void DetectionFindsSeededResiduesOfEachKind()
        {
            SeedRegistryAndFolder();
            // No vendor entries: a packed code holding the hex run "acad", a name holding "rsa" and
            // "inventor" inside longer words, and a desktop file that is no shortcut.
            const string features = @"SOFTWARE\Microsoft\Installer\Features\0F1E2D3CACAD4B5A69788796A5B4C3D2";
            const string inventory = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\UniversalInventory";
            // These keys are seeded only to show that detection skips them, and the finally
            // removes them again.
            Registry.CurrentUser.CreateSubKey(features).Dispose();
            using (var key = Registry.LocalMachine.CreateSubKey(inventory))
                key.SetValue("DisplayName", "Universal Inventory");
            // The desktop gets one real shortcut and one non-shortcut file with a similar name;
            // only the .lnk may be listed.
            Directory.CreateDirectory(@"C:\Users\Public\Desktop");
            File.WriteAllText(@"C:\Users\Public\Desktop/Inventory 2024.xlsx", "");
            File.WriteAllText(@"C:\Users\Public\Desktop/AutoCAD 2024.lnk", "");
            // Copies the sleep binary under the name acad and runs it for 60 seconds, so a process
            // with that name is alive while detection runs. chmod makes the copy executable.
            File.Copy("/bin/sleep", "acad", true);
            Process.Start("chmod", "+x acad").WaitForExit();
            using (var process = Process.Start(new ProcessStartInfo(Path.GetFullPath("acad"), "60") { UseShellExecute = false }))
            {
                try
                {
                    // Actions are lowercased so the checks below ignore case.
                    var actions = new Runtime().DetectResidues(null, null).Select(r => r.DeleteAction.ToLowerInvariant()).ToList();

                    Assert.Contains(@"registry|localmachine|software\autodesk", actions);
                    Assert.Contains(@"registry|currentuser|software\autodesk", actions);
                    Assert.Contains(("UNINSTALL|LocalMachine|" + UninstallKey).ToLowerInvariant(), actions);
                    Assert.Contains(("FILE|" + Folder).ToLowerInvariant(), actions);
                    // A process residue is identified by its PID.
                    Assert.Contains("process|" + process.Id, actions);
                    Assert.Contains(actions, a => a.EndsWith("autocad 2024.lnk"));
                    // None of the look-alike entries may be listed.
                    Assert.DoesNotContain(actions, a => a.EndsWith(features.ToLowerInvariant()) || a.EndsWith(inventory.ToLowerInvariant()) || a.EndsWith(".xlsx"));
                }
                finally
                {
                    // Stops the sleeper if it still runs and removes the desktop and both decoy
                    // keys. The seeded vendor keys and the install folder stay in place.
                    if (!process.HasExited)
                        process.Kill();
                    Directory.Delete(@"C:\Users\Public\Desktop", true);
                    Registry.LocalMachine.DeleteSubKeyTree(inventory);
                    Registry.CurrentUser.DeleteSubKeyTree(features);
                }
            }
        }

        [Fact]
        public void DeletingTheCheckedResiduesRemovesKeysUninstallEntryAndFolder()
        {
            SeedRegistryAndFolder();
            var residues = new Runtime().DetectResidues(null, null);
            // An install folder inside a listed folder is gone once its parent is deleted.
            Directory.CreateDirectory(Folder + "/AutoCAD 2024");
            // The extra item is built by hand in the same FILE|path form as a detected one.
            residues.Add(new Runtime.ResidueItem { Type = "安装目录", Path = Folder + "/AutoCAD 2024", DeleteAction = "FILE|" + Folder + "/AutoCAD 2024" });

            // The main window without its designer part: only the base constructors run.
            var main = (Form1)FormatterServices.GetUninitializedObject(typeof(Form1));
            // Invoking a ConstructorInfo with a target object runs that constructor on the
            // existing object instead of creating a new one.
            typeof(AntdUI.BorderlessForm).GetConstructor(Type.EmptyTypes).Invoke(main, null);
            // Acts as the user: confirms the delete dialog with every item checked, then the two message boxes.
            using (var timer = new Timer { Interval = 200 })
            {
                // Each tick clicks the first matching button on the last opened form. BeginInvoke
                // lets the tick return before the click runs, so the next modal box can open and
                // be answered on a later tick.
                timer.Tick += (s, e) =>
                {
                    var top = Application.OpenForms.Cast<Form>().LastOrDefault();
                    var button = top == null ? null : Buttons(top).FirstOrDefault(b => b.Text == "删除选中项" || b.Text == "Yes" || b.Text == "OK");
                    if (button != null)
                        top.BeginInvoke(new Action(button.PerformClick));
                };
                timer.Start();
                // DeleteResidues is private, so it is invoked by reflection, and any exception it
                // throws arrives wrapped in TargetInvocationException. The call returns only after
                // every dialog has been answered.
                typeof(Form1).GetMethod("DeleteResidues", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(main, new object[] { residues });
            }

            Assert.False(KeyExists(Registry.LocalMachine, @"SOFTWARE\Autodesk"));
            Assert.False(KeyExists(Registry.CurrentUser, @"SOFTWARE\Autodesk"));
            Assert.False(KeyExists(Registry.LocalMachine, UninstallKey));
            Assert.False(Directory.Exists(Folder));
            // Every item was deleted, so none is left to list as remaining.
            Assert.Empty(residues);
        }

        /// <summary>
        /// Walks the control tree depth-first and yields every Button, including buttons nested
        /// inside panels.
        /// </summary>
        static IEnumerable<Button> Buttons(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                if (c is Button b)
                    yield return b;
                foreach (var inner in Buttons(c))
                    yield return inner;
            }
        }

        [Fact]
        public void PackedProductCodeLeadsToItsUninstallEntry()
        {
            // {5783F2D7-D001-0000-0102-0060B0CE6BBA} packed: groups 1-3 reversed, each byte of groups 4-5 swapped.
            const string products = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products";
            // Only the packed subkey and the uninstall entry are seeded, so detection has to
            // relate the two on its own.
            Registry.LocalMachine.CreateSubKey(products + @"\7D2F3875100D0000102000060BECB6AB").Dispose();
            using (var key = Registry.LocalMachine.CreateSubKey(UninstallKey))
                key.SetValue("DisplayName", "AutoCAD 2024 - 简体中文 (Simplified Chinese)");

            var actions = new Runtime().DetectResidues(null, null).Select(r => r.DeleteAction.ToLowerInvariant());

            // The packed key is expected as a REGISTRY action of its own under HKLM.
            Assert.Contains((@"REGISTRY|LocalMachine|" + products + @"\7D2F3875100D0000102000060BECB6AB").ToLowerInvariant(), actions);
        }
    }
}
