using GrapeCity.SharpCells;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Written from its caller Formula2.Parse: what a formula's text is read against - the workbook
	/// (defined names, sheets of 3-D references), the worksheet (null for a defined name), the
	/// reference style, and the zero-based cell the formula belongs to, the base of relative
	/// references.
	/// </summary>
	internal sealed class FormulaParserContext
	{
		public FormulaParserContext(Workbook3 workbook, Worksheet4 worksheet, ReferenceStyle referenceStyle, int row, int column)
		{
			Workbook = workbook;
			Worksheet = worksheet;
			ReferenceStyle = referenceStyle;
			Row = row;
			Column = column;
		}

		public Workbook3 Workbook { get; }

		public Worksheet4 Worksheet { get; }

		public ReferenceStyle ReferenceStyle { get; }

		public int Row { get; }

		public int Column { get; }

		public CellRange4.Cell BaseCell => new CellRange4.Cell(Column, Row);
	}
}
