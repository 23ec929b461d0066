/*
 * Declares a settable design-time rounding radius and a read-only rounding radius definition from
 * the report model.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design
{
	internal interface IRoundedShapeDesigner
	{
		DesignRoundingRadius RoundingRadius { get; set; }

		RoundingRadius RoundingRadiusDefinition { get; }
	}
}
