/*
 * Paints a group box entirely by itself. It draws a rounded border whose top edge runs through the
 * vertical middle of the caption, and places the caption left, centred or right over a
 * background-coloured patch that hides the border line beneath it. Each appearance property stores
 * its value and calls Invalidate, and OnPaint reads those fields afresh on every repaint.
 */
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Drawing2D;

namespace AppControl 
{
    public enum RoundStyle
    {
        None = 0,
        TopLeft = 1,
        TopRight = 2,
        BottomLeft = 3,
        BottomRight = 4,
        All = 5
    }

    public class MyGroupBox : GroupBox
    {
        public MyGroupBox()
        {
            // UserPaint hands all drawing to OnPaint. With AllPaintingInWmPaint and
            // OptimizedDoubleBuffer, the control is drawn off-screen in one pass and then shown.
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            UpdateStyles();
        }

        private RoundStyle _roundStyle = RoundStyle.All;
        /// <summary>
        /// 圆角路径样式
        /// </summary>
        [DefaultValue(typeof(RoundStyle), "1"), Description("圆角路径样式"), Category("附加属性")]
        public RoundStyle RoundStyle
        {
            get { return _roundStyle; }
            set
            {
                // Assigning the value already held skips the repaint.
                if (_roundStyle != value)
                {
                    _roundStyle = value;
                    Invalidate();
                }
            }
        }

        private int _radius = 5;
        /// <summary>
        /// 圆弧半径
        /// </summary>
        [DefaultValue(5), Description("圆弧半径"), Category("附加属性")]
        public int Radius
        {
            get { return _radius; }
            set
            {
                if (_radius != value)
                {
                    // Values below 1 are stored as 1, so a radius of 0 or -3 becomes 1 and the
                    // arcs in OnPaint then have a diameter of 2.
                    _radius = value < 1 ? 1 : value;
                    Invalidate();
                }
            }
        }

        private Color _borderColor = Color.FromArgb(180, 180, 180);
        /// <summary>
        /// 边框颜色
        /// </summary>
        [DefaultValue(typeof(Color)), Description("边框颜色"), Category("附加属性")]
        public Color BorderColor
        {
            set { _borderColor = value; Invalidate(); }
            get { return _borderColor; }
        }

        private Color _textColor = Color.Blue;
        /// <summary>
        /// 文本颜色
        /// </summary>
        [DefaultValue(typeof(Color)), Description("文本颜色"), Category("附加属性")]
        public Color TextColor
        {
            set { _textColor = value; Invalidate(); }
            get { return _textColor; }
        }

        private float _borderWith = 1;
        /// <summary>
        /// 边框线条大小
        /// </summary>
        [DefaultValue(1f), Description("边框线条大小"), Category("附加属性")]
        public float BorderWith
        {
            set { _borderWith = value; Invalidate(); }
            get { return _borderWith; }
        }

        private HorizontalAlignment _textAlign = HorizontalAlignment.Left;
        /// <summary>
        /// 文本对齐方式
        /// </summary>
        [DefaultValue(typeof(HorizontalAlignment)), Description("文本对齐方式"), Category("附加属性")]
        public HorizontalAlignment TextAlign
        {
            set { _textAlign = value; Invalidate(); }
            get { return _textAlign; }
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(this.BackColor);
            g.SmoothingMode = SmoothingMode.HighQuality;
            // The caption is measured twice with the same font. h places the top border line at h
            // / 2 and also sets the caption box height.
            float w = g.MeasureString(this.Text, this.Font).Width;
            float h = g.MeasureString(this.Text, this.Font).Height;

            Pen p = new Pen(_borderColor,_borderWith);
            Rectangle rect = this.ClientRectangle;
            GraphicsPath path = new GraphicsPath();
            // The arcs run clockwise from the top-left corner, each with a diameter of 2 *
            // _radius. GraphicsPath joins consecutive arcs with straight lines, which form the
            // top, right and bottom sides, and CloseFigure adds the left side. The -1 keeps the
            // right and bottom arcs inside the client area.
            path.AddArc(0, h / 2, _radius * 2, _radius * 2, 180, 90);
            path.AddArc(rect.Width - _radius * 2-1, h / 2, _radius * 2, _radius * 2, 270, 90);
            path.AddArc(rect.Width - _radius * 2-1, rect.Height- _radius * 2 - 1, _radius * 2, _radius * 2, 0, 90);
            path.AddArc(0, rect.Height- _radius * 2 - 1, _radius * 2, _radius * 2, 90, 90);
            path.CloseFigure();
            g.DrawPath(p, path);

            StringFormat format = new StringFormat(StringFormatFlags.FitBlackBox);
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Center;
            RectangleF textRect = new RectangleF();
            // Example for a 200-pixel-wide box and 50-pixel-wide text: Left gives x 20, Center
            // gives (200 - 50) / 2 = 75, and Right gives 200 - 20 - 50 = 130. The top is 1 in
            // every case.
            if (_textAlign == HorizontalAlignment.Left)
            {
                textRect = new RectangleF(20, 1, w, h);
            }
            else if (_textAlign == HorizontalAlignment.Center)
            {
                textRect = new RectangleF((rect.Width- w)/2, 1, w, h);
            }
            else
            {
                textRect = new RectangleF(rect.Width-20-w, 1, w, h);
            }

            //先用背景色填充文本区域，遮住穿过该区域的边框线  
            SolidBrush brush1 = new SolidBrush(this.BackColor);
            // The fill has to come after DrawPath and before DrawString, so the patch covers the
            // border line but not the caption.
            g.FillRectangle(brush1, textRect);
            //在文本区域内绘制标题  
            g.DrawString(this.Text,this.Font,new SolidBrush(_textColor),textRect,format);

            format.Dispose();
        }

    }
}
