/*
 * Reports paper dimensions in inches from a PrintDocument's default page settings. Two dirty flags
 * keep the work lazy: printer validity is read the first time width or height is asked for, and
 * the inch size is recomputed only while the size is dirty and the printer is valid. Until that
 * happens, width and height return the Letter default of 8.5 by 11. Setting PaperSize writes
 * through to the document and marks the size for recomputation.
 */
using System.Drawing;
using System.Drawing.Printing;
using GrapeCity.ActiveReports.Win.Printing;

namespace GrapeCity.ActiveReports.Win.Internal
{
	internal class PrintDocumentPaperProvider : PaperSizeProviderBase
	{
		private readonly PrintDocument _printDocument;
		private bool _isPrinterSettingsValid;

		/// <summary>
		/// Fallback in inches. It is used while the printer settings are invalid or not yet
		/// checked.
		/// </summary>
		private SizeF _paperSizeInch = new SizeF(8.5f, 11);

		private bool _printerSettingsDirty = true;
		private bool _paperSizeDirty = true;

		public PrintDocumentPaperProvider(PrintDocument printDocument)
		{
			_printDocument = printDocument;
		}

		public override PaperSize DefaultPaperSize
		{
			get
			{
				if (_defaultPaperSize == null)
					_defaultPaperSize = _printDocument.DefaultPageSettings.PaperSize;
				return _defaultPaperSize;
			}
		}

		public override PrinterSettings.PaperSizeCollection PaperSizes => _printDocument.PrinterSettings.PaperSizes;

		private void CalcPaperSizeInInch()
		{
			// Without valid printer settings the previous inch size, first of all the Letter
			// default, is kept.
			if (!(_isPrinterSettingsValid && _paperSizeDirty))
				return;
			var paperSize = DefaultPaperSize;
			// PaperSize is in hundredths of an inch, so 850 by 1100 becomes 8.5 by 11 inches.
			_paperSizeInch = new SizeF(paperSize.Width / 100.0f, paperSize.Height / 100.0f);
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
				// Clearing the cached default makes the next read reload it from the document, and
				// the dirty flag makes the inch size follow.
				_paperSizeDirty = true;
				_printDocument.DefaultPageSettings.PaperSize = value;
				_defaultPaperSize = null;
			}
		}

		private void EnsurePrinterSettingsValid()
		{
			if (!_printerSettingsDirty)
				return;
			// Read once per instance: the flag is never set again, so later printer changes are
			// not re-checked.
			_isPrinterSettingsValid = _printDocument.PrinterSettings.IsValid;
			_printerSettingsDirty = false;
		}
	}
}
