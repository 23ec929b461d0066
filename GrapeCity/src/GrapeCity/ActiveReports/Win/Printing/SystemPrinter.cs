/*
 * Wraps a System.Drawing.Printing.PrinterSettings and raw Win32 spooler and GDI calls so a caller
 * can set up a printer and drive a print job by hand. Most properties read or write one lazily
 * created PrinterSettings, while Landscape and PaperSource also rewrite the native devmode through
 * SetDevmode, which resets the device context if one is open. A job runs StartJob, then
 * StartPage/EndPage pairs that draw through Graphics, then EndJob or AbortJob. StartJob creates
 * the HDC and Graphics that those calls and the physical-offset queries need. Port reads and
 * writes go through the nested PrinterHandle and PrinterInfoBlock, which open the printer and hold
 * its level-2 info buffer.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Text;
using GrapeCity.ActiveReports.Win.Internal;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Win.Printing
{
	public sealed class SystemPrinter
	{
		private PrinterSettings _printerSettings;
		/// <summary>
		/// Built from _hdc by CreateHdc and rebuilt by SetDevmode. It is null until StartJob and
		/// again after EndJob.
		/// </summary>
		private Graphics _graphics;
		/// <summary>
		/// Zero when no job is open. CreateHdc sets it and ReleaseDc clears it, and SetDevmode and
		/// the Hdc guard test it.
		/// </summary>
		private IntPtr _hdc;
		/// <summary>
		/// When non-empty, StartJob sends the job's output to this path instead of the printer's
		/// port.
		/// </summary>
		private string _fileName;

		public SystemPrinter() { }
		/// <summary>
		/// Created on first access, so every wrapper property shares this one instance, which
		/// starts out on the system default printer.
		/// </summary>
		public PrinterSettings PrinterSettings
		{
			get
			{
				if (_printerSettings == null)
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
			set { this.PrinterSettings.Copies = value; }
		}

		public int DpiX
		{
			get { return this.PrinterSettings.DefaultPageSettings.PrinterResolution.X; }
		}

		public int DpiY
		{
			get { return this.PrinterSettings.DefaultPageSettings.PrinterResolution.Y; }
		}

		public bool CanDuplex
		{
			get
			{
				return this.PrinterSettings.CanDuplex;
			}
		}

		public Duplex Duplex
		{
			get { return PrinterSettings.Duplex; }
			set { PrinterSettings.Duplex = value; }
		}

		/// <summary>
		/// Throws before StartJob and after EndJob, because EndJob disposes the object and nulls
		/// the field.
		/// </summary>
		public Graphics Graphics
		{
			get
			{
				if (_graphics == null)
					throw new Exception("Graphics not initialized, only valid after StartJob is called.");
				return _graphics;
			}
		}

		/// <summary>
		/// The setter does not set DefaultPageSettings.Landscape directly. It writes dmOrientation
		/// into the devmode (2 for landscape, 1 for portrait), and SetDevmode then loads that
		/// devmode back into DefaultPageSettings.
		/// </summary>
		public bool Landscape
		{
			get { return this.PrinterSettings.DefaultPageSettings.Landscape; }
			set
			{
				this.SetDevmode(a =>
				{
					a.dmOrientation = (short)(value ? 2 : 1);
					a.dmFields |= 1; // DM_ORIENTATION
				});
			}
		}

		public PrinterSettings.PaperSizeCollection PaperSizes
		{
			get { return this.PrinterSettings.PaperSizes; }
		}

		public PaperSize PaperSize
		{
			get { return this.PrinterSettings.DefaultPageSettings.PaperSize; }
			set { this.PrinterSettings.DefaultPageSettings.PaperSize = value; }
		}

		public PrinterSettings.PaperSourceCollection PaperSources
		{
			get { return this.PrinterSettings.PaperSources; }
		}

		/// <summary>
		/// Sets both the managed page settings and the devmode's dmDefaultSource to the source's
		/// RawKind, so an open DC is reset to the new tray as well.
		/// </summary>
		public PaperSource PaperSource
		{
			get { return this.PrinterSettings.DefaultPageSettings.PaperSource; }
			set
			{
				this.PrinterSettings.DefaultPageSettings.PaperSource = value;
				this.SetDevmode(a =>
				{
					a.dmDefaultSource = (short)value.RawKind;
					a.dmFields |= 0x200; // DM_DEFAULTSOURCE
				});
			}
		}

		/// <summary>
		/// Bounds are in hundredths of an inch, so a Bounds width of 850 gives 8.5 inches. Setting
		/// the value is not supported.
		/// </summary>
		public float PaperWidth
		{
			get { return this.PrinterSettings.DefaultPageSettings.Bounds.Width/100.0f; }
			set { throw new NotSupportedException(); }
		}

		public float PaperHeight
		{
			get { return this.PrinterSettings.DefaultPageSettings.Bounds.Height/100.0f; }
			set { throw new NotSupportedException(); }
		}

		/// <summary>
		/// Reads a capability of the open DC, so it throws unless a job has been started.
		/// </summary>
		public long PhysicalOffsetX
		{
			get { return this.GetDeviceCaps(0x70); }
		}

		public long PhysicalOffsetY
		{
			get { return this.GetDeviceCaps(0x71); }
		}

		/// <summary>
		/// Edits the printer's devmode in place through a caller action. Any live Graphics is
		/// disposed before ResetDC and rebuilt from the same HDC afterwards, so drawing picks up
		/// the new mode. The edited devmode is stored back into the printer settings; with no open
		/// DC, no DC is reset.
		/// </summary>
		private void SetDevmode(Action<Win32Printing.DeviceMode> a)
		{
			if (_hdc != IntPtr.Zero && _graphics != null)
				_graphics.Dispose();
			// GetHdevmode hands back a new global copy that this method owns, which is why the
			// finally block unlocks and frees it.
			var hdevmode = PrinterSettings.GetHdevmode();
			if (hdevmode == IntPtr.Zero)
				throw new Exception("Could not get the devmode");
			try
			{
				var p = Win32Printing.GlobalLock(hdevmode);
				var dm = (Win32Printing.DeviceMode)Marshal.PtrToStructure(p, typeof(Win32Printing.DeviceMode));
				a(dm);
				// Writes the edited fields back into the locked block so that SetHdevmode and
				// ResetDC below both see them.
				Marshal.StructureToPtr(dm, p, true);
				// The edited copy is stored back into the printer settings before it is freed in
				// the finally block.
				PrinterSettings.SetHdevmode(hdevmode);
				PrinterSettings.DefaultPageSettings.SetHdevmode(hdevmode);
				if (_hdc != IntPtr.Zero)
				{
					// Uses the still-locked pointer, so this call must stay before the unlock in
					// the finally block.
					GdiNative.ResetDC(_hdc, p);
				}
			}
			finally
			{
				Win32Printing.GlobalUnlock(hdevmode);
				Win32Printing.GlobalFree(hdevmode);
			}
			if (_hdc != IntPtr.Zero)
			{
				_graphics = Graphics.FromHdc(_hdc);
			}
		}

		private long GetDeviceCaps(int index)
		{
			if (_hdc == IntPtr.Zero)
				throw new Exception("Graphics not initialized");
			return GdiNative.GetDeviceCaps(new HandleRef(null, _hdc), index);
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

		public string FileName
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

		/// <summary>
		/// Each access opens and closes the printer. The getter asks for one access mask and reads
		/// the level-2 port name; the setter asks for a wider mask and pushes the new name through
		/// SetPrinter.
		/// </summary>
		public string Port
		{
			get
			{	
				using (var printer = new PrinterHandle(this.PrinterSettings.PrinterName, 8))
					return printer.PrinterInfo.Port;
			}
			set
			{
				using (var printer = new PrinterHandle(this.PrinterSettings.PrinterName, 0x000F000C))
					printer.PrinterInfo.Port = value;
			}
		}

		/// <summary>
		/// Uses the two-call pattern: the first EnumPorts, given no buffer, fails and reports the
		/// byte count; the second fills the buffer. If either call does not go that way, the
		/// collection comes back empty.
		/// </summary>
		public StringCollection Ports
		{
			get
			{
				StringCollection ports = new StringCollection();
				int needed;
				int returned;
				if (!Win32Printing.EnumPorts(null, 1, IntPtr.Zero, 0, out needed, out returned))
				{
					var bufPort = Marshal.AllocHGlobal(needed);
					if (Win32Printing.EnumPorts(null, 1, bufPort, needed, out needed, out returned))
					{
						long currentPort = bufPort.ToInt64();
						for (int i = 0; i < returned; i++)
						{
							// Records sit back to back in the buffer, so the cursor advances by
							// the marshalled struct size after each one.
							var p = (Win32Printing.PortInfo)Marshal.PtrToStructure(new IntPtr(currentPort), typeof (Win32Printing.PortInfo));
							ports.Add(p.pName);
							currentPort += Marshal.SizeOf(typeof (Win32Printing.PortInfo));
						}
					}
					Marshal.FreeHGlobal(bufPort);
				}
				return ports;
			}
		}

		/// <summary>
		/// Checks the settings first, then creates the DC and Graphics before StartDoc, because
		/// StartDoc needs the DC. The output target is FileName if it is set, otherwise "FILE:"
		/// when the printer's port is FILE:, otherwise left null.
		/// </summary>
		public void StartJob(string printJob)
		{
			if (!this.PrinterSettings.IsValid)
			{
				throw new InvalidPrinterException(this.PrinterSettings);
			}
			CreateHdc();
			var docInfo1 = new Win32Printing.DocInfo();
			if (!string.IsNullOrEmpty(FileName))
			{
				docInfo1.lpszOutput = FileName;
			}
			else if (Port == "FILE:")
			{
				docInfo1.lpszOutput = "FILE:";
			}
			docInfo1.lpszDocName = printJob;
			// A result of zero or less throws a Win32Exception built from the last Win32 error.
			if (Win32Printing.StartDoc(new HandleRef(null, Hdc), docInfo1) <= 0)
				throw new Win32Exception();
		}

		/// <summary>
		/// The devmode stays locked only for the CreateDC call. The Graphics is then bound to the
		/// new DC.
		/// </summary>
		internal void CreateHdc()
		{
			var devmode = PrinterSettings.GetHdevmode();
			var pdm = Win32Printing.GlobalLock(devmode);
			_hdc = GdiNative.CreateDC(null, (string)PrinterSettings.PrinterName, null, new HandleRef(null, pdm));
			Win32Printing.GlobalUnlock(devmode);
			_graphics = Graphics.FromHdc(_hdc);
		}

		/// <summary>
		/// Cancels the spooled document and deletes the DC. Hdc throws if no job is open.
		/// </summary>
		public void AbortJob()
		{
			Win32Printing.AbortDoc(new HandleRef(null, Hdc));
			ReleaseDc();
		}

		/// <summary>
		/// The order is EndDoc, then DeleteDC, then dispose the Graphics. After this, Graphics and
		/// Hdc throw until the next StartJob.
		/// </summary>
		public void EndJob()
		{
			Win32Printing.EndDoc(new HandleRef(null, Hdc));
			ReleaseDc();
			_graphics.Dispose();
			_graphics = null;
		}

		private void ReleaseDc()
		{
			Win32Printing.DeleteDC(new HandleRef(null, Hdc));
			_hdc = IntPtr.Zero;
		}

		/// <summary>
		/// Each page's drawing must sit between StartPage and EndPage within an open job.
		/// </summary>
		public void StartPage()
		{
			Win32Printing.StartPage(new HandleRef(null, Hdc));
		}

		/// <summary>
		/// Every job and page call goes through this guard, so calling them before StartJob raises
		/// this exception.
		/// </summary>
		private IntPtr Hdc
		{
			get
			{
				if (_hdc == IntPtr.Zero)
					throw new Exception("Null device context, you must call StartJob first");
				return _hdc;
			}
		}

		public void EndPage()
		{
			Win32Printing.EndPage(new HandleRef(null, Hdc));
		}

		/// <summary>
		/// See possible escape codes in http://msdn.microsoft.com/library/default.asp?url=/library/en-us/gdi/printdoc_3aox.asp
		/// </summary>
		public void Escape(string code)
		{
			const int PASSTHROUGH = 0x13;
			// Buffer layout is a 16-bit count followed by the ASCII bytes and one spare byte. For
			// "AB" that gives 2 + 2 + 1 = 5 bytes: the header holds 2 and size - 1 = 4 is passed
			// as the input length.
			int size = code.Length + Marshal.SizeOf(typeof(short)) + 1;
			IntPtr buff = Marshal.AllocHGlobal(size);
			Marshal.WriteInt16(buff, (short)code.Length);
			// Encoding.ASCII turns each non-ASCII character into '?', so the byte count still
			// equals code.Length.
			Marshal.Copy(Encoding.ASCII.GetBytes(code), 0, IntPtr.Add(buff, Marshal.SizeOf(typeof(short))), code.Length);
			Win32Printing.Escape(new HandleRef(null, Hdc), PASSTHROUGH, size - 1, buff, IntPtr.Zero);
			Marshal.FreeHGlobal(buff);
		}

		/// <summary>
		/// The dialog edits the shared DefaultPageSettings in place, and its result is not returned
		/// to the caller.
		/// </summary>
		public void SetupDialog()
		{
			using (PageSetupDialog dialog = new PageSetupDialog())
			{
				dialog.PageSettings = this.PrinterSettings.DefaultPageSettings;
				dialog.ShowDialog();
			}
		}

		/// <summary>
		/// Binds the shared PrinterSettings, so choices made in the dialog land in that instance.
		/// If the settings are invalid, it throws before the dialog is shown.
		/// </summary>
		public DialogResult PrintDialog()
		{
			using (var dialog = new PrintDialog())
			{
				dialog.UseEXDialog = true;
				dialog.PrinterSettings = PrinterSettings;
				if (!dialog.PrinterSettings.IsValid)
				{
					throw new Exception("Invalid printer settings");
				}
				dialog.AllowPrintToFile = true;
				dialog.AllowSelection = true;
				dialog.AllowSomePages = true;
				dialog.ShowNetwork = true;
				return dialog.ShowDialog();
			}
		}

		/// <summary>
		/// Opens the given printer with specified access.
		/// </summary>
		private class PrinterHandle : IDisposable
		{
			private readonly IntPtr _handle;

			private PrinterInfoBlock _printerInfo;

			/// <summary>
			/// Throws a Win32Exception carrying the last error when OpenPrinter fails.
			/// </summary>
			public PrinterHandle(string printerName, int desiredAccess)
			{
				var printerDefaults = new Win32Printing.PrinterDefaults {DesiredAccess = desiredAccess};
				if (!Win32Printing.OpenPrinter(printerName, out _handle, printerDefaults))
				{
					throw new Win32Exception(Win32Printing.GetLastError(), "Failed to open printer, you do not have the proper permissions");
				}
			}

			/// <summary>
			/// Fetched once per handle and reused until Dispose.
			/// </summary>
			public PrinterInfoBlock PrinterInfo
			{
				get
				{
					if (_printerInfo == null)
					{
						_printerInfo = new PrinterInfoBlock(_handle);
					}
					return _printerInfo;
				}
			}

			/// <summary>
			/// Closes the printer handle and frees the info buffer, if one was fetched.
			/// </summary>
			public void Dispose()
			{
				Win32Printing.ClosePrinter(new HandleRef(null, _handle));
				if (_printerInfo != null)
				{
					_printerInfo.Dispose();
				}
			}
		}

		/// <summary>
		/// Gets the access to printer info from the instance of <see cref="PrinterHandle"/>.
		/// </summary>
		private class PrinterInfoBlock : IDisposable
		{
			private readonly IntPtr _handle;
			private Win32Printing.PrinterInfoStruct _printerInfo;
			private readonly IntPtr _data;

			/// <summary>
			/// The first GetPrinter call passes no buffer and only reports the level-2 size. _data
			/// is kept for the block's lifetime because the Port setter writes the edited struct
			/// back into it for SetPrinter.
			/// </summary>
			public PrinterInfoBlock(IntPtr handle)
			{
				_handle = handle;
				int needed;
				Win32Printing.GetPrinter(new HandleRef(null, _handle), 2, NativePrinterConstants.NullHandleRef, 0, out needed);
				_data = Marshal.AllocHGlobal(needed);
				if (Win32Printing.GetPrinter(new HandleRef(null, _handle), 2, new HandleRef(null, _data), needed, out needed) == 0)
				{
					throw new Win32Exception(Win32Printing.GetLastError());
				}
				_printerInfo = (Win32Printing.PrinterInfoStruct)Marshal.PtrToStructure(_data, typeof(Win32Printing.PrinterInfoStruct));
			}

			public string Port
			{
				get { return _printerInfo.pPortName; }
				set
				{
					// If SetPrinter fails, the cached name is restored before the throw, so the
					// getter still returns the old port.
					var old = Port;
					_printerInfo.pPortName = value;
					Marshal.StructureToPtr(_printerInfo, _data, false);
					if (Win32Printing.SetPrinter(new HandleRef(null, _handle), 2, new HandleRef(null, _data), 0) == 0)
					{
						_printerInfo.pPortName = old;
						throw new Win32Exception(Win32Printing.GetLastError());
					}
				}
			}

			public void Dispose()
			{
				// PrinterHandle.Dispose calls this, so the block must not be used after its handle
				// is disposed.
				Marshal.FreeHGlobal(_data);
			}
		}
	}
}
