/*
 * Wraps the Windows OLE Insert Object dialog as a WinForms common dialog. Show stores the caption
 * and calls RunDialog, which fills the native parameter block from Options and Caption and runs
 * the dialog. On OK, RunDialog reads the returned flags, file name, class id and ProgID back into
 * fields exposed by read-only properties. HookProc centers the dialog over its parent, or over the
 * screen, when the dialog initializes.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using WindowHelper2 = GrapeCity.ActiveReports.Viewer.Win.WindowHelper;

namespace GrapeCity.ActiveReports.Design.Win.Internal 
{
  internal class OleInsertObjectDialog : System.Windows.Forms.CommonDialog 
	{
		private string _fileName;
		private Guid _classId;
		private string _progId;
		private string _caption;
		/// <summary>
		/// Bitmask of OleConstants.IOF_* flags, sent to the dialog and replaced by the flags it
		/// returns.
		/// </summary>
		private int _options;
		

		public OleInsertObjectDialog() 
		{
			Reset();
		}

		public string FileName 
		{
			get
			{
				return _fileName;
			}
		}

		public Guid ClassID 
		{
			get
			{
				return _classId;
			}
		}

		public string ProgID 
		{
			get
			{
				return _progId;
			}
		}



		public string Caption 
		{
			get
			{
				return this._caption;
			}

			set
			{
				this._caption = value;
			}
		}

		public int Options 
		{
			get
			{
				return this._options;
			}

			set
			{
				this._options = value;
			}
		}
		private bool GetOption(int option) 
		{
			// True only when every bit of option is set, so a multi-bit mask needs all of its
			// bits.
			return (_options & option) == option;
		}
		public override void Reset() 
		{
			// Opens the dialog on the create-new choice with linking and display-as-icon disabled.
			// Caption is not touched here.
			_options = OleConstants.IOF_SELECTCREATENEW | OleConstants.IOF_DISABLELINK | OleConstants.IOF_DISABLEDISPLAYASICON;
			_fileName = String.Empty;
			_classId = Guid.Empty;
			_progId = String.Empty;
		}

		// Create an OLE object using the OS Shell dialog box.
		protected override bool RunDialog(IntPtr hWndOwner) 
		{
			// create a callback delegate
			OleConstants.HookProcedure hookproc = new OleConstants.HookProcedure(this.HookProc);

			// set up the struct that describes the dialog
			OleConstants.OleInsertObjectParams io  = new OleConstants.OleInsertObjectParams();
			io.cbStruct		= Marshal.SizeOf(typeof(OleConstants.OleInsertObjectParams));
			io.dwFlags		= this.Options;
			// Routes the dialog's messages to HookProc. The delegate stays reachable through io,
			// which is read again after the call.
			io.lpfnHook		= hookproc;
			io.hWndOwner	= hWndOwner;
			io.lpszCaption	= this.Caption;
			io.iid			= OleConstants.IID_IOleObject;
			io.oleRender	= OleConstants.OLERENDER.OLERENDER_DRAW;
			// Preallocates a MAX_PATH buffer of nul characters for the chosen file name, and
			// cchFile tells the dialog that size.
			io.lpszFile		= new String('\0', OleConstants.MAX_PATH);
			io.cchFile		= OleConstants.MAX_PATH;
			io.cClsidExclude = 0;
			io.lpClsidExclude = IntPtr.Zero;
			io.hInstance	= IntPtr.Zero;
			io.hMetaPic		= IntPtr.Zero;
			io.hResource	= IntPtr.Zero;
			io.lCustData	= hWndOwner;
			io.lpFormatEtc	= IntPtr.Zero;

			io.clsid		= Guid.Empty;
			io.lpszTemplate = null;
			io.lpIOleClientSite	= null;
			io.lpIStorage	= null;

			try 
			{
				// create storage for callback to store ppvobject
				io.ppvObj = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(IntPtr)));


				// call the insert object dialog
				int result = (NativeMethods2.OleUIInsertObject(ref io));

				
				// Cancel and any other non-OK result return false here, and the finally block
				// still frees ppvObj.
				if (result != OleConstants.OLEUI_OK) 
				{
					return false;	// host reported problem - abort now.
				}
			}
			finally 
			{
				// free callback storage
				Marshal.FreeHGlobal(io.ppvObj);
			}

			// read back options.
			_options = io.dwFlags;

			// retrieve the name of the selected file
			// or the class id of the selected server
			if (GetOption(OleConstants.IOF_SELECTCREATEFROMFILE)) 
			{
				// This branch runs only when the returned flags show create-from-file. The class
				// id then comes from GetClassFile on that file, not from io.clsid.
				_fileName = io.lpszFile;
				Guid tmpGuid;
				NativeMethods2.GetClassFile(_fileName, out tmpGuid);
				_classId = tmpGuid;
			}
			else 
			{
				_classId = io.clsid;
			}

			string progId;
			// The ProgID is looked up only for a non-empty class id and kept only when the call
			// returns zero. Otherwise _progId keeps its earlier value.
			if(_classId != Guid.Empty && NativeMethods2.ProgIDFromCLSID(ref _classId, out progId) == 0)
				this._progId = progId;

			return true;
		}

		public bool Show(string caption, IntPtr hWndOwner) 
		{

			_caption = caption;

			return RunDialog(hWndOwner);
		}

		protected override IntPtr HookProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam) 
		{
			// WM_INITDIALOG
			if (msg == 0x0110) 
			{
				// Centers the dialog over its parent once, when it is first initialized.
				MoveToParentCenter(NativeMethods2.GetParent(hWnd), hWnd);
				return IntPtr.Zero;
			}
			else 
			{
				return base.HookProc(hWnd, msg, wParam, lParam);
			}
		}

		private void MoveToParentCenter(IntPtr parent, IntPtr target) 
		{
			var targetSize = WindowHelper2.GetWindowRectangle(target);
			// Clamping uses the bounds of the screen that holds the dialog's top-left corner.
			var targetScreenBounds = System.Windows.Forms.Screen.GetBounds(new System.Drawing.Point(targetSize.Left, targetSize.Top));
			OleConstants.ScreenRect parentRect = new OleConstants.ScreenRect();

			int x, y;
			// With NOSIZE, SetWindowPos ignores the zero width and height passed below, and the
			// other two flags leave activation and Z order unchanged.
			const int flags = OleConstants.SWP_NOSIZE | OleConstants.SWP_NOACTIVATE | OleConstants.SWP_NOZORDER;

			if (parent == IntPtr.Zero)		// if there is no parent, center on the screen
			{
				parentRect.left = targetScreenBounds.Left;
				parentRect.right = targetScreenBounds.Right;
				parentRect.top = targetScreenBounds.Top;
				parentRect.bottom = targetScreenBounds.Bottom;
			}
			else
			{
				var parentSize = WindowHelper2.GetWindowRectangle(parent);
				parentRect.left = parentSize.Left;
				parentRect.right = parentSize.Right;
				parentRect.top = parentSize.Top;
				parentRect.bottom = parentSize.Bottom;
			}

			// Centers the dialog on the parent rectangle. For example, a parent spanning 100..900
			// and a dialog width of 400 give x = (100 + 900 - 400) / 2 = 300, so the dialog spans
			// 300..700. The value is then pulled back inside the screen.
			x = ((parentRect.left + parentRect.right) - targetSize.Size.Width) / 2;
			if (x < targetScreenBounds.Left)
				x = targetScreenBounds.Left;
			else if (x + targetSize.Size.Width > targetScreenBounds.Right)
				x = targetScreenBounds.Right - targetSize.Size.Width;

			y = ((parentRect.top + parentRect.bottom) - targetSize.Size.Height) / 2;
			if (y < targetScreenBounds.Top)
				y = targetScreenBounds.Top;
			else if (y + targetSize.Size.Height > targetScreenBounds.Bottom)
				y = targetScreenBounds.Bottom - targetSize.Size.Height;

			NativeMethods2.SetWindowPos(new HandleRef(null, target), OleConstants.NullHandleRef, x, y, 0, 0, flags);
						
		}
	}//class
}
