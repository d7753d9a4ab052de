/*
 * Borderless form that paints its own caption bar and its side and bottom borders in
 * ControlMess.AppColor, and moves itself when dragged by the caption. BorderWidth and
 * CaptionHeight drive both the painting and the Padding, so docked child controls stay inside the
 * painted frame; each setter recomputes Padding and repaints. Dragging runs in three steps: a left
 * press inside the caption records the grab point, each later move shifts the form by the
 * pointer's offset from it, and a release ends the drag.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AppControl
{
    /// <summary>
    /// 无系统边框的窗体：以主题色画边框和标题栏，按住标题栏可拖动
    /// </summary>
    public class Win8Form : Form
    {
        private int _borderWidth = 4;
        private int _captionHeight = 30;
        private Point _mouseOffset;
        private bool _moving = false;

        public Win8Form()
        {
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint
                | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            this.FormBorderStyle = FormBorderStyle.None;
            this.UpdatePadding();
        }

        /// <summary>
        /// 边框宽度
        /// </summary>
        [DefaultValue(4), Description("边框宽度"), Category("附加属性")]
        public int BorderWidth
        {
            get { return _borderWidth; }
            set
            {
                _borderWidth = value;
                UpdatePadding();
                this.Invalidate();
            }
        }

        /// <summary>
        /// 标题栏高度
        /// </summary>
        [DefaultValue(30), Description("标题栏高度"), Category("附加属性")]
        public int CaptionHeight
        {
            get { return _captionHeight; }
            set
            {
                _captionHeight = value;
                UpdatePadding();
                this.Invalidate();
            }
        }

        private Rectangle CaptionRect
        {
            get { return new Rectangle(0, 0, this.ClientSize.Width, _captionHeight); }
        }

        private void UpdatePadding()
        {
            // Top padding equals the caption height; the defaults give Padding(4, 30, 4, 4), which
            // keeps docked controls off the caption and the borders.
            this.Padding = new Padding(_borderWidth, _captionHeight, _borderWidth, _borderWidth);
        }

        protected override void OnTextChanged(System.EventArgs e)
        {
            base.OnTextChanged(e);
            // Only the caption area is repainted, because the title text is drawn nowhere else.
            this.Invalidate(CaptionRect);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            Color color = ControlMess.AppColor;
            Rectangle client = this.ClientRectangle;
            using (SolidBrush brush = new SolidBrush(color))
            {
                g.FillRectangle(brush, CaptionRect);
                // The side strips start below the caption and run to the bottom edge; the bottom
                // strip overlaps their ends, which does not show because all strips share one
                // colour.
                g.FillRectangle(brush, 0, _captionHeight, _borderWidth, client.Height - _captionHeight);
                g.FillRectangle(brush, client.Width - _borderWidth, _captionHeight, _borderWidth, client.Height - _captionHeight);
                g.FillRectangle(brush, 0, client.Height - _borderWidth, client.Width, _borderWidth);
            }
            Rectangle textRect = new Rectangle(_borderWidth, 0, client.Width - _borderWidth * 2, _captionHeight);
            TextRenderer.DrawText(g, this.Text, this.Font, textRect, Color.White,
                TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Left && CaptionRect.Contains(e.Location))
            {
                _moving = true;
                _mouseOffset = e.Location;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (_moving)
            {
                // e is relative to the form, which moves with the pointer, so its offset from the
                // grab point is the distance still to move; a grab at (50,10) and the pointer at
                // (55,12) move the form by (5,2).
                this.Location = new Point(this.Left + e.X - _mouseOffset.X, this.Top + e.Y - _mouseOffset.Y);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // A release of any button ends the drag, not only the left one.
            _moving = false;
        }
    }
}
