/*
 * Copies a bitmap's raw pixel memory, in the bitmap's own pixel format, into a new managed byte
 * array.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace GrapeCity.ActiveReports.Win.Internal
{
    internal static class BitmapConverter
    {
        public static byte[] ToBytes(this Bitmap rtfBitmap)
        {
            BitmapData bitmapData = rtfBitmap.LockBits(
                new Rectangle(0, 0, rtfBitmap.Width, rtfBitmap.Height),
                ImageLockMode.ReadOnly,
                rtfBitmap.PixelFormat);

            // Stride counts each row's padding, so padded rows are copied; a 3-pixel 24bpp row of
            // 9 bytes has a stride of 12.
            int size = bitmapData.Stride * bitmapData.Height;

            byte[] data = new byte[size];

            Marshal.Copy(bitmapData.Scan0, data, 0, size);

            rtfBitmap.UnlockBits(bitmapData);
            return data;
        }
    }
}
