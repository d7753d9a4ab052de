/*
 * Forms the public face of a PictureBox that draws an equalizer grid with draggable EQ points and
 * high/low-pass points. It holds the appearance, gain-range and layout settings, the drag and
 * press events, and the per-channel data behind the curves. Channel data lives in four
 * dictionaries keyed by channel name: filter arrays and point collections for EQ and for HLP. The
 * VisibleList setter adds keys to all four together and prunes them together. EqItems and HlpItems
 * then read the entry for CurChannel, so CurChannel must already be one of those keys. Many
 * setters store the value and call Invalidate(false) to repaint, while the four margin setters
 * also rerun InlitDrawParameters, InitiPeq and InitiHlp in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows.Forms;

using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace AppControl
{
    public partial class MyEqualizer : PictureBox
    {



        #region 公共属性

        #region Eq的样式属性
        /// <summary>
        /// 对话框的外观样式
        /// </summary>
        public enum EqStyle
        {
            /// <summary>
            /// 精细模式，每一格都画横线
            /// </summary>
            Fine = 0,

            /// <summary>
            /// 粗略模式，每两格画一条横线
            /// </summary>
            Rough = 0x1

        }
        /// <summary>
        /// Eq控件的呈现方式
        /// </summary>
        private EqStyle _formStyle = EqStyle.Fine;

        #endregion

        #region 公开事件
        /// <summary>
        /// 拖动Eq控点时的触发事件
        /// </summary>
        [Description("鼠标拖动EQ控点时触发"), Category("附加属性")]
        public event EventHandler PeqMoved = null;
        /// <summary>
        /// 拖动高低通控点时的触发事件
        /// </summary>
        [Description("鼠标拖动高低通控点时触发"), Category("附加属性")]
        public event EventHandler HlpMoved = null;
        /// <summary>
        /// 当鼠标在Eq控点上按下时的触发事件
        /// </summary>
        [Description("在Eq控点上按下鼠标时触发"), Category("附加属性")]
        public event EventHandler EqPressed = null;
        /// <summary>
        /// 当鼠标在高低通控点上按下时的触发事件
        /// </summary>
        [Description("在高低通控点上按下鼠标时触发"), Category("附加属性")]
        public event EventHandler HLpPressed = null;
        /// <summary>
        /// 鼠标按下Hlp控点
        /// </summary>
        [Description("鼠标高低通控点按下松开时触发"), Category("附加属性")]
        public event EventHandler HlpMouseUp = null;
        /// <summary>
        /// 鼠标按下Eq控点
        /// </summary>
        [Description("鼠标Eq控点按下松开时触发"), Category("附加属性")]
        public event EventHandler EqMouseUp = null;

        #endregion

        #region 文本和字体
        /// <summary>
        /// 指示是否显示文字
        /// </summary>
        private bool _isDrawText = true;
        /// <summary>
        /// 表格内的控点名称显示字体
        /// </summary>
        Font _btnTextFont = new Font("Calibri", 8, FontStyle.Bold, GraphicsUnit.Point, 134);
        /// <summary>
        /// 表格内展示接通口的字体
        /// </summary>
        Font _chnFont = new Font("Calibri", 15, FontStyle.Bold, GraphicsUnit.Point, 134);
        /// <summary>
        /// This colour is stored and triggers a repaint, but PaintToGraphics takes its text colours
        /// from elsewhere.
        /// </summary>
        Color _fontColor = SystemColors.ControlText;
        /// <summary>
        /// Overridden only to attach designer attributes, so Text shows in the property grid and is
        /// serialized; both accessors pass straight through to base.Text.
        /// </summary>
        [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Description("The text associated with the control."), Category("Appearance")]
        public override string Text
        {
            get
            {
                return base.Text;
            }

            set
            {
                base.Text = value;
            }
        }

        /// <summary>
        /// 获取或设置图像上的文字显示字体
        /// </summary>
        [Description("The font used to display text in the control."), Category("Appearance"), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override Font Font
        {
            // As with Text, only the attributes differ from the base property; reading and writing
            // go to base.Font, which is a separate font from TextFont, ChnFont and BtnTextFont.
            get
            {
                return base.Font;
            }
            set
            {
                base.Font = value;
            }
        }
        /// <summary>
        /// 字体颜色
        /// </summary>
        [Description("字体颜色"), Category("Appearance"), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Color FontColor
        {
            get
            {
                return _fontColor;
            }
            set
            {
                // An equal colour returns early, so assigning the same value causes no repaint.
                if (_fontColor == value)
                    return;
                _fontColor = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// 图像上的文字显示字体
        /// </summary>
        public Font TextFont
        {
            get
            {
                return m_font;
            }
            set
            {
                // No equality check here: every assignment repaints, even with the same font
                // object, and the font is kept by reference rather than copied.
                m_font = value;
                this.Invalidate(false);
            }
        }
        /// <summary>
        /// 控件上的通口文字颜色
        /// </summary>
        public System.Drawing.Color ChnFontColor
        {
            get
            {
                return _chnColor;
            }
            set
            {
                // Like FontColor, an unchanged colour returns before any repaint.
                if (_chnColor == value)
                    return;
                _chnColor = value;
                this.Invalidate(false);
            }
        }
        /// <summary>
        /// 控件上的通口文字样式
        /// </summary>
        public Font ChnFont
        {
            get
            {
                return _chnFont;
            }
            set
            {
                // The new font is kept by reference and the control repaints; the previous font is
                // not disposed here.
                _chnFont = value;
                this.Invalidate(false);
            }
        }
        /// <summary>
        /// 控件上的控点文字样式
        /// </summary>
        public Font BtnTextFont
        {
            get
            {
                return _btnTextFont;
            }
            set
            {
                _btnTextFont = value;
                this.Invalidate(false);
            }
        }
        /// <summary>
        /// 指示是否显示文字
        /// </summary>
        public bool IsDrawText
        {
            get
            {
                return _isDrawText;
            }
            set
            {
                // Only the flag changes; it takes effect through the repaint requested next.
                _isDrawText = value;
                this.Invalidate(false);
            }
        }
        #endregion

        #region 绘图外观属性
        /// <summary>
        /// Eq控件的绘制表格的呈现方式
        /// </summary>
        public EqStyle FormStyle
        {
            get
            {
                return _formStyle;
            }
            set
            {
                // Only a repaint follows: unlike the margin setters, changing the style calls none
                // of the rebuild methods.
                _formStyle = value;
                this.Invalidate(false);
            }
        }
        /// <summary>
        /// 表格离控件左边距离
        /// </summary>
        public float TableLeft
        {
            get
            {
                return _tableLeft;
            }
            // Horizontal margins feed TableWidth and OffsetX. Example: Width 439 with the default
            // margins of 50 and 50 gives TableWidth 339, and OffsetX = 339 / 3.39 = 100 pixels.
            set
            {
                // The margin is stored before the rebuild calls so that they read the new value.
                // InitiPeq is passed the unchanged PeqCount and ShowNum, InitiHlp runs next, and
                // the repaint comes last.
                _tableLeft = value;
                InlitDrawParameters();
                InitiPeq(_peqCount, _showNum);
                InitiHlp();
                this.Invalidate(false);
            }
        }
        /// <summary>
        /// 表格离控件右边距离
        /// </summary>
        public float TableRight
        {
            get
            {
                return _tableRight;
            }
            set
            {
                // Same sequence as TableLeft, because the right margin also changes TableWidth and
                // OffsetX.
                _tableRight = value;
                InlitDrawParameters();
                InitiPeq(_peqCount, _showNum);
                InitiHlp();
                this.Invalidate(false);
            }
        }
        /// <summary>
        /// 表格离控件上边距离
        /// </summary>
        public float TableTop
        {
            get
            {
                return _tableTop;
            }
            set
            {
                // Vertical margins change TableHeight, and so OffsetY, which is why the same
                // rebuild runs here.
                _tableTop = value;
                InlitDrawParameters();
                InitiPeq(_peqCount, _showNum);
                InitiHlp();
                this.Invalidate(false);
            }
        }
        /// <summary>
        /// 表格离控件下边距离
        /// </summary>
        public float TableBottom
        {
            get
            {
                return _tableBottom;
            }
            set
            {
                // Same rebuild as TableTop. Example: a 300-pixel-high control with the default
                // margins of 20 and 20 gives TableHeight 260, and with DecCount 12, OffsetY is
                // about 21.7 pixels.
                _tableBottom = value;
                InlitDrawParameters();
                InitiPeq(_peqCount, _showNum);
                InitiHlp();
                this.Invalidate(false);
            }
        }
        /// <summary>
        /// 表格的宽度
        /// </summary>
        public float TableWidth { get { return this.Width - _tableLeft - _tableRight; } }
        /// <summary>
        /// 表格的高度
        /// </summary>
        public float TableHeight { get { return this.Height - _tableTop - _tableBottom; } }
        /// <summary>
        /// 相邻频率垂直线之间的横向像素个数
        /// </summary>
        public float OffsetX { get { return TableWidth / 3.39f; } }
        /// <summary>
        /// 反映表格内将纵向分割为多少个十分之一区域
        /// </summary>
        public int DecCount { get { return _decCount; } set { _decCount = value; this.Invalidate(false); } }
        /// <summary>
        /// 表格分为十等格，每小格的纵向像素个数
        /// </summary>
        public float OffsetY { get { return TableHeight / _decCount; } }

        #region 表格内元素偏移量
        /// <summary>
        /// 10Hz右边的小格位置相对于起点的偏移量
        /// </summary>
        [Description("小格的偏移量集"), Category("附加属性")]
        public float[] pStepList
        {
            get
            {
                // Returns the internal array itself, not a copy, so a caller that writes an
                // element changes the offsets the control holds; with no setter, the array
                // reference itself cannot be replaced from outside.
                return _pStepList;
            }
        }
        #endregion

        #endregion

        #region 调节控点属性
        /// <summary>
        /// Eq控点集合
        /// </summary>
        [Description("Eq控点"), EditorBrowsable(EditorBrowsableState.Always), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public EqItemCollection EqItems
        {
            get
            {
                // Looks up the collection for CurChannel with the dictionary indexer, which throws
                // if CurChannel is null or not yet a key; keys are created by the VisibleList
                // setter.
                return _eqItems[CurChannel];
            }
        }
        /// <summary>
        /// Hlp控点集合
        /// </summary>
        [Description("Hlp控点"), EditorBrowsable(EditorBrowsableState.Always), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public HlpItemCollection HlpItems
        {
            get
            {
                // Same lookup and same precondition as EqItems, against the HLP dictionary.
                return _hlpItems[CurChannel];
            }
        }
        /// <summary>
        /// Eq控点的大小
        /// </summary>
        [Description("Eq控点 的大小")]
        public Size EqItemSize
        {
            get
            {
                return _eqItemSize;
            }
            set
            {
                // Only repaints: InitiPeq and InitiHlp are not called, unlike in the margin
                // setters.
                _eqItemSize = value;
                this.Invalidate(false);
            }
        }
        /// <summary>
        /// Hlp控点的大小
        /// </summary>
        [Description("Eq控点 的大小")]
        public Size HlpItemSize
        {
            get
            {
                return _hlpItemSize;
            }
            set
            {
                _hlpItemSize = value;
                this.Invalidate(false);
            }
        }
        /// <summary>
        /// 当前选中的Eq控点
        /// </summary>
        [Browsable(false)]
        [Description("当前选中的Eq控点")]
        public EqItem CurrEqItem
        {
            get
            {
                // The cached item is refreshed from the current channel only when that collection
                // has points. With an empty collection, the last cached item (or null) is returned
                // unchanged. Here the index is used as a position in the collection.
                if (EqItems.Count != 0)
                {
                    _currEqItem = EqItems[_currEqIndex];
                }
                return _currEqItem;
            }
        }
        /// <summary>
        /// 选中Eq控点的索引
        /// </summary>
        [Description("选中 Eq控点 的索引")]
        public int CurrEqIndex
        {
            get
            {
                return _currEqIndex;
            }
            set
            {
                // The current item is read before the index changes, so the comparison below can
                // tell whether the selection really moved.
                EqItem oldItem = CurrEqItem;
                if (EqItems == null)
                    return;
                // An index at or past the point count is ignored and leaves the selection as it
                // was. Example: with 31 points, 31 is rejected and 30 is accepted.
                if (value >= EqItems.Count)
                    return;
                _currEqIndex = value;
                // Selection is marked by matching each point's EqIndex against the new value, not
                // by position: every point whose EqIndex equals it is flagged, and all the others
                // are cleared.
                foreach (EqItem item in EqItems)
                {
                    if (item.EqIndex == _currEqIndex)
                    {
                        item.IsSelect = true;
                    }
                    else
                    {
                        item.IsSelect = false;
                    }
                }
                // The casts to object force a reference comparison, so any == operator on EqItem
                // is bypassed. EqItemChanged fires only when a different item object is now
                // current. Example: setting 4 while 4 is already current returns the same item and
                // raises nothing. No repaint is requested in this setter.
                if ((object)oldItem != (object)CurrEqItem)
                {
                    if (EqItemChanged != null)
                        EqItemChanged(CurrEqItem);
                }
            }
        }
        /// <summary>
        /// 当前选中的Hlp控点
        /// </summary>
        [Browsable(false)]
        [Description("当前选中的Eq控点")]
        public HlpItem SelectedHlpItem
        {
            get
            {
                // While nothing is selected yet, the first HLP point of the current channel
                // becomes the selection and is cached. After that, the cached item is returned as
                // is until SelectedHlpIndex replaces it.
                if (_selectedHlpItem == null && HlpItems.Count != 0)
                    _selectedHlpItem = HlpItems[0];
                return _selectedHlpItem;
            }
        }
        /// <summary>
        /// 选中Hlp控点的索引
        /// </summary>
        [Description("选中 Hlp控点 的索引")]
        public int SelectedHlpIndex
        {
            get
            {
                return _selectedHlpIndex;
            }
            set
            {
                // Each guard returns without changing anything: when there is no HLP table, no
                // current channel, no entry for that channel, or an index at or past the point
                // count.
                if (_hlpItems == null)
                    return;
                if (string.IsNullOrEmpty(CurChannel) || !_hlpItems.ContainsKey(CurChannel))
                    return;
                if (value >= _hlpItems[CurChannel].Count)
                    return;
                _selectedHlpIndex = value;
                // All points are cleared first and then the chosen one is flagged, so exactly one
                // point in the channel ends up selected. Unlike CurrEqIndex, the point is chosen
                // by position, and no change event is raised.
                foreach (HlpItem item in _hlpItems[CurChannel])
                {
                    item.IsSelect = false;
                }
                // The item is cached here, so SelectedHlpItem returns it directly from then on.
                _selectedHlpItem = _hlpItems[CurChannel][_selectedHlpIndex];
                _hlpItems[CurChannel][_selectedHlpIndex].IsSelect = true;
                this.Invalidate(false);
            }
        }
        /// <summary>
        /// Point collections per channel key. The VisibleList setter adds and removes keys here
        /// together with _hlpItems, _peqList and _hLpList, so the four tables share one key set.
        /// </summary>
        Dictionary<string, EqItemCollection> _eqItems = new Dictionary<string, EqItemCollection>();
        Dictionary<string, HlpItemCollection> _hlpItems = new Dictionary<string, HlpItemCollection>();
        /// <summary>
        /// Eq控点的大小
        /// </summary>
        private Size _eqItemSize = new Size(14, 14);
        /// <summary>
        /// Hlp控点的大小
        /// </summary>
        private Size _hlpItemSize = new Size(18, 18);
        /// <summary>
        /// EqControl控件中选择中控点是谁
        /// </summary>
        private int _currEqIndex = 0;
        /// <summary>
        /// 当前选择中的控点
        /// </summary>
        private EqItem _currEqItem = null;
        /// <summary>
        /// 当前选择中Hlp控制点
        /// </summary>
        private int _selectedHlpIndex = 0;
        /// <summary>
        /// 当前选择中Hlp控制点
        /// </summary>
        private HlpItem _selectedHlpItem = null;
        #endregion
        #region 外观属性
        /// <summary>
        /// 大刻度线的画笔颜色
        /// </summary>
        Pen dPen = new Pen(Color.FromArgb(0, 127, 0), 1);
        /// <summary>
        /// 小刻度线的画笔颜色
        /// </summary>
        Pen bPen = new Pen(Color.FromArgb(0, 255, 0), 1);
        /// <summary>
        /// 增益曲线的画笔颜色
        /// </summary> 
        Pen curve_pen = new Pen(Color.FromArgb(255, Color.Red), 2);
        /// <summary>
        /// 相位曲线的画笔颜色
        /// </summary>
        Pen phcurve_pen = new Pen(Color.FromArgb(255, 255, 128, 0), 2);

        /// <summary>
        /// 填充颜色
        /// </summary>
        private SolidBrush fillBrush = new SolidBrush(Color.FromArgb(70, Color.Gainsboro));
        /// <summary>
        /// 填充线色
        /// </summary>
        private Pen fill_pen = new Pen(Color.DimGray, 1);
        /// <summary>
        /// 表格内控件字体
        /// </summary>
        Font m_font = new Font("Arial", 8);
        /// <summary>
        /// 填充颜色
        /// </summary>
        public SolidBrush FillBrush
        {
            set
            {
                // Write-only: the brush is replaced by reference, no repaint is requested, and the
                // previous brush is not disposed here.
                fillBrush = value;
            }
        }
        #endregion

        /// <summary>
        /// A second menu instance. The lock menu that InlitMenu builds is CtextMenu.
        /// </summary>
        MyContextMenuStrip _ctextMenu = new MyContextMenuStrip();

        /// <summary>
        /// 表格离控件左边距离
        /// </summary>
        float _tableLeft = 50;
        /// <summary>
        /// 表格离控件左边右离
        /// </summary>
        float _tableRight = 50;
        /// <summary>
        /// 表格离控件上边距离
        /// </summary>
        float _tableTop = 20;
        /// <summary>
        /// 表格离控件下边距离
        /// </summary>
        float _tableBottom = 20;
        /// <summary>
        /// 反映表格内将纵向分割为多少个十分之一区域
        /// </summary>
        int _decCount = 12;
        /// <summary>
        /// 指示纵向多少格画一度数字
        /// </summary>
        int _tickStept = 2;

        #region 均衡器颜色属性
        /// <summary>
        /// 深色刻度线的颜色
        /// </summary>
        Color _darkLineColor = Color.FromArgb(0, 127, 0);
        /// <summary>
        /// 数字刻度的颜色
        /// </summary>
        Color _tickColor = Color.Yellow;
        /// <summary>
        /// 亮色刻度线的颜色
        /// </summary>
        Color _brightLineColor = Color.FromArgb(0, 255, 0);
        /// <summary>
        /// 通口的文字颜色
        /// </summary>
        System.Drawing.Color _chnColor = System.Drawing.Color.White;
        /// <summary>
        /// Peq项目的颜色
        /// </summary>
        private List<Color> _peqBtnColorList = new List<Color>();

        #endregion

        #region 计算外观
        /// <summary>
        /// 小格的偏移量集
        /// </summary>
        private float[] _pStepList = new float[8];
        /// <summary>
        /// 刻度最小增益
        /// </summary>
        private int _minTickGain = -18;
        /// <summary>
        /// 刻度最大增益
        /// </summary>
        private int _maxTickGain = 18;

        /// <summary>
        /// 最小增益
        /// </summary>
        private int _minGain = -15;
        /// <summary>
        /// 最大增益
        /// </summary>
        private int _maxGain = 15;
        /// <summary>
        /// 控点纵向步进
        /// </summary>
        private int _steptGain = 3;
        /// <summary>
        /// 频率保留小数的位数
        /// </summary>
        private byte _fcPlaces = 0;
        /// <summary>
        /// 增益曲线的像素宽度
        /// </summary>
        private int _pixl = 0;

        /// <summary>
        /// 指示是否要显示相位曲线
        /// </summary>
        private bool _showPhase = false;
        #endregion



        #region 主曲线
        /// <summary>
        /// 主曲线颜色
        /// </summary>
        private Color _mainCurveColor = Color.FromArgb(0, 100, 0);

        #endregion

        #region Eq设置属性
        /// <summary>
        /// Peq 的控点数量
        /// </summary>
        private int _peqCount = 31;
        /// <summary>
        /// 当show num小于 peq数量时  peq是多少
        /// </summary>
        private int _showNum = 31;
        /// <summary>
        /// 通道列表
        /// </summary>
        private Dictionary<string, bool> _visbleList = new Dictionary<string, bool>();

        /// <summary>
        /// One Peq array per channel key. This array is what gets passed to the native filter
        /// calls.
        /// </summary>
        private Dictionary<string, Peq[]> _peqList = new Dictionary<string, Peq[]>();
        /// <summary>
        /// High/low-pass arrays per channel, keyed like _peqList; a newly added channel starts with
        /// null here.
        /// </summary>
        private Dictionary<string, Hlp[]> _hLpList = new Dictionary<string, Hlp[]>();
        /// <summary>
        /// 均衡器线条颜色
        /// </summary>
        public Dictionary<string, Color> LineColorList = new Dictionary<string, Color>();
        /// <summary>
        /// 可自定义颜色
        /// </summary>
        private Dictionary<int, Color> _colorList = new Dictionary<int, Color>();
        /// <summary>
        /// 绘制曲线时的缓冲图片
        /// </summary>
        Bitmap bmpBuff = null;
        /// <summary>
        /// Drawing surface over bmpBuff. Both are recreated together whenever the table size
        /// changes.
        /// </summary>
        Graphics grpBuff = null;
        #endregion

        #region 其他属性
        /// <summary>
        /// 指示当前确地拖动状态
        /// </summary>
        private bool _isBtnDown = false;
        /// <summary>
        /// hlp 的数量
        /// </summary>
        private int _hLpCount = 1;
        #endregion

        #endregion
        /// <summary>
        /// 指示均衡器是否全部旁通
        /// </summary>
        private bool _allByPass = false;
        /// <summary>
        /// 指示均衡器是否全部可见
        /// </summary>
        private bool _allVisible = true;
        /// <summary>
        /// 指示是否要显示锁定菜单
        /// </summary>
        private bool _showLockMenu = true;
        /// <summary>
        /// 右键菜单
        /// </summary>
        private MyContextMenuStrip CtextMenu = new MyContextMenuStrip();

        /// <summary>
        /// 表格Y坐标起始像素
        /// </summary>
        private int RCO_Y = 0;
        /// <summary>
        /// The pixel row of 0 dB. Curve y values are measured from this row.
        /// </summary>
        private int std_y = 0;
        private int RCO_X = 0;
        /// <summary>
        /// 20Hz左边
        /// </summary>
        private int buttonleft = 0;

        /// <summary>
        /// 指示均衡器是否全部旁通
        /// </summary>
        [Description("指示均衡器是否全部旁通"), Category("附加属性")]
        public bool AllByPass
        {
            get
            {
                return _allByPass;
            }
            set
            {
                // Only the flag and a repaint; the stored Peq and Hlp arrays are left untouched.
                _allByPass = value;
                this.Invalidate(false);
            }
        }
        /// <summary>
        /// 指示均衡器是否全部可见
        /// </summary>
        [Description("隐藏所有控点"), Category("附加属性")]
        public bool AllVisible
        {
            get
            {
                return _allVisible;
            }
            set
            {
                _allVisible = value;
                // The flag is stored before this check, so it holds even when the current channel
                // has no points and no item is changed.
                if (EqItems == null || EqItems.Count == 0)
                    return;
                // Walks every channel, not just the current one. Each collection is walked up to
                // ShowNum items or its own count, whichever is smaller.
                foreach (var item in _eqItems)
                {
                    for (int i = 0; i < _showNum && i < item.Value.Count; i++)
                    {
                        item.Value[i].Visible = _allVisible;
                    }
                }
                this.Invalidate(false);
            }
        }

        #region 控点颜色
        Color _itemColor = Color.FromArgb(199, 210, 216);
        /// <summary>
        /// 指示控点是否显示不同的颜色
        /// </summary>
        private bool _itemDiffColor = true;
        /// <summary>
        /// Eq控件的控点的正常颜色
        /// </summary>
        [Browsable(true), Category("附加属性"), Description("控点颜色")]
        public Color ItemColor
        {
            get
            {
                return _itemColor;
            }
            set
            {
                if (_itemColor == value)
                    return;
                _itemColor = value;
                // With ItemDiffColor on, the new colour is only stored; it reaches the points when
                // ItemDiffColor is later turned off.
                if (_eqItems == null)
                    return;
                if (_itemDiffColor)
                    return;
                // Only the current channel's points are recoloured. The selected point keeps its
                // active colour.
                foreach (var item in EqItems)
                {
                    if (item.IsSelect)
                    {
                        continue;
                    }
                    item.BackColor = _itemColor;
                }
                this.Invalidate();
            }
        }
        private Color _activeItemColor = Color.Yellow;

        /// <summary>
        /// Eq控件的控点选中时的颜色
        /// </summary>
        [Browsable(true), Category("附加属性"), Description("选中控点颜色")]
        public Color ActiveItemColor
        {
            get
            {
                return _activeItemColor;
            }
            set
            {
                if (_activeItemColor == value)
                    return;
                _activeItemColor = value;
                if (_eqItems == null)
                    return;
                // As with ItemColor, per-point colours take precedence while ItemDiffColor is on,
                // and the value is only stored.
                if (_itemDiffColor)
                    return;
                // Only the selected points of the current channel take the new colour; every other
                // point keeps its colour.
                foreach (var item in EqItems)
                {
                    if (!item.IsSelect)
                    {
                        continue;
                    }
                    item.BackColor = _activeItemColor;
                }
                this.Invalidate();
            }
        }
        #endregion



        #region 外观文字颜色
        /// <summary>
        /// 横向大刻度线的颜色
        /// </summary>
        public Color DarkLineColor
        {
            get
            {
                return _darkLineColor;
            }
            set
            {
                _darkLineColor = value;
                // dPen is kept in step with the stored colour.
                this.dPen.Color = _darkLineColor;
                this.Invalidate(false);
            }
        }
        /// <summary>
        /// 控件上的数字刻度的颜色
        /// </summary>
        public System.Drawing.Color TickColor
        {
            get
            {
                return _tickColor;
            }
            set
            {
                // No pen holds this colour; only the field changes before the repaint.
                _tickColor = value;
                this.Invalidate(false);
            }
        }
        /// <summary>
        /// 纵向小刻度线的颜色
        /// </summary>
        public Color BrightLineColor
        {
            get
            {
                return _brightLineColor;
            }
            set
            {
                _brightLineColor = value;
                // bPen follows the colour, as dPen does for DarkLineColor.
                this.bPen.Color = _brightLineColor;
                this.Invalidate(false);
            }
        }

        /// <summary>
        /// 主曲线的颜色
        /// </summary>
        [Category("附加属性"), Description("可控曲线颜色"), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Color MainCurveColor
        {
            get
            {
                return this._mainCurveColor;
            }
            set
            {
                _mainCurveColor = value;
                // curve_pen takes the new colour together with the field.
                this.curve_pen.Color = _mainCurveColor;
                // Slot 0 of the custom colour list always follows the main curve colour.
                if (_colorList.Count == 0)
                {
                    // An empty dictionary gets key 0 added. Otherwise the indexer assignment
                    // updates key 0, or adds it if other keys exist without it.
                    _colorList.Add(0, _mainCurveColor);
                }
                else
                {
                    _colorList[0] = _mainCurveColor;
                }
                this.Invalidate(false);
            }
        }
        #endregion
        #region 均衡器属性

        /// <summary>
        /// 控点的颜色列表
        /// </summary>
        [Category("附加属性"), Description("控点的颜色列表")]
        public List<Color> PeqBtnColorList
        {
            get
            {
                return this._peqBtnColorList;
            }
            set
            {
                // The list reference replaces the old one. ItemDiffColor takes each EqIndex modulo
                // this list's count, so the list needs at least one colour before that setter
                // runs, or the modulo throws DivideByZeroException.
                this._peqBtnColorList = value;
                this.Invalidate(false);
            }
        }

        /// <summary>
        /// 刻度最小增益
        /// </summary>
        [Category("附加属性"), Description("刻度最小增益")]
        public int MinTickGain
        {
            get
            {
                return _minTickGain;
            }
            set
            {
                // Only the tick label range changes here. MinGain and MaxGain are separate limits,
                // with defaults of -15 to 15 against the tick range of -18 to 18.
                _minTickGain = value;
                this.Invalidate(false);
            }
        }
        /// <summary>
        /// 刻度最大增益
        /// </summary>
        public int MaxTickGain
        {
            get
            {
                return _maxTickGain;
            }
            set
            {
                _maxTickGain = value;
                this.Invalidate(false);
            }
        }
        /// <summary>
        /// 最小增益
        /// </summary>
        public int MinGain
        {
            get
            {
                return _minGain;
            }
            set
            {
                // Unlike MinTickGain, no repaint is requested; only the field changes. MaxGain
                // below behaves the same.
                _minGain = value;
            }
        }
        /// <summary>
        /// 最大增益
        /// </summary>
        public int MaxGain
        {
            get
            {
                return _maxGain;
            }
            set
            {
                _maxGain = value;
            }
        }
        /// <summary>
        /// 控点纵向步进
        /// </summary>
        [Category("附加属性"), Description("增益步进值")]
        public int SteptGain
        {
            get
            {
                return _steptGain;
            }
            set
            {
                // A step of zero or less is ignored. A zero step would put every tick at the same
                // value.
                if (value <= 0)
                    return;
                _steptGain = value;
                this.Invalidate(false);
            }
        }
        /// <summary>
        /// 指示纵向多少格画一度数字
        /// </summary>
        [Category("附加属性"), Description("指示纵向多少格画一度数字")]
        public int TickStept
        {
            get
            {
                return _tickStept;
            }
            set
            {
                // The guard tests the current value, not the new one, so a value larger than half
                // of DecCount can still get through.
                if (value <= 0 || _tickStept > _decCount / 2)
                    return;
                _tickStept = value;
                this.Invalidate(false);
            }
        }
        /// <summary>
        /// 频率保留的小数位数
        /// </summary>
        [Category("附加属性"), Description("频率保留的小数位")]
        public byte FcPlaces
        {
            get
            {
                return _fcPlaces;
            }
            set
            {
                // Stored without a repaint.
                _fcPlaces = value;
            }
        }
        /// <summary>
        /// 是否显示相位曲线
        /// </summary>
        [Category("附加属性"), Description("是否显示相位曲线")]
        public bool ShowPhase
        {
            get
            {
                return _showPhase;
            }
            set
            {
                _showPhase = value;
                this.Invalidate(false);
            }
        }

        /// <summary>
        /// 各通道的Peq参数
        /// </summary>
        public Dictionary<string, Peq[]> PeqList
        {
            get
            {
                // The live dictionary is returned, so callers see, and can change, the per-channel
                // arrays the control holds; HLpList below does the same.
                return _peqList;
            }
        }


        /// <summary>
        /// 各通道的高低通参数
        /// </summary>
        public Dictionary<string, Hlp[]> HLpList
        {
            get
            {
                return _hLpList;
            }
        }
        /// <summary>
        /// 通道及其可见性列表
        /// </summary>
        public Dictionary<string, bool> VisibleList
        {
            get
            {
                return _visbleList;
            }
            set
            {
                // The caller's dictionary is kept by reference rather than copied, so later edits
                // to it change the visibility list without rerunning this key sync.
                _visbleList = value;
                // Takes a snapshot of the keys before the loops below change _peqList.
                var keys = _peqList.Keys.ToArray();
                foreach (var item in _visbleList)
                {
                    // A key that is already present keeps its existing arrays and points; only
                    // unseen keys get new entries.
                    if (!keys.Contains(item.Key))
                    {
                        // A new channel starts with null arrays. DrawCurve skips a null Peq array
                        // until InitiPeq or InitiHlp fills it.
                        _hLpList.Add(item.Key, null);
                        _peqList.Add(item.Key, null);
                        // Each new channel gets empty point collections bound to this control,
                        // alongside its null arrays.
                        _eqItems.Add(item.Key, new EqItemCollection(this));
                        _hlpItems.Add(item.Key, new HlpItemCollection(this));
                    }
                }
                // Channels missing from the new visibility list are removed from all four
                // per-channel tables.
                foreach (var item in keys)
                {
                    if (!_visbleList.ContainsKey(item))
                    {
                        _hLpList.Remove(item);
                        _peqList.Remove(item);
                        _eqItems.Remove(item);
                        _hlpItems.Remove(item);
                    }
                }
            }
        }

        /// <summary>
        /// 当前通道
        /// </summary>
        public string CurChannel { set; get; }

        /// <summary>
        ///  Peq段数
        /// </summary>
        [DefaultValue(31), Category("附加属性"), Description("Peq段数")]
        public int PeqCount
        {
            get
            {
                return _peqCount;
            }
            set
            {
                // Assigning the current count returns at once, so no rebuild happens.
                if (_peqCount == value)
                    return;
                _peqCount = value;
                // Above 31 the count is stored, but ShowNum is not updated and the points are not
                // rebuilt.
                if (value > 31)
                    return;
                // ShowNum is reset to the full count before the rebuild. Example: PeqCount 10 sets
                // ShowNum to 10 and calls InitiPeq(10, 10), so any smaller ShowNum set earlier is
                // discarded.
                _showNum = _peqCount;
                InitiPeq(_peqCount, _showNum);
                this.Invalidate(false);
            }
        }
        /// <summary>
        ///  显示段数
        /// </summary>
        [DefaultValue(31), Category("附加属性"), Description("显示段数")]
        public int ShowNum
        {
            get
            {
                return _showNum;
            }
            set
            {
                // ShowNum is clamped to PeqCount. Example: with PeqCount 31, a value of 40 is
                // stored as 31.
                if (value > _peqCount)
                {
                    _showNum = _peqCount;
                }
                else
                {
                    _showNum = value;
                }
                // With no points, the value is still stored but no visibility changes.
                if (EqItems.Count == 0)
                    return;
                // Walks at most PeqCount items of the collection. An item stays visible only
                // while its index is below ShowNum.
                for (int i = 0; i < _peqCount && i < EqItems.Count; i++)
                {
                    EqItem item = EqItems[i];
                    // Visibility follows each point's EqIndex, not its position. Example: ShowNum
                    // 8 keeps EqIndex 0 to 7 visible and hides EqIndex 8 onward.
                    if (item.EqIndex >= _showNum)
                    {
                        item.Visible = false;
                    }
                    else
                    {
                        item.Visible = true;
                    }
                }
                this.Invalidate(false);
            }
        }
        /// <summary>
        /// 分频点类型
        /// </summary>
        public byte[] HpfTypeValueList
        {
            // A plain auto-property: setting it causes no repaint or rebuild.
            get;
            set;
        }

        /// <summary>
        /// 是否要显示不同颜色
        /// </summary>
        [Category("附加属性"), Description("控点是否显示不同的颜色")]
        public bool ItemDiffColor
        {
            get
            {
                return this._itemDiffColor;
            }
            set
            {
                if (_itemDiffColor == value)
                    return;
                _itemDiffColor = value;
                // Only the current channel's points are recoloured; points of other channels keep
                // the colours they had.
                if (_eqItems == null)
                    return;
                foreach (var item in EqItems)
                {
                    // Uses the same palette indexing as InitiPeq, so turning different colours
                    // back on restores each point's original colour.
                    int index = item.EqIndex % _peqBtnColorList.Count;
                    // Example: with 8 palette colours, EqIndex 10 takes colour 10 % 8 = 2. With
                    // the flag off, every point takes ItemColor, including the selected one.
                    item.BackColor = _itemDiffColor ? _peqBtnColorList[index] : _itemColor;
                }
                this.Invalidate(false);
            }
        }
        /// <summary>
        /// 是否要显示锁定菜单
        /// </summary>
        [Category("附加属性"), Description("右键控点时是否显示锁定菜单")]
        public bool ShowLockMenu
        {
            get
            {
                return this._showLockMenu;
            }
            set
            {
                // Stored without a repaint.
                _showLockMenu = value;
            }
        }
        #endregion
    }
}
