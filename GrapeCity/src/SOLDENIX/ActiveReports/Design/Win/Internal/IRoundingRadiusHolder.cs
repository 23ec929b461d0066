/*
 * Holds a settable design rounding radius next to the read-only rounding radius definition from
 * the report model.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal interface IRoundingRadiusHolder
	{
		DesignRoundingRadius RoundingRadius { get; set; }

		GrapeCity.ActiveReports.PageReportModel.RoundingRadius RoundingRadiusDefinition { get; }
	}
}
