/*
 * Holds the control's type definitions and its lock menu. Peq and Hlp are the structs passed as
 * arrays to filter.dll and stored per channel in _peqList and _hLpList. NodeType records whether
 * an EQ point, a high-pass handle or a low-pass handle is selected. InlitMenu builds the two lock
 * entries, and item_Click toggles the current point's LockParameter, which MoveEqItem reads.
 */
using System;
using System.Collections.Generic;

using System.Windows.Forms;

using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace AppControl
{
    public partial class MyEqualizer : PictureBox
    {
        #region 色彩定义
        /// <summary>
        /// The getter returns the dictionary itself, and the setter replaces the reference rather
        /// than copying entries.
        /// </summary>
        public Dictionary<int, System.Drawing.Color> ColorList
        { get { return this._colorList; } set { this._colorList = value; } }
        #endregion
        #region  枚举类型定义
        /// <summary>
        /// 当前选中的控点类型
        /// </summary>
        private NodeType _selectType = NodeType.Peq;
        /// <summary>
        /// Setting this does not change any item's selection or mouse state.
        /// </summary>
        public NodeType SelectType
        {
            get { return _selectType; }
            set
            {
                _selectType = value;

            }
        }
        /// <summary>
        /// 控点类型
        /// </summary>
        public enum NodeType
        {
            /// <summary>
            /// OnMouseDown picks Hp or Lp from the handle's HorL.
            /// </summary>
            Peq = 0,
            Hp = 1,
            Lp = 2
        }
        /// <summary>
        /// 高低通参数
        /// </summary>
        public struct Hlp
        {
            /// <summary>
            /// Structs use sequential layout by default, so the field order and types here define
            /// the memory layout passed to filter.dll. Fc as a ushort limits cutoffs to 65535 Hz.
            /// </summary>
            public ushort Fc;
            public byte Type;
            public byte Slope;
            public byte Enable;
        }
        /// <summary>
        /// Peq参数
        /// </summary>
        public struct Peq
        {
            /// <summary>
            /// The native code receives Fc as a whole number of hertz, so fractional frequencies
            /// are lost when stored.
            /// </summary>
            public uint Fc;
            public float Gain;
            public float Q;
            public byte Type;
            public byte Bypass;
        }
        #endregion
        #region 属性
        /// <summary>
        /// Eq类型 1:PEQ 0:GEQ
        /// </summary>
        [Description("Eq类型 1:PEQ 0:GEQ")]
        public bool EqType
        {
            // When true, a right press on a point makes it current and starts Q adjustment.
            get;
            set;
        }
        #endregion
        #region 右键菜单
        /// <summary>
        /// 初始化右键锁定菜单
        /// </summary>
        private void InlitMenu()
        {
            CtextMenu.RadiusStyle = RoundStyle.None;
            CtextMenu.ItemRadiusStyle = RoundStyle.None;
            CtextMenu.ItemAnamorphosis = false;
            // Hover, splitter and border share one colour derived from ControlMess.AppColor, and
            // pressed items use AppColor itself.
            Color appColor = ControlMess.AppColor;
            CtextMenu.ItemHover = RenderHelper.GetColor(appColor, 0, -35, -24, -9);
            CtextMenu.ItemPressed = appColor;
            CtextMenu.TitleColor = appColor;
            CtextMenu.ItemSplitter = CtextMenu.ItemHover;
            CtextMenu.ItemBorder = CtextMenu.ItemHover;

            // The Name lets SetLableText find this item. The LockType Tag is read by OnMouseUp and
            // item_Click. _textList must already hold "LockGain" and "LockFreq" when this runs.
            ToolStripMenuItem lockGainItem = new ToolStripMenuItem();
            lockGainItem.Text = _textList["LockGain"];
            lockGainItem.Name = "LockGain";
            lockGainItem.Tag = LockType.Gain;
            lockGainItem.TextAlign = ContentAlignment.MiddleCenter;
            lockGainItem.Click += new EventHandler(item_Click);
            CtextMenu.Items.Add(lockGainItem);

            ToolStripMenuItem lockFreqItem = new ToolStripMenuItem();
            lockFreqItem.Text = _textList["LockFreq"];
            lockFreqItem.Name = "LockFreq";
            lockFreqItem.Tag = LockType.Fc;
            lockFreqItem.TextAlign = ContentAlignment.MiddleCenter;
            lockFreqItem.Click += new EventHandler(item_Click);
            CtextMenu.Items.Add(lockFreqItem);
        }
        /// <summary>
        /// 锁定菜单点击，切换当前控点的锁定参数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void item_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem menuItem = sender as ToolStripMenuItem;
            // The two items are not linked, but LockParameter holds one value, so the last checked
            // item wins. OnMouseUp resets both check marks on the next right release over the
            // current point. CurrEqItem must be set when an item is clicked.
            if (menuItem.Checked)
            {
                menuItem.Checked = false;
                CurrEqItem.LockParameter = LockType.None;
            }
            else
            {
                menuItem.Checked = true;
                CurrEqItem.LockParameter = (LockType)menuItem.Tag;
            }
        }
        #endregion
    }
}
