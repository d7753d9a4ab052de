/*
 * Implements a numeric entry box that shows a float value with a unit suffix inside an inner
 * MyBaseTextBox, and draws a skinned border plus either up/down spin halves or a single drop-down
 * button on the control's own surface. The value changes in four ways: spin clicks, which a
 * WinForms timer repeats while the button is held; the mouse wheel; the Up, Down, PageUp and
 * PageDown keys; and typed text that is parsed, clamped and reformatted when the box is validated
 * or Enter is pressed. Each path shares _value, the range, _increment, _places, _unit and
 * _minValueText. Each applies the same display rule: show the minimum text when the value equals
 * the minimum, otherwise format with N and the decimal place count.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;                  //应用Description引入的库--加属性说明
using System.Threading;
using AppResource;
using AppHelper;

namespace AppControl
{
    public class MyUpDownText : UserControl
    {
        #region 添加事件
        //定义事件IconClick;
        [Description("控件三角形按钮被点击时触发"), Category("附加属性")]
        public event EventHandler UpDownClick = null;
        /// <summary>
        /// Raised only from OnMouseUp, when the drop-down button is shown and the left button is
        /// released inside DownButtonRect.
        /// </summary>
        public event EventHandler IconClick;
        [Description("文本改变时触发"), Category("附加属性")]
        public event EventHandler ValueChanged = null;

        protected virtual void OnIconClick()
        {
            if (IconClick != null)
                IconClick(this, EventArgs.Empty);
        }
        /// <summary>
        /// Setting Value never raises this by itself; only validation, setValue, spin presses and
        /// timer ticks call it, and only after checking that the value really changed.
        /// </summary>
        protected virtual void OnValueChanged(EventArgs e)
        {
            if (ValueChanged != null)
                ValueChanged(this, e);
        } 
        #endregion
        
        /// <summary>
        /// Holds all the text the user sees; Text, ReadOnly, TextAlign and the colour properties
        /// read or write this box rather than the UserControl.
        /// </summary>
        private MyBaseTextBox BaseText;
       
        private System.ComponentModel.IContainer components = null;
        //定义边框图片
        private Image _borderImage =
             AssemblyHelper.GetImage(ControlMess.AppStyle + ".UpDownText." + "normal.png");

        /// <summary>
        /// All three border images start from the same resource; OnPaint only draws _borderImage,
        /// and OnEnabledChanged copies the enabled or disabled one into it.
        /// </summary>
        private Image _enableBorderImage =
             AssemblyHelper.GetImage(ControlMess.AppStyle + ".UpDownText." + "normal.png");

        private Image _disableBorderImage =
             AssemblyHelper.GetImage(ControlMess.AppStyle + ".UpDownText." + "normal.png");

        //定义光标类型   
        private Cursor _cursor = Cursors.IBeam;

        //定义鼠标状态
        private EMouseState _mouseState = EMouseState.Normal;
        /// <summary>
        /// Pressed state of each spin half; it is set to Down on a press or timer tick and back to
        /// Up on release, and drawSjx uses it to pick the pushed or normal image.
        /// </summary>
        private EMouseState _downSpinMouseState = EMouseState.Normal;
        private EMouseState _upSpinMouseState = EMouseState.Normal;
        /// <summary>
        /// Changed through DownButtonMouseState so that each change repaints; it shifts the
        /// drop-down icon by one pixel while the button is down.
        /// </summary>
        private EMouseState _downButtonMouseState = EMouseState.Normal;

        //定义向下按钮的图片
        private Image _downSpinIcon = AssemblyHelper.GetImage(
            ControlMess.AppStyle + ".UpDownText." + "spin_normal_down.png");
        //定义向上按钮的图片
        private Image _upSpinIcon = AssemblyHelper.GetImage(
            ControlMess.AppStyle + ".UpDownText." + "spin_normal_up.png");

        //定义向下按钮的图片2
        private Image _downButtonIcon = AssemblyHelper.GetImage(
            ControlMess.AppStyle + ".UpDownText." + "down.png");
        //可用禁用时的背景颜色 
        private Color _disableBackColor = Color.Transparent;
        
        //显示按钮参数
        private bool _showDownButton = false;

        //value默认值
        private float _value = 0;

        //单位属性
        private string _unit = "dB";

        //最大值
        private float _maxValue = 0;

        //最小值
        private float _minValue = -60;

        //步进值
        private float _increment = 0.1F;

        //显示小数位
        private int _places = 2;

        //默认显示上下控制按钮属性
        private bool _showUpDown = true;
        //最小值显示的字符串，当值到达最小值时用该字符串替换原数字
        private string _minValueText = "";
        //是否显示边框属性
        private bool _showBorder = true;


        /// <summary>
        /// Double-buffered user painting avoids flicker, because the whole control is repainted on
        /// every mouse-state change.
        /// </summary>
        public MyUpDownText()
        {
            this.SetStyle(
                ControlStyles.UserPaint |
                ControlStyles.ResizeRedraw |
                ControlStyles.SupportsTransparentBackColor |
                ControlStyles.AllPaintingInWmPaint |
                ControlStyles.DoubleBuffer |
                ControlStyles.OptimizedDoubleBuffer, true);
            InitializeComponent();
            // Must come after InitializeComponent, because the handlers are attached to BaseText,
            // which is created there.
            InitEvents();
            // Allowed because SupportsTransparentBackColor was enabled above; this goes through
            // the BackColor property declared in this class.
            this.BackColor = Color.Transparent;
            this.UpdateStyles();
            // tm is a field initialised before the constructor body runs, so it can be configured
            // here; 200 ms is the delay before the first repeat of a held spin button.
            tm.Interval = 200;
            tm.Tick += new EventHandler(tm_Tick);
        }

        /// <summary>
        /// The text box starts at (0,5), 118 by 14 inside a 118 by 24 control, and is anchored left
        /// and right so it stretches with the control. Its text is set directly and is not
        /// reformatted with Places until a setter or validation rewrites it.
        /// </summary>
        private void InitializeComponent()
        {
            this.BaseText = new AppControl.MyBaseTextBox();
            this.SuspendLayout();
            // 
            // BaseText
            // 
            this.BaseText.Anchor = ((System.Windows.Forms.AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
                | AnchorStyles.Right)));
            this.BaseText.BackColor = System.Drawing.SystemColors.Window;
             
            this.BaseText.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.BaseText.InputTypeSet = MyBaseTextBox.Inputtype.Decimal;
            this.BaseText.Location = new System.Drawing.Point(0, 5);
            this.BaseText.Margin = new System.Windows.Forms.Padding(0);
            this.BaseText.Name = "BaseText";
            this.BaseText.Size = new System.Drawing.Size(118, 14);
            this.BaseText.TabIndex = 0;
            this.BaseText.Text = "0dB";
            this.BaseText.WaterColor = System.Drawing.Color.DarkGray;
            this.BaseText.WaterText = "";
            // 
            // MyUpDownText
            // 
            this.Controls.Add(this.BaseText);
            this.Name = "MyUpDownText";
            this.Size = new System.Drawing.Size(118, 24);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        //释放资源
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) components.Dispose();
            base.Dispose(disposing);
        }

        #region 添加属性
        #region 数据属性

        /// <summary>
        /// The setter stores the value without clamping it to MinValue or MaxValue. While the text
        /// box has focus the unit is omitted, to match the unit-free text being edited. For
        /// example, -3.5 with two places shows "-3.50dB" when unfocused, and -60 with MinValueText
        /// "Off" shows "Off".
        /// </summary>
        [DefaultValue(0), Description("控件的实际值"), Category("附加属性")]
        public float Value
        {
            get { return _value; }
            set
            {
                _value = value;                               
                // Exact float equality; it holds for stepping and validation because both clamp to
                // _minValue itself.
                if (_value == _minValue && _minValueText != "")
                {
                    BaseText.Text = _minValueText;
                }
                else
                {
                    if (BaseText.Focused)
                    {
                        BaseText.Text = _value.ToString("N" + _places);
                    }
                    else
                    {
                        BaseText.Text = _value.ToString("N" + _places) + _unit;
                    }
                }              
            }
        }
   
        /// <summary>
        /// Get returns the raw displayed text, including the unit or the minimum text. Set parses
        /// the string and keeps the current value when parsing fails. For example, "-12" becomes
        /// -12, but "-12dB" does not parse and leaves the value unchanged. No range check is made,
        /// and the unit is always appended.
        /// </summary>
        [Browsable(false)]
        public override string Text
        {
            get { return BaseText.Text; }
            set
            {
                float f;
                if (!float.TryParse(value, out f)) f = _value;
                _value = f;
                if (_value == _minValue && _minValueText != "")
                {
                    BaseText.Text = _minValueText;
                }
                else
                {
                    BaseText.Text = _value.ToString("N" + _places) + _unit;
                }
            }
        }     
        #endregion      


        #region 控件外观属性
        //边框图片
        [Description("文本框背景"), Category("附加属性")] 
        public virtual Image BorderImage
        {
            // Painted as the background in the Normal, Leave and Up states, and in the Move and
            // Down states when the box is read-only.
            get { return _borderImage; }
            set
            {
                _borderImage = value;             
                Invalidate();	// Redraw control
            }
        }

        [Description("控件可用时文本框背景"), Category("附加属性")]
        public Image EnableBorderImage
        {
            // Takes effect at once only while enabled; otherwise it is stored until
            // OnEnabledChanged swaps it in.
            set
            {
                _enableBorderImage = value;
                if (Enabled)
                    BorderImage = value;
            }
            get { return _enableBorderImage; }
        }

        [Description("控件不可用时文本框背景"), Category("附加属性")]
        public Image DisableBorderImage
        {
            // Takes effect at once only while disabled; otherwise it is stored until
            // OnEnabledChanged swaps it in.
            set
            {
                _disableBorderImage = value;
                if (!Enabled)
                    BorderImage = value;
            }
            get { return _disableBorderImage; }
        }
        
        //最小值显示的字符串
        [DefaultValue(""),
        Description("显示最小值时用来替换原文本的字符串"), Category("附加属性")]
        public  string MinValueText
        {
            get { return _minValueText;}
            // Re-renders at once, so changing the text while the value sits at the minimum shows
            // the new text immediately.
            set
            {
                _minValueText = value;                            
                if (_value == _minValue && _minValueText != "")
                {
                    BaseText.Text = _minValueText;
                }
                else
                {
                    BaseText.Text = _value.ToString("N" + _places) + _unit;
                }              
            }
        } 
        //单位属性
        [Description("单位"), Category("附加属性"),DefaultValue("dB")] 
        public string Unit
        {
            get { return _unit; }
            // BaseText_Validated and BaseText_GotFocus remove the unit with a plain string
            // Replace, so every occurrence of this string in the text is stripped before parsing.
            set
            {
                _unit = value;                
                if (_value == _minValue && _minValueText != "")
                {
                    BaseText.Text = _minValueText;
                }
                else
                {
                    BaseText.Text = _value.ToString("N" + _places) + _unit;
                }                
            }
        }

        //最大值属性
        [Description("最大值"),
        Category("附加属性"),DefaultValue(0)]
        public float MaxValue
        {
            get { return _maxValue; }
            // No comparison with MinValue and no reformatting; an out-of-range current value is
            // only pulled back on the next validation or step.
            set { _maxValue = value; }
        }

        //最小值属性
        [Description("最小值"),
        Category("附加属性"),DefaultValue(-60)]
        public float MinValue
        {
            get { return _minValue; }
            // Rejected with a message box when above MaxValue, and the old minimum is kept. With
            // the defaults (max 0), setting MinValue to 10 fails; set MaxValue to 100 first.
            set
            {
                if (value > _maxValue)
                {
                    MessageBox.Show("最小值不能大于最大值！", "错误", MessageBoxButtons.OK,
                MessageBoxIcon.Error);
                }
                else
                    _minValue = value;
            }
        }
        //只读属性
        [Description("控制能否更改编辑控件中的文本。"), Category("附加属性")]
        public virtual bool ReadOnly
        {
            // When true, this also disables spin clicks, wheel and key stepping, hover imagery and
            // unit stripping on focus, because those handlers check BaseText.ReadOnly.
            get { return BaseText.ReadOnly; }
            set { BaseText.ReadOnly = value; }
        }
        //步长属性
        [Description("步进值"), 
        Category("附加属性"),DefaultValue(10)]
        public float Increment
        {
            get { return _increment; }
            set
            {
                // Zero or negative steps are refused with a message box, which keeps every step
                // moving the value.
                if (value <= 0)
                {
                    MessageBox.Show("步进值须大于0！", "错误", MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                }
                else
                    _increment = value;
            }
        }

        //显示小数位
        [Description("指定显示的小数位"), 
        Category("附加属性"),DefaultValue(2)]
        public int Places
        {
            get { return _places; }
            set
            {
                // Negative counts are refused. Zero switches the text box to integer input, and
                // the value is rendered with N0: for example, 3.7 displays as "4dB" while _value
                // stays 3.7.
                if (value < 0)
                {
                    MessageBox.Show("小数位显示不能小于0！", "错误", MessageBoxButtons.OK,
                MessageBoxIcon.Error);
                }
                else
                {
                    _places = value;
                    if (value == 0)
                    {
                        BaseText.InputTypeSet = MyBaseTextBox.Inputtype.Integer;
                    }
                    else
                    {
                        BaseText.InputTypeSet = MyBaseTextBox.Inputtype.Decimal;
                    }
                    if (_value == _minValue && _minValueText != "")
                    {
                        BaseText.Text = _minValueText;
                    }
                    else
                    {
                        BaseText.Text = _value.ToString("N" + _places) + _unit;
                    }
                }
            }
        }

        //显示上下控制按钮属性
        [Description("是否显示UpDown按钮"), Category("附加属性"),DefaultValue(true)]
        public bool ShowUpDown
        {
            get { return _showUpDown; }
            set
            {
                // Spin buttons and the drop-down button are exclusive: turning this on hides the
                // drop-down button, but turning it off does not show it.
                if (value)
                {
                    _showDownButton = false;
                }
                _showUpDown = value;
                PositionTextBox();
                Invalidate();
            }
        }

        //是否显示控件的边框
        [Description("是否显示控件的边框效果"), Category("附加属性"), DefaultValue(true)]
        public bool ShowBorder
        {
            get { return _showBorder; }
            set
            {
                // The early return skips a repaint when nothing changes. Layout is not redone
                // here; PositionTextBox only picks up the new setting on the next size or font
                // change.
                if (_showBorder == value) return;
                _showBorder = value;
                Invalidate(false);
            }
        }
        #endregion

        
        #region 文本框外观属性
        [Description("此组件的前景色，用于显示文本。"), Category("附加属性")]
        public virtual Color ForeColor
        {
            // Returns the text box colour, which is red while the box is being edited.
            // base.ForeColor keeps the normal colour that BaseText_Validated restores.
            get
            {
                return BaseText.ForeColor;
            }
            set
            {
                base.ForeColor = value;
                BaseText.ForeColor = base.ForeColor;
            }
        }

        //文本对齐方式
        [Description("指示应该如何对齐编辑控件的文本。"), Category("附加属性")]
        public virtual HorizontalAlignment TextAlign
        {
            get { return BaseText.TextAlign; }
            set { BaseText.TextAlign = value; }
        }

        //此组件的背景色，用于显示文本。
        [Description("此组件的前景色，用于显示文本。"), Category("附加属性")]
        public virtual Color BackColor
        {
            get { return base.BackColor; }
            // Passed to the text box only while enabled; while disabled it is kept in
            // base.BackColor and applied by OnEnabledChanged when the control is enabled again.
            set
            {
                base.BackColor = value;
                if (Enabled)
                {
                    BaseText.BackColor = base.BackColor;
                    Invalidate();
                }
            }
        }

        //此组件可用时的文本框的背景色
        [Description("此组件可用时的文本框的背景色，控件背景颜色。"), Category("附加属性")]
        public Color TextDisableBackColor
        {
            // The reverse of BackColor: the text box uses it only while the control is disabled,
            // and OnEnabledChanged applies it on disabling.
            set
            {
                if (!Enabled)
                {
                    BaseText.BackColor = value;
                    Invalidate();
                }
                _disableBackColor = value;
            }
            get { return _disableBackColor; }
        }
        #endregion
        
        //文本框下拉按钮的图标属性（因为不好识别检测到的像素值大小，所以组装功能在此处刚基本作废了）
        [Description("文本框下拉按钮的图标"), Category("附加属性")]
        [Browsable(false)]
        private Image DownButtonIcon
        {
            // Assigns the spin icon field, whose width positions the spin areas and sets the text
            // box width, then repaints the lower spin area and redoes the layout.
            set
            {
                _downSpinIcon = value;
                Invalidate(DownSpinButtonRect1);
                PositionTextBox();
            }
            get { return _downSpinIcon; }
        }

        //文本框是否显示向下按钮属性
        [Description("文本框是否显示向下按钮"), Category("附加属性")]
        public virtual bool ShowDownButton
        {
            // Turning this on hides the spin buttons; the drop-down button is then drawn and
            // hit-tested only if _downButtonIcon loaded.
            get { return _showDownButton; }
            set
            {
                if (value)
                {
                    _showUpDown = false;
                }
                _showDownButton = value;
                PositionTextBox();
                Invalidate();
            }
        }
        //重新定义光标
        public override Cursor Cursor
        {
            get { return _cursor; }
            set { _cursor = value; }
        }

        //文本鼠标初始状态
        protected virtual EMouseState MouseState
        {
            get { return _mouseState; }
            // Every assignment repaints the whole control, so mouse moves over the border repaint
            // it each time.
            set
            {
                _mouseState = value;
                Invalidate();
            }
        }

        //文本框向下按钮鼠标初始状态
        protected virtual EMouseState DownButtonMouseState
        {
            get { return _downButtonMouseState; }
            set
            {
                _downButtonMouseState = value;
                Invalidate();
            }
        }


        //向上按钮图片的区域属性
        protected virtual Rectangle UpSpinButtonRect
        {
            // Right-aligned by the down icon's width, 20 wide, in the upper half. With Width 118,
            // Height 24 and a 20-pixel icon this gives (98,2,20,10), and the lower half gives
            // (98,12,20,10).
            get
            {
                return new Rectangle
                    (Width - _downSpinIcon.Width, 2, 20, Height / 2 - 2);
            }
        }

        //向下按钮图片的区域属性
        protected virtual Rectangle DownSpinButtonRect1
        {
            get
            {
                return new Rectangle
                    (Width - _upSpinIcon.Width, Height / 2, 20, Height / 2 - 2);    
            }
        }

        //文本框向下按钮图片的区域属性
        protected virtual Rectangle DownButtonRect
        {
            get
            {
                // Without an icon, the rectangle starts at x = Width, just outside the client
                // area, so mouse hit tests never succeed.
                if (_downButtonIcon != null)
                {
                    return new Rectangle
                   (Width - _downButtonIcon.Width, 2, 20, 20);
                }
                else
                {
                    return new Rectangle
                    (Width, 3, 20, 20);
                }
            }
        }

        #endregion

        #region 内部方法     
        //自定义文本事件
        private void InitEvents()
        {
            // Each handler forwards the text box event to the matching On... method, so
            // subscribers to this control also see events that happen inside the text box.
            BaseText.MouseMove += BaseText_MouseMove;
            BaseText.MouseDown += BaseText_MouseDown;
            BaseText.MouseLeave += BaseText_MouseLeave;
            BaseText.KeyDown += BaseText_KeyDown;
            BaseText.KeyPress += BaseText_KeyPress;
            BaseText.KeyUp += BaseText_KeyUp;
            BaseText.TextChanged += BaseText_TextChanged;
            BaseText.GotFocus += BaseText_GotFocus;
            BaseText.LostFocus += BaseText_LostFocus;
            BaseText.Click += BaseText_Click;
            BaseText.MouseHover += BaseText_MouseHover;
            BaseText.Validated += BaseText_Validated;
            
        }
        /// <summary>
        /// Called on size, font and button-mode changes. With the border and spin buttons, the text
        /// box is Width minus the icon width minus 4 wide, and the control height is the text box
        /// height plus 10. For example, a 14-pixel box gives a 24-pixel control with the box at
        /// (4,5). Without the border, the control shrinks to the text box.
        /// </summary>
        protected virtual void PositionTextBox()
        {
            // Changing Width or Height here raises OnSizeChanged, which re-enters this method; the
            // nested pass computes the same sizes, so it settles.
            if (Width < 24)
            {
                Width = 24;
            }
            if (ShowBorder)
            {
                if (_showUpDown)
                {
                    BaseText.Width = Width - _downSpinIcon.Width - 4;
                    Height = BaseText.Height + 10;
                    BaseText.Location = new Point(4, (Height - BaseText.Height) / 2);
                }
                else
                {
                    if (_downSpinIcon != null && _showDownButton)
                    {
                        BaseText.Width = Width - _downSpinIcon.Width - 4;
                        BaseText.Height = Height - 10;
                        BaseText.Location = new Point(4, (Height - BaseText.Height) / 2);
                    }
                    else
                    {
                        BaseText.Width = Width - 8;

                        BaseText.Height = Height - 10;
                        BaseText.Location = new Point(4, (Height - BaseText.Height) / 2);
                    }
                }
            }
            else
            {
                Height = BaseText.Height;
                BaseText.Width = Width;
                BaseText.Left = 0;
                BaseText.Top = 0;
            }
        }

        //绘制上下控件函数
        private void drawSjx(Graphics g, bool IsUp)
        {
            // The images are loaded from resources on each paint and disposed after drawing. The
            // field icons only supply widths for the hit rectangles.
            if (IsUp)
            {
                Rectangle rect = UpSpinButtonRect;
                    
                if (_upSpinMouseState == EMouseState.Down)
                {
                    using (Image img = AssemblyHelper.GetImage
                        (ControlMess.AppStyle + ".UpDownText." + "spin_pushed_up.png"))
                    {
                        DrawHelper.RendererBackground(g, rect, img, false);

                    }
                }
                else
                {
                    using (Image img = AssemblyHelper.GetImage
                        (ControlMess.AppStyle + ".UpDownText." + "spin_normal_up.png"))
                    {
                        DrawHelper.RendererBackground(g, rect, img, false);
                    }
                }
            }
            else
            {
                Rectangle rect = DownSpinButtonRect1;

                if (_downSpinMouseState == EMouseState.Down)
                {
                    using (Image img = AssemblyHelper.GetImage
                        (ControlMess.AppStyle + ".UpDownText." + "spin_pushed_down.png"))
                    {
                        DrawHelper.RendererBackground(g, rect, img, false);
                    }
                }
                else
                {
                    using (Image img = AssemblyHelper.GetImage
                        (ControlMess.AppStyle + ".UpDownText." + "spin_normal_down.png"))
                    {
                        DrawHelper.RendererBackground(g, rect, img, false);
                    }
                }
            }
        } 
        #endregion       
      
        #region 重写事件
       
        #region 文本框定义事件

        //重新加载离开事件
        protected void BaseText_MouseLeave(object sender, EventArgs e)
        {
            // Calls this class's OnMouseLeave override, which also resets the cursor and stops the
            // repeat timer.
            MouseState = EMouseState.Leave;
            OnMouseLeave(e);
        }

        //鼠标移动事件
        protected void BaseText_MouseMove(object sender, MouseEventArgs e)
        {
            // Only updates the hover highlight; the event itself is not forwarded.
            MouseState = EMouseState.Move;
            
        }

        //重写文本改变事件
        private void BaseText_TextChanged(object sender, EventArgs e)
        {
            // Raised on every edit. ValueChanged waits until the text is validated.
            OnTextChanged(e);
        }

        //失去焦点后判断输入的值是否符合要求，如不合法则恢复到原始值
        private void BaseText_Validated(object sender, EventArgs e)
        {
            // Runs on validation and on Enter. Empty text falls back to the current value, the
            // unit is stripped, and unparsable text keeps the current value. The result is clamped
            // and re-rendered, and ValueChanged fires only if the number changed. For example,
            // with range -60..0, typing "5" yields 0 and "0.00dB", and typing "-80" yields -60,
            // shown as MinValueText when set.
            BaseText.ForeColor = base.ForeColor;

            float temp = _value;
            string str = _value.ToString();
            if (BaseText.Text != "")
            {
                if (_unit != "")
                {
                    str = BaseText.Text.Replace(_unit, ""); //将字符串中的单位字符替换为空
                }
                else
                {
                    str = BaseText.Text;
                }
            }

            // The minimum text, such as "Off", does not parse, so it falls back to _value, which
            // is already the minimum.
            bool b = float.TryParse(str, out temp);
            if (!b) temp = _value;
            if (temp > _maxValue) temp = _maxValue;
            else if (temp < _minValue) temp = _minValue;
            if (temp == _minValue && _minValueText != "")
            {
                BaseText.Text = _minValueText;
            }
            else
            {
                BaseText.Text = temp.ToString("N" + _places) + _unit;
            }
            if (_value != temp)
            {
                _value = temp;
                OnValueChanged(e);
            }
            OnValidated(e);
        }

        //重写悬停事件（鼠标悬停）
        private void BaseText_MouseHover(object sender, EventArgs e)
        {
            OnMouseHover(e);
        }
        #endregion


        //文本框从新计算文本框的位置
        protected override void OnSizeChanged(EventArgs e)
        {
            // Keeps the text box placement in step with every resize, including those made inside
            // PositionTextBox.
            base.OnSizeChanged(e);
            PositionTextBox();
        }

        //画文本框
        protected override void OnPaint(PaintEventArgs e)
        {
            // With the border hidden, nothing is drawn here, including the spin and drop-down
            // buttons, leaving only the text box.
            base.OnPaint(e);
            if (!_showBorder) return;               
            Graphics g = e.Graphics;
            //设置光滑模式
            g.SmoothingMode = SmoothingMode.AntiAlias;
            //绘制区域图片（文本框左侧区域的弧度）
            
            switch (_mouseState)
            {
                    case EMouseState.Move:
                    // Editable boxes get the hover/pressed skin, loaded and disposed per paint;
                    // read-only boxes keep the plain border image.
                    if (! BaseText.ReadOnly)
                    {
                        using (Image imgMove = AssemblyHelper.GetImage
                       (ControlMess.AppStyle + ".UpDownText." + "move.png"))
                        {
                            DrawHelper.RendererBackground
                                   (g, ClientRectangle, imgMove, true);
                        }
                    }
                    else
                    {
                        DrawHelper.RendererBackground(g, ClientRectangle,
                       _borderImage, true);
                    }                      
                    break;
                    case EMouseState.Down:
                     if (!BaseText.ReadOnly)
                    {
                        using (Image imgDown = AssemblyHelper.GetImage
                           (ControlMess.AppStyle + ".UpDownText." + "move.png"))
                        {
                            DrawHelper.RendererBackground(g, ClientRectangle,
                           imgDown, true);
                        }
                    }
                    else
                    {
                        DrawHelper.RendererBackground(g, ClientRectangle,
                       _borderImage, true);
                    }
                    break;
                    default:
                        DrawHelper.RendererBackground(g, ClientRectangle,
                       _borderImage, true);
                    break;
            }          

            //是否绘制上下控件
            if (_showUpDown)
            {
                drawSjx(g, true);
                drawSjx(g, false);
            }
            else
            {
                //是否绘制文本框下拉按钮
                if (_downButtonIcon != null && _showDownButton)
                {
                    Rectangle btnRec = DownButtonRect;

                    if (_downButtonMouseState == EMouseState.Down)
                    {
                         // Pushes the icon one pixel right and down while pressed, to give a
                         // sunken look.
                         btnRec.X += 1;                        
                         btnRec.Y += 1;
                    }
                    g.DrawImage(_downButtonIcon, btnRec, 0, 0, _downButtonIcon.Width,
                              _downButtonIcon.Height, GraphicsUnit.Pixel);
                }
            }
        }
        //鼠标移动事件
        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Fires only over the control's own surface, around the text box: the border and
            // button areas. The highlight is still set for read-only boxes, but the cursor change
            // is skipped.
            base.OnMouseMove(e);
            MouseState = EMouseState.Move;
            //如果是只读的话就算鼠标在三角形上面也不会变色等等一系列操作
            if (BaseText.ReadOnly) return;

            if (_showUpDown)
            {
                if (_downSpinIcon != null &&
                    ( DownSpinButtonRect1.Contains(e.Location) ||
                     UpSpinButtonRect.Contains(e.Location)))
                {
                    Cursor = Cursors.Hand;
                }
            }
            else
            {
                if (_downButtonIcon != null &&
                    DownButtonRect.Contains(e.Location))
                {
                    if (_showDownButton)
                        Cursor = Cursors.Hand;
                    else
                        Cursor = Cursors.Default;
                }
            }

        }
        //可用启用，实现可用和不可用的原始颜色的转换
        protected override void OnEnabledChanged(EventArgs e)
        {
            // Swaps both the text box colour and the border image between their enabled and
            // disabled variants; BorderImage repaints.
            base.OnEnabledChanged(e);
            if (Enabled)
            {
                BaseText.BackColor = base.BackColor;
                BorderImage = EnableBorderImage;
            }
            else
            {
                BaseText.BackColor = _disableBackColor;
                BorderImage = DisableBorderImage;
            }
        }

        //按下鼠标事件
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Focus moves to the text box first, even when read-only. Its GotFocus handler then
            // strips the unit, so a value set below is written without the unit.
            base.OnMouseDown(e);
            MouseState = EMouseState.Down;
            BaseText.Focus();
            if (BaseText.ReadOnly) return;
            if (e.Button != MouseButtons.Left)return;           
            //判断是否三角符号开启，如果是则通过上下三角计算
            if (_showUpDown)
            {
                float num = _value;
                // Records which spin half was hit (-1 down, 1 up, 0 none); tm_Tick repeats the
                // same step.
                _cbtn = 0;
                //如果显示不为空则判断是否包括矩形
                if (_downSpinIcon != null)
                {
                    //如果点击矩形坐标(鼠标位置)包括该矩形
                    if (DownSpinButtonRect1.Contains(e.Location))
                    {
                        _downSpinMouseState = EMouseState.Down;
                        // Steps from the current value and pins to the limit instead of
                        // overshooting. For example, -0.05 plus 0.1 with max 0 gives 0 rather than
                        // 0.05.
                        if (Value - _increment >= _minValue)
                        {
                            num -= _increment;
                        }
                        else
                        {
                            num = _minValue;
                        }
                        _cbtn = -1;
                    }
                }
                if (_upSpinIcon != null) 
                {
                    if (UpSpinButtonRect.Contains(e.Location))
                    {
                        _upSpinMouseState = EMouseState.Down;
                        if (Value + _increment <= _maxValue)
                        {
                            num += _increment;
                        }
                        else
                        {
                            num = _maxValue;
                        }
                        _cbtn = 1;
                    }
                }
                // At a limit num equals _value, so no events fire and the timer still starts but
                // changes nothing.
                if (num != _value)
                {
                    Value = num;
                    OnValueChanged(e);
                    if (UpDownClick != null)
                    {
                        UpDownClick(this, e);
                    }
                }
                //鼠标按下一直定时处理，处理200ms后变快
                time = DateTime.Now;
                // The timer runs only when a spin half was hit; OnMouseUp and OnMouseLeave stop
                // it.
                tm.Enabled = _cbtn != 0;
            }
            else
            {
                //判断是否文本框开启下拉按钮并且文本框绘制下拉图片是否更改为不为空
                if (_downButtonIcon != null && _showDownButton)
                {
                    if (DownButtonRect.Contains(e.Location))
                    {
                        DownButtonMouseState = EMouseState.Down;
                    }
                }
            }
        }
        int _cbtn = 0;
        //鼠标松开事件
        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Resets the interval to 200 ms, so the next press again waits before repeating fast.
            base.OnMouseUp(e);
            MouseState = EMouseState.Up;
            if (BaseText.ReadOnly) return;
            //将定时器禁用
            tm.Enabled = false;
            tm.Interval = 200;
            //判断是否三角按钮界面开启
            if (_showUpDown)
            {
                //文本框三角形按钮都开启则，上下按钮三角恢复初始状态
                if (_downSpinIcon != null)
                {
                    _downSpinMouseState = EMouseState.Up;
                }
                if (_upSpinIcon != null)
                {
                    _upSpinMouseState = EMouseState.Up;
                }
            }
            else
            {
                //下拉按钮界面是否开启并且下拉按钮图片不为空
                if (_downButtonIcon != null && _showDownButton)
                {
                    DownButtonMouseState = EMouseState.Up;
                    // The click counts on the release position only: the left button must be
                    // released inside the drop-down rectangle.
                    if (e.Button == MouseButtons.Left && DownButtonRect.Contains(e.Location))
                        OnIconClick();
                }
            }
        }
        //鼠标完全离开区域后恢复初始状态
        protected override void OnMouseLeave(EventArgs e)
        {
            // Leaving the control also stops the spin timer, so a held button does not keep
            // stepping once the pointer leaves.
            base.OnMouseLeave(e);
            MouseState = EMouseState.Leave;
            Cursor = Cursors.Default;
            //将定时器禁用
            tm.Enabled = false;
            tm.Interval = 200;
        }

        

        //当文本字体发该是后的事件
        protected override void OnFontChanged(EventArgs e)
        {
            // A font change alters the text box height, which PositionTextBox uses to recompute
            // the control height.
            base.OnFontChanged(e);
            PositionTextBox();
            Invalidate();
        }
        //重写OnGotFocus方法
        bool _focus = false;
        /// <summary>
        /// Passes the event on only when BaseText_GotFocus has just armed _focus, then disarms it,
        /// so subscribers see GotFocus only when the inner box gains focus while editable.
        /// </summary>
        protected override void OnGotFocus(EventArgs e)
        {
            if (!_focus) return;
            base.OnGotFocus(e);
            _focus = false;
        }
        //重写OnLostFocus方法
        bool _lostfocus = false;
        /// <summary>
        /// Same one-shot gate as OnGotFocus, armed by BaseText_LostFocus on each focus loss.
        /// </summary>
        protected override void OnLostFocus(EventArgs e)
        {
            if (!_lostfocus) return;
            base.OnLostFocus(e);
            _lostfocus = false;
        }

        //重写自定义文本框方法
        private void BaseText_GotFocus(object sender, EventArgs e)
        {
            // The red text marks edit mode; the unit is removed so the user edits a bare number,
            // and BaseText_Validated restores the colour and unit.
            if (!BaseText.ReadOnly)
            {
                BaseText.ForeColor = System.Drawing.Color.Red;
                if (_unit != "")
                {
                    BaseText.Text = BaseText.Text.Replace(_unit, ""); //将字符串中的单位字符替换为空
                }
                _focus = true;
                OnGotFocus(e);
            }
        }

        /// <summary>
        /// Counts clicks since the box got focus; only the first click selects all text, so later
        /// clicks place the caret normally.
        /// </summary>
        int clickNum = 0;
        private void BaseText_LostFocus(object sender, EventArgs e)
        {
            //失去焦点则将点击次数归零
             clickNum = 0;
             // Arms the one-shot gate so that OnLostFocus forwards this loss to subscribers.
             _lostfocus = true;
            OnLostFocus(e);
        }
        private void BaseText_Click(object sender, EventArgs e)
        {
            //点击文本框进行全选操作
            if (clickNum == 0)
            {
                BaseText.SelectAll();
                clickNum++;
            }
            OnClick(e);
        }
        // 鼠标滚动实现文本框字符串增加减少，类似于UP/DOWN，不需要获得焦点
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            // Each wheel event moves one step whatever the size of Delta: +120 or +240 both add
            // one increment, and zero or negative subtracts one.
            if (!BaseText.ReadOnly)
            {
                bool add = false;
                if (e.Delta > 0)
                    add = true;
                setValue(add, e);
            }
            base.OnMouseWheel(e);
        }

        //字符串改变后进行相加减操作
        void setValue(bool isAdd, EventArgs e)
        {
            // Shared by the wheel and the arrow keys. It clamps to the exact limits: for example,
            // -59.95 minus 0.1 gives -60, and that exact minimum lets the MinValueText rule apply.
            // ValueChanged fires only when the result differs from the current value.
            float value = _value;
            //根据isAdd判断增加或减少
            if (isAdd)
            {
                value += _increment;
                if (value > _maxValue)
                {
                    value = _maxValue;
                }
            }
            else
            {
                value -= _increment;
                if (value < _minValue)
                {
                    value = _minValue;
                }
            }
            if (value != Value)
            {
                Value = value;
                OnValueChanged(e);
            }
        }
        //当键盘敲下时的事件触发
        private void BaseText_KeyDown(object sender, KeyEventArgs e)
        {
            if (!BaseText.ReadOnly)
            {
                // The checks below use the Windows virtual-key codes 33/38 for PageUp/Up, 34/40
                // for PageDown/Down, and 13 for Enter.
                int i = e.KeyValue;
                //PageUp或向上键
                if (i == 33 || i == 38)
                {
                    setValue(true, e);
                }
                else if (i == 34 || i == 40)
                {
                    setValue(false, e);
                }
                //回车键,实现回车主动响应相应事件函数
                else if (i == 13)
                {                   
                    // Enter validates at once, clamping and formatting the typed text; KeyPress
                    // then sends Tab to move focus on.
                    BaseText_Validated(BaseText, e);
                }
            }
            OnKeyDown(e);
        }
        //自定义文本框敲下键盘事件。回车键时实现敲下Tab键
        private void BaseText_KeyPress(object sender, KeyPressEventArgs e)
        {
            int i = Convert.ToInt32(e.KeyChar);
            if (i == 13)
            {
                // Moves focus to the next control in tab order, which ends editing after the
                // KeyDown handler has already validated.
                SendKeys.Send("{TAB}");
            }
            OnKeyPress(e);
         
        }
        //执行受保护的方法，触发KeyUp事件
        private void BaseText_KeyUp(object sender, KeyEventArgs e)
        {           
            OnKeyUp(e);
        }
        private void BaseText_MouseDown(object sender, MouseEventArgs e)
        {
            // Calls the base UserControl method directly, so a press inside the text box raises
            // MouseDown for subscribers without the spin, focus or pressed-state logic of this
            // class's override.
            base.OnMouseDown(e);
        }

        public override void Refresh()
        {
            // Reloads the skin images for the current ControlMess.AppStyle so that a style change
            // takes effect; the enabled and disabled border images are not reloaded.
            _borderImage =
             AssemblyHelper.GetImage(ControlMess.AppStyle + ".UpDownText." + "normal.png");

            //定义向下按钮的图片
            _downSpinIcon = AssemblyHelper.GetImage(
                ControlMess.AppStyle + ".UpDownText." + "spin_normal_down.png");
            //定义向上按钮的图片
            _upSpinIcon = AssemblyHelper.GetImage(
                ControlMess.AppStyle + ".UpDownText." + "spin_normal_up.png");

            //定义向下按钮的图片2
            _downButtonIcon = AssemblyHelper.GetImage(
                ControlMess.AppStyle + ".UpDownText." + "down.png");
            base.Refresh();
        }

        #endregion
        #region 增加定时器

        /// <summary>
        /// A Windows Forms timer ticks on the UI thread, so tm_Tick can update the text box
        /// directly.
        /// </summary>
        System.Windows.Forms.Timer tm = new System.Windows.Forms.Timer();
        /// <summary>
        /// Set on each spin press; tm_Tick measures elapsed time from it.
        /// </summary>
        DateTime time;
        void tm_Tick(object sender, EventArgs e)
        {
            // TimeSpan ticks are 100-nanosecond units, so 500 is 50 microseconds. The first tick
            // arrives about 200 ms after the press, so from then on the interval is 20 ms: one
            // step on press, the next after 200 ms, then every 20 ms.
            if (DateTime.Now.Subtract(time).Ticks > 500) tm.Interval = 20 ;
            //判断是否三角符号开启，如果是则通过上下三角计算
            float num = _value;
            // Repeats the step chosen in OnMouseDown, and re-marks the pressed half so it keeps
            // drawing as pushed.
            if (_cbtn == -1)
            {
                _downSpinMouseState = EMouseState.Down;
                if (Value - _increment >= _minValue)
                {
                    num -= _increment;
                }
                else
                {
                    num = _minValue;
                }
            }
            else if (_cbtn == 1)
            {
                _upSpinMouseState = EMouseState.Down;
                if (Value + _increment <= _maxValue)
                {
                    num += _increment;
                }
                else
                {
                    num = _maxValue;
                }
            }
            // Once a limit is reached, the steps stop changing the value, so no further
            // ValueChanged or UpDownClick events fire even though the timer keeps running until
            // release.
            if (num != _value)
            {
                Value = num;
                OnValueChanged(e);
                if (UpDownClick != null)
                {
                    UpDownClick(this, e);
                }
            }

        }
        #endregion
      
    }
}
