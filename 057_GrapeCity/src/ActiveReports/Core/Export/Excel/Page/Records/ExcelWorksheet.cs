/*
 * Wraps one sheet of an ExcelWorkbook. It creates the sheet in the workbook model, sets column
 * widths and row heights, anchors images and lines, hands out CellRange2 ranges, and raises
 * outline levels for collapsible report items from the workbook's shared toggle map. Callers pass
 * 1-based row and column numbers, and each method shifts them as its underlying call expects.
 */
using System.Collections.Generic;
using System.Linq;
using DDR = GrapeCity.ActiveReports.Export.Excel.DDR;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	internal class ExcelWorksheet : WorksheetBase2
	{
		private readonly ExcelWorkbook parentWorkbook;
		private readonly Worksheet2 worksheet;

		private CellRange3 rows;
		private CellRange3 columns;
		private readonly int sheetOrder;

		public int Order => sheetOrder;

		/// <summary>
		/// Dictionary.Add throws if the same shape is registered twice.
		/// </summary>
		private readonly IDictionary<DrawingShape, string> shapeHyperlinks = new Dictionary<DrawingShape, string>();

		public ExcelWorksheet(ExcelWorkbook workbook, string name = null, int order = 0)
		{
			parentWorkbook = workbook;
			// The sheet is created in the parent model immediately, using the given name and
			// order.
			worksheet = new Worksheet2(parentWorkbook.Impl.AddWorksheet(name, order));
			sheetOrder = order;
		}

		public void AddShapeHyperlink(string address, CellArea shape)
		{
			shapeHyperlinks.Add(shape.area, address);
		}

		public ExcelWorkbook Workbook => parentWorkbook;

		internal Worksheet4 SheetImpl =>
			worksheet.wsImpl;

		public int LastColumn => worksheet.innerSheet.MaxCol;
		public int LastRow => worksheet.innerSheet.MaxRow;

		public ToggleMapping ToggleMap => Workbook.ToggleMap;

		/// <summary>
		/// Returns early for report items without a toggle entry. Each row of the range is indexed
		/// 0-based: StartRowNumber 5 with RowCount 3 touches RowInfos 4, 5 and 6. A level is only
		/// raised, never lowered, and Hidden and Collapsed are copied only when the level is
		/// raised, so a row keeps the deepest level of the items covering it.
		/// </summary>
		public void UpdateCollapsibleData(GrapeCity.ActiveReports.Extensibility.Rendering.Components.IReportItem reportItem, ICellRange excelRange)
		{
			var toggleItem = default(ToggleItem);
			if (!this.ToggleMap.TryGetToggleItem(reportItem, out toggleItem))
			{
				return;
			}
			for (int row = excelRange.StartRowNumber - 1; row < excelRange.StartRowNumber + excelRange.RowCount - 1; row++)
			{
				var rowOutlineLevel = SheetImpl.RowInfos[row];
				if (rowOutlineLevel.OutLevel < toggleItem.RowLevel)
				{
					rowOutlineLevel.OutLevel = toggleItem.RowLevel;
					rowOutlineLevel.Hidden = toggleItem.Hidden;
					rowOutlineLevel.Collapsed = toggleItem.Collapsed;
				}
			}
			// Columns follow the same 0-based, raise-only rule using the toggle's ColumnLevel.
			for (var column = excelRange.StartColumnNumber - 1; column < excelRange.StartColumnNumber +
										excelRange.ColumnCount - 1; column++)
			{
				var columnOutlineLevel = SheetImpl.ColumnInfos[column];
				if (columnOutlineLevel.OutLevel < toggleItem.ColumnLevel)
				{
					columnOutlineLevel.OutLevel = toggleItem.ColumnLevel;
					columnOutlineLevel.Hidden = toggleItem.Hidden;
					columnOutlineLevel.Collapsed = toggleItem.Collapsed;
				}
			}
		}

		public PageSetupWrapper PageSetup => worksheet.PageSetup;

		public Hyperlinks Hyperlinks => worksheet.PrintSettings;

		public IList<LineShape> Lines { get => worksheet.Shapes.Cast<CellArea>().Select(s => s.area).OfType<LineShape>().ToArray(); }

		/// <summary>
		/// The rows and columns ranges are fetched on first use and then reused.
		/// </summary>
		private CellRange3 RowsRange => rows ?? (rows = worksheet.Rows);

		private CellRange3 ColumnsRange => columns ?? (columns = worksheet.Columns);

		public void SetWidth(int column, float width, float charsPerInch)
		{
			const double mcfConversionFactor = 307.2829;
			// Dividing by TwipsPerInch and multiplying by charsPerInch gives the width in
			// characters, which is then scaled by 256 / 307.2829 before it is assigned.
			var w = width * charsPerInch / Units.TwipsPerInch * 256f / mcfConversionFactor;
			ColumnsRange[1, column].ColumnWidth = w;
		}

		public void SetHeight(int row, float height)
		{
			// The height arrives in twips and is divided by TwipsPerPoint to give points.
			float v = height / Units.TwipsPerPoint;
			RowsRange[row, 1].RowHeight = v;
		}

		public CellArea AddImage(byte[] imageData, int startRowNumber, int startColumnNumber, int endRowNumber, int endColumnNumber, bool autoSize = true)
		{
			// The start row and column are reduced by one while the end is passed unchanged, with
			// zero offsets; rows 2 to 3 anchor from 1 to 3.
			return worksheet.Shapes.AddImage(imageData, startRowNumber - 1, 0, startColumnNumber - 1, 0, endRowNumber, 0, endColumnNumber, 0, autoSize);
		}

		public void AddLine(int colorIndex, int lineStyle, int lineCap, float lineWidth, bool flip, int startRowNumber,
			int startColumnNumber, int endRowNumber, int endColumnNumber, int compoundStyle)
		{
			// Unlike AddImage, the start is passed unchanged and the end is increased by one.
			worksheet.Shapes.AddLine(colorIndex, lineStyle, lineCap, lineWidth, flip, false, false,
				startRowNumber, startColumnNumber, endRowNumber + 1, endColumnNumber + 1, compoundStyle);
		}

		/// <summary>
		/// The range covers rowCount rows from startRowNumber, so its last row is startRowNumber +
		/// rowCount - 1.
		/// </summary>
		public ICellRange AddRange(int startRowNumber, int rowCount, int startColumnNumber, int columnCount)
			=> new CellRange2(startRowNumber, rowCount, startColumnNumber, columnCount, this);
	}
}
