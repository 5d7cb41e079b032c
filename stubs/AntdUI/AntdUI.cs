// Stand-in for the AntdUI library (its BorderlessForm window class), which this machine's NuGet does not serve.
// It keeps only the members the program uses and draws a plain borderless window.
using System.Drawing;
using System.Windows.Forms;

namespace AntdUI
{
    public enum TAMode { Auto, Light, Dark }

    public class BorderlessForm : Form
    {
        public BorderlessForm()
        {
            FormBorderStyle = FormBorderStyle.None;
        }

        public bool DisableTheme { get; set; }
        public TAMode Mode { get; set; }
        public bool Resizable { get; set; } = true;
        public bool UseDwm { get; set; }
        public int Shadow { get; set; }
        public int Radius { get; set; }
        public float BorderWidth { get; set; }
        public Color ShadowColor { get; set; }
        public bool ShadowPierce { get; set; }

        /// <summary>No desktop composition here: only repaints the window.</summary>
        public void RefreshDWM()
        {
            Invalidate();
        }
    }
}
