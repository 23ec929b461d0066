/*
 * Lets a report item produce a new IReportItem for a given data scope.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Rendering.Facade.RenderingTree
{
	public interface IForkableReportItem
	{
		IReportItem Fork(IDataScope dataScope);
	}
}
