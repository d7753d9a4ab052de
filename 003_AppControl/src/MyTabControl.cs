/*
 * A TabControl drawn entirely in OnPaint. A sliced skin image forms the tab strip, the page area
 * is filled and outlined, and each tab gets an optional state image plus its text. On the selected
 * tab, if its page has a ContextMenuStrip, an arrow button appears at the tab's right edge. A left
 * click inside the button's last painted rectangle sets _isFocus, the repaint that follows shows
 * the menu under the button, and the menu's Closed event clears _isFocus. Mouse moves and leaves
 * force repaints, because hover images depend on the cursor position read during painting.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;
using AppResource;

namespace AppControl
{
    [ToolboxBitmap(typeof(TabControl))]
    public class MyTabControl : TabControl
    {
        /// <summary>
        /// Loaded per instance from the style set named by ControlMess.AppStyle, then stretched
        /// across the tab strip by DrawBackground.
        /// </summary>
        private Image _titleBackground =
                    AssemblyHelper.GetImage(ControlMess.AppStyle + ".TabControl.main_tab_bkg.png");

        private Color _baseColor = Color.White;
        private Color _backColor = Color.Transparent;
        private Color _borderColor = Color.White;
        private Color _pageColor = Color.White;
        /// <summary>
        /// Set by a left click on the arrow button and cleared only when the menu closes. While it
        /// is true, each paint of the selected tab calls Show on that menu.
        /// </summary>
        private bool _isFocus = false;
        /// <summary>
        /// The arrow button's area is rebuilt during painting while the cursor is over the selected
        /// tab, and OnMouseDown tests clicks against the last value. It stays Empty until the first
        /// such hover, so no click can match before then.
        /// </summary>
        private Rectangle _btnArrowRect = Rectangle.Empty;

        public MyTabControl()
        {
            this.SetStyle(ControlStyles.UserPaint
                        | ControlStyles.ResizeRedraw
                        | ControlStyles.SupportsTransparentBackColor
                        | ControlStyles.AllPaintingInWmPaint
                        | ControlStyles.DoubleBuffer
                        | ControlStyles.OptimizedDoubleBuffer, true);
            // Every tab is 80x32. ItemSize.Height also sets the strip height and the top of the
            // page area in the drawing code.
            this.SizeMode = TabSizeMode.Fixed;
            this.ItemSize = new System.Drawing.Size(80, 32);
            this.UpdateStyles();
        }

        [DefaultValue(typeof(Color), "102, 180, 228")]
        [Category("自定义属性")]
        public Color BaseColor
        {
            get { return _baseColor; }
            set
            {
                _baseColor = value;
                this.Invalidate(true);
            }
        }

        [DefaultValue(typeof(Color), "234, 247, 254")]
        [Category("自定义属性")]
        public override Color BackColor
        {
            // The value lives only in _backColor and base.BackColor is never set; DrawBackground
            // is what shows it.
            get { return _backColor; }
            set
            {
                _backColor = value;
                this.Invalidate(true);
            }
        }

        [DefaultValue(typeof(Color), "102, 180, 228")]
        [Category("自定义属性")]
        public Color BorderColor
        {
            get { return _borderColor; }
            set
            {
                _borderColor = value;
                this.Invalidate(true);
            }
        }

        /// <summary>
        /// 所有TabPage的背景颜色
        /// </summary>
        [Description("所有TabPage的背景颜色")]
        [Category("自定义属性")]
        public Color PageColor
        {
            get { return this._pageColor; }
            set
            {
                this._pageColor = value;

                // Only pages present now are recolored; a page added later keeps its own BackColor
                // until PageColor is set again.
                if (this.TabPages.Count > 0)
                {
                    for (int i = 0; i < TabPages.Count; i++)
                    {
                        this.TabPages[i].BackColor = _pageColor;
                    }
                }

                this.Invalidate(true);
            }
        }

        #region OverrideMethod

        protected override void OnPaint(PaintEventArgs e)
        {
            // base.OnPaint runs first, so anything Paint handlers draw is then covered by the full
            // background fill below.
            base.OnPaint(e);

            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.InterpolationMode = InterpolationMode.HighQualityBilinear;
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;

            DrawBackground(g);
            DrawTabPages(g);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Hover images depend on the cursor position read inside DrawTabPages, so every move
            // triggers a repaint; this is skipped in the designer.
            if (!this.DesignMode) this.Invalidate();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            if (!this.DesignMode) this.Invalidate();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (!this.DesignMode)
            {
                // Only a left click inside the last arrow rectangle arms the menu, and only that
                // rectangle is repainted.
                if (e.Button == MouseButtons.Left && _btnArrowRect.Contains(e.Location))
                {
                    _isFocus = true;
                    this.Invalidate(_btnArrowRect);
                }
            }
        }

        protected override void WndProc(ref Message m)
        {
            // 0x007B is WM_CONTEXTMENU. Dropping it means base handling never runs for right
            // clicks or the menu key; page menus open only through the arrow button.
            if (m.Msg != 0x007B) base.WndProc(ref m);
        }

        #endregion

        private void DrawBackground(Graphics g)
        {
            int clientWidth = this.ClientRectangle.Width;
            int clientHeight = this.ClientRectangle.Height - this.DisplayRectangle.Height;
            // A disabled control paints SystemColors.Control instead of BackColor.
            Color color = this.Enabled ? _backColor : SystemColors.Control;
            using (SolidBrush brush = new SolidBrush(color))
            {
                g.FillRectangle(brush, this.ClientRectangle);
            }

            // The strip is inset 2 px and is one tab tall; for example, a 300 px wide control gets
            // a 298x32 strip at (2,2).
            Rectangle rect = new Rectangle(2, 2, this.Width - 2, this.ItemSize.Height);
            DrawImage(g, _titleBackground, rect);
        }

        private void DrawImage(Graphics g, Image image, Rectangle rect)
        {
            // The image is drawn as three slices: 5 px end caps copied unscaled and a stretched
            // middle. For a 100 px image in a 298 px rect, source x 5 to 95 fills 288 px. Both the
            // image and the rect need to be at least 10 px wide.
            g.DrawImage(image,
                new Rectangle(rect.X, rect.Y, 5, rect.Height),
                0, 0, 5, image.Height, GraphicsUnit.Pixel);

            g.DrawImage(image,
                new Rectangle(rect.X + 5, rect.Y, rect.Width - 10, rect.Height),
                5, 0, image.Width - 10, image.Height, GraphicsUnit.Pixel);

            g.DrawImage(image,
                new Rectangle(rect.X + rect.Width - 5, rect.Y, 5, rect.Height),
                image.Width - 5, 0, 5, image.Height, GraphicsUnit.Pixel);
        }

        /// <summary>
        /// 画TabPage的页面
        /// </summary>
        private void DrawTabPages(Graphics g)
        {
            using (SolidBrush brush = new SolidBrush(_pageColor))
            {
                int x = 2;
                // The page area begins below the tab row and fills the rest of the control, with a
                // one-pixel border in BorderColor.
                int y = this.ItemSize.Height;
                int width = this.Width - 2;
                int height = this.Height - this.ItemSize.Height;

                g.FillRectangle(brush, x, y, width, height);
                g.DrawRectangle(new Pen(_borderColor), x, y, width - 1, height - 1);
            }

            Rectangle tabRect = Rectangle.Empty;
            // The cursor is converted to client coordinates once per paint for all hover tests.
            Point pt = this.PointToClient(Control.MousePosition);
            for (int i = 0; i < this.TabCount; i++)
            {
                TabPage page = this.TabPages[i];
                tabRect = this.GetTabRect(i);

                Color fontColor = Color.Yellow;
                Image imgState = null;
                Image imgArrow = null;
                if (this.SelectedIndex == i)
                {
                    imgState = AssemblyHelper.GetImage(ControlMess.AppStyle + ".TabControl.main_tab_check.png");
                    // In screen coordinates, the menu opens 5 px below the arrow rectangle from
                    // the previous paint.
                    Point pt1 = this.PointToScreen(new Point(_btnArrowRect.Left,
                                        _btnArrowRect.Top + _btnArrowRect.Height + 5));

                    ContextMenuStrip contextMenuStrip = this.TabPages[i].ContextMenuStrip;
                    if (contextMenuStrip != null)
                    {
                        // This runs on every paint; removing the handler first keeps exactly one
                        // Closed subscription instead of one more per repaint.
                        contextMenuStrip.Closed -= new ToolStripDropDownClosedEventHandler(contextMenuStrip_Closed);
                        contextMenuStrip.Closed += new ToolStripDropDownClosedEventHandler(contextMenuStrip_Closed);

                        // A menu that would come within 20 px of its screen's right edge
                        // is pulled left to leave 50 px.
                        Rectangle workArea = Screen.FromPoint(pt1).WorkingArea;
                        if (pt1.X + contextMenuStrip.Width > workArea.Right - 20)
                        {
                            pt1.X = workArea.Right - contextMenuStrip.Width - 50;
                        }

                        // While hovering the selected tab, the pressed or highlighted arrow is
                        // chosen and the button is placed flush with the tab's right edge at the
                        // image's own size.
                        if (tabRect.Contains(pt))
                        {
                            if (_isFocus)
                            {
                                imgArrow = AssemblyHelper.GetImage(ControlMess.AppStyle + ".TabControl.main_tabbtn_down.png");
                                contextMenuStrip.Show(pt1);
                            }
                            else
                            {
                                imgArrow = AssemblyHelper.GetImage(ControlMess.AppStyle + ".TabControl.main_tabbtn_highlight.png");
                            }
                            _btnArrowRect = new Rectangle(tabRect.X + tabRect.Width - imgArrow.Width,
                                                    tabRect.Y, imgArrow.Width, imgArrow.Height);
                        }
                        else if (_isFocus)
                        {
                            // The cursor has left the tab but the menu is still armed: the pressed
                            // arrow stays and Show is called again, while _btnArrowRect keeps its
                            // last value.
                            imgArrow = AssemblyHelper.GetImage(ControlMess.AppStyle + ".TabControl.main_tabbtn_down.png");
                            contextMenuStrip.Show(pt1);
                        }
                    }
                }
                else
                {
                    // Unselected tabs get an image only while hovered; otherwise only their text
                    // is drawn.
                    if (tabRect.Contains(pt))
                    {
                        imgState = AssemblyHelper.GetImage(ControlMess.AppStyle + ".TabControl.main_tab_highlight.png");
                    }
                }

                if (imgState != null)
                {
                    if (this.SelectedIndex == i)
                    {
                        // The selected tab's image is widened by 1 px on each side, or by 2 px
                        // when it is the last tab.
                        if (this.SelectedIndex == (this.TabCount - 1)) tabRect.Inflate(2, 0);
                        else tabRect.Inflate(1, 0);
                    }

                    DrawImage(g, imgState, tabRect);

                    if (imgArrow != null)
                    {
                        // Only reached when a state image exists, which for the selected tab is
                        // always.
                        g.DrawImage(imgArrow, _btnArrowRect);
                    }
                }

                // Text uses each page's own Font and ForeColor inside the possibly widened
                // tabRect.
                TextRenderer.DrawText(g, page.Text, page.Font, tabRect, page.ForeColor);
            }
        }

        private void contextMenuStrip_Closed(object sender, ToolStripDropDownClosedEventArgs e)
        {
            // Clearing the flag stops the repaints from re-showing the menu, and repainting the
            // button swaps the pressed image back.
            _isFocus = false;
            this.Invalidate(_btnArrowRect);
        }
    }
}
