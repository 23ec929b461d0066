/*
 * Two positions, Top (0, the default) and Bottom (1).
 */
namespace GrapeCity.ActiveReports.Extensibility.Layout
{
	public enum EvalPosition
	{
		Top,

		Bottom
	}
}
