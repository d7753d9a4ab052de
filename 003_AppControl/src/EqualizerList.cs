/*
 * Draws an audio equalizer's frequency-response view and lets the mouse drag its filter handles.
 * The grid spans 3.39 decades of log frequency starting at 10 Hz, with a dB scale on the vertical
 * axis. The main curve, and optionally its phase, is computed per pixel column by the native
 * FilterY/FilterPhaseY calls from _mainPeqList and _mainHLpList. Overlay curves come from
 * PeqList/HLpList. Dragging round EQ handles and hexagonal high/low-pass handles converts pixel
 * positions back into Fc, Gain and Q in those arrays and raises events. The public Set* methods go
 * the other way, from values to handle positions. InlitDrawParameters must run before
 * InitiPeq/InitiHlp and before painting, because it sizes the per-pixel buffers and ratios.
 * OnSizeChanged and the Table* setters keep that order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
namespace AppControl
{
    /// <summary>
    /// A PictureBox with custom painting: grid and tick labels, then the curve bitmap, then the
    /// handles, then text overlays. Drag state is shared between OnMouseDown, OnMouseMove and
    /// OnMouseUp through _isBtnDown, _selectType and the anchors p and p1.
    /// </summary>
    [DefaultProperty("Items")]
    [DefaultEvent("SelectedIndexChanged")]
    public class EqualizerList : PictureBox, IText
    {
        /// <summary>
        /// Native filter routines in filter.dll. Callers pass ref to element 0 of a float buffer,
        /// and the code then reads pixel values back from it. The buffer must therefore hold at
        /// least pixel entries, which InlitDrawParameters guarantees by sizing it to _pixl.
        /// </summary>
        [DllImport("filter.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FilterCurve")]
        static extern void FilterCurve(Peq[] peq, int peq_size, Hlp[] hlp, int hlp_size, ref float y_Out, int pixel);
        [DllImport("filter.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FilterPhaseCurve")]
        static extern void FilterPhaseCurve(Peq[] peq, int peq_size, Hlp[] hlp, int hlp_size, ref float y_Out, int pixel);
        [DllImport("filter.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FilterY")]
        static extern void FilterY(Peq[] peq, int peq_size, Hlp[] hlp, int hlp_size, ref float y_Out, int pixel, float minHz, float maxHz);
        [DllImport("filter.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FilterPhaseY")]
        static extern void FilterPhaseY(Peq[] peq, int peq_size, Hlp[] hlp, int hlp_size, ref float y_Out, int pixel, float minHz, float maxHz);

        /// <summary>
        /// Label texts keyed by Gain, Num, Freq, Q, Bp, LockGain and LockFreq. DrawText, OnPaint
        /// and InlitMenu read them. SetLableText replaces them and can also add new keys.
        /// </summary>
        private Dictionary<string, string> _textList = new Dictionary<string, string>();
        /// <summary>
        /// Per-column magnitude output of FilterY, one value per pixel of table width. It is reused
        /// for the main curve and then for each overlay curve.
        /// </summary>
        private float[] _yOutList;
        /// <summary>
        /// Per-column phase output of FilterPhaseY, filled only while ShowPhase is true.
        /// </summary>
        private float[] _yPhaseOutList;
        /// <summary>
        /// Screen points for the magnitude curve. They are rewritten for every curve drawn, so
        /// after painting they hold the last overlay's points.
        /// </summary>
        private Point[] _eqPointList;
        private Point[] _phasePointList;
        /// <summary>
        /// Left-button drag anchor. OnMouseDown sets it to the click point, and
        /// MoveEqItem/MoveHlpItem then reset it to the moved handle's center. As a result, after
        /// the first move the handle center follows the cursor exactly.
        /// </summary>
        private PointF p;
        /// <summary>
        /// Right-button drag anchor. Only X is used: each OnMouseMove turns the horizontal delta
        /// from it into a Q change and then moves it to the cursor.
        /// </summary>
        private PointF p1;
        private OprateType _eqType = OprateType.Peq;
        /// <summary>
        /// Pixels per dB, equal to TableHeight divided by the tick gain span. With the defaults
        /// (110 px over 36 dB) it is about 3.06 px/dB.
        /// </summary>
        private float _ratio;
        /// <summary>
        /// Pixels per unit of phase output, equal to TableHeight / 360, so 360 units span the full
        /// table height. With the defaults this is about 0.31 px per unit.
        /// </summary>
        private float _phaseRatio;
        [Description("鼠标拖动EQ控点时触发"), Category("附加属性")]
        public event EventHandler PeqMoved = null;
        [Description("鼠标拖动高低通控点时触发"), Category("附加属性")]
        public event EventHandler HlpMoved = null;
        [Description("在Eq控点上按下鼠标时触发"), Category("附加属性")]
        public event EventHandler EqPressed = null;
        [Description("在高低通控点上按下鼠标时触发"), Category("附加属性")]
        public event EventHandler HLpPressed = null;
        [Description("鼠标高低通控点按下松开时触发"), Category("附加属性")]
        public event EventHandler HlpMouseUp = null;
        [Description("鼠标Eq控点按下松开时触发"), Category("附加属性")]
        public event EventHandler EqMouseUp = null;
        /// <summary>
        /// In Geq mode, dragging cannot change Fc and right-dragging cannot change Q; only gain
        /// moves.
        /// </summary>
        public OprateType EqType
        {
            get { return _eqType; }
            set { _eqType = value; }
        }
        [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Category("Appearance"), Description("The text associated with the control.")]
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
        [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Category("Appearance"), Description("The font used to display text in the control.")]
        public override Font Font
        {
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
        /// Stored and triggers a repaint; the drawing code shown uses _tickColor, _chnColor and
        /// per-item colors instead.
        /// </summary>
        [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Category("Appearance"), Description("字体颜色")]
        public Color FontColor
        {
            get { return _fontColor; }
            set
            {
                if (_fontColor == value) return;
                _fontColor = value;
                this.Invalidate();
            }
        }
        /// <summary>
        /// Font for the vertical and horizontal tick labels drawn in OnPaint.
        /// </summary>
        public Font TextFont
        {
            get
            {
                return m_font;
            }
            set
            {
                m_font = value;
                this.Invalidate(false);
            }
        }
        /// <summary>
        /// Color of the Text watermark, which OnPaint draws at alpha 50.
        /// </summary>
        public Color ChnFontColor
        {
            get
            {
                return _chnColor;
            }
            set
            {
                if (_chnColor == value) return;
                _chnColor = value;
                this.Invalidate(false);
            }
        }
        /// <summary>
        /// Font for the Text watermark drawn near the top-left of the table.
        /// </summary>
        public Font ChnFont
        {
            get
            {
                return _chnFont;
            }
            set
            {
                _chnFont = value;
                this.Invalidate(false);
            }
        }
        /// <summary>
        /// Font for the numbers and letters drawn centered on each handle by DrawOneItem.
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
        /// When false, OnPaint skips DrawText, so the Num/Freq/Q/Gain readout of the current band
        /// disappears.
        /// </summary>
        public bool IsDrawText
        {
            get
            {
                return _isDrawText;
            }
            set
            {
                _isDrawText = value;
                this.Invalidate(false);
            }
        }
        /// <summary>
        /// Fine draws every horizontal row and minor lines at 20 to 90 Hz in each decade. Rough
        /// draws every second row and only the 2x and 5x minor lines.
        /// </summary>
        public EqStyle FormStyle
        {
            get { return _formStyle; }
            set
            {
                _formStyle = value;
                this.Invalidate(false);
            }
        }
        public EqualizerList()
        {
            // Double buffering plus UserPaint and AllPaintingInWmPaint let OnPaint draw the whole
            // control without flicker. ResizeRedraw repaints on every resize.
            this.SetStyle(ControlStyles.UserPaint |
                ControlStyles.ResizeRedraw | ControlStyles.Selectable |
              ControlStyles.SupportsTransparentBackColor |
              ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer |
              ControlStyles.OptimizedDoubleBuffer, true);
            this.BackColor = Color.Black;
            // colorlist is an instance field initializer, so it is already populated when the
            // constructor body copies it into the editable palette.
            _peqBtnColorList = colorlist.ToList();
            _textList.Add("Gain", "Gain： ");
            _textList.Add("Num", "Num： ");
            _textList.Add("Freq", "Freq： ");
            _textList.Add("Q", "Q： ");
            _textList.Add("Bp", "EQ BYPASS");
            _textList.Add("LockGain", "Lock Gain");
            _textList.Add("LockFreq", "Lock Freq");
            // Must run after _textList is filled, because the menu items take their captions from
            // the LockGain and LockFreq entries.
            InlitMenu();
        }
        //列表初始化
        #region 列表初始化


        Color[] colorlist = new Color[] { Color.Gold,    Color.FromArgb(56, 157, 2), Color.FromArgb(193, 227, 247),    Color.FromArgb(191, 188, 132),    
                                          Color.FromArgb(192, 0, 192), Color.Red,          Color.FromArgb(103, 165, 216) ,   Color.SpringGreen, 
                                          Color.FromArgb(114, 121, 60),Color.FromArgb(233, 238, 238),   Color.FromArgb(156, 116, 132),   Color.FromArgb(145,230,232),
                                          Color.FromArgb(255,192,255), Color.FromArgb(185,244,45),      Color.FromArgb(238,106,167)          };
        /// <summary>
        /// Offscreen bitmap the size of the table, into which DrawCurveList renders the fill and
        /// curves before blitting. DrawCurveList recreates it whenever the rounded table size
        /// changes.
        /// </summary>
        Bitmap bmpBuff = null;
        Graphics grpBuff = null;
        /// <summary>
        /// Grid density style read by OnPaint; see FormStyle.
        /// </summary>
        private EqStyle _formStyle = EqStyle.Fine;
        public enum EqStyle
        {
            Fine,
            Rough
        }
        #endregion
        //成员变量
        #region 成员变量
        private List<Color> _peqBtnColorList = new List<Color>();//控点颜色列表
        /// <summary>
        /// Created lazily by the EqItems getter. InitiPeq rebuilds its contents, one handle per
        /// band, with EqIndex equal to the list position.
        /// </summary>
        private EqItemCollection _eqItems = null;
        private HlpItemCollection _hlpItems = null;
        private Size _eqItemSize = new Size(16, 16);
        private Size _hlpItemSize = new Size(18, 18);
        /// <summary>
        /// Band index of the current EQ handle. DrawText and DrawCurveList index _mainPeqList with
        /// it, so it must stay below the band count.
        /// </summary>
        private int _currEqIndex = 0;
        private EqItem _currEqItem = null;
        /// <summary>
        /// Set by the SelectedHlpIndex setter as a list position, and by OnMouseDown from the
        /// clicked item's HlpIndex.
        /// </summary>
        private int _selectedHlpIndex = 0;
        private HlpItem _selectedHlpItem = null;
        /// <summary>
        /// Minor grid pen; its color follows DarkLineColor.
        /// </summary>
        private Pen dPen = new Pen(Color.FromArgb(0, 127, 0), 1f);
        /// <summary>
        /// Decade lines and table border pen; its color follows BrightLineColor.
        /// </summary>
        private Pen bPen = new Pen(Color.FromArgb(0, 255, 0), 1f);
        /// <summary>
        /// Shared by the main curve and the overlays. DrawCurveList resets its color to
        /// _mainCurveColor each paint, because the overlays recolor it.
        /// </summary>
        private Pen curve_pen = new Pen(Color.FromArgb(255, Color.Red), 2f);
        private Pen phcurve_pen = new Pen(Color.FromArgb(255, 255, 128, 0), 2f);
        /// <summary>
        /// Translucent fill drawn under the main curve.
        /// </summary>
        private SolidBrush fillBrush = new SolidBrush(Color.FromArgb(70, Color.Gainsboro));
        private Pen fill_pen = new Pen(Color.DimGray, 1f);
        private Font m_font = new Font("Arial", 8);
        private Color _darkLineColor = Color.FromArgb(0, 127, 0);
        private Color _tickColor = Color.Yellow;
        private Color _brightLineColor = Color.FromArgb(0, 255, 0);
        private Color _chnColor = Color.White;
        private MyContextMenuStrip _ctextMenu = new MyContextMenuStrip();
        /// <summary>
        /// Margins around the table in pixels. Every coordinate mapping adds TableLeft/TableTop,
        /// and TableWidth/Height subtract these values from the control size.
        /// </summary>
        private float _tableLeft = 50;
        private float _tableRight = 15;
        private float _tableTop = 20;
        private float _tableBottom = 20;
        /// <summary>
        /// Number of grid rows. OffsetY is TableHeight divided by this value, and the tick labels
        /// step through the rows.
        /// </summary>
        private int _decCount = 12;
        /// <summary>
        /// Rows between two vertical tick labels. With the default of 2 over 12 rows, seven labels
        /// are drawn.
        /// </summary>
        private int _tickStept = 2;
        /// <summary>
        /// Frequency span passed to FilterY/FilterPhaseY together with the pixel count; neither
        /// value is changed by the code shown.
        /// </summary>
        private float _maxHz = 24700;
        private float _minHz = 10;
        /// <summary>
        /// Pixel offsets of 20, 30 … 90 Hz inside one decade, filled by InlitDrawParameters. For
        /// example, entry 3 (50 Hz) is OffsetX*0.699.
        /// </summary>
        private float[] _pStepList = new float[8];
        /// <summary>
        /// The tick gain range maps onto the full table height: with -18 to +18, 0 dB lies exactly
        /// halfway down.
        /// </summary>
        private int _minTickGain = -18;
        private int _maxTickGain = 18;
        /// <summary>
        /// Limits for dragged EQ handles. MoveEqItem clamps handle centers to the rows of these
        /// gains; the Set* methods do not clamp.
        /// </summary>
        private int _minGain = -15;
        private int _maxGain = 15;
        private int _steptGain = 3;
        /// <summary>
        /// Decimal places used when rounding a computed frequency before it is stored. Fc fields
        /// are integers, so Convert rounds the result again.
        /// </summary>
        private byte _fcPlaces = 0;
        /// <summary>
        /// Table width in whole pixels. It is both the length of every per-column buffer and the
        /// pixel count passed to the native calls.
        /// </summary>
        private int _pixl = 0;
        private bool _showPhase = false;
        /// <summary>
        /// Total bands. _showNum can only be smaller or equal, and only the first _showNum bands go
        /// to FilterY.
        /// </summary>
        private int _peqCount = 31;
        private int _showNum = 31;
        private bool _isDrawText = true;
        private Font _btnTextFont = new Font("Calibri", 9, FontStyle.Bold, GraphicsUnit.Point, ((byte)(134)));
        private Font _chnFont = new Font("Calibri", 15, FontStyle.Bold, GraphicsUnit.Point, ((byte)(134)));
        private Color _fontColor = SystemColors.ControlText;
        private Color _mainCurveColor = Color.FromArgb(0, 100, 0);
        /// <summary>
        /// Live parameters of the editable curve, indexed by EqIndex. InitiPeq replaces the array,
        /// so resizing resets all bands to defaults.
        /// </summary>
        private Peq[] _mainPeqList = null;
        /// <summary>
        /// Always two entries, at Hpindex and Lpindex. InitiHlp replaces the array on every resize
        /// or HLpCount change.
        /// </summary>
        private Hlp[] _mainHLpList = null;
        /// <summary>
        /// Overlay curves keyed 0..CurveCount-1. Null values are skipped when drawing, so callers
        /// must assign arrays before SetOtherEq is used.
        /// </summary>
        private Dictionary<int, Peq[]> _peqList = new Dictionary<int, Peq[]>();
        private Dictionary<int, Hlp[]> _hLpList = new Dictionary<int, Hlp[]>();
        /// <summary>
        /// Overlay colors looked up by overlay key. A curve is drawn only when this dictionary has
        /// more entries than its key.
        /// </summary>
        private Dictionary<int, Color> _colorList = new Dictionary<int, Color>();
        private int _curveCount = 1;
        /// <summary>
        /// True between a mouse down on a handle and the next mouse up. It gates dragging in
        /// MoveEqItem, MoveHlpItem and the right-button Q drag.
        /// </summary>
        private bool _isBtnDown = false;
        /// <summary>
        /// Number of high/low-pass pairs, 0 to 3. When 0, the hexagon handles are not drawn and
        /// FilterY receives no Hlp entries.
        /// </summary>
        private int _hLpCount = 1;
        private bool _allByPass = false;
        private bool _allVisible = true;
        /// <summary>
        /// When false, a right-button release on the current handle updates the lock checkmarks but
        /// does not show the menu.
        /// </summary>
        private bool _showLockMenu = true;
        /// <summary>
        /// Context menu with the Lock Gain and Lock Freq entries built by InlitMenu, shown on
        /// right-button release over the current handle.
        /// </summary>
        MyContextMenuStrip CtextMenu = new MyContextMenuStrip();
        /// <summary>
        /// std_y is the 0 dB baseline in control coordinates, and buttonleft is the 10 Hz x
        /// position. Curve points are computed relative to both.
        /// </summary>
        int RCO_Y = 0, std_y = 0, RCO_X = 0, buttonleft = 0;
        /// <summary>
        /// Uniform handle color used when ItemDiffColor is false.
        /// </summary>
        private Color _itemColor = Color.FromArgb(199, 210, 216);
        private Color _activeItemColor = Color.Yellow;
        /// <summary>
        /// When true, each handle takes palette color EqIndex modulo the palette size. When false,
        /// all handles use ItemColor and the selected one uses ActiveItemColor.
        /// </summary>
        private bool _itemDiffColor = true;
        private float[] FillY_out;
        private Point[] FillPoints;
        private Point[] Start_EndPoints;
        #endregion
        //属性
        #region 属性
        /// <summary>
        /// 控点的颜色列表
        /// </summary>
        [Description("控点的颜色列表"), Category("附加属性")]
        public List<Color> PeqBtnColorList
        {
            get
            {
                return _peqBtnColorList;
            }
            set
            {
                _peqBtnColorList = value;
                this.Invalidate(false);
            }
        }
        public Color DarkLineColor
        {
            get
            {
                return _darkLineColor;
            }
            set
            {
                _darkLineColor = value;
                // dPen is updated in place so the next paint uses the new color without recreating
                // the pen.
                this.dPen.Color = _darkLineColor;
                this.Invalidate(false);
            }
        }
        public Color TickColor
        {
            get
            {
                return _tickColor;
            }
            set
            {
                _tickColor = value;
                this.Invalidate(false);
            }
        }
        /// <summary>
        /// 控点默认的颜色
        /// </summary>
        [Description("控点颜色"), Category("附加属性")]
        public Color ItemColor
        {
            get { return _itemColor; }
            set
            {
                // Applies only in single-color mode, and only to unselected handles. In
                // multi-color mode the value is stored for later use by ItemDiffColor.
                if (_itemColor == value) return;
                _itemColor = value;
                if (_eqItems == null) return;
                if (_itemDiffColor) return;
                foreach (EqItem e in _eqItems)
                {
                    if (e.IsSelect) continue;
                    e.BackColor = _itemColor;
                }
                this.Invalidate();
            }
        }
        /// <summary>
        /// 选中控点颜色
        /// </summary>
        [Description("选中控点颜色"), Category("附加属性")]
        public Color ActiveItemColor
        {
            get { return _activeItemColor; }
            set
            {
                // In single-color mode DrawOneItem already uses _activeItemColor for selected
                // handles; this also copies it into their BackColor.
                if (_activeItemColor == value) return;
                _activeItemColor = value;
                if (_eqItems == null) return;
                if (_itemDiffColor) return;
                foreach (EqItem e in _eqItems)
                {
                    if (!e.IsSelect) continue;
                    e.BackColor = _activeItemColor;
                }
                this.Invalidate();
            }
        }
        public Color BrightLineColor
        {
            get
            {
                return _brightLineColor;
            }
            set
            {
                _brightLineColor = value;
                this.bPen.Color = _brightLineColor;
                this.Invalidate(false);
            }
        }
        /// <summary>
        /// Eq可调曲线颜色
        /// </summary>
        [Description("可控曲线颜色"), Category("附加属性")]
        public Color MainCurveColor
        {
            get
            {
                return _mainCurveColor;
            }
            set
            {
                _mainCurveColor = value;
                // DrawCurveList also reassigns curve_pen from _mainCurveColor on every paint, so
                // the field is what finally decides the color.
                this.curve_pen.Color = _mainCurveColor;
                this.Invalidate(false);
            }
        }
        /// <summary>
        /// 每大格里小格的偏移量
        /// </summary> 
        [Description("小格的偏移量集"), Category("附加属性")]
        public float[] pStepList
        {
            // Read-only view of the shared array; callers can still change its elements, and
            // OnPaint draws minor lines from them.
            get { return _pStepList; }
        }
        /// <summary>
        /// 最小增益 
        /// </summary>
        [Description("刻度最小增益"), Category("附加属性")]
        public int MinTickGain
        {
            get
            {
                return _minTickGain;
            }
            set
            {
                // Only repaints. _ratio, the baseline and the handle positions keep their old
                // values until InlitDrawParameters and InitiPeq run again, for example on resize.
                _minTickGain = value;
                this.Invalidate(false);
            }
        }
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
        /// Changes the drag limits only. No repaint and no layout recalculation, because the
        /// mapping uses the tick range.
        /// </summary>
        public int MinGain
        {
            get { return _minGain; }
            set
            {
                _minGain = value;
            }
        }
        public int MaxGain
        {
            get { return _maxGain; }
            set
            {
                _maxGain = value;
            }
        }
        [Description("增益步进值"), Category("附加属性")]
        public int SteptGain
        {
            get { return _steptGain; }
            set
            {
                // Zero or negative steps are ignored. The tick labels match the handle mapping
                // only when SteptGain*DecCount equals MaxTickGain-MinTickGain (3*12=36 by
                // default).
                if (!(value > 0)) return;
                _steptGain = value;
                this.Invalidate(false);
            }
        }
        /// <summary>
        /// 指示纵向多少格画一度数字（刻度的频率）
        /// </summary>
        [Description("指示纵向多少格画一度数字"), Category("附加属性")]
        public int TickStept
        {
            get
            {
                return _tickStept;
            }
            set
            {

                // Values of zero or less are rejected.
                if (value <= 0 || _tickStept > _decCount / 2) return;
                _tickStept = value;
                this.Invalidate(false);
            }
        }
        /// <summary>
        /// 频率保留的小数位
        /// </summary>
        [Description("频率保留的小数位"), Category("附加属性")]
        public byte FcPlaces
        {
            get { return _fcPlaces; }
            set
            {
                // A value of 2 makes the rounding format "0.00"; the default 0 gives "0.", which
                // rounds to whole hertz.
                _fcPlaces = value;
            }
        }
        /// <summary>
        /// 是否显示相位曲线
        /// </summary>
        [Description("是否显示相位曲线"), Category("附加属性")]
        public bool ShowPhase
        {
            get { return _showPhase; }
            set
            {
                // Turns on the FilterPhaseY call and the orange phase curve in DrawCurveList.
                _showPhase = value;
                this.Invalidate(false);
            }
        }
        /// <summary>
        /// 所有Eq全部不起作用
        /// </summary>
        [Description("指示均衡器是否全部旁通"), Category("附加属性")]
        public bool AllByPass
        {
            get { return _allByPass; }
            set
            {
                // Only draws the large EQ BYPASS caption. The parameters passed to FilterY are
                // unchanged, so the curve still shows the bands.
                _allByPass = value;
                this.Invalidate(false);
            }
        }
        /// <summary>
        /// 是否显示所有控点
        /// </summary>
        [Description("隐藏所有控点"), Category("附加属性")]
        public bool AllVisible
        {
            get { return _allVisible; }
            set
            {
                _allVisible = value;
                if (EqItems == null || EqItems.Count == 0) return;
                // Walks ShowNum items or the item count, whichever is smaller.
                for (int i = 0; i < _showNum && i < EqItems.Count; i++)
                {
                    EqItems[i].Visible = _allVisible;
                }
                this.Invalidate(false);
            }
        }
        /// <summary>
        /// 保存所有组eq的参数
        /// </summary>
        public Dictionary<int, Peq[]> PeqList
        {
            // Returns the live dictionary. Callers fill its values by key, and CurveCount replaces
            // the whole dictionary.
            get
            {
                return _peqList;
            }
        }
        /// <summary>
        /// 保存所有组的Hlp参数
        /// </summary>
        public Dictionary<int, Hlp[]> HLpList
        {
            // Live dictionary of overlay high/low-pass pairs. Each value must be a two-entry array
            // indexed by Hpindex/Lpindex.
            get
            {
                return _hLpList;
            }
        }
        /// <summary>
        /// Alpha depends on state. Selected handles get fill 100 and border 215. Unselected handles
        /// get hover 100/225, pressed 150/255, and normal or any other state 50/200. The border
        /// color is also used for the label text, so label and outline fade together.
        /// </summary>
        private void DrawOneItem(Graphics g, StringFormat format, IItem item)
        {
            if (!item.Visible) return;//不显示直接返回
            Color backcolor;
            Color bordercolor;
            if (item.IsSelect)
            {
                if (_itemDiffColor)
                {
                    // In multi-color mode a selected handle keeps its own hue; otherwise the
                    // shared active color marks it.
                    backcolor = Color.FromArgb(100, item.BackColor);
                    bordercolor = Color.FromArgb(215, item.BackColor);
                }
                else
                {
                    backcolor = Color.FromArgb(100, _activeItemColor);
                    bordercolor = Color.FromArgb(215, _activeItemColor);
                }
            }
            else
            {
                switch (item.MouseState)
                {
                    case ControlState.Hover:
                        backcolor = Color.FromArgb(100, item.BackColor);
                        bordercolor = Color.FromArgb(225, item.BackColor);
                        break;
                    case ControlState.Pressed:
                        backcolor = Color.FromArgb(150, item.BackColor);
                        bordercolor = Color.FromArgb(255, item.BackColor);
                        break;
                    case ControlState.Normal:
                        backcolor = Color.FromArgb(50, item.BackColor);
                        bordercolor = Color.FromArgb(200, item.BackColor);
                        break;
                    default:
                        backcolor = Color.FromArgb(50, item.BackColor);
                        bordercolor = Color.FromArgb(200, item.BackColor);
                        break;
                }
            }


            // EQ handles are circles; anything else is treated as a high/low-pass handle and drawn
            // as a hexagon.
            if (item is EqItem)
            {
                g.FillEllipse(new SolidBrush(backcolor), item.Rectangle);
                g.DrawEllipse(new Pen(bordercolor, 2f), item.Rectangle);
            }
            else
            {
                DrawRegularPoly(g, item as HlpItem, backcolor, bordercolor);
            }
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Center;
            SizeF sizef = g.MeasureString(item.Text, _btnTextFont);
            // Centers the measured label in the handle, with one pixel of extra offset to the
            // right and down.
            RectangleF rf = new RectangleF(item.Rectangle.X + (item.Rectangle.Width - sizef.Width) / 2 + 1,
                item.Rectangle.Y + (item.Rectangle.Height - sizef.Height) / 2 + 1, sizef.Width, sizef.Height);
            g.DrawString(item.Text, _btnTextFont, new SolidBrush(bordercolor), rf, format);
        }
        /// <summary>
        /// 绘制Eq及高低通控点
        /// </summary>
        /// <param name="g"></param>
        private void DrawItems(Graphics g, StringFormat format)
        {
            //绘制Eq控点
            foreach (EqItem item in this.EqItems)
            {
                DrawOneItem(g, format, item);
            }
            //绘制高低通控点
            if (_hLpCount == 0) return;
            // Uses the field directly; after InitiHlp has run, it always holds the one H/L pair.
            foreach (HlpItem item in _hlpItems)
            {
                DrawOneItem(g, format, item);
            }
        }
        /// <summary>
        /// 绘制左上角的Eq参数
        /// </summary>
        /// <param name="g"></param>
        private void DrawText(Graphics g)
        {
            // Shows the current band's number, frequency, Q and gain at fixed x offsets of 0, 70,
            // 180, 270 and 310 from TableLeft.
            Color gainTextColor = Color.FromArgb(0, 255, 0);
            Color textColor = Color.FromArgb(0, 255, 0);
            // With no bands there is nothing to index, so no readout is drawn.
            if (_mainPeqList.Length == 0) return;
            float gain = _mainPeqList[_currEqIndex].Gain;

            // The gain text turns yellow above 6 dB and red above 10 dB in magnitude. For example,
            // -8 dB is yellow and 12 dB is red.
            if (Math.Abs(gain) > 10)
            {
                gainTextColor = Color.FromArgb(255, 0, 0);
            }
            else if (Math.Abs(gain) > 6)
            {
                gainTextColor = Color.FromArgb(255, 255, 0);
            }
            g.DrawString(_textList["Num"] + (_currEqIndex + 1), this.Font, new SolidBrush(textColor), TableLeft, 4);
            g.DrawString(_textList["Freq"] + _mainPeqList[_currEqIndex].Fc + "Hz", this.Font, new SolidBrush(textColor), TableLeft + 70, 4);
            g.DrawString(_textList["Q"] + _mainPeqList[_currEqIndex].Q, this.Font, new SolidBrush(textColor), TableLeft + 180, 4);
            g.DrawString(_textList["Gain"], this.Font, new SolidBrush(textColor), TableLeft + 270, 4);
            g.DrawString(gain + "dB", this.Font, new SolidBrush(gainTextColor), TableLeft + 310, 4);
        }
        /// <summary>
        /// Eq移动
        /// </summary>
        /// <param name="item"></param>
        /// <param name="e"></param>
        private void MoveEqItem(EqItem item, MouseEventArgs e)
        {
            // Drags only while a button press started on a handle, and never moves hidden handles.
            if (!_isBtnDown) return;
            if (!item.Visible) return;//不显示直接返回
            RectangleF tempRect = item.Rectangle;
            // Clamps the handle center horizontally between 20 Hz (0.301 decades from 10 Hz) and
            // 22 kHz (3.342 decades).
            float minX = TableLeft + OffsetX * (float)(Math.Log10(20) - 1) - item.Rectangle.Width / 2;
            float maxX = TableLeft + OffsetX * 3 + ((float)Math.Log10(22) - 1) * OffsetX - tempRect.Width / 2;

            // The vertical limits are the rows of MaxGain and MinGain within the tick span. With
            // the defaults, +15 dB sits 3/36 of the height below the top and -15 dB sits 33/36 of
            // it down.
            float totol = Math.Abs(_maxTickGain - _minTickGain);
            float dis = Math.Abs(_maxTickGain - _maxGain);
            float maxY = TableHeight * dis / totol - tempRect.Height / 2;
            float dis_min = Math.Abs(_maxTickGain - _minGain);
            float minY = TableHeight * dis_min / totol - tempRect.Height / 2;

            float newMaxY = TableTop + maxY;
            float newMinY = TableTop + minY;
            // Applies the cursor's movement since the anchor p to the handle's top-left corner.
            float x = tempRect.X + e.X - p.X;
            float y = tempRect.Y + e.Y - p.Y;
            if (x < minX)
            {
                x = minX;
            }
            if (x > maxX)
            {
                x = maxX;
            }

            if (y < newMaxY)
            {
                y = newMaxY;
            }
            if (y > newMinY)
            {
                y = newMinY;
            }
            //未锁频且不是图形均衡
            if (item.LockParameter != LockType.Fc && !(_eqType == OprateType.Geq))
            {
                // Inverts the log axis: the whole-decade index is taken from the center's offset,
                // the remainder becomes 10^(fraction+1), and the result is scaled up by that many
                // decades. For example, a center 1.5*OffsetX right of TableLeft gives 10^1.5*10,
                // about 316 Hz.
                tempRect.X = Convert.ToInt32(x);
                int xHz = (int)((x + tempRect.Width / 2 - TableLeft) / OffsetX);
                float xTemp = x + tempRect.Width / 2 - TableLeft - OffsetX * xHz;
                float xFrc = (float)Math.Pow(10, xTemp / OffsetX + 1);
                switch (xHz)
                {
                    case 0:
                        break;
                    case 1:
                        xFrc *= 10;
                        break;
                    case 2:
                        xFrc *= 100;
                        break;
                    case 3:
                        xFrc *= 1000;
                        break;
                }

                // Rounds the frequency to FcPlaces decimals, then clamps it to 22 kHz.
                // Convert.ToUInt32 then rounds to the nearest integer.
                string Temp_s = "0.".PadRight(this.FcPlaces + 2, '0');
                xFrc = (float)Convert.ToDecimal(xFrc.ToString(Temp_s));
                if (xFrc > 22000) xFrc = 22000;
                _mainPeqList[item.EqIndex].Fc = Convert.ToUInt32(xFrc);
            }
            //未锁增益
            if (item.LockParameter != LockType.Gain)
            {
                // Gain is read from the center's share of the tick range. A center 55 px down a
                // 110 px table gives 18 - 0.5*36 = 0 dB, stored with one decimal.
                tempRect.Y = Convert.ToInt32(y);
                float maxDb = MaxTickGain;
                float minDb = MinTickGain;
                float yPixl = y + tempRect.Width / 2 - TableTop;
                float yOffset = (yPixl / TableHeight) * (maxDb - minDb);
                float yGain = MaxTickGain - yOffset;
                _mainPeqList[item.EqIndex].Gain = (float)Convert.ToDecimal(yGain.ToString("0.0"));
            }
            // If the rounded position did not change, nothing is stored on the item, no repaint
            // happens and no PeqMoved is raised, although the parameters may already have been
            // rewritten above.
            if (item.Rectangle.Location == tempRect.Location) return;
            item.Rectangle = tempRect;
            this.Invalidate(false);
            // Re-anchors on the handle's center, so the next move is measured from the center
            // rather than from the original click point.
            p.X = tempRect.X + tempRect.Width / 2;
            p.Y = tempRect.Y + tempRect.Width / 2;

            if (this.PeqMoved != null)
            {
                this.PeqMoved(this, e);
            }
        }
        /// <summary>
        /// 高低通控点移动
        /// </summary>
        /// <param name="item"></param>
        /// <param name="e"></param>
        private void MoveHlpItem(HlpItem item, MouseEventArgs e)
        {
            // High/low-pass handles move only horizontally; their vertical position stays where
            // InitiHlp placed them.
            if (!_isBtnDown) return;
            if (!item.Visible) return;//不显示直接返回
            RectangleF tempRect = item.Rectangle;
            float minX = TableLeft + OffsetX * (float)(Math.Log10(20) - 1) - tempRect.Width / 2;
            float maxX = TableLeft + OffsetX * 3 + ((float)Math.Log10(22) - 1) * OffsetX - tempRect.Width / 2;
            float x = tempRect.Left + e.X - p.X;
            if (x < minX)
            {
                x = minX;
            }
            if (x > maxX)
            {
                x = maxX;
            }
            // A pair is matched by name, swapping H and L ("0_H" with "0_L"). The high-pass
            // handle's left edge may not pass the low-pass handle's left edge, and the reverse
            // also holds.
            if (item.HorL == "H")//锁住高通控点的频率不得超过低通控点的频率
            {
                HlpItem low = null;
                foreach (HlpItem temp in _hlpItems)
                {
                    if (temp.Name == item.Name.Replace("H", "L"))
                    {
                        low = temp;
                        break;
                    }
                }
                if (x > low.Rectangle.Left)
                    x = low.Rectangle.Left;
            }
            else if (item.HorL == "L")//锁住低通控点的频率不得低于高通控点的频率
            {
                HlpItem high = null;
                foreach (HlpItem temp in _hlpItems)
                {
                    if (temp.Name == item.Name.Replace("L", "H"))
                    {
                        high = temp;
                        break;
                    }
                }
                if (x < high.Rectangle.Left)
                    x = high.Rectangle.Left;
            }

            tempRect.X = x;
            // Uses the configured HlpItemSize for the center, then applies the same decade
            // inversion and rounding as MoveEqItem.
            int xHz = (int)((tempRect.Left + _hlpItemSize.Width / 2f - TableLeft) / OffsetX);
            float xTemp = tempRect.Left + _hlpItemSize.Width / 2f - TableLeft - OffsetX * xHz;
            float xFrc = (float)Math.Pow(10, xTemp / OffsetX + 1);
            switch (xHz)
            {
                case 0:
                    break;
                case 1:
                    xFrc *= 10;
                    break;
                case 2:
                    xFrc *= 100;
                    break;
                case 3:
                    xFrc *= 1000;
                    break;
            }

            string Temp_s = "0.".PadRight(this.FcPlaces + 2, '0');
            xFrc = (float)Convert.ToDecimal(xFrc.ToString(Temp_s));
            if (xFrc > 22000) xFrc = 22000;

            // Whatever pair was dragged, the value goes into the single main pair in _mainHLpList,
            // chosen by whether this is the H or the L handle.
            if (item.HorL == "H")
            {
                _mainHLpList[Hpindex].Fc = Convert.ToUInt16(xFrc);
            }
            else
            {
                _mainHLpList[Lpindex].Fc = Convert.ToUInt16(xFrc);
            }
            // An unchanged position skips the repaint, the re-anchoring and the HlpMoved event.
            if (item.Rectangle.Location == tempRect.Location) return;
            item.Rectangle = tempRect;
            this.Invalidate(false);
            p.X = tempRect.X + tempRect.Width / 2;
            p.Y = tempRect.Y + tempRect.Width / 2;

            if (this.HlpMoved != null)
            {
                this.HlpMoved(this, e);
            }
        }
        /// <summary>
        /// Peq段数
        /// </summary>
        [DefaultValue(31), Description("Peq段数"), Category("附加属性")]
        public int PeqCount
        {
            get { return _peqCount; }
            set
            {
                // A value above 31 is stored, but it neither rebuilds the handles nor changes
                // ShowNum. Otherwise ShowNum is reset to the new count and all bands are rebuilt
                // with default parameters.
                if (_peqCount == value) return;
                _peqCount = value;
                if (value > 31) return;
                _showNum = _peqCount;
                InitiPeq(_peqCount, _showNum);
                this.Invalidate(false);
            }
        }

        /// <summary>
        /// 曲线条数
        /// </summary>
        [DefaultValue(1), Description("Eq曲线条数，最多10条"), Category("附加属性")]
        public int CurveCount
        {
            get { return _curveCount; }
            set
            {
                // Accepts 1 to 10. The overlay dictionary is recreated with null values, so any
                // curves assigned earlier are dropped, and no repaint is requested.
                if (value < 1 || value > 10) return;
                _curveCount = value;
                _peqList = new Dictionary<int, Peq[]>();
                for (int i = 0; i < _curveCount; i++)
                {
                    _peqList.Add(i, null);
                }
            }
        }
        /// <summary>
        /// 高低通对数
        /// </summary>
        [DefaultValue(1), Description("高低通对数，最多3对"), Category("附加属性")]
        public int HLpCount
        {
            get { return _hLpCount; }
            set
            {
                // Accepts 0 to 3 and resets _hLpList to null entries. InitiHlp then rebuilds the
                // main H/L pair and its parameters at 20 Hz and 22 kHz, whatever the count.
                if (value < 0 || value > 3) return;
                _hLpCount = value;
                _hLpList = new Dictionary<int, Hlp[]>();
                for (int i = 0; i < _hLpCount; i++)
                {
                    _hLpList.Add(i, null);
                }
                InitiHlp();
                this.Invalidate(false);
            }
        }
        /// <summary>
        /// 需要显示的Peq
        /// </summary>
        [DefaultValue(31), Description("显示段数"), Category("附加属性")]
        public int ShowNum
        {

            get { return _showNum; }
            set
            {
                // Clamped to PeqCount. Bands at or beyond it are hidden and are also left out of
                // the FilterY call, which receives _showNum as its band count.
                if (value > _peqCount)
                {
                    _showNum = _peqCount;
                }
                else
                {
                    _showNum = value;
                }
                if (EqItems.Count == 0) return;
                for (int i = 0; i < EqItems.Count; i++)
                {
                    EqItem item = EqItems[i];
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
        [Description("控点是否显示不同的颜色"), Category("附加属性")]
        public bool ItemDiffColor
        {
            get { return _itemDiffColor; }
            set
            {
                if (_itemDiffColor == value) return;
                _itemDiffColor = value;
                if (_eqItems == null) return;

                foreach (EqItem item in _eqItems)
                {
                    // Palette colors cycle by band index. With the 15 default colors, band index
                    // 16 gets 16 % 15 = 1, the second color.
                    int index = item.EqIndex % _peqBtnColorList.Count;
                    item.BackColor = _itemDiffColor ? _peqBtnColorList[index] : _itemColor;
                }
                this.Invalidate(false);
            }
        }
        [Description("右键控点时是否显示锁定菜单"), Category("附加属性")]
        public bool ShowLockMenu
        {
            get { return _showLockMenu; }
            set
            {
                _showLockMenu = value;
            }
        }

        protected override Size DefaultSize
        {
            get
            {
                // Designer default size. It gives a 535x110 table with the default margins, so
                // OffsetX is about 157.8 px per decade.
                return new Size(600, 150);
            }
        }
        /// <summary>
        /// 鼠标点击谁
        /// </summary>
        public Select SelectType
        {
            get { return _selectType; }
            set { _selectType = value; }
        }
        /// <summary>
        /// 每条曲线的颜色
        /// </summary>
        public Dictionary<int, Color> ColorList
        {
            // Keys must match the PeqList keys, because DrawCurveList looks up each overlay's
            // color by the same key.
            get
            {
                return _colorList;
            }
            set
            {
                _colorList = value;
            }
        }
        /// <summary>
        /// 主曲线的Eq参数
        /// </summary>
        public Peq[] MainPeqList
        {
            // Returns the live array. Changes made through it take effect on the next paint but do
            // not move the handles.
            get { return _mainPeqList; }
        }
        /// <summary>
        /// 主曲线的高低通的参数
        /// </summary>
        public Hlp[] MainHLpList
        {
            get { return _mainHLpList; }
        }

        /// <summary>
        /// Each margin setter recomputes the layout and rebuilds every handle, which replaces all
        /// band and high/low-pass values with their defaults.
        /// </summary>
        public float TableLeft
        {
            get { return _tableLeft; }
            set
            {
                _tableLeft = value;
                InlitDrawParameters();
                InitiPeq(_peqCount, _showNum);
                InitiHlp();
                this.Invalidate(false);
            }
        }
        public float TableRight
        {
            get { return _tableRight; }
            set
            {
                _tableRight = value;
                InlitDrawParameters();
                InitiPeq(_peqCount, _showNum);
                InitiHlp();
                this.Invalidate(false);
            }

        }
        public float TableTop
        {
            get { return _tableTop; }
            set
            {
                _tableTop = value;
                InlitDrawParameters();
                InitiPeq(_peqCount, _showNum);
                InitiHlp();
                this.Invalidate(false);
            }
        }
        public float TableBottom
        {
            get { return _tableBottom; }
            set
            {
                _tableBottom = value;
                InlitDrawParameters();
                InitiPeq(_peqCount, _showNum);
                InitiHlp();
                this.Invalidate(false);
            }
        }
        /// <summary>
        /// 实际的Table的Width
        /// </summary>
        public float TableWidth
        {
            get
            {
                // Can be zero or negative on a small control; InlitDrawParameters then rounds it
                // into a zero or negative buffer length.
                return this.Width - _tableLeft - _tableRight;
            }
        }
        /// <summary>
        /// 实际的Table的Height
        /// </summary>
        public float TableHeight
        {
            get
            {
                return this.Height - _tableTop - _tableBottom;
            }
        }
        /// <summary>
        /// 实际的列间距， 1/三倍十倍百倍单位频率的格间距
        /// </summary>
        public float OffsetX
        {
            get
            {
                // The table covers 3.39 decades from 10 Hz, so one decade is TableWidth/3.39 px
                // and a frequency f sits at OffsetX*(log10 f - 1).
                return TableWidth / 3.39f;
            }
        }
        public int DecCount
        {
            get
            {
                return _decCount;
            }
            set
            {
                _decCount = value;
                this.Invalidate(false);
            }
        }
        /// <summary>
        /// 实际的行间距
        /// </summary>
        public float OffsetY
        {
            get
            {
                // Height of one grid row. Tick labels and horizontal lines are placed at multiples
                // of it.
                return TableHeight / _decCount;
            }
        }
        /// <summary>
        /// Eq控点
        /// </summary>
        [Description("Eq控点"), EditorBrowsable(EditorBrowsableState.Always), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public EqItemCollection EqItems
        {
            get
            {
                // Lazy creation means the first access always returns a collection tied to this
                // control, even before InitiPeq has run.
                if (_eqItems == null)
                {
                    _eqItems = new EqItemCollection(this);
                }
                return _eqItems;
            }
        }
        /// <summary>
        /// 高低通控点
        /// </summary>
        [Description("Hlp控点"), EditorBrowsable(EditorBrowsableState.Always), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public HlpItemCollection HlpItems
        {
            get
            {
                if (_hlpItems == null)
                {
                    _hlpItems = new HlpItemCollection(this);
                }
                return _hlpItems;
            }
        }
        /// <summary>
        /// Eq控点 size
        /// </summary>
        [Description("Eq控点 的大小")]
        public Size EqItemSize
        {
            // Only repaints. Existing handles keep their old rectangles until InitiPeq runs again.
            get { return _eqItemSize; }
            set { _eqItemSize = value; this.Invalidate(false); }
        }
        /// <summary>
        /// Hlp控点 size
        /// </summary>
        [Description("Eq控点 的大小")]
        public Size HlpItemSize
        {
            get { return _hlpItemSize; }
            set { _hlpItemSize = value; this.Invalidate(false); }
        }
        /// <summary>
        /// 获取当前选中Eq控点
        /// </summary>
        [Description("当前选中的Eq控点"), Browsable(false)]
        public EqItem CurrEqItem
        {
            get
            {
                // Looked up from _currEqIndex the first time and cached until InitiPeq clears it
                // or a click replaces it.
                if (_currEqItem == null && EqItems.Count != 0)
                {
                    _currEqItem = _eqItems[this._currEqIndex];
                }
                return _currEqItem;
            }
        }
        /// <summary>
        /// 当前选中的Eq控点 的索引
        /// </summary>
        [Description("选中 Eq控点 的索引")]
        public int CurrEqIndex
        {
            get { return _currEqIndex; }
            set
            {
                // Ignored before the handles exist or when the index is too large. Otherwise
                // exactly the handle whose EqIndex matches becomes selected.
                if (_eqItems == null) return;
                if (value >= _eqItems.Count) return;
                _currEqIndex = value;
                _currEqItem = _eqItems[_currEqIndex];
                foreach (EqItem item in this.EqItems)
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
                this.Invalidate(false);
            }
        }
        /// <summary>
        /// 获取当前选中的高低通控点
        /// </summary>
        [Description("当前选中的Eq控点"), Browsable(false)]
        public HlpItem SelectedHlpItem
        {
            get
            {
                // Defaults to the first high/low-pass handle, which is the H handle after
                // InitiHlp.
                if (_selectedHlpItem == null && HlpItems.Count != 0)
                    _selectedHlpItem = HlpItems[0];
                return _selectedHlpItem;
            }
        }
        /// <summary>
        /// 当前选中的高低通控点 的索引
        /// </summary>
        [Description("选中 Hlp控点 的索引")]
        public int SelectedHlpIndex
        {
            get { return _selectedHlpIndex; }
            set
            {
                // Indexes the collection by position and makes that one handle the only selected
                // one.
                if (_hlpItems == null) return;
                if (value >= _hlpItems.Count) return;
                _selectedHlpIndex = value;
                foreach (HlpItem item in _hlpItems)
                {
                    item.IsSelect = false;
                }
                _selectedHlpItem = _hlpItems[_selectedHlpIndex];
                _hlpItems[_selectedHlpIndex].IsSelect = true;
                this.Invalidate(false);
            }
        }
        Select _selectType = Select.Peq;
        #endregion
        #region
        /// <summary>
        /// 初始化绘图参数
        /// </summary>
        public void InlitDrawParameters()
        {
            // Fills _pStepList with the in-decade offsets of 20 to 90 Hz. For example, 20 Hz gives
            // OffsetX*0.301.
            int i = 0;
            for (int num = 20; num < 100; num += 10)
            {
                _pStepList[i] = (float)(OffsetX * (Math.Log10(num) - 1));
                i++;
            }
            // Every per-column buffer gets the rounded table width, so the native calls and the
            // point loops agree on the length.
            _pixl = System.Convert.ToInt32(TableWidth);
            _yOutList = new float[_pixl];
            _yPhaseOutList = new float[_pixl];
            _eqPointList = new Point[_pixl];
            // top is the 0 dB row, found as the share of the tick span above zero. With the
            // defaults it is 20 + 110*18/36 = 75.
            float total = Math.Abs(_maxTickGain - _minTickGain);
            float dis = Math.Abs(_maxTickGain);
            float height = TableHeight * dis / total;
            float top = height + TableTop;

            float maxDis = Math.Abs(_maxGain - _minGain);
            float gainHeight = TableHeight * maxDis / total;

            // The gain span cancels out, so this is TableHeight divided by the tick span; see
            // _ratio and _phaseRatio.
            _ratio = gainHeight / Math.Abs(_maxGain - _minGain);
            _phasePointList = new Point[_pixl];
            _phaseRatio = gainHeight / (360 * maxDis / total);
            // Log10(10)-1 is zero, so the curve's first column sits exactly at TableLeft, the 10
            // Hz position.
            buttonleft = (int)(TableLeft + ((float)(Math.Log10(10)) - 1) * OffsetX);

            float right = TableLeft + OffsetX * 3 + (float)(Math.Log10(22) - 1) * OffsetX;
            RCO_Y = this.Height;
            std_y = (int)(top);
            FillY_out = new float[_pixl];
            FillPoints = new Point[_pixl];
            Start_EndPoints = new Point[_pixl + 2];

            Start_EndPoints[0].X = (int)_tableLeft;
            Start_EndPoints[0].Y = (int)top;
            Start_EndPoints[_pixl + 1].X = (int)right;
            Start_EndPoints[_pixl + 1].Y = (int)top;
        }

        /// <summary>
        /// 初始化Eq
        /// </summary>
        /// <param name="peqCount">共多少段</param>
        /// <param name="shownum">可见段</param>
        public void InitiPeq(int peqCount, int shownum)
        {
            // Handles are spread evenly in log space between 20 Hz and 22 kHz, dividing the span
            // into count+1 gaps. With the defaults, the 31 bands are about 15 px apart and band 1
            // lands near 25 Hz.
            float totalWidth = (TableLeft + OffsetX * 3 + ((float)Math.Log10(22) - 1) * OffsetX) - (TableLeft + (float)(Math.Log10(20) - 1) * OffsetX);
            float perWidth = totalWidth / (peqCount + 1);
            // Sized by the field, not the parameter. Every caller shown passes _peqCount, so the
            // two agree.
            Peq[] temArray = new Peq[_peqCount];
            float maxGG = Math.Abs(_maxTickGain - _minTickGain);
            float topG = Math.Abs(_maxTickGain);
            float height = TableHeight * topG / maxGG;
            // Clears the cache so CurrEqItem looks up again from _currEqIndex among the new
            // handles.
            EqItems.Clear();
            _currEqItem = null;
            for (int i = 0; i < peqCount; i++)
            {
                float x = TableLeft + (float)(Math.Log10(20) - 1) * OffsetX + perWidth * (i + 1) - _eqItemSize.Width / 2f;
                // Every handle starts on the 0 dB row, matching the zero gain assigned below.
                float y = TableTop + height - _eqItemSize.Height / 2f;

                // Converts each handle's starting center back to a frequency with the same decade
                // inversion used while dragging, so position and Fc agree.
                int xHz = (int)((x + _eqItemSize.Width / 2f - TableLeft) / OffsetX);
                float xTemp = x + _eqItemSize.Width / 2f - TableLeft - OffsetX * xHz;
                float xFrc = (float)Math.Pow(10, xTemp / OffsetX + 1);

                switch (xHz)
                {
                    case 0:
                        break;
                    case 1:
                        xFrc *= 10;
                        break;
                    case 2:
                        xFrc *= 100;
                        break;
                    case 3:
                        xFrc *= 1000;
                        break;
                }

                string Temp_s = "0.".PadRight(this.FcPlaces + 2, '0');
                xFrc = (float)Convert.ToDecimal(xFrc.ToString(Temp_s));
                // Default band: type 0, gain 0, Q 1, not bypassed.
                temArray[i].Type = 0;
                temArray[i].Gain = 0;
                temArray[i].Q = 1f;
                temArray[i].Bypass = 0;
                temArray[i].Fc = Convert.ToUInt32(xFrc);
                EqItem item = new EqItem();
                Rectangle rec = new Rectangle((int)(x), (int)(y), _eqItemSize.Width, _eqItemSize.Height);
                item.Rectangle = rec;
                if (_itemDiffColor)
                {
                    int index = i % _peqBtnColorList.Count;
                    item.BackColor = _peqBtnColorList[index];
                }
                else
                {
                    item.BackColor = _itemColor;
                }
                item.EqIndex = i;
                item.Name = i.ToString();
                item.Text = (i + 1).ToString();
                // Bands past the visible count are created but hidden, so raising ShowNum later
                // can reveal them without rebuilding.
                if (item.EqIndex >= shownum)
                    item.Visible = false;
                this.EqItems.Add(item);
            }
            // Replaces the parameter array wholesale, so any values set before this call are lost.
            _mainPeqList = temArray;
        }

        /// <summary>
        /// 初始Hlp
        /// </summary>
        public void InitiHlp()
        {
            float total = Math.Abs(_maxTickGain - _minTickGain);
            float dis = Math.Abs(_maxTickGain);
            float height = TableHeight * dis / total;
            // The getter creates the collection if needed, which makes the later _hlpItems.Add
            // calls work on a non-null field.
            HlpItems.Clear();

            HlpItem HHp = new HlpItem();
            HHp.Name = 0 + "_H";
            HHp.HorL = "H";
            HHp.Text = "H";
            HHp.HlpIndex = 0;

            HlpItem LHp = new HlpItem();
            LHp.Name = 0 + "_L";
            LHp.HorL = "L";
            LHp.Text = "L";
            LHp.HlpIndex = 0;

            // Both handles take the first palette color, so the palette needs at least one entry.
            HHp.BackColor = _peqBtnColorList[0];
            LHp.BackColor = _peqBtnColorList[0];
            //高低通默认位置
            int top = Convert.ToInt32(TableTop + height - _hlpItemSize.Height / 2f);
            // The H handle starts at 20 Hz and the L handle at 22 kHz, both centered on the 0 dB
            // row.
            int lleft = Convert.ToInt32(TableLeft + (float)(Math.Log10(20) - 1) * OffsetX - _hlpItemSize.Width / 2f);
            int rright = Convert.ToInt32(TableLeft + OffsetX * 3 + (float)(Math.Log10(22) - 1) * OffsetX - _hlpItemSize.Width / 2f);

            RectangleF rh = new RectangleF(lleft, top, _hlpItemSize.Width, _hlpItemSize.Height);
            HHp.Rectangle = rh;
            RectangleF rl = new RectangleF(rright, top, _hlpItemSize.Width, _hlpItemSize.Height);
            LHp.Rectangle = rl;
            _hlpItems.Add(HHp);
            _hlpItems.Add(LHp);

            // Default pair: the high-pass has type 0 and Fc 20, the low-pass has type 1 and Fc
            // 22000, and both have Enable and Slope 0.
            Hlp[] temArray = new Hlp[2];
            temArray[Hpindex].Type = 0;
            temArray[Hpindex].Enable = 0;
            temArray[Hpindex].Fc = 20;
            temArray[Hpindex].Slope = 0;
            temArray[Lpindex].Type = 1;
            temArray[Lpindex].Enable = 0;
            temArray[Lpindex].Fc = 22000;
            temArray[Lpindex].Slope = 0;
            _mainHLpList = temArray;
        }
        /// <summary>
        /// 初始化菜单
        /// </summary>
        private void InlitMenu()
        {
            // Menu colors derive from the shared application color. Hover, splitter and border use
            // a shifted shade of it.
            CtextMenu.RadiusStyle = RoundStyle.None;
            CtextMenu.ItemRadiusStyle = RoundStyle.None;
            CtextMenu.ItemAnamorphosis = false;
            Color defaultColor = ControlMess.AppColor;
            CtextMenu.ItemHover = RenderHelper.GetColor(defaultColor, 0, -35, -24, -9);
            CtextMenu.ItemPressed = defaultColor;
            CtextMenu.TitleColor = defaultColor;
            CtextMenu.ItemSplitter = CtextMenu.ItemHover;
            CtextMenu.ItemBorder = CtextMenu.ItemHover;

            #region 锁定增益
            ToolStripMenuItem leftItems = new ToolStripMenuItem();
            leftItems.Text = _textList["LockGain"];
            leftItems.Name = "LockGain";
            // Each entry's Tag holds the LockType it applies, and its Name lets SetLableText find
            // it again.
            leftItems.Tag = LockType.Gain;
            leftItems.TextAlign = ContentAlignment.MiddleCenter;
            leftItems.Click += item_Click;
            CtextMenu.Items.Add(leftItems);
            #endregion
            #region 锁定频率
            ToolStripMenuItem rightItems = new ToolStripMenuItem();
            rightItems.Text = _textList["LockFreq"];
            rightItems.Name = "LockFreq";
            rightItems.Tag = LockType.Fc;
            rightItems.TextAlign = ContentAlignment.MiddleCenter;
            rightItems.Click += item_Click;
            CtextMenu.Items.Add(rightItems);
            #endregion
        }

        /// <summary>
        /// 菜单点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void item_Click(object sender, EventArgs e)
        {
            // Toggles the clicked entry. Checking it applies its lock to the current handle, and
            // unchecking it clears the lock. OnMouseUp refreshes both checkmarks from the handle
            // before the menu is shown again.
            ToolStripMenuItem item = sender as ToolStripMenuItem;
            if (item.Checked)
            {
                item.Checked = false;
                CurrEqItem.LockParameter = LockType.None;
            }
            else
            {
                item.Checked = true;
                CurrEqItem.LockParameter = (LockType)item.Tag;
            }
        }

        /// <summary>
        /// Six vertices at 60-degree steps on the ellipse inscribed in the handle's rectangle. The
        /// fill is painted after the outline, on top of its inner half.
        /// </summary>
        private void DrawRegularPoly(Graphics g, HlpItem item, Color backcolor, Color bordercolor)
        {
            double arg = Math.PI / 3;
            List<PointF> pts = new List<PointF>();
            for (int i = 0; i < 6; i++)
            {
                double angle = arg * i;
                PointF p = new PointF();
                p.X = (float)((item.Rectangle.X + item.Rectangle.Width / 2) + item.Rectangle.Width / 2 * Math.Cos(angle));
                p.Y = (float)((item.Rectangle.Y + item.Rectangle.Height / 2) + item.Rectangle.Height / 2 * Math.Sin(angle));
                pts.Add(p);
            }
            g.DrawPolygon(new Pen(bordercolor, 2f), pts.ToArray());
            System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();
            path.AddLines(pts.ToArray());
            g.FillPath(new SolidBrush(backcolor), path);
        }

        /// <summary>
        /// 绘制曲线
        /// </summary>
        /// <param name="g"></param>
        private void DrawCurveList(Graphics g)
        {
            // In the designer, no curve is drawn and the native library is not called.
            if (this.DesignMode) return;
            try
            {

                // The buffer follows the rounded table size and is recreated on a mismatch.
                // Clearing it to transparent each time keeps the previous frame from showing
                // through.
                if (bmpBuff != null)
                {
                    if (bmpBuff.Width != Convert.ToInt32(TableWidth) ||
                        bmpBuff.Height != Convert.ToInt32(TableHeight))
                    {
                        grpBuff.Dispose();
                        bmpBuff.Dispose();
                        bmpBuff = null;
                    }
                }
                if (bmpBuff == null)
                {
                    bmpBuff = new Bitmap(Convert.ToInt32(TableWidth), Convert.ToInt32(TableHeight));
                    grpBuff = Graphics.FromImage(bmpBuff);
                }
                grpBuff.Clear(Color.Transparent);

                Point startPoint = new Point(0, 0);
                Point endPoint = new Point(this.Width, 0);
                List<Point> fillPointList = new List<Point>();
                Point tempFillPoint = new Point(0, 0);
                Peq[] mainlistPall = new Peq[1];
                mainlistPall[0] = _mainPeqList[_currEqIndex];
                // Without high/low-pass pairs an unused two-entry array is passed with a count of
                // 0, so FilterY ignores it.
                int _HLpCount = 0;
                Hlp[] _hLps = new Hlp[2];
                if (this._hLpCount > 0)
                {
                    _hLps = this.MainHLpList;
                    _HLpCount = 2;
                }

                // Only the first _showNum bands enter the response, so hidden bands have no effect
                // on the curve.
                FilterY(_mainPeqList, _showNum, _hLps, _HLpCount, ref _yOutList[0], _pixl, _minHz, _maxHz);
                if (_showPhase)
                {
                    FilterPhaseY(_mainPeqList, _showNum, _hLps, _HLpCount, ref _yPhaseOutList[0], _pixl, _minHz, _maxHz);
                }
                int top = Convert.ToInt32(_tableTop);
                int bottom = Convert.ToInt32(_tableTop + TableHeight);

                // Converts each column's value to a y position: the baseline minus _ratio times
                // the value, plus 1. With the defaults, a value of 6 gives 75 - 18.4 + 1, about
                // 58. Curve points are clamped one pixel outside the table and fill points exactly
                // to its edge, then both are shifted into bitmap coordinates.
                for (int i = 0; i < _pixl; i++)
                {
                    _eqPointList[i].X = RCO_X + i + buttonleft;
                    _eqPointList[i].Y = Convert.ToInt32(std_y - _ratio * _yOutList[i]) + 1;
                    tempFillPoint = _eqPointList[i];
                    if (_eqPointList[i].Y > bottom)
                    {
                        _eqPointList[i].Y = bottom + 1;
                        tempFillPoint.Y = bottom;
                    }
                    else if (_eqPointList[i].Y < top)
                    {
                        _eqPointList[i].Y = top - 1;
                        tempFillPoint.Y = top;
                    }
                    // Every fill point has already been clamped to the bottom edge or above, so in
                    // practice every column is added.
                    if (tempFillPoint.Y <= bottom)
                    {
                        tempFillPoint.X -= buttonleft;
                        tempFillPoint.Y -= Convert.ToInt32(_tableTop);
                        fillPointList.Add(tempFillPoint);
                    }



                    _eqPointList[i].X -= buttonleft;
                    _eqPointList[i].Y -= Convert.ToInt32(_tableTop);
                    if (_showPhase)
                    {
                        _phasePointList[i].X = RCO_X + i + buttonleft;
                        _phasePointList[i].Y = Convert.ToInt32(std_y - _phaseRatio * _yPhaseOutList[i]) + 1;
                        if (_phasePointList[i].Y > bottom)
                        {
                            _phasePointList[i].Y = bottom + 1;
                        }
                        else if (_phasePointList[i].Y < top)
                        {
                            _phasePointList[i].Y = top - 1;
                        }
                        _phasePointList[i].X -= buttonleft;
                        _phasePointList[i].Y -= Convert.ToInt32(_tableTop);
                    }
                }

                // An empty list only happens with a zero pixel count. In that case the overlays
                // and the bitmap blit are skipped too.
                if (fillPointList.Count == 0) return;

                // Pads the outline with runs of points going down from both ends and along the
                // bottom, so FillPolygon covers the area below the curve.
                startPoint = fillPointList[0];
                endPoint = fillPointList[fillPointList.Count - 1];
                int counTop = bottom - startPoint.Y;
                for (int i = 0; i < counTop; i++)
                {
                    fillPointList.Insert(0, new Point(startPoint.X, startPoint.Y + i));
                }
                int counBottom = bottom - endPoint.Y;
                for (int i = 0; i < counBottom; i++)
                {
                    fillPointList.Add(new Point(endPoint.X, endPoint.Y + i));
                }
                int mCount = endPoint.X - startPoint.X;
                for (int i = 0; i < mCount; i++)
                {
                    fillPointList.Add(new Point(startPoint.X + 1, bottom));
                }
                grpBuff.FillPolygon(fillBrush, fillPointList.ToArray());
                if (_showPhase)
                {
                    grpBuff.DrawLines(phcurve_pen, _phasePointList);
                }
                // Restores the main color because the overlay loop below leaves the pen in the
                // last overlay's color.
                curve_pen.Color = _mainCurveColor;
                grpBuff.DrawLines(curve_pen, _eqPointList);
                // Overlays reuse the magnitude buffers and are drawn over the main curve at alpha
                // 150. Null entries are skipped.
                foreach (int key in _peqList.Keys)
                {
                    if (_peqList[key] == null) continue;
                    mainlistPall[0] = _peqList[key][0];
                    _HLpCount = 0;
                    // When a high/low list exists under the same key, it is used; otherwise the
                    // curve is computed without high/low filters.
                    Hlp[] otherHlps;
                    if (_hLpList.TryGetValue(key, out otherHlps) && otherHlps != null)
                    {
                        _hLps = otherHlps;
                        _HLpCount = 2;
                    }
                    FilterY(_peqList[key], _showNum, _hLps, _HLpCount, ref _yOutList[0], _pixl, _minHz, _maxHz);
                    for (int i = 0; i < _pixl; i++)
                    {
                        _eqPointList[i].X = RCO_X + i + buttonleft;
                        _eqPointList[i].Y = Convert.ToInt32(std_y - _ratio * _yOutList[i]) + 1;
                        if (_eqPointList[i].Y > bottom)
                        {
                            _eqPointList[i].Y = bottom + 1;
                        }
                        else if (_eqPointList[i].Y < top)
                        {
                            _eqPointList[i].Y = top - 1;
                        }
                        _eqPointList[i].X -= buttonleft;
                        _eqPointList[i].Y -= Convert.ToInt32(_tableTop);

                    }
                    // An overlay whose key has no color entry is computed but not drawn.
                    if (_colorList.Count > key)
                    {
                        curve_pen.Color = Color.FromArgb(150, _colorList[key]);
                        grpBuff.DrawLines(curve_pen, _eqPointList);
                    }
                }
                // The offset of one pixel keeps the curve bitmap just inside the table's left
                // border line.
                g.DrawImage(bmpBuff, _tableLeft + 1, _tableTop);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion
        #region Overrides
        /// <summary>
        /// 重绘
        /// </summary>
        /// <param name="e"></param>
        ///         
        protected override void OnPaint(PaintEventArgs e)
        {
            // Drawing order is grid, tick labels, curves, handles, readout, watermark, then the
            // bypass caption, so each layer covers the ones before it.
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;

            // Rough style doubles the horizontal row step, so with 12 rows lines are drawn at rows
            // 2, 4 … 10 instead of 1 to 11.
            int stept = (int)this.FormStyle == 0 ? 1 : 2;
            //绘制横线
            for (int y = stept; y < _decCount; y += stept)
            {
                g.DrawLine(dPen, _tableLeft, _tableTop + OffsetY * y, _tableLeft + TableWidth, _tableTop + OffsetY * y);
            }
            // Bright vertical lines at 100 Hz, 1 kHz and 10 kHz, one decade apart.
            for (int x = 1; x < 4; x++)
            {
                g.DrawLine(bPen, _tableLeft + OffsetX * x, _tableTop, _tableLeft + OffsetX * x, _tableTop + OffsetY * _decCount);
            }
            if (this.FormStyle == EqStyle.Fine)
            {
                for (int i = 0; i < 8; i++)
                {
                    g.DrawLine(dPen, _tableLeft + _pStepList[i], _tableTop, _tableLeft + _pStepList[i], _tableTop + OffsetY * _decCount);
                    g.DrawLine(dPen, (_tableLeft + OffsetX) + _pStepList[i], _tableTop, (_tableLeft + OffsetX) + _pStepList[i], _tableTop + OffsetY * _decCount);
                    g.DrawLine(dPen, _tableLeft + OffsetX * 2 + _pStepList[i], _tableTop, _tableLeft + OffsetX * 2 + _pStepList[i], _tableTop + OffsetY * _decCount);
                }
                // Fine style also marks 22 kHz, at 3.342 decades.
                g.DrawLine(dPen, _tableLeft + OffsetX * 3 + ((float)Math.Log10(22) - 1) * OffsetX, _tableTop, _tableLeft + OffsetX * 3 + ((float)Math.Log10(22) - 1) * OffsetX, _tableTop + OffsetY * _decCount);
            }
            else
            {
                for (int i = 0; i < 4; i++)
                {
                    if (i == 0 || i == 3)
                    {
                        g.DrawLine(dPen, _tableLeft + _pStepList[i], _tableTop, _tableLeft + _pStepList[i], _tableTop + OffsetY * _decCount);
                        g.DrawLine(dPen, (_tableLeft + OffsetX) + _pStepList[i], _tableTop, (_tableLeft + OffsetX) + _pStepList[i], _tableTop + OffsetY * _decCount);
                        g.DrawLine(dPen, _tableLeft + OffsetX * 2 + _pStepList[i], _tableTop, _tableLeft + OffsetX * 2 + _pStepList[i], _tableTop + OffsetY * _decCount);
                    }
                }
            }
            // Minor line at 20 kHz, the first in-decade offset past 10 kHz, drawn in both styles.
            g.DrawLine(dPen, _tableLeft + OffsetX * 3 + _pStepList[0], _tableTop, (_tableLeft + OffsetX * 3 + _pStepList[0]), _tableTop + OffsetY * _decCount);

            //绘制热点边框
            g.DrawLine(bPen, _tableLeft, _tableTop, _tableLeft + TableWidth, _tableTop);
            // Table border in the bright pen. The bottom edge is placed at DecCount rows, which
            // equals TableHeight.
            g.DrawLine(bPen, _tableLeft, _tableTop + OffsetY * _decCount, _tableLeft + TableWidth, _tableTop + OffsetY * _decCount);
            g.DrawLine(bPen, _tableLeft, _tableTop, _tableLeft, _tableTop + OffsetY * _decCount);
            g.DrawLine(bPen, _tableLeft + TableWidth, _tableTop, _tableLeft + TableWidth, _tableTop + OffsetY * _decCount);

            //绘制纵轴刻度数字
            StringFormat format = new StringFormat(StringFormatFlags.FitBlackBox);

            format.Alignment = StringAlignment.Far;
            format.LineAlignment = StringAlignment.Far;
            // Labels run from MaxTickGain downward by SteptGain per row, and zero is written as
            // "0dB". With the defaults the labels are +18, +12, +6, 0dB, -6, -12 and -18, each
            // right-aligned 6 px left of the table.
            for (int i = 0; i <= _decCount; i += _tickStept)
            {
                int gains = _maxTickGain - _steptGain * i;
                string str = gains.ToString();
                if (gains != 0)
                {
                    str = gains > 0 ? "+" + gains : str;
                }
                else
                {
                    str = gains + "dB";
                }
                float height = g.MeasureString(str, m_font).Height;
                RectangleF r = new RectangleF(0, _tableTop + OffsetY * i - height / 2, _tableLeft - 6, height);
                g.DrawString(str, m_font, new SolidBrush(_tickColor), r, format);

            }
            //绘制横轴刻度数字
            g.DrawString("20", m_font, new SolidBrush(_tickColor), new Point((int)(_tableLeft + _pStepList[0]) - 7, (int)(_tableTop + OffsetY * 12) + 3));
            // Frequency labels are placed at row 12, which is the bottom edge only with the
            // default DecCount. Their x offsets roughly center each text on its grid line.
            g.DrawString("50", m_font, new SolidBrush(_tickColor), new Point((int)(_tableLeft + _pStepList[3]) - 7, (int)(_tableTop + OffsetY * 12) + 3));
            g.DrawString("100", m_font, new SolidBrush(_tickColor), new Point((int)(_tableLeft + (OffsetX * 1)) - 9, (int)(_tableTop + OffsetY * 12) + 3));
            g.DrawString("200", m_font, new SolidBrush(_tickColor), new Point((int)(_tableLeft + OffsetX * 1 + _pStepList[0]) - 9, (int)(_tableTop + OffsetY * 12) + 3));
            g.DrawString("500", m_font, new SolidBrush(_tickColor), new Point((int)(_tableLeft + OffsetX * 1 + _pStepList[3]) - 10, (int)(_tableTop + OffsetY * 12) + 3));
            g.DrawString("1k", m_font, new SolidBrush(_tickColor), new Point((int)(_tableLeft + OffsetX * 2) - 7, (int)(_tableTop + OffsetY * 12) + 3));
            g.DrawString("2k", m_font, new SolidBrush(_tickColor), new Point((int)(_tableLeft + OffsetX * 2 + _pStepList[0]) - 7, (int)(_tableTop + OffsetY * 12) + 3));
            g.DrawString("5k", m_font, new SolidBrush(_tickColor), new Point((int)(_tableLeft + OffsetX * 2 + _pStepList[3]) - ((int)g.MeasureString("50k", m_font).Width / 3), (int)(_tableTop + OffsetY * 12) + 3));
            g.DrawString("10k", m_font, new SolidBrush(_tickColor), new Point((int)(_tableLeft + OffsetX * 3) - ((int)g.MeasureString("10k", m_font).Width >> 1), (int)(_tableTop + OffsetY * 12) + 3));
            g.DrawString("20kHz", m_font, new SolidBrush(_tickColor), new Point((int)(_tableLeft + (OffsetX * 3 + _pStepList[0])) - ((int)g.MeasureString("20kHz", m_font).Width >> 1), (int)(_tableTop + OffsetY * 12) + 3));



            //绘制曲线
            DrawCurveList(g);
            //绘制控点
            DrawItems(g, format);
            //绘制Eq参数
            if (_isDrawText)
            { DrawText(g); }
            //绘制自定义文本
            //设置文字排列方式为近边排列
            format.Alignment = StringAlignment.Near;
            // Draws the control's Text as a faint watermark, alpha 50, near the table's top-left.
            SizeF sizef = g.MeasureString(Text, _chnFont);
            RectangleF rf = new RectangleF(_tableLeft + 10, _tableTop + 30, sizef.Width, sizef.Height);
            g.DrawString(Text, _chnFont, new SolidBrush(Color.FromArgb(50, _chnColor)), rf, format);
            format.Dispose();
            //绘制BYPASS文本
            if (_allByPass)
            {
                // The bypass caption is centered horizontally and placed one handle height below
                // the vertical middle.
                g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                SizeF s = g.MeasureString(_textList["Bp"], new Font("Calibri", 42, FontStyle.Bold));
                g.DrawString(_textList["Bp"],
                    new Font("Calibri", 42, FontStyle.Bold), new SolidBrush(Color.White),
                    new PointF(_tableLeft + (TableWidth - s.Width) / 2, TableTop + (TableHeight / 2 + _eqItemSize.Height)));
            }

        }

        /// <summary>
        /// 在控件大小发生改变后会触发
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSizeChanged(EventArgs e)
        {
            // Order matters: the buffers and ratios must be recomputed before the handles are
            // rebuilt from them. Rebuilding resets every band and the high/low-pass pair to
            // defaults.
            base.OnSizeChanged(e);
            InlitDrawParameters();
            InitiPeq(_peqCount, _showNum);
            InitiHlp();
        }

        /// <summary>
        /// 重载事件方法
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            // With the left button held, moving without a captured handle only updates hover
            // states and leaves the current handles untouched, while moving with a captured one
            // drags according to _selectType. With no button pressed, nothing is updated.
            base.OnMouseMove(e);
            if (this.DesignMode) return;
            Point eLocation = e.Location;

            if (e.Button == MouseButtons.Left)
            {
                // 鼠标左键按下移动时
                if (!_isBtnDown)
                {
                    //鼠标左键没有按下时,EqItem悬停的处理
                    foreach (EqItem item in this.EqItems)
                    {
                        if (item == this.CurrEqItem)
                            continue;
                        if (item.Rectangle.Contains(eLocation))
                        {
                            item.MouseState = ControlState.Hover;
                        }
                        else
                        {
                            item.MouseState = ControlState.Normal;
                        }
                    }
                    //高低通悬停的处理
                    foreach (HlpItem item in this._hlpItems)
                    {
                        if (item == this.SelectedHlpItem)
                            continue;
                        if (item.Rectangle.Contains(eLocation))
                        {
                            item.MouseState = ControlState.Hover;
                        }
                        else
                        {
                            item.MouseState = ControlState.Normal;
                        }
                    }
                }
                else
                {
                    // _selectType decides which handle kind the drag moves; OnMouseDown sets it.
                    if (_selectType == Select.Peq)
                    {
                        MoveEqItem(this.CurrEqItem, e);
                    }
                    else
                    {
                        MoveHlpItem(this.SelectedHlpItem, e);
                    }
                }

            }
            else if (e.Button == MouseButtons.Right)
            {
                // The right-button Q drag works only after a right click on a visible handle, and
                // never in Geq mode.
                if (!_isBtnDown) return;
                if (this._eqType == OprateType.Geq) return;
                float qq = _mainPeqList[CurrEqItem.EqIndex].Q;
                // Every 2 px of horizontal movement since the last event changes Q by 0.1, so
                // moving 10 px right adds 0.5. The result is clamped to 0.27–15.
                float tempQ = (e.Location.X - p1.X) / 2 * 0.1f + qq;
                p1.X = e.X;
                if (tempQ > 15)
                {
                    tempQ = 15;
                }
                if (tempQ < 0.27f)
                {
                    tempQ = 0.27f;
                }
                // Formats and parses with the same fixed culture, so the decimal separator matches
                // regardless of the thread's culture. The value is rounded to two places.
                _mainPeqList[CurrEqItem.EqIndex].Q = float.Parse(tempQ.ToString("0.00", new CultureInfo("zh-CN")), new CultureInfo("zh-CN"));

                this.Invalidate(false);
                //触发事件
                if (this.PeqMoved != null)
                {
                    this.PeqMoved(this, e);
                }
            }
        }

        /// <summary>
        /// Clears hover on every handle except the current one when the cursor leaves the control.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            if (this.DesignMode) return;
            foreach (EqItem item in this.EqItems)
            {
                if (item == this.CurrEqItem) continue;
                item.MouseState = ControlState.Normal;
                this.Invalidate(false);
            }
        }

        /// <summary>
        /// A left press first checks whether it hit the already selected EQ handle, or a
        /// high/low-pass handle of the same H/L kind as the selected one, and if so starts a drag
        /// without reselecting. Otherwise it hit-tests all EQ handles and then the high/low-pass
        /// handles to pick a new current handle. A right press picks the EQ handle for a Q drag.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (this.DesignMode) return;
            Point eLocation = e.Location;//鼠标点击的坐标
            bool hasClicked = false;

            if (e.Button == MouseButtons.Left)
            {
                // The scan stops at the first visible EQ handle under the cursor. If that handle
                // is not the current one, isFirstEq stays false and the reselection path below
                // runs.
                bool isFirstEq = false;//是否单击了第一次选中的Eq控点
                bool isFirstHlp = false;//是否是第一次选中的高低通控点
                //首先判断是否是第一次选中的控点单击
                foreach (EqItem item in this.EqItems)
                {
                    if (item.Visible == false)
                    {
                        continue;
                    }
                    if (!item.Rectangle.Contains(eLocation))//如果点击没有包含中，提前退出
                    {
                        continue;
                    }
                    else//包含了
                    {
                        if (_currEqIndex != item.EqIndex)//但是不是选中的一个就退出
                        {
                            break;
                        }
                        else
                        {
                            isFirstEq = true;
                            this._isBtnDown = true;
                            //记录移动前的位置
                            p.X = e.X;
                            p.Y = e.Y;
                            break;
                        }
                    }
                }
                // Matching is by H/L kind only, so with several pairs any handle of the same kind
                // counts as the selected one.
                foreach (HlpItem item in _hlpItems)
                {
                    if (item.Rectangle.Contains(eLocation))
                    {
                        if (SelectedHlpItem.HorL != item.HorL)
                            continue;
                        isFirstHlp = true;
                        this._isBtnDown = true;
                        //记录移动前的位置
                        p.X = e.X;
                        p.Y = e.Y;
                        break;
                    }
                }
                // A press on the current handle keeps the selection and raises EqPressed. Because
                // _isBtnDown is already set, the following moves drag it.
                if (_selectType == Select.Peq && isFirstEq)
                {
                    CurrEqItem.IsSelect = true;
                    this._selectType = Select.Peq;
                    if (this.EqPressed != null)
                    {
                        this.EqPressed(this, e);
                    }
                }
                else if (_selectType == Select.Hp && isFirstHlp || _selectType == Select.Lp && isFirstHlp)
                {

                    _selectedHlpItem.IsSelect = true;
                    if (this.HLpPressed != null)
                    {
                        this.HLpPressed(this, e);
                    }
                }
                else
                {
                    // Every hit visible handle is marked selected and the last one becomes
                    // current; all other handles are deselected and reset to Normal.
                    foreach (EqItem item in this.EqItems)
                    {
                        if (item.Rectangle.Contains(eLocation))
                        {
                            if (item.Visible == false) continue;
                            if (item != CurrEqItem)
                            {
                                _currEqItem = item;
                                _currEqIndex = item.EqIndex;
                                item.MouseState = ControlState.Pressed;
                                Invalidate(false);
                            }
                            else
                            {
                                item.MouseState = ControlState.Pressed;
                                this.Invalidate(false);
                            }
                            item.IsSelect = true;
                            _selectType = Select.Peq;
                            this._isBtnDown = true;
                            //记录移动前的位置
                            p.X = e.X;
                            p.Y = e.Y;
                            hasClicked = true;
                        }
                        else
                        {
                            item.IsSelect = false;
                            item.MouseState = ControlState.Normal;
                            this.Invalidate(false);
                        }
                    }
                    // When an EQ handle was hit, the high/low-pass handles are not examined, so an
                    // EQ handle wins over an overlapping hexagon.
                    if (hasClicked)
                    {
                        if (this.EqPressed != null)
                        {
                            this.EqPressed(this, e);
                        }
                        return;
                    }

                    // Sets _selectType to Hp or Lp from the clicked handle, which later routes
                    // OnMouseMove to MoveHlpItem.
                    foreach (HlpItem item in _hlpItems)
                    {
                        if (item.Rectangle.Contains(eLocation))
                        {
                            if (item != SelectedHlpItem)
                            {
                                _selectedHlpItem = item;
                                _selectedHlpIndex = item.HlpIndex;
                                item.MouseState = ControlState.Pressed;
                                Invalidate(false);
                            }
                            else
                            {
                                item.MouseState = ControlState.Pressed;
                                this.Invalidate(false);
                            }
                            item.IsSelect = true;
                            _selectType = item.HorL == "H" ? Select.Hp : Select.Lp;
                            _isBtnDown = true;
                            //记录移动前的位置
                            p.X = e.X;
                            p.Y = e.Y;
                            hasClicked = true;
                        }
                        else
                        {
                            item.IsSelect = false;
                            item.MouseState = ControlState.Normal;
                            this.Invalidate(false);
                        }
                    }
                    if (hasClicked)
                    {
                        if (this.HLpPressed != null)
                        {
                            this.HLpPressed(this, e);
                        }
                    }
                }
            }
            else if (e.Button == MouseButtons.Right)
            {
                // Does not break, so among overlapping handles the last visible one hit becomes
                // current. A hit on a hidden handle abandons the whole press.
                foreach (EqItem item in this.EqItems)
                {
                    if (item.Rectangle.Contains(eLocation))
                    {
                        if (item.Visible == false) return;
                        _selectType = Select.Peq;
                        _currEqItem = item;
                        _currEqIndex = item.EqIndex;
                        item.MouseState = ControlState.Pressed;
                        this._isBtnDown = true;
                        //记录移动前的位置
                        p1.X = e.X;
                        p1.Y = e.Y;
                        hasClicked = true;
                    }
                }

                if (hasClicked)
                {
                    if (this.EqPressed != null)
                    {
                        this.EqPressed(this, e);
                    }
                }
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (this.DesignMode) return;
            Point eLocation = e.Location;//鼠标点击的坐标
            bool hasClicked = false;
            // Cleared before any branch, so every release ends the drag whichever button was used.
            _isBtnDown = false;
            if (e.Button == MouseButtons.Left)//左键松开
            {
                // Unselected handles under the cursor become Hover. The current handle keeps its
                // selection only if the release is over it.
                foreach (EqItem item in this.EqItems)
                {

                    if (item.Visible == false) continue;
                    if (item != CurrEqItem)
                    {
                        if (item.Rectangle.Contains(eLocation))
                        {
                            item.MouseState = ControlState.Hover;
                            hasClicked = true;
                        }
                        else
                        {
                            item.MouseState = ControlState.Normal;
                        }
                    }
                    else
                    {
                        if (item.Rectangle.Contains(eLocation))
                        {
                            item.IsSelect = true;
                            hasClicked = true;
                        }
                        else
                        {
                            item.IsSelect = false;
                        }
                    }

                }
                // base.OnMouseUp, and with it the MouseUp event, is reached only when the release
                // was not over an EQ handle.
                if (hasClicked)
                {
                    if (this.EqMouseUp != null)
                    {
                        this.EqMouseUp(this, e);
                    }
                }
                else
                {
                    foreach (HlpItem item in _hlpItems)
                    {
                        if (item.Rectangle.Contains(eLocation))
                            hasClicked = true;
                    }
                    if (hasClicked)
                    {
                        if (this.HlpMouseUp != null)
                        {
                            this.HlpMouseUp(this, e);
                        }
                    }
                    base.OnMouseUp(e);
                }
            }
            else if (e.Button == MouseButtons.Right)//右键松开
            {
                // Before showing the lock menu, the checkmarks are synced to the current handle's
                // lock: only the entry whose Tag equals a non-zero lock value is checked.
                if (CurrEqItem.Rectangle.Contains(e.Location))
                {
                    foreach (ToolStripItem item in CtextMenu.Items)
                    {
                        if (item is ToolStripMenuItem)
                        {
                            ToolStripMenuItem file = item as ToolStripMenuItem;
                            if ((LockType)file.Tag == CurrEqItem.LockParameter && (int)CurrEqItem.LockParameter != 0)
                            {
                                file.Checked = true;
                            }
                            else
                            {
                                file.Checked = false;
                            }
                        }
                    }
                    if (_showLockMenu)
                        CtextMenu.Show(this, e.Location);
                }
                else
                {
                    if (_isBtnDown == false)
                        base.OnMouseUp(e);

                }

            }

        }
        #endregion
        #region DLL方法函数

        /// <summary>
        /// 获取高低通对象
        /// </summary>
        /// <param name="HorL"></param>
        /// <returns></returns>
        private HlpItem GetHlpItem(string HorL)
        {
            // Only the first pair, HlpIndex 0, is searched; the first handle with the requested H
            // or L wins.
            if (_hlpItems == null) return null;
            foreach (HlpItem item in _hlpItems)
            {
                if (item.HlpIndex == 0 && item.HorL == HorL)
                    return item;
            }
            return null;
        }
        /// <summary>
        /// 设置控点高低通的频率
        /// </summary>
        /// <param name="HorL"></param>
        /// <param name="fc"></param>
        public void SetHlpFc(string HorL, float fc)
        {
            // Moves the handle so its center is at OffsetX*(log10 fc - 1) from TableLeft; for
            // example, 1 kHz lands 2*OffsetX in. fc must be positive for the logarithm, and
            // Convert.ToUInt16 rounds it and throws above 65535.
            HlpItem item = GetHlpItem(HorL);
            if (item == null) return;
            RectangleF r = item.Rectangle;
            r.X = _tableLeft + (float)(Math.Log10(fc) - 1) * OffsetX - _hlpItemSize.Width / 2f;
            item.Rectangle = r;
            // Any string other than "H" updates the low-pass entry.
            if (HorL == "H")
            {
                _mainHLpList[Hpindex].Fc = Convert.ToUInt16(fc);
            }
            else
            {
                _mainHLpList[Lpindex].Fc = Convert.ToUInt16(fc);
            }
            this.Invalidate(false);
        }
        /// <summary>
        /// 设置高低通的滤波器型式
        /// </summary>
        /// <param name="HorL"></param>
        /// <param name="slope"></param>
        public void SetHlpSlope(string HorL, byte slope)
        {
            // Changes only the slope value; the handle does not move. Any HorL other than "H"
            // selects the low-pass entry.
            if (HorL == "H")
            {
                _mainHLpList[Hpindex].Slope = slope;
            }
            else
            {
                _mainHLpList[Lpindex].Slope = slope;
            }
            this.Invalidate(false);
        }

        /// <summary>
        /// 设置高低通的旁通项
        /// </summary>
        /// <param name="HorL"></param>
        /// <param name="bypass"></param>
        public void SetHlpBypass(string HorL, byte bypass)
        {
            // The bypass argument is stored in the Enable field. Any HorL other than "H" selects
            // the low-pass entry.
            if (HorL == "H")
            {
                _mainHLpList[Hpindex].Enable = bypass;

            }
            else
            {
                _mainHLpList[Lpindex].Enable = bypass;
            }
            this.Invalidate(false);
        }
        /// <summary>
        /// 设置高低通多项指标
        /// </summary>
        /// <param name="HorL"></param>
        /// <param name="fc"></param>
        /// <param name="slope"></param>
        /// <param name="bypass"></param>
        public void SetHlp(string HorL, float fc, byte slope, byte bypass)
        {
            // Same positioning as SetHlpFc, plus slope and bypass in one repaint. Nothing happens
            // if the first pair's handle is missing.
            HlpItem item = GetHlpItem(HorL);
            if (item == null) return;
            RectangleF r = item.Rectangle;
            r.X = _tableLeft + (float)(Math.Log10(fc) - 1) * OffsetX - _hlpItemSize.Width / 2f;
            item.Rectangle = r;
            if (HorL == "H")
            {
                _mainHLpList[Hpindex].Fc = Convert.ToUInt16(fc);
                _mainHLpList[Hpindex].Slope = slope;
                _mainHLpList[Hpindex].Enable = bypass;
            }
            else
            {
                _mainHLpList[Lpindex].Fc = Convert.ToUInt16(fc);
                _mainHLpList[Lpindex].Slope = slope;
                _mainHLpList[Lpindex].Enable = bypass;
            }
            this.Invalidate(false);
        }
        /// <summary>
        /// 设置Eq的增益值
        /// </summary>
        /// <param name="eqIndex"></param>
        /// <param name="gain"></param>
        public void SetEqGain(int eqIndex, float gain)
        {
            // The handle's center is placed at the gain's share of the tick span from the top. For
            // example, 6 dB with the defaults gives 110*12/36 = 36.7 px, so the top is 20 + 36.7 -
            // 8 - 0.5, about 48.2. Unlike dragging, there is no clamp to MinGain/MaxGain.
            EqItem item = _eqItems[eqIndex];
            float maxDb = Math.Abs(_maxTickGain - _minTickGain);
            float yOffset = Math.Abs(_maxTickGain - gain);
            RectangleF r = item.Rectangle;
            r.Y = _tableTop + TableHeight * (yOffset / maxDb) - _eqItemSize.Height / 2f - 0.5f;
            _mainPeqList[eqIndex].Gain = gain;
            item.Rectangle = r;
            this.Invalidate(false);
        }
        /// <summary>
        /// 设置EQ的中心频率
        /// </summary>
        /// <param name="eqIndex"></param>
        /// <param name="fc"></param>
        public void SetEqFc(int eqIndex, float fc)
        {
            // The x position is rounded to whole pixels. Fc goes through Convert.ToUInt16, so it
            // is rounded and must be at most 65535.
            EqItem item = _eqItems[eqIndex];
            RectangleF r = item.Rectangle;
            r.X = Convert.ToInt32(_tableLeft + (float)(Math.Log10(fc) - 1) * OffsetX - _eqItemSize.Width / 2f);
            _mainPeqList[eqIndex].Fc = Convert.ToUInt16(fc);
            item.Rectangle = r;
            this.Invalidate(false);
        }
        /// <summary>
        /// 设置Eq的类型
        /// </summary>
        /// <param name="eqIndex"></param>
        /// <param name="type"></param>
        public void SetEqType(int eqIndex, byte type)
        {
            // Only the stored type changes; the handle stays where it is and the curve changes on
            // the next paint.
            _mainPeqList[eqIndex].Type = type;
            this.Invalidate(false);
        }
        /// <summary>
        /// 设置Eq的Q值
        /// </summary>
        /// <param name="eqIndex"></param>
        /// <param name="Qvalue"></param>
        public void SetEqQ(int eqIndex, float Qvalue)
        {
            // No range check here, unlike the right-button drag, which keeps Q within 0.27–15.
            _mainPeqList[eqIndex].Q = Qvalue;
            this.Invalidate(false);
        }
        /// <summary>
        /// 设置Eq的旁通
        /// </summary>
        /// <param name="eqIndex"></param>
        /// <param name="bypass"></param>
        public void SetEqBypass(int eqIndex, byte bypass)
        {
            _mainPeqList[eqIndex].Bypass = bypass;
            this.Invalidate(false);
        }
        /// <summary>
        /// 设置EQ的其它参数
        /// </summary>
        /// <param name="eqIndex"></param>
        /// <param name="type"></param>
        /// <param name="fc"></param>
        /// <param name="gain"></param>
        /// <param name="Qvalue"></param>
        /// <param name="bypass"></param>
        public void SetEq(int eqIndex, byte type, float fc, float gain, float Qvalue, byte bypass)
        {
            // Combines the gain and frequency placement of SetEqGain and SetEqFc, except that x is
            // not rounded to whole pixels, then stores all five band values.
            EqItem item = _eqItems[eqIndex];
            RectangleF r = item.Rectangle;
            float totalGain = Math.Abs(_maxTickGain - _minTickGain);
            float tempGain = Math.Abs(_maxTickGain - gain);
            r.Y = _tableTop + TableHeight * (tempGain / totalGain) - _eqItemSize.Height / 2f - 0.5f;
            r.X = _tableLeft + (float)(Math.Log10(fc) - 1) * OffsetX - _eqItemSize.Width / 2f;
            _mainPeqList[eqIndex].Gain = gain;
            _mainPeqList[eqIndex].Fc = Convert.ToUInt16(fc);
            _mainPeqList[eqIndex].Type = type;
            _mainPeqList[eqIndex].Q = Qvalue;
            _mainPeqList[eqIndex].Bypass = bypass;
            item.Rectangle = r;
            this.Invalidate(false);
        }
        /// <summary>
        /// 设置Eq多组曲线的参数
        /// </summary>
        /// <param name="index"></param>
        /// <param name="eqIndex"></param>
        /// <param name="type"></param>
        /// <param name="fc"></param>
        /// <param name="gain"></param>
        /// <param name="Qvalue"></param>
        /// <param name="bypass"></param>
        public void SetOtherEq(int index, int eqIndex, byte type, float fc, float gain, float Qvalue, byte bypass)
        {
            // The overlay array for index must already be assigned in PeqList; overlays have no
            // handles, so only the data changes.
            _peqList[index][eqIndex].Gain = gain;
            _peqList[index][eqIndex].Fc = Convert.ToUInt16(fc);
            _peqList[index][eqIndex].Type = type;
            _peqList[index][eqIndex].Q = Qvalue;
            _peqList[index][eqIndex].Bypass = bypass;
            this.Invalidate(false);
        }
        /// <summary>
        /// 设置高低通多组曲线参数
        /// </summary>
        /// <param name="Index"></param>
        /// <param name="HorL"></param>
        /// <param name="fc"></param>
        /// <param name="slope"></param>
        /// <param name="bypass"></param>
        public void SetOtherHlp(int Index, string HorL, float fc, byte slope, byte bypass)
        {
            // The overlay pair for Index must already be a two-entry array in HLpList. Any HorL
            // other than "H" writes the low-pass slot.
            if (HorL == "H")
            {
                _hLpList[Index][Hpindex].Fc = Convert.ToUInt16(fc);
                _hLpList[Index][Hpindex].Slope = slope;
                _hLpList[Index][Hpindex].Enable = bypass;
            }
            else
            {
                _hLpList[Index][Lpindex].Fc = Convert.ToUInt16(fc);
                _hLpList[Index][Lpindex].Slope = slope;
                _hLpList[Index][Lpindex].Enable = bypass;
            }
            this.Invalidate(false);
        }

        /// <summary>
        /// 获取列表文本
        /// </summary>
        /// <returns></returns>
        public string GetLableText()
        {
            // Produces "Key|Text" pairs joined by ';' without a trailing separator, the same
            // format SetLableText accepts.
            string str = "";
            str += "Gain" + "|" + _textList["Gain"] + ";";
            str += "Num" + "|" + _textList["Num"] + ";";
            str += "Freq" + "|" + _textList["Freq"] + ";";
            str += "Q" + "|" + _textList["Q"] + ";";
            str += "Bp" + "|" + _textList["Bp"] + ";";
            str += "LockGain" + "|" + _textList["LockGain"] + ";";
            str += "LockFreq" + "|" + _textList["LockFreq"];
            return str;
        }
        /// <summary>
        /// 设置列表文本
        /// </summary>
        /// <param name="NameAndTexts">eg. Gain|Gain： ;Num|Num： ;Freq|Freq： ;Q|Q： ;Bp|EQ Bypass</param>
        public void SetLableText(string NameAndTexts)
        {
            // Each ';'-separated entry needs at least one '|'. Parts after the second are ignored,
            // unknown keys are added, and the two lock keys also rename their menu entries. An
            // exception stops the loop silently, leaving the entries applied so far in place.
            try
            {
                if (string.IsNullOrEmpty(NameAndTexts)) return;
                string[] strs = NameAndTexts.Split(';');
                foreach (string str in strs)
                {
                    string[] tints = str.Split('|');
                    if (tints.Length < 2)
                    {
                        continue;
                    }
                    _textList[tints[0]] = tints[1];
                    if (tints[0] == "LockGain" || tints[0] == "LockFreq")
                    {
                       CtextMenu.Items[tints[0]].Text = tints[1];
                    }
                }
                this.Invalidate(false);
            }
            catch
            {
            }
        }
        #endregion
        #region
        /// <summary>
        /// 高低通结构体
        /// </summary>
        public struct Hlp
        {
            /// <summary>
            /// The struct is marshalled to filter.dll with C#'s default sequential layout, so field
            /// order and types must stay as they are.
            /// </summary>
            public ushort Fc;		    // Cut off frequency 20 ~ 22K
            public byte Type;			// Type of filter (0:HPF 1:LPF)
            public byte Slope;    	// Type of slope
            public byte Enable;		// 是否旁通
        }
        /// <summary>
        /// Slot positions within every two-entry Hlp array: the high-pass at 0, the low-pass at 1.
        /// </summary>
        int Hpindex = 0;
        int Lpindex = 1;
        /// <summary>
        /// Geq restricts editing to gain; see MoveEqItem and the right-button branch of
        /// OnMouseMove.
        /// </summary>
        public enum OprateType
        {
            Peq,
            Geq
        }
        /// <summary>
        /// Peq结构体参数
        /// </summary>
        public struct Peq
        {
            /// <summary>
            /// Marshalled to filter.dll in this order and with these types, so the fields must not
            /// be reordered or retyped.
            /// </summary>
            public uint Fc;//Center frequency
            public float Gain;//boost or cut
            public float Q;//Q factor  
            public byte Type;
            public byte Bypass;
        }

        /// <summary>
        /// Tells OnMouseMove which handle kind a left drag moves. Hp and Lp both route to
        /// MoveHlpItem.
        /// </summary>
        public enum Select
        {
            Peq,
            Hp,
            Lp
        }
        #endregion
    }

}
