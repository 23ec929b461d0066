/*
 * Maps the start-each-group-on-new-page option to a group page break: Between when set, otherwise
 * None.
 */
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
	internal static class PageBreakFactory
	{
		internal static PageBreak GetPageBreakForGroup(bool startEachGroupOnNewPage)
		{
			if(!startEachGroupOnNewPage)
			{
				return new PageBreak { BreakLocation = BreakLocation.None };
			}

			return new PageBreak { BreakLocation = BreakLocation.Between };
		}
	}
}
