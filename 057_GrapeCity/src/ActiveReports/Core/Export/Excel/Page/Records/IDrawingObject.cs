// Written from its only user, IDrawingAnchor, which extends it; no caller asks anything more of a
// drawing object than the anchor's cell rectangle.
namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	internal interface IDrawingObject
	{
	}
}
