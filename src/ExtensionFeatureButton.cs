/*
 * Styles an ImageButton with a light blue background and dark grey text, and docks it to fill its
 * parent container.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Norreren
{
    /// <summary>
    /// 系统功能页的扩展功能按钮：浅蓝底，填满 tableExtensionFeatures 的单元格。
    /// </summary>
    public class ExtensionFeatureButton : ImageButton
    {
        public ExtensionFeatureButton()
        {
            BackColor = Color.FromArgb(232, 241, 253);
            ForeColor = Color.FromArgb(51, 51, 51);
            Dock = DockStyle.Fill;
        }
    }
}
