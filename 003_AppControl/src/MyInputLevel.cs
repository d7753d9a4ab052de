/*
 * Draws a vertical level meter. The value's position between MinValue and MaxValue becomes the
 * height of a green bar rising from the bottom, the top two cells are painted olive, and any part
 * of the bar that reaches them turns yellow. Horizontal lines split the height into StepCount
 * cells. The setters only store the value and call Invalidate, so all layout is recomputed in
 * OnPaint.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace AppControl
{
	/// <summary>
	/// 电平指示控件
	/// </summary>
    public class MyInputLevel : PictureBox
    {
        public MyInputLevel()
        {
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            UpdateStyles();
            this.Width = 20;
            this.Height = 250;
            this.BackColor = Color.FromArgb(0, 127, 0);
            this.BorderStyle = BorderStyle.FixedSingle;
        }
        private float _maxValue = 0f; //最高值
        /// <summary>
        /// 最高值
        /// </summary>
        [DefaultValue(0), Description("最高值"), Category("附加属性")]
        public float MaxValue
        {
            get { return _maxValue; }
            set { _maxValue = value; this.Invalidate(); }
        }
        private float _minValue = -80f;//最小值
        /// <summary>
        /// 最小值
        /// </summary>
        [DefaultValue(-80), Description("最小值"), Category("附加属性")]
        public float MinValue
        {
            get { return _minValue; }
            set { _minValue = value; this.Invalidate(); }
        }

        private float _curValue = -30f;//当前值
        /// <summary>
        /// 当前值
        /// </summary>
        [DefaultValue(-10), Description("当前值"), Category("附加属性")]
        public float Value
        {
            get { return _curValue; }
            set { _curValue = value; this.Invalidate(); }
        }

        private int _stepCount = 12;
        /// <summary>
        /// 指示控件显示多少个格子
        /// </summary>
        [DefaultValue(12), Description("指示控件显示多少个格子"), Category("附加属性")]
        public int StepCount
        {
            get { return _stepCount; }
            set { _stepCount = value; this.Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
            Graphics g = pe.Graphics;
            // The range is |max| + |min|, which equals max - min when max >= 0 >= min. With the
            // defaults of 0 and -80 it is 80.
            float p1 = Math.Abs(_maxValue) + Math.Abs(_minValue);//总的分贝范围
            float p2 = this.Height;//控件总高度
            float p3 = p2 / _stepCount;//一个格子的高度
            // Worked example with the defaults: a height of 250 and 12 cells give p3 = 20.83
            // pixels, and p4 = 80 / 250 = 0.32 units per pixel. A value of -30 then gives p5 = 50
            // / 0.32 = 156.25 pixels of bar.
            float p4 = p1 / p2;
            float p5 = Math.Abs(_minValue - _curValue) / p4;
            // A value above the top is capped at the full height, so the bar never runs past the
            // control.
            if (p5 > p3 * _stepCount)
            {
                p5 = p3 * _stepCount;
            }
            //画顶部区域
            RectangleF r2 = new RectangleF(0, 0, this.Width, p3 * 2);
            SolidBrush b2 = new SolidBrush(Color.FromArgb(127, 127, 0));
            g.FillRectangle(b2, r2);
            b2.Dispose();
            // A value below MinValue draws neither the green bar nor the yellow part, which leaves
            // only the background and the olive top.
            if (_curValue >= _minValue)
            {
                SolidBrush b1 = new SolidBrush(Color.FromArgb(65, 222, 48));
                RectangleF r1 = new RectangleF(0, this.Height - p5, this.Width, p5);
                g.FillRectangle(b1, r1);
                b1.Dispose();

            }
            // Yellow appears only once the bar passes the lower edge of the top two cells, 10 *
            // 20.83 = 208.3 pixels with the defaults. A value of -5 gives p5 = 234.4 and p6 =
            // 26.0, so yellow fills from y 15.6 down to 41.7, the olive zone's lower edge.
            if (p5 > (_stepCount - 2) * p3)
            {
                if (_curValue >= _minValue)
                {
                    float p6 = p5 - (_stepCount - 2) * p3;
                    RectangleF r = new RectangleF(0, 2*p3 - p6, this.Width, p6);
                    SolidBrush b = new SolidBrush(Color.Yellow);
                    g.FillRectangle(b, r);
                    b.Dispose();
                }
            }
            //画刻度线
            using (Pen gridPen = new Pen(Color.Black, 1.5f))
            {
                // Lines fall on each inner cell boundary, from n = 1 to StepCount - 1, so 12 cells
                // give 11 lines and none on the outer edges.
                for (int n = 1; n < _stepCount; n++)
                {
                    g.DrawLine(gridPen, 0, n * p3, this.Width, n * p3);
                }
            }
        }
    }
}
