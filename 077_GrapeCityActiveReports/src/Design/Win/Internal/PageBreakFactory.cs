/*
 * Maps a visibility flag to a group page break: true breaks between group instances, false sets no
 * break location. Each call returns a new PageBreak.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class PageBreakFactory
	{
		internal static PageReportModel.PageBreak GetPageBreakForGroup(bool pageBreakVisible)
		{
			if (!pageBreakVisible)
			{
				return new PageReportModel.PageBreak
				{
					BreakLocation = PageReportModel.BreakLocation.None
				};
			}

			return new PageReportModel.PageBreak
			{
				BreakLocation = PageReportModel.BreakLocation.Between
			};
		}
	}
}
