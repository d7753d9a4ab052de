/*
 * Exposes the read-only state a curve control needs to draw a point: visibility, selection, back
 * color, mouse state, bounds and label; CpRItem implements it.
 */
using System.Drawing;

namespace AppControl
{
    /// <summary>
    /// 曲线上可绘制的点（EqItem、HlpItem）
    /// </summary>
    public interface IItem
    {
        bool Visible { get; }
        bool IsSelect { get; }
        Color BackColor { get; }
        ControlState MouseState { get; }
        RectangleF Rectangle { get; }
        string Text { get; }
    }
}
