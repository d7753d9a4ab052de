using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AppControl
{
    /// <summary>
    /// HLP滤波器类
    /// </summary>
    public class HlpItem : IItem
    {
        /// <summary>
        /// New items start visible with a translucent purple fill. Every other field keeps its type
        /// default, so Name and Text are null and Fc, Slope, Type and Bypass are zero.
        /// </summary>
        public HlpItem()
        {
            Visible = true;
            // Alpha 50 of 255 makes this default fill mostly transparent.
            this.BackColor = Color.FromArgb(50, 192, 00, 192);
        }

        /// <summary>
        /// 频段的名字
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// HLP频段索引号
        /// </summary>
        public int HlpIndex { get; set; }

        /// <summary>
        /// 选中与否
        /// </summary>
        public bool IsSelect { get; set; }

        public object Tag { get; set; }

        /// <summary>
        /// X轴显示的频率
        /// </summary>
        [DefaultValue("HlpItem")]
        public string Text { get; set; }

        /// <summary>
        /// 矩形
        /// </summary>
        public RectangleF Rectangle { get; set; }

        /// <summary>
        /// 鼠标状态
        /// </summary>
        public ControlState MouseState { get; set; }
        /// <summary>
        /// 频道
        /// </summary>
        public ushort Fc { get; set; }

        /// <summary>
        /// 斜度
        /// </summary>
        public byte Slope { get; set; }

        /// <summary>
        /// 类型
        /// </summary>
        public byte Type { get; set; }

        /// <summary>
        /// 是否旁通
        /// </summary>
        public byte Bypass { get; set; }

        /// <summary>
        /// 是否显示
        /// </summary>
        public bool Visible { get; set; }

        /// <summary>
        /// 高通还是低通
        /// </summary>
        public string HorL { get; set; }

        public Color BackColor
        {
            get;
            set;
        }
    }
}
