/*
 * Registers a custom paper size with a Windows printer and exposes it as a System.Drawing
 * PaperSize. One constructor only records a predefined paper kind. The other converts inch
 * dimensions to the hundredths of an inch the base class stores, then calls AddCustomPaperSize. On
 * Windows NT platforms that method opens the printer through winspool, replaces any form of the
 * same name and adds a user form. On other platforms it applies the size to a device context
 * created for the printer. The nested structs mirror the Win32 DEVMODE, PRINTER_DEFAULTS and
 * FORM_INFO_1 layouts used by the P/Invoke calls.
 */
using System;
using System.ComponentModel;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using System.Text;
using static System.Environment;

namespace GrapeCity.ActiveReports.Win.Printing
{
	public class DDPaperSize : System.Drawing.Printing.PaperSize
	{
		/// <summary>
		/// Passed as DesiredAccess when the printer is opened.
		/// </summary>
		private const int PRINTER_ACCESS_USE = 8;
		private const int FORM_USER = 0;
		/// <summary>
		/// These bits are OR'd into dmFields so the driver reads the paper size, width and length
		/// members; DMPAPER_USER marks the size as user-defined.
		/// </summary>
		private const int DM_PAPERSIZE = 0x2;
		private const int DM_PAPERLENGTH = 0x4;
		private const int DM_PAPERWIDTH = 0x8;
		private const short DMPAPER_USER = 256;

		/// <summary>
		/// Marshalled field by field in the Win32 DEVMODE order, so the order and sizes of these
		/// fields must not change.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		internal struct structDevMode
		{
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
			public string dmDeviceName;
			[MarshalAs(UnmanagedType.U2)]
			public short dmSpecVersion;
			[MarshalAs(UnmanagedType.U2)]
			public short dmDriverVersion;
			[MarshalAs(UnmanagedType.U2)]
			public short dmSize;
			[MarshalAs(UnmanagedType.U2)]
			public short dmDriverExtra;
			[MarshalAs(UnmanagedType.U4)]
			public int dmFields;
			[MarshalAs(UnmanagedType.I2)]
			public short dmOrientation;
			[MarshalAs(UnmanagedType.I2)]
			public short dmPaperSize;
			[MarshalAs(UnmanagedType.I2)]
			public short dmPaperLength;
			[MarshalAs(UnmanagedType.I2)]
			public short dmPaperWidth;
			[MarshalAs(UnmanagedType.I2)]
			public short dmScale;
			[MarshalAs(UnmanagedType.I2)]
			public short dmCopies;
			[MarshalAs(UnmanagedType.I2)]
			public short dmDefaultSource;
			[MarshalAs(UnmanagedType.I2)]
			public short dmPrintQuality;
			[MarshalAs(UnmanagedType.I2)]
			public short dmColor;
			[MarshalAs(UnmanagedType.I2)]
			public short dmDuplex;
			[MarshalAs(UnmanagedType.I2)]
			public short dmYResolution;
			[MarshalAs(UnmanagedType.I2)]
			public short dmTTOption;
			[MarshalAs(UnmanagedType.I2)]
			public short dmCollate;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
			public string dmFormName;
			[MarshalAs(UnmanagedType.U2)]
			public short dmLogPixels;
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

		/// <summary>
		/// Passed by reference to OpenPrinter. Only DesiredAccess is set; there is no data type and
		/// no DEVMODE.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		internal struct structPrinterDefaults
		{
			[MarshalAs(UnmanagedType.LPTStr)]
			public string pDatatype;
			public IntPtr pDevMode;
			[MarshalAs(UnmanagedType.I4)]
			public int DesiredAccess;
		}


		/// <summary>
		/// Level 1 form record for AddForm; AddCustomPaperSize fills in Size and ImageableArea.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		internal struct structFormInfo1
		{
			[MarshalAs(UnmanagedType.I4)]
			public int Flags;
			[MarshalAs(UnmanagedType.LPTStr)]
			public string pName;
			public structSize Size;
			public structRect ImageableArea;
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		internal struct structSize
		{
			public int width;
			public int height;
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		internal struct structRect
		{
			public int left;
			public int top;
			public int right;
			public int bottom;
		}

		/// <summary>
		/// Printer and form functions from winspool, used on the NT path.
		/// </summary>
		[DllImport("winspool.Drv", EntryPoint = "OpenPrinter", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = false, CallingConvention = CallingConvention.StdCall), SuppressUnmanagedCodeSecurity]
		internal static extern bool OpenPrinter([MarshalAs(UnmanagedType.LPTStr)] string szPrinter, out IntPtr hPrinter, ref structPrinterDefaults pd);

		[DllImport("winspool.Drv", EntryPoint = "ClosePrinter", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = false, CallingConvention = CallingConvention.StdCall), SuppressUnmanagedCodeSecurity]
		internal static extern bool ClosePrinter(IntPtr hPrinter);

		[DllImport("Winspool.Drv", EntryPoint = "AddForm", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = false, CallingConvention = CallingConvention.StdCall), SuppressUnmanagedCodeSecurity]
		internal static extern bool AddForm(IntPtr phPrinter, [MarshalAs(UnmanagedType.I4)] int level, ref structFormInfo1 form);

		[DllImport("Winspool.Drv", EntryPoint = "DeleteForm", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = false, CallingConvention = CallingConvention.StdCall), SuppressUnmanagedCodeSecurity]
		internal static extern bool DeleteForm(IntPtr phPrinter, [MarshalAs(UnmanagedType.LPTStr)] string pName);

		[DllImport("Kernel32.dll", EntryPoint = "GetLastError", ExactSpelling = true, CallingConvention = CallingConvention.StdCall), SuppressUnmanagedCodeSecurity]
		internal static extern int GetLastError();

		/// <summary>
		/// GDI device context functions, used on the non-NT path.
		/// </summary>
		[DllImport("Gdi32.dll", EntryPoint = "CreateDC", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = false, CallingConvention = CallingConvention.StdCall), SuppressUnmanagedCodeSecurity]
		internal static extern IntPtr CreateDC([MarshalAs(UnmanagedType.LPTStr)] string pDrivername, [MarshalAs(UnmanagedType.LPTStr)] string pName, [MarshalAs(UnmanagedType.LPTStr)] string pOutput, ref structDevMode pDevMode);

		[DllImport("Gdi32.dll", EntryPoint = "ResetDC", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = false, CallingConvention = CallingConvention.StdCall), SuppressUnmanagedCodeSecurity]
		internal static extern IntPtr ResetDC(IntPtr hdc, ref structDevMode lpInitData);

		[DllImport("Gdi32.dll", EntryPoint = "DeleteDC", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = false, CallingConvention = CallingConvention.StdCall), SuppressUnmanagedCodeSecurity]
		internal static extern bool DeleteDC(IntPtr hdc);

		/// <summary>
		/// Wraps a predefined paper kind. Width and height go to the base unchanged, RawKind takes
		/// the enum's numeric value, and no printer is touched.
		/// </summary>
		public DDPaperSize( PaperKind kind, string name, int width, int height) : base( name, width, height)
		{
			Kind=kind;
			RawKind = ( int )kind;
		}

		/// <summary>
		/// Width and height arrive in inches and are rounded to hundredths for the base: 4.125 in
		/// gives 412.5 + 0.5 = 413. Constructing also registers the form with the named printer, so
		/// it throws if the printer cannot be opened or the form cannot be added.
		/// </summary>
		public DDPaperSize( string printerName, string paperName, float width, float height ) : base( paperName, ( int ) ( width * 100f + 0.5f ), ( int ) ( height * 100f + 0.5f ) )
		{
			Kind = PaperKind.Custom;
			// A raw kind of 0 is the numeric value of PaperKind.Custom, which matches Kind.
			RawKind = 0;
			AddCustomPaperSize(printerName, paperName, width, height);
		}

		public PaperKind Kind { get; private set; }

		/// <summary>
		/// Adds a custom paper size form to the printer
		/// </summary>
		/// <param name="printerName">Printer Name</param>
		/// <param name="paperName">Paper Name</param>
		/// <param name="width">Width in inches</param>
		/// <param name="height">Height in inches</param>
		internal void AddCustomPaperSize(string printerName, string paperName, float width, float height)
		{
			var hdc = IntPtr.Zero;
			try
			{
				// Demand unmanaged permission for this call
				SecurityPermission sp = new SecurityPermission(SecurityPermissionFlag.UnmanagedCode);
				sp.Demand();

				// Environment.OSVersion.Platform chooses the route: NT uses printer forms, and any
				// other platform falls back to the device context.
				if (PlatformID.Win32NT == OSVersion.Platform)
				{
					// Build the structure to open the specific printer with propper access
					structPrinterDefaults defaults = new structPrinterDefaults();
					defaults.pDatatype = null;
					defaults.pDevMode = IntPtr.Zero;
					defaults.DesiredAccess = PRINTER_ACCESS_USE;

					//  Open this printer with appropriate access.
					//  if successful, then we will have a handle to the printer
					//  as represented by an IntPtr.
					if (OpenPrinter(printerName, out IntPtr ptrPrinter, ref defaults))
					{
						// Deleting first lets a form of the same name be replaced with new
						// dimensions. Its result is ignored, so a missing form is not an error.
						try
						{
							// Try to delete any old custom paper size of the same name
							DeleteForm(ptrPrinter, paperName);
							// Create paper size struct 
							var pPaperSize = new structFormInfo1();
							pPaperSize.Flags = FORM_USER;
							pPaperSize.pName = paperName;
							// form sizes are measured in 0.001 mm units
							pPaperSize.Size.width = ( int ) ( width * 2.54 * 10000.0 );
							pPaperSize.Size.height = ( int ) ( height * 2.54 * 10000.0 );
							// The imageable area covers the whole sheet, leaving no margins.
							pPaperSize.ImageableArea.left = 0;
							pPaperSize.ImageableArea.right = pPaperSize.Size.width;
							pPaperSize.ImageableArea.top = 0;
							pPaperSize.ImageableArea.bottom = pPaperSize.Size.height;
							// Level 1 matches the structFormInfo1 layout. On failure an
							// ApplicationException carries the printer name and error number.
							// Because it is not a Win32Exception, the catch below lets it pass,
							// and it propagates after the printer is closed.
							if (!AddForm(ptrPrinter, 1, ref pPaperSize))
							{
								StringBuilder strbuf = new StringBuilder();
								strbuf.AppendFormat("Failed to add the custom paper size to the printer {0}, "
								  + "System error number: {1}", printerName, GetLastError());
								throw new ApplicationException(strbuf.ToString());
							}
						}
						catch (Win32Exception)
						{
						}
						finally
						{
							// Runs whether AddForm succeeded, failed or threw, so the handle from
							// OpenPrinter is always released.
							ClosePrinter(ptrPrinter);
						}
					}
					else
					{
						// Reached when OpenPrinter fails. No handle exists, so nothing needs
						// closing before the throw.
						StringBuilder strbuf = new StringBuilder();
						strbuf.AppendFormat("Failed to open the {0} printer, "
											  + "System error number: {1}", printerName, GetLastError());
						throw new ApplicationException(strbuf.ToString());
					}
				}
				else
				{
					// The DEVMODE starts zeroed and is passed to CreateDC with the printer's name.
					// Only its paper fields are set afterwards.
					structDevMode pDevMode = new structDevMode();
					hdc = CreateDC(null, printerName, null, ref pDevMode);
					if (hdc != IntPtr.Zero)
					{
						pDevMode.dmFields = DM_PAPERSIZE | DM_PAPERWIDTH | DM_PAPERLENGTH;
						pDevMode.dmPaperSize = DMPAPER_USER;
						// Device mode sizes are measured in 0.1 mm units.
						pDevMode.dmPaperWidth = (short)(width * 2.54 * 100.0);
						pDevMode.dmPaperLength = (short)(height * 2.54 * 100.0);
						// ResetDC applies the new paper size to the context, then DeleteDC
						// releases it. Neither return value is checked. If CreateDC returns zero,
						// nothing is applied and no error is raised.
						ResetDC(hdc, ref pDevMode);
						DeleteDC(hdc);
					}
				}
			}
			catch (SecurityException secEx)
			{
				// A failed permission Demand is rethrown to the caller; no other exception type is
				// caught here.
				throw secEx;
			}
		}
	}
}
