using System;
using System.Linq;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Export.Excel.Page;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Rendering.Components.ToC;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Written from its callers (ExcelExport, SheetBuilder, TraversalVisitor): the export's settings and services
	/// and the workbook it writes (the .xls workbook of ExcelWorkbook), with the sheet being written.
	/// </summary>
	internal class ExportContext
	{
		private ExcelWorkbook workbook;
		private int sheetCount;

		public ExportContext(ExcelExportSettings settings, ITextMetricsProvider metricsProvider, IRenderersFactory renderersFactory,
			PaperSizesProvider.PaperSizes paperSize, BookmarkService bookmarkService)
		{
			Settings = settings;
			MetricsProvider = metricsProvider;
			RenderersFactory = renderersFactory;
			PaperSize = paperSize;
			BookmarkService = bookmarkService;
			CharsPerInch = CharactersPerInch(metricsProvider, new GrapeCity.ActiveReports.Drawing.FontInfo("Arial", 10));
		}

		public ExcelExportSettings Settings { get; }

		public ITextMetricsProvider MetricsProvider { get; }

		public IRenderersFactory RenderersFactory { get; }

		public PaperSizesProvider.PaperSizes PaperSize { get; }

		public BookmarkService BookmarkService { get; }

		/// <summary>Characters of the default cell font in an inch: turns column widths into Excel's units.</summary>
		public float CharsPerInch { get; }

		public ExcelWorkbook Workbook => workbook ?? (workbook = CreateWorkbook());

		public ExcelWorksheet CurrentSheet { get; private set; }

		protected int NextSheetNumber() => ++sheetCount;

		public virtual ExcelWorksheet AddSheet(PageSection sheetInfo)
		{
			CurrentSheet = Workbook.AddWorksheet(sheetInfo.Name, NextSheetNumber());
			// The workbook gives a right-to-left sheet its view (WINDOW2); a left-to-right one gets it here.
			if (!Settings.RightToLeft)
				CurrentSheet.SheetImpl.Shapes2.Add(new SheetViewSettings());
			sheetInfo.Worksheet = CurrentSheet;
			return CurrentSheet;
		}

		public virtual void SetColumnWidth(int column, float twips) => CurrentSheet.SetWidth(column, twips, CharsPerInch);

		public virtual void SetRowHeight(int row, float twips) => CurrentSheet.SetHeight(row, twips);

		public virtual void SetCell(AreaRenderInfo cells, object value)
		{
			var range = (CellRange2)CurrentSheet.AddRange(cells.Row, cells.RowCount, cells.Column, cells.ColumnCount);
			range.SetValue(value);
			if (cells.RowCount > 1 || cells.ColumnCount > 1)
				range.Merge();
		}

		/// <summary>Content written later than its cells (nothing of this export's cells waits): nothing to flush.</summary>
		public void FlushDelayed()
		{
		}

		private ExcelWorkbook CreateWorkbook()
		{
			var book = new ExcelWorkbook(FileFormat.Xls, Settings.UseDefaultPalette, Settings.SheetName, Settings.RightToLeft);
			var security = Settings.Security;
			if (!string.IsNullOrEmpty(security.Password) || !string.IsNullOrEmpty(security.WritePassword) || security.ReadOnlyRecommended)
				book.SetSecuritySettings(security.Password, security.WritePassword, security.ProtectedBy, security.ReadOnlyRecommended);
			return book;
		}

		private static float CharactersPerInch(ITextMetricsProvider metricsProvider, GrapeCity.ActiveReports.Drawing.FontInfo font)
		{
			var format = StringFormatEx.GetGenericTypographic;
			format.MeasureTrailingSpaces = true;
			int maxDigitWidth = (int)Math.Round("0123456789".Max(d => metricsProvider.MeasureString(font, d.ToString(), format, float.MaxValue, float.MaxValue).Width));
			return maxDigitWidth > 0 ? 1440 / maxDigitWidth : 0;
		}
	}
}
