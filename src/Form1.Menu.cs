/*
 * Selects the clicked menu button and shows the page at that button's position in the array.
 */
using System;

namespace Norreren
{
    public partial class Form1
    {
        /// <summary>
        /// 左侧菜单（imageButton10–14，顺序同 PageType）：选中被点的按钮并显示对应页面。
        /// </summary>
        private void MenuButton_Click(object sender, EventArgs e)
        {
            ImageButton[] menuButtons = { imageButton10, imageButton11, imageButton12, imageButton13, imageButton14 };
            SetMenuButtonSelected((ImageButton)sender);
            // An unlisted button gives index -1, which ShowPage ignores.
            ShowPage((PageType)Array.IndexOf(menuButtons, sender));
        }
    }
}
