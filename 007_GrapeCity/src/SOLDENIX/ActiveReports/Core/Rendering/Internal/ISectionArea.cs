using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace SOLDENIX.ActiveReports.Core.Rendering.Internal
{
	internal interface ISectionArea : ILayoutSection, ILayoutArea
	{
		ReportSectionBase ReportSection { get; }
	}
}
