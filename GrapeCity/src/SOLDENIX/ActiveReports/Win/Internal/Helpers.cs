/*
 * Converts an image into the bytes of a Windows metafile. The image is drawn into an enhanced
 * metafile recorded against the device context of a 1x1 bitmap. The gdi32 function
 * GetWinMetaFileBits then turns that metafile into Windows metafile bits: a first call gets the
 * size and a second fills an unmanaged buffer, which is copied into a managed array. The finally
 * block frees the native resources that were created.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using System.IO;

namespace GrapeCity.ActiveReports.Win.Internal
{
    #region " WmfConverter "

    internal class WmfConverter
    {
        /// <summary>
        /// With a zero size and a null buffer this returns the number of bytes needed. With a
        /// buffer it fills the buffer and returns the bytes written, or zero on failure.
        /// </summary>
        [DllImport("gdi32", EntryPoint = "GetWinMetaFileBits", SetLastError = true )]
        private static extern UInt32 GetWinMetaFileBitsExtern(
            IntPtr hemfCopy,
            UInt32 cbBuffer,
            IntPtr bBuffer,
            int mappingMode,
            IntPtr hdcReference);

        [DllImport("kernel32", EntryPoint = "GlobalLock", SetLastError = true )]
        private static extern IntPtr GlobalLockExtern(IntPtr hMem);

        [DllImport("kernel32", EntryPoint = "GlobalUnlock", SetLastError = true )]
        private static extern Boolean GlobalUnlockExtern(IntPtr hMem);

        /// <summary>
        /// Converts an image to the bytes of a Windows metafile.
        /// </summary>
        /// <param name="img">the 'Image' to convert</param>
        /// <param name="metafileType">the mapping mode used for the metafile conversion</param>
        /// <returns>The bytes of the Windows metafile.</returns>
        public static byte[] UnmanagedWmfFromImage(Image img, int metafileType)
        {
            Bitmap memoryBitmap = null;
            Graphics memoryGraphics = null;
            IntPtr hDC = IntPtr.Zero;
            IntPtr memhWmf = IntPtr.Zero;
            // create a new metafile object.
            Metafile tmpMetafile = null;
            try
            {
                var tmpStream = new MemoryStream();               // we need a memory stream before we can
                // implement
                memoryBitmap = new Bitmap(1, 1);
                memoryGraphics = Graphics.FromImage(memoryBitmap);
                hDC = memoryGraphics.GetHdc();
                // The same hDC that records this metafile is later passed to GetWinMetaFileBits as
                // its reference device.
                tmpMetafile = new Metafile(tmpStream, hDC, EmfType.EmfOnly);
                // Bitmap to metafile object we need to create a graphics
                // object and use it to draw the bitmap into the metafile
                Graphics metafileGraphics = Graphics.FromImage(tmpMetafile);
                metafileGraphics.DrawImageUnscaled(img, 0, 0);

                // release and convert
                try
                {
                    // Disposing the graphics ends the recording, which must happen before
                    // GetHenhmetafile reads the metafile. A failure here is ignored.
                    metafileGraphics.Dispose();
                }
                catch (Exception)
                {
                }

                UInt32 size = 0;
                IntPtr metaHdr = tmpMetafile.GetHenhmetafile();
                // Because size is unsigned, the check below catches only zero.
                size = GetWinMetaFileBitsExtern(metaHdr, 0,
                    IntPtr.Zero,
                    metafileType, hDC);
                if (size <= 0)
                {
                    throw new ApplicationException("Error converting image to specialized metafile.");
                }

                memhWmf = Marshal.AllocHGlobal((int)size);
                IntPtr lpWmfBits = GlobalLockExtern(memhWmf);
                // The second call writes into the locked buffer, and its result is used as the
                // length to copy.
                size = GetWinMetaFileBitsExtern(metaHdr, size, lpWmfBits, metafileType, hDC);
                byte[] byWmf = new byte[size];
                Marshal.Copy(lpWmfBits, byWmf, 0, (int)size);
                return byWmf;
            }
            finally
            {
                try
                {
                    // Each resource is released only if it was created. Exceptions are swallowed
                    // here so they cannot replace an exception from the try block.
                    if (memhWmf != IntPtr.Zero)
                    {
                        GlobalUnlockExtern(memhWmf);
                        Marshal.FreeHGlobal(memhWmf);
                    }

                    if (tmpMetafile != null)
                        tmpMetafile.Dispose();

                    if (hDC != IntPtr.Zero)
                    {
                        memoryGraphics.ReleaseHdc(hDC);
                    }

                    memoryGraphics?.Dispose();
                    memoryBitmap?.Dispose();
                }
                catch (Exception)
                {
                }
            }
        }
    }
    #endregion

}
