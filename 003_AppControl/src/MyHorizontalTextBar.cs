/*
 * Combines a painted caption, a MyUpDownText box and a MyTrackBar into one control that edits a
 * float value. The caption is drawn at the top left, the text box fills the rest of the top row
 * and the track bar spans the full width beneath it. SetControlSize recomputes this layout
 * whenever the text, the font, the text-box width or the control size changes. The track bar works
 * in hundredths: each float is multiplied by 100 into its int range, and values read back from it
 * are divided by 100. Bar scrolls and text-box edits each update _value and the other child, then
 * raise ValueChanged if the value moved, while the children's mouse and click events are re-raised
 * with this control as sender. OnPaint draws the border, the caption and, through DrawTick,
 * labelled tick marks beside the track bar.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;

using AppHelper;

namespace AppControl
{
    /// <summary>
    /// Description for MyHorizontalTextBar.
    /// </summary>
    public class MyHorizontalTextBar : System.Windows.Forms.UserControl,IText
    {
        /// <summary>
        /// Selects how DrawTick draws the scale. Standard draws an equal line with a numeric label
        /// at every whole step of the range. Precision draws a long labelled line with a shadow
        /// every _tickFrequency steps and a short unlabelled line in between.
        /// </summary>
        public enum TickMode
        { 
            Standard,
            Precision
        } 
        //自定义的组件

        #region CommonAttribute
        //组件的其他属性
        private string  _controlIndex; //表示该控件的身份标识

        //标题字体
        private Font _textFont = new System.Drawing.Font("Arial",9,FontStyle.Regular);
        //标题文本颜色
        private Color _textColor = Color.DimGray;

        /// <summary>
        /// The range defaults are pushed to tBar at construction but not to upDowTxt. upDowTxt keeps the
        /// designer's range of -60 to 0 and its Value of 0 until the matching properties are set.
        /// </summary>
        private float _value = -40.0F;			//默认值
        /// <summary>
        /// Range limits in user units. The track bar holds them times 100, so these defaults become
        /// -4000 and 1500. DrawTick uses their distance (55 here) as the number of tick steps.
        /// </summary>
        private float _maxValue = 15.0F;//滑块的最大值
        private float _minValue = -40.0F;//滑块的最小值
        /// <summary>
        /// Chooses where DrawTick draws: Both draws on both sides, TopLeft on the left only and
        /// BottomRight on the right only. None, or any other value, draws no ticks. It is separate
        /// from tBar's own TickStyle, which the designer sets to Both.
        /// </summary>
        private TickStyle _tickStyle = TickStyle.None;	//组件样式
        /// <summary>
        /// Sets how many steps lie between long labelled ticks in Precision mode, and it also sets
        /// tBar.LargeChange times 100. A value of 0 makes Mod return false, so only a last tick on
        /// a whole-number range is long.
        /// </summary>
        private int _tickFrequency = 5;//在刻度线间的的位置数
        private int _upDownTextWith = 70;//UpDownText的宽度
        /// <summary>
        /// Step used for arrow keys and the mouse wheel. When it is set through SmallChange, 1.0
        /// becomes a track bar SmallChange of 100 and a text-box Increment of 1.0.
        /// </summary>
        private float _smallChange = 1.0F;//滑块为响应键盘输入（箭头键）而移动的位置数
        /// <summary>
        /// Decimal places shown by the text box; the Places setter refuses negative counts.
        /// </summary>
        private int _places = 1;//指定显示的小数位
        private bool _readonly = false;//只读
        private TickMode _tickType = TickMode.Standard;//刻度样式
        private int _channelId = 0; //通道编号
        private string _channelName=""; //通道名称
        private int _modAddr = 0;//模块地址
        /// <summary>
        /// Long ticks run this many pixels outward from tBar's edge, and the labels sit beyond
        /// them.
        /// </summary>
        private int _tickMaxLength = 12;              //刻度条最大长度
        /// <summary>
        /// Extra pixels added to the first tick's y position and taken off the height the ticks are
        /// spread over.
        /// </summary>
        private int _trackPadding = 3;                   //刻度条padding
        private Color _tickColor = Color.Black;     //刻度条颜色
        private BorderStyle _borderStyle = BorderStyle.None;//边框样式
        /// <summary>
        /// Multiplied by 100 into tBar.LargeChange, the same property TickFrequency writes, so
        /// whichever of the two was set last decides the page step.
        /// </summary>
        private int _tickLargeStep = 1;//刻度最大格步进值
        #endregion
        
        /// <summary>
        /// Left margin of the caption in pixels. SetControlSize subtracts it twice from the width
        /// left for the text box.
        /// </summary>
        int x_txtstar=6;//文字开始坐标

        #region 回调函数

        /// <summary>
        /// Raised by tBar_Scroll and upDowTxt_ValueChanged when the value moved. The Value,
        /// MinValue and MaxValue setters do not raise it themselves.
        /// </summary>
        [Description("控件的Value值改变时触发")]
        [Category("附加属性")]
        public event EventHandler ValueChanged=null;
        [Description("点击文本框右边的上下按钮时触发")]
        [Category("附加属性")]
        public event EventHandler UpDowClick=null;
        /// <summary>
        /// Set when the text box loses focus. OnLostFocus lets the control's own focus loss through
        /// only while this is set, then clears it.
        /// </summary>
        bool _lostfocus = false;
        [Description("点击TrackBar上的画片松开鼠标时触发")]
        [Category("附加属性")]
        public event MouseEventHandler BarMouseUp=null;
        [Description("在TrackBar的滑片上滑动鼠标时触发")]
        [Category("附加属性")]
        public event MouseEventHandler BarMouseMove=null;
        #endregion
        
        /// <summary>
        /// Vertical offset used by DrawTick. Half of it is added to the first tick's y position,
        /// and all of it is taken off the height the ticks are spread over.
        /// </summary>
        float offsety =25.0F;//滑块的宽度
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Wires the children's events after InitializeComponent has created them. It then pushes
        /// the default range and back color into tBar and lays out the children.
        /// </summary>
        public MyHorizontalTextBar()
        {
            InitializeComponent();
            tBar.Scroll += new EventHandler(tBar_Scroll);//Scroll事件，标签随拖杆的滑块位置改变
            tBar.MouseUp+=new MouseEventHandler(tBar_MouseUp);
            tBar.MouseMove+=new MouseEventHandler(tBar_MouseMove);
            tBar.MouseWheel+=new MouseEventHandler(tBar_MouseWheel);
            upDowTxt.ValueChanged+=new EventHandler(upDowTxt_ValueChanged);
            upDowTxt.UpDownClick+=new EventHandler(upDowTxt_Click);
            upDowTxt.KeyPress+=new KeyPressEventHandler(upDowTxt_KeyPress);
            upDowTxt.LostFocus+=new EventHandler(upDowTxt_LostFocus);
    
            tBar.BackColor = this.BackColor;
            // Scaled by 100, so -40 gives -4000 and 15 gives 1500. Minimum is assigned before
            // Maximum.
            tBar.Minimum = Convert.ToInt32(_minValue*100);
            tBar.Maximum = Convert.ToInt32(_maxValue*100);
            SetControlSize();
         }
        #region 属性方法

        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("附加属性")]
        [Description("文本")]
        public override string Text
        {
            set
            {
                // The caption width decides where the text box starts, so a new Text re-runs the
                // layout before repainting.
                base.Text=value;
                SetControlSize();
                this.Invalidate();
            }
            get{return base.Text;}
        }
      
        [DefaultValue(typeof(TickMode),"Standard")]
        [Description("刻度样式")]
        [Category("附加属性")]
        public TickMode TickType 
        {
            get {return _tickType;}
            set 
            {
                _tickType=value;
                this.Invalidate();
            }
        }
        [DefaultValue(typeof(Color), "DimGray")]
        [Description("文本颜色")]
        [Category("附加属性")]
        public Color TextColor
        {
            set
            {
                _textColor=value;
                this.Invalidate();
            }
            get{return _textColor;}
        }
        [DefaultValue(typeof(Font), "Arial, 10pt, style=Bold")]
        [Description("标题字体")]
        [Category("附加属性")]
        public Font TextFont
        {
            set
            {
                _textFont = value;
                // A new font changes the measured caption width, so the layout is recomputed just
                // as for Text.
                SetControlSize();
                this.Invalidate();
            }
            get{ return _textFont; }
        }
        [DefaultValue("")]
        [Description("单位")]
        [Category("附加属性")]
        public string Unit
        {
            // Stored only in the text box; this control keeps no copy.
            get{ return upDowTxt.Unit; }
            set{ upDowTxt.Unit=value; }
        }
      
        [DefaultValue(false)]
        [Description("只读")]
        [Category("附加属性")]
        public bool ReadOnly
        {
            set
            {
                _readonly=value;	
                upDowTxt.ReadOnly=_readonly;
                // A read-only control also disables the track bar so it can't be dragged.
                tBar.Enabled=!_readonly;
            }
            get{return _readonly;}
        }

        [Description("最大值")]
        [Category("附加属性")] 
        public float MaxValue
        {
            set
            {
                _maxValue =value;
                // Keeps the three copies of the upper limit in step: the field, tBar in hundredths
                // and the text box in units.
                tBar.Maximum=Convert.ToInt32(_maxValue*100);
                upDowTxt.MaxValue=_maxValue;
                // A value above the new limit is pulled down through the Value setter, which
                // pushes it to both children.
                if( Value > _maxValue )
                {
                    Value = _maxValue;
                }

                this.Invalidate();
            }
            get
            {				
                return _maxValue;
            }
        }

        [Description("最小值")]
        [Category("附加属性")] 
        public float MinValue
        {
            set
            {
                _minValue =value;
                tBar.Minimum=Convert.ToInt32(_minValue*100);
                upDowTxt.MinValue=_minValue;
                // Mirrors MaxValue: a value below the new lower limit is raised to it through
                // Value.
                if( Value < _minValue )
                {
                    Value = _minValue;
                }
            
                this.Invalidate();
            }
            get
            {				
                return _minValue;
            }
        }	

        [Description("控件滑块的值")]
        [Category("附加属性")] 
        public float Value
        {
            // Stores the value, clamped to MinValue and MaxValue, and pushes it to both child
            // controls.
            set
            {
                _value=Math.Max(_minValue, Math.Min(_maxValue, value));	
                upDowTxt.Value=_value;
                // Convert.ToInt32 rounds to the nearest int, with ties going to even, so 2.5
                // becomes 250. If upDowTxt reports the new value through its own event,
                // upDowTxt_ValueChanged runs before this line, while tBar is still at the old
                // position.
                tBar.Value =Convert.ToInt32(_value*100);
            }
            get{return _value;}
        }	

        [Description("指示在TrackBar哪些位置显示刻度")]
        [Category("附加属性")] 
        public TickStyle TickStyle
        {
            // Only stores the style and repaints; tBar's own TickStyle is left as it was.
            set
            {
                _tickStyle=value;	
                this.Invalidate();
            }
            get
            {
                return _tickStyle;
            }
        }

        [Description("指示在TrackBar刻度线间的位置数")] 
        [Category("附加属性")] 
        public int TickFrequency
        {
            set
            {
                _tickFrequency=value; 
                // LargeChange is in hundredths, so 5 becomes 500. TickLargeStep writes the same
                // property.
                tBar.LargeChange=Convert.ToInt32(_tickFrequency*100);
                this.Invalidate();

            }
            get{return _tickFrequency;}
        }	

        [Description("UpDownText的宽度")] 
        [Category("附加属性")] 
        public int UpDownTextWith
        {
            set
            {
                _upDownTextWith=value; 
                upDowTxt.Width = _upDownTextWith;
                // SetControlSize then sets upDowTxt.Width again from the control width and the
                // caption width. The child's width therefore comes from the layout, while
                // _upDownTextWith keeps the value it was given.
                SetControlSize();
            }
            get{return _upDownTextWith;}
        }

        [Description("滑块为响应键盘输入（箭头键）而移动的位置数")]
        [Category("附加属性")] 
        public float SmallChange
        {
            set
            {
                _smallChange=value;	
                // Scaled like the range, so 0.5 becomes 50. tBar_MouseWheel moves the bar by this
                // amount.
                tBar.SmallChange=Convert.ToInt32(_smallChange*100);
                upDowTxt.Increment=_smallChange;
            }
            get{return _smallChange;}
        }

        [DefaultValue(0)]
        [Description("指定显示的小数位")] 
        [Category("附加属性")] 
        public virtual int Places
        {
            set
            {	
                // Negative counts are refused with an error box and the previous value stays. Zero
                // is accepted.
                if(value>=0)
                {
                    _places=value;
                    upDowTxt.Places=_places;
                }
                else
                {
                    MessageBox.Show("小数位显示不能小于0！","错误",MessageBoxButtons.OK,MessageBoxIcon.Error);
                    return;
                }
            }
            get{return _places;}
        }

        [Description("表示该控件的身份标识")]
        [Category("附加属性")] 
        public string ControlIndex
        {
            // ControlIndex, ChannelId, ChannelName and ModAddr are only stored. Nothing in this
            // class reads them.
            set{ _controlIndex = value;}
            get{ return _controlIndex;}
        }
        [Description("通道序号")]
        [Category("附加属性")] 
        public int ChannelId
        {
            set{ _channelId = value;}
            get{ return _channelId;}
        }
        [Description("通道名称")]
        [Category("附加属性")] 
        public string ChannelName
        {
            set{ _channelName = value;}
            get{ return _channelName;}
        }
        [Description("模块地址")]
        [Category("附加属性")] 
        public int ModAddr
        {
            set{ _modAddr = value;}
            get{ return _modAddr;}
        }
        [Description("控件中的边框样式")]
        [Category("附加属性")] 
        public BorderStyle BorderStyle
        {
            set{ _borderStyle = value; this.Invalidate();}
            get{ return _borderStyle;}
        }
        /// <summary>
        /// Declared with new rather than override, so only assignments made through a
        /// MyHorizontalTextBar reference also recolor tBar. An assignment through a Control
        /// reference reaches only base.BackColor.
        /// </summary>
        public new Color BackColor
        {
            set
            {
                base.BackColor = value;
                tBar.BackColor = this.BackColor;
            }
            get{ return base.BackColor; }
        }

        [Description("控件中的TrackBar")]
        [Category("附加属性")] 
        public MyTrackBar TkBar
        {
            // Returns the child itself, so changes made through it bypass the syncing done by this
            // control's setters.
            get{ return tBar;}
        }
        [Description("控件中的MyUpDownText")]
        [Category("附加属性")] 
        public MyUpDownText UpDownText
        {
            get{return upDowTxt;}
        }

        [Description("是否显示文本的上下微调按钮")]
        [Category("附加属性")]
        public bool ShowUpDown
        {
            get{return upDowTxt.ShowUpDown;}
            set{upDowTxt.ShowUpDown = value;}
        }
        [DefaultValue("")]
        [Description("显示最小值时用来替换原文本的字符串")]
        [Category("附加属性")]
        public string MinValueText
        {
            set{upDowTxt.MinValueText=value;}
            get{return upDowTxt.MinValueText;}
        }
        [DefaultValue(100)]
        [Description("刻度最大格步进值")]
        [Category("附加属性")] 
        public int TickLargeStep
        {
            set
            {
                _tickLargeStep = value;
                // Overwrites any LargeChange that TickFrequency set before.
                tBar.LargeChange = _tickLargeStep * 100;
                this.Invalidate();
            }
            get{ return _tickLargeStep; }
        }
        [Description("指示拉杆控件按钮是否显示图片样式")]
        [Category("附加属性")] 
        public bool ButtonImage
        {
            // Forwarded to tBar; nothing is stored here.
            set{tBar.ButtonImage = value;}
            get{ return tBar.ButtonImage; }
        }
        #endregion
        #region 方法接口

        /// <summary>
        /// 得到标签的文本
        /// </summary>
        public string GetLableText()
        {
            string s = "";
            return s;
        }

        /// <summary>
        /// 设置标签的文本，格式为标签名称<>文本
        /// </summary>
        public void SetLableText(string NameAndTexts)
        {
           
        }

        #endregion
        private void SetControlSize()
        {
            // Measures the caption with _textFont so the text box can be placed right after it.
            // With width 221 and a caption 60 pixels wide, the text box gets 221 - 12 - 60 = 149
            // pixels at x = 66, and tBar fills all 221 pixels below it.
            Graphics g=this.CreateGraphics();
            SizeF textwith =  g.MeasureString(this.Text,_textFont);
            // Setting Height can raise SizeChanged and re-enter this method through OnSizeChanged.
            // If the children's heights are unchanged, the second pass assigns the same height and
            // recurses no further.
            this.Height=  tBar.Height + upDowTxt.Height;
            upDowTxt.Width = this.Width - x_txtstar*2 -(int)textwith.Width;
            upDowTxt.Location = new Point(x_txtstar + (int)textwith.Width,0) ;
            tBar.Width = this.Width;
            tBar.Location = new Point(0,upDowTxt.Height);
            g.Dispose();
        }
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // Refits the children to the new width and height after every resize.
            SetControlSize();
        }
        private void tBar_Scroll(object sender, EventArgs e)
        {	
            // tBar works in hundredths, so a bar value of -1250 becomes -12.5.
            _value=tBar.Value/100.0F;
   
            // Read before the push, so the comparison below can tell whether the text box held a
            // different value.
            float oldvalue = upDowTxt.Value;

            upDowTxt.Value=_value;
      
            // If upDowTxt raises its own ValueChanged during the assignment above and keeps the
            // value as given, upDowTxt_ValueChanged finds tBar already matching and raises
            // nothing. A scroll then produces a single ValueChanged.
            if (Value != oldvalue && ValueChanged!=null)
            {
                ValueChanged(this,e);
            }

		}

        private void upDowTxt_Click(object sender, EventArgs e)
        {
            if( UpDowClick!=null) UpDowClick(this,e);
        }
        

        private void upDowTxt_ValueChanged(object sender, EventArgs e)
        {
            _value = upDowTxt.Value;
            // Compares against the bar position in units. A value that tBar_Scroll has just
            // pushed, with tBar already at the same spot, is therefore neither echoed back nor
            // reported again.
            if (_value != tBar.Value / 100.0F)
            {
                // No clamping is done on this path before writing tBar. The value is rounded to
                // hundredths, so 1.23 gives 123.
                tBar.Value = Convert.ToInt32(_value * 100);
                if (ValueChanged != null)
                {
                    ValueChanged(this, e);
                }
            }
        }

        private void upDowTxt_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Raises this control's KeyPress for keys typed in the text box, so handlers on the
            // composite see them with this control as sender.
            base.OnKeyPress(e);
        }

        private void upDowTxt_LostFocus(object sender, EventArgs e)
        {
            // Calls the base OnLostFocus directly and skips the override below. The control's
            // LostFocus is raised now, and the flag stays set for the next framework call.
            this._lostfocus = true;
            base.OnLostFocus(e);

        }
        protected override void OnLostFocus(EventArgs e)
        {
            // Focus loss reported by the framework is swallowed unless the text box has lost focus
            // since the last pass. A call that passes raises LostFocus and clears the flag, so
            // each text-box focus loss lets at most one such call through.
            if (!this._lostfocus) return;
            base.OnLostFocus(e);
            this._lostfocus = false;
        }

        private void tBar_MouseUp(object sender, MouseEventArgs e)
        {
           if(BarMouseUp!=null) BarMouseUp(this,e);
        }

        private void tBar_MouseMove(object sender, MouseEventArgs e)
        {
            if( BarMouseMove!=null) BarMouseMove(this,e);
        }

        private void tBar_MouseWheel(object sender, MouseEventArgs e)
        {
            int oldValue = tBar.Value;
            // Only the sign of Delta is used. Each wheel event moves one SmallChange step, up for
            // a positive Delta and down otherwise, and the result is clamped to the bar's range.
            // For example, value 1450 with SmallChange 100 and maximum 1500 gives 1500, not 1550.
            if (e.Delta > 0)
            {
                oldValue += tBar.SmallChange;
                if (oldValue > tBar.Maximum)
                {
                    oldValue = tBar.Maximum;
                }
            }
            else
            {
                oldValue -= tBar.SmallChange;
                if (oldValue < tBar.Minimum)
                {
                    oldValue = tBar.Minimum;
                }                
            }
            // _value and upDowTxt are not touched here, and this handler raises no ValueChanged.
            tBar.Value = oldValue;
            

        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle r =this.ClientRectangle;
            Graphics g = e.Graphics;
            // 选择边框样式
            if (this._borderStyle == BorderStyle.Fixed3D)
            {
                // Fixed3D draws a sunken outer edge and FixedSingle a flat one around the whole
                // client area. None draws no border.
                ControlPaint.DrawBorder3D(e.Graphics, r, Border3DStyle.SunkenOuter);
            }
            else if (this._borderStyle == BorderStyle.FixedSingle)
            {
                ControlPaint.DrawBorder3D(e.Graphics, r, Border3DStyle.Flat);
            }
            if (this.BackgroundImage != null)
            {
                Image image = this.BackgroundImage;
                // Builds a bitmap from the background image using tBar's size and location and
                // assigns it to tBar. This replaces tBar's background on every paint.
                Bitmap subbitmap = ImageUtil.GetPart(image, 0, 0, tBar.Width, tBar.Height, tBar.Location.X, tBar.Location.Y);
                Image oldImage = tBar.BackgroundImage;
                tBar.BackgroundImage = subbitmap;
                // The previous background is disposed after the swap, so whatever image tBar held
                // before is released, even one assigned from outside.
                if (oldImage != null) oldImage.Dispose();
            }
            else
            {
                tBar.BackgroundImage = null;
            }
            // Measured again here with the paint Graphics. This matches the width that positions
            // the text box in SetControlSize.
            float textwith = g.MeasureString(this.Text, _textFont).Width;
            float textheight = g.MeasureString(this.Text, _textFont).Height;
            StringFormat lbl_format = new StringFormat(StringFormatFlags.FitBlackBox);
            lbl_format.Alignment = System.Drawing.StringAlignment.Center;
            lbl_format.LineAlignment = System.Drawing.StringAlignment.Center;
            // The caption rectangle starts at x_txtstar, 2 pixels down, and is as wide as the text
            // and as tall as the text box. The text is centered in it.
            g.DrawString(this.Text, this._textFont, new SolidBrush(this._textColor), new RectangleF(x_txtstar, 2, textwith, upDowTxt.Height), lbl_format);
            lbl_format.Dispose();
            //绘制刻度
            DrawTick(g);

        }


        private bool Mod (int a,int b)
        {
            // Math.IEEERemainder returns 0 when a is a multiple of b, so with b = 5 the steps 0,
            // 5, 10 and so on qualify. With b = 0 the result is NaN and the test is false.
            if(Math.IEEERemainder((double)a,(double)b)==0)return true;
            else return false;
        }

        private void DrawTick(Graphics g)
        {
            // TrackBar 一共分为多少格
            float ticktotalcount = Math.Abs(_maxValue - _minValue);
            // Spreads the ticks over tBar's height less offsety, _trackPadding and one pixel. With
            // height 45 and a range of -40 to 15 that is (45 - 25 - 3 - 1) / 55, about 0.29 pixels
            // per step. A zero range makes this float division give infinity or NaN rather than
            // throw.
            float tickinterval = (tBar.Height - offsety - _trackPadding - 1)/ ticktotalcount;
            float ticklarger = tBar.Bottom - offsety/2;
            float tickstart = 0;

            // Shadow lines are one pixel shorter than the long tick they follow.
            int tickSmallLength = _tickMaxLength - 1;

            // lineleft and lineright below sit this far outside tBar, so a long tick ends exactly
            // at the bar's edge.
            int tickSpace = _tickMaxLength; //实际线条与轨道线的距离
            StringFormat format = new StringFormat(StringFormatFlags.FitBlackBox);
            format.Alignment = System.Drawing.StringAlignment.Center;
            format.LineAlignment = System.Drawing.StringAlignment.Center;
            Font tickfont = new Font(SystemFonts.DefaultFont.Name,8);
            
            // Each variant repeats one loop: step x1 runs from 0 up to the range, y grows by
            // tickinterval per step, and the label is _maxValue minus the step. The first tick, at
            // the top, therefore shows the maximum.
            switch (_tickStyle)
            {
                case TickStyle.Both:
                    float startpos1 = tickinterval*0.5F;
                    bool ifGreatThan21 = startpos1 > 2f;
                    switch (_tickType)
                    { 
                        case TickMode.Precision:
                        using (Pen minorTickPen = new Pen(_tickColor,0.5F))
                        {
                            using (Pen majorTickPen = new Pen(_tickColor, 1))
                            {
                                using (Pen shadowpen = new Pen(Color.FromArgb(100, Color.DarkGray), 1))
                                {
                                    float lineleft = tBar.Left - tickSpace;
                                    float lineright = tBar.Right + tickSpace;
                                    // Both with Precision starts one pixel lower than the other
                                    // layouts, which subtract 1 here.
                                    tickstart = offsety / 2 + tBar.Top + _trackPadding;
                                    float y1 = tickstart;
                                    // The loop runs while x1 < range + 1, so a range of 55 gives
                                    // 56 ticks. A fractional range such as 55.5 gives 57, the last
                                    // one past the minimum.
                                    for (int x1 = 0; x1 < ticktotalcount + 1; x1++)
                                    {
                                        y1 = tickinterval * x1 + tickstart;
                                        // This compares an int with the float range, so the last
                                        // tick is forced long only when the range is a whole
                                        // number.
                                        if (Mod(x1, _tickFrequency) || x1 == ticktotalcount)
                                        {
                                            //绘制长线
                                            g.DrawLine(majorTickPen, new PointF(lineleft, y1), new PointF(lineleft + _tickMaxLength, y1));
                                            g.DrawLine(shadowpen, new PointF(lineleft + 1, y1 + 1), new PointF(lineleft + tickSmallLength, y1 + 1));

                                            g.DrawLine(majorTickPen, new PointF(lineright, y1), new PointF(lineright - _tickMaxLength, y1));
                                            g.DrawLine(shadowpen, new PointF(lineright, y1 + 1), new PointF(lineright - tickSmallLength, y1 + 1));

                                            // The cast truncates toward zero, so with a maximum of
                                            // 15.5, step 1 gives (int)14.5 = 14.
                                            int value = (int)(_maxValue - x1);
                                            // Past the minimum the label is held at it. Maximum
                                            // 15.5 with minimum -40 at step 56 gives -40.5, so -40
                                            // is shown.
                                            if (_maxValue - x1 < _minValue)
                                            {
                                                value = (int)_minValue;
                                            }
                                            string text = value.ToString();
                                            // Positive labels get an explicit plus sign, as in
                                            // +15. Zero and negative values print as they are.
                                            if (value > 0)
                                            {
                                                text = "+" + value.ToString();
                                            }

                                            // A 21 by 12 label box to the left of the tick,
                                            // starting 4 pixels above the line; format centers the
                                            // text in it.
                                            RectangleF rectleft = new RectangleF(lineleft - 21, y1 - 4, 21, 12);
                                            g.DrawString(text, tickfont, new SolidBrush(_tickColor), rectleft, format);
                                            // The same box is moved to one pixel right of
                                            // lineright for the right-hand label.
                                            rectleft.X = lineright - _tickMaxLength + 13;
                                            g.DrawString(text, tickfont, new SolidBrush(_tickColor), rectleft, format);

                                             
                                        }
                                        else
                                        {
                                            //绘制短线

                                            g.DrawLine(minorTickPen, new PointF(lineleft + tickSpace, y1), new PointF(lineleft + 6, y1));
                                            // Short ticks on both sides run 6 pixels outward from
                                            // tBar's edge, half a long tick, drawn with the thin
                                            // pen.
                                            g.DrawLine(minorTickPen, new PointF(lineright - tickSpace,y1), new PointF(lineright - 6, y1));
                                        }

                                    }
                                }
                            }
                        }
                        break;
                        // Standard draws every step the same way: a full-length thin line and a
                        // label, with no short ticks or shadows.
                        case TickMode.Standard:
                         using (Pen minorTickPen = new Pen(_tickColor,0.5F))
                        {
                            using (Pen majorTickPen = new Pen(_tickColor, 1))
                            {
                                using (Pen shadowpen = new Pen(Color.FromArgb(100, Color.DarkGray), 1))
                                {
                                    float lineleft = tBar.Left - tickSpace;
                                    float lineright = tBar.Right + tickSpace;
                                    tickstart = offsety / 2 + tBar.Top + _trackPadding - 1;
                                    float y1 = tickstart;
                                    for (int x1 = 0; x1 < ticktotalcount + 1; x1++)
                                    {
                                        y1 = tickinterval * x1 + tickstart;
                                        //绘制长线
                                        g.DrawLine(minorTickPen, new PointF(lineleft, y1), new PointF(lineleft + _tickMaxLength, y1));
                                        // Right-hand counterpart of the line above, ending at
                                        // tBar's right edge.
                                        g.DrawLine(minorTickPen, new PointF(lineright, y1), new PointF(lineright - _tickMaxLength,y1));

                                        int value = (int)(_maxValue - x1);
                                        if (_maxValue - x1 < _minValue)
                                        {
                                            value = (int)_minValue;
                                        }
                                        string text = value.ToString();
                                        if (value > 0)
                                        {
                                            text = "+" + value.ToString();
                                        }

                                        RectangleF rectleft = new RectangleF(lineleft - 21, y1 - 4, 21, 12);
                                        g.DrawString(text, tickfont, new SolidBrush(_tickColor), rectleft, format);
                                        rectleft.X = lineright - _tickMaxLength + 13;
                                        g.DrawString(text, tickfont, new SolidBrush(_tickColor), rectleft, format);
                                        
                                        
                                      
                                    }
                                }
                            }
                        }

                        break;
                }
                    break;
                // TopLeft repeats the Both drawing on the left side only: long ticks, shadows,
                // short ticks and labels to the left of tBar.
                case TickStyle.TopLeft:
                    switch (_tickType)
                    {
                        case TickMode.Precision:
                            using (Pen minorTickPen = new Pen(_tickColor, 0.5F))
                            {
                                using (Pen majorTickPen = new Pen(_tickColor, 1))
                                {
                                    using (Pen shadowpen = new Pen(Color.FromArgb(100, Color.DarkGray), 1))
                                    {
                                        float lineleft = tBar.Left - tickSpace;
                                        float lineright = tBar.Right + tickSpace;
                                        tickstart = offsety / 2 + tBar.Top + _trackPadding - 1;
                                        float y1 = tickstart;
                                        for (int x1 = 0; x1 < ticktotalcount + 1; x1++)
                                        {
                                            y1 = tickinterval * x1 + tickstart;
                                            // Same long-tick rule as in Both: multiples of
                                            // _tickFrequency plus the last step of a whole-number
                                            // range.
                                            if (Mod(x1, _tickFrequency) || x1 == ticktotalcount)
                                            {
                                                //绘制长线
                                                g.DrawLine(majorTickPen, new PointF(lineleft, y1), new PointF(lineleft + _tickMaxLength, y1));
                                                g.DrawLine(shadowpen, new PointF(lineleft + 1, y1 + 1), new PointF(lineleft + tickSmallLength, y1 + 1));

                                                


                                                int value = (int)(_maxValue - x1);
                                                if (_maxValue - x1 < _minValue)
                                                {
                                                    value = (int)_minValue;
                                                }
                                                string text = value.ToString();
                                                if (value > 0)
                                                {
                                                    text = "+" + value.ToString();
                                                }

                                                RectangleF rectleft = new RectangleF(lineleft - 21, y1 - 4, 21, 12);
                                                g.DrawString(text, tickfont, new SolidBrush(_tickColor), rectleft, format);


                                            }
                                            else
                                            {
                                                //绘制短线

                                                g.DrawLine(minorTickPen, new PointF(lineleft + tickSpace, y1), new PointF(lineleft + 6, y1));
                                            }

                                        }
                                    }
                                }
                            }
                            break;
                        // Standard left-only variant: a thin full-length line and a label at every
                        // step.
                        case TickMode.Standard:
                            using (Pen minorTickPen = new Pen(_tickColor, 0.5F))
                            {
                                using (Pen majorTickPen = new Pen(_tickColor, 1))
                                {
                                    using (Pen shadowpen = new Pen(Color.FromArgb(100, Color.DarkGray), 1))
                                    {
                                        float lineleft = tBar.Left - tickSpace;
                                        float lineright = tBar.Right + tickSpace;
                                        tickstart = offsety / 2 + tBar.Top + _trackPadding - 1;
                                        float y1 = tickstart;
                                        for (int x1 = 0; x1 < ticktotalcount + 1; x1++)
                                        {
                                            y1 = tickinterval * x1 + tickstart;
                                            //绘制长线
                                            g.DrawLine(minorTickPen, new PointF(lineleft, y1), new PointF(lineleft + _tickMaxLength, y1));


                                            int value = (int)(_maxValue - x1);
                                            if (_maxValue - x1 < _minValue)
                                            {
                                                value = (int)_minValue;
                                            }
                                            string text = value.ToString();
                                            if (value > 0)
                                            {
                                                text = "+" + value.ToString();
                                            }

                                            RectangleF rectleft = new RectangleF(lineleft - 21, y1 - 4, 21, 12);
                                            g.DrawString(text, tickfont, new SolidBrush(_tickColor), rectleft, format);




                                        }
                                    }
                                }
                            }

                            break;
                    }
                    break;
                // BottomRight mirrors TopLeft on the right side of tBar.
                case TickStyle.BottomRight:
                     float startpos = tickinterval*0.5F;
                     bool ifGreat6 = startpos > 2f;
                    switch (_tickType)
                    {
                        case TickMode.Precision:
                        using (Pen minorTickPen = new Pen(_tickColor,0.5F))
                        {
                            using (Pen majorTickPen = new Pen(_tickColor, 1))
                            {
                                using (Pen shadowpen = new Pen(Color.FromArgb(100, Color.DarkGray), 1))
                                {
                                    float lineleft = tBar.Left - tickSpace;
                                    float lineright = tBar.Right + tickSpace;
                                    tickstart = offsety / 2 + tBar.Top + _trackPadding - 1f;
                                    float y1 = tickstart;
                                    for (int x1 = 0; x1 < ticktotalcount + 1; x1++)
                                    {
                                        y1 = tickinterval * x1 + tickstart;
                                        if (Mod(x1, _tickFrequency) || x1 == ticktotalcount)
                                        {
                                            //绘制长线

                                            g.DrawLine(majorTickPen, new PointF(lineright, y1), new PointF(lineright - _tickMaxLength, y1));
                                            g.DrawLine(shadowpen, new PointF(lineright, y1 + 1), new PointF(lineright - tickSmallLength, y1 + 1));

                                            int value = (int)(_maxValue - x1);
                                            if (_maxValue - x1 < _minValue)
                                            {
                                                value = (int)_minValue;
                                            }
                                            string text = value.ToString();
                                            if (value > 0)
                                            {
                                                text = "+" + value.ToString();
                                            }

                                            // The box is built at the left position and then moved
                                            // right before drawing, so only the right-hand label
                                            // appears.
                                            RectangleF rectleft = new RectangleF(lineleft - 21, y1 - 4, 21, 12);

                                            rectleft.X = lineright - _tickMaxLength + 13;
                                            g.DrawString(text, tickfont, new SolidBrush(_tickColor), rectleft, format);


                                        }
                                        else
                                        {
                                            //绘制短线

                                            g.DrawLine(minorTickPen, new PointF(lineright - tickSpace, y1), new PointF(lineright - 6, y1));
                                        }

                                    }
                                }
                            }
                        }
                        break;
                        case TickMode.Standard:
                         using (Pen minorTickPen = new Pen(_tickColor,0.5F))
                        {
                            using (Pen majorTickPen = new Pen(_tickColor, 1))
                            {
                                using (Pen shadowpen = new Pen(Color.FromArgb(100, Color.DarkGray), 1))
                                {
                                    float lineleft = tBar.Left - tickSpace;
                                    float lineright = tBar.Right + tickSpace;
                                    tickstart = offsety / 2 + tBar.Top + _trackPadding - 1;
                                    float y1 = tickstart;
                                    for (int x1 = 0; x1 < ticktotalcount + 1; x1++)
                                    {
                                        y1 = tickinterval * x1 + tickstart;
                                        //绘制长线
                                        g.DrawLine(minorTickPen, new PointF(lineright, y1), new PointF(lineright - _tickMaxLength,y1));

                                        // Same label rule as the other variants: the truncated
                                        // maximum minus the step, held at the minimum, with a plus
                                        // sign when positive.
                                        int value = (int)(_maxValue - x1);
                 
                                            if (_maxValue - x1 < _minValue)
                                            {
                                                value = (int)_minValue;
                                            }
                                            string text = value.ToString();
                                            if (value > 0)
                                            {
                                                text = "+" + value.ToString();
                                            }

                                            RectangleF rectleft = new RectangleF(lineleft - 21, y1 - 4, 21, 12);
                                            rectleft.X = lineright - _tickMaxLength + 13;
                                            g.DrawString(text, tickfont, new SolidBrush(_tickColor), rectleft, format);
                                         
                                       

                                    }
                                }
                            }
                        }
                        break;
                    }
                    break;
            }
            // Releases the StringFormat and Font created at the top for all variants.
            format.Dispose();
            tickfont.Dispose();
        }

        /// <summary>
        /// Disposes the designer container when disposing is true. The child controls are in
        /// Controls, and the base Dispose releases them.
        /// </summary>
        protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        #region 组件设计器生成的代码
        /// <summary>
        /// 设计器支持所需的方法 - 不要使用代码编辑器 
        /// 修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            TrackBarColorTable tb = new TrackBarColorTable();
            this.upDowTxt = new AppControl.MyUpDownText();
            this.tBar = new AppControl.MyTrackBar();
            ((System.ComponentModel.ISupportInitialize)(this.tBar)).BeginInit();
            this.SuspendLayout();
            // 
            // upDowTxt
            // 
            this.upDowTxt.BackColor = System.Drawing.SystemColors.Window;
            this.upDowTxt.Increment = 0.1F;
            this.upDowTxt.Location = new System.Drawing.Point(142, 12);
            this.upDowTxt.MaxValue = 0F;
            this.upDowTxt.MinValue = -60F;
            this.upDowTxt.Name = "upDowTxt";
            this.upDowTxt.Places = 1;
            this.upDowTxt.ReadOnly = false;
            this.upDowTxt.Size = new System.Drawing.Size(70, 24);
            this.upDowTxt.TabIndex = 7;
            this.upDowTxt.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.upDowTxt.Unit = "dB";
            this.upDowTxt.Value = 0F;
            // 
            // tBar
            // 
            this.tBar.BackColor = System.Drawing.Color.Transparent;
            this.tBar.buttonEllipse = true;
            this.tBar.ColorTable = tb;
            this.tBar.Location = new System.Drawing.Point(0, 35);
            this.tBar.Name = "tBar";
            this.tBar.Size = new System.Drawing.Size(219,45);
            this.tBar.TabIndex = 10;
            this.tBar.ThumbHoverColor = Color.Gold;
            this.tBar.ThumbNormalColor = Color.SkyBlue;
            this.tBar.ThumbOpacity = 200;
            this.tBar.ThumbPressedColor = Color.Cyan;
            this.tBar.TickStyle = System.Windows.Forms.TickStyle.Both;
            this.tBar.TrackBarBackColor = Color.FromArgb(63,63,63);
            this.tBar.TrackBarColor = Color.SkyBlue;
            // 
            // MyHorizontalTextBar
            // 
            this.BackColor = System.Drawing.Color.FromArgb(240,240,240);
            this.Controls.Add(this.upDowTxt);
            this.Controls.Add(this.tBar);
            this.Name = "MyHorizontalTextBar";
            this.Size = new System.Drawing.Size(221, 81);
            ((System.ComponentModel.ISupportInitialize)(this.tBar)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
        

        /// <summary>
        /// Text box in the top row, to the right of the caption; it holds the value in units.
        /// </summary>
        private MyUpDownText upDowTxt;
        /// <summary>
        /// Track bar spanning the full width below the text box; it holds the value times 100.
        /// </summary>
        private MyTrackBar tBar;
    }

}
