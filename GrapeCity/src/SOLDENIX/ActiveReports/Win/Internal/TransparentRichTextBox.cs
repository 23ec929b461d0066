using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using System.IO;

namespace GrapeCity.ActiveReports.Win.Internal
{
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
        private const int GTL_NUMBYTES = 16;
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
                int nLen = GetTextLength(GTL_USECRLF | GTL_NUMBYTES);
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
            // Halves the byte count from GetTextLength (code page 1200), which gives characters
            // with CRLF line breaks counted.
            get { return GetTextLength(GTL_USECRLF | GTL_NUMBYTES) / 2; }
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
