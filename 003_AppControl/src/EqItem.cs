using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace AppControl
{
    /// <summary>
    /// Holds one band's display state and filter values; the filter values can only be set inside
    /// this assembly.
    /// </summary>
    public class EqItem : IItem
    {
        #region Fields

        #endregion

        #region Constructions

        public EqItem()
        {
            this.Visible = true;
            this.Enable = true;
            // Default is a semi-transparent purple, which differs from the Red declared in the
            // DefaultValue attribute below, so the designer treats the initial color as changed.
            this.BackColor = Color.FromArgb(50, 192, 0, 192);
        }

        #endregion

        #region IItem members
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 存储eqItem对应的PeqList的ID
        /// </summary>
        public int EqIndex { get; set; }
        /// <summary>
        /// 外接标志位
        /// </summary>
        public bool IsSelect { get; set; }
        /// <summary>
        /// 系统数据绑定属性
        /// </summary>
        public Object Tag { get; set; }
        /// <summary>
        /// 文本
        /// </summary>
        [DefaultValue("EqItem")]
        public string Text { get; set; }
        /// <summary>
        /// 显示区域
        /// </summary>
        public RectangleF Rectangle { get; set; }
        /// <summary>
        /// 坐标位置
        /// </summary>
        public Rectangle Rect { get; set; }
        /// <summary>
        /// 鼠标行为
        /// </summary>
        public ControlState MouseState { get; set; }
        /// <summary>
        /// Fc
        /// </summary>
        public  uint Fc { get; internal set; }
        /// <summary>
        /// Gain
        /// </summary>
        public float Gain { get; internal set; }
        /// <summary>
        /// Q
        /// </summary>
        public float Q { get; internal set; }
        /// <summary>
        /// 滤波器类型
        /// </summary>
        public byte Type { get; internal set; }
        /// <summary>
        /// 旁通标志
        /// </summary>
        public byte Bypass { get; internal set; }
        /// <summary>
        /// 是否可见
        /// </summary>
        [DefaultValue(true)]
        public bool Visible { get; set; }
        [DefaultValue(LockType.None)]
        public LockType LockParameter { get; set; }

        #endregion

        #region Prosperties

        /// <summary>
        /// 背景色
        /// </summary>
        [DefaultValue(typeof(Color), "Red")]
        public Color BackColor { get; set; }
        /// <summary>
        /// 默认图像
        /// </summary>
        public Image NorImage { get; set; }
        /// <summary>
        /// 悬浮图像
        /// </summary>
        public Image HoverImage { get; set; }
        /// <summary>
        /// 选中图像
        /// </summary>
        public Image SelectedImage { get; set; }
        /// <summary>
        /// 选中悬浮图像
        /// </summary>
        public Image SelectedHoverImage { get; set; }
        /// <summary>
        /// 是否可用（按钮列表项）
        /// </summary>
        [DefaultValue(true)]
        public bool Enable { get; set; }
        /// <summary>
        /// 图像（按钮列表项）
        /// </summary>
        public Image Image { get; set; }

        #endregion
    }
}
