using GrapeCity.ActiveReports.Export.Excel.DDR.Common;
using GrapeCity.SharpCells;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Written from its callers (CellRange2): the page export's cell alignments and text direction as the cell format
	/// takes them. The alignment enums share their values (the unmapped ones are the cell format's other members).
	/// </summary>
	internal static class StyleConverter
	{
		public static HAlign ResolveHAlign(CellHorizontalAlign align) => (HAlign)(int)align;

		public static VAlign ResolveVAlign(CellVerticalAlign align) => (VAlign)(int)align;

		public static ReadingOrder ResolveReadingOrder(string direction)
		{
			switch (direction)
			{
				case "LTR": return ReadingOrder.LeftToRight;
				case "RTL": return ReadingOrder.RightToLeft;
				default: return ReadingOrder.Context;
			}
		}
	}
}
