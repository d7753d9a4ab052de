/*
 * Enumerates five mouse states, Normal through Up, kept separate from ControlState.
 */
namespace AppControl
{
    /// <summary>
    /// 皮肤文本框、下拉框的鼠标状态
    /// </summary>
    public enum EMouseState
    {
        Normal,
        Leave,
        Move,
        Down,
        Up
    }
}
