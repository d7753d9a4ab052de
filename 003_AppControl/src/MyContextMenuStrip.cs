/*
 * Draws a context menu in theme colors. The strip installs a private ToolStripProfessionalRenderer
 * subclass that reads the strip's color and rounding properties on every paint, and each setter
 * calls Invalidate so a change repaints. Highlighted items get a rounded, optionally
 * vertical-gradient fill through RenderHelper. The image margin is filled flat, separators are
 * single lines, and the outer border is a rounded path from GraphicsPathHelper.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace AppControl
{
    /// <summary>
    /// 按主题色绘制的右键菜单
    /// </summary>
    public class MyContextMenuStrip : ContextMenuStrip
    {
        private RoundStyle _radiusStyle = RoundStyle.All;
        private RoundStyle _itemRadiusStyle = RoundStyle.All;
        private bool _itemAnamorphosis = true;
        /// <summary>
        /// Hover, splitter and border share one default color; pressed and title use the
        /// ControlMess theme default.
        /// </summary>
        private Color _itemHover = Color.FromArgb(93, 173, 220);
        private Color _itemPressed = Color.FromArgb(128, 208, 255);
        private Color _titleColor = Color.FromArgb(128, 208, 255);
        private Color _itemSplitter = Color.FromArgb(93, 173, 220);
        private Color _itemBorder = Color.FromArgb(93, 173, 220);

        public MyContextMenuStrip()
        {
            // The renderer keeps a reference to this strip, so property changes apply on the next
            // paint without replacing the renderer.
            this.Renderer = new MenuRenderer(this);
        }

        /// <summary>
        /// 菜单边框圆角样式
        /// </summary>
        [Description("菜单边框圆角样式"), Category("附加属性")]
        public RoundStyle RadiusStyle
        {
            get { return _radiusStyle; }
            set { _radiusStyle = value; this.Invalidate(); }
        }

        /// <summary>
        /// 菜单项圆角样式
        /// </summary>
        [Description("菜单项圆角样式"), Category("附加属性")]
        public RoundStyle ItemRadiusStyle
        {
            get { return _itemRadiusStyle; }
            set { _itemRadiusStyle = value; this.Invalidate(); }
        }

        /// <summary>
        /// 菜单项高亮是否用渐变（变形）效果；false 为纯色
        /// </summary>
        [Description("菜单项高亮是否渐变"), Category("附加属性")]
        public bool ItemAnamorphosis
        {
            get { return _itemAnamorphosis; }
            set { _itemAnamorphosis = value; this.Invalidate(); }
        }

        /// <summary>
        /// 菜单项悬浮颜色
        /// </summary>
        [Description("菜单项悬浮颜色"), Category("附加属性")]
        public Color ItemHover
        {
            get { return _itemHover; }
            set { _itemHover = value; this.Invalidate(); }
        }

        /// <summary>
        /// 菜单项按下颜色
        /// </summary>
        [Description("菜单项按下颜色"), Category("附加属性")]
        public Color ItemPressed
        {
            get { return _itemPressed; }
            set { _itemPressed = value; this.Invalidate(); }
        }

        /// <summary>
        /// 左侧图标栏颜色
        /// </summary>
        [Description("左侧图标栏颜色"), Category("附加属性")]
        public Color TitleColor
        {
            get { return _titleColor; }
            set { _titleColor = value; this.Invalidate(); }
        }

        /// <summary>
        /// 分隔线颜色
        /// </summary>
        [Description("分隔线颜色"), Category("附加属性")]
        public Color ItemSplitter
        {
            get { return _itemSplitter; }
            set { _itemSplitter = value; this.Invalidate(); }
        }

        /// <summary>
        /// 菜单项及菜单边框颜色
        /// </summary>
        [Description("菜单项边框颜色"), Category("附加属性")]
        public Color ItemBorder
        {
            get { return _itemBorder; }
            set { _itemBorder = value; this.Invalidate(); }
        }

        /// <summary>
        /// Overrides only item background, image margin, separator and border drawing; all other
        /// parts use the professional renderer's defaults.
        /// </summary>
        private class MenuRenderer : ToolStripProfessionalRenderer
        {
            private readonly MyContextMenuStrip _owner;

            public MenuRenderer(MyContextMenuStrip owner)
            {
                _owner = owner;
            }

            protected override void OnRenderMenuItemBackground(ToolStripItemRenderEventArgs e)
            {
                // Items that are neither selected nor pressed keep the default background.
                if (!e.Item.Selected && !e.Item.Pressed)
                {
                    base.OnRenderMenuItemBackground(e);
                    return;
                }
                // Pressed takes priority over hover.
                Color color = e.Item.Pressed ? _owner.ItemPressed : _owner.ItemHover;
                // Inset 2 px on each side so the highlight does not touch the menu border.
                Rectangle rect = new Rectangle(2, 0, e.Item.Width - 4, e.Item.Height);
                // With ItemAnamorphosis the start color is derived from the base through
                // RenderHelper.GetColor, giving a vertical gradient into the base color. Otherwise
                // both colors are equal and the fill is solid. The corner radius is 4.
                RenderHelper.RenderBackgroundInternal(e.Graphics, rect,
                    _owner.ItemAnamorphosis ? RenderHelper.GetColor(color, 0, 35, 24, 9) : color, color,
                    _owner.ItemBorder, _owner.ItemRadiusStyle, 4, 1f, true, false, LinearGradientMode.Vertical);
            }

            protected override void OnRenderImageMargin(ToolStripRenderEventArgs e)
            {
                // Fills the whole icon column with TitleColor; the brush is disposed after each
                // paint.
                using (SolidBrush brush = new SolidBrush(_owner.TitleColor))
                {
                    e.Graphics.FillRectangle(brush, e.AffectedBounds);
                }
            }

            protected override void OnRenderSeparator(ToolStripSeparatorRenderEventArgs e)
            {
                // A one-pixel line at the item's vertical middle, inset 2 px from both sides.
                int y = e.Item.Height / 2;
                using (Pen pen = new Pen(_owner.ItemSplitter))
                {
                    e.Graphics.DrawLine(pen, 2, y, e.Item.Width - 2, y);
                }
            }

            protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
            {
                // Outlines the full strip with radius 4. Correction shrinks the path by 1 px so
                // the right and bottom edges fall inside the strip, and anti-aliasing smooths the
                // corners.
                Rectangle rect = new Rectangle(0, 0, e.ToolStrip.Width, e.ToolStrip.Height);
                using (GraphicsPath path = GraphicsPathHelper.CreatePath(rect, 4, _owner.RadiusStyle, true))
                using (Pen pen = new Pen(_owner.ItemBorder))
                {
                    e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                    e.Graphics.DrawPath(pen, path);
                }
            }
        }
    }
}
