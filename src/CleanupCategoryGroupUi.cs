using System.Collections.Generic;
using System.Windows.Forms;

namespace Norreren
{
    /// <summary>
    /// 磁盘清理列表中一个分类的标题行；各项的行在 Form1._itemPanels 中
    /// </summary>
    public class CleanupCategoryGroupUi
    {
        public Panel HeaderPanel { get; set; }          // 标题行
        /// <summary>
        /// Checked exactly when every item of the category is selected.
        /// </summary>
        public CheckBox CheckBox { get; set; }          // 分类复选框
        public Label ExpandLabel { get; set; }          // 展开/折叠箭头
        public bool IsExpanded { get; set; }            // 是否显示各项的行
        public List<CleanupItem> Items { get; set; }    // 该分类的项
    }
}
