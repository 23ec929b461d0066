/*
 * Hit-test outcomes; NoWhere is 0 and so the default result.
 */
namespace GrapeCity.ActiveReports.Extensibility.Layout
{
	public enum HitTestResult
	{
		NoWhere,

		InteractiveArea,

		NonIteractiveArea,

		TooltipArea,

		TooltipInteractiveArea
	}
}
