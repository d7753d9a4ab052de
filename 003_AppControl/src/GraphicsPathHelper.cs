/*
 * Builds a closed GraphicsPath for a rectangle with all four corners, one corner or no corner
 * rounded. MyContextMenuStrip uses it to outline its menu border.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace AppControl
{
    /// <summary>
    /// 圆角矩形路径，圆弧画法同 MyGroupBox.OnPaint
    /// </summary>
    public static class GraphicsPathHelper
    {
        /// <summary>
        /// 建立圆角路径；None 为直角矩形，All 四角圆角，其余只圆该角。调用者负责释放
        /// </summary>
        /// <param name="correction">为 true 时宽高各减 1，使右、下边落在区域内</param>
        public static GraphicsPath CreatePath(RectangleF rect, int radius, RoundStyle style, bool correction)
        {
            GraphicsPath path = new GraphicsPath();
            float x = rect.X;
            float y = rect.Y;
            float w = correction ? rect.Width - 1 : rect.Width;
            float h = correction ? rect.Height - 1 : rect.Height;
            // d is the arc diameter and is clamped to the width and height; e.g. radius 4 on a
            // rect 6 px high gives d = 6.
            float d = radius * 2;
            // 圆弧直径不能超过矩形
            if (d > w) d = w;
            if (d > h) d = h;
            // Zero or negative radius also gives a plain rectangle.
            if (style == RoundStyle.None || d <= 0)
            {
                path.AddRectangle(new RectangleF(x, y, w, h));
                return path;
            }
            bool all = style == RoundStyle.All;
            // Corners are traced clockwise from top-left with 90-degree arcs starting at 180, 270,
            // 0 and 90 degrees. A square corner adds a zero-length line at the corner point, so
            // the path runs straight edges into it.
            if (all || style == RoundStyle.TopLeft)
                path.AddArc(x, y, d, d, 180, 90);
            else
                path.AddLine(x, y, x, y);
            if (all || style == RoundStyle.TopRight)
                path.AddArc(x + w - d, y, d, d, 270, 90);
            else
                path.AddLine(x + w, y, x + w, y);
            if (all || style == RoundStyle.BottomRight)
                path.AddArc(x + w - d, y + h - d, d, d, 0, 90);
            else
                path.AddLine(x + w, y + h, x + w, y + h);
            if (all || style == RoundStyle.BottomLeft)
                path.AddArc(x, y + h - d, d, d, 90, 90);
            else
                path.AddLine(x, y + h, x, y + h);
            // Closes the figure from the last corner back to the first.
            path.CloseFigure();
            return path;
        }
    }
}
