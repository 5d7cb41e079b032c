using System.Drawing;
using System.Windows.Forms;

namespace Norreren
{
    /// <summary>
    /// 不显示标签栏的 TabControl：页面铺满整个控件，由左侧菜单切换页面。
    /// </summary>
    public class BorderlessTabControl : TabControl
    {
        public override Rectangle DisplayRectangle => ClientRectangle;
    }
}
