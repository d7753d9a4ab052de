/*
 * Combines a frequency entry box, a slope drop-down, a bypass toggle and a trackbar under a
 * painted title into one user control, and keeps the entry box and the trackbar in step. The entry
 * box holds the frequency in user units, while the trackbar holds it in hundredths, so each path
 * between them multiplies or divides by 100. Child events are routed to this control: each handler
 * records in _changeValue which part changed and then raises ValueChanged, plus a more specific
 * event where one exists. SetControlSize lays the children out from width, title height and
 * visibility flags, and OnPaint draws the border, title and separator line.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using AppWin32;
using AppHelper;

namespace AppControl
{
    public partial class MyHighLowTextBar : UserControl,IText
    {
        /// <summary>
        /// 控件值改变类型
        /// </summary>
        public enum ChangeType
        {
            /// <summary>
            /// 频率值
            /// </summary>
            Fc=0,
            /// <summary>
            /// 坡度值
            /// </summary>
            Type,
            /// <summary>
            /// 旁通值
            /// </summary>
            Bypass
        }

        /// <summary>
        /// 刻度样式
        /// </summary>
        public enum TickMode
        {
            /// <summary>
            /// 标准
            /// </summary>
            Standard = 0,
            /// <summary>
            /// 精确
            /// </summary>
            Precision = 1
        }

        /// <summary>
        /// Byte codes that run parallel to cob_Slope.Items: entry i is the code for the i-th slope
        /// name, so this array needs at least as many entries as there are items.
        /// </summary>
        private byte[] _slopeValues;    //推荐值

        private float _maxValue = 15.0F;        //最大值
        private float _minValue = -40.0F;       //最小值
        /// <summary>
        /// Cached frequency in user units; the trackbar stores the same value times 100, e.g. -40.0
        /// is trackbar position -4000.
        /// </summary>
        private float _fcValue = -40.0F;        //频率值
        private TickStyle _tickStyle = TickStyle.None;    //每一步的刻度类型
        private int _tickFrequency = 5;          //刻度的频率
        private float _smallChange = 1.0F;   //微调
        private int _places = 1;                //小数位
        private string _controlIndex;     //控件身份
        private bool _titleVisible = true;       //标题是否可见
        private int _tickLargeStep = 1;         //大刻度刻度频率
        private Color _textColor = Color.DimGray;      //文本颜色
        private Color _textBackColor = Color.Transparent;   //文本背景颜色
        /// <summary>
        /// Records which part changed last (frequency, slope or bypass) so that ValueChanged
        /// subscribers can read it through ChangeValue.
        /// </summary>
        private ChangeType _changeValue;                    //控件值 改变类型 变量
        private byte _bypassValue = 0;                      //Bypass值
        private bool _showBypassButton = true;              //时候显示旁通按钮

        private TickMode _tickType = TickMode.Standard;       //推荐值样式
        private Color _tickColor = Color.Black;                 //推荐值颜色
        /// <summary>
        /// Index into cob_Slope.Items and _slopeValues for the selected slope.
        /// </summary>
        private byte _slopeId = 0;                              //currentSlopeGroupIndex
        /// <summary>
        /// Gap between the title text and the control row; SetControlSize adds it to the measured
        /// title height.
        /// </summary>
        private int _textAndControlSpace = 18;                  //输入框與箭頭空間
        private RoundStyle _btnRoundStyle = RoundStyle.All;
        private int _btnRadius = 4;
        private Font _textFont = new Font("Arial", 10.5F, FontStyle.Bold);
        private bool _readonly = false;                         //只读
        private int _channelId = 0;                             //通道序号
        private string _channelName="";                           //通道名称
        private int _modAddr = 0;                               //模块地址

        private BorderStyle _borderStyle = BorderStyle.None;    //控件边框
        /// <summary>
        /// Bypass button color used whenever BypassValue is not 1.
        /// </summary>
        private Color _btnColor = ControlMess.AppColor;         //旁通按钮前景色
        private bool _showTracBar = true;                       //指示是否显示TracBar
        private Color _lineColor = Color.FromArgb(150, 150, 150);    //线条颜色
        private bool _activity = false;                            //是否活动控件

        /// <summary>
        /// 旁通(BYPASS)按钮事件
        /// </summary>
        [Description("旁通(BYPASS)按钮事件"), Category("附加属性")]
        public event EventHandler BypassButtonClick = null;
        /// <summary>
        /// 控件的任何一个值改变时触发
        /// </summary>
        [Description("控件的任何一个值改变时触发"), Category("附加属性")]
        public event EventHandler ValueChanged = null;
        /// <summary>
        /// 点击文本框右边的上下按钮时触发
        /// </summary>
        [Description("点击文本框右边的上下按钮时触发"), Category("附加属性")]
        public event EventHandler UpDowClick = null;
        /// <summary>
        /// 类型文本改变时触发
        /// </summary>
        [Description("类型文本改变时触发"), Category("附加属性")]
        public event EventHandler TypeValueChanged = null;

        /// <summary>
        /// Set by the child lost-focus handlers; OnLostFocus forwards a lost-focus notification
        /// only while this is true, and then clears it.
        /// </summary>
        private bool _lostfocus = false;

        /// <summary>
        /// 点击TrackBar上的画片松开鼠标时触发
        /// </summary>
        [Description("点击TrackBar上的画片松开鼠标时触发"), Category("附加属性")]
        public event MouseEventHandler BarMouseUp = null;
        /// <summary>
        /// 在TrackBar的滑片上滑动鼠标时触发
        /// </summary>
        [Description("在TrackBar的滑片上滑动鼠标时触发"), Category("附加属性")]
        public event MouseEventHandler BarMouseMove = null;

        public MyHighLowTextBar()
        {
            // Must come first, because the child controls that the following lines subscribe to
            // and size are created inside InitializeComponent.
            InitializeComponent();

            tBar.Scroll += new EventHandler(tBar_Scroll);
            tBar.MouseUp += new MouseEventHandler(tBar_MouseUp);
            tBar.MouseMove += new MouseEventHandler(tBar_MouseMove);
            tBar.MouseWheel += new MouseEventHandler(tBar_MouseWheel);
            upDowTxt.ValueChanged += new EventHandler(upDowTxt_ValueChanged);
            upDowTxt.UpDownClick += new EventHandler(upDowTxt_Click);
            upDowTxt.KeyPress += new KeyPressEventHandler(upDowTxt_KeyPress);
            upDowTxt.LostFocus += new EventHandler(upDowTxt_LostFocus);
            btn_Bypass.Click += new EventHandler(btn_Bypass_Click);
            cob_Slope.SelectIdChanged += new EventHandler(cob_Slope_SelectIdChanged);
            cob_Slope.LostFocus += new EventHandler(cob_Slope_LostFocus);
            tBar.BackColor = base.BackColor;
            // Lays out the children for the designer size before anything is painted.
            this.SetControlSize();
            // Shows the first slope name; this needs Items to be non-empty, which holds for the
            // six names the designer sets.
            cob_Slope.Text = cob_Slope.Items[0];
            this.ByPassColor = Color.Red;
            // Shows whole numbers in the entry box regardless of the designer's setting.
            upDowTxt.Places = 0;
            // Refresh is overridden below to also set the bypass button text for the current
            // language.
            Refresh();
        }

        /// <summary>
        /// 文本
        /// </summary>
        [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Category("附加属性"), Description("文本")]
        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                // The title height depends on the text, so the layout is redone and the control
                // repainted.
                base.Text = value;
                this.SetControlSize();
                this.Invalidate();
            }
        }
        /// <summary>
        /// 刻度样式
        /// </summary>
        [DefaultValue(typeof(TickMode)), Description("刻度样式"), Category("附加属性")]
        public TickMode TickType
        {
            get { return _tickType; }
            set { _tickType = value; this.Invalidate(); }
        }
        /// <summary>
        /// 文本背景颜色
        /// </summary>
        [DefaultValue(typeof(Color)), Description("文本背景颜色"), Category("附加属性")]
        public Color TextBackColor
        {
            get { return _textBackColor; }
            set { _textBackColor = value; this.Invalidate(); }
        }
        /// <summary>
        /// 文本颜色
        /// </summary>
        [DefaultValue(typeof(Color)), Description("文本颜色"), Category("附加属性")]
        public Color TextColor
        {
            get { return _textColor; }
            set { _textColor = value; this.Invalidate(); }
        }
        /// <summary>
        /// 标题字体
        /// </summary>
        [DefaultValue(typeof(Font)), Description("标题字体"), Category("附加属性")]
        public Font TextFont
        {
            get { return _textFont; }
            set { _textFont = value; this.Invalidate(); }
        }
        /// <summary>
        /// 单位
        /// </summary>
        [DefaultValue(""), Description("单位"), Category("附加属性")]
        public string Unit
        {
            get { return upDowTxt.Unit; }
            set { upDowTxt.Unit = value; }
        }
        /// <summary>
        /// 只读
        /// </summary>
        [DefaultValue(false), Description("只读"),Category("附加属性")]
        public bool ReadOnly
        {
            get { return _readonly; }
            set
            {
                _readonly = value;
                this.upDowTxt.ReadOnly = _readonly;
                // Read-only locks both ways of changing the frequency: typing in the box and
                // dragging the trackbar.
                this.tBar.Enabled = !_readonly;
            }
        }
        /// <summary>
        /// 频率最大值
        /// </summary>
        [Description("频率最大值"), Category("附加属性")]
        public float MaxValue
        {
            get { return _maxValue; }
            set
            {
                _maxValue = value;
                // Trackbar limits are in hundredths: a maximum of 15.0 becomes 1500.
                this.tBar.Maximum = Convert.ToInt32(_maxValue * 100.0F);
                this.upDowTxt.MaxValue = _maxValue;
                // Pulls the current frequency down if it now lies above the new maximum, going
                // through FcValue so that both children are updated.
                if (FcValue > _maxValue)
                {
                    FcValue = _maxValue;
                }
                this.Invalidate();
            }
        }
        /// <summary>
        /// 频率最小值
        /// </summary>
        [Description("频率最小值"), Category("附加属性")]
        public float MinValue
        {
            get { return _minValue; }
            set
            {
                _minValue = value;
                // Same hundredths scaling as MaxValue: a minimum of -40.0 becomes -4000.
                this.tBar.Minimum = Convert.ToInt32(_minValue * 100.0F);
                this.upDowTxt.MinValue = _minValue;
                // Raises the current frequency to the new minimum if it now lies below it.
                if (FcValue < _minValue)
                {
                    FcValue = _minValue;
                }
                this.Invalidate();
            }
        }
        /// <summary>
        /// 频率值
        /// </summary>
        [Description("频率值"), Category("附加属性")]
        public float FcValue
        {
            get { return _fcValue; }
            set
            {
                // Writes the cache first, then both views, so the box and the bar show the same
                // value; e.g. 12.5 puts 12.5 in the box and 1250 on the bar.
                _fcValue = value;
                this.upDowTxt.Value = _fcValue;
                this.tBar.Value = Convert.ToInt32(_fcValue * 100.0F);
            }
        }
        /// <summary>
        /// 坡度值
        /// </summary>
        [Description("坡度值"), Category("附加属性")]
        public byte SlopeValue
        {
            get
            {
                // Without a code table there is nothing to map to, so 0 is returned.
                if (_slopeValues == null) 
                    return 0;
                // Looks up the displayed slope name in Items and falls back to index 0 when the
                // text is not one of them; e.g. "Bessel 24dB" gives index 4 and returns
                // _slopeValues[4].
                int index = Array.IndexOf<string>(this.cob_Slope.Items, this.cob_Slope.Text);
                if (index < 0) index = 0;
                return _slopeValues[index];
            }
            set
            {
                if (_slopeValues == null)
                    return;
                // Reverse lookup: finds the first position of the code in _slopeValues, so with
                // duplicate codes the earliest name wins, and an unknown code selects item 0.
                int index = Array.IndexOf<byte>(_slopeValues, value);
                if (index < 0) index = 0;
                _slopeId = (byte)index;
                cob_Slope.Text = cob_Slope.Items[index];
            }
        }

        /// <summary>
        /// 坡度Id
        /// </summary>
        [Description("坡度Id"), Category("附加属性")]
        public byte SlopeId
        {
            get
            {
                if (_slopeValues == null)
                    return 0;
                // Derives the id from the displayed text rather than trusting the cached _slopeId,
                // and refreshes the cache with it.
                int index = Array.IndexOf<string>(this.cob_Slope.Items, this.cob_Slope.Text);
                _slopeId = (byte)index;
                return _slopeId;
            }
            set
            {
                if (_slopeValues == null)
                    return;
                // Ids past the end of the code table are ignored and leave the selection
                // unchanged.
                if (_slopeValues.Length <= value)
                    return;
                _slopeId = value;
                cob_Slope.Text = cob_Slope.Items[(int)_slopeId];
            }
        }

        /// <summary>
        /// 坡度值列表
        /// </summary>
        [Description("坡度值列表"), Category("附加属性")]
        public byte[] SlopeValues
        {
            get { return _slopeValues; }
            set { _slopeValues = value; }
        }

        /// <summary>
        /// 指示在TrackBar哪些位置显示刻度
        /// </summary>
        [Description("指示在TrackBar哪些位置显示刻度"), Category("附加属性")]
        public TickStyle TickStyle
        {
            get { return _tickStyle; }
            set
            {
                _tickStyle = value;
                this.Invalidate();
            }
        }
        /// <summary>
        /// 指示在TrackBar刻度线间的位置数
        /// </summary>
        [Description("指示在TrackBar刻度线间的位置数"), Category("附加属性")]
        public int TickFrequency
        {
            get { return _tickFrequency; }
            set
            {
                _tickFrequency = value;
                // Bar steps are in hundredths, so a frequency of 5 means a LargeChange of 500;
                // TickLargeStep writes the same property, so whichever of the two is set last
                // wins.
                this.tBar.LargeChange = Convert.ToInt32(_tickFrequency * 100);
                this.Invalidate();
            }
        }
        /// <summary>
        /// 指示滑块为响应键盘输入（箭头键）而移动的位置数
        /// </summary>
        [Description("滑块为响应键盘输入（箭头键）而移动的位置数"), Category("附加属性")]
        public float SmallChange
        {
            get { return _smallChange; }
            set
            {
                _smallChange = value;
                // The trackbar step is scaled to hundredths (0.5 becomes 50), while the entry box
                // takes the step in user units.
                this.tBar.SmallChange = Convert.ToInt32(_smallChange * 100.0F);
                this.upDowTxt.Increment = _smallChange;
            }
        }
        /// <summary>
        /// 指定显示的小数位
        /// </summary>
        [DefaultValue(0), Description("指定显示的小数位"), Category("附加属性")]
        public virtual int Places
        {
            get { return _places; }
            set
            {
                // Negative values are rejected with a message box and the previous setting is
                // kept.
                if (value < 0) { MessageBox.Show("小数位显示不能小于0！", "错误", MessageBoxButtons.OK, MessageBoxIcon.Hand); }
                else
                {
                    _places = value;
                    this.upDowTxt.Places = this._places;
                }
            }
        }
        /// <summary>
        /// 指示是否隐藏标题
        /// </summary>
        [DefaultValue(true), Description("指示是否隐藏标题"), Category("附加属性")]
        public bool TitleVisible
        {
            get { return _titleVisible; }
            set
            {
                _titleVisible = value;
                // Hiding or showing the title moves the control row, so the layout is redone.
                this.SetControlSize();
                this.Invalidate();
            }
        }
        /// <summary>
        /// 表示该控件的身份标识
        /// </summary>
        [Description("表示该控件的身份标识"), Category("附加属性")]
        public string ControlIndex
        {
            get { return _controlIndex; }
            set { _controlIndex = value; }
        }
        /// <summary>
        /// 通道号
        /// </summary>
        [Description("通道序号"), Category("附加属性")]
        public int ChannelId
        {
            get { return _channelId; }
            set { _channelId = value; }
        }
        /// <summary>
        /// 通道名称
        /// </summary>
        [Description("通道名称"), Category("附加属性")]
        public string ChannelName
        {
            get { return _channelName; }
            set { _channelName = value; }
        }
        /// <summary>
        /// 模块地址
        /// </summary>
        [Description("模块地址"), Category("附加属性")]
        public int ModAddr
        {
            get { return _modAddr; }
            set { _modAddr = value; }
        }
        /// <summary>
        /// 控件中的边框样式
        /// </summary>
        [Description("控件中的边框样式"), Category("附加属性")]
        public BorderStyle BorderStyle
        {
            get { return _borderStyle; }
            set { _borderStyle = value; this.Invalidate(); }
        }
        /// <summary>
        /// 设置控件背景颜色
        /// </summary>
        public new Color BackColor
        {
            get { return base.BackColor; }
            // Hides the base property so that the trackbar background follows this control's
            // color; a set made through a Control-typed reference skips this line.
            set { base.BackColor = value;  tBar.BackColor = base.BackColor; }
        }
        /// <summary>
        /// 控件中的TrackBar
        /// </summary>
        [Description("控件中的TrackBar"), Category("附加属性")]
        public MyTrackBar TkBar { get { return this.tBar; } }
        /// <summary>
        /// 控件中的MyUpDownText
        /// </summary>
        [Description("控件中的MyUpDownText"), Category("附加属性")]
        public MyUpDownText UpDownText { get { return this.upDowTxt; } }
        /// <summary>
        /// 指示是否显示文本的上下微调按钮
        /// </summary>
        [Description("是否显示文本的上下微调按钮"), Category("附加属性")]
        public bool ShowUpDown
        {
            get { return this.upDowTxt.ShowUpDown; }
            set { this.upDowTxt.ShowUpDown = value; }
        }
        /// <summary>
        /// 显示最小值时用来替换原文本的字符串
        /// </summary>
        [DefaultValue(""), Description("显示最小值时用来替换原文本的字符串"), Category("附加属性")]
        public string MinValueText
        {
            get { return this.upDowTxt.MinValueText; }
            set { this.upDowTxt.MinValueText = value; }
        }
        /// <summary>
        /// 刻度最大格步进值
        /// </summary>
        [DefaultValue(100), Description("刻度最大格步进值"), Category("附加属性")]
        public int TickLargeStep
        {
            get { return _tickLargeStep; }
            set
            {
                _tickLargeStep = value;
                // LargeChange is in hundredths: a step of 1 becomes 100.
                this.tBar.LargeChange = _tickLargeStep * 100;
                this.Invalidate();
            }
        }
        /// <summary>
        /// 是否显示旁通(BYPASS)按钮
        /// </summary>
        [DefaultValue(true), Description("是否显示旁通(BYPASS)按钮"), Category("附加属性")]
        public bool ShowBypassButton
        {
            get { return _showBypassButton; }
            set
            {
                _showBypassButton = value;
                this.btn_Bypass.Visible = _showBypassButton;
                // The entry box and the slope box widen when the button is hidden, so the layout
                // is redone.
                this.SetControlSize();
                this.Invalidate();
            }
        }
        /// <summary>
        /// 指示当前是否旁通模式
        /// </summary>
        [DefaultValue(typeof(byte)), Description("指示当前是否旁通模式"), Category("附加属性")]
        public byte BypassValue
        {
            get { return _bypassValue; }
            set
            {
                // Only the value 1 shows the bypass color; any other value shows ButtonColor. The
                // raw value is stored either way.
                if (value == 1)
                {
                    this.btn_Bypass.BaseColor = ByPassColor;
                }
                else { this.btn_Bypass.BaseColor = this._btnColor; }
                _bypassValue = value;
            }
        }
        /// <summary>
        /// 旁通按钮宽度
        /// </summary>
        [Description("旁通按钮宽度"), Category("附加属性")]
        public int BtnWidth
        {
            get { return btn_Bypass.Width; }
            // The two boxes share the width left over by the button, so they are re-measured.
            set { btn_Bypass.Width = value; this.SetControlSize(); }
        }
        /// <summary>
        /// 频段类型
        /// </summary>
        [Description("频段类型"), Category("附加属性")]
        public string[] SlopeItems
        {
            get { return this.cob_Slope.Items; }
            set { this.cob_Slope.Items = value;}
        }
        /// <summary>
        /// 旁通按钮背景色
        /// </summary>
        [DefaultValue(typeof(Color)), Description("旁通按钮背景色"),Category("附加属性")]
        public Color ButtonColor { get { return _btnColor; } set { _btnColor = value; this.btn_Bypass.BaseColor = _btnColor; } }
        /// <summary>
        /// 指示是否显示TracBar
        /// </summary>
        [DefaultValue(true), Description("指示是否显示TracBar"), Category("附加属性")]
        public bool ShowTracBar
        {
            get { return _showTracBar; }
            set
            {
                _showTracBar = value;
                this.tBar.Visible = _showTracBar;
                // The control height includes the trackbar only when it is shown, so the layout is
                // redone.
                SetControlSize();
            }
        }
        /// <summary>
        /// 指示最后一次改变的是哪个值
        /// </summary>
        [DefaultValue(typeof(ChangeType)), Description("指示最后一次改变的是哪个值"), Category("附加属性")]
        public ChangeType ChangeValue
        {
            get { return _changeValue; }
            set { _changeValue = value; }
        }
        /// <summary>
        /// 指示拉杆控件按钮是否显示图片样式
        /// </summary>
        [Description("指示拉杆控件按钮是否显示图片样式"), Category("附加属性")]
        public bool ButtonImage
        {
            get { return tBar.ButtonImage; }
            set { tBar.ButtonImage = value; }
        }
        /// <summary>
        /// 线条颜色
        /// </summary>
        [DefaultValue(typeof(Color)), Description("线条颜色"), Category("附加属性")]
        public Color LineColor
        {
            get { return _lineColor; }
            set { _lineColor = value; this.Invalidate(); }
        }

        /// <summary>
        /// 按钮的字体颜色
        /// </summary>
        [DefaultValue(typeof(Color)), Description("按钮的字体颜色"), Category("附加属性")]
        public Color ButtonFontColor
        {
            get { return this.btn_Bypass.ForeColor; }
            set { this.btn_Bypass.ForeColor = value; }
        }

        /// <summary>
        /// 按钮的字体样式
        /// </summary>
        [DefaultValue(typeof(Color)), Description("按钮的字体"), Category("附加属性")]
        public Font ButtonFont
        {
            get { return this.btn_Bypass.Font; }
            set { this.btn_Bypass.Font=value; }
        }

        /// <summary>
        /// 是否显示按钮边框
        /// </summary>
        [Description("指示拉杆控件按钮是否显示图片样式"), Category("附加属性")]
        public bool ShowBtnBorder
        {
            get { return this.btn_Bypass.ShowBorder; }
            set { this.btn_Bypass.ShowBorder=value; }
        }
        /// <summary>
        /// 标题与空间间隔高度
        /// </summary>
        [DefaultValue(typeof(int)), Description("标题与空间间隔高度"), Category("附加属性")]
        public int TextAndControlSpace
        {
            get { return _textAndControlSpace; }
            // Takes effect at the next layout, as this setter does not call SetControlSize itself.
            set { _textAndControlSpace = value; }
        }
        /// <summary>
        /// 指示控件是否当前的活动控件
        /// </summary>
        [DefaultValue(false), Description("指示控件是否当前的活动控件"), Category("附加属性")]
        public bool Activity
        {
            get { return _activity; }
            set
            {
                _activity = value;
                if (value)
                {
                    // Highlights the active control by tinting the panel behind the children with
                    // the application color.
                    pnl_Control.BackColor = ControlMess.AppColor;
                }
                else
                {
                    // Restores the panel to the control's own background.
                    pnl_Control.BackColor = this.BackColor;
                }
                this.Invalidate();
            }
        }
        /// <summary>
        /// 圆角路径样式
        /// </summary>
        [DefaultValue(typeof(RoundStyle), "1"), Description("圆角路径样式"), Category("附加属性")]
        public RoundStyle BtnRoundStyle
        {
            get { return this._btnRoundStyle; }
            set
            {
                // Skips the child update and repaint when nothing changed.
                if (this._btnRoundStyle == value)
                {
                    return;
                }
                this._btnRoundStyle = value;
                this.btn_Bypass.RoundStyle = value;
                this.Invalidate();
            }
        }
        /// <summary>
        /// 圆弧大小
        /// </summary>
        [DefaultValue(4), Description("圆弧大小"), Category("附加属性")]
        public int BtnRadius
        {
            get { return this._btnRadius; }
            set
            {
                if (this._btnRadius == value)
                {
                    return;
                }
                // Radii below 1 are stored as 1, so a requested 0 ends up as 1 on both this
                // control and the button.
                this._btnRadius = value < 1 ? 1 : value;
                this.btn_Bypass.Radius = value < 1 ? 1 : value;
                this.Invalidate();
            }
        }
        /// <summary>
        /// 旁通时显示的颜色
        /// </summary>
        [Description("旁通时显示的颜色"), Category("附加属性")]
        public Color ByPassColor { get; set; }
        /// <summary>
        /// 获取定制文本的数据
        /// </summary>
        /// <returns></returns>
        public string GetLableText()
        {
            // Yields "name|text" for the bypass button, e.g. "btn_Bypass|Bypass"; SetLableText
            // reads the same format.
            string data = "";
            data += btn_Bypass.Name + "|" + btn_Bypass.Text;
            return data;
        }

        /// <summary>
        /// 根据名称绑定文本
        /// </summary>
        /// <param name="NameAndTexts"></param>
        public void SetLableText(string NameAndTexts)
        {
            try
            {
                // Null or empty input leaves every label as it is.
                if (string.IsNullOrEmpty(NameAndTexts))
                    return;
                // Input is a ';'-separated list of "name|text" pairs, so several buttons can be
                // relabeled in one call.
                string[] nameAndTexts = NameAndTexts.Split(';');

                foreach (string s in nameAndTexts)
                {
                    // Entries without a '|' are skipped; anything after the second field is
                    // ignored.
                    string[] values = s.Split('|');  //name|text
                    if (values.Length < 2)
                    {
                        continue;
                    }
                    // Searches nested children too, because the buttons sit inside pnl_Control and
                    // not directly on this control.
                    Control[] controls = this.Controls.Find(values[0], true);
                    if (controls.Length == 0)
                    {
                        continue;
                    }
                    // Only buttons are relabeled; a name that matches some other control type is
                    // skipped.
                    MyBaseButton button = controls[0] as MyBaseButton;
                    if (button == null)
                    {
                        continue;
                    }
                    button.Text = values[1];
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 设置控件大小
        /// </summary>
        private void SetControlSize()
        {
            // Measures the title with the same font that OnPaint uses, so the control row starts
            // just below the drawn text.
            Graphics MControl = this.CreateGraphics();
            SizeF sizef = MControl.MeasureString(this.Text, this._textFont);
            // Top of the control row: title height plus the configured gap.
            int y = (int)sizef.Height + TextAndControlSpace;
            int sp = 3;
            if (this._showBypassButton)
            {
                // The two boxes split the width left after both margins, the gaps and the button;
                // e.g. width 260 with a 59-pixel button gives (260 - 10 - 6 - 59 - 4) / 2 = 90
                // each.
                this.upDowTxt.Width = (Width - x_txtstar * 2 - sp * 2 - btn_Bypass.Width-4) / 2; 
            }
            else
            {
                // Without the button the two boxes share almost the full width: (260 - 10 - 3) / 2
                // = 123.
                this.upDowTxt.Width = (Width - x_txtstar * 2 - sp) / 2;
            }
            this.cob_Slope.Width = upDowTxt.Width;
            // Keeps the drop-down list as wide as the box it opens from.
            this.cob_Slope.ItemWidth = cob_Slope.Width;
            this.tBar.Width = this.Width;
            if (_titleVisible)
            {
                // These positions are relative to pnl_Control, which itself starts at the left
                // margin below the title.
                this.pnl_Control.Location = new Point(x_txtstar, y);
                this.upDowTxt.Location = new Point(x_txtstar, upDowTxt.Location.Y);
                this.cob_Slope.Location = new Point(upDowTxt.Right + sp, cob_Slope.Location.Y);
                this.btn_Bypass.Location = new Point(cob_Slope.Right + sp+2, btn_Bypass.Location.Y);
                if (_showTracBar)
                {
                    // Overlaps the trackbar three pixels with the bottom of the entry box.
                    this.tBar.Location = new Point(0, upDowTxt.Bottom - 3);
                    this.pnl_Control.Height = upDowTxt.Height + tBar.Height + 6;
                    // Setting Height raises OnSizeChanged, which calls this method again; the
                    // second pass computes the same height, so no further resize follows.
                    this.Height = y + upDowTxt.Height + tBar.Height - 10;
                }
                else
                {
                    pnl_Control.Height = upDowTxt.Height + 6;
                    this.Height = y + upDowTxt.Height + 10;
                }
            }
            else
            {
                // Without a title the panel starts at the top edge and the same row layout
                // follows.
                this.pnl_Control.Location = new Point(x_txtstar, 0);
                this.upDowTxt.Location = new Point(x_txtstar, upDowTxt.Location.Y);
                this.cob_Slope.Location = new Point(upDowTxt.Right + sp, cob_Slope.Location.Y);
                this.btn_Bypass.Location = new Point(cob_Slope.Right + sp+2, btn_Bypass.Location.Y);
                if (_showTracBar)
                {
                    this.tBar.Location = new Point(0, upDowTxt.Bottom - 3);
                    this.pnl_Control.Height = upDowTxt.Height + tBar.Height + 6;
                    this.Height = upDowTxt.Height + tBar.Height - 10;
                }
                else
                {
                    pnl_Control.Height = upDowTxt.Height + 6;
                    this.Height = upDowTxt.Height + 10;
                }
            }
        }

        /// <summary>
        /// Left margin in pixels used by layout and painting; the width formulas subtract it twice,
        /// once for each side.
        /// </summary>
        int x_txtstar = 5;
        /// <summary>
        /// 当大小改变时发生
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // Every resize, including the ones this method causes by setting Height, recomputes
            // the child layout.
            this.SetControlSize();
        }

        /// <summary>
        /// 旁通按钮单击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_Bypass_Click(object sender, EventArgs e)
        {
            // Records the change before toggling, so that handlers of both events below see
            // ChangeType.Bypass.
            _changeValue = ChangeType.Bypass;
            // Toggles: 1 becomes 0, and any other value becomes 1; going through BypassValue also
            // recolors the button.
            if (BypassValue == 1)
            {
                BypassValue = 0;
            }
            else
                this.BypassValue = 1;
            // The specific event is raised before the general ValueChanged.
            if (BypassButtonClick != null)
            {
                BypassButtonClick(this, e);
            }
            if (ValueChanged != null)
            {
                ValueChanged(this, e);
            }
        }
        /// <summary>
        /// 拉动滑轮时触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tBar_Scroll(object sender, EventArgs e)
        {
            // Converts the bar position from hundredths, e.g. 1250 gives 12.5.
            _fcValue = tBar.Value / 100.0F;
            // Keeps the box's previous value so that ValueChanged is raised only when the shown
            // frequency actually changes.
            float ysValue = upDowTxt.Value;
            upDowTxt.Value = _fcValue;
            _changeValue = ChangeType.Fc;
            if (ysValue != _fcValue)
            {
                if (ValueChanged != null)
                {
                    ValueChanged(this, e);
                }
            }
        }
        /// <summary>
        /// 点击文本框右边的上下按钮时触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void upDowTxt_Click(object sender, EventArgs e)
        {
            // Only records the change and forwards the click; the value update itself arrives
            // through upDowTxt_ValueChanged.
            _changeValue = ChangeType.Fc;
            if (UpDowClick != null) UpDowClick(this, e);
        }
        /// <summary>
        /// 文本框值改变时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void upDowTxt_ValueChanged(object sender, EventArgs e)
        {
            _changeValue = ChangeType.Fc;
            // The box is the source of the value here; the bar is moved to match it below.
            _fcValue = upDowTxt.Value;
            // Moves the bar and raises ValueChanged only when the box value differs from
            // tBar.Value / 100.
            if (_fcValue != tBar.Value / 100)
            {
                tBar.Value = Convert.ToInt32(_fcValue * 100.0F);
                if (ValueChanged != null)
                {
                    ValueChanged(this, e);
                }
            }
        }
        /// <summary>
        /// 类型值改变时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cob_Slope_SelectIdChanged(object sender, EventArgs e)
        {
            // Slope changes raise TypeValueChanged first and then the general ValueChanged.
            _changeValue = ChangeType.Type;
            if (TypeValueChanged != null)
            {
                TypeValueChanged(this, e);
            }
            if (ValueChanged != null)
            {
                ValueChanged(this, e);
            }
        }

        /// <summary>
        /// upDowText 里敲键盘
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void upDowTxt_KeyPress(object sender, KeyPressEventArgs e)
        {
            _changeValue = ChangeType.Fc;
            // Re-raises the keystroke on this control with the same event args object, so handlers
            // outside see keys typed into the box.
            OnKeyPress(e);
        }

        /// <summary>
        /// upDowText失去焦点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void upDowTxt_LostFocus(object sender, EventArgs e)
        {
            _changeValue = ChangeType.Fc;
            _lostfocus = true;
            // Calls the base implementation directly, so the event is raised without going through
            // the flag check in the override below.
            base.OnLostFocus(e);
        }

        /// <summary>
        /// cob_Slope失去焦点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void cob_Slope_LostFocus(object sender, EventArgs e)
        {
            _changeValue = ChangeType.Type;
            _lostfocus = true;
            // Same as for the entry box, but records a slope change.
            base.OnLostFocus(e);
        }

        /// <summary>
        ///失去焦点
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLostFocus(EventArgs e)
        {
            // The control's own lost-focus notification is dropped unless a child handler has set
            // the flag since the last forward.
            if (!this._lostfocus)
                return;
            base.OnLostFocus(e);
            // Clears the flag so that the next forward needs another child lost-focus.
            _lostfocus = false;
        }

        /// <summary>
        /// TrackBar鼠标抬起
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void tBar_MouseUp(object sender, MouseEventArgs e)
        {
            if (BarMouseUp != null) BarMouseUp(this, e);
        }

        /// <summary>
        /// TrackBar鼠标移动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void tBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (BarMouseMove != null) BarMouseMove(this, e);
        }

        /// <summary>
        /// 滚动鼠标
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tBar_MouseWheel(object sender, MouseEventArgs e)
        {
            int ysm = tBar.Value;
            // Only the sign of Delta is used, so each wheel notch moves one SmallChange step
            // whatever its size.
            if (e.Delta > 0)
            {
                // Clamps at the maximum: at 1450 with a step of 100 and a maximum of 1500 the bar
                // stops at 1500 and not at 1550.
                ysm += tBar.SmallChange;
                if (ysm > tBar.Maximum)
                {
                    ysm = tBar.Maximum;
                }
            }
            else
            {
                // Steps down and clamps at the minimum in the same way.
                ysm -= tBar.SmallChange;
                if (ysm < tBar.Minimum)
                {
                    ysm = tBar.Minimum;
                }
            }
            tBar.Value = ysm; 
        }


        /// <summary>
        /// 当窗体重绘时发生
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle Rec = ClientRectangle;
            Graphics ctGrap = e.Graphics;
            if(BorderStyle== BorderStyle.Fixed3D)
            {
                // Fixed3D draws a sunken border and FixedSingle a flat one; None draws no border.
                ControlPaint.DrawBorder3D(e.Graphics, Rec, Border3DStyle.SunkenOuter);
            }else  if(BorderStyle== BorderStyle.FixedSingle)
            {
                ControlPaint.DrawBorder3D(e.Graphics, Rec, Border3DStyle.Flat);
            }
            if (this.BackgroundImage != null)
            {
                Image srcIm = this.BackgroundImage;
                // Cuts the part of this control's background image that lies under the trackbar
                // and gives it to the trackbar, so the bar seems to sit on the same picture.
                Bitmap trbitm = ImageUtil.GetPart(srcIm, 0, 0, tBar.Width, tBar.Height, tBar.Location.X, tBar.Location.Y);
                Image oldIm = tBar.BackgroundImage;
                tBar.BackgroundImage = trbitm;
                // Disposes the previously cut image, but never the source image or the bitmap that
                // was just assigned.
                if (oldIm != null && oldIm != trbitm && oldIm != srcIm) oldIm.Dispose();
            }
            else {
                // With no background image, the trackbar has no background image either.
                tBar.BackgroundImage = null;
            }
            if (_titleVisible)
            {
                float tWidth = ctGrap.MeasureString(this.Text, _textFont).Width;
                float tHeight = ctGrap.MeasureString(this.Text, _textFont).Height;
                StringFormat sf = new StringFormat(StringFormatFlags.FitBlackBox);
                sf.Alignment = StringAlignment.Center;
                sf.LineAlignment = StringAlignment.Center;
                // Clears a box 5 pixels wider on each side and 10 pixels taller than the text,
                // using TextBackColor or, when that is transparent, the control's back color.
                if (this._textBackColor != Color.Transparent)
                    ctGrap.FillRectangle(new SolidBrush(this._textBackColor), (Width - tWidth) / 2.0F - 5, 0.0F, tWidth + 10, tHeight + 10);
                else
                    ctGrap.FillRectangle(new SolidBrush(this.BackColor), (Width - tWidth) / 2.0F - 5, 0.0F, tWidth + 10, tHeight + 10);
                // The text is centered horizontally and drawn 5 pixels from the top.
                ctGrap.DrawString(this.Text, this._textFont, new SolidBrush(this._textColor), new RectangleF((Width - tWidth) / 2.0F, 5.0F, tWidth, tHeight), sf);
                Rec.X = x_txtstar;
                Rec.Y = (int)(10 + tHeight);
                Rec.Height = 3;
                Rec.Width = Width - x_txtstar * 2;
                // Lightens the line color by 35, 50 and 50 on red, green and blue; the default
                // (150, 150, 150) gives (185, 200, 200).
                Color emptyColor = GetColor(_lineColor, 0, 35, 50, 50);
                // Separator line across the full width, 3 pixels above the top of the control
                // panel.
                e.Graphics.DrawLine(new Pen(_lineColor, 1), 0, pnl_Control.Location.Y - 3, Width, pnl_Control.Location.Y - 3);
                e.Graphics.DrawLine(new Pen(emptyColor, 1), 1, this.Height / 2 + 1, 1, (this.Height / 2) + 1);
                sf.Dispose();
            }
        }
        /// <summary>
        /// 判断是否整除
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        private bool Mod(int a, int b)
        {
            // True when a divides exactly by b, e.g. (10, 5); with b = 0 IEEERemainder returns
            // NaN, so the result is false.
            if (Math.IEEERemainder((double)a, (double)b) == 0)
                return true;
            return false;
        }

        public override void Refresh()
        {
            base.Refresh();
            // Sets the bypass label for the current application language: Chinese text when the
            // language is Chinese, "Bypass" otherwise.
            this.btn_Bypass.Text = LanguageHelper.AppLanguage == LanguageHelper.Language.Chinese ? "旁通" : "Bypass";
        }

        internal static Color GetColor(Color colorBase, int a, int r, int g, int b)
        {
            // Adds each offset to the matching channel of the base color and clamps the result to
            // 0..255; e.g. red 230 plus 35 gives 255, and red 20 plus -30 gives 0.
            int sa = colorBase.A;
            int sr = colorBase.R;
            int sg = colorBase.G;
            int sb = colorBase.B;
            if (a + sa > 255)
                a = 255;
            else
                a = Math.Max(0, a + sa);
            if (r + sr > 255)
                r = 255;
            else
                r = Math.Max(0, r + sr);
            if (g + sg > 255)
                g = 255;
            else
                g = Math.Max(0, g + sg);
            if (b + sb > 255)
                b = 255;
            else
                b = Math.Max(0, b + sb);
            return Color.FromArgb(a, r, g, b);
        }

        private void pnl_Control_Click(object sender, EventArgs e)
        {
            // Forwards a click on the panel as a click on this control.
            OnClick(e);            
        }

        private void btn_Bypass_Click_1(object sender, EventArgs e)
        {
            // The designer wires this to the bypass button, the slope box and the entry box, so a
            // click on any of them also raises this control's Click event.
            OnClick(e);
        }
    }
}
