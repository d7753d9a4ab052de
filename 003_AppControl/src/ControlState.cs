/*
 * Lists mouse and focus states; MyImageButton switches among Normal, Hover and Pressed to pick its
 * image.
 */
namespace AppControl
{
    /// <summary>
    /// 按钮和项的鼠标状态
    /// </summary>
    public enum ControlState
    {
        Normal,
        Hover,
        Pressed,
        Focused
    }
}
