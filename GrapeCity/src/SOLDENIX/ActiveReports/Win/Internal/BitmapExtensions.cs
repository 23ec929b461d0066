/*
 * Copies a bitmap's raw pixel memory, row padding included, into a byte array in the bitmap's own
 * pixel format.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace GrapeCity.ActiveReports.Win.Internal
{
    internal static class BitmapExtensions
    {
        public static byte[] ToBytes(this Bitmap bitmap)
        {
            BitmapData bitmapData = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, bitmap.PixelFormat);
            // Stride is the padded row width: a 3-pixel row at 24 bits needs 9 bytes but is
            // rounded up to 12, so 2 rows give 24 bytes.
            int byteCount = bitmapData.Stride * bitmapData.Height;
            byte[] bytes = new byte[byteCount];
            Marshal.Copy(bitmapData.Scan0, bytes, 0, byteCount);
            bitmap.UnlockBits(bitmapData);
            return bytes;
        }
    }
}
