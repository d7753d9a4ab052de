/*
 * Holds a bounded decimal number in a text box. The Value setter, OnValidated and setValue clamp
 * the number to MinValue..MaxValue, round it to Places decimals by formatting and parsing back,
 * and rewrite Text with Unit appended, or with MinValueText alone when the number sits at the
 * minimum. Typed text is only read back in OnValidated, while the mouse wheel and the arrow and
 * page keys step by Increment through setValue. ValueChanged is raised from OnValidated and
 * setValue, not from the Value setter. Focus strips the unit and turns the text red.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace AppControl
{
    /// <summary>
    /// 带有附加属性的文本框控件
    /// 1. Value：表示数值；
    /// 2. MinValueText：数值为最低值时表格中数值替换为字符串；
    /// 3. Unit：数值后的单位；
    /// 4. MaxValue：最大值 超过此值强制为此值
    /// 5. MinValue：最小值 低于此值强制为此值
    /// 6. Increment：滚动调整控件时的增量
    /// 7. Places：保留小数点位数
    /// </summary>
    public class MyValueText : MyBaseTextBox
    {
        /// <summary>
        /// 属性：控件实际值
        /// </summary>
        [DefaultValue(0), Description("控件的实际值"), Category("附加属性")]
        public decimal Value
        {
            get { return _value; }
            set
            {
                // The maximum is applied first and the minimum second, so a minimum above the
                // maximum wins. The format is "0." padded with Places zeros, "0.00" for 2;
                // formatting rounds and Convert.ToDecimal parses the result back, so 3.456 is
                // stored as 3.46.
                decimal temp = value;
                if (temp > _maxValue) temp = _maxValue;
                if (temp < _minValue) temp = _minValue;
                string str = "0.".PadRight(_places + 2, '0');
                _value = Convert.ToDecimal(temp.ToString(str));
                if (_value == _minValue && _minValueText != "")
                {
                    Text = _minValueText;
                }
                else
                {
                    // The unit is left off only while focused, matching OnGotFocus, which strips
                    // it.
                    if (this.Focused)
                    {
                        Text = _value.ToString(str);
                    }
                    else
                    {
                        Text = _value.ToString(str) + _unit;
                    }
                }
            }
        }

        /// <summary>
        /// 属性：数值等于最低值时文本替换文字
        /// </summary>
        [DefaultValue(""), Description("显示最小值时用来替换原文本的字符串"), Category("附加属性")]
        public string MinValueText
        {
            get { return _minValueText; }
            set
            {
                // Unlike the Value setter, this setter and Unit's append the unit whether or not
                // the box has focus.
                _minValueText = value;
                string str = "0.".PadRight(_places + 2, '0');
                if (_value == _minValue && _minValueText != "")
                {
                    Text = _minValueText;
                }
                else
                {
                    Text = _value.ToString(str) + _unit;
                }
            }
        }

        /// <summary>
        /// 属性：值的后缀单位
        /// </summary>
        [DefaultValue("dB"), Description("单位"), Category("附加属性")]
        public string Unit
        {
            get { return _unit; }
            set
            {
                _unit = value;
                string str = "0.".PadRight(_places + 2, '0');
                if (_value == _minValue && _minValueText != "")
                {
                    Text = _minValueText;
                }
                else
                {
                    Text = _value.ToString(str) + _unit;
                }
            }
        }

        /// <summary>
        /// 属性：数值最大值
        /// </summary>
        [DefaultValue(0), Description("最大值"), Category("附加属性")]
        public new decimal MaxValue
        {
            get { return _maxValue; }
            set
            {
                _maxValue = value;
                // A new maximum below the current value goes through the Value setter, which
                // clamps, rounds and rewrites Text; otherwise Text is left unchanged.
                if (Value > _maxValue)
                {
                    Value = _maxValue;
                }
            }
        }

        /// <summary>
        /// 属性：数值最小值
        /// </summary>
        [DefaultValue(-60), Description("最小值"), Category("附加属性")]
        public new decimal MinValue
        {
            get { return _minValue; }
            set
            {
                _minValue = value;
                if (Value < _minValue)
                {
                    Value = _minValue;
                }
            }
        }

        /// <summary>
        /// 属性：步进值
        /// </summary>
        [DefaultValue(0.1), Description("步进值"), Category("附加属性")]
        public decimal Increment
        {
            get { return _increment; }
            set
            {
                // A zero or negative step is refused with an error box, and the old increment is
                // kept.
                if (value <= 0M)
                {
                    MessageBox.Show("步进值须大于0！", "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else _increment = value;
            }
        }

        /// <summary>
        /// 属性：指定小数位数
        /// </summary>
        [DefaultValue(2), Description("指定显示的小数位"), Category("附加属性")]
        public int Places
        {
            get { return _places; }
            set
            {
                if (value < 0)
                {
                    MessageBox.Show("小数位显示不能小于0！", "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    _places = value;
                    // With 0 places the base text box switches to Integer input, otherwise to
                    // Decimal. _value is re-rounded to the new precision without clamping or
                    // raising ValueChanged, so 2.7 with 0 places becomes 3.
                    if (value == 0)
                    {
                        InputTypeSet = Inputtype.Integer;
                    }
                    else
                    {
                        InputTypeSet = Inputtype.Decimal;
                    }
                    string str = "0.".PadRight(_places + 2, '0');
                    _value = Convert.ToDecimal(_value.ToString(str));

                    if (_value == _minValue && _minValueText != "")
                    {
                        Text = _minValueText;
                    }
                    else
                    {
                        Text = _value.ToString(str) + _unit;
                    }
                }
            }
        }

        #region 变量

        /// <summary>
        /// 变量：数值
        /// </summary>
        private decimal _value = 0M;

        /// <summary>
        /// 变量：后缀单位
        /// </summary>
        private string _unit = "dB";

        /// <summary>
        /// 变量：数值最大值
        /// </summary>
        private decimal _maxValue = 0M;

        /// <summary>
        /// 变量：数值最小值
        /// </summary>
        private decimal _minValue = -60M;

        /// <summary>
        /// 变量：按键時增量
        /// </summary>
        private decimal _increment = 0.1M;

        /// <summary>
        /// 变量：保留小数位数
        /// </summary>
        private int _places = 2;

        /// <summary>
        /// 变量：数值为最低值时，文本标为字符串
        /// </summary>
        private string _minValueText = "";

        #endregion

        private int clickNum = 0;//保证不需要第二次全选

        bool _focus = false;//获得焦点将去掉后缀

        #region 委托事件

        /// <summary>
        /// 事件：值改变
        /// </summary>
        [Description("文本改变时触发")]
        [Category("附加属性")]
        public event EventHandler ValueChanged = null;

        #endregion

        public MyValueText()
            : base()
        {
            // Matches the default of two places, which the Places setter would also map to
            // Decimal.
            InputTypeSet = Inputtype.Decimal;
        }

        /// <summary>
        /// 触发文本值已改变的主事件
        /// </summary>
        protected virtual void OnValueChanged(EventArgs eventargs)
        {
            if (ValueChanged == null) return;
            ValueChanged(this, eventargs);
        }

        /// <summary>
        /// override OnValidated，以免控件接受非法数据
        /// </summary>
        protected override void OnValidated(EventArgs e)
        {
            ForeColor = this.ForeColor;

            decimal temp = _value;
            // If Text is empty, str stays the stored value's own string, so parsing returns the
            // same value.
            string str = _value.ToString();
            if (Text != "")
            {
                // Replace removes every occurrence of the unit, so "-12.5dB" becomes "-12.5". When
                // the box shows MinValueText, parsing fails and the old value is kept.
                if (_unit != "")
                {
                    str = Text.Replace(_unit, "");//去除后缀
                }
                else
                {
                    str = Text;
                }
            }
            bool success = decimal.TryParse(str, out temp);//转换成功则将值写入
            if (!success) temp = _value;//转换失败就设回原值

            // Typing -70 with MinValue -60 stores -60, and the box then shows MinValueText if one
            // is set.
            if (temp > _maxValue) temp = _maxValue;//限制最大值
            else if (temp < _minValue) temp = _minValue;//限定最小值

            string formatStr = "0.".PadRight(_places + 2, '0');
            temp = Convert.ToDecimal(temp.ToString(formatStr));

            if (temp == _minValue && _minValueText != "")
            {
                Text = _minValueText;
            }
            else
            {
                Text = temp.ToString(formatStr) + _unit;//加上后缀
            }

            // The event fires only when the cleaned result differs from the stored value, so
            // validating unchanged text raises nothing.
            if (_value != temp)
            {
                _value = temp;
                OnValueChanged(e);//值有改变就触发事件
            }

            base.OnValidated(e);
        }

        /// <summary>
        /// 增大或减小控件的值
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            // Read-only boxes ignore the wheel; a positive Delta steps up and any other Delta,
            // zero included, steps down.
            if (!this.ReadOnly)
            {
                bool isAdd = false;
                if (e.Delta > 0)
                {
                    isAdd = true;
                }
                setValue(isAdd, e);
            }
            base.OnMouseWheel(e);
        }

        private void setValue(bool isAdd, EventArgs e)
        {
            decimal temp = _value;
            if (isAdd)
            {
                temp += _increment;
                if (temp > _maxValue)
                {
                    temp = _maxValue;
                }
            }
            else
            {
                temp -= _increment;
                if (temp < _minValue)
                {
                    temp = _minValue;
                }
            }
            // After rounding, a step that lands on the current value changes nothing and raises no
            // event: with value 5, Increment 0.4 and 0 places, 5.4 formats as "5". At a bound the
            // clamp returns the current value, so further steps are silent.
            string formatStr = "0.".PadRight(_places + 2, '0');
            temp = Convert.ToDecimal(temp.ToString(formatStr));
            if (temp != this.Value)
            {
                // The event is raised here because the Value setter does not raise it.
                Value = temp;
                OnValueChanged(e);//触发事件
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            int keyValue = e.KeyValue;
            switch (keyValue)
            {
                case 33://Page Up
                case 38://up
                    setValue(true, e);
                    break;
                case 34://Page Down
                case 40://Down
                    setValue(false, e);
                    break;
            }
            // The base handler still runs after the step, so these keys also reach the text box.
            base.OnKeyDown(e);
        }

        protected override void OnClick(EventArgs e)
        {
            // Only the first click after gaining focus selects everything, so later clicks can
            // place the caret; OnLostFocus resets clickNum.
            if (clickNum == 0)
            {
                this.SelectAll();//自动全选
                clickNum++;
            }
            base.OnClick(e);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            clickNum = 0;
            ForeColor = SystemColors.WindowText;
            base.OnLostFocus(e);
        }

        protected override void OnGotFocus(EventArgs e)
        {
            ForeColor = Color.Red;

            if (_unit != "")
            {
                // Leaves the bare number for editing; MinValueText stays as shown unless it
                // contains the unit.
                base.Text = base.Text.Replace(_unit, "");
            }
            _focus = true;
            base.OnGotFocus(e);
        }
    }
}
