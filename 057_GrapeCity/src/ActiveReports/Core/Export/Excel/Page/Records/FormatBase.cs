using System.Drawing;
using GrapeCity.SharpCells;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	using BorderLineStyle = GrapeCity.SharpCells.BorderLineStyle;
	/// <summary>
	/// Written from its callers: one border line as the page export reads it back, a colour and a
	/// line style. The cell border wrapper (CellBorder2) and the page export's border value
	/// (CellBorder) implement it; CellRange2.GetBorder hands it out. (StyleTable.FormatBase, the
	/// nested XF data class, is another type.)
	/// </summary>
	internal interface FormatBase
	{
		Color Color { get; }

		BorderLineStyle LineStyle { get; }
	}
}
