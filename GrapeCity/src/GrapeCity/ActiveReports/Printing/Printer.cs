using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using GrapeCity.ActiveReports.Printing;
using WinPrintDocument = System.Drawing.Printing.PrintDocument;

#pragma warning disable IDE1006

namespace GrapeCity.ActiveReports.Printing
{
    /// <summary>
    /// Provides a method for controlling aspects of printing using the Win Forms System.Drawing.Printing namespace.
    /// </summary>
    [ToolboxItem(false)]
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable")]
    public class Printer
    {
        #region Constructors

        /// <summary>
        /// Any handlers already stored would be attached here. None are stored yet at construction,
        /// so this call attaches nothing.
        /// </summary>
        internal Printer(IWinPrinter winPrinter)
        {
            WinPrinter = winPrinter;
            AttachEvents();
        }

        /// <summary>
        /// With no printer set, every property returns its fallback value and every setter does
        /// nothing.
        /// </summary>
        internal Printer()
        {

        }

        /// <summary>
        /// Detaches the handlers from the old printer before swapping, so that printer stops
        /// raising events to them. They are then reattached to the new one. Settings are loaded
        /// only after the swap and only when some bytes are given, so they are applied to the new
        /// printer.
        /// </summary>
        internal void SetPrinter(IWinPrinter winPrinter, byte[] settings)
        {
            DetachEvents();
            WinPrinter = winPrinter;
            AttachEvents();
            if (settings != null && settings.Length > 0)
            {
                // The reader and stream are not disposed here. A MemoryStream over an array holds
                // no unmanaged resource.
                LoadSettings(new BinaryReader(new MemoryStream(settings)));
            }
        }

        #endregion Constructors

        #region Events

        /// <summary>
        /// The subscribed handlers are kept here, apart from the printer, so they survive a null
        /// printer and can be moved to a replacement printer by SetPrinter.
        /// </summary>
        PrintEventHandler _beginPrint;
        PrintEventHandler _endPrint;
        PrintPageEventHandler _printPage;
        QueryPageSettingsEventHandler _queryPageSettings;

        void AttachEvents()
        {
            if (WinPrinter == null)
                return;
            if (_beginPrint != null) WinPrinter.CommonBeginPrint += _beginPrint;
            if (_endPrint != null) WinPrinter.CommonEndPrint += _endPrint;
            if (_printPage != null) WinPrinter.CommonPrintPage += _printPage;
            if (_queryPageSettings != null) WinPrinter.CommonQueryPageSettings += _queryPageSettings;
        }

        void DetachEvents()
        {
            if (WinPrinter == null)
                return;
            if (_beginPrint != null) WinPrinter.CommonBeginPrint -= _beginPrint;
            if (_endPrint != null) WinPrinter.CommonEndPrint -= _endPrint;
            if (_printPage != null) WinPrinter.CommonPrintPage -= _printPage;
            if (_queryPageSettings != null) WinPrinter.CommonQueryPageSettings -= _queryPageSettings;
        }

        /// <summary>
        /// Occurs when the <see cref="Print"/> method is called. 
        /// </summary>
        public event PrintEventHandler BeginPrint
        {
            add
            {
                // Each handler is stored locally and also forwarded to the current printer. Both
                // places must stay in step, or SetPrinter would detach a handler the printer never
                // had.
                _beginPrint += value;
                if (WinPrinter != null) WinPrinter.CommonBeginPrint += value;
            }
            remove
            {
                _beginPrint -= value;
                if (WinPrinter != null) WinPrinter.CommonBeginPrint -= value;
            }
        }

        /// <summary>
        /// Occurs when printing of the document ends. 
        /// </summary>
        public event PrintEventHandler EndPrint
        {
            add
            {
                _endPrint += value;
                if (WinPrinter != null) WinPrinter.CommonEndPrint += value;
            }
            remove
            {
                _endPrint -= value;
                if (WinPrinter != null) WinPrinter.CommonEndPrint -= value;
            }
        }

        /// <summary>
        /// Occurs when a page is printed. 
        /// </summary>
        public event PrintPageEventHandler PrintPage
        {
            add
            {
                _printPage += value;
                if (WinPrinter != null) WinPrinter.CommonPrintPage += value;
            }
            remove
            {
                _printPage -= value;
                if (WinPrinter != null) WinPrinter.CommonPrintPage -= value;
            }
        }

        /// <summary>
        /// Occurs before each page is printed. 
        /// </summary>
        public event QueryPageSettingsEventHandler QueryPageSettings
        {
            add
            {
                _queryPageSettings += value;
                if (WinPrinter != null) WinPrinter.CommonQueryPageSettings += value;
            }
            remove
            {
                _queryPageSettings -= value;
                if (WinPrinter != null) WinPrinter.CommonQueryPageSettings -= value;
            }
        }

        #endregion Events

        #region Properties

        internal IWinPrinter WinPrinter { get; private set; }

        /// <summary>
        /// Setters become no-ops when there is no printer, and nothing is kept to apply to a
        /// printer set later.
        /// </summary>
        void Update(Action<IWinPrinter> update)
        {
            if (WinPrinter != null)
                update(WinPrinter);
        }

        /// <summary>
        /// Gets a value indicating whether the <see cref="WinPrintDocument" /> will print to a file.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsVirtual => WinPrinter?.IsVirtual ?? true;

        /// <summary>
        /// Gets or sets a value indicating whether the report should be printed in landscape or portrait orientation.
        /// </summary>
        public bool Landscape
        {
            get => WinPrinter?.Landscape ?? false;
            set => Update((printer) => printer.Landscape = value);
        }

        /// <summary>
        /// Gets the paper height, in hundredths of an inch. 
        /// </summary>
        public float PaperHeight => WinPrinter?.PaperHeight ?? 0;

        /// <summary>
        /// Gets the paper width, in hundredths of an inch.
        /// </summary>
        public float PaperWidth => WinPrinter?.PaperWidth ?? 0;

        /// <summary>
        /// Gets or sets the name of the printed document that appears in a printer status display.
        /// </summary>
        public string DocumentName
        {
            get => WinPrinter?.DocumentName ?? string.Empty;
            set => Update((printer) => printer.DocumentName = value);
        }

        /// <summary>
        /// Gets or sets a string that specifies the name of the printer used to print the document. The default is 
        /// the string, "&lt;default printer&gt;".
        /// </summary>
        public string PrinterName
        {
            get => WinPrinter?.PrinterName ?? string.Empty;
            set => Update((printer) => printer.PrinterName = value);
        }

        /// <summary>
        /// Gets or sets a value indicating the paper size.
        /// </summary>
        public PaperKind PaperKind
        {
            get => WinPrinter?.CommonPaperKind ?? PaperKind.Custom;
            set => Update((printer) => printer.CommonPaperKind = value);
        }

        /// <summary>
        /// Gets or sets the printer settings.
        /// </summary>
        public IPrinterSettings PrinterSettings
        {
            // With no printer, each read returns a new empty instance, so changes made to the
            // returned object are lost.
            get => WinPrinter?.CommonPrinterSettings ?? new EmptyPrinterSettings();
            set => Update((printer) => printer.CommonPrinterSettings = value);
        }

        sealed class EmptyPrinterSettings : IPrinterSettings
        {
            public bool IsValid => false;

            /// <summary>
            /// These get-only members stay at their defaults, such as false, 0 or null. PaperSizes
            /// is therefore null while PaperSources is empty.
            /// </summary>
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

            public PrintRange PrintRange { get; set; }

            public int FromPage { get; set; }

            public int ToPage { get; set; }

            public bool PrintToFile { get; set; }

            public string PrintFileName { get; set; }

            public string PrinterName { get; set; }

            public PaperSourceCollection PaperSources => new PaperSourceCollection(new PaperSource[0]);

            public bool SupportsColor { get; }
        }
        /// <summary>
        /// Gets the page settings that are in effect by default.
        /// </summary>
        public IPageSettings DefaultPageSettings => WinPrinter?.CommonDefaultPageSettings ?? new EmptyPageSettings();

        sealed class EmptyPageSettings : IPageSettings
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
            /// Returns a new empty settings object on every read.
            /// </summary>
            public IPrinterSettings PrinterSettings => new EmptyPrinterSettings();

            public PaperSource PaperSource { get; set; }
        }
        
        /// <summary>
        /// Gets or sets the size of the paper to use.
        /// </summary>
        public PaperSize PaperSize
        {
            // With no printer, this returns a new 0 x 0 custom size on each read.
            get => WinPrinter?.CommonPaperSize ?? new PaperSize(PaperKind.Custom, "Custom", 0, 0);
            set => Update((printer) => printer.CommonPaperSize = value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the printer used printable area origin as margins.
        /// </summary>
        public bool OriginAtMargins
        {
            get => WinPrinter?.OriginAtMargins ?? false;
            set => Update((printer) => printer.OriginAtMargins = value);
        }

        #endregion Properties

        #region Serialization

        /// <summary>
        /// Saves printer properties.
        /// </summary>
        /// <param name="binWriter">A writer to save properties into.</param>
        public void SaveSettings(BinaryWriter binWriter)
        {
            // Writes nothing when there is no printer. The format of the saved data belongs to the
            // printer implementation, so LoadSettings must be given data from a compatible
            // printer.
            Update((printer) => printer.SaveSettings(binWriter));
        }

        /// <summary>
        /// Loads printer properties.
        /// </summary>
        /// <param name="binReader">A reader to load properties from.</param>
        public void LoadSettings(BinaryReader binReader)
        {
            Update((printer) => printer.LoadSettings(binReader));
        }

        #endregion Serialization

        #region Print

        /// <summary>
        /// Prints the document.
        /// </summary>
        public void Print()
        {
            // Does nothing when no printer is available, and no error is raised.
            WinPrinter?.Print();
        }
        #endregion
    }
}
