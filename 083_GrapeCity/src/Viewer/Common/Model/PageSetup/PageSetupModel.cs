/*
 * Page setup state for printing a document. It holds the printer, page, layout and watermark
 * settings plus the current page index. The index stays valid for the current document: a listener
 * resets it whenever the document or its page count changes. Replacing the printer runs
 * OnChangePrinter, which carries the chosen paper over or picks the nearest size that fits. Clone
 * shares the printer but copies the other settings.
 */
using System;
using System.ComponentModel;
using System.Linq;

namespace GrapeCity.Viewer.Common.Model.PageSetup
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class PageSetupModel : ActiveModel
	{
		/// <summary>
		/// Uses plain new settings objects. CreateDefault instead uses each model's CreateDefault,
		/// for example a gray Arial watermark at 72 points and 45 degrees.
		/// </summary>
		public PageSetupModel() : this(new GrapeCity.ActiveReports.Viewer.Common.Internal.VirtualPrinterSettings(), new PageSettingsModel(), new LayoutSettingsModel(), new WatermarkSettingsModel())
		{
		}

		public static PageSetupModel CreateDefault()
		{
			return new PageSetupModel(new GrapeCity.ActiveReports.Viewer.Common.Internal.VirtualPrinterSettings(), PageSettingsModel.CreateDefault(), LayoutSettingsModel.CreateDefault(), WatermarkSettingsModel.CreateDefault());
		}

		/// <summary>
		/// validatePageIndex runs once here and again whenever Document or its PageCount changes.
		/// An index left from an earlier document is therefore reset to 0, or to null when the
		/// document has no pages.
		/// </summary>
		private PageSetupModel(PrinterSettings printerSettings, PageSettingsModel pageSettings, LayoutSettingsModel layoutSettings, WatermarkSettingsModel watermarkSettings)
		{
			this._printerSettings = printerSettings;
			this._printerPageSettings = pageSettings;
			this._layoutSettings = layoutSettings;
			this._watermark = watermarkSettings;
			Action validatePageIndex;
			validatePageIndex = delegate ()
			{
				int? pageCount = this.Document.PageCount;
				// If PageCount is null, neither branch applies, because lifted comparisons with
				// null are false. A set index is then left as it is.
				if (pageCount > 0 && this.CurrentPageIndex == null)
				{
					this.CurrentPageIndex = 0;
					return;
				}
				if (this.CurrentPageIndex != null && this.CurrentPageIndex >= pageCount)
				{
					// The index goes through the setter, which turns 0 into null when the new
					// document has 0 pages.
					this.CurrentPageIndex = 0;
				}
			};
			this.Listen<PageSetupModel, DocumentModel, int?>((PageSetupModel m) => m.Document, (DocumentModel d) => d.PageCount, validatePageIndex);
			validatePageIndex();
		}
		public DocumentModel Document
		{
			get
			{
				return this._document;
			}
			set
			{
				// Document is never null. It starts as DocumentModel.NullInstance and null is
				// rejected here.
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				this.SetProperty<DocumentModel>(() => this.Document, ref this._document, value);
			}
		}
		public int? CurrentPageIndex
		{
			get
			{
				return this._currentPageIndex;
			}
			set
			{
				// Null is always accepted. A non-null index needs a document with a known page
				// count.
				if (value != null && this.Document.PageCount == null)
				{
					throw new ArgumentOutOfRangeException("Invalid page index: " + value);
				}
				// Out-of-range indexes become the first page instead of throwing: with 5 pages,
				// both 7 and -1 become 0. With no pages they become null.
				if (((value != null && value.GetValueOrDefault() < 0) || (value != null && value.GetValueOrDefault() >= this.Document.PageCount.Value)) && value != null)
				{
					value = this.Document.PageCount.Value > 0 ? 0 : (int?)null;
				}
				this.SetProperty<int?>(() => this.CurrentPageIndex, ref this._currentPageIndex, value, null);
			}
		}

		public LayoutSettingsModel LayoutSettings
		{
			get
			{
				return this._layoutSettings;
			}
		}
		public WatermarkSettingsModel Watermark
		{
			get
			{
				return this._watermark;
			}
		}
		public PageSettingsModel PageSettings
		{
			get
			{
				return this._printerPageSettings;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				this.SetProperty<PageSettingsModel>(() => this.PageSettings, ref this._printerPageSettings, value, null);
			}
		}
		public PrinterSettings PrinterSettings
		{
			get
			{
				return this._printerSettings;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				// OnChangePrinter is passed to SetProperty as the change callback, so switching
				// printers can change PageSettings.PaperSize.
				this.SetProperty<PrinterSettings>(() => this.PrinterSettings, ref this._printerSettings, value, new Action<PrinterSettings>(this.OnChangePrinter));
			}
		}

		public PageSetupModel Clone()
		{
			// The clone shares the same PrinterSettings instance but gets its own copies of the
			// page, layout and watermark settings. It starts with DocumentModel.NullInstance and
			// no page index.
			return new PageSetupModel(this._printerSettings, this._printerPageSettings.Clone(), this._layoutSettings.Clone(), this._watermark.Clone());
		}

		private void OnChangePrinter(PrinterSettings newPrinter)
		{
			PaperSize oldPaperSize = this.PageSettings.PaperSize;
			if (newPrinter.PaperSizes.Count == 0)
			{
				throw new ArgumentException("Printer does not contain paper sizes defined");
			}
			// Contains uses PaperSize.Equals, so the name, custom flag, units and size must all
			// match to keep the old paper.
			if (newPrinter.PaperSizes.Contains(oldPaperSize))
			{
				return;
			}
			// Picks the smallest paper, by width plus height, that is no smaller in either
			// dimension. Ties keep list order. For example, a custom 200 by 280 mm paper against
			// the virtual list gives A4 (sum 507), ahead of A4Small and A4Transverse.
			PaperSize paperSize = newPrinter.PaperSizes.Where((PaperSize size) => size.CompareTo(oldPaperSize) >= 0).OrderBy((PaperSize size) => size.Size.Width + size.Size.Height).FirstOrDefault<PaperSize>();
			if (!paperSize.IsEmpty)
			{
				this.PageSettings.PaperSize = paperSize;
				return;
			}
			// Used when the first pick is reported empty: falls back to the smallest paper the
			// printer offers.
			PaperSize paperSize2 = newPrinter.PaperSizes.OrderBy((PaperSize size) => size.Size.Width + size.Size.Height).FirstOrDefault<PaperSize>();
			this.PageSettings.PaperSize = paperSize2;
		}

		private readonly LayoutSettingsModel _layoutSettings;
		private PageSettingsModel _printerPageSettings;

		private readonly WatermarkSettingsModel _watermark;
		private DocumentModel _document = DocumentModel.NullInstance;
		private PrinterSettings _printerSettings;
		private int? _currentPageIndex;
	}
}
