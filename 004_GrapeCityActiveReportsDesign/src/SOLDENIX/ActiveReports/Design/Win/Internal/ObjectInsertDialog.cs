/*
 * Wraps the OLE Insert Object system dialog as a WinForms CommonDialog. Reset sets the default
 * flags. Show, or the CommonDialog machinery, runs RunDialog, which fills the native parameter
 * block and calls OleUIInsertObject. On OK it reads back the chosen flags, then the file name or
 * class ID, and resolves a ProgID. The hook procedure places the dialog over its parent window, or
 * over the screen, when the dialog first initializes.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal partial class ObjectInsertDialog : CommonDialog
    {
        /// <summary>
        /// Flag bits carried in dwFlags. The dialog writes dwFlags back when it closes, so after it
        /// returns IOF_SELECTCREATEFROMFILE shows which choice the user made.
        /// </summary>
        private const int IOF_SELECTCREATENEW = 0x0002;
        private const int IOF_SELECTCREATEFROMFILE = 0x0004;
        private const int IOF_DISABLELINK = 0x0100;
        private const int IOF_DISABLEDISPLAYASICON = 0x0400;
        private const int OLEUI_OK = 1;
        private const int WM_INITDIALOG = 0x0110;

        /// <summary>
        /// Reset runs here so the flags and results hold their defaults before any property is
        /// read.
        /// </summary>
        public ObjectInsertDialog()
        {
            Reset();
        }
        #region Properties
        public string FileName => _fileName;
        public Guid ClassID => _classId;
        public string ProgID => _progId;
        public string Caption { get { return _caption; } set { _caption = value; } }
        public int Options { get { return _options; } set { _options = value; } }
        #endregion
        #region Private Methods
        /// <summary>
        /// True only when every bit of option is set. For example, with the default _options of
        /// 0x0502 and option 0x0004, 0x0502 &amp; 0x0004 is 0, so the result is false.
        /// </summary>
        private bool GetOption(int option) { return (_options & option) == option; }
        #endregion
        #region Overrides
        public override void Reset()
        {
            // By default, create-new is preselected and linking and display-as-icon are disabled.
            // Together these flags give 0x0502.
            _options = IOF_SELECTCREATENEW | IOF_DISABLELINK |
                       IOF_DISABLEDISPLAYASICON;
            _fileName = string.Empty;
            _classId = Guid.Empty;
            _progId = string.Empty;
        }
        protected override bool RunDialog(IntPtr hwndOwner)
        {
            OleDialogNative.OleHookProc pfnHook = HookProc;
            OleDialogNative.OleInsertObjectParams dlg = new OleDialogNative.OleInsertObjectParams();
            // The native dialog takes the structure size from cbStruct, so it is set from the
            // marshaled size of the parameter type.
            dlg.cbStruct = Marshal.SizeOf(typeof(OleDialogNative.OleInsertObjectParams));
            dlg.dwFlags = Options;
            dlg.lpfnHook = pfnHook;
            dlg.hWndOwner = hwndOwner;
            dlg.lpszCaption = Caption;
            dlg.iid = OleDialogNative.IID_IOleObject;
            dlg.oleRender = OleDialogNative.OLERENDER.OLERENDER_DRAW;
            // A 260-character zero-filled buffer receives the chosen path, and cchFile gives the
            // dialog that capacity.
            dlg.lpszFile = new string('\x00', 260);
            dlg.cchFile = 260;
            dlg.cClsidExclude = 0;
            dlg.lpClsidExclude = IntPtr.Zero;
            dlg.hInstance = IntPtr.Zero;
            dlg.hMetaPic = IntPtr.Zero;
            dlg.hResource = IntPtr.Zero;
            dlg.lCustData = hwndOwner;
            dlg.lpFormatEtc = IntPtr.Zero;
            dlg.clsid = Guid.Empty;
            dlg.lpszTemplate = null;
            dlg.lpIOleClientSite = null;
            dlg.lpIStorage = null;

            try
            {
                // A pointer-sized unmanaged block is passed as ppvObj. The finally block frees it
                // whether the call returns OK, returns another result or throws.
                dlg.ppvObj = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(IntPtr)));
                int result = NativeMethods.OleUIInsertObject(ref dlg);

                // Any result other than OLEUI_OK returns false. In that case the earlier file
                // name, class ID and ProgID stay as they were.
                if (result != OLEUI_OK)
                    return false;
            }
            finally
            {
                Marshal.FreeHGlobal(dlg.ppvObj);
            }

            // The flags come back from the dialog because they record the user's choice between
            // creating a new object and creating one from a file.
            _options = dlg.dwFlags;

            // For a file, the class ID is derived from the file itself through GetClassFile.
            // Otherwise the class the user picked in the dialog is used.
            if (GetOption(IOF_SELECTCREATEFROMFILE))
            {
                _fileName = dlg.lpszFile;
                NativeMethods.GetClassFile(_fileName, out Guid guid);
                _classId = guid;
            }
            else
            {
                _classId = dlg.clsid;
            }
            // The ProgID is looked up only for a non-empty class ID and is kept only when the
            // lookup returns 0. Otherwise _progId keeps its previous value.
            if (_classId != Guid.Empty)
            {
                if (NativeMethods.ProgIDFromCLSID(ref _classId, out string progId) == 0)
                    _progId = progId;
            }
            return true;
        }
        /// <summary>
        /// The caption is stored first because RunDialog copies it into the native structure.
        /// </summary>
        public bool Show(string caption, IntPtr hwndOwner)
        {
            _caption = caption;
            return RunDialog(hwndOwner);
        }
        protected override IntPtr HookProc(IntPtr hWnd, int msg, IntPtr wparam, IntPtr lparam)
        {
            // On WM_INITDIALOG the dialog is positioned and zero is returned. Every other message
            // goes to the base hook.
            if (msg == WM_INITDIALOG)
            {
                MoveToParentCenter(NativeMethods.GetParent(hWnd), hWnd);
                return IntPtr.Zero;
            }
            return base.HookProc(hWnd, msg, wparam, lparam);
        }

        /// <summary>
        /// The target area is the parent's window rectangle, or the bounds of the screen holding
        /// the dialog's top-left corner when there is no parent. The dialog is centered on that
        /// area and then clamped to the screen. For example, a parent spanning 1800 to 2000 with a
        /// dialog 400 wide gives x = (3800 - 400) / 2 = 1700. Since 1700 + 400 exceeds a right edge
        /// of 1920, x becomes 1520.
        /// </summary>
        private void MoveToParentCenter(IntPtr parent, IntPtr hWnd)
        {
            Rectangle myrc = WindowGeometry.GetWindowRectangle(hWnd);
            Rectangle wa = Screen.GetBounds(new Point(myrc.Left, myrc.Top));
            OleDialogNative.BoundsRect rc = new OleDialogNative.BoundsRect();
            if (parent == IntPtr.Zero) //if only form used as the owner 
            {
                rc.left = wa.Left;
                rc.right = wa.Right;
                rc.top = wa.Top;
                rc.bottom = wa.Bottom;
            }
            else
            {
                Rectangle r = WindowGeometry.GetWindowRectangle(parent);
                rc.left = r.Left;
                rc.right = r.Right;
                rc.top = r.Top;
                rc.bottom = r.Bottom;
            }
            int x = (rc.left + rc.right - myrc.Size.Width) / 2;
            if (x < wa.Left)
                x = wa.Left;
            else if (x + myrc.Size.Width > wa.Right)
                x = wa.Right - myrc.Size.Width;
            int y = (rc.top + rc.bottom - myrc.Size.Height) / 2;
            if (y < wa.Top)
                y = wa.Top;
            else if (y + myrc.Size.Height > wa.Bottom)
                y = wa.Bottom - myrc.Size.Height;

            // These flags keep the size, z-order and activation, so only the position changes. The
            // zero width and height passed are therefore ignored.
            int SWP_NOSIZE = 0x0001;
            int SWP_NOZORDER = 0x0004;
            int SWP_NOACTIVATE = 0x0010;
            int flags = SWP_NOSIZE | SWP_NOZORDER | SWP_NOACTIVATE;

            NativeMethods.SetWindowPos(new HandleRef(null, hWnd), OleDialogNative.NullHandleRef, x, y, 0, 0, flags);
        }
        #endregion
    }
}
