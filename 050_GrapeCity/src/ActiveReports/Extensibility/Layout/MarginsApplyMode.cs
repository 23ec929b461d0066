/*
 * Margins apply either to Page (0, the default) or to Body (1).
 */
namespace GrapeCity.ActiveReports.Extensibility.Layout
{
	public enum MarginsApplyMode
	{
		Page,
		Body
	}
}
