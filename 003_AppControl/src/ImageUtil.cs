using System.Drawing;

namespace AppControl
{
    /// <summary>
    /// 图片裁剪
    /// </summary>
    public static class ImageUtil
    {
        /// <summary>
        /// 新建 width x height 的位图，把 src 中 (srcX, srcY) 起的同样大小部分画到 (destX, destY)
        /// </summary>
        public static Bitmap GetPart(Image src, int destX, int destY, int width, int height, int srcX, int srcY)
        {
            Bitmap bmp = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.DrawImage(src, new Rectangle(destX, destY, width, height), new Rectangle(srcX, srcY, width, height), GraphicsUnit.Pixel);
            }
            return bmp;
        }
    }
}
