/*
 * Reports paper dimensions in inches from a PrintDocument's default page settings, caching both
 * the printer validity check and the converted size. PaperWidth and PaperHeight first check
 * PrinterSettings.IsValid once, then convert the default paper size from hundredths of an inch.
 * While the printer is invalid, they return the 8.5 x 11 fallback. Setting PaperSize writes
 * through to the document and marks the size dirty, so the next read recomputes it.
 */
using System.Drawing;
using System.Drawing.Printing;

namespace GrapeCity.ActiveReports.Win.Internal
{
    internal class PrintDocumentPaperProvider : PrinterImplBase
    {
        private bool _isPrinterSettingsValid;
        /// <summary>
        /// Used as portrait Letter in inches until valid printer settings provide a real size.
        /// </summary>
        private SizeF _paperSizeInch = new SizeF(8.5f, 11.0f);
        private bool _printerSettingsDirty = true;
        private bool _paperSizeDirty = true;
        private readonly PrintDocument _printDocument;

        public override PaperSize DefaultPaperSize => _defaultPaperSize ?? (_defaultPaperSize = (_printDocument.DefaultPageSettings.PaperSize));

        public override PrinterSettings.PaperSizeCollection PaperSizes => _printDocument.PrinterSettings.PaperSizes;

        void CalcPaperSizeInInch()
        {
            // When the printer settings are invalid, the last computed size or the 8.5 x 11
            // fallback is kept and the print document is not queried.
            if (!_isPrinterSettingsValid || !_paperSizeDirty)
                return;

            // PaperSize values are in hundredths of an inch, so 827 x 1169 becomes 8.27 x 11.69.
            _paperSizeInch.Width = DefaultPaperSize.Width / 100.0f;
            _paperSizeInch.Height = DefaultPaperSize.Height / 100.0f;
            _paperSizeDirty = false;
        }

        public override float PaperWidth
        {
            get
            {
                EnsurePrinterSettingsValid();
                CalcPaperSizeInInch();
                return _paperSizeInch.Width;
            }
        }

        public override float PaperHeight
        {
            get
            {
                EnsurePrinterSettingsValid();
                CalcPaperSizeInInch();
                return _paperSizeInch.Height;
            }
        }

        public override PaperSize PaperSize
        {
            get
            {
                // No validity check runs here, so until PaperWidth or PaperHeight has been read,
                // the inch size stays uncomputed.
                CalcPaperSizeInInch();
                return DefaultPaperSize;
            }
            set
            {
                _paperSizeDirty = true;
                _printDocument.DefaultPageSettings.PaperSize = value;
                // Clearing the inherited cache makes DefaultPaperSize read the new value back from
                // the print document.
                _defaultPaperSize = null;
            }
        }

        public PrintDocumentPaperProvider(PrintDocument printDocument)
        {
            _printDocument = printDocument;
        }

        private void EnsurePrinterSettingsValid()
        {
            if (!_printerSettingsDirty)
                return;

            // The validity result is stored once and reused by every later call.
            _isPrinterSettingsValid = _printDocument.PrinterSettings.IsValid;
            _printerSettingsDirty = false;
        }
    }
}
