namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Written from its caller: the base of a cell's set of borders (CellBorders2), compared by value.
	/// </summary>
	internal abstract class BorderSetBase
	{
	}
}
