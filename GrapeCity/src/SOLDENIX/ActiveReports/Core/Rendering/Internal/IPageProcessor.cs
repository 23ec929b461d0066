/*
 * Processes one laid-out page of a report, given the report's bookmarks and its report section.
 */
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface IPageProcessor
	{
		void ProcessPage(IReport report, IMetadataDictionary bookmarks, ILayoutPage page, ReportSectionBase reportSection);
	}
}
