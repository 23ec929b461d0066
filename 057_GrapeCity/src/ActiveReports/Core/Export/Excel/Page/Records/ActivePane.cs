// Written from its callers: SheetPane.ActivePane, read and written by PaneRecord as the 16-bit pnnAcct
// field of the BIFF8 PANE record (0 lower right, 1 upper right, 2 lower left, 3 upper left).
namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	internal enum ActivePane : short
	{
		BottomRight = 0,
		TopRight = 1,
		BottomLeft = 2,
		TopLeft = 3
	}
}
