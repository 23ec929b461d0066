/*
 * Layout area tagged with its report and with whether it is a header, body or footer.
 */
using GrapeCity.ActiveReports.Extensibility.Layout.Areas;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Extensibility.Layout
{
	public interface ILayoutSection : ILayoutArea
	{
		IReport Report { get; }

		LayoutPageSectionType SectionType { get; }
	}
}
