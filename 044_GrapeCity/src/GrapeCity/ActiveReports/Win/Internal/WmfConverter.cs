/*
 * Draws an image into an enhanced metafile and turns that into Windows metafile bytes through GDI
 * calls, using the device context of a 1x1 bitmap as reference. The finally block releases the
 * native handles and drawing objects it created, roughly in reverse order, and ignores any cleanup
 * exception.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace GrapeCity.ActiveReports.Win.Internal
{
	internal class WmfConverter
	{
		[DllImport("gdi32", EntryPoint = "GetWinMetaFileBits", SetLastError = true)]
		private static extern uint GetWinMetaFileBitsExtern(IntPtr hemf, uint cbBuffer, IntPtr lpBuffer, int fnMapMode, IntPtr hdcRef);
		[DllImport("kernel32", EntryPoint = "GlobalLock", SetLastError = true)]
		private static extern IntPtr GlobalLockExtern(IntPtr hMem);
		[DllImport("kernel32", EntryPoint = "GlobalUnlock", SetLastError = true)]
		private static extern bool GlobalUnlockExtern(IntPtr hMem);
		[DllImport("gdi32", EntryPoint = "DeleteEnhMetaFile", SetLastError = true)]
		private static extern bool DeleteEnhMetaFileExtern(IntPtr hemf);
		/// <summary>
		/// mappingMode is handed unchanged to both GetWinMetaFileBits calls.
		/// </summary>
		public static byte[] UnmanagedWmfFromImage(Image image, int mappingMode)
		{
			Bitmap bitmap = null;
			Graphics graphics = null;
			IntPtr intPtr = IntPtr.Zero;
			IntPtr intPtr2 = IntPtr.Zero;
			Metafile metafile = null;
			IntPtr henhmetafile = IntPtr.Zero;
			try
			{
				System.IO.MemoryStream w = new System.IO.MemoryStream();
				bitmap = new Bitmap(1, 1);
				graphics = Graphics.FromImage(bitmap);
				// This device context is the reference for the metafile's resolution and again for
				// the conversion below.
				intPtr = graphics.GetHdc();
				metafile = new Metafile(w, intPtr, EmfType.EmfOnly);
				Graphics graphics2 = Graphics.FromImage(metafile);
				graphics2.DrawImageUnscaled(image, 0, 0);
                // Disposing the drawing surface ends the recording, which must happen before the
                // handle is taken.
                try { graphics2.Dispose(); } catch (Exception) { }
				uint num = 0u;
				// Once the handle is taken, the Metafile no longer owns it, so it is deleted
				// separately in the finally block.
				henhmetafile = metafile.GetHenhmetafile();
				// With a zero size and a null buffer the call only reports how many bytes are
				// needed; zero means the conversion failed.
				num = GetWinMetaFileBitsExtern(henhmetafile, 0u, IntPtr.Zero, mappingMode, intPtr);
				if (num <= 0u)
				{
					throw new ApplicationException("Error converting image to specialized metafile.");
				}
				intPtr2 = Marshal.AllocHGlobal((int)num);
				IntPtr intPtr3 = GlobalLockExtern(intPtr2);
				// The second call fills the locked buffer and returns the byte count, which sizes
				// the result array.
				num = GetWinMetaFileBitsExtern(henhmetafile, num, intPtr3, mappingMode, intPtr);
				byte[] array = new byte[(uint)num];
				Marshal.Copy(intPtr3, array, 0, (int)num );
				return array;
			}
			finally
			{
				try {
					if (intPtr2 != IntPtr.Zero)
					{
						GlobalUnlockExtern(intPtr2);
						Marshal.FreeHGlobal(intPtr2);
					}

					if (henhmetafile != IntPtr.Zero)
					{
						DeleteEnhMetaFileExtern(henhmetafile);
					}

					if (metafile != null)
					{
						metafile.Dispose();
					}

					if (intPtr != IntPtr.Zero)
					{
						graphics.ReleaseHdc(intPtr);
					}
						
					if (graphics != null)
					{
						graphics.Dispose();
					}

					if (bitmap != null)
					{
						bitmap.Dispose();
					}

				} catch (Exception)
				{
				}
			}
		}
	}
}
