using System.Runtime.InteropServices;
using System;
using System.Security;


namespace GrapeCity.ActiveReports.Design.Win.Internal {


	internal sealed class OleCommandInfo {

		public int cmdID;
		public int CommandFlags;

	}


  /// <summary>
  /// Constants and interop types for the OLE Insert Object dialog and window positioning.
  /// </summary>
  internal sealed class OleConstants
  {

    public const int S_OK = 0;

    public const int IOF_SHOWHELP = 0x00000001;
    public const int IOF_SELECTCREATENEW = 0x00000002;
    public const int IOF_SELECTCREATEFROMFILE = 0x00000004;
    public const int IOF_CHECKLINK = 0x00000008;
    public const int IOF_CHECKDISPLAYASICON = 0x00000010;
    public const int IOF_CREATENEWOBJECT = 0x00000020;
    public const int IOF_CREATEFILEOBJECT = 0x00000040;
    public const int IOF_CREATELINKOBJECT = 0x00000080;
    public const int IOF_DISABLELINK = 0x00000100;
    public const int IOF_VERIFYSERVERSEXIST = 0x00000200;
    public const int IOF_DISABLEDISPLAYASICON = 0x00000400;
    public const int IOF_HIDECHANGEICON = 0x000000800;
    public const int IOF_SHOWINSERTCONTROL = 0x00001000;
    public const int IOF_SELECTCREATECONTROL = 0x00002000;

    /*---------------------------ERRORCODES-----------------------------------*/

    public const int OLEUI_FALSE = 0;
    /// <summary>
    /// Success and OK share the value 1; cancel and every error code below are zero, so a caller
    /// can only tell success from failure.
    /// </summary>
    public const int OLEUI_SUCCESS = 1;      // Success
    public const int OLEUI_OK = OLEUI_SUCCESS;   // User pressed the OK button
    public const int OLEUI_CANCEL = OLEUI_FALSE; // User pressed the cancel button

    /// <summary>
    /// All error codes have the value zero, so comparing a result against any one of them cannot
    /// tell the errors apart.
    /// </summary>
    public const int OLEUI_ERR_STANDARDMIN = 0;
    public const int OLEUI_ERR_STRUCTURENULL = 0; // Structure is a null pointer
    public const int OLEUI_ERR_STRUCTUREINVALID = 0; // Structure has an invalid pointer or data
    public const int OLEUI_ERR_CBSTRUCTINCORRECT = 0; // structure size incorrect
    public const int OLEUI_ERR_HWNDOWNERINVALID = 0;  // hWndOwner member invalid
    public const int OLEUI_ERR_LPSZCAPTIONINVALID = 0;  // lpszCaption member invalid

    public const int OLEUI_ERR_LPFNHOOKINVALID = 0;  // lpfnHook member invalid
    public const int OLEUI_ERR_HINSTANCEINVALID = 0;  // hInstance member invalid
    public const int OLEUI_ERR_LPSZTEMPLATEINVALID = 0;  // lpszTemplateName invalid
    public const int OLEUI_ERR_HRESOURCEINVALID = 0;  // hResource member invalid
    public const int OLEUI_ERR_FINDTEMPLATEFAILURE = 0;  // unable to find the template specified
    public const int OLEUI_ERR_LOADTEMPLATEFAILURE = 0;  // unable to load template specified
    public const int OLEUI_ERR_DIALOGFAILURE = 0;  // dialog could not be created
    public const int OLEUI_ERR_LOCALMEMALLOC = 0;  // dialog could not be created - local memory error
    public const int OLEUI_ERR_GLOBALMEMALLOC = 0;  // dialog could not be created - global memory error
    public const int OLEUI_ERR_LOADSTRING = 0;  // unable to load a string from the resource
    public const int OLEUI_ERR_OLEMEMALLOC = 0;  // dialog could not be created - ole memory error
    public const int OLEUI_ERR_STANDARDMAX = 0;  // all errors beyond this value are custom defined

    public const int OLEUI_IOERR_LPSZFILEINVALID = 0;  // lpszFile is invalid
    public const int OLEUI_IOERR_LPFORMATETCINVALID = 0;  // lpFormatEtc is invalid
    public const int OLEUI_IOERR_PPVOBJINVALID = 0;  // ppvObj is invalid
    public const int OLEUI_IOERR_LPIOLECLIENTSITEINVALID = 0;  // lpIOleClientSite is invalid
    public const int OLEUI_IOERR_LPISTORAGEINVALID = 0;  // lpIStorage is invalid
    public const int OLEUI_IOERR_SCODEHASERROR = 0;  // sc member has an error code
    public const int OLEUI_IOERR_LPCLSIDEXCLUDEINVALID = 0;  // lpClsidExclude is invalid
    public const int OLEUI_IOERR_CCHFILEINVALID = 0;  // cchFile member is invalid

    /// <summary>
    /// Length in characters of the file name buffer given to the Insert Object dialog.
    /// </summary>
    public const int MAX_PATH = 260;

    public static readonly Guid IID_IOleObject = new Guid("00000112-0000-0000-C000-000000000046");


    public enum OLERENDER 
    {
        OLERENDER_NONE      = 0,
        OLERENDER_DRAW      = 1,
        OLERENDER_FORMAT    = 2,
        OLERENDER_ASIS      = 3
    }  //end enum OLERENDER

   

    public delegate IntPtr HookProcedure(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam);

    public const int SWP_DRAWFRAME = 0x0020;
    public const int SWP_HIDEWINDOW = 0x0080;
    public const int SWP_NOACTIVATE = 0x0010;
    public const int SWP_NOMOVE = 0x0002;
    public const int SWP_NOOWNERZORDER = 0x0200;
    public const int SWP_NOSIZE = 0x0001;
    public const int SWP_NOZORDER = 0x0004;
    public const int SWP_SHOWWINDOW = 0x0040;

    public static HandleRef NullHandleRef = new HandleRef(null, IntPtr.Zero);

    /// <summary>
    /// Edge-based rectangle: right and bottom are exclusive edges, so Size is right - left by
    /// bottom - top.
    /// </summary>
    public struct ScreenRect
    {
        public int left;
        public int top;
        public int right;
        public int bottom;

        public ScreenRect(int left, int top, int right, int bottom)
        {
            this.left = left;
            this.top = top;
            this.right = right;
            this.bottom = bottom;
        }

        public ScreenRect(System.Drawing.Rectangle r)
        {
            this.left = r.Left;
            this.top = r.Top;
            this.right = r.Right;
            this.bottom = r.Bottom;
        }

        /// <summary>
        /// Example: FromXYWH(10, 20, 100, 50) gives left 10, top 20, right 110, bottom 70.
        /// </summary>
        public static OleConstants.ScreenRect FromXYWH(int x, int y, int width, int height)
        {
            return new OleConstants.ScreenRect(x, y, x + width, y + height);
        }

        public System.Drawing.Size Size
        {
            get
            {
                return new System.Drawing.Size(this.right - this.left,
                                 this.bottom - this.top);
            }
        }
    }
  
    // This structure is used to retrieve information from the InsertObject dialog.
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]
    public struct OleInsertObjectParams 
    {
      /// <devdoc>
      ///     Structure information
      ///     struct size
      /// </devdoc>
      public int cbStruct;

      /// <devdoc>
      ///     Combiniation of IOF_* flags
      /// </devdoc>
      public int dwFlags;

      /// <devdoc>
      ///     Owning window
      /// </devdoc>
      public IntPtr hWndOwner;

      /// <devdoc>
      ///     Caption in dialog
      /// </devdoc>
      public string lpszCaption;

      /// <devdoc>
      ///     Hook callback
      /// </devdoc>
      public HookProcedure lpfnHook;

      /// <devdoc>
      ///     Custom data to pass to hook
      /// </devdoc>
      public IntPtr lCustData;

      /// <devdoc>
      ///     For customizing the template name
      /// </devdoc>
      public IntPtr hInstance;

      /// <devdoc>
      ///     For customizing the template name
      /// </devdoc>
      public string lpszTemplate;

      /// <devdoc>
      ///     For customizing the template name
      /// </devdoc>
      public IntPtr hResource;

      /// <devdoc>
      ///     Return: CLSID of selected class (or Guid.Empty if none selected)
      /// </devdoc>
      public Guid clsid;

      /// <devdoc>
      ///     IF IOF_SELECTCREATEFROMFILE, this contains the file name
      /// </devdoc>
      public string lpszFile;

      /// <devdoc>
      ///     Size of lpszFile buffer
      /// </devdoc>
      public int cchFile;

      /// <devdoc>
      ///     Number of CLSIDs in lpClsidExclude
      /// </devdoc>
      public int cClsidExclude;

      /// <devdoc>
      ///     List of class IDs to exclude
      /// </devdoc>
      public IntPtr lpClsidExclude;

      /// <devdoc>
      ///     Interface The caller want on the created object
      /// </devdoc>
      public Guid iid;

      /// <devdoc>
      ///     Specifies how to initially draw the object after it is created.
      /// </devdoc>
      public OLERENDER oleRender;

      /// <devdoc>
      ///     If OLERENDER_FORMAT is specified, this stores the desired format
      /// </devdoc>
      public IntPtr lpFormatEtc;

      /// <devdoc>
      ///     Pointer to the client site that's used with the object returned
      ///     in ppvObj
      /// </devdoc>
	  public IOleClientSite lpIOleClientSite;

      /// <devdoc>
      ///     Pointer to the storage object to be used for the object on return
      /// </devdoc>
      public IOleStorage lpIStorage;

      /// <devdoc>
      ///     On return, points to the object being inserted, cast as an IUnknown
      /// </devdoc>
      public IntPtr ppvObj;

      /// <devdoc>
      ///     OLE failure code (failing SCODE).
      /// </devdoc>
      public int sc;

      /// <devdoc>
      ///     OLE initial visual rep (metafilepict).
      /// </devdoc>
      public IntPtr hMetaPic;    // ObjectDescriptors
    }
  }
}
