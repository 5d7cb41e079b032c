/*
 * Starts the Windows Forms app and runs Form1's message loop until that form closes.
 */
using System;
using System.Windows.Forms;

namespace Norreren
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            // This must run before any window is created, or it throws.
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
        }
    }
}
