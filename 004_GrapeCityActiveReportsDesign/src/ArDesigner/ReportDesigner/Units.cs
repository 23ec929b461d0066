
/*
 * Four measurement units; Centimeters is zero and therefore the default.
 */
namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner
{
	internal enum Units
	{
		Centimeters,
		Inches,
		Document,
		Pixels,
	}
}
