/*
 * Edits one row of an equaliser band: a type dropdown, frequency, Q and gain spin boxes, a second
 * dropdown that offers fixed Q choices, and a bypass button. Each child change goes to a handler
 * that records which value changed in _changeValue, then raises the matching event followed by
 * ValueChanged. Choosing a new type in the dropdown first asks for confirmation, then enables,
 * disables or swaps the Q and gain inputs according to the type and HLSLVStep. Width properties
 * resize the children and call Inlit, which places them in a row after a left strip where OnPaint
 * draws Text. Focus, key press and click from the children are re-raised as this control's own
 * events, using one-shot flags that the overrides check.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace AppControl
{
    public partial class MyEqControl : UserControl, IText
    {
        /// <summary>
        /// Step1 and Step2 are aliases of One and Two, so both names compare equal. Two makes shelf
        /// types hide txt_Q and show the fixed-choice cob_SlvQ instead. Any other value keeps txt_Q
        /// visible but disabled.
        /// </summary>
        public enum SLVStep
        {
            One=1,
            Two=2,
            Step1 = One,
            Step2 = Two
        }
        
        /// <summary>
        /// Defaults to One, so shelf types lock the Q spin box unless HLSLVStep is set to Two
        /// before the type changes.
        /// </summary>
        private SLVStep _hLSLVStep = SLVStep.One; 
        
        public MyEqControl()
        {
            // InitializeComponent must run first, because every following line touches the child
            // controls it creates.
            InitializeComponent();
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.Selectable | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer | ControlStyles.OptimizedDoubleBuffer, true);
            // GetLableText and cob_Type_MyTextChanged read these two keys with the indexer, so
            // removing either makes those calls throw KeyNotFoundException.
            _textList.Add("Question", "提问");
            _textList.Add("qText", "是否确定把类型设为");
            tp = new ToolTip();
            // These assignments override the designer values: frequency shows no decimals, Q shows
            // no unit and gain shows one decimal.
            txt_Freq.Places = 0;
            txt_Freq.MaxValue = 22000f;
            txt_Freq.MinValue = 20f;
            txt_Freq.Unit = "Hz";
            txt_Q.MaxValue = 15f;
            txt_Q.MinValue = 0.27f;
            txt_Q.Places = 2;
            txt_Q.Unit = "";
            txt_Gain.MaxValue = 15f;
            txt_Gain.MinValue = -15f;
            txt_Gain.Places = 1;
            cob_Type.MyTextChanged += new EventHandler(cob_Type_MyTextChanged);
            cob_SlvQ.MyTextChanged += new EventHandler(cob_SlvQ_MyTextChanged);
            txt_Freq.ValueChanged += new EventHandler(txt_Freq_ValueChanged);
            txt_Q.ValueChanged += new EventHandler(txt_Q_ValueChanged);
            txt_Gain.ValueChanged += new EventHandler(txt_Gain_ValueChanged);
            btn_Bypass.Click += new EventHandler(btn_ByPass_Click);
            // The loop covers every direct child, including the button and both dropdowns, so
            // focus, key press and click from any of them are forwarded. Only MyUpDownText
            // children get the tooltip hover handlers.
            foreach (Control c in this.Controls)
            {
                MyUpDownText t = c as MyUpDownText;
                if (t != null)
                {
                    t.MouseLeave += new EventHandler(txt_MouseLeave);
                    t.MouseEnter += new EventHandler(txt_MouseEnter);
                }
                c.GotFocus += new EventHandler(txt_GotFocus);
                c.LostFocus += new EventHandler(txt_LostFocus);
                c.KeyPress += new KeyPressEventHandler(txt_KeyPress);
                c.Click += new EventHandler(c_Click);
            }
            // If MyTextChanged fires for this assignment, the handler finds index 0 equal to the
            // initial _typeValue of 0 and returns, so no confirmation box appears while the
            // control is being built.
            cob_Type.Text = cob_Type.Items[0];
            cob_Type.ItemWidth = cob_Type.Width - 1;
            cob_SlvQ.Text = cob_SlvQ.Items[0];
            // The ByPassValue setter applies this colour to the button whenever bypass is 1.
            ByPassColor = Color.Red;
        }
       
        [Description("控件的任何一个值改变时触发")]
        [Category("附加属性")]
        public event EventHandler ValueChanged;
        [Description("类型文本改变时触发")]
        [Category("附加属性")]
        public event EventHandler TypeValueChanged;
        [Description("频段值改变时触发")]
        [Category("附加属性")]
        public event EventHandler FreqValueChanged;
        [Description("Q值改变时触发")]
        [Category("附加属性")]
        public event EventHandler EqValueChanged;
        [Description("增益值改变时触发")]
        [Category("附加属性")]
        public event EventHandler GainValueChanged;
        [Description("旁通按钮按下时触发")]
        [Category("附加属性")]
        public event EventHandler ByPassButtonClick;

        [Description("高低架级别")]
        [Category("附加属性")]
        public SLVStep HLSLVStep
        {
            get { return _hLSLVStep; }
            set { _hLSLVStep = value; }
        }

        private Dictionary<String, String> _textList = new Dictionary<string, string>();//存放切换语言时的文字列表


        /// <summary>
        /// Index into cob_Type.Items of the last accepted type. The dropdown handler compares
        /// against it to detect a real change, and uses it to restore the previous item when the
        /// user answers No.
        /// </summary>
        private byte _typeValue = 0;
        [Description("文本")]
        [Category("附加属性")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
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
       
        [Category("附加属性")]
        [Description("旁通时按钮颜色")]
        public Color ByPassColor
        {
            get;
            set;
        }   
        [Description("频段值")]
        [Category("附加属性")]
        public float FreqValue
        {
            // Reads and writes txt_Freq.Value directly; this control stores no copy of the
            // frequency.
            get
            {
                return txt_Freq.Value;
            }
            set
            {
                txt_Freq.Value = value;
            }
        }
        [Description("频段值")]
        [Category("附加属性")]
        public string[] TypeItems
        {
            // Replacing the items keeps the type logic working only for items named "HSLV",
            // "LSLV", "ALLPASS-1" or "ALLPASS-2". Any other name takes the default branch, where
            // both Q and gain stay active.
            get
            {
                return cob_Type.Items;
            }
            set
            {
                cob_Type.Items = value;
            }
        }
        [Description("类型")]
        [Category("附加属性")]
        public byte TypeValue
        {
            get
            {
                return _typeValue;
            }
            // This is the programmatic path. _typeValue is updated before the text, so if setting
            // cob_Type.Text triggers the dropdown handler, it sees an equal index and returns
            // without a prompt. Unlike that handler, this setter raises no events and does not
            // reset Q or gain. The value must be a valid index into Items. Example: with items
            // {PEQ, LSLV, HSLV}, a value of 2 gives "HSLV" and takes the shelf branch.
            set
            {
                _typeValue = value;
                cob_Type.Text = cob_Type.Items[_typeValue];
                if (cob_Type.Text == "HSLV" || cob_Type.Text == "LSLV")
                {
                    
                    if (_hLSLVStep == SLVStep.Two)
                    {
                        txt_Q.Visible = false;
                        cob_SlvQ.Visible = true;
                    }
                    else
                    {
                        // In one-step mode Q stays visible but cannot be edited.
                        txt_Q.Enabled = false;
                    }
                    txt_Gain.Enabled = true;
                }
                else if (cob_Type.Text == "ALLPASS-1" || cob_Type.Text == "ALLPASS-2")
                {
                    txt_Gain.Enabled = false;
                    
                    if (_hLSLVStep == SLVStep.Two)
                    {
                        txt_Q.Visible = true;
                        cob_SlvQ.Visible = false;
                    }
                    else
                    {
                        txt_Q.Enabled = true;
                    }
                }
                else
                {
                    // The default branch (for example PEQ) brings back whichever Q input a shelf
                    // type had hidden or disabled.
                    if (_hLSLVStep == SLVStep.Two)
                    {
                        txt_Q.Visible = true;
                        cob_SlvQ.Visible = false;
                    }
                    else
                    {
                        txt_Q.Enabled = true;
                        
                    }
                    txt_Gain.Enabled = true;
                }
            }
        }
        [Description("Q值")]
        [Category("附加属性")]
        public float QValue
        {
            get
            {
                return txt_Q.Value;
            }
            set
            {
                txt_Q.Value = value;
                // The dropdown follows Q only when the two-decimal text matches one of its items.
                // Example: 0.707 formats to "0.71", which matches, so the dropdown shows it; 2.5
                // formats to "2.50", which does not, so the dropdown keeps its old text. This
                // format uses the current culture, while cob_SlvQ_MyTextChanged parses with the
                // invariant culture.
                if (Array.IndexOf(cob_SlvQ.Items, txt_Q.Value.ToString("0.00")) > -1)
                {
                    cob_SlvQ.Text = txt_Q.Value.ToString("0.00");
                }
            }
        }
        [Description("增益值")]
        [Category("附加属性")]
        public float GainValue
        {
            get
            {
                return txt_Gain.Value;
            }
            set
            {
                txt_Gain.Value = value;
            }
        }
        [Description("表示该控件的身份标识")]
        [Category("附加属性")]
        public int EqIndex
        {
            get { return _eqIndex; }
            set { _eqIndex = value; }
        }
        private int _eqIndex;

        

        /// <summary>
        /// Every change handler and txt_KeyPress set this before raising events, so a shared
        /// ValueChanged subscriber can read ChangeValue to see which field changed.
        /// </summary>
        private ValueType _changeValue;
        [DefaultValue(typeof(ValueType))]
        [Description("指示最后一次改变的是哪个值")]
        [Category("附加属性")]
        public ValueType ChangeValue
        {
            get
            {
                return _changeValue;
            }
            set
            {
                _changeValue = value;
            }
        }
        /// <summary>
        /// 数值文本框是否可用
        /// </summary>
        [DefaultValue(true)]
        [Description("值输入框是否可用")]
        [Category("附加属性")]
        public bool QEnable
        {
            get { return txt_Q.Enabled; }
            set { txt_Q.Enabled = value; }
        }

        /// <summary>
        /// Width of the frequency box. The type, Q and gain boxes are this width times
        /// _coefficient, truncated to int; for example 75 × 0.8 gives 60.
        /// </summary>
        private int _tBoxWidth = 75;
        [DefaultValue(0.8f)]
        [Description("指示频段输入框的宽度")]
        [Category("附加属性")]
        public int TBoxWidth
        {
            get { return _tBoxWidth; }
            set
            {
                // Example: TBoxWidth 100 with Coefficient 0.8 gives type, Q, gain and the button
                // 80 pixels each and frequency 100. Inlit then moves them and resizes the control.
                // This setter resizes the bypass button; Coefficient does not.
                _tBoxWidth = value;
                cob_Type.Width = (int)(_tBoxWidth * _coefficient);
                cob_Type.ItemWidth = cob_Type.Width;
                txt_Freq.Width = _tBoxWidth;
                txt_Gain.Width = (int)(_tBoxWidth * _coefficient);
                txt_Q.Width = (int)(_tBoxWidth * _coefficient);
                cob_SlvQ.Width = txt_Q.Width;
                cob_SlvQ.ItemWidth = cob_SlvQ.Width-1;
                btn_Bypass.Width = (int)(_tBoxWidth * _coefficient);
                Inlit();
            }
        }

        private float _coefficient = 0.8f;
        [DefaultValue(0.8f)]
        [Description("指示其他输入框宽度与频段输入框宽度的比例")]
        [Category("附加属性")]
        public float Coefficient
        {
            get { return _coefficient; }
            set
            {
                // Zero or negative ratios are ignored and the old ratio is kept, since they would
                // give zero or negative widths.
                if (value <= 0) return;
                _coefficient = value;
                cob_Type.Width = (int)(_tBoxWidth * _coefficient);
                cob_Type.ItemWidth = cob_Type.Width-1;
                txt_Freq.Width = _tBoxWidth;
                txt_Gain.Width = (int)(_tBoxWidth * _coefficient);
                txt_Q.Width = (int)(_tBoxWidth * _coefficient);
                cob_SlvQ.Width = txt_Q.Width;
                cob_SlvQ.ItemWidth = cob_SlvQ.Width - 1;
                Inlit();
            }
        }

        private byte _byPassValue=0;
        [DefaultValue(false)]
        [Description("指示当前是否旁通模式")]
        [Category("附加属性")]
        public byte ByPassValue
        {
            get { return _byPassValue; }
            set
            {
                _byPassValue = value;
                // Only 1 counts as bypassed; any other byte shows the normal button colour.
                if (_byPassValue == 1)
                {
                    btn_Bypass.BaseColor = ByPassColor;
                }
                else
                {
                    btn_Bypass.BaseColor = _btnColor;
                }
            }
        }

        private Color _btnColor= Color.FromArgb(192, 192, 192);
        [DefaultValue(typeof(Color))]
        [Description("旁通按钮正常背景色")]
        [Category("附加属性")]
        public Color ButtonColor
        {
            get { return _btnColor; }
            set
            {
                _btnColor = value;
                // While bypassed, a new normal colour is only stored; it is applied when
                // ByPassValue next changes to something other than 1.
                if (!(_byPassValue == 1))
                {
                    btn_Bypass.BaseColor = _btnColor;
                }
            }
        }
        [DefaultValue(typeof(Color))]
        [Description("按钮的字体颜色")]
        [Category("附加属性")]
        public Color ButtonFontColor
        {
            get { return btn_Bypass.ForeColor; }
            set
            {
                btn_Bypass.ForeColor = value;
            }
        }
        [DefaultValue(typeof(Color))]
        [Description("按钮的字体")]
        [Category("附加属性")]
        public Font ButtonFont
        {
            get { return btn_Bypass.Font; }
            set
            {
                btn_Bypass.Font = value;
            }
        }

        [Description("指示拉杆控件按钮是否显示图片样式")]
        [Category("附加属性")]
        public bool ShowBtnBorder
        {
            get { return btn_Bypass.ShowBorder; }
            set
            {
                btn_Bypass.ShowBorder = value;
            }
        }
        /// <summary>
        /// Places the children in one row with 5-pixel gaps, starting at txtwidth. cob_SlvQ takes
        /// txt_Q's position so the two alternatives overlap. Example with the designer widths: type
        /// at 30 ending at 112, frequency at 117, Q at 204, gain at 291, button at 378 ending at
        /// 429, so the control becomes 431 wide.
        /// </summary>
        private void Inlit()
        {
            // Setting Height and Width here can raise SizeChanged, which calls Inlit again. The
            // second pass gives the same size, so the calls stop.
            this.Height = cob_Type.Height;
            cob_Type.Location = new System.Drawing.Point(txtwidth, 0);
            txt_Freq.Location = new System.Drawing.Point(cob_Type.Right+5, 0);
            txt_Q.Location = new System.Drawing.Point(txt_Freq.Right+5, 0);
            cob_SlvQ.Location = txt_Q.Location;
            txt_Gain.Location = new System.Drawing.Point(txt_Q.Right+5, 0);
            btn_Bypass.Location = new System.Drawing.Point(txt_Gain.Right+5, 1);

            this.Width = btn_Bypass.Right+2;
        }


        private bool _showUpDown=true;
        [DefaultValue(true)]
        [Description("指示是否显示UpDown按钮")]
        [Category("附加属性")]
        public bool ShowUpDown
        {
            get
            {
                return _showUpDown;
            }
            set
            {
                _showUpDown = value;
                txt_Freq.ShowUpDown = _showUpDown;
                txt_Q.ShowUpDown = _showUpDown;
                txt_Gain.ShowUpDown = _showUpDown;
            }
        }

        private bool _isKeyPress=false; 
        private ToolTip tp=null;
        /// <summary>
        /// One-shot flags that let the OnGotFocus and OnLostFocus overrides pass only calls that
        /// were forwarded from a child.
        /// </summary>
        private bool _focus = false, _lostfocus = false;
        

        /// <summary>
        /// Width of the left strip where OnPaint draws Text and where Inlit starts placing the
        /// first child.
        /// </summary>
        int txtwidth = 30;

        private bool _activity = false;
        [DefaultValue(false)]
        [Description("指示控件是否当前的活动控件")]
        [Category("附加属性")]
        public bool Activity {
            get { return _activity; }
            set
            {
                _activity = value;
                if (value)
                {
                    // An active control is highlighted with ControlMess.AppColor; an inactive one
                    // becomes transparent again.
                    this.BackColor = ControlMess.AppColor;

                }
                else
                {
                    this.BackColor = System.Drawing.Color.Transparent;
                }
                this.Invalidate();
            }
        }
         [Description("增益步进值")]
         [Category("附加属性")]
         public float GainIncrement
         {
             get
             {
                 return txt_Gain.Increment;
             }
             set
             {
                 txt_Gain.Increment = value;
             }
         }
         [Description("Q值步进值")]
         [Category("附加属性")]
         public float QIncrement
         {
             get
             {
                 return txt_Q.Increment;
             }
             set
             {
                 txt_Q.Increment = value;
             }
         }
        #region IText 成员

        /// <summary>
        /// Builds "name|text" pairs joined by ';' for the button and the two _textList entries, for
        /// example "btn_Bypass|BYPASS;Question|提问;qText|是否确定把类型设为". SetLableText accepts the same
        /// format back.
        /// </summary>
        public string GetLableText()
        {
            string texts = "";
            texts += (btn_Bypass.Name) + "|" + (btn_Bypass.Text) + ";";
            texts += "Question|" + _textList["Question"] + ";";
            texts += "qText|" + _textList["qText"];
            return texts;
        }

        /// <summary>
        /// Reverses GetLableText. A key found in _textList updates the dictionary; any other name
        /// is searched for among all descendants, and only a MyBaseButton gets the new text.
        /// Entries without '|' are skipped and parts after a second '|' are ignored. Exceptions are
        /// swallowed, so entries applied before a failure stay applied.
        /// </summary>
        public void SetLableText(string NameAndTexts)
        {
           try
            {
                if (String.IsNullOrEmpty(NameAndTexts)) return;
                String[] textIds = NameAndTexts.Split(new Char[] {';'});
                foreach (String s in textIds)
                {
                    String[] nt = s.Split(new Char[] {'|'});
                    if (nt.Length < 2)
                    {
                        continue;
                    }
                    if (_textList.ContainsKey(nt[0]))
                    {
                        _textList[nt[0]] = nt[1];
                    }
                    else
                    {
                        Control[] cs = this.Controls.Find(nt[0], true);
                        if (cs.Length == 0)
                        {
                            continue;
                        }
                        MyBaseButton lab = cs[0] as MyBaseButton;
                        if (lab == null)
                        {
                            continue;
                        }
                        lab.Text = nt[1];
                    }
                }
            }
            catch
            {
            }
        }

        #endregion

        #region  事件处理方法

        

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // The layout is recomputed whenever the size changes, which keeps the children in
            // their row after the host resizes the control.
            Inlit();
        }
        protected override void OnBackColorChanged(EventArgs e)
        {
            base.OnBackColorChanged(e);
        }
        /// <summary>
        /// Draws Text centred in the left strip before the base paint runs; the child inputs cover
        /// the rest of the row.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Font f = new Font("Arial", 10.5f, FontStyle.Bold);
            float height = g.MeasureString(this.Text, f).Height;
            StringFormat sf = new StringFormat(StringFormatFlags.FitBlackBox);
            sf.Alignment = StringAlignment.Center;
            sf.LineAlignment = StringAlignment.Center;
            g.DrawString(Text, f, new SolidBrush(ForeColor), new RectangleF(0, (Height - height) / 2, txtwidth, height), sf);
            base.OnPaint(e);
        }
        //类型选择框改变
        void cob_Type_MyTextChanged(object sender, EventArgs e)
        {
            // IndexOf gives the new item's position in Items, or -1 when the text is not one of
            // them.
            int index=Array.IndexOf(cob_Type.Items, cob_Type.Text);
            // An equal index means the change came from the TypeValue setter, from the revert
            // below, or was the same choice again, so no prompt or events follow.
            if (index == _typeValue) return;
            string caption = _textList["Question"];
            String message = _textList["qText"] + " " +cob_Type.Text+" ？";
            // The prompt uses the translatable _textList texts. On No, the previous item is
            // restored; that assignment re-enters this handler, which then returns at the index
            // check.
            if (MyMessageBox.Show(message, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                cob_Type.Text = cob_Type.Items[_typeValue];
                return;
            }
            this._typeValue = (byte)index;
            if (cob_Type.Text == "HSLV" || cob_Type.Text == "LSLV")
            {
                
                if (_hLSLVStep == SLVStep.Two)
                {
                    txt_Q.Visible = false;
                    // Shelf types reset Q to 0.71. In step-Two mode the dropdown is set to its
                    // matching "0.71" item. If txt_Q raises ValueChanged here, subscribers see a Q
                    // change before the Type change, and _changeValue is overwritten with Type
                    // below.
                    txt_Q.Value = 0.71f;
                    cob_SlvQ.Visible = true;
                    cob_SlvQ.Text = "0.71";
                }
                else
                {
                    txt_Q.Enabled = false;
                    txt_Q.Value = 0.71f;
                 }

                txt_Gain.Enabled = true;
            }
            else if (cob_Type.Text == "ALLPASS-1" || cob_Type.Text == "ALLPASS-2")
            {
                // All-pass types force gain to 0 and lock it.
                txt_Gain.Value = 0;
                txt_Gain.Enabled = false;
                if (_hLSLVStep == SLVStep.Two)
                {
                    txt_Q.Visible = true;
                    cob_SlvQ.Visible = false;
                }
                else
                {
                    txt_Q.Enabled = true;
                }
               
            }
            else
            {
                if (_hLSLVStep == SLVStep.Two)
                {
                    txt_Q.Visible = true;
                    cob_SlvQ.Visible = false;
                }
                else
                {
                    txt_Q.Enabled = true;

                }


                txt_Gain.Enabled = true;
            }
            // Recorded after the inputs are updated; TypeValueChanged is raised before the general
            // ValueChanged.
            _changeValue = ValueType.Type;
            if (TypeValueChanged != null)
            {
                TypeValueChanged(this, e);
            }
            if (ValueChanged != null)
            {
                ValueChanged(this, e);
            }
        }
        //slvQ改变
        void cob_SlvQ_MyTextChanged(object sender, EventArgs e)
        {
            float qvalue = txt_Q.Value;
            // The text is parsed with the invariant culture. Returning when it already equals Q
            // avoids duplicate events, for example when the QValue setter has just synced the
            // dropdown.
            if (float.Parse(cob_SlvQ.Text, CultureInfo.InvariantCulture) == qvalue) return;
            txt_Q.Value = float.Parse(cob_SlvQ.Text, CultureInfo.InvariantCulture);
            _changeValue = ValueType.Q;
            if (EqValueChanged != null)
            {
                EqValueChanged(this, e);
            }
            if (ValueChanged != null)
            {
                ValueChanged(this, e);
            }
        }
       
        //频率改变
        void txt_Freq_ValueChanged(object sender, EventArgs e)
        {
            // Frequency edits report Freq, then raise FreqValueChanged followed by ValueChanged.
            _changeValue = ValueType.Freq;
            if (FreqValueChanged != null)
            {
                FreqValueChanged(this, e);
            }
            if (ValueChanged != null)
            {
                ValueChanged(this, e);
            }
        }
        //Q改变
        void txt_Q_ValueChanged(object sender, EventArgs e)
        {
            _changeValue = ValueType.Q;
            if (EqValueChanged != null)
            {
                EqValueChanged(this, e);
            }
            if (ValueChanged != null)
            {
                ValueChanged(this, e);
            }
        }
        //增益改变
        void txt_Gain_ValueChanged(object sender, EventArgs e)
        {
            _changeValue = ValueType.Gain;
            if (GainValueChanged != null)
            {
                GainValueChanged(this, e);
            }
            if (ValueChanged != null)
            {
                ValueChanged(this, e);
            }
        }
        //旁通按钮点击
        void btn_ByPass_Click(object sender, EventArgs e)
        {
            // The toggle goes through the property, so the button colour updates before the events
            // are raised.
            if (ByPassValue == 1)
            {
                ByPassValue = 0;
            }
            else
            {
                ByPassValue = 1;
            }
            _changeValue = ValueType.ByPass;
            if (ByPassButtonClick != null)
            {
                ByPassButtonClick(this, e);
            }
            if (ValueChanged != null)
            {
                ValueChanged(this, e);
            }
        }
        
        
        
       
        #region 变量
        /// <summary>
        /// Values reported by ChangeValue. Type is 0, which is also the value _changeValue holds
        /// before any change.
        /// </summary>
        public enum ValueType
        {
            Type=0,
            Freq,
            Q,
            Gain,
            ByPass
        }
        #endregion

        //键盘键按下
        void txt_KeyPress(object sender, KeyPressEventArgs e)
        {
            Control c = sender as Control;
            // Only these four names set _changeValue. Key presses in btn_Bypass or cob_SlvQ leave
            // the previous value in place.
            switch (c.Name)
            {
                case "txt_Freq": _changeValue = ValueType.Freq; break;
                case "txt_Q": _changeValue = ValueType.Q; break;
                case "txt_Gain": _changeValue = ValueType.Gain; break;
                case "cob_Type": _changeValue = ValueType.Type; break;
            }
            // The flag lets the OnKeyPress override pass this forwarded press to subscribers and
            // then clear the flag.
            _isKeyPress = true;
            this.OnKeyPress(e);
        }
        //鼠标进入
        void txt_MouseEnter(object sender, EventArgs e)
        {
            MyUpDownText t = sender as MyUpDownText;
            tp.Active = true;
            // The tooltip shows the child's name without the "txt_" prefix, for example "Freq",
            // "Q" or "Gain".
            tp.SetToolTip(t, t.Name.Replace("txt_", ""));
        }
        void txt_MouseLeave(object sender, EventArgs e)
        {
            tp.Active = false;
        }
        //获得焦点
        void txt_GotFocus(object sender, EventArgs e)
        {
            _focus = true;
            this.OnGotFocus(e);
        }
        protected override void OnGotFocus(EventArgs e)
        {
            // GotFocus reaches subscribers only when a child has just set _focus; focus events the
            // framework raises for this control alone are dropped.
            if (!_focus) return;
            base.OnGotFocus(e);
            _focus = false;
        }
        //失去焦点
        void txt_LostFocus(object sender, EventArgs e)
        {
            // The flag is set, but LostFocus is raised through the base implementation directly,
            // not through the override below. The flag stays set until the framework next calls
            // the override.
            _lostfocus = true;

            base.OnLostFocus(e);
        }
        protected override void OnLostFocus(EventArgs e)
        {

            if (!_lostfocus) return;
            base.OnLostFocus(e);
            _lostfocus = false;
        }
        //键盘键点击
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            if ( _isKeyPress == false)
                return;
            base.OnKeyPress(e);
            _isKeyPress = false;
        }

        //鼠标点击事件
        void c_Click(object sender, EventArgs e)
        {
            // A click on any child is re-raised as a click on this control.
            this.OnClick(e);
        }
        #endregion

    }
}
