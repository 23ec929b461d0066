/*
 * Layout section and area that also exposes its report section.
 */
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface ISectionArea : ILayoutSection, ILayoutArea
	{
		ReportSectionBase ReportSection { get; }
	}
}
