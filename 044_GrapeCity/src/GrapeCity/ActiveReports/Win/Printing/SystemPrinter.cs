/*
 * Drives a Windows print job through GDI and the spooler directly, rather than through
 * PrintDocument events. The caller calls StartJob, then repeats StartPage, draws on Graphics and
 * calls EndPage, and finishes with EndJob or AbortJob. Settings live in one lazily created
 * PrinterSettings that most properties read and write, and Landscape and PaperSource also push a
 * DEVMODE into an open device context. The HDC and its Graphics are shared state: CreateHdc sets
 * them and ReleaseDc and EndJob clear them. The Hdc guard makes page, escape and end calls throw
 * before StartJob, and Port goes through nested wrappers over OpenPrinter and
 * GetPrinter/SetPrinter level 2.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Win.Internal;

namespace GrapeCity.ActiveReports.Win.Printing
{
	/// <summary>
	/// Similar to System.Drawing.Printing.PrintDocument but it lets you explicitly
	/// control the starting and stoping of a page at any time, versus the event handlers
	/// of the PrintDocument.
	/// </summary>
	public sealed class SystemPrinter
	{
		private PrinterSettings? _printerSettings;
		private Graphics? _graphics;
		/// <summary>
		/// Nonzero only between CreateHdc (run by StartJob) and ReleaseDc; the Hdc property and
		/// GetDeviceCaps test it against IntPtr.Zero.
		/// </summary>
		private IntPtr _hdc;
		/// <summary>
		/// Output target for StartDoc; when it is non-empty it takes precedence over the printer's
		/// port, including a FILE: port.
		/// </summary>
		private string? _fileName;

		/// <summary>
		/// Constructor
		/// </summary>
		public SystemPrinter()
		{
		}

		public PrinterSettings PrinterSettings
		{
			get
			{
				// Created on first use; a new PrinterSettings refers to the system default printer
				// until PrinterName is set.
				if (_printerSettings is null)
				{
					_printerSettings = new PrinterSettings();
				}
				return _printerSettings;
			}
		}

		public bool Collate
		{
			get { return PrinterSettings.Collate; }
			set { PrinterSettings.Collate = value; }
		}
		public bool Color
		{
			get { return PrinterSettings.DefaultPageSettings.Color; }
			set { PrinterSettings.DefaultPageSettings.Color = value; }
		}
		public short Copies
		{
			get { return PrinterSettings.Copies; }
			set { PrinterSettings.Copies = value; }
		}
		public int DpiX
		{
			get { return PrinterSettings.DefaultPageSettings.PrinterResolution.X; }
		}
		public int DpiY
		{
			get { return PrinterSettings.DefaultPageSettings.PrinterResolution.Y; }
		}
		public bool CanDuplex
		{
			get { return PrinterSettings.CanDuplex; }
		}
		public Duplex Duplex
		{
			get { return PrinterSettings.Duplex; }
			set { PrinterSettings.Duplex = value; }
		}
		public Graphics Graphics
		{
			get
			{
				if (_graphics is null)
				{
					// It is null again after EndJob, so it must be read for each job, and
					// SetDevmode replaces the instance during a job, so a reference cached before
					// changing Landscape or PaperSource goes stale.
					throw new Exception("Graphics not initialized, only valid after StartJob is called.");
				}
				return _graphics;
			}
		}
		/// <summary>
		/// Reading and writing go through the managed page settings; writing also updates the
		/// DEVMODE of an open DC.
		/// </summary>
		public bool Landscape
		{
			get { return PrinterSettings.DefaultPageSettings.Landscape; }
			set
			{
				PrinterSettings.DefaultPageSettings.Landscape = value;
				// Runs even before StartJob; the DEVMODE change is then only stored back into the
				// settings, while during a job it also resets the live DC.
				SetDevmode((devmode) =>
				{
					// 2 = landscape, 1 = portrait
					devmode.dmOrientation = value ? (short)2 : (short)1;
					// Marks dmOrientation as set in dmFields, which is how a DEVMODE states which
					// of its members hold values.
					devmode.dmFields |= PrinterNativeConstants.DM_ORIENTATION;
				});
			}
		}
		public PrinterSettings.PaperSizeCollection PaperSizes
		{
			get { return PrinterSettings.PaperSizes; }
		}
		public PaperSize PaperSize
		{
			get { return PrinterSettings.DefaultPageSettings.PaperSize; }
			set { PrinterSettings.DefaultPageSettings.PaperSize = value; }
		}
		public PrinterSettings.PaperSourceCollection PaperSources
		{
			get { return PrinterSettings.PaperSources; }
		}
		public PaperSource PaperSource
		{
			get { return PrinterSettings.DefaultPageSettings.PaperSource; }
			set
			{
				PrinterSettings.DefaultPageSettings.PaperSource = value;
				SetDevmode((devmode) =>
				{
					// RawKind is the driver's bin number, narrowed to short to fit
					// dmDefaultSource.
					devmode.dmDefaultSource = (short)value.RawKind;
					devmode.dmFields |= PrinterNativeConstants.DM_DEFAULTSOURCE;
				});
			}
		}
		public float PaperWidth
		{
			// Bounds is in hundredths of an inch, so a Letter page of 850 by 1100 gives 8.5 by 11.
			get { return (float)PrinterSettings.DefaultPageSettings.Bounds.Width / 100; }
			// The size can only be changed through PaperSize; setting this throws.
			set { throw new NotSupportedException(); }
		}
		public float PaperHeight
		{
			get { return (float)PrinterSettings.DefaultPageSettings.Bounds.Height / 100; }
			set { throw new NotSupportedException(); }
		}
		
		

		// Note, this is the capability info, which is different from the
		// difference between the page size (8.5x11) and the margin
		// bounds.
		public long PhysicalOffsetX
		{
			// Value is in device units from the open DC, so reading it before StartJob throws in
			// GetDeviceCaps.
			get { return GetDeviceCaps(PrinterNativeConstants.PHYSICALOFFSETX); }
		}
		public long PhysicalOffsetY
		{
			get { return GetDeviceCaps(PrinterNativeConstants.PHYSICALOFFSETY); }
		}
		private void SetDevmode(Action<SpoolerNative.DEVMODE> update)
		{
			// A Graphics built on the HDC is disposed before ResetDC changes the DC under it; a
			// new one is made at the end of this method.
			if (_hdc != IntPtr.Zero && _graphics is not null)
			{
				_graphics.Dispose();
			}
			// Each GetHdevmode call returns a new global memory block holding the current settings
			// as a DEVMODE, which is locked to be read.
			IntPtr hdevmode = PrinterSettings.GetHdevmode();
			if (hdevmode == IntPtr.Zero)
			{
				throw new Exception("Could not get the devmode");
			}
			try
			{
				IntPtr p = SpoolerNative.GlobalLock(hdevmode);
				// The locked DEVMODE is marshaled into managed form, handed to update, and written
				// back over the locked block with fDeleteOld true.
				SpoolerNative.DEVMODE devmode = (SpoolerNative.DEVMODE)Marshal.PtrToStructure(p, typeof(SpoolerNative.DEVMODE))!;
				update(devmode);
				Marshal.StructureToPtr(devmode, p, true);
				// The edited copy is stored back into the printer settings before it is freed in
				// the finally block.
				PrinterSettings.SetHdevmode(hdevmode);
				// Both the printer settings and the default page settings take the edited DEVMODE,
				// so later GetHdevmode and CreateHdc calls start from it.
				PrinterSettings.DefaultPageSettings.SetHdevmode(hdevmode);
				// update the graphics object if we already have an hdc
				if (_hdc != IntPtr.Zero)
					GdiNative.ResetDC(_hdc, p);
			}
			finally
			{
				// Runs even if marshaling, update or ResetDC throws, so the block is still
				// unlocked and freed.
				SpoolerNative.GlobalUnlock(hdevmode);
				// GetHdevmode returns a fresh copy each call, so this method frees it.
				SpoolerNative.GlobalFree(hdevmode);
			}
			// update the graphics object if we already have an hdc
			if (_hdc != IntPtr.Zero)
				_graphics = Graphics.FromHdc(_hdc);
		}
		private long GetDeviceCaps(int capability)
		{
			if (_hdc == IntPtr.Zero)
			{
				throw new Exception("Graphics not initialized");
			}
			// A HandleRef with a null wrapper just passes the raw HDC through.
			return GdiNative.GetDeviceCaps(new HandleRef(null, _hdc), capability);
		}
		public PrinterSettings.StringCollection PrinterNames
		{
			get { return PrinterSettings.InstalledPrinters; }
		}
		public string PrinterName
		{
			get { return PrinterSettings.PrinterName; }
			set { PrinterSettings.PrinterName = value; }
		}
		public string? FileName
		{
			get { return _fileName; }
			set { _fileName = value; }
		}
		public PrinterSettings.PrinterResolutionCollection PrinterResolutions
		{
			get { return PrinterSettings.PrinterResolutions; }
		}
		public PrinterResolution PrinterResolution
		{
			get { return PrinterSettings.DefaultPageSettings.PrinterResolution; }
			set { PrinterSettings.DefaultPageSettings.PrinterResolution = value; }
		}
		public int ToPage
		{
			get { return PrinterSettings.ToPage; }
			set { PrinterSettings.ToPage = value; }
		}
		public int FromPage
		{
			get { return PrinterSettings.FromPage; }
			set { PrinterSettings.FromPage = value; }
		}
		public int MaxPage
		{
			get { return PrinterSettings.MaximumPage; }
			set { PrinterSettings.MaximumPage = value; }
		}
		public string Port
		{
			get
			{
				// Each read opens a new printer handle with use access and closes it when the
				// using block ends; a printer that cannot be opened makes this throw
				// Win32Exception.
				using (PrinterInternal printer = new PrinterInternal(PrinterSettings.PrinterName, PrinterNativeConstants.PRINTER_ACCESS_USE))
				{
					return printer.PrinterInfo.Port;
				}
			}
			set
			{
				// Changing the port asks for full access (standard rights plus administer and
				// use), so it throws for users without administration rights on the printer.
				using (PrinterInternal printer = new PrinterInternal(PrinterSettings.PrinterName, PrinterNativeConstants.PRINTER_ALL_ACCESS))
				{
					printer.PrinterInfo.Port = value;
				}
			}
		}
		public StringCollection Ports
		{
			get
			{
				StringCollection ports = new StringCollection();
				int bytesNeeded, count;
				// call first with a null buffer to determine what size buffer we need
				if (!SpoolerNative.EnumPorts(null, 1, IntPtr.Zero, 0, out bytesNeeded, out count))
				{
					IntPtr buffer = Marshal.AllocHGlobal(bytesNeeded);
					if (SpoolerNative.EnumPorts(null, 1, buffer, bytesNeeded, out bytesNeeded, out count))
					{
						// The buffer starts with count PORT_INFO_1 records back to back, so each
						// step adds one record size; for example, the third record begins at the
						// base plus twice that size.
						long offset = buffer.ToInt64();
						for (int i = 0; i < count; i++)
						{
							SpoolerNative.PORT_INFO_1 ppi1 = (SpoolerNative.PORT_INFO_1)Marshal.PtrToStructure(new IntPtr(offset), typeof(SpoolerNative.PORT_INFO_1))!;
							ports.Add(ppi1.pName);
							offset += Marshal.SizeOf(typeof(SpoolerNative.PORT_INFO_1));
						}
					}
					// Runs whether or not the second call succeeded, after PtrToStructure has
					// copied every name into managed strings.
					Marshal.FreeHGlobal(buffer);
				}
				return ports;
			}
		}
		public void StartJob(string printJob)
		{
			// Checked first, so an unknown PrinterName fails with InvalidPrinterException before
			// any DC is created.
			if (!PrinterSettings.IsValid)
			{
				throw new InvalidPrinterException(PrinterSettings);
			}
			CreateHdc();
			SpoolerNative.DOCINFO di = new SpoolerNative.DOCINFO();
			// A non-empty FileName comes first; otherwise a printer whose port is FILE: gets that
			// output set explicitly; otherwise lpszOutput stays unset. Reading Port opens the
			// printer, so missing access throws here.
			if (!string.IsNullOrEmpty(FileName))
			{
				di.lpszOutput = FileName;
			}
			else if (Port == "FILE:")
			{
				di.lpszOutput = "FILE:";
			}
			di.lpszDocName = printJob;
			// StartDoc returns the spooler job id; zero or a negative value is reported as a
			// Win32Exception built from the last Win32 error.
			int jobId = SpoolerNative.StartDoc(new HandleRef(null, Hdc), di);
			if (jobId <= 0)
			{
				throw new Win32Exception();
			}
		}

		internal void CreateHdc()
		{
			// Builds the DEVMODE from the printer settings merged with the default page settings,
			// so paper size, orientation and source reach the new DC.
			IntPtr handle = PrinterSettings.GetHdevmode(PrinterSettings.DefaultPageSettings);
			IntPtr p = SpoolerNative.GlobalLock(handle);
			// CreateDC reads the locked DEVMODE to set up the DC, and the block is unlocked right
			// after.
			_hdc = GdiNative.CreateDC(null, PrinterSettings.PrinterName, null, new HandleRef(null, p));
			SpoolerNative.GlobalUnlock(handle);
			_graphics = Graphics.FromHdc(_hdc);
		}

		public void AbortJob()
		{
			// Cancels the spooled document and deletes the DC; _graphics is not touched here.
			SpoolerNative.AbortDoc(new HandleRef(null, Hdc));
			ReleaseDc();
		}
		public void EndJob()
		{
			// Hdc throws when no job is open, so the null-forgiving _graphics access below is
			// reached only after StartJob.
			SpoolerNative.EndDoc(new HandleRef(null, Hdc));
			ReleaseDc();
			_graphics!.Dispose();
			_graphics = null;
		}
		private void ReleaseDc()
		{
			// After this, Hdc throws until the next StartJob, which blocks page, escape and end
			// calls.
			SpoolerNative.DeleteDC(new HandleRef(null, Hdc));
			_hdc = IntPtr.Zero;
		}
		public void StartPage()
		{
			// Inside a job, each StartPage is paired with an EndPage, and drawing goes to Graphics
			// between them.
			SpoolerNative.StartPage(new HandleRef(null, Hdc));
		}
		private IntPtr Hdc
		{
			get
			{
				if (_hdc == IntPtr.Zero)
				{
					throw new Exception("Null device context, you must call StartJob first");
				}
				return _hdc;
			}
		}
		public void EndPage()
		{
			SpoolerNative.EndPage(new HandleRef(null, Hdc));
		}

		/// <summary>
		/// Send a printer specific escape code to the printer
		/// </summary>
		/// <remarks>
		/// The code parameter points to a control escape sequence defined in the Printer Control Language (PCL) programming specification for PCL-based printers or in the PostScript® Printer Description (PPD) language for PostScript printers.
		/// </remarks>
		/// <param name="code">the escape sequence to send</param>
		public void Escape(string code)
		{
			// The buffer holds a 16-bit count, the ASCII bytes, then a zero byte; for "AB", cb is
			// 2 + 2 + 1 = 5 and the count written is 5.
			int cb = code.Length + Marshal.SizeOf(typeof(short)) + 1;
			IntPtr pch = Marshal.AllocHGlobal(cb);
			Marshal.WriteInt16(pch, (short)cb);
			// ASCII encoding gives one byte per char, so data.Length equals code.Length;
			// characters outside ASCII are sent as '?'.
			byte[] data = System.Text.Encoding.ASCII.GetBytes(code);
			Marshal.Copy(data, 0, pch + Marshal.SizeOf(typeof(short)), data.Length);
			Marshal.WriteByte(pch, cb - 1, 0);
			// The input size passed is cb - 1, which leaves out the trailing zero byte.
			SpoolerNative.Escape(new HandleRef(null, Hdc), PrinterNativeConstants.PASSTHROUGH,
				cb - 1, pch, IntPtr.Zero);
			Marshal.FreeHGlobal(pch);
		}
		/// <summary>
		/// Displays a dialog that allows you to modify the default page settings
		/// </summary>
		public void SetupDialog()
		{
			using (PageSetupDialog pgSetup = new PageSetupDialog())
			{
				// The dialog works on DefaultPageSettings itself, and its DialogResult is
				// discarded.
				pgSetup.PageSettings = PrinterSettings.DefaultPageSettings;
				pgSetup.ShowDialog();
			}
		}
		/// <summary>
		/// Displays a dialog that allows you to choose a printer and modify its settings
		/// </summary>
		public DialogResult PrintDialog()
		{
			using (PrintDialog pgPrint = new PrintDialog())
			{
				pgPrint.UseEXDialog = true;
				// Passing the same settings object means the printer, copies and page range the
				// user chooses land directly in this instance.
				pgPrint.PrinterSettings = PrinterSettings;
				// Checked before showing, so invalid settings throw instead of opening the dialog.
				if (!pgPrint.PrinterSettings.IsValid)
				{
					throw new Exception("Invalid printer settings");
				}
				pgPrint.AllowPrintToFile = true;
				pgPrint.AllowSelection = true;
				pgPrint.AllowSomePages = true;
				pgPrint.ShowNetwork = true;
				return pgPrint.ShowDialog();
			}
		}
		/// <summary>
		/// Owns one spooler printer handle opened with the requested access; PrinterInfo is fetched
		/// on first use and disposed together with the handle.
		/// </summary>
		private class PrinterInternal : IDisposable
		{
			private readonly IntPtr _handle;
			private PrinterInfo? _printerInfo;
			public PrinterInternal(string printerName, int desiredAccess)
			{
				var pd = new SpoolerNative.PRINTER_DEFAULTS();
				pd.DesiredAccess = desiredAccess;
				// If OpenPrinter fails, the last Win32 error is wrapped in the exception.
				if (!SpoolerNative.OpenPrinter(printerName, out _handle, pd))
				{
					throw new Win32Exception(SpoolerNative.GetLastError(), "Failed to open printer, you do not have the proper permissions");
				}
			}
			public PrinterInfo PrinterInfo
			{
				get
				{
					if (_printerInfo is null)
					{
						_printerInfo = new PrinterInfo(_handle);
					}
					return _printerInfo;
				}
			}
			public void Dispose()
			{
				SpoolerNative.ClosePrinter(new HandleRef(null, _handle));
				if (_printerInfo is not null)
				{
					_printerInfo.Dispose();
				}
			}
		}
		/// <summary>
		/// Holds a PRINTER_INFO_2 copy and the unmanaged buffer it was read from; the buffer stays
		/// allocated because the Port setter writes the edited structure back into it for
		/// SetPrinter.
		/// </summary>
		private class PrinterInfo : IDisposable
		{
			private readonly IntPtr _handle;
			private SpoolerNative.PRINTER_INFO_2 _printerInfo;
			private readonly IntPtr _data;
			public PrinterInfo(IntPtr handle)
			{
				_handle = handle;
				// This first call passes no buffer and only reports the needed size, which covers
				// the structure and the strings it points to.
				SpoolerNative.GetPrinter(new HandleRef(null, _handle), 2, PrinterNativeConstants.NullHandleRef, 0, out int bytesNeeded);
				_data = Marshal.AllocHGlobal(bytesNeeded);
				if (SpoolerNative.GetPrinter(new HandleRef(null, _handle), 2, new HandleRef(null, _data), bytesNeeded, out bytesNeeded) == 0)
				{
					throw new Win32Exception(SpoolerNative.GetLastError());
				}
				// _data should point to a PRINTER_INFO_2 structure 
				_printerInfo = (SpoolerNative.PRINTER_INFO_2)Marshal.PtrToStructure(_data, typeof(SpoolerNative.PRINTER_INFO_2))!;
			}
			public string Port
			{
				get { return _printerInfo.pPortName; }
				set
				{
					string old = Port;
					_printerInfo.pPortName = value;
					// With fDeleteOld false, the old string pointers, which point inside this
					// buffer, are not freed separately.
					Marshal.StructureToPtr(_printerInfo, _data, false);
					if (SpoolerNative.SetPrinter(new HandleRef(null, _handle),
						2, new HandleRef(null, _data), 0) == 0)
					{
						// On failure the managed copy gets the old name back before the error is
						// thrown, so Port still reports the previous value.
						_printerInfo.pPortName = old;
						throw new Win32Exception(SpoolerNative.GetLastError());
					}
				}
			}
			public void Dispose()
			{
				// Releases the GetPrinter buffer; _printerInfo must not be used after this.
				Marshal.FreeHGlobal(_data);
			}
		}
	}
}
