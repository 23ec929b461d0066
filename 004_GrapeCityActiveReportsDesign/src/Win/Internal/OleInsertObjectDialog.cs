/*
 * Wraps the Windows OLE Insert Object dialog as a WinForms CommonDialog. RunDialog fills an
 * OLEUIINSERTOBJECT structure from Options and Caption and calls OleUIInsertObject. After OK, it
 * reads back the flags and either the chosen file (getting its class ID with GetClassFile) or the
 * chosen class ID, then looks up a ProgID. The hook procedure centres the dialog over its parent
 * when the dialog initialises.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  using System;
  using System.ComponentModel;
  using System.Drawing;
  using System.Runtime.InteropServices;
  using System.Windows.Forms;

  /// <summary>
  /// OLE 2.0 insert object dialog.
  /// </summary>
  internal class OleInsertObjectDialog : CommonDialog
  {
    /// <summary>
    /// Bit flags for dwFlags; Reset combines 0x0002 | 0x0100 | 0x0400 into a default of 0x0502
    /// (create-new selected, linking and display-as-icon disabled).
    /// </summary>
    private const int IOF_SELECTCREATENEW = 0x0002;
    private const int IOF_SELECTCREATEFROMFILE = 0x0004;
    private const int IOF_DISABLELINK = 0x0100;
    private const int IOF_DISABLEDISPLAYASICON = 0x0400;
    private const int OLEUI_OK = 1;
    private const int WM_INITDIALOG = 0x0110;

    public OleInsertObjectDialog()
    {
      // Sets the default option flags and clears the results before the first Show.
      Reset();
    }

    #region Public properties
    public string FileName
    {
      get { return fileName; }
    }

    public Guid ClassID
    {
      get { return classId; }
    }

    public string ProgID
    {
      get { return progId; }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string Caption
    {
      get { return caption; }
      set { caption = value; }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public int Options
    {
      get { return options; }
      set { options = value; }
    }
    #endregion

    /// <summary>
    /// True only when every bit in option is set, e.g. options 0x0506 &amp; 0x0004 equals 0x0004,
    /// so create-from-file counts as selected.
    /// </summary>
    private bool GetOption(int option)
    {
      return (options & option) == option;
    }

    /// <summary>
    /// Caption is not cleared here, so a caption survives a Reset.
    /// </summary>
    public override void Reset()
    {
      options = IOF_SELECTCREATENEW | IOF_DISABLELINK | IOF_DISABLEDISPLAYASICON;
      fileName = string.Empty;
      classId = Guid.Empty;
      progId = string.Empty;
    }

    protected override bool RunDialog(IntPtr hWndOwner)
    {
      OleUiNativeTypes.OLEUIINSERTOBJECT data;
      OleUiNativeTypes.WndProc hookProcPtr = new OleUiNativeTypes.WndProc(this.HookProc);

      data = new OleUiNativeTypes.OLEUIINSERTOBJECT();
      data.cbStruct = Marshal.SizeOf(typeof(OleUiNativeTypes.OLEUIINSERTOBJECT));
      // The dialog writes the user's choice back into dwFlags, which is copied into options after
      // OK.
      data.dwFlags = Options;
      data.lpfnHook = hookProcPtr;
      data.hWndOwner = hWndOwner;
      data.lpszCaption = Caption;
      data.iid = OleUiNativeTypes.IID_IOleObject;
      data.oleRender = OleUiNativeTypes.OLERENDER.OLERENDER_DRAW;
      // A 260-character null-filled buffer that the dialog fills with the chosen path; cchFile
      // must match its length.
      data.lpszFile = new string('\0', 260);
      data.cchFile = 260;
      data.cClsidExclude = 0;
      data.lpClsidExclude = IntPtr.Zero;
      data.hInstance = IntPtr.Zero;
      data.hMetaPic = IntPtr.Zero;
      data.hResource = IntPtr.Zero;
      data.lCustData = hWndOwner;
      data.lpFormatEtc = IntPtr.Zero;
      data.clsid = Guid.Empty;
      data.lpszTemplate = null;
      data.lpIOleClientSite = null;
      data.lpIStorage = null;
      try
      {
        // Pointer-sized native buffer for the created object's pointer; the finally block frees it
        // whether the call succeeds, fails or throws.
        data.ppvObj = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(IntPtr)));

        int returnValue = OleUiNativeMethods.OleUIInsertObject(ref data);

        // Any result but OLEUI_OK, such as cancel, returns false and leaves the earlier FileName,
        // ClassID and ProgID unchanged.
        if (returnValue != OLEUI_OK)
        {
          return false;
        }
      }
      finally
      {
        Marshal.FreeHGlobal(data.ppvObj);
      }

      options = data.dwFlags;

      // Create-from-file gets the class from the file itself; otherwise the class picked in the
      // list is used.
      if (GetOption(IOF_SELECTCREATEFROMFILE))
      {
        fileName = data.lpszFile;
        OleUiNativeMethods.GetClassFile(fileName, out var tempClassId);
        classId = tempClassId;
      }
      else
      {
        classId = data.clsid;
      }

      // A ProgID is looked up only for a non-empty class; a zero result means success, and on
      // failure progId keeps its previous value.
      if (classId != Guid.Empty)
      {
        if (0 == OleUiNativeMethods.ProgIDFromCLSID(ref classId, out var tempProgId))
        {
          progId = tempProgId;
        }
      }

      return true;
    }

    public bool Show(string text, IntPtr handle)
    {
      // Stores the caption, then calls RunDialog directly with the given owner handle.
      caption = text;
      return RunDialog(handle);
    }

    protected override IntPtr HookProc(IntPtr dialogHandle, int msg, IntPtr wParam, IntPtr lParam)
    {
      // Only the init message is handled here; every other message goes to the base hook.
      if (msg == WM_INITDIALOG)
      {
        IntPtr parent_handle = OleUiNativeMethods.GetParent(dialogHandle);

        MoveToParentCenter(parent_handle, dialogHandle); // always set value to dialog center and return Zero
        return IntPtr.Zero;
      }

      return base.HookProc(dialogHandle, msg, wParam, lParam); // default value except dialog center
    }

    /// <summary>
    /// Centres the dialog on the parent window, or on the screen bounds containing the dialog's
    /// top-left corner when there is no parent, then clamps it to those screen bounds. For example,
    /// parent left 100, right 900 and dialog width 400 give X = (1000 - 400) / 2 = 300.
    /// </summary>
    private void MoveToParentCenter(IntPtr parentHandle, IntPtr dialogHandle)
    {
      uint flags;
      Rectangle dialogRect = WindowGeometry.GetWindowRectangle(dialogHandle);
      Rectangle workingArea = Screen.GetBounds(new Point(dialogRect.Left, dialogRect.Top));
      OleUiNativeTypes.RECT parentWindowRect;
      int X;
      int Y;
      const UInt32 SWP_NOSIZE = 0x0001;
      const UInt32 SWP_NOZORDER = 0x0004;
      const UInt32 SWP_NOACTIVATE = 0x0010;

      parentWindowRect = new OleUiNativeTypes.RECT();
      if (parentHandle == IntPtr.Zero)
      {
        // No parent: center based on the screen bounds
        parentWindowRect.left = workingArea.Left;
        parentWindowRect.right = workingArea.Right;
        parentWindowRect.top = workingArea.Top;
        parentWindowRect.bottom = workingArea.Bottom;
      }
      else
      {
        // Center onto parent form's center
        Rectangle parentRect = WindowGeometry.GetWindowRectangle(parentHandle);
        parentWindowRect.left = parentRect.Left;
        parentWindowRect.right = parentRect.Right;
        parentWindowRect.top = parentRect.Top;
        parentWindowRect.bottom = parentRect.Bottom;
      }

      X = ((parentWindowRect.left + parentWindowRect.right) - dialogRect.Size.Width) / 2;
      // Keeps the dialog on screen: it is pushed right to the left edge, or else pulled left so
      // its right edge meets the screen's right.
      if (X < workingArea.Left)
      {
        X = workingArea.Left;
      }
      else if (X + dialogRect.Size.Width > workingArea.Right)
      {
        X = workingArea.Right - dialogRect.Size.Width;
      }

      Y = ((parentWindowRect.top + parentWindowRect.bottom) - dialogRect.Size.Height) / 2;
      if (Y < workingArea.Top)
      {
        Y = workingArea.Top;
      }
      else if (Y + dialogRect.Size.Height > workingArea.Bottom)
      {
        Y = workingArea.Bottom - dialogRect.Size.Height;
      }

      // Only moves the dialog: size, Z order and activation stay, so the 0, 0 size arguments are
      // ignored.
      flags = SWP_NOSIZE | SWP_NOZORDER | SWP_NOACTIVATE;
      OleUiNativeMethods.SetWindowPos(new HandleRef(null, dialogHandle), OleUiNativeTypes.NullHandleRef, X, Y, 0, 0, flags);
    }

    #region Private fields
    /// <summary>
    /// Results of the last successful run, exposed through the read-only properties.
    /// </summary>
    private string fileName;
    private Guid classId;
    private string progId;
    private string caption;
    private int options;
    #endregion
  } // End OleInsertObjectDialog
} // End GrapeCity.ActiveReports.Design.Win.Internal
