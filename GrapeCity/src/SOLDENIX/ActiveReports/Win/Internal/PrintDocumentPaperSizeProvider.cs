/*
 * Answers paper size questions for a print document and reports the default page's paper in
 * inches. Printer validity and the inch size are both computed lazily and cached behind dirty
 * flags. While the printer settings are invalid, the width and height stay at the initial Letter
 * size.
 */
using System.Drawing;
using System.Drawing.Printing;

namespace GrapeCity.ActiveReports.Win.Internal
{
	using PrinterSettings = System.Drawing.Printing.PrinterSettings;

	internal class PrintDocumentPaperSizeProvider : PrinterBackend
	{
		private readonly System.Drawing.Printing.PrintDocument _printDocument;
		/// <summary>
		/// This holds 8.5 by 11 (portrait Letter), width before height. It is returned unchanged
		/// whenever the printer settings are not valid.
		/// </summary>
		private SizeF _paperSizeInch = new SizeF(8.5f, 11);
		private bool _isPrinterSettingsValid = false;
		private bool _printerSettingsDirty = true;
		private bool _paperSizeDirty = true;

		public PrintDocumentPaperSizeProvider(PrintDocument document)
		{
			_printDocument = document;
		}

		public override PaperSize DefaultPaperSize => _defaultPaperSize ?? (_defaultPaperSize = _printDocument.DefaultPageSettings.PaperSize);

		public override PrinterSettings.PaperSizeCollection PaperSizes => _printDocument.PrinterSettings.PaperSizes;

		private void CalcPaperSizeInInch()
		{
			// PaperSize values are in hundredths of an inch, so 850 by 1100 becomes 8.5 by 11.
			// Nothing is computed until printer validity has been checked.
			if (!_isPrinterSettingsValid || !_paperSizeDirty)
				return;
			_paperSizeInch = new SizeF(DefaultPaperSize.Width / 100f, DefaultPaperSize.Height / 100f);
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
				CalcPaperSizeInInch();
				return DefaultPaperSize;
			}

			set
			{
				_paperSizeDirty = true;
				_printDocument.DefaultPageSettings.PaperSize = value;
				// Clearing the cached default makes the next read fetch the new size from the
				// document.
				_defaultPaperSize = null;
			}
		}

		private void EnsurePrinterSettingsValid()
		{
			// No member of this class sets the flag back, so validity is read from the printer
			// only once.
			if (!_printerSettingsDirty)
				return;
			_isPrinterSettingsValid = _printDocument.PrinterSettings.IsValid;
			_printerSettingsDirty = false;
		}
	}
}
