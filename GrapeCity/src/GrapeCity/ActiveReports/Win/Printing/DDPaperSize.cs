/*
 * Describes a paper size and, through the custom-size constructor, registers that size with a
 * named Windows printer. On NT-family systems it opens the printer through the spooler, deletes
 * any form with the same name, and adds a form that covers the whole sheet, closing the printer
 * handle on every exit from the inner block. On other platforms it instead creates a device
 * context for the printer and resets it with a device mode that asks for a user-defined paper
 * width and length. The nested structures mirror the native layouts that these calls marshal.
 */
using System;
using System.ComponentModel;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Security;
using System.Text;

namespace GrapeCity.ActiveReports.Win.Printing
{
	/// <summary>
	/// PaperSize class which includes managed wrappers for Win32 API functions like DeleteForm,
	/// AddForm etc for adding new custom paper sizes to the printer.
	/// </summary>
	public class DDPaperSize : PaperSize
	{
		/// <summary>
		/// Constructor which calls PaperSize constructor with the specified arguments.
		/// </summary>
		/// <param name="kind"></param>
		/// <param name="name"></param>
		/// <param name="width"></param>
		/// <param name="height"></param>
		public DDPaperSize(PaperKind kind, string name, int width, int height)
			: base(name, width, height)
		{
			// Kind and RawKind get the same value here, so a caller reading either one sees the
			// kind passed in. Width and height go to the base unchanged, which holds them in
			// hundredths of an inch.
			this.Kind = kind;
			this.RawKind = (int)kind;
		}

		/// <summary>
		/// Constructor callin PaperSize constructor and adds the custom paper size to the specified printer.
		/// </summary>
		/// <param name="printerName">name of the printer</param>
		/// <param name="paperName">name of the custom paper</param>
		/// <param name="width">width of the paper</param>
		/// <param name="height">height of the paper</param>
		public DDPaperSize(string printerName, string paperName, float width, float height)
			: base(paperName, (int)(width * 100f + 0.5f), (int)(height * 100f + 0.5f))
		{
			// Width and height arrive in inches and are rounded to the nearest hundredth for the
			// base. For example, 2.337 becomes 233.7 + 0.5 = 234.2, which is truncated to 234.
			this.Kind = PaperKind.Custom;
			this.RawKind = 0;
			// The form is registered during construction. Creating this object therefore changes
			// the printer's form list, and it throws ApplicationException if the printer cannot be
			// opened or the form cannot be added.
			AddCustomPaperSize(printerName, paperName, width, height);
		}

		#region DLLImports
		/// <summary>
		/// The handle returned through hPrinter stays open until it is passed to ClosePrinter.
		/// </summary>
		[DllImport("winspool.Drv", EntryPoint = "OpenPrinter", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = false,
			CallingConvention = CallingConvention.StdCall)]
		[SuppressUnmanagedCodeSecurity]
		internal static extern bool OpenPrinter([MarshalAs(UnmanagedType.LPTStr)]string szPrinter, out IntPtr hPrinter, ref PrinterDefaults pd);

		[DllImport("winspool.Drv", EntryPoint = "ClosePrinter", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = false,
			CallingConvention = CallingConvention.StdCall)]
		[SuppressUnmanagedCodeSecurity]
		internal static extern bool ClosePrinter(IntPtr hPrinter);


		/// <summary>
		/// Level 1 tells the spooler to read pg as the FORM_INFO_1 layout that FormInfo mirrors.
		/// The call returns false when the form cannot be added.
		/// </summary>
		[DllImport("Winspool.Drv", EntryPoint = "AddForm", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = false,
			 CallingConvention = CallingConvention.StdCall)]
		[SuppressUnmanagedCodeSecurity]
		internal static extern bool AddForm(IntPtr hPrinter, [MarshalAs(UnmanagedType.I4)]int level, ref FormInfo pg);

		/// <summary>
		/// Returns false when the printer has no form with that name.
		/// </summary>
		[DllImport("Winspool.Drv", EntryPoint = "DeleteForm", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = false,
			 CallingConvention = CallingConvention.StdCall)]
		[SuppressUnmanagedCodeSecurity]
		internal static extern bool DeleteForm(IntPtr hPrinter, [MarshalAs(UnmanagedType.LPTStr)]string pFormName);


		[DllImport("Kernel32.dll", EntryPoint = "GetLastError", SetLastError = false, ExactSpelling = true,
			 CallingConvention = CallingConvention.StdCall)]
		[SuppressUnmanagedCodeSecurity]
		internal static extern int GetLastError();

		[DllImport("Gdi32.dll", EntryPoint = "CreateDC", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = false,
			 CallingConvention = CallingConvention.StdCall)]
		[SuppressUnmanagedCodeSecurity]
		internal static extern IntPtr CreateDC(
		[MarshalAs(UnmanagedType.LPTStr)]string lpszDriver,
		[MarshalAs(UnmanagedType.LPTStr)]string lpszDevice,
		[MarshalAs(UnmanagedType.LPTStr)]string lpszOutput,
		ref DeviceMode lpInitData);

		/// <summary>
		/// Applies a device mode to an existing device context. It is only used in the non-NT path.
		/// </summary>
		[DllImport("Gdi32.dll", EntryPoint = "ResetDC", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = false,
			 CallingConvention = CallingConvention.StdCall)]
		[SuppressUnmanagedCodeSecurity]
		internal static extern IntPtr ResetDC(IntPtr hdc, ref DeviceMode lpInitData);

		[DllImport("Gdi32.dll", EntryPoint = "DeleteDC", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = false,
			 CallingConvention = CallingConvention.StdCall)]
		[SuppressUnmanagedCodeSecurity]
		internal static extern bool DeleteDC(IntPtr hDC);
		#endregion

		#region Structure definations for Win32 API calls
		/// <summary>
		/// Sequential layout marshals fields by position, so the field order and types in these
		/// structures must match the native ones. Inserting or reordering a field would misalign
		/// every member after it.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		internal struct PrinterDefaults
		{
			[MarshalAs(UnmanagedType.LPTStr)]
			public String pDatatype;
			public IntPtr pDevMode;
			[MarshalAs(UnmanagedType.I4)]
			public int DesiredAccess;
		}
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		internal struct FormSize
		{
			public int width;
			public int height;
		}
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		internal struct FormRectangle
		{
			public int left;
			public int top;
			public int right;
			public int bottom;
		}
		/// <summary>
		/// Size and ImageableArea are in thousandths of a millimetre, as filled in by
		/// AddCustomPaperSize.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		internal struct FormInfo
		{
			[MarshalAs(UnmanagedType.I4)]
			public int Flags;
			[MarshalAs(UnmanagedType.LPTStr)]
			public String pName;
			public FormSize Size;
			public FormRectangle ImageableArea;
		}
		/// <summary>
		/// dmDeviceName and dmFormName are fixed 32-character buffers inside the structure, so
		/// longer strings are cut to fit.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		internal struct DeviceMode
		{
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
			public String dmDeviceName;
			[MarshalAs(UnmanagedType.U2)]
			public Int16 dmSpecVersion;
			[MarshalAs(UnmanagedType.U2)]
			public Int16 dmDriverVersion;
			[MarshalAs(UnmanagedType.U2)]
			public Int16 dmSize;
			[MarshalAs(UnmanagedType.U2)]
			public Int16 dmDriverExtra;
			[MarshalAs(UnmanagedType.U4)]
			public int dmFields;
			[MarshalAs(UnmanagedType.I2)]
			public Int16 dmOrientation;
			[MarshalAs(UnmanagedType.I2)]
			public Int16 dmPaperSize;
			[MarshalAs(UnmanagedType.I2)]
			public Int16 dmPaperLength;
			[MarshalAs(UnmanagedType.I2)]
			public Int16 dmPaperWidth;
			[MarshalAs(UnmanagedType.I2)]
			public Int16 dmScale;
			[MarshalAs(UnmanagedType.I2)]
			public Int16 dmCopies;
			[MarshalAs(UnmanagedType.I2)]
			public Int16 dmDefaultSource;
			[MarshalAs(UnmanagedType.I2)]
			public Int16 dmPrintQuality;
			[MarshalAs(UnmanagedType.I2)]
			public Int16 dmColor;
			[MarshalAs(UnmanagedType.I2)]
			public Int16 dmDuplex;
			[MarshalAs(UnmanagedType.I2)]
			public Int16 dmYResolution;
			[MarshalAs(UnmanagedType.I2)]
			public Int16 dmTTOption;
			[MarshalAs(UnmanagedType.I2)]
			public Int16 dmCollate;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
			public String dmFormName;
			[MarshalAs(UnmanagedType.U2)]
			public Int16 dmLogPixels;
			[MarshalAs(UnmanagedType.U4)]
			public int dmBitsPerPel;
			[MarshalAs(UnmanagedType.U4)]
			public int dmPelsWidth;
			[MarshalAs(UnmanagedType.U4)]
			public int dmPelsHeight;
			[MarshalAs(UnmanagedType.U4)]
			public int dmNup;
			[MarshalAs(UnmanagedType.U4)]
			public int dmDisplayFrequency;
			[MarshalAs(UnmanagedType.U4)]
			public int dmICMMethod;
			[MarshalAs(UnmanagedType.U4)]
			public int dmICMIntent;
			[MarshalAs(UnmanagedType.U4)]
			public int dmMediaType;
			[MarshalAs(UnmanagedType.U4)]
			public int dmDitherType;
			[MarshalAs(UnmanagedType.U4)]
			public int dmReserved1;
			[MarshalAs(UnmanagedType.U4)]
			public int dmReserved2;
		}
		#endregion

		#region private methods
		/// <summary>
		/// Chooses between the spooler form path and the device-context path by platform. Failures
		/// in the form path surface as ApplicationException carrying the Win32 error number.
		/// </summary>
		internal void AddCustomPaperSize(string printerName, string paperName, float paperWidth, float paperHeight)
		{
			IntPtr hDC = IntPtr.Zero;
			try
			{
				(new SecurityPermission(SecurityPermissionFlag.UnmanagedCode)).Demand();
				// The permission demand runs before any native call, so a caller without
				// unmanaged-code permission gets SecurityException, which the outer catch
				// rethrows.
				if (Environment.OSVersion.Platform == System.PlatformID.Win32NT)
				{
					PrinterDefaults pd = new PrinterDefaults();
					pd.pDatatype = null;
					pd.pDevMode = IntPtr.Zero;

					const int PRINTER_ACCESS_USE = 0x00000008;
					pd.DesiredAccess = PRINTER_ACCESS_USE;
					IntPtr hPrinter;
					if (OpenPrinter(printerName, out hPrinter, ref pd))
					{
						// A Win32Exception raised in this block is caught and dropped, and the
						// method then returns normally.
						try
						{
							// Removes any form already registered under this name, so AddForm does
							// not fail on a duplicate. The result is ignored, so a name that is
							// not yet present does no harm.
							DeleteForm(hPrinter, paperName);
							FormInfo pg = new FormInfo();
							pg.Flags = 0;
							pg.pName = paperName;
							//size has 1/1000 MM measure units..
							pg.Size.width = (int)(paperWidth * 2.54 * 10000);
							// For an 11-inch sheet the height is 11 × 2.54 × 10000 = 279400.
							pg.Size.height = (int)(paperHeight * 2.54 * 10000);
							// The imageable area spans the whole sheet, so the form defines no
							// margins.
							pg.ImageableArea.left = 0;
							pg.ImageableArea.right = pg.Size.width;
							pg.ImageableArea.top = 0;
							pg.ImageableArea.bottom = pg.Size.height;
							if (!AddForm(hPrinter, 1, ref pg))
							{
								StringBuilder strBuiler = new StringBuilder();
								strBuiler.AppendFormat("Failed to add the custom paper size to the printer {0}, System error number: {1}", paperName, GetLastError());
								throw new ApplicationException(strBuiler.ToString());
							}
						}
						catch (Win32Exception)
						{
						}
						finally
						{
							// Runs whether AddForm succeeds or throws, so the spooler handle is
							// released before an ApplicationException leaves the method.
							ClosePrinter(hPrinter);
						}
					}
					else
					{
						StringBuilder strBuiler = new StringBuilder();
						strBuiler.AppendFormat("Failed to open the {0} printer, System error number: {1}", printerName, GetLastError());
						throw new ApplicationException(strBuiler.ToString());
					}
				}
				else
				{
					// ph starts zeroed, so after the OR below only the three paper flags are set
					// in dmFields.
					DeviceMode ph = new DeviceMode();
					hDC = CreateDC(null, printerName, null, ref ph);
					if (hDC != IntPtr.Zero)
					{
						ph.dmFields = ph.dmFields | /*DM_PAPERSIZE | DM_PAPERLENGTH | DM_PAPERWIDTH */0x00000002 | 0x00000004 | 0x00000008;
						ph.dmPaperSize = /*DMPAPER_USER*/256;
						// Device mode sizes use tenths of a millimetre: 8.5 inches gives 2159,
						// which fits in 16 bits.
						ph.dmPaperWidth = (Int16)(paperWidth * 2.54 * 100);
						// The Int16 cast is unchecked, so a side longer than about 129 inches
						// (32767 tenths of a millimetre) wraps to a negative value.
						ph.dmPaperLength = (Int16)(paperHeight * 2.54 * 100);
						ResetDC(hDC, ref ph);
						// The context is deleted straight after the reset, so the new device mode
						// lasts only as long as that context. No form is added to the printer in
						// this branch.
						DeleteDC(hDC);
					}
				}
			}
			catch (System.Security.SecurityException se)
			{
				throw se;
			}
		}
		#endregion

		/// <summary>
		/// Returns paper size kind
		/// </summary>
		public PaperKind Kind { get; private set; }
	}
}
