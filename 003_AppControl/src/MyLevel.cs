/*
 * Draws a vertical level meter into an off-screen bitmap and copies it to the screen on each
 * paint. The bar is three stacked segments, top, middle and bottom, in the height ratio 1:5:5,
 * each with an unlit and a lit color, and Value is mapped between MinValue and MaxValue to a lit
 * height measured up from the bottom. Every property setter invalidates the control, so OnPaint
 * rebuilds the whole picture from the current fields. The buffer bitmap is kept between paints and
 * rebuilt only when the control is resized.
 */
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Drawing2D;

namespace AppControl
{
    public class MyLevel : PictureBox
    {
        #region 状态变量
        /// <summary>
        /// With these defaults the range of 66 spans the bar's 11 height units at 6 per unit, so
        /// the segment boundaries fall at the values 0 and -30.
        /// </summary>
        private float _maxValue = 6;
        private float _minValue = -60;
        private float _value = -30;
        private uint _curState = 0;

        /// <summary>
        /// One pair per segment: h is the top, m the middle and b the bottom segment; Nor is the
        /// unlit fill and Value the lit fill.
        /// </summary>
        Color hNorColor = Color.FromArgb(250, 93, 60, 22);
        Color hValueColor = Color.FromArgb(250, 216, 151, 76);
        Color mNorColor = Color.FromArgb(250, 60, 82, 92);
        Color mValueColor = Color.FromArgb(250, 128, 187, 214);
        Color bNorColor = Color.FromArgb(250, 41, 72, 81);
        Color bValueColor = Color.FromArgb(250, 43, 132, 175);

        public enum State
        {
            Normal = 0,
            Limter = 1
        }

        /// <summary>
        /// Off-screen buffer and its Graphics, owned by OnPaint; they are created together and
        /// disposed together when the control size changes.
        /// </summary>
        Bitmap bmpBuff = null;
        Graphics grpBuff = null;
        #endregion

        #region 构造函数

        /// <summary>
        /// UserPaint with double buffering lets OnPaint draw every pixel itself; the default size
        /// is a narrow 20 by 250 strip.
        /// </summary>
        public MyLevel()
        {
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);

            this.UpdateStyles();

            this.Width = 20;
            this.Height = 250; 

            this.BackColor = Color.Transparent;
        }

        #endregion

        #region 属性定义

        [DefaultValue(State.Normal)]
        [Description("当前状态")]
        [Category("附加属性")]
        public uint CurState 
        {
            get
            {
                return _curState;
            }
            set 
            {
                _curState = value;
                this.Invalidate();
            }
        }

        [DefaultValue(6)]
        [Description("最高值")]
        [Category("附加属性")]
        public  float MaxValue
        {
            get
            {
                return _maxValue;
            }
            set
            {
                _maxValue = value;
                this.Invalidate();
            }
        }

        [DefaultValue(-60 )]
        [Description("最小值")]
        [Category("附加属性")]
        public  float MinValue
        {
            get
            {
                return _minValue;
            }
            set
            {
                _minValue = value;
                this.Invalidate();
            }
        }
        [DefaultValue(-10  )]
        [Description("当前值")]
        [Category("附加属性")]
        public float Value
        {
            get
            {
                return _value;
            }
            // No clamping is done: a value above MaxValue lights the whole bar and one below
            // MinValue leaves all of it unlit.
            set
            {
                _value = value;
                this.Invalidate();
            }
        }
        #endregion

        /// <summary>
        /// Fills the path built by GraphicsPathHelper.CreatePath with a horizontal gradient from
        /// black at the left edge toward c at the right edge.
        /// </summary>
        private void FillLevelPath(Graphics g, RectangleF rc, Color c , int radius , RoundStyle style  )
        {
            using (GraphicsPath gp = GraphicsPathHelper.CreatePath(rc, radius, style, false))
            {
                using (LinearGradientBrush lgb = new LinearGradientBrush(rc, Color.Black, c, LinearGradientMode.Horizontal))
                {
                    // The factors give the share of c at the left edge, center and right edge:
                    // 50%, 70% and 30%, so each strip is brightest in the middle and darkest at
                    // the right.
                    Blend bl = new Blend();
                    bl.Positions = new float[] { 0f, 0.5f, 1f };
                    bl.Factors = new float[] { 0.5f, 0.7f, 0.3f };
                    lgb.Blend = bl;
                    g.FillPath(lgb, gp);
                    lgb.Dispose();
                    gp.Dispose();
                }
            }
        }
        protected override void OnPaint(PaintEventArgs pe)
        {
            try
            {
                base.OnPaint(pe);

                Graphics g = pe.Graphics;

                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

                // The buffer is recreated only when its size no longer matches the control; its
                // Graphics is disposed first because it draws into that bitmap.
                if (bmpBuff != null)
                {
                    if (bmpBuff.Width != this.Width || bmpBuff.Height != this.Height)
                    {
                        grpBuff.Dispose();
                        bmpBuff.Dispose();
                        bmpBuff = null;
                    }
                }

                if (bmpBuff == null)
                {
                    bmpBuff = new Bitmap(this.Width, this.Height);
                    grpBuff = Graphics.FromImage(bmpBuff);
                }

                // The buffer is reused between paints, so the previous frame must be cleared
                // before drawing.
                grpBuff.Clear(Color.Transparent);

                // Two pixels come off the height so that the segments, offset 1 px down and
                // separated by 1 px gaps, still end inside the client area.
                RectangleF rcRoute = new RectangleF(ClientRectangle.X, ClientRectangle.Y, ClientRectangle.Width, ClientRectangle.Height - 2);
                // One height unit: the top segment is one unit tall, the middle and bottom five
                // each. For a 250 px control rcRoute is 248 px and perHight about 22.55, so rcPer1
                // spans about 1 to 23.5, rcPer2 24.5 to 136.3 and rcPer3 137.3 to 249.
                float perHight = rcRoute.Height / 11;


                RectangleF rcPer1 = new RectangleF(rcRoute.X + 1, rcRoute.Y + 1, rcRoute.Width - 2, perHight);
                RectangleF rcPer2 = new RectangleF(rcRoute.X + 1, rcPer1.Bottom + 1, rcRoute.Width - 2, perHight * 5 - 1);
                RectangleF rcPer3 = new RectangleF(rcRoute.X + 1, rcPer2.Bottom + 1, rcRoute.Width - 2, perHight * 5 - 1);
 

                // curHight is the lit height and animatHight the unlit height from the top. With
                // the default range and Value -10, curHight is 50/66 of 248, about 187.9, leaving
                // animatHight about 60.1, which lies in the middle segment.
                float curHight = (_value - _minValue) / (_maxValue - _minValue) * rcRoute.Height ;
                float animatHight = rcRoute.Height  - curHight ;


                // The branches pick the segment holding the unlit/lit boundary; here it is the top
                // one, so the middle and bottom segments are fully lit.
                if (animatHight <= perHight)
                {
                    // Starts at rcRoute.Y, and rcPerC2's extra 1 px makes its bottom meet
                    // rcPer1.Bottom; the 0.1 px checks skip empty or negative slivers, such as
                    // rcPerC1 when Value exceeds MaxValue.
                    RectangleF rcPerC1 = new RectangleF(rcRoute.X + 1, rcRoute.Y, rcRoute.Width - 2, animatHight);
                    if (animatHight > 0.1f)
                    {
                        FillLevelPath(grpBuff, rcPerC1, hNorColor , 1 , RoundStyle.None );
                    }
                    RectangleF rcPerC2 = new RectangleF(rcRoute.X + 1, rcPerC1.Bottom, rcRoute.Width - 2, perHight - animatHight   +1 );
                    if (rcPerC2.Height > 0.1f)
                    {
                        FillLevelPath(grpBuff, rcPerC2, hValueColor , 1 , RoundStyle.None );
                    }
                    FillLevelPath(grpBuff, rcPer2, mValueColor , 1 , RoundStyle.None );
                    FillLevelPath(grpBuff, rcPer3, bValueColor, 1, RoundStyle.None);
                }
                else if (animatHight <= perHight * 6)
                {
                    // Boundary in the middle segment: top unlit, bottom fully lit, middle split.
                    // For animatHight 60.1 the unlit part spans 24.5 to 61.1 and the lit part from
                    // there to 136.3, the bottom of rcPer2.
                    FillLevelPath(grpBuff, rcPer1, hNorColor, 1, RoundStyle.None);

                    RectangleF rcPerC2 = new RectangleF(rcRoute.X + 1, rcPer1.Bottom +1, rcRoute.Width - 2, animatHight - perHight - 1);
                    if (rcPerC2.Height > 0.1f)
                    {
                        FillLevelPath(grpBuff, rcPerC2, mNorColor , 1 , RoundStyle.None );
                    }
                    RectangleF rcPerC3 = new RectangleF(rcRoute.X + 1, rcPerC2.Bottom, rcRoute.Width - 2,perHight * 6 - animatHight   );
                    if (rcPerC3.Height > 0.1f)
                    {
                        FillLevelPath(grpBuff, rcPerC3 , mValueColor , 1 , RoundStyle.None );
                    }
                    FillLevelPath(grpBuff, rcPer3 , bValueColor , 1 , RoundStyle.None );
                }
                else if (animatHight <= rcRoute.Height)
                {
                    // Boundary in the bottom segment: top and middle unlit, bottom split so that
                    // rcPerC4 ends at rcRoute.Bottom + 1, the same place as rcPer3.
                    FillLevelPath(grpBuff, rcPer1, hNorColor, 1, RoundStyle.None);
                    FillLevelPath(grpBuff, rcPer2 , mNorColor , 1 , RoundStyle.None );

                    RectangleF rcPerC3 = new RectangleF(rcRoute.X + 1, rcPer2.Bottom + 1, rcRoute.Width - 2, animatHight - perHight * 6 - 1);
                    if (rcPerC3.Height > 0.1f)
                    {
                        FillLevelPath(grpBuff, rcPerC3 , bNorColor , 1 , RoundStyle.None );
                    }
                    RectangleF rcPerC4 = new RectangleF(rcRoute.X + 1, rcPerC3.Bottom, rcRoute.Width - 2, rcRoute.Height - animatHight  );
                    if (rcPerC4.Height > 0.1f)
                    {
                        FillLevelPath(grpBuff, rcPerC4 , bValueColor , 1 , RoundStyle.None );
                    }
                }
                else 
                {
                    // Reached when animatHight exceeds the bar height, that is Value below
                    // MinValue, or when it is NaN, since every comparison with NaN is false; all
                    // three segments are drawn unlit.
                    FillLevelPath(grpBuff, rcPer1, hNorColor, 1, RoundStyle.None);
                    FillLevelPath(grpBuff, rcPer2 , mNorColor , 1 , RoundStyle.None );
                    FillLevelPath(grpBuff, rcPer3 , bNorColor , 1 , RoundStyle.None );
                }
                // A faint black outline at alpha 80 is drawn around the whole client area over the
                // segments.
                using (GraphicsPath gb = GraphicsPathHelper.CreatePath(ClientRectangle, 1, RoundStyle.None, false))
                {
                    using (Pen p = new Pen(Color.FromArgb(80, Color.Black), 1))
                    {

                        grpBuff.DrawPath(p, gb);

                    }
                }

                // Only the finished buffer reaches the screen Graphics; an exception anywhere in
                // the frame is swallowed by the empty catch and the paint simply stops.
                g.DrawImage(bmpBuff, 0, 0);
            }
            catch
            {
            }
        }
    }
}
