/*
 * A user control that pairs a frequency knob and text box with a gain knob and text box, plus an
 * on/off button and a title label. Each knob and its text box copy values into each other through
 * their change handlers, so the stored _freqValue and _gainValue stay in step. The control raises
 * its own ValueChanged once per real change, whichever side started it. The button flips OnOff,
 * which sets the button's colour and caption from _textList, and then raises PowerChanged.
 * GetLableText and SetLableText turn label and button captions into "Name|Text;" entries and back.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

namespace AppControl
{
    public partial class MySineNoise : UserControl, IText
    {
        float _freqValue = 1000;
        [Description("Mute按钮事件")]
        [System.ComponentModel.Category("附加属性")]
        public event EventHandler PowerChanged = null;
        float _freqMaxValue = 22000;
        public MySineNoise()
        {
            // InitializeComponent must run first so the child controls exist before handlers are
            // attached. Places is then set to 0, replacing the designer's two decimals for
            // frequency. The "Open" and "Close" keys must be present because OnOff and
            // GetLableText index them directly, and a missing key throws KeyNotFoundException.
            InitializeComponent();
            this.txt_Freq.Places = 0;
            this.txt_Freq.LostFocus += new EventHandler(txt_LostFocus);
            this.txt_Gain.LostFocus += new EventHandler(txt_LostFocus);
            this._textList.Add("Open", "ON");
            this._textList.Add("Close", "OFF");
        }
        float _freqMinValue = 20;
        int _freqTickFrequency = 5;
        float _freqSmallChange = 1;
        System.Drawing.Color _btnColor = ControlMess.AppColor;

        [Description("按钮颜色")]
        [System.ComponentModel.Category("附加属性")]
        public Color ButtonColor
        {
            get { return _btnColor; }
            // The colour reaches the button at once only while the control is on. While it is off
            // the button stays red, and the stored colour is applied on the next switch to on.
            set
            {
                _btnColor = value;
                if (_onoff == 1)
                    this.btn_On.BaseColor = _btnColor;
            }
        }

        [Description("文本")]
        [System.ComponentModel.Category("附加属性")]
        public string TitilText
        {
            get { return this.lbl_txt.Text; }
            set
            {
                this.lbl_txt.Text = value;
            }
        }

        [Description("最大值")]
        [System.ComponentModel.Category("附加属性")]
        public float FreqMaxValue
        {
            get { return _freqMaxValue; }
            // The new limit goes to both the knob and the text box, then only the field is
            // clamped. For example, with a value of 1000 and a new maximum of 500, _freqValue
            // becomes 500, but the knob and text box are not given 500 here.
            set
            {
                _freqMaxValue = value;
                this.kob_Freq.MaxValue = _freqMaxValue;
                this.txt_Freq.MaxValue = _freqMaxValue;
                if (_freqValue > _freqMaxValue)
                {
                    _freqValue = _freqMaxValue;
                }
            }
        }

        [Description("最小值")]
        [System.ComponentModel.Category("附加属性")]
        public float FreqMinValue
        {
            get { return _freqMinValue; }
            // This mirrors FreqMaxValue: the field is raised to the new minimum, for example from
            // 10 to 20, without writing it back to the children.
            set
            {
                _freqMinValue = value;
                this.kob_Freq.MinValue = _freqMinValue;
                this.txt_Freq.MinValue = _freqMinValue;
                if (_freqValue < _freqMinValue) _freqValue = _freqMinValue;
            }
        }

        [Description("控件滑块的值")]
        [System.ComponentModel.Category("附加属性")]
        public float FreqValue
        {
            get
            {
                return _freqValue;
            }
            // The text box is written before the knob. Any change events the children raise then
            // pass through the sync handlers below, which may raise ValueChanged.
            set
            {
                _freqValue = value;
                this.txt_Freq.Value = _freqValue;
                this.kob_Freq.Value = _freqValue;
            }
        }

        [Description("指示在TrackBar刻度线间的位置数")]
        [System.ComponentModel.Category("附加属性")]
        public int FreqTickFrequency
        {
            get { return _freqTickFrequency; }
            set { _freqTickFrequency = value; }
        }

        [Description("滑块为响应键盘输入（箭头键）而移动的位置数")]
        [System.ComponentModel.Category("附加属性")]
        public float FreqSmallChange
        {
            get
            {
                return _freqSmallChange;
            }
            // Only the text box's Increment is updated. The knob is not changed.
            set
            {
                _freqSmallChange = value;
                this.txt_Freq.Increment = _freqSmallChange;
            }
        }
        float _gainValue = -15;
        float _gainMaxValue = 6;
        float _gainMinValue = -40;
        int _gainTickFrequency = 5;
        float _gainSmallChange = 1;
        bool _showUpDown = true;

        [Description("Gain最大值")]
        [System.ComponentModel.Category("附加属性")]
        public float GainMaxValue
        {
            get { return _gainMaxValue; }
            // The same rules as FreqMaxValue apply: the limit goes to both children, and only
            // _gainValue is clamped.
            set
            {
                _gainMaxValue = value;
                this.kob_Gain.MaxValue = _gainMaxValue;
                this.txt_Gain.MaxValue = _gainMaxValue;
                if (_gainValue > _gainMaxValue)
                {
                    _gainValue = _gainMaxValue;
                }
            }
        }

        [Description("Gain最小值")]
        [System.ComponentModel.Category("附加属性")]
        public float GainMinValue
        {
            get { return _gainMinValue; }
            set
            {
                _gainMinValue = value;
                this.kob_Gain.MinValue = _gainMinValue;
                this.txt_Gain.MinValue = _gainMinValue;
                if (_gainValue < _gainMinValue) _gainValue = _gainMinValue;
            }
        }

        [Description("控件滑块的值")]
        [System.ComponentModel.Category("附加属性")]
        public float GainValue
        {
            get
            {
                return _gainValue;
            }
            // The text box is written first and then the knob, as in FreqValue.
            set
            {
                _gainValue = value;
                this.txt_Gain.Value = _gainValue;
                this.kob_Gain.Value = _gainValue;
            }
        }

        [Description("指示在TrackBar刻度线间的位置数 Gain")]
        [System.ComponentModel.Category("附加属性")]
        public int GainTickFrequency
        {
            get { return _gainTickFrequency; }
            set { _gainTickFrequency = value; }
        }

        [Description("滑块为响应键盘输入（箭头键）而移动的位置数")]
        [System.ComponentModel.Category("附加属性")]
        public float GainSmallChange
        {
            get
            {
                return _gainSmallChange;
            }
            set
            {
                _gainSmallChange = value;
                this.txt_Gain.Increment = _gainSmallChange;
            }
        }


        [Description("是否显示文本的上下微调按钮")]
        [System.ComponentModel.Category("附加属性")]
        public bool ShowUpDown
        {
            get { return _showUpDown; }
            // The setting is applied to both text boxes together.
            set
            {
                _showUpDown = value;
                this.txt_Freq.ShowUpDown = _showUpDown;
                this.txt_Gain.ShowUpDown = _showUpDown;
            }
        }

        /// <summary>
        /// A value of 1 means on. Any other byte, such as 0 or 2, is treated as off.
        /// </summary>
        private byte _onoff = 1;
        [DefaultValue(typeof(byte))]
        [Description("指示当前是否静音模式")]
        [System.ComponentModel.Category("附加属性")]
        public byte OnOff
        {
            get { return _onoff; }
            // When on, the button shows the chosen colour and the "Open" caption. When off, it
            // shows red and the "Close" caption.
            set
            {
                _onoff = value;
                if (_onoff == 1)
                {
                    this.btn_On.BaseColor = _btnColor;
                    this.btn_On.Text = _textList["Open"];
                }
                else
                {
                    this.btn_On.BaseColor = Color.Red;
                    this.btn_On.Text = _textList["Close"];
                }
            }
        }

        /// <summary>
        /// Only 1 counts as on, so a value of 0, 2 or any other byte switches to 1. PowerChanged is
        /// raised after every click with the click's own event args.
        /// </summary>
        private void btn_On_Click(object sender, EventArgs e)
        {
            if (this.OnOff == 1)
            {
                this.OnOff = 0;
            }
            else
            {
                this.OnOff = 1;
            }
            if (this.PowerChanged != null)
            {
                this.PowerChanged(this, e);
            }
        }
        [Description("控件的Value值改变时触发")]
        [System.ComponentModel.Category("附加属性")]
        public event EventHandler ValueChanged = null;
        /// <summary>
        /// The text box's old value is read before it is overwritten, so ValueChanged fires only
        /// when the knob has moved to a new value. Example: the text box holds 1000 and the knob is
        /// turned to 1200, so v is 1000, not 1200, and the event is raised. When
        /// txt_Freq_ValueChanged has already put 1200 in both controls, v equals 1200 and no second
        /// event is raised.
        /// </summary>
        private void kob_Freq_ValueChanged(object sender, EventArgs e)
        {
            _freqValue = kob_Freq.Value;
            float v = this.txt_Freq.Value;
            this.txt_Freq.Value = _freqValue;
            if (v != _freqValue && ValueChanged != null)
            {
                ValueChanged(this, e);
            }
        }
        [Description("点击文本框右边的上下按钮时触发")]
        [System.ComponentModel.Category("附加属性")]
        public event EventHandler UpDowClick = null;
        private void txt_Freq_Click(object sender, EventArgs e)
        {
            if (UpDowClick != null)
                UpDowClick(this, e);
        }
        /// <summary>
        /// If the knob already holds this value, the change came from the knob and nothing more is
        /// done. Otherwise the knob is updated and ValueChanged is raised once from here.
        /// </summary>
        private void txt_Freq_ValueChanged(object sender, EventArgs e)
        {
            _freqValue = this.txt_Freq.Value;
            if (_freqValue != this.kob_Freq.Value)
            {
                this.kob_Freq.Value = _freqValue;
                if (ValueChanged != null)
                {
                    ValueChanged(this, e);
                }
            }
        }

        /// <summary>
        /// This follows kob_Freq_ValueChanged. Reading the old text value first keeps a change from
        /// raising ValueChanged twice.
        /// </summary>
        private void kob_Gain_ValueChanged(object sender, EventArgs e)
        {
            _gainValue = kob_Gain.Value;
            float v = this.txt_Gain.Value;
            this.txt_Gain.Value = _gainValue;
            if (v != _gainValue  && ValueChanged != null)
            {
                ValueChanged(this, e);
            }
        }

        private void txt_Gain_Click(object sender, EventArgs e)
        {
            if (UpDowClick != null)
                UpDowClick(this, e);
        }

        /// <summary>
        /// If the gain knob already holds the value, the change came from the knob and is ignored.
        /// Otherwise the knob is updated and one event is raised.
        /// </summary>
        private void txt_Gain_ValueChanged(object sender, EventArgs e)
        {
            _gainValue = this.txt_Gain.Value;
            if (_gainValue != this.kob_Gain.Value)
            {
                this.kob_Gain.Value = _gainValue;
                if (ValueChanged != null)
                {
                    ValueChanged(this, e);
                }
            }
        }
        bool _lostfocus = false;
        /// <summary>
        /// The flag is set, then LostFocus is raised through the base method, which skips the
        /// override below. The flag stays set until the next OnLostFocus call on this control.
        /// </summary>
        private void txt_LostFocus(object sender, EventArgs e)
        {
            _lostfocus = true;
            base.OnLostFocus(e);
        }
        /// <summary>
        /// The control's own LostFocus is suppressed unless a child text box lost focus first. In
        /// that case one call passes through and the flag is cleared.
        /// </summary>
        protected override void OnLostFocus(EventArgs e)
        {
            if (!_lostfocus) return;
            base.OnLostFocus(e);
            _lostfocus = false;
        }

        [Description("点击TrackBar上的画片松开鼠标时触发")]
        [System.ComponentModel.Category("附加属性")]
        public event MouseEventHandler BarMouseUp = null;

        /// <summary>
        /// This handler is shared by both knobs. The sender is replaced with this control, so
        /// subscribers cannot tell which knob was released.
        /// </summary>
        private void kob_MouseUp(object sender, MouseEventArgs e)
        {
            if (BarMouseUp != null)
                BarMouseUp(this, e);
        }
        Dictionary<string, string> _textList = new Dictionary<string, string>();
        /// <summary>
        /// The result looks like "lbl_txt|PINK NOISE;lbl_Freq|Freq Value:;lbl_Gain|Gain
        /// Value:;Open|ON;Close|OFF", with no ';' after the last entry. A text that contains '|' or
        /// ';' will not split back the same way in SetLableText.
        /// </summary>
        public string GetLableText()
        {
            string result = "";
            result += this.lbl_txt.Name + "|" + this.lbl_txt.Text + ";";
            result += this.lbl_Freq.Name + "|" + this.lbl_Freq.Text + ";";
            result += this.lbl_Gain.Name + "|" + this.lbl_Gain.Text + ";";
            result += "Open|" + _textList["Open"] + ";";
            result += "Close|" + _textList["Close"];
            return result;
        }

        public void SetLableText(string NameAndTexts)
        {
            try
            {
                // A null or empty string changes nothing.
                if (string.IsNullOrEmpty(NameAndTexts)) return;
                string[] entries = NameAndTexts.Split(new char[] {';'});
                foreach (string s in entries)
                {
                    string[] parts = s.Split(new char[] {'|'});
                    // Entries without a '|' are skipped, such as an empty piece left by a trailing
                    // ';'. Anything after a second '|' is ignored.
                    if (parts.Length<2) {continue;}
                    if (parts[0] == "Open" || parts[0] == "Close")
                    {
                        // The caption for the current state is refreshed right away, so a new
                        // "Close" text shows at once while the control is off.
                        _textList[parts[0]] = parts[1];
                        if (this.OnOff == 1)
                        {
                            this.btn_On.Text = _textList["Open"];
                        }
                        else
                        {
                            this.btn_On.Text = _textList["Close"];
                        }
                    }
                    else
                    {
                       // The search goes through all nested child controls by Name, and only the
                       // first match is changed. An empty name makes Controls.Find throw. The
                       // catch below then swallows the error and stops all remaining entries.
                       Control[] found =  this.Controls.Find(parts[0], true);
                       if (found.Length == 0) { continue; }
                       Control ctl = found[0];
                        if (ctl==null) {continue;}
                        ctl.Text = parts[1];
                    }

                }
            }
            catch { }
        }

    }
}
