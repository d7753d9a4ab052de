/*
 * A TextBox that keeps the FixedSingle border style but paints that border over in its own
 * BackColor, so it looks borderless. It adds the same placeholder text and per-type key filtering
 * as MyBaseTextBox. WndProc lets the base control handle each message first and draws the
 * watermark on WM_PAINT. Then, on WM_PAINT or message 0x0133, it takes the whole-window device
 * context, overdraws the outer one-pixel ring and releases the context. OnKeyPress decides per key
 * whether it may reach the base handler.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using AppResource;
using System.Globalization;

namespace AppControl
{
    public class MyNoBorderTextBox : TextBox
    {
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr GetWindowDC(IntPtr hWnd);
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        /// <summary>
        /// Chooses the OnKeyPress branch; it starts as Varchar, which only limits length.
        /// </summary>
        private Inputtype inputlx = Inputtype.Varchar;  //输入框中输入的数据的类型

        /// <summary>
        /// 输入的数据类型
        /// </summary>
        public enum Inputtype
        {
            Varchar = 0,
            Integer = 1,
            Decimal = 2,
            Datetime = 3
        }

        public MyNoBorderTextBox()
        {
            // FixedSingle is the only style that the border overdraw in WndProc acts on; with any
            // other style Windows' own border stays visible.
            base.BorderStyle = BorderStyle.FixedSingle;
        }

        /// <summary>
        /// Hidden from the property grid; code can still change it, which turns the overdraw off
        /// for any style but FixedSingle.
        /// </summary>
        [Browsable(false)]
        public new BorderStyle BorderStyle
        {
            get { return base.BorderStyle; }
            set { base.BorderStyle = value; }
        }

        [Description("输入的数据类型")]
        [Category("附加属性")]
        public Inputtype InputTypeSet
        {
            get
            {
                return inputlx;
            }
            set
            {
                inputlx = value;
            }
        }

        private string _waterText = string.Empty;
        /// <summary>
        /// 水印文字
        /// </summary>
        [Description("水印文字")]
        [Category("自定义属性")]
        public string WaterText
        {
            get
            {
                return _waterText;
            }

            set
            {
                _waterText = value;
                // Invalidate makes the next WM_PAINT run WmPaintWater with the new text.
                this.Invalidate();
            }
        }

        private Color _waterColor = Color.DarkGray;
        /// <summary>
        /// 水印的颜色
        /// </summary>
        [Description("水印的颜色")]
        [Category("自定义属性")]
        public Color WaterColor
        {
            get
            {
                return _waterColor;
            }

            set
            {
                _waterColor = value;
                this.Invalidate();
            }
        }

        #region Method

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);

            // WM_PAINT arrives after the base control has drawn its text, so the watermark is laid
            // on top of the finished client area.
            if (m.Msg == 15)
            {
                // 0x0000000F 当系统或其它应用程序发消息给某一个窗口程序，让这个窗口重画它自己时发送的消息
                WmPaintWater(ref m);
            }

            if (m.Msg == 0x000F || m.Msg == 0x0133)
            {//15 WM_PAINT   0x0133 WM_NCPAINT  
                // GetWindowDC covers the non-client area too, so a rectangle drawn at 0,0 lands on
                // the border itself rather than inside it.
                IntPtr hDC = GetWindowDC(m.HWnd);
                // Without a device context nothing can be drawn, so the method returns before both
                // the drawing and ReleaseDC.
                if (hDC.ToInt32() == 0)
                {
                    return;
                }
                // If we are using a border , we draw it ourselves
                if (this.BorderStyle == BorderStyle.FixedSingle)
                {
                    // Width 0 gives a one-pixel pen. The Width-1 by Height-1 rectangle in
                    // BackColor covers the border ring; for example, a 100x20 box gets a ring from
                    // (0,0) to (99,19).
                    Pen borderPen = new Pen(this.BackColor, 0);
                    using (Graphics g = Graphics.FromHdc(hDC))
                    {
                        // To draw  the border
                        g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                        g.DrawRectangle(borderPen, 0, 0, this.Width - 1, this.Height - 1);
                        borderPen.Dispose();
                    }
                }
                // Result is overwritten with zero after drawing, replacing whatever base.WndProc
                // set for this message.
                m.Result = IntPtr.Zero;
                // Pairs with the GetWindowDC call above on the path where a context was obtained.
                ReleaseDC(m.HWnd, hDC);
            }
        }

        private void WmPaintWater(ref Message m)
        {
            using (Graphics g = Graphics.FromHwnd(this.Handle))
            {
                // Shown only when the box is empty, WaterText is set and the box is unfocused.
                if (Text.Length == 0 && !string.IsNullOrEmpty(this._waterText) && !this.Focused)
                {
                    TextFormatFlags flags = TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter;
                    if (this.RightToLeft == RightToLeft.Yes)
                    {
                        flags |= TextFormatFlags.Right | TextFormatFlags.RightToLeft;
                    }
                    // The font is fixed and built per paint, independent of the control's Font.
                    using (Font waterFont = new Font("宋体", 8.5f))
                    {
                        TextRenderer.
                            DrawText(g, this._waterText, waterFont, this.ClientRectangle, _waterColor, flags);
                    }
                }
            }
        }

        /// <summary>
        /// 限制输入的数据类型 
        /// </summary>
        /// <param name="e"></param>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // Read-only: all keys except code 3 (Ctrl+C) are marked handled, and base.OnKeyPress
            // is not called.
            if (this.ReadOnly)
            {
                // 若文本框只读，禁用所有按键，但实现复制功能(ctrl+C)
                if (e.KeyChar != 3) { e.Handled = true; }
            }
            else
            {
                e.Handled = false;
                int cLen = Convert.ToInt32(e.KeyChar);

                if (inputlx == Inputtype.Varchar)
                {
                    // When TextOpt.CalcBytesCount of Text is at or above MaxLength, only codes 2
                    // and 8 (backspace) still get through.
                    if (TextOpt.CalcBytesCount(this.Text) >= this.MaxLength && cLen != 2 && cLen != 8)
                    {
                        e.Handled = true;
                    }
                }
                else if (inputlx == Inputtype.Integer || inputlx == Inputtype.Datetime)
                {
                    // ASCII 42 to 57 spans '*' to '9', admitting digits and * + , - . / as well as
                    // codes 2, 8 and 13 (Enter).
                    if ((cLen < 42 || cLen > 57) && cLen != 2 && cLen != 8 && cLen != 13)
                        e.Handled = true;
                }
                else if (inputlx == Inputtype.Decimal)
                {
                    //特定区域性的小数分隔符(“.” 或 “,”)，支持ctrl+C
                    String ss = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;

                    // Like Integer, plus the current culture's decimal separator. The else branch
                    // then blocks a second separator when Text already contains one.
                    if (((cLen < 42 || cLen > 57) && (e.KeyChar.ToString() != ss) && cLen != 2
                        && cLen != 8) && cLen != 13)
                    {
                        e.Handled = true;
                    }
                    else
                    {
                        // 小数点只能输入一个
                        if (this.Text.IndexOf(ss) >= 0 && e.KeyChar.ToString() == ss)
                            e.Handled = true;
                    }
                }

                if (!e.Handled)
                {
                    // Rejected keys stop here, so KeyPress subscribers only see keys that passed
                    // the filter.
                    base.OnKeyPress(e);
                }
            }
        }

        #endregion
    }
}
