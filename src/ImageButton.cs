/*
 * Flat, borderless button with a hand cursor, and SetSelected switches a blue highlight on or off.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Norreren
{
    /// <summary>
    /// 扁平按钮（标题栏、左侧菜单、首页工具按钮）。左侧菜单用 SetSelected 标出当前页。
    /// </summary>
    public class ImageButton : Button
    {
        public ImageButton()
        {
            FlatStyle = FlatStyle.Flat;
            FlatAppearance.BorderSize = 0;
            Cursor = Cursors.Hand;
        }

        /// <summary>
        /// 选中时蓝底白字；取消选中时恢复为跟随父容器的颜色。
        /// </summary>
        public void SetSelected(bool selected)
        {
            if (selected)
            {
                BackColor = Color.FromArgb(39, 116, 229);
                ForeColor = Color.White;
            }
            else
            {
                // Resetting makes the colors ambient again, so they follow the parent container
                // instead of keeping the highlight.
                ResetBackColor();
                ResetForeColor();
            }
        }
    }
}
