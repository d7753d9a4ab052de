/*
 * Draws a skin image into a rectangle, either stretched whole or as a nine-slice border whose
 * 5-pixel corners keep their size.
 */
using System.Drawing;

namespace AppControl
{
    /// <summary>
    /// 皮肤图片绘制
    /// </summary>
    public static class DrawHelper
    {
        /// <summary>
        /// 把皮肤图片画到区域内
        /// </summary>
        /// <param name="method">true：边框图，四角 5 像素保持原大，中间拉伸（同 MyTabControl.DrawImage 的三段画法）；false：整图拉伸</param>
        public static void RendererBackground(Graphics g, Rectangle rect, Image img, bool method)
        {
            if (img == null) return;
            // Falls back to one stretched draw when method is false or any side is 10 px or less,
            // since the middle slice would then have zero or negative size.
            if (!method || img.Width <= 10 || img.Height <= 10 || rect.Width <= 10 || rect.Height <= 10)
            {
                g.DrawImage(img, rect, 0, 0, img.Width, img.Height, GraphicsUnit.Pixel);
                return;
            }
            const int m = 5;
            // Example: rect 100x40 at (0,0) and a 30x20 image give columns at x 0, 5 and 95 with
            // widths 5, 90 and 5, taken from source x 0, 5 and 25 with widths 5, 20 and 5, so the
            // middle 20 px stretch to 90.
            int[] dx = { rect.X, rect.X + m, rect.Right - m };
            int[] dw = { m, rect.Width - 2 * m, m };
            int[] sx = { 0, m, img.Width - m };
            int[] sw = { m, img.Width - 2 * m, m };
            int[] dy = { rect.Y, rect.Y + m, rect.Bottom - m };
            int[] dh = { m, rect.Height - 2 * m, m };
            int[] sy = { 0, m, img.Height - m };
            int[] sh = { m, img.Height - 2 * m, m };
            // i selects the column and j the row: nine draws, with only the edge and centre slices
            // scaled.
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    g.DrawImage(img, new Rectangle(dx[i], dy[j], dw[i], dh[j]), sx[i], sy[j], sw[i], sh[j], GraphicsUnit.Pixel);
                }
            }
        }
    }
}
