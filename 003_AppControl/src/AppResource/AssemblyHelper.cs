/*
 * Loads PNG skin images embedded in this assembly by resource name under the AppResource prefix.
 */
using System.Drawing;
using System.IO;
using System.Reflection;

namespace AppResource
{
    /// <summary>
    /// 读取嵌入的皮肤图片（资源名 "AppResource.{皮肤}.{控件}.{图片}.png"）
    /// </summary>
    public static class AssemblyHelper
    {
        /// <summary>
        /// 每次返回新的 Image，调用者可自行释放；找不到时返回 null
        /// </summary>
        public static Image GetImage(string name)
        {
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("AppResource." + name))
            {
                if (stream == null) return null;
                // Image.FromStream needs its stream for the image's whole life, so a detached
                // Bitmap copy is returned while the stream and decoded image are disposed.
                using (Image img = Image.FromStream(stream))
                {
                    return new Bitmap(img);
                }
            }
        }
    }
}
