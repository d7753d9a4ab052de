/*
 * A vertical level meter: it paints a green bar whose height follows Value within the range from
 * MinValue to MaxValue. The area is split into StepCount cells with black grid lines. The top two
 * cells are filled with MaxValueColorBg and the next two with WarningColorBg. When CurState equals
 * Limter, the top two cells are painted red over everything else. Every property setter calls
 * Invalidate, and OnPaint recomputes the whole picture from the current fields each time.
 */
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace AppControl
{
    /// <summary>
    /// 声纹波段数据图类
    /// </summary>
    public class MyOutputLevel : PictureBox
    {
        /// <summary>
        /// 电平状态
        /// </summary>
        public enum State
        {
            /// <summary>
            /// 正常状态
            /// </summary>
            Normal = 0,

            /// <summary>
            /// 报警状态
            /// </summary>
            Limter = 1
        }

        public MyOutputLevel()
        {
            // UserPaint, optimized double buffering and AllPaintingInWmPaint make OnPaint draw the
            // whole meter off-screen, so frequent Value updates repaint without flicker.
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);

            this.UpdateStyles();
            // Default size is 20x250, so each of the 12 default cells is about 20.83 px tall.
            this.Width = 20;
            this.Height = 250;
            this.BackColor = Color.FromArgb(110, 110, 110);
            this.BorderStyle = BorderStyle.FixedSingle;
        }

        /// <summary>
        /// OnPaint uses |MaxValue| + |MinValue| as the span. This equals MaxValue - MinValue only
        /// when MinValue is at or below 0 and MaxValue is at or above 0.
        /// </summary>
        private float _maxValue = 0;
        /// <summary>
        /// 最高值（极限值）
        /// </summary>
        [DefaultValue(0)]
        [Description("最高值")]
        [Category("附加属性")]
        public float MaxValue
        {
            get { return this._maxValue; }
            set
            {
                this._maxValue = value;
                this.Invalidate();
            }
        }

        private float _minValue = -80;
        /// <summary>
        /// 最低值
        /// </summary>
        [DefaultValue(-80)]
        [Description("最小值")]
        [Category("附加属性")]
        public float MinValue
        {
            get { return this._minValue; }
            set
            {
                this._minValue = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Values below MinValue draw no bar at all.
        /// </summary>
        private float _curValue = -30;
        /// <summary>
        /// 现在的值
        /// </summary>
        [DefaultValue(-10)]
        [Description("当前值")]
        [Category("附加属性")]
        public float Value
        {
            get { return this._curValue; }
            set
            {
                this._curValue = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// OnPaint only tests this for equality with (uint)State.Limter, i.e. 1; any other number
        /// paints as normal.
        /// </summary>
        private uint _curState = 0;
        /// <summary>
        /// 现在的状态
        /// </summary>
        [DefaultValue(typeof(State))]
        [Description("当前状态")]
        [Category("附加属性")]
        public uint CurState
        {
            get { return this._curState; }
            set
            {
                this._curState = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Cell height is Height / StepCount. The band and threshold arithmetic in OnPaint assumes
        /// at least four cells.
        /// </summary>
        private int _stepCount = 12;
        /// <summary>
        /// 几等分
        /// </summary>
        [DefaultValue(12)]
        [Description("指示控件显示多少个格子")]
        [Category("附加属性")]
        public int StepCount
        {
            get { return this._stepCount; }
            set
            {
                this._stepCount = value;
                this.Invalidate();
            }
        }
        /// <summary>
        /// 警戒线颜色
        /// </summary>
        public Color WarningColor
        {
            get;
            set;
        }
        /// <summary>
        /// 警戒线背景颜色(有值的部分)
        /// </summary>
        public Color WarningColorBg
        {
            // An unset auto-property is Color.Empty, whose alpha is 0, so this band then fills
            // transparently.
            get;
            set;
        }
        /// <summary>
        /// 警戒线颜色
        /// </summary>
        public Color MaxValueColor
        {
            get;
            set;
        }
        /// <summary>
        /// 警戒线颜色背景(有值的部分)
        /// </summary>
        public Color MaxValueColorBg
        {
            get;
            set;
        }

        private Color _warningColor = Color.FromArgb(110, 110, 110);
        private Color _warningColorBg = Color.FromArgb(110, 110, 110);
        private Color _maxValueColor = Color.FromArgb(110, 110, 110);
        private Color _maxValueColorBg = Color.FromArgb(110, 110, 110);

        #region Method

        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);

            Graphics g = pe.Graphics;

            // With the defaults (max 0, min -80, Height 250, 12 cells, Value -30): gap = 80, step
            // ≈ 20.83, f = 0.32 units per pixel and resH = 50 / 0.32 = 156.25 px.
            float gap = System.Math.Abs(this._maxValue) + System.Math.Abs(this._minValue);
            float h = (float)this.Height;
            float step = h / this._stepCount;
            // 每一个像素代表的量
            float f = gap / h;
            // 求出实际的数值
            float resH = (System.Math.Abs(this._minValue - this._curValue)) / f;

            // Bars covering more than four cells gain one extra step plus 3 px, and bars covering
            // more than eight gain three steps plus 3 px; smaller bars gain one step. For example,
            // 156.25 / 20.83 = 7.5, so resH becomes 156.25 + 20.83 + 3 ≈ 180.08.
            if ((resH / step > 4) && (resH / step <= 8))
            {
                resH = resH + 1 * (step) + 3;
            }
            else if (resH / step > 8)
            {
                resH = resH + 3 * (step) + 3;
            }
            else if (resH / step <= 4)
            {
                resH = resH + 1 * (step);
            }

            // 警戒线背景最高（400 + 400 - 电平值） 85
            RectangleF mr = new RectangleF(0, 0, this.Width, 2 * step);
            // The top two cells are painted first, so the bar drawn later overlaps them.
            SolidBrush b1 = new SolidBrush(MaxValueColorBg);
            g.FillRectangle(b1, mr);
            b1.Dispose();

            // 警戒线背景低（400 + 200 - 电平值）
            RectangleF wr = new RectangleF(0, 2 * step, this.Width, 2 * step);
            SolidBrush b2 = new SolidBrush(WarningColorBg);
            g.FillRectangle(b2, wr);
            b2.Dispose();


            // The bar is drawn only when Value is at least MinValue.
            if (this._curValue >= this._minValue)
            {
                // The threshold is the lower StepCount-4 cells, 166.67 px with the defaults. The
                // example's 180.08 exceeds it, so this branch runs.
                if (resH > step * (this._stepCount - 4))
                {
                    // This fills every cell below the top four. With the defaults it starts at y =
                    // 250 - 166.67 = 83.33.
                    RectangleF r = new RectangleF(0, this.Height - step * (this._stepCount - 4), this.Width, step * (this._stepCount - 4));
                    SolidBrush b = new SolidBrush(Color.FromArgb(65, 222, 48));
                    g.FillRectangle(b, r);

                    //高于警戒线
                    r = new RectangleF(0, step * 4 - (resH - step * (this._stepCount - 4)), this.Width, resH - step * (this._stepCount - 4));
                    // The excess over the lower cells is drawn directly above them, reaching into
                    // the warning band. In the example, 13.41 px tall from y ≈ 69.92.
                    SolidBrush b3 = new SolidBrush(Color.FromArgb(65, 222, 48));
                    g.FillRectangle(b3, r);

                    // Height is resH minus the lower StepCount-2 cells, which is positive only
                    // when the bar passes into the top two cells. In the example it is 180.08 -
                    // 208.33, below zero.
                    r = new RectangleF(0, step * 2 - (resH - step * (this._stepCount - 2)), this.Width, resH - step * (this._stepCount - 2));
                    SolidBrush b4 = new SolidBrush(Color.FromArgb(65, 222, 48));
                    g.FillRectangle(b4, r);

                    b.Dispose();
                    b3.Dispose();
                }
                else
                {
                    // A bar that stays within the lower cells grows up from the bottom edge; for
                    // example, resH 100 fills y 150 to 250.
                    RectangleF r = new RectangleF(0, this.Height - resH, this.Width, resH);
                    SolidBrush b = new SolidBrush(Color.FromArgb(65, 222, 48));
                    g.FillRectangle(b, r);
                    b.Dispose();
                }
            }


            // Drawn after the bar, so in the limiter state the top two cells are red whatever the
            // value.
            if (this._curState == ((uint)State.Limter))
            {
                SolidBrush b0 = new SolidBrush(Color.Red);
                RectangleF r0 = new RectangleF(0, 0, this.Width, 2 * step);
                g.FillRectangle(b0, r0);
                b0.Dispose();
            }

            using (Pen gridPen = new Pen(Color.Black, 1.5f))
            {
                // Draws StepCount-1 lines at each cell boundary and none at the top or bottom
                // edge.
                for (int i = 1; i < this._stepCount; i++)
                {
                    g.DrawLine(gridPen, 0, i * step, this.Width, i * step);
                }
            }
        }

        #endregion
    }
}
