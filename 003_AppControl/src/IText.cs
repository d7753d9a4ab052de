/*
 * Lets a control export and re-import its captions as one string when the language changes.
 */
namespace AppControl
{
    /// <summary>
    /// 切换语言时读取和设置控件文字，格式 "name|text;name|text"
    /// </summary>
    public interface IText
    {
        string GetLableText();
        void SetLableText(string NameAndTexts);
    }
}
