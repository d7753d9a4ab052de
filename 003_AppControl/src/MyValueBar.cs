/*
 * A vertical level control that holds a float value and shows it three ways: in a value label
 * under a title label, and on a track bar that works in hundredths of a unit. The value can change
 * by dragging or wheeling the bar, by arrow and page keys, or by typing into a pop-up up-down
 * editor that replaces the value label when it is clicked. Each path rounds the value to Places
 * decimals and then updates the label, the bar and, when it exists, the editor found under the
 * name Udtext. ValueChanged is raised by these user paths, not by setting Value from code.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;

namespace AppControl
{
    /// <summary>
    /// 值示波器
    /// </summary>
    public class MyValueBar : UserControl, IText
    {
        #region 自定义属性

        private MyLable lbl_Text;
        private MyLable lbl_Value;
        private MyNewTrackBar tBar;

        /// <summary>
        /// The default range matches the bar's designer limits of 600 and -6000 hundredths, that is
        /// 6.0 and -60.0.
        /// </summary>
        private float _maxValue = 6.0f;
        private float _minValue = -60.0f;
        private float _value = 0.0f;
        private Color _valueBackColor = SystemColors.Window;
        private string _unit = "";
        /// <summary>
        /// Number of decimals used to build the format pattern. _ncrement is the step for the keys
        /// and, times 100, the bar's SmallChange.
        /// </summary>
        private int _places = 2;
        private float _ncrement = 1.0f;
        private int _tickFrequency = 5;

        #endregion

        #region 属性和事件
        /// <summary>
        /// 当值改变的时候、
        /// </summary>
        [Description("当旋钮的值发生变化时")]
        public event EventHandler ValueChanged = null;

        /// <summary>
        /// 最大值
        /// </summary>
        public float MaxValue
        {
            get { return this._maxValue; }
            set
            {
                _maxValue = value;
                // The bar only holds integers, so the limit is stored in hundredths: -60.0 becomes
                // -6000.
                this.tBar.Maximum = Convert.ToInt32(_maxValue * 100);
            }
        }

        /// <summary>
        /// 最小值
        /// </summary>
        public float MinValue
        {
            get { return this._minValue; }
            set
            {
                _minValue = value;
                this.tBar.Minimum = Convert.ToInt32(_minValue * 100);
            }
        }

        /// <summary>
        /// 值属性
        /// </summary>
        public float Value
        {
            get { return _value; }
            set
            {
                // Builds a custom numeric pattern with _places zeros after the point: 2 gives
                // "0.00" and 4 gives "0.0000".
                string p = "0.".PadRight(_places + 2, '0');
                // A NaN input leaves _value unchanged, but the label, bar and editor are still
                // refreshed. Any other input is rounded through the pattern text, so 1.23456 with
                // two places is stored as 1.23.
                if (!Double.IsNaN(value))
                    _value = (float)Convert.ToDecimal(value.ToString(p));
                this.lbl_Value.Text = _value + _unit;
                // The bar receives the value in hundredths. This setter never raises ValueChanged;
                // the key and editor handlers do that themselves.
                if (_value * 100 <= 2147483647)
                {
                    this.tBar.Value = Convert.ToInt32(_value * 100);
                }

                // The string indexer finds the editor by its Name. The editor is created lazily in
                // lbl_Value_Click, so before the first click it is absent and the setter stops
                // here.
                Control c = this.Controls["Udtext"];
                if (c == null) return;
                MyUpDownText upDown = c as MyUpDownText;
                upDown.Value = _value;
            }
        }

        /// <summary>
        /// 显示文本
        /// </summary>
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("附加属性")]
        [Description("控件的文本")]
        public override string Text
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
        /// 文本字体
        /// </summary>
        public Font TextFont
        {
            get { return this.lbl_Text.Font; }
            set
            {
                this.lbl_Text.Font = value;
                // A new font changes the measured label height, so the layout is recomputed.
                SetSize();
            }
        }

        /// <summary>
        /// 文本颜色
        /// </summary>
        public Color TextColor
        {
            get { return this.lbl_Text.ForeColor; }
            set
            {
                this.lbl_Text.ForeColor = value;
            }
        }

        /// <summary>
        /// 值背景颜色
        /// </summary>
        public Color ValueBackColor
        {
            get { return _valueBackColor; }
            set
            {
                // This colour is only read when the editor is first created, so changing it later
                // does not recolour an existing editor.
                _valueBackColor = value;
            }
        }

        /// <summary>
        /// 值字体
        /// </summary>
        public Font ValueFont
        {
            get { return this.lbl_Value.Font; }
            set
            {
                this.lbl_Value.Font = value;
                SetSize();
            }
        }

        /// <summary>
        /// 值颜色
        /// </summary>
        public Color ValueColor
        {
            get { return this.lbl_Value.ForeColor; }
            set
            {
                this.lbl_Value.ForeColor = value;
            }
        }

        /// <summary>
        /// 单位
        /// </summary>
        public string Unit
        {
            get { return _unit; }
            set
            {
                _unit = value;
                string p = "0.".PadRight(_places + 2, '0');
                // Rebuilds the label from the current value, formatted to Places decimals, plus
                // the new unit.
                this.lbl_Value.Text = _value.ToString(p) + _unit;
            }
        }

        /// <summary>
        /// 小数位的位数，0-4位
        /// </summary>
        public int Places
        {
            get { return _places; }
            set
            {
                // Changing Places re-formats the label but leaves _value and the bar as they are.
                // Rounding to the new precision happens on the next value change.
                _places = value;
                string p = "0.".PadRight(_places + 2, '0');
                this.lbl_Value.Text = _value.ToString(p) + _unit;
            }
        }
        /// <summary>
        /// 操作键盘增减量
        /// </summary>
        public float Increment
        {
            get { return _ncrement; }
            set
            {
                _ncrement = value;
                // The bar's SmallChange holds the same step in hundredths, and the mouse wheel
                // handler uses it: 0.5 becomes 50.
                this.tBar.SmallChange = Convert.ToInt32(_ncrement * 100);
            }
        }
        /// <summary>
        /// Stored in whole units and pushed to the bar in hundredths, so 5 becomes 500.
        /// </summary>
        [Description("指示在TrackBar刻度线间的位置数")]
        [Category("附加属性")]
        /// <summary>
        /// 滑块
        /// </summary>
        public int TickFrequency
        {
            get { return _tickFrequency; }
            set
            {
                _tickFrequency = value;
                tBar.TickFrequency = Convert.ToInt32(_tickFrequency * 100);
            }
        }

        #endregion
        /// <summary>
        /// 构造函数
        /// </summary>
        public MyValueBar()
        {
            // This style must be on before InitializeComponent assigns Color.Transparent to
            // BackColor, which Windows Forms rejects otherwise.
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            InitializeComponent();
            // Handlers are attached only after InitializeComponent, because that is where tBar and
            // the labels are created.
            tBar.Scroll += new EventHandler(tBar_Scroll);
            lbl_Value.Click += new EventHandler(lbl_Value_Click);
            // Clicking the bar or the title closes the editor; see c_Click.
            tBar.Click += new EventHandler(c_Click);
            lbl_Text.Click += new EventHandler(c_Click);
            tBar.MouseWheel += new MouseEventHandler(tBar_MouseWheel);



        }


        #region 自定义方法
        #region 自定义字段

        private System.ComponentModel.IContainer components = null;

        #endregion

        #region 布局处理
        /// <summary>
        /// 设置布局
        /// </summary>
        private void SetSize()
        {
            //文本
            Graphics g = this.lbl_Text.CreateGraphics();
            // The title height is the measured text height plus 8 pixels of padding, and its width
            // is the control width less a 1-pixel margin on each side.
            SizeF size1 = g.MeasureString(this.lbl_Text.Text, this.lbl_Text.Font);
            g.Dispose();
            this.lbl_Text.Height = (int)size1.Height + 8;
            this.lbl_Text.Width = this.Width - 2;
            this.lbl_Text.Left = 1;

            //值
            Graphics g1 = this.lbl_Value.CreateGraphics();
            SizeF size = g1.MeasureString(this.lbl_Value.Text, this.lbl_Value.Font);
            g1.Dispose();
            this.lbl_Value.Height = (int)size.Height + 8;
            this.lbl_Value.Width = this.Width - 2;
            // Because the width is this.Width - 2, this centring always comes out as Left 1.
            this.lbl_Value.Left = (this.Width - this.lbl_Value.Width) / 2;
            // The value label sits at the bottom with a 1-pixel gap.
            this.lbl_Value.Top = this.Height - this.lbl_Value.Height - 1;

            //柱
            this.tBar.Height = this.lbl_Value.Top - this.lbl_Text.Bottom - 8;
            // The bar fills the space between the labels, leaving 4 pixels above and below. If the
            // title ends at 27 and the value label starts at 161, the bar's Height is 161 - 27 - 8
            // = 126 and its Top is 31.
            this.tBar.Left = (this.Width - this.tBar.Width) / 2;
            this.tBar.Top = this.lbl_Text.Bottom + 4;
        }
        /// <summary>
        /// 尺寸变化
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // SetSize depends on the new Width and Height, so it runs after the base on every
            // resize.
            SetSize();
        }
        #endregion

        #region 控件事件
        /// <summary>
        /// 滑块值发生改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tBar_Scroll(object sender, System.EventArgs e)
        {
            string p = "0.".PadRight(_places + 2, '0');
            // The bar position is in hundredths: 1234 with two places becomes "12.34", and -6000
            // becomes "-60.00".
            string val = (tBar.Value / 100.0f).ToString(p);
            this.lbl_Value.Text = val + _unit;
            // Parsed with the current culture, the same culture ToString used, so the decimal
            // separator round-trips.
            _value = float.Parse(val, CultureInfo.CurrentCulture);


            Control c = this.Controls["Udtext"];

            if (c != null)
            {
                MyUpDownText upDown = c as MyUpDownText;

                upDown.Value = _value;
            }

            // Every scroll event raises ValueChanged, even when the rounded value is unchanged.
            if (ValueChanged != null)
            {
                ValueChanged(this, e);
            }
        }

        /// <summary>
        /// 值标签点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lbl_Value_Click(object sender, System.EventArgs e)
        {
            Label lbl = sender as Label;

            // The first click builds the editor. Later clicks just swap it back in for the label,
            // unless OnLostFocus has removed it in between.
            Control c = this.Controls["Udtext"];
            if (c != null)
            {
                MyUpDownText upDown = c as MyUpDownText;

                lbl.Visible = false;
                upDown.Visible = true;
                upDown.Focus();
            }
            else
            {
                MyUpDownText upDown = new MyUpDownText();
                upDown.BackColor = _valueBackColor;
                upDown.Name = "Udtext";
                // These settings are copied once here. Later changes to MaxValue, MinValue, Places
                // or Increment do not reach an existing editor.
                upDown.Places = this.Places;
                upDown.MaxValue = this.MaxValue;
                upDown.MinValue = this.MinValue;
                upDown.Increment = _ncrement;
                upDown.Value = this.Value;
                upDown.ShowBorder = false;
                // The editor is laid over the label, inset 5 pixels and centred vertically on it.
                upDown.Width = lbl.Width - 5;
                upDown.Left = lbl.Left + 5;
                // The unit is left off inside the editor so that only the number is edited.
                upDown.Unit = "";
                upDown.TextAlign = HorizontalAlignment.Center;
                upDown.Top = lbl.Top + (lbl.Height - upDown.Height) / 2;
                lbl.Visible = false;
                // Edits flow back through Udtext_ValueChanged, and losing focus or leaving hides
                // the editor again.
                upDown.ValueChanged += new EventHandler(Udtext_ValueChanged);
                upDown.LostFocus += new EventHandler(Udtext_LostFocus);
                upDown.Leave += new EventHandler(Udtext_Leave);
                // Adding the editor to Controls is what lets the Controls["Udtext"] lookups
                // elsewhere find it.
                this.Controls.Add(upDown);
                upDown.Focus();
            }
        }

        #endregion

        #region 记录框事件

        private void Udtext_ValueChanged(object sender, EventArgs e)
        {
            MyUpDownText upDown = sender as MyUpDownText;

            // Setting Value rounds the number and updates the label and bar. The control then
            // raises its own ValueChanged with itself as the sender.
            this.Value = upDown.Value;

            if (ValueChanged != null)
            {
                ValueChanged(this, e);
            }
        }


        /// <summary>
        /// 记录框失去焦点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Udtext_LostFocus(object sender, EventArgs e)
        {
            MyUpDownText upDown = sender as MyUpDownText;
            // The editor is only hidden here, so the same instance is reused on the next click.
            this.lbl_Value.Visible = true;
            upDown.Visible = false;
        }

        /// <summary>
        /// 记录框离开
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Udtext_Leave(object sender, EventArgs e)
        {
            MyUpDownText upDown = sender as MyUpDownText;
            this.lbl_Value.Visible = true;
            upDown.Visible = false;
        }
        /// <summary>
        /// 控件离开
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLeave(EventArgs e)
        {
            // Leaving the whole control hides the editor and brings the value label back into
            // view.
            Control c = this.Controls["Udtext"];
            if (c != null)
            {
                MyUpDownText upDown = c as MyUpDownText;
                lbl_Value.Visible = true;
                upDown.Visible = false;
            }
            base.OnLeave(e);
        }
        /// <summary>
        /// 控件失去焦点
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLostFocus(EventArgs e)
        {
            Control c = this.Controls["Udtext"];
            if (c != null)
            {
                MyUpDownText upDown = c as MyUpDownText;
                lbl_Value.Visible = true;
                // Unlike OnLeave, losing focus removes the editor from Controls, so the next label
                // click builds a fresh one with the current settings.
                this.Controls.Remove(upDown);
            }
            base.OnLostFocus(e);
        }

        /// <summary>
        /// 文本或者滑块点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void c_Click(object sender, EventArgs e)
        {
            // Clicking the title or the bar ends editing by showing the label again.
            Control c = this.Controls["Udtext"];

            if (c != null)
            {
                MyUpDownText upDown = c as MyUpDownText;

                lbl_Value.Visible = true;
                upDown.Visible = false;
            }
        }

        protected override void OnClick(EventArgs e)
        {
            // A click on the control's own surface acts like c_Click before the base raises Click.
            Control c = this.Controls["Udtext"];

            if (c != null)
            {
                MyUpDownText upDown = c as MyUpDownText;

                lbl_Value.Visible = true;
                upDown.Visible = false;
            }
            base.OnClick(e);
        }
        #endregion

        #region 重写左右键方法
        /// <summary>
        /// 鼠标滚轮值改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tBar_MouseWheel(object sender, MouseEventArgs e)
        {
            // Each wheel event moves the bar by one SmallChange in the direction of Delta's sign,
            // whatever its size, clamped to the bar range. At 590 with SmallChange 100 and Maximum
            // 600, the bar goes to 600.
            int newEventValue = tBar.Value;
            if (e.Delta > 0)
            {
                newEventValue = newEventValue + tBar.SmallChange;
                if (newEventValue > tBar.Maximum)
                {
                    newEventValue = tBar.Maximum;
                }
            }
            else
            {
                newEventValue = newEventValue - tBar.SmallChange;
                if (newEventValue < tBar.Minimum)
                {
                    newEventValue = tBar.Minimum;
                }
            }
            tBar.Value = newEventValue;

            // The old value is kept so that ValueChanged fires only when the rounded value really
            // changes, and not when the bar is already at a limit.
            float oldVal = _value;

            string p = "0.".PadRight(_places + 2, '0');
            string val = (tBar.Value / 100.0f).ToString(p);
            this.lbl_Value.Text = val + _unit;
            _value = float.Parse(val, CultureInfo.CurrentCulture);


            Control c = this.Controls["Udtext"];

            if (c != null)
            {
                MyUpDownText upDown = c as MyUpDownText;

                upDown.Value = _value;
            }

            if (oldVal != _value)
            {
                if (ValueChanged != null)
                {
                    ValueChanged(this, e);
                }
            }
        }

        /// <summary>
        /// 重写左右键，处理算法
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="keyData"></param>
        /// <returns></returns>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Starts as true, so any message that is not a key-down is reported as handled without
            // reaching the base.
            bool result = true;
            float oldVal = _value;
            string p = "0.".PadRight(_places + 2, '0');
            // 0x100 and 0x104 are the Win32 key-down and system key-down messages.
            if (msg.Msg == 0x100 || msg.Msg == 0x104)
            {
                switch (keyData)
                {
                    // Left, Down and Next step down by Increment, and Up and Prior step up by the
                    // same amount. Right falls to the default case.
                    case Keys.Left:
                    case Keys.Down:
                        oldVal -= _ncrement;
                        if (oldVal < _minValue)
                        {
                            oldVal = _minValue;
                        }
                        // Re-rounding through the pattern drops float drift from repeated adds, so
                        // 0.1 steps stay at values such as 0.30.
                        oldVal = float.Parse(oldVal.ToString(p), CultureInfo.CurrentCulture);

                        Value = oldVal;

                        // Raised after Value is set, even when the value was already at the limit
                        // and did not change.
                        if (ValueChanged != null)
                        {
                            ValueChanged(this, new EventArgs());
                        }
                        break;

                    case Keys.Up:
                        oldVal += _ncrement;
                        // Clamped against the float limits, not the bar's integer limits: at 5.5
                        // with a step of 1 and a maximum of 6, Up gives 6.0.
                        if (oldVal > _maxValue)
                        {
                            oldVal = _maxValue;
                        }
                        oldVal = float.Parse(oldVal.ToString(p), CultureInfo.CurrentCulture);

                        Value = oldVal;

                        if (ValueChanged != null)
                        {
                            ValueChanged(this, new EventArgs());
                        }
                        break;

                    case Keys.Next:
                        oldVal -= _ncrement;
                        if (oldVal < _minValue)
                        {
                            oldVal = _minValue;
                        }
                        oldVal = float.Parse(oldVal.ToString(p), CultureInfo.CurrentCulture);

                        Value = oldVal;

                        if (ValueChanged != null)
                        {
                            ValueChanged(this, new EventArgs());
                        }
                        break;

                    case Keys.Prior:
                        oldVal += _ncrement;
                        if (oldVal > _maxValue)
                        {
                            oldVal = _maxValue;
                        }
                        oldVal = float.Parse(oldVal.ToString(p), CultureInfo.CurrentCulture);

                        Value = oldVal;

                        if (ValueChanged != null)
                        {
                            ValueChanged(this, new EventArgs());
                        }
                        break;

                    default:
                        // Other key-downs go to the base, and its result is returned.
                        result = base.ProcessCmdKey(ref msg, keyData);
                        break;
                }
            }
            return result;
        }
        #endregion


        #region 实现IText接口

        /// <summary>
        /// Both IText members are empty: the getter returns an empty string and the setter ignores
        /// its argument.
        /// </summary>
        public string GetLableText()
        {
            string NameAndtexts = "";
            return NameAndtexts;
        }
        public void SetLableText(string NameAndTexts)
        {
        }

        #endregion

        /// <summary>
        /// 释放资源
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // components is released only when disposing is true; the base disposes the child
            // controls.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        #region 自动生成

        /// <summary>
        /// 初始化控件
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MyValueBar));
            this.tBar = new AppControl.MyNewTrackBar();
            this.lbl_Value = new AppControl.MyLable();
            this.lbl_Text = new AppControl.MyLable();
            this.SuspendLayout();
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
            this.tBar.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(125)))), ((int)(((byte)(123)))));
            this.tBar.HoverImage = ((System.Drawing.Image)(resources.GetObject("tBar.HoverImage")));
            this.tBar.IndentHeight = 0;
            this.tBar.IndentWidth = 0;
            this.tBar.LargeChange = 1;
            this.tBar.Location = new System.Drawing.Point(7, 30);
            this.tBar.Maximum = 600;
            this.tBar.Minimum = -6000;
            this.tBar.Name = "tBar";
            this.tBar.NormalImage = ((System.Drawing.Image)(resources.GetObject("tBar.NormalImage")));
            this.tBar.Orientation = System.Windows.Forms.Orientation.Vertical;
            this.tBar.pressedImage = ((System.Drawing.Image)(resources.GetObject("tBar.pressedImage")));
            this.tBar.Size = new System.Drawing.Size(34, 129);
            this.tBar.SmallTickFrequency = 150;
            this.tBar.SmallTickWidth = 10;
            this.tBar.TabIndex = 11;
            this.tBar.TickColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(103)))), ((int)(((byte)(115)))));
            this.tBar.TickFrequency = 600;
            this.tBar.TickMultiple = 100;
            this.tBar.TrackBarColor = System.Drawing.Color.Green;
            this.tBar.TrackBorder = System.Drawing.Color.FromArgb(((int)(((byte)(109)))), ((int)(((byte)(109)))), ((int)(((byte)(109)))));
            this.tBar.TrackerColor = System.Drawing.Color.FromArgb(((int)(((byte)(24)))), ((int)(((byte)(130)))), ((int)(((byte)(198)))));
            this.tBar.TrackerImage = true;
            this.tBar.TrackerSize = new System.Drawing.Size(20, 34);
            this.tBar.TrackInnerBorder = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(250)))), ((int)(((byte)(250)))), ((int)(((byte)(250)))));
            this.tBar.TrackLineColor = System.Drawing.Color.FromArgb(((int)(((byte)(90)))), ((int)(((byte)(93)))), ((int)(((byte)(90)))));
            this.tBar.TrackLineHeight = 3;
            this.tBar.Value = 0;
            // 
            // lbl_Value
            // 
            this.lbl_Value.BackColor = System.Drawing.Color.Transparent;
            this.lbl_Value.Location = new System.Drawing.Point(-1, 162);
            this.lbl_Value.Name = "lbl_Value";
            this.lbl_Value.Size = new System.Drawing.Size(60, 23);
            this.lbl_Value.TabIndex = 2;
            this.lbl_Value.Text = "-20dB";
            this.lbl_Value.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lbl_Value.TextStyle = AppControl.TextStyle.None;
            // 
            // lbl_Text
            // 
            this.lbl_Text.BackColor = System.Drawing.Color.Transparent;
            this.lbl_Text.Location = new System.Drawing.Point(1, 4);
            this.lbl_Text.Name = "lbl_Text";
            this.lbl_Text.Size = new System.Drawing.Size(60, 23);
            this.lbl_Text.TabIndex = 1;
            this.lbl_Text.Text = "THRESH";
            this.lbl_Text.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lbl_Text.TextStyle = AppControl.TextStyle.None;
            // 
            // MyValueBar
            // 
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.tBar);
            this.Controls.Add(this.lbl_Value);
            this.Controls.Add(this.lbl_Text);
            this.Name = "MyValueBar";
            this.Size = new System.Drawing.Size(62, 185);
            this.ResumeLayout(false);
            this.PerformLayout();

        }


        #endregion

        #endregion


    }
}
