/*
 * Paints rounded, gradient-filled button backgrounds: GetColor derives shaded variants of a colour
 * by per-channel offsets, and RenderBackgroundInternal fills a rounded path from
 * GraphicsPathHelper, can overlay a translucent white highlight on the top half, and can stroke a
 * border along the same path.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace AppControl
{
    /// <summary>
    /// 按钮背景绘制
    /// </summary>
    public static class RenderHelper
    {
        /// <summary>
        /// 在各通道上加减给定值，结果限制在 0-255
        /// </summary>
        public static Color GetColor(Color colorBase, int a, int r, int g, int b)
        {
            // Each channel is clamped on its own, e.g. R=250 with r=+20 gives 255 and G=10 with
            // g=-30 gives 0, so any offset stays inside the range Color.FromArgb accepts.
            return Color.FromArgb(Clamp(colorBase.A + a), Clamp(colorBase.R + r), Clamp(colorBase.G + g), Clamp(colorBase.B + b));
        }

        private static int Clamp(int v)
        {
            return Math.Max(0, Math.Min(255, v));
        }

        /// <summary>
        /// 画渐变圆角背景
        /// </summary>
        /// <param name="baseColor">渐变色</param>
        /// <param name="backColor">基色</param>
        /// <param name="drawBorder">是否画边框</param>
        /// <param name="drawGlass">是否画上半部高光</param>
        public static void RenderBackgroundInternal(Graphics g, Rectangle rect, Color baseColor, Color backColor, Color borderColor,
            RoundStyle style, int radius, float borderWidth, bool drawBorder, bool drawGlass, LinearGradientMode mode)
        {
            // An empty or negative size returns before any path or gradient brush is built.
            if (rect.Width <= 0 || rect.Height <= 0) return;
            using (GraphicsPath path = GraphicsPathHelper.CreatePath(rect, radius, style, true))
            {
                using (LinearGradientBrush brush = new LinearGradientBrush(rect, baseColor, backColor, mode))
                {
                    g.FillPath(brush, path);
                }
                if (drawGlass)
                {
                    // The highlight covers the top half, rounded with the same style and radius;
                    // integer division gives it height 0 when rect is 1 pixel high, and the next
                    // check skips that case.
                    Rectangle glassRect = new Rectangle(rect.X, rect.Y, rect.Width, rect.Height / 2);
                    if (glassRect.Height > 0)
                    {
                        using (GraphicsPath glassPath = GraphicsPathHelper.CreatePath(glassRect, radius, style, true))
                        using (SolidBrush glassBrush = new SolidBrush(Color.FromArgb(60, Color.White)))
                        {
                            g.FillPath(glassBrush, glassPath);
                        }
                    }
                }
                // The border is drawn last so that it lies over both the fill and the highlight.
                if (drawBorder)
                {
                    using (Pen pen = new Pen(borderColor, borderWidth))
                    {
                        g.DrawPath(pen, path);
                    }
                }
            }
        }
    }
}
