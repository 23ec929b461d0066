/*
 * Forks a report section for a rendering context. Page and main report sections fork themselves, a
 * FixedPageSection2 creates a copy with its own data scope, and any other section is returned
 * unchanged.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal static class ReportSectionFactory
	{
		public static ReportSectionBase Fork(this ReportSectionBase reportSection, RenderingContext renderingContext)
		{
			ReportSectionBase result;
			if (!(reportSection is PageReportSection pageReportSection))
			{
				if (!(reportSection is MainReportSection mainReportSection))
				{
					if (!(reportSection is FixedPageSection2 fixedPageSection))
					{
						result = reportSection;
					}
					else
					{
						result = fixedPageSection.CreateWithDataScope(renderingContext);
					}
				}
				else
				{
					result = mainReportSection.ForkForContext(renderingContext);
				}
			}
			else
			{
				result = pageReportSection.ForkForContext(renderingContext);
			}
			return result;
		}
	}
}
