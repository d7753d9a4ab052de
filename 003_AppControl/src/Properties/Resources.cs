/*
 * Loads the message-box icons embedded in the assembly as PNG resources, returning a new Bitmap on
 * every property read, or null when the resource is absent.
 */
using System.Drawing;
using System.IO;
using System.Reflection;

namespace AppControl.Properties
{
    /// <summary>
    /// 提示框图标（嵌入的 PNG，资源名 "AppControl.Properties.{名称}.png"）
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap info_64
        {
            get { return GetBitmap("info_64"); }
        }

        internal static Bitmap warning_64
        {
            get { return GetBitmap("warning_64"); }
        }

        internal static Bitmap Help_Circle_Blue
        {
            get { return GetBitmap("Help_Circle_Blue"); }
        }

        private static Bitmap GetBitmap(string name)
        {
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("AppControl.Properties." + name + ".png"))
            {
                if (stream == null) return null;
                using (Image img = Image.FromStream(stream))
                {
                    // A copy is made because a GDI+ image read from a stream needs that stream
                    // kept open; the copy lets both the stream and the decoded image be disposed
                    // here.
                    return new Bitmap(img);
                }
            }
        }
    }
}
