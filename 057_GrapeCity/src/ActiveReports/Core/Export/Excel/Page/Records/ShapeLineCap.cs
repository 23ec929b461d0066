// Written from its callers: LineShape casts the page export's integer line cap to it, and DrawingRecord
// writes it unchanged as the Escher lineEndCapStyle property (0x1D7); the values are that property's.
namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	internal enum ShapeLineCap
	{
		Round = 0,
		Square = 1,
		Flat = 2
	}
}
