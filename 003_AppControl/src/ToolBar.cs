/*
 * Holds the data for one toolbar entry, and a list of entries that keeps a reference to the
 * toolbar that owns it.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using AppHelper;
using AppResource;
namespace AppControl
{
    /// <summary>
    /// 以数组的形式保存工具栏上的项目
    /// </summary>
    public class ToolItem
    {
        public Image Image { get; set; }
        public object Tag { get; set; }
        [DefaultValue("toolItem")]
        public string Text { get; set; }
        /// <summary>
        /// Internal, so only code in this assembly can set an item's rectangle and mouse state.
        /// </summary>
        internal Rectangle Rectangle { get; set; }
        internal EMouseState MouseState { get; set; }
    }

    [ListBindable(false)]
    public class ToolItemCollection : List<ToolItem>
    {
        public ToolItemCollection(ToolBar owner)
        {
            _owner = owner;
        }
        public int GetIndexOfRange(ToolItem item)
        {
            // Searches by reference, because ToolItem does not override ==. It returns the first
            // matching position or -1, so a separate ToolItem with the same values gives -1.
            int res = -1;
            for (int i = 0; i < this.Count; ++i)
            {
                if (item == this[i])
                {
                    res = i;
                    break;
                }
            }
            return res;
        }
        private ToolBar _owner = null;
    }
}
