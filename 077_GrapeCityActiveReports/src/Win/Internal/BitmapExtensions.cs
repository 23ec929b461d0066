/*
 * Copies a bitmap's raw pixel memory, padded rows included, into a byte array while the whole
 * image is locked read-only in its own pixel format.
 */
using System.Drawing;
using System.Runtime.InteropServices;
using System.Drawing.Imaging;

namespace GrapeCity.ActiveReports.Win.Internal
{
	internal static class BitmapExtensions
	{
		public static byte[] ToBytes(this Bitmap bmp)
		{
			System.Drawing.Imaging.BitmapData bitmapDat
				= bmp.LockBits(new Rectangle(0, 0,
					bmp.Width, bmp.Height),
					ImageLockMode.ReadOnly, bmp.PixelFormat);
			int s = bitmapDat.Stride * bitmapDat.Height;
			byte[] bytes = new byte[s];
			Marshal.Copy(bitmapDat.Scan0, bytes, 0, s);
			bmp.UnlockBits(bitmapDat);
			return bytes;
		}
	}
}
