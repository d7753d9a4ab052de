namespace WpfApp.Operation
{
    /// <summary>
    /// 多语言界面: 按 CSysMess.TextDt 设置文本
    /// </summary>
    public interface ILanguage
    {
        void SetLanguage();

        string GetText(string key);
    }
}
