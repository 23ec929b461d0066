using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Win.Internal;

namespace GrapeCity.ActiveReports.Win.Printing
{
    /// <summary>
    /// A class to allow printing text using GDI to a printer
    /// </summary>
    public sealed class SystemPrinter
    {
        /// <summary>
        /// Wraps an open printer handle.
        /// </summary>
        private class PrinterInternal : IDisposable
        {
            readonly System.IntPtr _handle = System.IntPtr.Zero;
            PrinterInfo _printerInfo;
            /// <summary>
            /// Opens the printer with the requested access.
            /// </summary>
            /// <param name="printer">The printer name.</param>
            /// <param name="desiredAccess">The requested access rights.</param>
            /// <exception cref="Win32Exception"></exception>
            public PrinterInternal(string printer, int desiredAccess)
            {
                NativePrintApi.PRINTER_DEFAULTS pd = new NativePrintApi.PRINTER_DEFAULTS();
                pd.DesiredAccess = desiredAccess;

                if (!NativePrintApi.OpenPrinter(printer, out _handle, pd))
                {
                    throw new Win32Exception(NativePrintApi.GetLastError(), "Failed to open printer, you do not have the proper permissions");
                }
            }
            /// <summary>
            /// Gets the printer information.
            /// </summary>
            /// <exception cref="Win32Exception"></exception>
            public PrinterInfo PrinterInfo
            {
                get
                {
                    if (_printerInfo == null)
                    {
                        // The info is read lazily, so opening a printer only to close it costs no
                        // GetPrinter call.
                        _printerInfo = new PrinterInfo(_handle);
                    }
                    return _printerInfo;
                }
            }
            /// <summary>
            /// Closes the printer handle.
            /// </summary>
            public void Dispose()
            {
                // The handle is closed before the info buffer is freed; the info object holds only
                // the raw handle value and never closes it itself.
                NativePrintApi.ClosePrinter(new HandleRef(null, _handle));
                if (_printerInfo != null)
                {
                    _printerInfo.Dispose();
                }
            }
        }
        /// <summary>
        /// Holds the level 2 information of a printer.
        /// </summary>
        private class PrinterInfo : IDisposable
        {
            readonly System.IntPtr _handle = System.IntPtr.Zero;
            NativePrintApi.PRINTER_INFO_2 _printerInfo;
            readonly System.IntPtr _data = System.IntPtr.Zero;
            /// <summary>
            /// Reads the information of the printer.
            /// </summary>
            /// <param name="handle">The open printer handle.</param>
            /// <exception cref="Win32Exception"></exception>
            public PrinterInfo(System.IntPtr handle)
            {
                _handle = handle;
                int needed;
                // The first call only asks for the buffer size; its result is ignored because it
                // is expected to fail while reporting the needed byte count.
                NativePrintApi.GetPrinter(new HandleRef(null, _handle), 2, NativeHandles.NullHandleRef, 0, out needed);

                // The buffer must outlive this constructor: the strings in PRINTER_INFO_2 point
                // into it, and the Port setter writes the structure back into it before calling
                // SetPrinter.
                _data = Marshal.AllocHGlobal(needed);

                if (NativePrintApi.GetPrinter(new HandleRef(null, _handle), 2, new HandleRef(null, _data), needed, out needed) == 0)
                {
                    throw new Win32Exception(NativePrintApi.GetLastError());
                }

                // The managed copy is read once here; later changes to the printer are not
                // reflected unless a new instance is created.
                _printerInfo = (NativePrintApi.PRINTER_INFO_2)Marshal.PtrToStructure(_data, typeof(NativePrintApi.PRINTER_INFO_2));
            }
            /// <summary>
            /// Port
            /// </summary>
            /// <exception cref="Win32Exception"></exception>
            public string Port
            {
                get
                {
                    return _printerInfo.pPortName;
                }
                set
                {
                    // The previous port is kept so the managed copy can be restored if SetPrinter
                    // rejects the change.
                    string prev = Port;

                    _printerInfo.pPortName = value;

                    // The structure is written back into the same buffer, so SetPrinter receives
                    // every other level 2 field unchanged along with the new port.
                    Marshal.StructureToPtr(_printerInfo, _data, false);

                    if (NativePrintApi.SetPrinter(new HandleRef(null, _handle), 2, new HandleRef(null, _data), 0) == 0)
                    {
                        // The native buffer already holds the new port at this point; only the
                        // managed field is restored.
                        _printerInfo.pPortName = prev;
                        throw new Win32Exception(NativePrintApi.GetLastError());
                    }
                }
            }
            /// <summary>
            /// Frees the information buffer.
            /// </summary>
            public void Dispose()
            {
                // This must run only after the last use of the structure, because its string
                // fields point into this buffer.
                Marshal.FreeHGlobal(_data);
            }
        }
        private PrinterSettings _printerSettings;
        private Graphics _graphics;
        IntPtr _hdc;
        string _fileName;
        /// <summary>
        /// Get an instance of the system default printer settings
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
        /// <summary>
        /// Gets or sets a value indicating whether the printed document is collated.
        /// </summary>
        public bool Collate
        {
            get
            {
                return PrinterSettings.Collate;
            }
            set
            {
                PrinterSettings.Collate = value;
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether the document to be printed on the page is colored.
        /// </summary>
        public bool Color
        {
            get
            {
                return PrinterSettings.DefaultPageSettings.Color;
            }
            set
            {
                PrinterSettings.DefaultPageSettings.Color = value;
            }
        }
        /// <summary>
        /// Get or set the number of copies to print.
        /// </summary>
        public short Copies
        {
            get
            {
                return PrinterSettings.Copies;
            }
            set
            {
                PrinterSettings.Copies = value;
            }
        }
        /// <summary>
        /// The horizontal printer resolution
        /// </summary>
        public int DpiX
        {
            get
            {
                return PrinterSettings.DefaultPageSettings.PrinterResolution.X;
            }
        }
        /// <summary>
        /// The vertical printer resolution
        /// </summary>
        public int DpiY
        {
            get
            {
                return PrinterSettings.DefaultPageSettings.PrinterResolution.Y;
            }
        }
        /// <summary>
        /// Gets a value indicating whether the printer supports duplex printing.
        /// Get only.
        /// </summary>
        public bool CanDuplex
        {
            get
            {
                return PrinterSettings.CanDuplex;
            }
        }
        /// <summary>
        /// Gets or sets the duplex printing mode.
        /// </summary>
        public Duplex Duplex
        {
            get
            {
                return PrinterSettings.Duplex;
            }
            set
            {
                PrinterSettings.Duplex = value;
            }
        }
        /// <summary>
        /// Get the graphics object
        /// </summary>
        public Graphics Graphics
        {
            get
            {
                if (_graphics == null)
                {
                    throw new Exception("Graphics not initialized, only valid after StartJob is called.");
                }
                return _graphics;
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether the document to be printed on the page is in landscape mode.
        /// </summary>
        public bool Landscape
        {
            get
            {
                return this.PrinterSettings.DefaultPageSettings.Landscape;
            }

            set
            {
                // Windows orientation codes are 2 for landscape and 1 for portrait; the
                // DM_ORIENTATION bit has to be set or the driver ignores the new value.
                this.SetDevmode(a => { a.dmOrientation = (short)((value) ? 2 : 1); a.dmFields |= NativeHandles.DM_ORIENTATION; });
            }
        }
        /// <summary>
        /// Gets the available paper sizes for the current printer.
        /// </summary>
        public PrinterSettings.PaperSizeCollection PaperSizes
        {
            get
            {
                return PrinterSettings.PaperSizes;
            }
        }
        /// <summary>
        /// Gets or sets the paper size of the page to print.
        /// </summary>
        public PaperSize PaperSize
        {
            get
            {
                return PrinterSettings.DefaultPageSettings.PaperSize;
            }
            set
            {
                PrinterSettings.DefaultPageSettings.PaperSize = value;
            }
        }
        /// <summary>
        /// Gets the paper sources available for this printer.
        /// </summary>
        public PrinterSettings.PaperSourceCollection PaperSources
        {
            get
            {
                return PrinterSettings.PaperSources;
            }
        }
        /// <summary>
        /// Gets or sets the paper source tray or bin used for printing.
        /// </summary>
        public PaperSource PaperSource
        {
            get
            {
                return PrinterSettings.DefaultPageSettings.PaperSource;
            }
            set
            {
                PrinterSettings.DefaultPageSettings.PaperSource = value;
                // The tray is written both to the managed page settings and to the devmode; the
                // devmode write is what reaches a device context that is already open.
                this.SetDevmode(a => { a.dmDefaultSource = (short)value.RawKind; a.dmFields |= NativeHandles.DM_DEFAULTSOURCE; });
            }
        }
        /// <summary>
        /// Gets the width in inches of the page being printed.
        /// </summary>
        public float PaperWidth
        {
            // Bounds is in 1/100 of an inch
            get
            {
                return PrinterSettings.DefaultPageSettings.Bounds.Width / 100.0F;
            }
            set
            {
                throw new NotSupportedException();
            }
        }
        /// <summary>
        /// Gets the height in inches of the page being printed.
        /// </summary>
        public float PaperHeight
        {
            // Bounds is in 1/100 of an inch
            get
            {
                return PrinterSettings.DefaultPageSettings.Bounds.Height / 100.0F;
            }
            set
            {
                throw new NotSupportedException();
            }
        }
        /// <summary>
        /// Get the physical x offset of the printer.
        /// </summary>
        public long PhysicalOffsetX
        {
            get
            {
                return GetDeviceCaps(NativeHandles.PHYSICALOFFSETX);
            }
        }
        /// <summary>
        /// Get the physical Y offset of the printer.
        /// </summary>
        public long PhysicalOffsetY
        {
            get
            {
                return GetDeviceCaps(NativeHandles.PHYSICALOFFSETY);
            }
        }
        /// <summary>
        /// Changes one devmode field through the callback and, when a job is open, applies it to
        /// the live device context with ResetDC. The Graphics is disposed first and recreated
        /// afterwards so it does not keep using the old state.
        /// </summary>
        void SetDevmode(System.Action<NativePrintApi.DEVMODE> a)
        {
            if (_hdc != IntPtr.Zero && _graphics != null)
            {
                _graphics.Dispose();
            }

            IntPtr handle = PrinterSettings.GetHdevmode();

            if (handle == IntPtr.Zero)
            {
                throw new Exception("Could not get the devmode");
            }

            try
            {
                IntPtr ptr = NativePrintApi.GlobalLock(handle);
                // DEVMODE is marshalled as a copy, so the callback's changes reach native memory
                // only through the StructureToPtr call below.
                NativePrintApi.DEVMODE dm = (NativePrintApi.DEVMODE)Marshal.PtrToStructure(ptr, typeof(NativePrintApi.DEVMODE));
                a(dm);

                Marshal.StructureToPtr(dm, ptr, true);

                // The edited copy is stored back into the printer settings before it is freed in
                // the finally block.
                PrinterSettings.SetHdevmode(handle);
                PrinterSettings.DefaultPageSettings.SetHdevmode(handle);
                if (_hdc != IntPtr.Zero)
                {
                    NativeDeviceApi.ResetDC(_hdc, ptr);
                }
            }
            finally
            {
                NativePrintApi.GlobalUnlock(handle);
                // GetHdevmode returns a copy that the caller has to free
                NativePrintApi.GlobalFree(handle);
            }

            // Recreated after the unlock and free, so the new Graphics is built on the reset
            // device context.
            if (_hdc != IntPtr.Zero)
            {
                _graphics = Graphics.FromHdc(_hdc);
            }
        }
        /// <summary>
        /// Valid only between StartJob and the release of the device context; otherwise it throws
        /// instead of querying a null DC.
        /// </summary>
        long GetDeviceCaps(int nIndex)
        {
            if (_hdc == IntPtr.Zero)
            {
                throw new Exception("Graphics not initialized");
            }

            return NativeDeviceApi.GetDeviceCaps(new HandleRef(null, _hdc), nIndex);
        }
        /// <summary>
        /// Retrieve a list of printer names
        /// </summary>
        public PrinterSettings.StringCollection PrinterNames
        {
            get
            {
                return PrinterSettings.InstalledPrinters;
            }
        }

        /// <summary>
        /// Get or set the printer name
        /// </summary>
        public string PrinterName
        {
            get
            {
                return PrinterSettings.PrinterName;
            }
            set
            {
                PrinterSettings.PrinterName = value;
            }
        }
        /// <summary>
        /// Gets or sets the file name. If the file name is specified
        /// the job is printed to this file.
        /// </summary>
        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }
        /// <summary>
        /// Gets the resolutions supported by the printer.
        /// </summary>
        public PrinterSettings.PrinterResolutionCollection PrinterResolutions
        {
            get
            {
                return PrinterSettings.PrinterResolutions;
            }
        }
        /// <summary>
        /// Gets or sets the printer resolution of the page.
        /// </summary>
        public PrinterResolution PrinterResolution
        {
            get
            {
                return PrinterSettings.DefaultPageSettings.PrinterResolution;
            }
            set
            {
                PrinterSettings.DefaultPageSettings.PrinterResolution = value;
            }
        }
        /// <summary>
        /// Gets or sets the number of the last page to print.
        /// </summary>
        public int ToPage
        {
            get
            {
                return PrinterSettings.ToPage;
            }
            set
            {
                PrinterSettings.ToPage = value;
            }
        }
        /// <summary>
        /// Gets or sets the number of the first page to print.
        /// </summary>
        public int FromPage
        {
            get
            {
                return PrinterSettings.FromPage;
            }
            set
            {
                PrinterSettings.FromPage = value;
            }
        }

        /// <summary>
        /// Gets or sets the maximum page number that can be selected.
        /// </summary>
        public int MaxPage
        {
            get
            {
                return PrinterSettings.MaximumPage;
            }
            set
            {
                PrinterSettings.MaximumPage = value;
            }
        }

        /// <summary>
        /// Gets or sets the printer port
        /// </summary>
        /// <exception cref="Win32Exception"></exception>
        public string Port
        {
            get
            {
                using (PrinterInternal pi = new PrinterInternal(PrinterSettings.PrinterName, NativeHandles.PRINTER_ACCESS_USE))
                {
                    return pi.PrinterInfo.Port;
                }
            }
            set
            {
                // PRINTER_ALL_ACCESS
                using (PrinterInternal pi = new PrinterInternal(PrinterSettings.PrinterName, 0x000F000C))
                {
                    pi.PrinterInfo.Port = value;
                }
            }
        }

        /// <summary>
        /// Return a list of ports
        /// </summary>
        public StringCollection Ports
        {
            get
            {
                StringCollection ports = new StringCollection();

                int need, count;
                // The first call with no buffer is expected to fail and report the required size;
                // if it succeeds, no ports exist and the collection is returned empty.
                if (!NativePrintApi.EnumPorts(null, 1, IntPtr.Zero, 0, out need, out count))
                {
                    IntPtr pmem = Marshal.AllocHGlobal(need);
                    if (NativePrintApi.EnumPorts(null, 1, pmem, need, out need, out count))
                    {
                        long offset = pmem.ToInt64();
                        // PORT_INFO_1 entries sit back to back at the start of the buffer, so each
                        // one is read by advancing the offset by the struct size.
                        for (int n = 0; n < count; n++)
                        {
                            NativePrintApi.PORT_INFO_1 pinfo = (NativePrintApi.PORT_INFO_1)Marshal.PtrToStructure(new IntPtr(offset), typeof(NativePrintApi.PORT_INFO_1));
                            ports.Add(pinfo.pName);
                            offset += Marshal.SizeOf(typeof(NativePrintApi.PORT_INFO_1));
                        }
                    }
                    // Freed only after every port name has been copied into managed strings,
                    // because the name pointers refer into this buffer.
                    Marshal.FreeHGlobal(pmem);
                }
                return ports;
            }
        }

        /// <summary>
        /// Starts a print document. This is required before you can send commands to the printer, similar to BeginDoc
        /// </summary>
        public void StartJob(string printJob)
        {
            if (!this.PrinterSettings.IsValid)
            {
                throw new InvalidPrinterException(this.PrinterSettings);
            }

            // The device context has to exist before StartDoc, and its devmode reflects the
            // printer settings as they are at this moment.
            CreateHdc();

            NativePrintApi.DOCINFO docInfo = new NativePrintApi.DOCINFO();
            //If the filename is set, we want to use the file name as the output
            if (!string.IsNullOrEmpty(FileName))
            {
                docInfo.lpszOutput = FileName;
            }
            // Otherwise if the port is file we set the output as File
            else if (Port == "FILE:")
            {
                docInfo.lpszOutput = "FILE:";
            }

            docInfo.lpszDocName = printJob;

            // StartDoc returns a job identifier greater than zero on success.
            if (NativePrintApi.StartDoc(new HandleRef(null, Hdc), docInfo) <= 0)
            {
                throw new Win32Exception();
            }
        }
        internal void CreateHdc()
        {
            // The devmode copy from GetHdevmode is unlocked but never freed here, unlike in
            // SetDevmode.
            IntPtr devmode = PrinterSettings.GetHdevmode();
            IntPtr ptr = NativePrintApi.GlobalLock(devmode);

            _hdc = NativeDeviceApi.CreateDC(null, PrinterSettings.PrinterName, null, new HandleRef(null, ptr));

            NativePrintApi.GlobalUnlock(devmode);

            _graphics = Graphics.FromHdc(_hdc);
        }
        /// <summary>
        /// Abort the current print job.
        /// </summary>
        public void AbortJob()
        {
            // AbortJob deletes the DC but leaves _graphics pointing at it; a later Graphics access
            // returns that stale object instead of throwing.
            NativePrintApi.AbortDoc(new HandleRef(null, Hdc));

            ReleaseDc();
        }
        /// <summary>
        /// End the current print job.
        /// </summary>
        public void EndJob()
        {
            NativePrintApi.EndDoc(new HandleRef(null, Hdc));

            // ReleaseDc clears _hdc before the Graphics is disposed, so Hdc-based calls throw
            // right away after EndJob.
            ReleaseDc();

            _graphics.Dispose();
            _graphics = null;
        }
        void ReleaseDc()
        {
            NativePrintApi.DeleteDC(new HandleRef(null, Hdc));
            _hdc = IntPtr.Zero;
        }

        /// <summary>
        /// Starts a new page, all graphics and such start coordinates reset to zero
        /// </summary>
        public void StartPage()
        {
            NativePrintApi.StartPage(new HandleRef(null, Hdc));
        }

        /// <summary>
        /// Every job operation goes through this property, so calling any of them before StartJob
        /// throws instead of passing a null handle.
        /// </summary>
        IntPtr Hdc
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

        /// <summary>
        /// Ends a page (eject page)
        /// </summary>
        public void EndPage()
        {
            NativePrintApi.EndPage(new HandleRef(null, Hdc));
        }

        /// <summary>
        /// Sends raw data directly to the printer.
        /// </summary>
        /// <param name="code">The data to send.</param>
        public void Escape(string code)
        {
            int strsize = code.Length;
            // The layout is a 16-bit length followed by the bytes. Example: "AB" gives 2 + 2 + 1 =
            // 5 bytes allocated and 4 bytes sent.
            int cmdBuffSize = strsize + Marshal.SizeOf(typeof(short)) + 1;

            IntPtr intPtr = Marshal.AllocHGlobal(cmdBuffSize);

            Marshal.WriteInt16(intPtr, (short)strsize);
            // The ASCII byte count matches code.Length because ASCII encoding maps each character
            // to one byte, substituting '?' for characters outside that range.
            byte[] data = Encoding.ASCII.GetBytes(code);
            Marshal.Copy(data, 0, IntPtr.Add(intPtr, Marshal.SizeOf(typeof(short))), data.Length);

            NativePrintApi.Escape(new HandleRef(null, Hdc), NativeHandles.PASSTHROUGH, cmdBuffSize - 1, intPtr, IntPtr.Zero);

            Marshal.FreeHGlobal(intPtr);
        }
        /// <summary>
        /// Shows the page setup dialog.
        /// </summary>
        public void SetupDialog()
        {
            using (PageSetupDialog pageSetupDialog = new PageSetupDialog())
            {
                // The dialog edits the default page settings object directly, so changes apply
                // even if the dialog result is not checked.
                pageSetupDialog.PageSettings = PrinterSettings.DefaultPageSettings;
                pageSetupDialog.ShowDialog();
            }
        }
        /// <summary>
        /// Shows the print dialog.
        /// </summary>
        /// <returns>The result of the dialog.</returns>
        public DialogResult PrintDialog()
        {
            using (PrintDialog printDialog = new PrintDialog())
            {
                printDialog.UseEXDialog = true;
                printDialog.PrinterSettings = PrinterSettings;
                // The dialog is shared with these settings, so an invalid printer name is reported
                // before the dialog is shown.
                if (!printDialog.PrinterSettings.IsValid)
                {
                    throw new Exception("Invalid printer settings");
                }

                printDialog.AllowPrintToFile = true;
                printDialog.AllowSelection = true;
                printDialog.AllowSomePages = true;
                printDialog.ShowNetwork = true;

                DialogResult result = printDialog.ShowDialog();
                return result;
            }
        }
    }
}
