/*
 * Holds the program-wide interface language in one static property that defaults to English; the
 * enum values 0 and 1 are the numeric codes used for it.
 */
namespace AppHelper
{
    /// <summary>
    /// 程序当前语言（由 SystemSet.AppLanguage 设置：0 为英文）
    /// </summary>
    public static class LanguageHelper
    {
        public enum Language
        {
            English = 0,
            Chinese = 1
        }

        private static Language _appLanguage = Language.English;

        /// <summary>
        /// 当前语言
        /// </summary>
        public static Language AppLanguage
        {
            get { return _appLanguage; }
            set { _appLanguage = value; }
        }
    }
}
