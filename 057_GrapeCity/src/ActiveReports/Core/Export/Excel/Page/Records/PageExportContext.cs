using System.IO;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Export.Excel.Page;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Rendering.Components.ToC;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.SpreadBuilder;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Written from its callers (ExcelExport, EncryptedWorkbookExporter): the export context of the Open XML formats;
	/// its sheets and cells go into the library's SpreadBuilder workbook, which writes the .xlsx package.
	/// </summary>
	internal sealed class PageExportContext : ExportContext
	{
		private const float TwipsPerPixel = 15f;
		private readonly Workbook book;
		private DDSheet sheet;

		public PageExportContext(ExcelExportSettings settings, ITextMetricsProvider metricsProvider, IRenderersFactory renderersFactory,
			PaperSizesProvider.PaperSizes paperSize, BookmarkService bookmarkService)
			: base(settings, metricsProvider, renderersFactory, paperSize, bookmarkService)
		{
			book = new Workbook
			{
				FileFormat = GrapeCity.SpreadBuilder.FileFormat.Xlsx,
				OpenXmlStandard = settings.OutputFormat == ExcelOutputFormat.OpenXmlStrict
					? GrapeCity.SpreadBuilder.OpenXmlStandard.Strict
					: GrapeCity.SpreadBuilder.OpenXmlStandard.Transitional,
				UseCompression = settings.UseCompression,
				SheetName = settings.SheetName
			};
		}

		public override ExcelWorksheet AddSheet(PageSection sheetInfo)
		{
			sheet = book.Sheets.AddNew();
			if (!string.IsNullOrEmpty(sheetInfo.Name))
				sheet.Name = sheetInfo.Name;
			return null;
		}

		public override void SetColumnWidth(int column, float twips) => sheet.SetColumnWidth((short)(column - 1), twips / TwipsPerPixel);

		public override void SetRowHeight(int row, float twips) => sheet.SetRowHeight(row - 1, (short)twips);

		public override void SetCell(AreaRenderInfo cells, object value)
		{
			var cell = sheet.Cell(cells.Row - 1, cells.Column - 1);
			if (value is double number)
				cell.SetValue(number);
			else
				cell.SetValue(value?.ToString() ?? string.Empty);
			if (cells.RowCount > 1 || cells.ColumnCount > 1)
				cell.Merge((ushort)(cells.RowCount - 1), (ushort)(cells.ColumnCount - 1));
		}

		public void Save(Stream stream) => book.Save(stream);
	}
}
