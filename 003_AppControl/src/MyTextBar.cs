/*
 * Builds a vertical audio channel strip on a PictureBox: a fader (tBar), a numeric text box
 * (upDowTxt), a level meter, a painted tick scale (pTick), mute and phase toggle buttons, an EQ
 * thumbnail and two labels. The float Value is the main state. The fader holds it as an integer
 * scaled by 100, and the text box holds it as a float. Fader scroll, mouse wheel, arrow and page
 * keys and text box edits all write back into _value and raise ValueChanged. Each visibility flag
 * calls SetControlSize, which moves the remaining parts and stretches the fader, scale and meter
 * into the freed space.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Globalization;
using AppHelper;
using AppResource;

namespace AppControl
{
    /// <summary>
    /// IText is served by GetLableText and SetLableText, which save and restore the captions of the
    /// mute, phase and name controls as one string.
    /// </summary>
    public class MyTextBar : PictureBox, IText
    {
        #region 变量
        /// <summary>
        /// The child controls are created in InitializeComponent, so the constructor and every
        /// property setter need it to have run first.
        /// </summary>
        MyUpDownText upDowTxt;
        MyImageButton btn_Mute;
        MyImageButton btn_Phase;
        MyNewTrackBar tBar;
        MyImageButton btn_ChannelText;
        MyLable lbl_Text;
        MyLevel level;
        PictureBox pTick;
        PictureBox pEq;
        MyEqIcon EqIcon;
        PictureBox pBox_Lock;
        /// <summary>
        /// Baseline geometry for the full layout (EQ, mute and phase all visible), matching the
        /// designer positions: fader at y 222, 296 high; meter 274 high at y 233 = 222 + 11; mute
        /// at 130; phase at 176. SetControlSize derives every other layout from these.
        /// </summary>
        int tBarHeight = 296;
        int levelHeight = 274;
        int tBarTop = 222;
        int levelOffsetTop = 11;
        int btnMuteTop = 130;
        int btnPhaseTop = 176;


        /// <summary>
        /// Authoritative value in display units; the fader stores the same value in hundredths,
        /// e.g. -12.5 becomes tBar.Value -1250.
        /// </summary>
        private float _value = 0.0f;        //滑块的滑动值
        /// <summary>
        /// The default range of 6 to -60 matches the designer fader range of 600 to -6000
        /// hundredths.
        /// </summary>
        private float _maxValue = 6.0f;   //最大值
        private float _minValue = -60.0f;   //最小值
        private TickStyle _tickStyle = TickStyle.Both;   //指示在TrackBar哪些位置显示刻度 
        /// <summary>
        /// Kept in display units; the setter stores it in the fader as hundredths, and the tick
        /// scale is painted from the fader's copy.
        /// </summary>
        private int _tickFrequency = 5;    //指示在TrackBar刻度线间的位置数
        private float _smallChange = 1f;    //滑块为响应键盘输入（箭头键）而移动的位置数
        private int _places = 1;     //小数位数 
        private bool _titleVisible = true;  //指示是否隐藏标题
        /// <summary>
        /// Kept in display units; the setter writes it to tBar.LargeChange multiplied by 100.
        /// </summary>
        private int _tickLargeStep = 1;  //刻度最大格步进值
        /// <summary>
        /// Byte flags where 0x01 means on; the MuteValue and PhaseValue setters treat any other
        /// value as off.
        /// </summary>
        private byte _muteValue = 0x00;  //指示当前是否静音模式
        private byte _phaseValue = 0x00;  //指示当前是否反相模式
        private bool _showMuteButton = true;  //指示是否显示静音(Mute)按钮
        private bool _showInvertButton = true;  //指示是否显示反相(Invert)按钮
        private bool _showEqIco = true;//指示是否显示EQ视屏
        private bool _showUpDowText = false;//指示是否显示文本框
        private bool _showLevel = true;//指示是否显示电平条
        private Color _tickColor=Color.Black;        //标尺字体颜色
        private Color _buttonfontColor=Color.White;  //按钮字体颜色
        private Image _backImage = null;             //背景图片字段
        /// <summary>
        /// Number that the Link setter puts into the lock image resource name; 0 clears the image.
        /// </summary>
        private int _link = 0x00;       //连接状态  0-未连接  1-单通道连接  2-双通道连接
        private Image _selectedImage = null;         //被选中时的背景图
        private Image _normalImage = null;           //为被选中时的背景图
        private bool _selected = false;              //是否被选中
        private bool _readonly = false;    //只读
        private string _channelName = "";  //通道名称
        private BorderStyle _borderStyle = BorderStyle.None;   //控件线样式
        /// <summary>
        /// Extra pixel gap that SetControlSize adds or removes when it stretches the fader into the
        /// space of hidden buttons.
        /// </summary>
        private int offsety= 5;
        private System.ComponentModel.IContainer components = null;
        #endregion
        /// <summary>
        /// Mute按钮事件
        /// </summary>
        [Description("Mute按钮事件"), Category("附加属性")]
        public event EventHandler MuteButtonClick = null;
        /// <summary>
        /// 反相按钮事件
        /// </summary>
        [Description("反相按钮事件"), Category("附加属性")]
        public event EventHandler PhaseButtonClick = null;
        /// <summary>
        /// 控件的Value值改变时触发。
        /// </summary>
        [Description("控件的Value值改变时触发"), Category("附加属性")]
        public event EventHandler ValueChanged = null;
        /// <summary>
        /// 点击文本框右边的上下按钮时触发
        /// </summary>
        [Description("点击文本框右边的上下按钮时触发"), Category("附加属性")]
        public event EventHandler UpDowClick = null;  

        #region 属性

        /// <summary>
        /// 背景图片
        /// </summary>
        [Description("背景图片"), Category("附加属性"), DefaultValue(typeof(Image))]
        public Image BackImage
        {
            get
            {
                return _backImage;
            }
            set
            {
                // The original image is kept, and a copy scaled to the current size becomes the
                // displayed image; OnSizeChanged does not rescale it.
                _backImage = value;
                if (_backImage == null)
                {
                    base.Image = null;
                }
                else
                {
                    // The scaled bitmap is sized from Width and Height at the moment of the call,
                    // so the result depends on the size at that time.
                    Bitmap b = new Bitmap(_backImage, base.Width, base.Height);
                    base.Image = b;
                }
            }
        }

        /// <summary>
        /// 被选中时的背景图
        /// </summary>
        public Image SelectedImage
        {
            get
            {
                return _selectedImage;
            }
            set
            {
                _selectedImage = value;
                // SelectedImage, NormalImage, Selected and BackImage all write base.Image, so
                // whichever setter ran last decides what is shown.
                base.Image = _selected == true ? _selectedImage : _normalImage;
            }
        }
        /// <summary>
        /// 未被选中时的背景图
        /// </summary>

        public Image NormalImage
        {
            get
            {
                return _normalImage;
            }
            set
            {
                _normalImage = value;
                base.Image = _selected == true ? _selectedImage : _normalImage;
            }
        }
        /// <summary>
        /// 是否被选中
        /// </summary>
        public bool Selected
        {
            get
            {
                return _selected;
            }
            set
            {
                _selected = value;
                // Toggling selection replaces base.Image with the selected or normal image and
                // drops any bitmap that BackImage put there.
                base.Image = _selected == true ? _selectedImage : _normalImage;
            }
        }
        /// <summary>
        /// 是否显示EQ视屏
        /// </summary>
        [Description("是否显示EQ视屏"), Category("附加属性"), DefaultValue(typeof(Color))]
        public bool ShowEqIco
        {
            get
            {
                return _showEqIco;
            }
            set
            {
                // The early return skips a relayout when the flag does not change.
                if (_showEqIco == value) return;
                _showEqIco = value;
                pEq.Visible = _showEqIco;
                SetControlSize();
            }
        }
        /// <summary>
        /// EQ段数
        /// </summary>
        [Description("EQ段数"), Category("附加属性")]
        public int PeqCount
        {
            get
            {
                return EqIcon.PeqCount;
            }
            set
            {
                // The EQ thumbnail is rebuilt with the count it reports after the assignment.
                EqIcon.PeqCount = value;
                EqIcon.InitiPeq(EqIcon.PeqCount);
            }
        }

        /// <summary>
        /// 按钮字体颜色
        /// </summary>
        [Description("按钮字体颜色"), Category("附加属性"), DefaultValue(typeof(Color))]
        public Color FontColor
        {
            get
            {
                return _buttonfontColor;
            }
            set
            {
                if (_buttonfontColor == value) return;
                _buttonfontColor = value;
                // The mute button takes the new colour only while unmuted, because MuteValue gives
                // it a pink text colour when muted. The phase button takes it only while
                // _phaseValue is 1, the state in which PhaseValue uses _buttonfontColor.
                if (_muteValue == 0)
                {
                    btn_Mute.FontColor = _buttonfontColor;
                }
                if (_phaseValue == 1)
                {
                    btn_Phase.FontColor = _buttonfontColor;
                }
            }
        }

        /// <summary>
        /// 单位
        /// </summary>
        [Description("单位"), Category("附加属性"), DefaultValue("")]
        public string Unit
        {
            get
            {
                return upDowTxt.Unit;
            }
            set
            {
                upDowTxt.Unit = value;
            }
        }

        /// <summary>
        /// 只读
        /// </summary>
        [Description("只读"), Category("附加属性"), DefaultValue(false)]
        public bool ReadOnly
        {
            get
            {
                return _readonly;
            }
            set
            {
                // Read-only disables the fader and both buttons and makes the text box read-only;
                // ProcessCmdKey also checks _readonly before it changes the value by keyboard.
                _readonly = value;
                upDowTxt.ReadOnly = _readonly;
                tBar.Enabled = !_readonly;
                btn_Mute.Enabled = !_readonly;
                btn_Phase.Enabled = !_readonly;
            }
        }

        /// <summary>
        /// 最大值
        /// </summary>
        [Description("最大值"), Category("附加属性")]
        public float MaxValue
        {
            get
            {
                return _maxValue;
            }
            set
            {
                // The fader bound is stored in hundredths, with Convert.ToInt32 rounding to the
                // nearest integer, e.g. 6 becomes 600. The current Value is then clamped down, and
                // the scale is repainted because its labels come from tBar.Maximum.
                _maxValue = value;
                tBar.Maximum = Convert.ToInt32(_maxValue * 100);
                upDowTxt.MaxValue = _maxValue;
                level.MaxValue = _maxValue;
                if (Value > _maxValue)
                {
                    Value = _maxValue;
                }
                pTick.Invalidate();
            }
        }

        /// <summary>
        /// 最小值
        /// </summary>
        [Description("最小值"), Category("附加属性")]
        public float MinValue
        {
            get
            {
                return _minValue;
            }
            set
            {
                // Mirrors MaxValue for the lower bound, e.g. -60 becomes tBar.Minimum -6000, and
                // the current Value is clamped up.
                _minValue = value;
                tBar.Minimum = Convert.ToInt32(_minValue * 100);
                upDowTxt.MinValue = _minValue;
                level.MinValue = _minValue;
                if (Value < _minValue)
                {
                    Value = _minValue;
                }
                pTick.Invalidate();
            }
        }
        /// <summary>
        /// 电平最大值
        /// </summary>
        [Description("电平最大值"), Category("附加属性")]
        public float LevelMaxValue
        {
            // Writes only the meter's range, while MaxValue also writes level.MaxValue; to give
            // the meter a different range, set this after MaxValue.
            get { return level.MaxValue; }
            set
            {
                level.MaxValue = value;
            }
        }
        /// <summary>
        /// 电平最小值
        /// </summary>
        [Description("电平最小值"), Category("附加属性")]
        public float LevelMinValue
        {
            get { return level.MinValue; }
            set
            {
                level.MinValue = value;
            }
        }
        /// <summary>
        /// 电平值
        /// </summary>
        [Description("电平值"), Category("附加属性")]
        public float LevelValue
        {
            get { return level.Value; }
            set
            {
                level.Value = value;
            }
        }
        /// <summary>
        /// 控件滑块的值
        /// </summary>
        [Description("控件滑块的值"), Category("附加属性")]
        public float Value
        {
            get
            {
                return _value;
            }
            set
            {
                // Pushes the value to the text box and to the fader in hundredths. This setter
                // does no range check and raises no event itself, so callers clamp first and raise
                // ValueChanged as needed.
                _value = value;
                upDowTxt.Value = _value;
                tBar.Value = Convert.ToInt32(_value * 100);
            }
        }

        /// <summary>
        /// 指示在TrackBar哪些位置显示刻度
        /// </summary>
        [Description("指示在TrackBar哪些位置显示刻度"), Category("附加属性")]
        public TickStyle TickStyle
        {
            get
            {
                return _tickStyle;
            }
            set
            {
                // The scale picture is repainted so it follows the new style.
                _tickStyle = value;
                tBar.TickStyle = _tickStyle;
                pTick.Invalidate();
            }
        }

        /// <summary>
        /// 指示在TrackBar刻度线间的位置数
        /// </summary>
        [Description("指示在TrackBar刻度线间的位置数"), Category("附加属性")]
        public int TickFrequency
        {
            get
            {
                return _tickFrequency;
            }
            set
            {
                _tickFrequency = value;
                // The fader stores the spacing in hundredths, e.g. 5 becomes 500. pTick_Paint
                // reads tBar.TickFrequency, so until this setter runs the scale uses the designer
                // value of 600.
                tBar.TickFrequency = Convert.ToInt32(_tickFrequency * 100);
                pTick.Invalidate();
            }
        }

        /// <summary>
        /// 滑块为响应键盘输入（箭头键）而移动的位置数
        /// </summary>
        [Description("滑块为响应键盘输入（箭头键）而移动的位置数"), Category("附加属性")]
        public float SmallChange
        {
            get
            {
                return _smallChange;
            }
            set
            {
                // The fader step is stored in hundredths (1 becomes 100) and is used by the mouse
                // wheel handler; the text box increment and ProcessCmdKey use the value in display
                // units.
                _smallChange = value;
                tBar.SmallChange = Convert.ToInt32(_smallChange * 100);
                upDowTxt.Increment = _smallChange;
            }
        }

        /// <summary>
        /// 指定显示的小数位
        /// </summary>
        [Description("指定显示的小数位"), Category("附加属性"), DefaultValue(0)]
        public virtual int Places
        {
            get
            {
                return _places;
            }
            set
            {
                // A negative value is rejected with an error box, and the previous number of
                // places stays in effect.
                if (value < 0)
                {
                    MessageBox.Show("小数位显示不能小于0！", "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                // _places also builds the rounding format in tBar_Scroll, tBar_MouseWheel and
                // ProcessCmdKey, so it affects every value the fader or keyboard produces.
                _places = value;
                upDowTxt.Places = _places;
            }
        }

        /// <summary>
        /// 指示是否隐藏标题
        /// </summary>
        [Description("指示是否隐藏标题"), Category("附加属性"), DefaultValue(true)]
        public bool TitleVisible
        {
            get
            {
                return _titleVisible;
            }
            set
            {
                _titleVisible = value;
                // Both the car channel label and the channel name button are shown or hidden
                // together.
                lbl_Text.Visible = value;
                btn_ChannelText.Visible = value;
            }
        }
        /// <summary>
        /// 通道名称
        /// </summary>
        [Description("通道名称"), Category("附加属性")]
        public string ChannelName
        {
            get
            {
                return _channelName;
            }
            set
            {
                // The value is only stored; nothing else in this class reads it.
                _channelName = value;
            }
        }
        /// <summary>
        /// 控件中的边框样式。
        /// </summary>
        [Description("控件中的边框样式"), Category("附加属性")]
        public BorderStyle BorderStyle
        {
            get
            {
                return _borderStyle;
            }
            set
            {
                // OnPaint draws the border from this field, so a repaint is requested here.
                _borderStyle = value;
                this.Invalidate();
            }
        }
        /// <summary>
        /// 控件中的TrackBar。
        /// </summary>
        [Description("控件中的TrackBar"), Category("附加属性")]
        public MyNewTrackBar TkBar
        {
            get
            {
                // Gives direct access to the inner fader; changes made through it do not update
                // _value or the text box.
                return tBar;
            }
        }

        /// <summary>
        /// 控件中的MyUpDownText。
        /// </summary>
        [Description("控件中的MyUpDownText"), Category("附加属性")]
        public MyUpDownText UpDownText
        {
            get
            {
                return upDowTxt;
            }
        }

        /// <summary>
        /// 是否显示文本的上下微调按钮
        /// </summary>
        [Description("是否显示文本的上下微调按钮"), Category("附加属性")]
        public bool ShowUpDown
        {
            get
            {
                return upDowTxt.ShowUpDown;
            }
            set
            {
                upDowTxt.ShowUpDown = value;
            }
        }

        /// <summary>
        /// 显示最小值时用来替换原文本的字符串
        /// </summary>
        [Description("显示最小值时用来替换原文本的字符串"), Category("附加属性"), DefaultValue("")]
        public string MinValueText
        {
            get
            {
                return upDowTxt.MinValueText;
            }
            set
            {
                upDowTxt.MinValueText = value;
            }
        }

        /// <summary>
        /// 刻度最大格步进值
        /// </summary>
        [Description("刻度最大格步进值"), Category("附加属性"), DefaultValue(100)]
        public int TickLargeStep
        {
            get
            {
                return _tickLargeStep;
            }
            set
            {
                _tickLargeStep = value;
                // The large step is stored in the fader as hundredths, e.g. 1 becomes 100.
                tBar.LargeChange = _tickLargeStep * 100;
                pTick.Invalidate();
            }
        }

        /// <summary>
        /// 是否显示静音(Mute)按钮
        /// </summary>
        [Description("是否显示静音(Mute)按钮"), Category("附加属性"), DefaultValue(true)]
        public bool ShowMuteButton
        {
            get
            {
                return _showMuteButton;
            }
            set
            {
                // Unlike ShowLevel, this setter has no early return and lays the strip out again
                // on every assignment.
                _showMuteButton = value;
                btn_Mute.Visible = _showMuteButton;
                SetControlSize();
            }
        }
        /// <summary>
        /// 是否显示电平条
        /// </summary>
        [Description("是否显示静音(Mute)按钮"), Category("附加属性"), DefaultValue(true)]
        public bool ShowLevel
        {
            get
            {
                return _showLevel;
            }
            set
            {
                // The scale and the meter are hidden together; SetControlSize then centres the
                // fader alone.
                if (_showLevel == value) return;
                _showLevel = value;
                pTick.Visible = _showLevel;
                level.Visible = _showLevel;
                SetControlSize();
            }
        }

        /// <summary>
        /// 是否显示反相(Invert)按钮
        /// </summary>
        [Description("是否显示反相(Invert)按钮"), Category("附加属性"), DefaultValue(true)]
        public bool ShowInvertButton
        {
            get
            {
                return _showInvertButton;
            }
            set
            {
                _showInvertButton = value;
                btn_Phase.Visible = _showInvertButton;
                SetControlSize();
            }
        }

        /// <summary>
        /// 是否显示文本框
        /// </summary>
        [Description("是否显示文本框"), Category("附加属性"), DefaultValue(false)]
        public bool ShowUpDowText
        {
            get
            {
                return _showUpDowText;
            }
            set
            {
                if (_showUpDowText == value) return;
                _showUpDowText = value;
                upDowTxt.Visible = _showUpDowText;
                SetControlSize();
            }
        }

        /// <summary>
        /// 指示当前是否静音模式
        /// </summary>
        [Description("指示当前是否静音模式"), Category("附加属性"), DefaultValue(typeof(byte))]
        public byte MuteValue
        {
            get
            {
                return _muteValue;
            }
            set
            {
                // Only 0x01 gives the muted look (alternate images, pink text); any other value
                // restores the normal images and the configured font colour. The raw value is
                // stored either way.
                if (value == 0x01)//打开静音
                {
                    btn_Mute.NormalImage = AssemblyHelper.GetImage("Brunette.MyTextBar.disenblenormal.png");
                    btn_Mute.HoverImage = AssemblyHelper.GetImage("Brunette.MyTextBar.disenblehover.png");
                    btn_Mute.FontColor = Color.FromArgb(254, 169, 169);
                }
                else           //关闭静音
                {
                    btn_Mute.NormalImage = AssemblyHelper.GetImage("Brunette.MyTextBar.normal.png");
                    btn_Mute.HoverImage = AssemblyHelper.GetImage("Brunette.MyTextBar.hover.png");
                    btn_Mute.FontColor = _buttonfontColor;
                }
                _muteValue = value;
            }
        }
        /// <summary>
        /// 指示当前是否反相模式
        /// </summary>
        [Description("指示当前是否反相模式"), Category("附加属性"), DefaultValue(typeof(byte))]
        public byte PhaseValue
        {
            get
            {
                return _phaseValue;
            }
            set
            {
                // Reversed image mapping compared with mute: 0x01 shows the normal images, other
                // values show the alternate images and pink text.
                if (value == 0x01)//打开反相
                {
                    btn_Phase.NormalImage = AssemblyHelper.GetImage("Brunette.MyTextBar.normal.png");
                    btn_Phase.HoverImage = AssemblyHelper.GetImage("Brunette.MyTextBar.hover.png");
                    btn_Phase.FontColor = _buttonfontColor;
                    // Any old suffix is removed before the new one is added. "180°" is removed
                    // first because it contains "0°"; removing "0°" first would turn "180°" into
                    // "18". For example, "0°" becomes "" and then "180°" in the other branch.
                    btn_Phase.Text = btn_Phase.Text.Replace("180°", "").Replace("0°", "") + "0°";
                }
                else           //关闭反相
                {
                    btn_Phase.NormalImage = AssemblyHelper.GetImage("Brunette.MyTextBar.disenblenormal.png");
                    btn_Phase.HoverImage = AssemblyHelper.GetImage("Brunette.MyTextBar.disenblehover.png");
                    btn_Phase.FontColor = Color.FromArgb(254, 169, 169);
                    btn_Phase.Text = btn_Phase.Text.Replace("180°", "").Replace("0°", "") + "180°";
                }
                _phaseValue = value;
            }
        }
        
        /// <summary>
        /// 拉杆经过后杆的颜色
        /// </summary>
        [Description("拉杆经过后杆的颜色"), Category("附加属性")]
        public Color TrackBarColor
        {
            get { return tBar.TrackBarColor; }
            set
            {
                tBar.TrackBarColor = value;
            }
        }
        /// <summary>
        /// 通道名称文本
        /// </summary>
        [Description("通道名称文本"), Category("附加属性")]
        public string ChannleText
        {
            get
            {
                return btn_ChannelText.Text;
            }
            set
            {
                btn_ChannelText.Text = value;
            }
        }
        /// <summary>
        /// 汽车通道名称文本
        /// </summary>
        [Description("汽车通道名称文本"), Category("附加属性")]
        public string CarChannleText
        {
            get
            {
                return lbl_Text.Text;
            }
            set
            {
                lbl_Text.Text = value;
            }
        }
        /// <summary>
        /// links值
        /// </summary>
        public int Link
        {
            get
            {
                return _link;
            }
            set
            {
                _link = value;
                // Zero clears the lock picture; any other number picks a resource by name, e.g. 2
                // loads the resource ending in "lock2.png".
                if (_link == 0) //没有连接
                {
                    pBox_Lock.Image = null;
                }
                else
                {
                    pBox_Lock.Image = AssemblyHelper.GetImage("Brunette.MyTextBar.lock" + _link + ".png");
                }

            }
        }

        #endregion

        #region 构造方法

        public MyTextBar()
        {
            // ResizeRedraw makes the border drawn in OnPaint repaint on every resize.
            this.SetStyle(ControlStyles.ResizeRedraw, true);
            // The child fields are created here, so the handler subscriptions below must follow
            // this call.
            InitializeComponent();
            tBar.Scroll += new EventHandler(tBar_Scroll);
            tBar.MouseUp += new MouseEventHandler(tBar_MouseUp);
            tBar.MouseMove += new MouseEventHandler(tBar_MouseMove);
            tBar.MouseWheel += new MouseEventHandler(tBar_MouseWheel);

            upDowTxt.ValueChanged += new EventHandler(upDowTxt_ValueChanged);
            upDowTxt.UpDownClick += new EventHandler(upDowTxt_Click);
            upDowTxt.KeyPress += new KeyPressEventHandler(upDowTxt_KeyPress);
            upDowTxt.LostFocus += new EventHandler(upDowTxt_LostFocus);
            btn_Mute.Click += new EventHandler(btn_Mute_Click);
            btn_Phase.Click += new EventHandler(btn_Phase_Click);
            EqIcon.Click += new EventHandler(EqIcon_Click);

            // Hooks MouseDown only on the children present at this point; a control added later is
            // not forwarded.
            foreach (Control c in this.Controls)
            {
                c.MouseDown += new MouseEventHandler(c_MouseDown);
            }
            // The initial images are those that MuteValue 0x00 and PhaseValue 0x01 set.
            btn_Mute.NormalImage = AssemblyHelper.GetImage("Brunette.MyTextBar.normal.png");
            btn_Mute.HoverImage = AssemblyHelper.GetImage("Brunette.MyTextBar.hover.png");
            btn_Phase.NormalImage = AssemblyHelper.GetImage("Brunette.MyTextBar.normal.png");
            btn_Phase.HoverImage = AssemblyHelper.GetImage("Brunette.MyTextBar.hover.png");
            tBar.BackColor = Color.Transparent;
            // Lays the strip out once at its designer size of 131 by 603 before the EQ thumbnail
            // is centred.
            SetControlSize();
            // The thumbnail moves from the strip into pEq and is centred there: (98 - 87) / 2 = 5
            // and (66 - 55) / 2 = 5.
            EqIcon.Parent = pEq;
            EqIcon.Left = (pEq.Width - EqIcon.Width) / 2;
            EqIcon.Top = (pEq.Height - EqIcon.Height) / 2;
        }

        #endregion

        /// <summary>
        /// Lays out the children by hand from the visibility flags: first the horizontal centring
        /// of the scale, meter and fader, then one of eight vertical cases chosen by the EQ, mute
        /// and invert flags. Each case keeps the fader bottom near y 518 while its top rises into
        /// the space left by hidden items.
        /// </summary>
        private void SetControlSize()
        {
            if (_showLevel)//显示电平条
            {
                // Scale, meter and fader sit side by side with a 4 px gap and are centred as one
                // block. At designer sizes: 38 + 17 + 49 + 4 = 108, (131 - 108) / 2 = 11, so pTick
                // is at 11, the meter at 49 and the fader at 66 + 4 = 70.
                int width = pTick.Width + level.Width + tBar.Width+4;
                pTick.Left = (this.Width - width) / 2;
                level.Left = pTick.Right ;
                tBar.Left = level.Right + 4;
            }
            else//不显示电平条
            {
                // Without the meter the fader is centred alone, e.g. (131 - 49) / 2 = 41.
                tBar.Left = (this.Width - tBar.Width) / 2;
            }

            if (_showUpDowText)//是否显示文本框
            {
                upDowTxt.Left = (this.Width - upDowTxt.Width) / 2;
            }
            if (_showEqIco)//是否显示EQ视频
            {
                // With the EQ thumbnail visible, the buttons start from their baseline tops of 130
                // and 176.
                btn_Phase.Top = btnPhaseTop;
                btn_Mute.Top = btnMuteTop;
                pEq.Left = (this.Width - pEq.Width) / 2 + 1;
                btn_Phase.Left = (this.Width - pEq.Width) / 2 + 1;
                if (_showMuteButton)//是否显示Mute按钮
                {
                    btn_Mute.Left = (this.Width - btn_Mute.Width) / 2 + 2;
                    btn_Phase.Left = btn_Mute.Left;
                    btn_Phase.Top = btnPhaseTop;
                    if (_showInvertButton)//是否显示相位圆圈
                    {
                        // Everything is visible, so the baseline sizes and tops are used
                        // unchanged.
                        tBar.Height = tBarHeight;
                        pTick.Height = tBarHeight;
                        level.Height = levelHeight;
                        tBar.Top = tBarTop;
                        pTick.Top = tBarTop;
                        level.Top = tBar.Top + levelOffsetTop;
                    }
                    else
                    {
                        // The phase slot is given to the fader. Mute bottom = 130 + 40 = 170 and
                        // the gap is 176 - 170 = 6, so the height is 296 + 40 + 6 = 342 and the
                        // top is 176 - 6 + 5 = 175.
                        tBar.Height = tBarHeight + btn_Phase.Height + (btnPhaseTop - btn_Mute.Bottom);
                        pTick.Height = tBar.Height;
                        level.Height = levelHeight + btn_Phase.Height + (btnPhaseTop - btn_Mute.Bottom);
                        tBar.Top = btn_Phase.Top - (btnPhaseTop - btn_Mute.Bottom) + offsety;
                        pTick.Top = tBar.Top;
                        level.Top = tBar.Top + levelOffsetTop;
                    }
                }
                else//没有Mute按钮
                {
                    if (_showInvertButton)//是否显示相位圆圈
                    {
                        // The phase button moves up into the mute slot at 130. The fader height
                        // becomes 296 + (222 - 170) - 5 = 343 and its top 222 - 52 + 5 = 175;
                        // btn_Mute.Bottom is still read while it is hidden.
                        btn_Phase.Left = (this.Width - btn_Phase.Width) / 2 + 2;
                        btn_Phase.Top = btnMuteTop;
                        tBar.Height = tBarHeight + (tBarTop - btn_Mute.Bottom) - offsety;
                        pTick.Height = tBarHeight + (tBarTop - btn_Mute.Bottom) - offsety;
                        level.Height = levelHeight + (tBarTop - btn_Mute.Bottom) - offsety;
                        tBar.Top = tBarTop - (tBarTop - btn_Mute.Bottom) + offsety;
                        pTick.Top = tBar.Top;
                        level.Top = tBar.Top + levelOffsetTop;
                    }
                    else
                    {
                        // With both buttons hidden the fader takes their space from the mute top:
                        // the height is 296 + (222 - 130) + 5 = 393 and the top is 222 - 92 - 5 =
                        // 125.
                        tBar.Height = tBarHeight + (tBarTop - btn_Mute.Top) + offsety;
                        pTick.Height = tBarHeight + (tBarTop - btn_Mute.Top) + offsety;
                        level.Height = levelHeight + (tBarTop - btn_Mute.Top) + offsety;
                        tBar.Top = tBarTop - (tBarTop - btn_Mute.Top) - offsety;
                        pTick.Top = tBar.Top;
                        level.Top = tBar.Top + levelOffsetTop;
                    }
                }
            }
            else//不显示EQ视频
            {
                if (_showMuteButton)//是否显示Mute按钮
                {
                    btn_Mute.Left = (this.Width - btn_Mute.Width) / 2 + 2;
                    // Without the EQ thumbnail the buttons move up to 5 px above pEq.Top (43 at
                    // designer size, giving 38). pEq is anchored to the bottom, so its Top changes
                    // when the strip is resized.
                    btn_Mute.Top = pEq.Top - offsety;
                    btn_Phase.Left = btn_Mute.Left;
                    // The phase button keeps the baseline spacing of 176 - 130 = 46 px below the
                    // mute button.
                    btn_Phase.Top = btn_Mute.Top + (btnPhaseTop - btnMuteTop);
                    if (_showInvertButton)//是否显示相位圆圈
                    {
                        // With the phase button at 38 + 46 = 84, the rise is 176 - 84 = 92, so the
                        // fader becomes 296 + 92 = 388 high with its top at 222 - 92 = 130.
                        tBar.Height = tBarHeight + (btnPhaseTop - btn_Phase.Top);
                        pTick.Height = tBar.Height;
                        level.Height = levelHeight + (btnPhaseTop - btn_Phase.Top);
                        tBar.Top = tBarTop - (btnPhaseTop - btn_Phase.Top);
                        pTick.Top = tBar.Top;
                        level.Top = tBar.Top + levelOffsetTop;
                    }
                    else
                    {
                        tBar.Height = tBarHeight + (tBarTop - btn_Mute.Bottom) - offsety;
                        pTick.Height = tBar.Height;
                        level.Height = levelHeight + (tBarTop - btn_Mute.Bottom) - offsety;
                        // The fader starts 5 px under the mute button: bottom 78 gives a top of 83
                        // and a height of 296 + (222 - 78) - 5 = 435.
                        tBar.Top = btn_Mute.Bottom + offsety;
                        pTick.Top = tBar.Top;
                        level.Top = tBar.Top + levelOffsetTop;
                    }
                }
                else//没有Mute按钮
                {
                    if (_showInvertButton)//是否显示相位圆圈
                    {
                        // A fixed top is used when pEq has been pushed above the strip's top edge.
                        if (pEq.Top < 0)
                            btn_Phase.Top =46  - offsety;
                        else
                            btn_Phase.Top = pEq.Top - offsety;
                        btn_Phase.Left = (this.Width - btn_Phase.Width) / 2 + 2;

                        // This branch and the next do not set btn_Mute.Top, so they use whatever
                        // top the previous layout pass left on the hidden mute button.
                        tBar.Height = tBarHeight + (tBarTop - btn_Mute.Bottom) - offsety;
                        pTick.Height = tBarHeight + (tBarTop - btn_Mute.Bottom) - offsety;
                        level.Height = levelHeight + (tBarTop - btn_Mute.Bottom) - offsety;
                        tBar.Top = tBarTop - (tBarTop - btn_Mute.Bottom) + offsety;
                        pTick.Top = tBar.Top;
                        level.Top = tBar.Top + levelOffsetTop;
                    }
                    else
                    {
                        tBar.Height = tBarHeight + (tBarTop - btn_Mute.Top) + offsety;
                        pTick.Height = tBarHeight + (tBarTop - btn_Mute.Top) + offsety;
                        level.Height = levelHeight + (tBarTop - btn_Mute.Top) + offsety;
                        tBar.Top = tBarTop - (tBarTop - btn_Mute.Top) - offsety;
                        pTick.Top = tBar.Top;
                        level.Top = tBar.Top + levelOffsetTop;
                    }
                }
                // The text box is placed only in the EQ-hidden branch, relative to the mute top,
                // e.g. 38 + 14 - 28 = 24. It is brought to the front so overlapping children do
                // not cover it.
                upDowTxt.Top = btn_Mute.Top + upDowTxt.Height - 28;
                upDowTxt.BringToFront();
            }
        }

        /// <summary>
        /// Each layout case reads this.Width and positions anchored to pEq, so every resize lays
        /// the strip out again.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            SetControlSize();
        }

        /// <summary>
        /// Toggles through the property so the images and text colour change before MuteButtonClick
        /// runs; handlers read the new MuteValue. Any value other than 0x01 turns into 0x01.
        /// </summary>
        void btn_Mute_Click(object sender, EventArgs e)
        {
            if (MuteValue == 0x01)
            {
                MuteValue = 0x00;
            }
            else
            {
                MuteValue = 0x01;
            }
            if (null != MuteButtonClick)
            {
                MuteButtonClick(this, e);
            }
        }

        /// <summary>
        /// Same toggle pattern as mute: the phase look and its 0° or 180° caption are updated
        /// before PhaseButtonClick is raised.
        /// </summary>
        void btn_Phase_Click(object sender, EventArgs e)
        {
            if (PhaseValue == 0x01)
            {
                PhaseValue = 0x00;
            }
            else
            {
                PhaseValue = 0x01;
            }
            if (null != PhaseButtonClick)
            {
                PhaseButtonClick(this, e);
            }
        }

        void tBar_Scroll(object sender, EventArgs e)
        {
            // Builds a fixed-point format with _places decimals: 1 place gives "0.0" and 2 places
            // give "0.00".
            string sFormat = "0.".PadRight(_places + 2, '0');
            // Converts hundredths to units and rounds through text. With 1 place, tBar.Value -1234
            // gives -12.34, then "-12.3", then -12.3. The same current culture is used for
            // formatting and parsing, so the round trip holds.
            _value = float.Parse((tBar.Value / 100.0f).ToString(sFormat));

            float oleValue = upDowTxt.Value;
            upDowTxt.Value = _value;
            // The event is raised only when the rounded value differs from the text box's previous
            // value; moving from -1234 to -1236 gives -12.3 both times and raises nothing.
            if (oleValue != _value && null != ValueChanged)
            {
                ValueChanged(this, e);
            }
        }

        void upDowTxt_Click(object sender, EventArgs e)
        {
            if (null != UpDowClick)
                UpDowClick(this, e);
        }
        /// <summary>
        /// Direction from text box to fader. Unlike scrolling, this handler raises ValueChanged
        /// without checking whether the value changed.
        /// </summary>
        void upDowTxt_ValueChanged(object sender, EventArgs e)
        {
            _value = upDowTxt.Value;
            // Converts units to fader hundredths, e.g. -12.3 becomes -1230, with the same rounding
            // as the Value setter.
            int min = Convert.ToInt32(_value * 100);
            tBar.Value = Convert.ToInt32(_value * 100);
            tBar.Value = min;
            if (null != ValueChanged)
            {
                ValueChanged(this, e);

            }
        }
        void upDowTxt_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Keys typed in the text box are raised again as the strip's own KeyPress, so
            // subscribers on the strip see them.
            base.OnKeyPress(e);
        }


        /// <summary>
        /// Set when the text box loses focus. The OnLostFocus override passes a framework-raised
        /// focus loss through only while this is set, then clears it; other focus losses of the
        /// strip raise no LostFocus.
        /// </summary>
        bool _lostfocus = false;
        void upDowTxt_LostFocus(object sender, EventArgs e)
        {
            _lostfocus = true;
            // Calls the base implementation directly, so the strip's LostFocus fires immediately
            // and the override's flag check is not involved.
            base.OnLostFocus(e);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            if (!_lostfocus) return;
            base.OnLostFocus(e);
            _lostfocus = false;
        }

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

        /// <summary>
        /// Fader mouse-up is raised again with the strip as sender.
        /// </summary>
        void tBar_MouseUp(object sender, MouseEventArgs e)
        {
            if (BarMouseUp != null)
                BarMouseUp(this, e);
        }

        /// <summary>
        /// Fader mouse-move is raised again with the strip as sender.
        /// </summary>
        void tBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (BarMouseMove != null)
                BarMouseMove(this, e);
        }

        /// <summary>
        /// Each wheel notch moves the fader by tBar.SmallChange hundredths in the wheel's
        /// direction, clamped to the fader range. For example, 550 plus 100 gives 650, clamped to
        /// 600. The value is then rounded and reported as in tBar_Scroll.
        /// </summary>
        void tBar_MouseWheel(object sender, MouseEventArgs e)
        {
            int min = tBar.Value;
            if (e.Delta > 0)
            {
                min += tBar.SmallChange;
                if (min > tBar.Maximum)
                {
                    min = tBar.Maximum;
                }
            } else
            {
                min -= tBar.SmallChange;
                if (min < tBar.Minimum)
                {
                    min = tBar.Minimum;
                }
            }

            tBar.Value = min;
            string sFormat = "0.".PadRight(_places + 2, '0');
            _value = float.Parse((tBar.Value / 100.0f).ToString(sFormat));

            float oleValue = upDowTxt.Value;
            upDowTxt.Value = _value;
            if (oleValue != _value && null != ValueChanged)
            {
                ValueChanged(this, e);
            }
        }
        /// <summary>
        /// Handles key-down messages (0x100 and 0x104, per the inline comment) before the children
        /// see them. Left, Down and PageDown lower the value by _smallChange, while Up and PageUp
        /// raise it, so the page keys move by the same step as the arrows. Handled keys return
        /// true. Other keys go to the base class, and other message types return true without
        /// calling base.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            bool result = true;
            float oldValue = this._value;
            string sFormat = "0.".PadRight(_places + 2, '0');

            if (msg.Msg == 0x100 || msg.Msg == 0x104)//WM_KEYDOWN WM_SYSKEYDOWN
            {
                // 只读时不通过键盘修改值
                if (_readonly)
                {
                    return base.ProcessCmdKey(ref msg, keyData);
                }
                switch (keyData)
                {
                    case Keys.Left:
                    case Keys.Down:
                        oldValue -= this._smallChange;
                        if (oldValue < this._minValue)
                        {
                            oldValue = this._minValue;
                        }
                        // Clamped, then rounded to _places with zh-CN used for both formatting and
                        // parsing, so the separators match. For example, -59.5 minus 1 gives
                        // -60.5, clamped to -60 and formatted as "-60.0".
                        oldValue = float.Parse((oldValue).ToString(sFormat, new CultureInfo("zh-CN")), new CultureInfo("zh-CN"));
                        Value = oldValue;
                        // ValueChanged is raised even when clamping leaves the value unchanged,
                        // e.g. pressing Down at the minimum.
                        if (null != ValueChanged)
                        {
                            ValueChanged(this, new EventArgs());
                        }
                        break;
                    case Keys.Up:
                        oldValue += this._smallChange;
                        if (oldValue > this._maxValue)
                        {
                            oldValue = this._maxValue;
                        }
                        // Same as the decrease case, but clamped to _maxValue.
                        oldValue = float.Parse((oldValue).ToString(sFormat, new CultureInfo("zh-CN")), new CultureInfo("zh-CN"));
                        Value = oldValue;
                        if (null != ValueChanged)
                        {
                            ValueChanged(this, new EventArgs());
                        }
                        break;
                    case Keys.PageDown:
                        oldValue -= this._smallChange;
                        if (oldValue < this._minValue)
                        {
                            oldValue = this._minValue;
                        }
                        oldValue = float.Parse((oldValue).ToString(sFormat, new CultureInfo("zh-CN")), new CultureInfo("zh-CN"));
                        Value = oldValue;
                        if (null != ValueChanged)
                        {
                            ValueChanged(this, new EventArgs());
                        }
                        break;
                    case Keys.PageUp:
                        oldValue += this._smallChange;
                        if (oldValue > this._maxValue)
                        {
                            oldValue = this._maxValue;
                        }
                        oldValue = float.Parse((oldValue).ToString(sFormat, new CultureInfo("zh-CN")), new CultureInfo("zh-CN"));
                        Value = oldValue;
                        if (null != ValueChanged)
                        {
                            ValueChanged(this, new EventArgs());
                        }
                        break;
                    default:
                        // Right and any other key fall through to normal processing.
                        result = base.ProcessCmdKey(ref msg, keyData);
                        break;
                }
            }
            return result;
        }
        void c_MouseDown(object sender, MouseEventArgs e)
        {
            // The child's event args are passed through unchanged, so e.Location is relative to
            // the child that was clicked, not to the strip.
            this.OnMouseDown(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // The border is drawn after the base paint so it appears over the background image;
            // BorderStyle.None draws nothing extra.
            base.OnPaint(e);

            Rectangle rect = this.ClientRectangle;
            Graphics g = e.Graphics;
            if (_borderStyle == BorderStyle.Fixed3D)
            {
                //凹边
                ControlPaint.DrawBorder3D(e.Graphics, rect, Border3DStyle.SunkenOuter);
            }
            else if (_borderStyle == BorderStyle.FixedSingle)
            {
                //线边
                ControlPaint.DrawBorder3D(e.Graphics, rect, Border3DStyle.Flat);
            }
        }
        /// <summary>
        /// Returns true when a is a multiple of b. IEEERemainder is exactly zero for multiples,
        /// e.g. (600, 150). For b = 0 it yields NaN, which gives false.
        /// </summary>
        bool Mod(int a, int b)
        {
            if (Math.IEEERemainder(a, b) == 0) return true;
            else return false;
        }
        /// <summary>
        /// Draws the scale numbers. Positions come in fader hundredths and are divided by
        /// tBar.TickMultiple, with integer truncation, e.g. -250 / 100 gives -2. tickFrequency must
        /// be non-zero, because it is a divisor.
        /// </summary>
        void DrawTickText(Graphics g, RectangleF drawRect, int tickFrequency, int minimum, int maximum, Color foreColor, Font font)
        {
            if (maximum == minimum)
                return;

            int number = (maximum - minimum) / tickFrequency;

            // When the range divides evenly, the last interval label is dropped because the
            // maximum is drawn separately below. At designer values, 6600 / 600 = 11 becomes 10,
            // so the loop labels -60 to 0 in steps of 6 and the top label is +6.
            if ((maximum - minimum) % tickFrequency == 0)
                number--;

            StringFormat stfmt = new StringFormat();
            stfmt.FormatFlags = StringFormatFlags.NoWrap;
            stfmt.LineAlignment = StringAlignment.Center;
            stfmt.Alignment = StringAlignment.Center;
            stfmt.Trimming = StringTrimming.EllipsisCharacter;
            stfmt.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;

            Brush brush = new SolidBrush(foreColor);
            string text;
            // Pixel spacing between labels, measured upward from the bottom: the rectangle height
            // times frequency over range.
            float h = drawRect.Height * tickFrequency / (maximum - minimum);
            int val = 0;
            for (int i = 0; i <= number; i++)
            {
                val = (minimum + tickFrequency * i) / tBar.TickMultiple;
                text = val.ToString();
                if (val > 0) text = "+" + text;
                g.DrawString(text, font, brush, drawRect.Left + drawRect.Width / 2, drawRect.Bottom - h * i, stfmt);

            }
            text = Convert.ToString(maximum / tBar.TickMultiple, 10);
            val = maximum / tBar.TickMultiple;
            text = val.ToString();
            if (val > 0) text = "+" + text;
            // The maximum is always drawn at the top edge, even when it does not fall on a tick
            // interval.
            g.DrawString(text, font, brush, drawRect.Left + drawRect.Width / 2.0f, drawRect.Top, stfmt);
        }

        /// <summary>
        /// Draws full-width major ticks at every tickFrequency and 8 px minor ticks at smallX
        /// between them. At designer values, smallNumber = 600 / 150 - 1 = 3 minor ticks per
        /// interval, spaced high / 4. Minor ticks above the top edge are skipped, and a closing
        /// major line marks the maximum.
        /// </summary>
        void DrawTickLine(Graphics g, RectangleF drawRect, int tickFrequency, int smallTickFrequency, float smallX, float smallY, int minimum, int maximum, Color tickColor)
        {
            if (maximum == minimum)
                return;

            Pen pen = new Pen(tickColor, 1);
            float high, high2;//大刻度间距
            int number = (maximum - minimum) / tickFrequency;

            if ((maximum - minimum) % tickFrequency == 0)
                number--;

            int smallNumber = tickFrequency / smallTickFrequency - 1;

            high = drawRect.Height * tickFrequency / (maximum - minimum);
            high2 = high * ((float)smallTickFrequency / (float)tickFrequency);

            for (int i = 0; i <= number; i++)
            {
                float x = drawRect.Left;
                float y = drawRect.Bottom - high * i;
                g.DrawLine(pen, x, y, drawRect.Right, y);
                for (int j = 1; j <= smallNumber; j++)
                {
                    if (y - high2 * j > drawRect.Top)
                    {
                        //点画小刻度
                        g.DrawLine(pen, smallX, y - high2 * j, smallX + 8, y - high2 * j); 
                    }
                }
            }
            g.DrawLine(pen, drawRect.Left, drawRect.Top, drawRect.Right, drawRect.Top);
        }

        void pTick_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;

            // The tick area is the rightmost half tracker width of pTick: with width 38 and a
            // tracker width of 31, that is x 38 - 15 = 23, 15 wide. It is inset 15 px at the top
            // and bottom so the ticks line up with the thumb's travel.
            RectangleF rect = new RectangleF(pTick.Width - tBar.TrackerSize.Width / 2, 0, tBar.TrackerSize.Width / 2, pTick.Height);
            rect.Inflate(0, -tBar.TrackerSize.Width / 2);

            // Every scale input comes from tBar, so the scale follows the fader's range and
            // frequencies; minor ticks start at 38 - 10 = 28.
            DrawTickLine(g, rect, tBar.TickFrequency, tBar.SmallTickFrequency, pTick.Width - tBar.SmallTickWidth, 0, tBar.Minimum, tBar.Maximum, tBar.TickColor);

            // The labels use the leftmost 20 px with the same vertical inset as the tick lines.
            RectangleF textRect = new RectangleF(0, 0, 20, pTick.Height);
            textRect.Inflate(0, -tBar.TrackerSize.Width / 2);
            DrawTickText(g, textRect, tBar.TickFrequency, tBar.Minimum, tBar.Maximum, tBar.ForeColor, tBar.Font);
        }

        /// <summary>
        /// 设置均衡器
        /// </summary>
        /// <param name="eqIndex"></param>
        /// <param name="type"></param>
        /// <param name="fc"></param>
        /// <param name="gain"></param>
        /// <param name="Qvalue"></param>
        /// <param name="bypass"></param>
        public void SetEq(int eqIndex, byte type, float fc, float gain, float Qvalue, byte bypass)
        {
            // Passes the EQ band settings straight to the thumbnail.
            EqIcon.SetEq(eqIndex, type, fc, gain, Qvalue, bypass);
        }

        /// <summary>
        ///设置高通或地通
        /// </summary>
        /// <param name="HorL"></param>
        /// <param name="fc"></param>
        /// <param name="slope"></param>
        /// <param name="bypass"></param>
        public void SetHlp(string HorL, float fc, byte slope, byte bypass)
        {
            // Passes the high-pass or low-pass settings straight to the thumbnail.
            EqIcon.SetHlp(HorL, fc, slope, bypass);
        }

        #region IText 成员
        /// <summary>
        /// 获取所有lable名称和值
        /// </summary>
        /// <returns></returns>
        public string GetLableText()
        {
            // Produces "name|text" pairs joined by ";" with no trailing separator. Button captions
            // are cut at the first space, so a phase caption of "X +" written by SetLableText is
            // saved as "X".
            string txt = "";
            txt += btn_Mute.Name + "|" + btn_Mute.Text.Split(' ')[0] + ";";
            txt += btn_Phase.Name + "|" + btn_Phase.Text.Split(' ')[0] + ";";
            txt += lbl_Text.Name + "|" + lbl_Text.Text + ";";
            txt += btn_ChannelText.Name + "|" + btn_ChannelText.Text;
            return txt;
        }

        /// <summary>
        /// 设置所有Label的值
        /// </summary>
        public void SetLableText(string NameAndTexts)
        {
            // Parses the GetLableText format. Entries with fewer than two parts or an unknown name
            // are skipped, and only the first control found (searching nested children too) is
            // used. For the phase button, the existing " +" or " -" suffix is kept after the new
            // text. Any exception is swallowed, so entries applied before a failure stay applied.
            try
            {
                if (string.IsNullOrEmpty(NameAndTexts)) return;
                string[] ns = NameAndTexts.Split(';');
                foreach (var n in ns)
                {
                    string[] vals = n.Split('|');
                    if (vals.Length < 2)
                    {
                        continue;
                    }
                    Control[] ctls = this.Controls.Find(vals[0], true);
                    if (ctls.Length == 0)
                    {
                        continue;
                    }
                    if (ctls[0] is Button&&ctls[0].Name==btn_Phase.Name)
                    {
                        if (btn_Phase.Text.Contains("+"))
                        {
                            btn_Phase.Text = vals[1] + " +";
                        }
                        else
                        {
                            btn_Phase.Text = vals[1] + " -";
                        }
                    }
                    else
                    {
                        ctls[0].Text = vals[1];
                    }
                }
            }
            catch
            {
            }
        }

        #endregion

        #region EQIco
        /// <summary>
        /// 点击EQ曲线缩略图时触发
        /// </summary>
        [Description("点击EQ曲线缩略图时触发"), Category("附加属性")]
        public event EventHandler EqIconClick = null;

        /// <summary>
        /// Thumbnail clicks are raised again with the strip as sender.
        /// </summary>
        void EqIcon_Click(object sender, EventArgs e)
        {
            if (this.EqIconClick != null)
            {
                this.EqIconClick(this, e);
            }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Base disposal also disposes the child controls added to Controls.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-style setup. These sizes and positions are the baseline that the layout
        /// constants and SetControlSize calculations assume. The order of Controls.Add sets the
        /// z-order, with the first added (the lock picture) on top. EqIcon is added here and moved
        /// into pEq by the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MyTextBar));
            this.pTick = new System.Windows.Forms.PictureBox();
            this.pEq = new System.Windows.Forms.PictureBox();
            this.pBox_Lock = new System.Windows.Forms.PictureBox();
            this.EqIcon = new MyEqIcon();
            this.level = new MyLevel();
            this.lbl_Text = new MyLable();
            this.btn_ChannelText = new MyImageButton();
            this.tBar = new MyNewTrackBar();
            this.btn_Phase = new MyImageButton();
            this.btn_Mute = new MyImageButton();
            this.upDowTxt = new MyUpDownText();
            ((System.ComponentModel.ISupportInitialize)(this.pTick)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pEq)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pBox_Lock)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.EqIcon)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.level)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btn_ChannelText)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btn_Phase)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btn_Mute)).BeginInit();
            this.SuspendLayout();
            // 
            // pTick
            // 
            this.pTick.Location = new System.Drawing.Point(12, 222);
            this.pTick.Name = "pTick";
            this.pTick.Size = new System.Drawing.Size(38, 296);
            this.pTick.TabIndex = 16;
            this.pTick.TabStop = false;
            this.pTick.Paint += new System.Windows.Forms.PaintEventHandler(this.pTick_Paint);
            // 
            // pEq
            // 
            this.pEq.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.pEq.Image = ((System.Drawing.Image)(resources.GetObject("pEq.Image")));
            this.pEq.Location = new System.Drawing.Point(16, 43);
            this.pEq.Name = "pEq";
            this.pEq.Size = new System.Drawing.Size(98, 66);
            this.pEq.TabIndex = 18;
            this.pEq.TabStop = false;
            // 
            // pBox_Lock
            // 
            this.pBox_Lock.Image = ((System.Drawing.Image)(resources.GetObject("pBox_Lock.Image")));
            this.pBox_Lock.Location = new System.Drawing.Point(41, 12);
            this.pBox_Lock.Name = "pBox_Lock";
            this.pBox_Lock.Size = new System.Drawing.Size(49, 19);
            this.pBox_Lock.TabIndex = 21;
            this.pBox_Lock.TabStop = false;
            // 
            // EqIcon
            // 
            this.EqIcon.AllByPass = false;
            this.EqIcon.BackColor = System.Drawing.Color.Transparent;
            this.EqIcon.BrightLineColor = System.Drawing.Color.FromArgb(97, 142, 183);
            this.EqIcon.DarkLineColor = System.Drawing.Color.FromArgb(0, 127, 0);
            this.EqIcon.DecCount = 12;
            this.EqIcon.Location = new System.Drawing.Point(21, 48);
            this.EqIcon.MainCurveColor = System.Drawing.Color.FromArgb(97, 142, 183);
            this.EqIcon.MaxGain = 15;
            this.EqIcon.MaxTickGain = 18;
            this.EqIcon.MinGain = -15;
            this.EqIcon.MinTickGain = -18;
            this.EqIcon.Name = "EqIcon";
            this.EqIcon.PeqBtnColorList = ((System.Collections.Generic.List<System.Drawing.Color>)(resources.GetObject("EqIcon.PeqBtnColorList")));
            this.EqIcon.Size = new System.Drawing.Size(87, 55);
            this.EqIcon.SteptGain = 3;
            this.EqIcon.TabIndex = 20;
            this.EqIcon.TableBottom = 1F;
            this.EqIcon.TableLeft = 1F;
            this.EqIcon.TableRight = 1F;
            this.EqIcon.TableTop = 1F;
            this.EqIcon.TabStop = false;
            this.EqIcon.TickColor = System.Drawing.Color.Yellow;
            // 
            // level
            // 
            this.level.BackColor = System.Drawing.Color.Transparent;
            this.level.CurState = ((uint)(0u));
            this.level.Location = new System.Drawing.Point(50, 233);
            this.level.MaxValue = 6F;
            this.level.MinValue = -60F;
            this.level.Name = "level";
            this.level.Size = new System.Drawing.Size(17, 274);
            this.level.TabIndex = 17;
            this.level.TabStop = false;
            this.level.Value = -60F;
            // 
            // lbl_Text
            // 
            this.lbl_Text.Font = new System.Drawing.Font("Calibri", 10.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbl_Text.ForeColor = System.Drawing.Color.White;
            this.lbl_Text.Location = new System.Drawing.Point(13, 535);
            this.lbl_Text.Name = "lbl_Text";
            this.lbl_Text.Size = new System.Drawing.Size(109, 23);
            this.lbl_Text.TabIndex = 15;
            this.lbl_Text.Text = "FL High";
            this.lbl_Text.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lbl_Text.TextStyle = TextStyle.None;
            // 
            // btn_ChannelText
            // 
            this.btn_ChannelText.BackColor = System.Drawing.Color.Transparent;
            this.btn_ChannelText.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btn_ChannelText.DisEnableImage = null;
            this.btn_ChannelText.DownImage = null;
            this.btn_ChannelText.Font = new System.Drawing.Font("Calibri", 10.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btn_ChannelText.FontColor = System.Drawing.Color.White;
            this.btn_ChannelText.HoverImage = null;
            this.btn_ChannelText.IsEnabled = true;
            this.btn_ChannelText.Location = new System.Drawing.Point(16, 566);
            this.btn_ChannelText.Name = "btn_ChannelText";
            this.btn_ChannelText.NormalImage = ((System.Drawing.Image)(resources.GetObject("btn_ChannelText.NormalImage")));
            this.btn_ChannelText.Size = new System.Drawing.Size(98, 29);
            this.btn_ChannelText.TabIndex = 14;
            this.btn_ChannelText.TabStop = false;
            this.btn_ChannelText.Text = "OUT 1";
            this.btn_ChannelText.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.btn_ChannelText.ToolTipText = null;
            // 
            // tBar
            // 
            this.tBar.Activity = false;
            this.tBar.ActivityImage = ((System.Drawing.Image)(resources.GetObject("tBar.ActivityImage")));
            this.tBar.BackColor = System.Drawing.Color.Transparent;
            this.tBar.BorderColor = System.Drawing.SystemColors.ActiveBorder;
            this.tBar.DefaultValue = 0;
            this.tBar.DoubleClickDefault = false;
            this.tBar.EnableImage = ((System.Drawing.Image)(resources.GetObject("tBar.EnableImage")));
            this.tBar.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tBar.ForeColor = System.Drawing.Color.FromArgb(123, 125, 123);
            this.tBar.HoverImage = ((System.Drawing.Image)(resources.GetObject("tBar.HoverImage")));
            this.tBar.IndentHeight = 0;
            this.tBar.IndentWidth = 0;
            this.tBar.Location = new System.Drawing.Point(71, 222);
            this.tBar.Maximum = 600;
            this.tBar.Minimum = -6000;
            this.tBar.Name = "tBar";
            this.tBar.NormalImage = ((System.Drawing.Image)(resources.GetObject("tBar.NormalImage")));
            this.tBar.Orientation = System.Windows.Forms.Orientation.Vertical;
            this.tBar.pressedImage = ((System.Drawing.Image)(resources.GetObject("tBar.pressedImage")));
            this.tBar.Size = new System.Drawing.Size(49, 296);
            this.tBar.SmallTickFrequency = 150;
            this.tBar.SmallTickWidth = 10;
            this.tBar.TabIndex = 10;
            this.tBar.TickColor = System.Drawing.Color.FromArgb(89, 103, 115);
            this.tBar.TickFrequency = 600;
            this.tBar.TickMultiple = 100;
            this.tBar.TickStyle = System.Windows.Forms.TickStyle.Both;
            this.tBar.TrackBarColor = System.Drawing.Color.Green;
            this.tBar.TrackBorder = System.Drawing.Color.FromArgb(109, 109, 109);
            this.tBar.TrackerColor = System.Drawing.Color.FromArgb(24, 130, 198);
            this.tBar.TrackerImage = true;
            this.tBar.TrackerSize = new System.Drawing.Size(31, 49);
            this.tBar.TrackInnerBorder = System.Drawing.Color.FromArgb(200, 250, 250, 250);
            this.tBar.TrackLineColor = System.Drawing.Color.FromArgb(90, 93, 90);
            this.tBar.Value = 0;
            // 
            // btn_Phase
            // 
            this.btn_Phase.BackColor = System.Drawing.Color.Transparent;
            this.btn_Phase.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btn_Phase.DisEnableImage = null;
            this.btn_Phase.DownImage = null;
            this.btn_Phase.Font = new System.Drawing.Font("Calibri", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btn_Phase.FontColor = System.Drawing.Color.White;
            this.btn_Phase.HoverImage = null;
            this.btn_Phase.IsEnabled = true;
            this.btn_Phase.Location = new System.Drawing.Point(12, 176);
            this.btn_Phase.Name = "btn_Phase";
            this.btn_Phase.NormalImage = null;
            this.btn_Phase.Size = new System.Drawing.Size(110, 40);
            this.btn_Phase.TabIndex = 9;
            this.btn_Phase.TabStop = false;
            this.btn_Phase.Text = "0°";
            this.btn_Phase.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.btn_Phase.ToolTipText = null;
            // 
            // btn_Mute
            // 
            this.btn_Mute.BackColor = System.Drawing.Color.Transparent;
            this.btn_Mute.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btn_Mute.DisEnableImage = null;
            this.btn_Mute.DownImage = null;
            this.btn_Mute.Font = new System.Drawing.Font("Calibri", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btn_Mute.FontColor = System.Drawing.Color.White;
            this.btn_Mute.HoverImage = null;
            this.btn_Mute.IsEnabled = true;
            this.btn_Mute.Location = new System.Drawing.Point(12, 130);
            this.btn_Mute.Name = "btn_Mute";
            this.btn_Mute.NormalImage = null;
            this.btn_Mute.Size = new System.Drawing.Size(110, 40);
            this.btn_Mute.TabIndex = 8;
            this.btn_Mute.TabStop = false;
            this.btn_Mute.Text = "Mute";
            this.btn_Mute.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.btn_Mute.ToolTipText = null;
            // 
            // upDowTxt
            // 
            this.upDowTxt.BackColor = System.Drawing.Color.FromArgb(20, 32, 48);
            this.upDowTxt.ForeColor = System.Drawing.Color.White;
            this.upDowTxt.Increment = 0.1F;
            this.upDowTxt.Location = new System.Drawing.Point(31, 116);
            this.upDowTxt.MaxValue = 0F;
            this.upDowTxt.MinValue = -60F;
            this.upDowTxt.Name = "upDowTxt";
            this.upDowTxt.Places = 1;
            this.upDowTxt.ReadOnly = false;
            this.upDowTxt.ShowBorder = false;
            this.upDowTxt.ShowDownButton = false;
            this.upDowTxt.Size = new System.Drawing.Size(68, 14);
            this.upDowTxt.TabIndex = 7;
            this.upDowTxt.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.upDowTxt.Unit = "dB";
            this.upDowTxt.Value = 0F;
            // 
            // MyTextBar
            // 
            this.BackColor = System.Drawing.Color.Transparent;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.Controls.Add(this.pBox_Lock);
            this.Controls.Add(this.EqIcon);
            this.Controls.Add(this.pEq);
            this.Controls.Add(this.level);
            this.Controls.Add(this.pTick);
            this.Controls.Add(this.lbl_Text);
            this.Controls.Add(this.btn_ChannelText);
            this.Controls.Add(this.tBar);
            this.Controls.Add(this.btn_Phase);
            this.Controls.Add(this.btn_Mute);
            this.Controls.Add(this.upDowTxt);
            this.Name = "MyTextBar";
            this.Size = new System.Drawing.Size(131, 603);
            ((System.ComponentModel.ISupportInitialize)(this.pTick)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pEq)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pBox_Lock)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.EqIcon)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.level)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btn_ChannelText)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btn_Phase)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btn_Mute)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
