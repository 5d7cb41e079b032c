// TEMPORARY skeleton (issue 8): replaced by real code, then this file is deleted.
using System; using System.Drawing; using System.Windows.Forms;
namespace Norreren {
 public class ImageButton : Button { public void SetSelected(bool selected) { } }
 public class ErrorRepairButton : Button { }
 public class ExtensionFeatureButton : Button { }
 public class BlueProgressBar : Control { public int Value { get; set; } public int Minimum { get; set; } public int Maximum { get; set; } = 100; public Color BarFillColor { get; set; } public static readonly Color HomeActiveBlue = Color.Blue; public static readonly Color HomeIdleGreen = Color.Green; }
 public class BorderlessTabControl : TabControl { }
 public enum PageType { HomePage, DiskCleanup, ErrorRepair, SystemFunction, CustomerService }
 public partial class Form1 { void InitializeComponent() { } }
}
