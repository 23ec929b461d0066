// Written from its caller LineShape, which casts the page export's integer compound style to it: the
// kinds of the Escher lineStyle property (single, double and triple lines).
namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	internal enum Compound
	{
		Simple = 0,
		Double = 1,
		ThickThin = 2,
		ThinThick = 3,
		Triple = 4
	}
}
