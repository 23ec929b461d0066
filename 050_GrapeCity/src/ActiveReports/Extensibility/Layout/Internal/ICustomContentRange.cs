/*
 * Content range that forks a new range for a custom report item.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Extensibility.Layout.Internal
{
	public interface ICustomContentRange : IContentRange
	{
		IContentRange Fork(ICustomReportItem reportItem);
	}
}
