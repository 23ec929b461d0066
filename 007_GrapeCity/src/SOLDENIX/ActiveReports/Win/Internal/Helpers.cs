using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using System.IO;

namespace GrapeCity.ActiveReports.Win.Internal
{
    #region " WmfConverter "

    /// <summary>
    /// Renders an image into an enhanced metafile and then asks GDI for the old-style Windows
    /// metafile bytes.
    /// </summary>
    internal class WmfConverter
    {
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
                // The enhanced metafile is recorded into this stream, and the 1x1 bitmap only
                // supplies a reference device context.
                var tmpStream = new MemoryStream();               // we need a memory stream before we can
                // implement
                memoryBitmap = new Bitmap(1, 1);
                memoryGraphics = Graphics.FromImage(memoryBitmap);
                hDC = memoryGraphics.GetHdc();
                tmpMetafile = new Metafile(tmpStream, hDC, EmfType.EmfOnly);
                // Bitmap to metafile object we need to create a graphics
                // object and use it to draw the bitmap into the metafile
                Graphics metafileGraphics = Graphics.FromImage(tmpMetafile);
                // Drawing must finish before the handle is taken, so the graphics object is
                // disposed first to flush the recording.
                metafileGraphics.DrawImageUnscaled(img, 0, 0);

                // release and convert
                try
                {
                    metafileGraphics.Dispose();
                }
                catch (Exception)
                {
                }

                UInt32 size = 0;
                IntPtr metaHdr = tmpMetafile.GetHenhmetafile();
                // The first call passes no buffer and returns only the required byte count; zero
                // means the conversion failed.
                size = GetWinMetaFileBitsExtern(metaHdr, 0,
                    IntPtr.Zero,
                    metafileType, hDC);
                if (size <= 0)
                {
                    throw new ApplicationException("Error converting image to specialized metafile.");
                }

                // The second call fills a buffer of exactly the size reported by the first call,
                // and the returned size is what gets copied.
                memhWmf = Marshal.AllocHGlobal((int)size);
                IntPtr lpWmfBits = GlobalLockExtern(memhWmf);
                size = GetWinMetaFileBitsExtern(metaHdr, size, lpWmfBits, metafileType, hDC);
                byte[] byWmf = new byte[size];
                Marshal.Copy(lpWmfBits, byWmf, 0, (int)size);
                return byWmf;
            }
            finally
            {
                // Cleanup runs in reverse order of acquisition, and the device context is released
                // before its Graphics is disposed. Failures here are swallowed so they cannot hide
                // the return value or the original exception.
                try
                {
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

    #region " TransparentRichTextBox "

    /// <summary>
    /// A rich-text box that can use the Rich Edit 5.0 window class and optionally paint with
    /// WS_EX_TRANSPARENT.
    /// </summary>
    internal sealed class TransparentRichTextBox : System.Windows.Forms.RichTextBox
    {
        //UInt32 ExStyle To Set
        public const uint WS_EX_TRANSPARENT = 0x20;

        private readonly bool _transparent;
        public enum WindowLongIndex
        {
            ExStyle = -20
        }

        [DllImport("user32.dll")]
        public static extern UInt32 GetWindowLong(IntPtr hWnd, WindowLongIndex nIndex);

        [DllImport("user32.dll")]
        public static extern UInt32 SetWindowLong(IntPtr hWnd, WindowLongIndex nIndex, UInt32 dwNewLong);


        private const Int32 WM_USER = 0x0400;
        private const int EM_GETTEXTEX = (WM_USER + 94);
        private const int EM_EXGETSEL = WM_USER + 52;
        private const int EM_GETTEXTLENGTHEX = WM_USER + 95;

        private const int GTL_USECRLF = 1;
        private const int GT_USECRLF = 1;

        [StructLayout(LayoutKind.Sequential)]
        private struct GetTextLengthEx
        {
            public int flags;
            public int codepage;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct CharRange
        {
            public Int32 cpMin;
            public Int32 cpMax;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct GetTextExParams
        {
            public int cb;
            public int flags;
            public int codepage;
            public IntPtr lpDefaultChar;
            public IntPtr lpUsedDefChar;
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr LoadLibraryW([MarshalAs(UnmanagedType.LPWStr)] string lpLibFileName);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern Int32 SendMessage(
            IntPtr hWnd,   // handle to destination window 
            int Msg,       // message 
            int wParam,    // first message parameter
            ref CharRange lp // second message parameter
            );

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern Int32 SendMessage(
            IntPtr hWnd,   // handle to destination window 
            int Msg,       // message 
            ref GetTextLengthEx wParam,
            int lParam
            );

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern int SendMessage(
            IntPtr hWnd,   // handle to destination window 
            int Msg,       // message 
            ref GetTextExParams wParam,
            System.Text.StringBuilder lParam
            );

        public TransparentRichTextBox(bool transparent)
        {
            _transparent = transparent;
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            // The extended style can only be changed once a window handle exists, which is why
            // this happens after the base creation.
            if (_transparent)
            {
                uint exStyle = GetWindowLong(Handle, WindowLongIndex.ExStyle);
                //Turn on WS_EX_TRANSPARENT
                exStyle |= WS_EX_TRANSPARENT;
                //Write New ExStyle
                SetWindowLong(Handle, WindowLongIndex.ExStyle, exStyle);
            }
        }

        public override string Text
        {
            get
            {
                // The count comes back in the Unicode code page 1200, so cb adds 2 bytes for the
                // terminator. For example, 10 bytes give cb 12 and a buffer of 6 characters.
                int nLen = GetTextLength(GTL_USECRLF);
                GetTextExParams TT = new GetTextExParams
                {
                    cb = (nLen + 2),
                    flags = GT_USECRLF,
                    codepage = 1200 // unicode code page
                };
                System.Text.StringBuilder sbText = new System.Text.StringBuilder(TT.cb / 2);
                SendMessage(Handle, EM_GETTEXTEX, ref TT, sbText);
                return sbText.ToString();
            }
            set { base.Text = value; }
        }

        public override int TextLength
        {
            // Halves the value from GetTextLength, which is converted to characters with CRLF line
            // breaks counted.
            get { return GetTextLength(GTL_USECRLF) / 2; }
        }

        public override int SelectionLength
        {
            get
            {
                CharRange cr = new CharRange();
                SendMessage(Handle, EM_EXGETSEL, 0, ref cr);
                // Reads the selection straight from the control, so the value is the span between
                // the selection's start and end.
                return (cr.cpMax - cr.cpMin);
            }
            set
            {
                base.SelectionLength = value;
            }
        }

        private int GetTextLength(int nFlags)
        {
            GetTextLengthEx txtLen = new GetTextLengthEx();
            txtLen.flags = nFlags;
            txtLen.codepage = 1200;
            return SendMessage(Handle, EM_GETTEXTLENGTHEX, ref txtLen, 0);
        }

        static IntPtr LoadLibrary(string strLibrary)
        {
            IntPtr hMod = LoadLibraryW(strLibrary);
            if (hMod != IntPtr.Zero)
                return hMod;
            int dwError = Marshal.GetLastWin32Error();
            throw new System.Exception("LoadLibrary Failed with: " + dwError);
        }

        protected override System.Windows.Forms.CreateParams CreateParams
        {
            get
            {
                // If MsftEdit.dll cannot be loaded, the base class name is kept and the control
                // falls back to the default rich edit class.
                System.Windows.Forms.CreateParams cp = base.CreateParams;

                try
                {
                    LoadLibrary("MsftEdit.dll");
                    if (!"RichEdit50W".Equals(cp.ClassName ?? string.Empty, StringComparison.InvariantCultureIgnoreCase))
                    {
                        cp.ClassName = "RichEdit50W";
                    }
                }
                catch
                {
                    // loading library failed, just do nothing
                }

                return cp;
            }
        }
    }
    #endregion
}
