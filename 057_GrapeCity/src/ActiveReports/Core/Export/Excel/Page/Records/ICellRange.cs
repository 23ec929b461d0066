using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Written from its callers: a range of worksheet cells as ExcelWorksheet.AddRange hands it out (CellRange2) and
	/// UpdateCollapsibleData reads it; row and column numbers are 1-based.
	/// </summary>
	internal interface ICellRange
	{
		int StartRowNumber { get; }

		int RowCount { get; }

		int StartColumnNumber { get; }

		int ColumnCount { get; }

		Color BackGroundColor { get; }

		Color Color { get; }

		bool WrapText { get; }

		bool Bold { get; }

		bool SingleUnderline { get; }

		bool DoubleUnderline { get; }

		bool LineThrough { get; }

		int Orientation { get; }

		void SetValue(object value);
	}
}
