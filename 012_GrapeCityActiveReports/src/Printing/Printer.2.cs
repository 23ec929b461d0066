using GrapeCity.ActiveReports.Document.Drawing;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;

namespace GrapeCity.ActiveReports.Printing
{
    /// <summary>
    /// Represents a Printer object that is used by controls and preview.
    /// </summary>
    [ToolboxItem(false)]
    public class Printer
    {
        /// <summary>
        /// Wraps the given device and at once hooks any handlers already stored in the backing
        /// fields, which are empty for a fresh instance.
        /// </summary>
        internal Printer(IWinPrinter winPrinter)
        {
            WinPrinter = winPrinter;
            AttachEvents();
        }
        /// <summary>
        /// Builds a printer with no device; every getter then returns its fallback value and every
        /// setter does nothing until SetPrinter attaches one.
        /// </summary>
        internal Printer()
        {
        }
        /// <summary>
        /// Swaps the device while keeping subscribers: handlers leave the old device before the new
        /// one is stored, so none stay attached to both. Settings are applied only when the byte
        /// array is non-empty, after the new device is in place, so they reach that device.
        /// </summary>
        internal void SetPrinter(IWinPrinter newWinPrinter, byte[]? settingsData)
        {
            DetachEvents();
            WinPrinter = newWinPrinter;
            AttachEvents();
            if (settingsData != null && settingsData.Length > 0)
                LoadSettings(new BinaryReader(new MemoryStream(settingsData)));
        }
        #region Events handling
        /// <summary>
        /// Replays every stored handler onto the current device; the backing fields are the only
        /// record of subscribers that survives a device swap.
        /// </summary>
        private void AttachEvents()
        {
            if (WinPrinter == null)
                return;

            if (_beginPrint != null)
                WinPrinter.CommonBeginPrint += _beginPrint;
            if (_endPrint != null)
                WinPrinter.CommonEndPrint += _endPrint;
            if (_printPage != null)
                WinPrinter.CommonPrintPage += _printPage;
            if (_queryPageSettings != null)
                WinPrinter.CommonQueryPageSettings += _queryPageSettings;
        }

        /// <summary>
        /// Must run before WinPrinter is replaced, since afterwards the old device can no longer be
        /// reached to unhook it.
        /// </summary>
        private void DetachEvents()
        {
            if (WinPrinter == null)
                return;

            if (_beginPrint != null)
                WinPrinter.CommonBeginPrint -= _beginPrint;
            if (_endPrint != null)
                WinPrinter.CommonEndPrint -= _endPrint;
            if (_printPage != null)
                WinPrinter.CommonPrintPage -= _printPage;
            if (_queryPageSettings != null)
                WinPrinter.CommonQueryPageSettings -= _queryPageSettings;
        }
        #endregion

        internal IWinPrinter? WinPrinter { get; private set; }

        /// <summary>
        /// Runs the action only when a device is attached, so setters and settings calls silently
        /// do nothing without one.
        /// </summary>
        private void Update(System.Action<IWinPrinter> updateAction)
        {
            if (WinPrinter != null)
                updateAction(WinPrinter);
        }

        /// <summary>
        /// Gets whether the printer is virtual.
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsVirtual
        {
            // Without a device the printer reports itself as virtual.
            get { return WinPrinter?.IsVirtual ?? true; }
        }

        /// <summary>
        /// Gets or sets whether the printer is printing in landscape mode.
        /// </summary>
        public bool Landscape
        {
            get
            {
                return WinPrinter?.Landscape ?? false;
            }
            set
            {
                Update(p => p.Landscape = value);
            }
        }

        /// <summary>
        /// Gets the paper height, in hundredths of an inch (or .254 millimeter).
        /// </summary>
        public float PaperHeight
        {
            // Zero means no device is attached, not a real paper size.
            get { return WinPrinter?.PaperHeight ?? 0; }
        }

        /// <summary>
        /// Gets the paper width, in hundredths of an inch (or .254 millimeter).
        /// </summary>
        public float PaperWidth
        {
            get { return WinPrinter?.PaperWidth ?? 0; }
        }

        /// <summary>
        /// Gets or sets the document name.
        /// </summary>
        public string DocumentName
        {
            get { return WinPrinter?.DocumentName ?? string.Empty; }
            set
            {
                Update(p => p.DocumentName = value);
            }
        }

        /// <summary>
        /// Gets or sets the printer name.
        /// </summary>
        public string PrinterName
        {
            get
            {
                return WinPrinter?.PrinterName ?? string.Empty;
            }
            set
            {
                Update(p => p.PrinterName = value);
            }
        }

        /// <summary>
        /// Gets or sets the paper size standard kind to use for printing.
        /// </summary>
        public PaperKind PaperKind
        {
            // Custom is what callers see when no device is attached.
            get { return WinPrinter?.CommonPaperKind ?? PaperKind.Custom; }
            set
            {
                Update(p => p.CommonPaperKind = value);
            }
        }

        /// <summary>
        /// Gets or sets a printer setting object that defines the property settings of the printer.
        /// </summary>
        public IPrinterSettings PrinterSettings
        {
            // A fresh placeholder object is returned on each call without a device, so changes
            // made to it are not kept.
            get { return WinPrinter?.CommonPrinterSettings ?? new InvalidSettings(); }
            set
            {
                Update(p => p.CommonPrinterSettings = value);
            }
        }


        /// <summary>
        /// Gets a page setting object that defines the property settings that apply to every page of the printer.
        /// </summary>
        public IPageSettings DefaultPageSettings
        {
            // A fresh placeholder is built on each call without a device; Bounds and PrintableArea
            // are empty.
            get { return WinPrinter?.CommonDefaultPageSettings ?? new InvalidPageSettings(); }
        }

        /// <summary>
        /// Gets or sets the paper size settings.
        /// </summary>
        public PaperSize PaperSize
        {
            // Without a device this is a new zero-by-zero Custom size on each call.
            get { return WinPrinter?.CommonPaperSize ?? new PaperSize(PaperKind.Custom, "Custom", 0, 0); }
            set
            {
                Update(p => p.CommonPaperSize = value);
            }
        }

        /// <summary>
        /// Gets or sets the origin on the printable area.
        /// </summary>
        public bool OriginAtMargins
        {
            get
            {
                return WinPrinter?.OriginAtMargins ?? false;
            }
            set
            {
                Update(p => p.OriginAtMargins = value);
            }
        }

        /// <summary>
        /// Saves printer settings in the file.
        /// </summary>
        /// <param name="binWriter">The writer of the settings.</param>
        public void SaveSettings(BinaryWriter binWriter)
        {
            // Writes nothing when no device is attached, so a later load of this stream must
            // tolerate empty data.
            Update(p =>
            {
                p.SaveSettings(binWriter);
            });
        }

        /// <summary>
        /// Loads printer settings in the file. 
        /// </summary>
        /// <param name="binReader">The reader of the settings.</param>
        public void LoadSettings(BinaryReader binReader)
        {
            // Does nothing without a device; SetPrinter calls this only after the new device is
            // attached.
            Update(p =>
            {
                p.LoadSettings(binReader);
            });
        }

        /// <summary>
        /// Starts printing.
        /// </summary>
        public void Print()
        {
            // Printing without a device does nothing and raises no event.
            if (WinPrinter != null)
                WinPrinter.Print();
        }

        /// <summary>
        /// Subscribers are kept here as well as on the device, so AttachEvents can move them to a
        /// replacement device.
        /// </summary>
        private PrintEventHandler? _beginPrint;
        /// <summary>
        /// Occurs at the start of the Print method, before the release of the first page.
        /// </summary>
        public event PrintEventHandler BeginPrint
        {
            // The handler is stored even without a device, so it is attached later by SetPrinter.
            add
            {
                _beginPrint += value;
                if (WinPrinter != null)
                    WinPrinter.CommonBeginPrint += value;
            }
            remove
            {
                _beginPrint -= value;
                if (WinPrinter != null)
                    WinPrinter.CommonBeginPrint -= value;
            }
        }

        private PrintEventHandler? _endPrint;
        /// <summary>
        /// Occurs when the print action is complete.
        /// </summary>
        public event PrintEventHandler EndPrint
        {
            add
            {
                _endPrint += value;
                if (WinPrinter != null)
                    WinPrinter.CommonEndPrint += value;
            }
            remove
            {
                _endPrint -= value;
                if (WinPrinter != null)
                    WinPrinter.CommonEndPrint -= value;
            }
        }

        private PrintPageEventHandler? _printPage;
        /// <summary>
        /// Occurs when the printer prints a document page.
        /// </summary>
        public event PrintPageEventHandler PrintPage
        {
            add
            {
                _printPage += value;
                if (WinPrinter != null)
                    WinPrinter.CommonPrintPage += value;
            }
            remove
            {
                _printPage -= value;
                if (WinPrinter != null)
                    WinPrinter.CommonPrintPage -= value;
            }
        }

        private QueryPageSettingsEventHandler? _queryPageSettings;
        /// <summary>
        /// Occurs immediately before each PrintPage event.
        /// </summary>
        public event QueryPageSettingsEventHandler QueryPageSettings
        {
            add
            {
                _queryPageSettings += value;
                if (WinPrinter != null)
                    WinPrinter.CommonQueryPageSettings += value;
            }
            remove
            {
                _queryPageSettings -= value;
                if (WinPrinter != null)
                    WinPrinter.CommonQueryPageSettings -= value;
            }
        }

        #region Default components
        /// <summary>
        /// Stands in for settings when no device is attached. IsValid is false, and PaperSizes,
        /// DefaultPageSettings and PrinterName stay null unless set.
        /// </summary>
        private sealed class InvalidSettings : IPrinterSettings
        {
            public bool IsValid => false;
            public bool CanDuplex { get; }
            public bool Collate { get; set; }
            public short Copies { get; set; }
            public IPageSettings DefaultPageSettings { get; }
            public Duplex Duplex { get; set; }
            public bool IsDefaultPrinter { get; }
            public bool IsPlotter { get; }
            public int LandscapeAngle { get; }
            public int MaximumCopies { get; }
            public int MaximumPage { get; set; }
            public int MinimumPage { get; set; }
            public PaperSize[] PaperSizes { get; }
            /// <summary>
            /// A new empty collection on each read, never null.
            /// </summary>
            public PaperSourceCollection PaperSources => new PaperSourceCollection(new PaperSource[0]);
            public PrinterResolutionCollection PrinterResolutions => new PrinterResolutionCollection(new PrinterResolution[0]);
            public PrintRange PrintRange { get; set; }
            public int FromPage { get; set; }
            public int ToPage { get; set; }
            public bool PrintToFile { get; set; }
            public string? PrintFileName { get; set; }
            public string PrinterName { get; set; }
            public bool SupportsColor { get; }
        }

        /// <summary>
        /// Stands in for page settings when no device is attached; every measurement reads as zero
        /// or empty.
        /// </summary>
        private sealed class InvalidPageSettings : IPageSettings
        {
            public Rectangle Bounds => Rectangle.Empty;
            public bool Color { get; set; }
            public float HardMarginX => 0;
            public float HardMarginY => 0;
            public bool Landscape { get; set; }
            public Margins Margins { get; set; }
            public PaperSize PaperSize { get; set; }
            public RectangleF PrintableArea => RectangleF.Empty;
            /// <summary>
            /// A new placeholder on each read.
            /// </summary>
            public IPrinterSettings PrinterSettings => new InvalidSettings();
            public PaperSource PaperSource { get; set; }
            public PrinterResolution PrinterResolution { get; set; }
        }
        #endregion
    }
}
