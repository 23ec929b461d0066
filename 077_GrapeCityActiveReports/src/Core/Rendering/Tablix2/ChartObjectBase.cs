/*
 * Empty abstract root of the chart object hierarchy, built only by subclasses.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Tablix2
{
	internal abstract class ChartObjectBase
	{
		protected ChartObjectBase() {}
	}
}
