using System.Drawing;
using System.Windows.Forms;

namespace Norreren
{
    /// <summary>
    /// 错误修复页的按钮：白底蓝框，填满 tableErrorButtons 的单元格。Text 写明所修复的错误代码，页面搜索按 Text 过滤。
    /// </summary>
    public class ErrorRepairButton : ImageButton
    {
        public ErrorRepairButton()
        {
            FlatAppearance.BorderSize = 1;
            FlatAppearance.BorderColor = Color.FromArgb(39, 116, 229);
            BackColor = Color.White;
            ForeColor = Color.FromArgb(39, 116, 229);
            Dock = DockStyle.Fill;
        }

        /// <summary>
        /// 被隐藏时让出所在单元格。搜索先隐藏全部按钮，再把命中的按钮排进前几格；.NET 的表格布局不给隐藏控件留格，
        /// Mono 的却仍按原位置占格，命中的按钮就会被挤到别处。恢复默认排列时会重新指定每个按钮的位置。
        /// </summary>
        protected override void SetVisibleCore(bool value)
        {
            if (!value && Parent is TableLayoutPanel table)
            {
                table.SetCellPosition(this, new TableLayoutPanelCellPosition(-1, -1));
            }
            base.SetVisibleCore(value);
        }
    }
}
