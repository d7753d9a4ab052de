using System.Drawing;

namespace AppControl
{
    /// <summary>
    /// 压缩曲线上的拖动点
    /// </summary>
    public class CpRItem : IItem
    {
        public CpRItem()
        {
            this.Visible = true;
        }
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 文本
        /// </summary>
        public string Text { get; set; }
        /// <summary>
        /// 背景色
        /// </summary>
        public Color BackColor { get; set; }
        /// <summary>
        /// 值
        /// </summary>
        public float Value { get; set; }
        /// <summary>
        /// 显示区域
        /// </summary>
        public RectangleF Rectangle { get; set; }
        /// <summary>
        /// 是否可见
        /// </summary>
        public bool Visible { get; set; }
        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsSelect { get; set; }
        /// <summary>
        /// 鼠标行为
        /// </summary>
        public ControlState MouseState { get; set; }
    }
}
