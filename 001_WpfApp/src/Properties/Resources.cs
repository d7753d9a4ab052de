/*
 * Reads the application's embedded files on demand, returning Config.xml as text and the two
 * cursor files as byte arrays. Each property access opens the resource again; nothing is cached.
 */
using System.IO;
using System.Reflection;

namespace WpfApp.Properties
{
    /// <summary>
    /// 嵌入资源(Config.xml, hand.cur, fist.cur), 按名称读取
    /// </summary>
    internal class Resources
    {
        /// <summary>
        /// 产品配置 XML (AppCfg 解析)
        /// </summary>
        internal static string Config
        {
            get
            {
                using (StreamReader sr = new StreamReader(GetStream("Config.xml")))
                {
                    return sr.ReadToEnd();
                }
            }
        }

        internal static byte[] hand { get { return GetBytes("hand.cur"); } }

        internal static byte[] fist { get { return GetBytes("fist.cur"); } }

        private static Stream GetStream(string name)
        {
            // The namespace is prefixed here, so "hand.cur" is looked up as
            // "WpfApp.Properties.hand.cur".
            return Assembly.GetExecutingAssembly().GetManifestResourceStream("WpfApp.Properties." + name);
        }

        private static byte[] GetBytes(string name)
        {
            using (Stream s = GetStream(name))
            using (MemoryStream ms = new MemoryStream())
            {
                s.CopyTo(ms);
                // Each call returns a new array, so callers may keep or change it.
                return ms.ToArray();
            }
        }
    }
}
