// Written from its callers: LineShape casts the page export's integer line style to it, and DrawingRecord
// writes it unchanged as the Escher lineDashing property (0x1CE); the values are that property's.
namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	internal enum ShapeLineDashing
	{
		Solid = 0,
		DashSys = 1,
		DotSys = 2,
		DashDotSys = 3,
		DashDotDotSys = 4,
		DotGel = 5,
		DashGel = 6,
		LongDashGel = 7,
		DashDotGel = 8,
		LongDashDotGel = 9,
		LongDashDotDotGel = 10
	}
}
