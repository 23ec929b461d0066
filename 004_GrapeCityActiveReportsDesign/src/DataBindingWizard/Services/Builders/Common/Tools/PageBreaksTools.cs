/*
 * Turns the wizard's "start each group on a new page" option into a PageBreak.
 */
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common.Tools
{
    internal static class PageBreaksTools
    {
        /// <summary>
        /// True gives a break between group instances, and false gives an explicit
        /// BreakLocation.None.
        /// </summary>
        internal static PageBreak GetPageBreakForGroup(bool startEachGroupOnNewPage)
        {
            if (!startEachGroupOnNewPage)
            {
                return new PageBreak()
                {
                    BreakLocation = PageReportModel.BreakLocation.None
                };
            }

            return new PageBreak()
            {
                BreakLocation = PageReportModel.BreakLocation.Between
            };
        }

    }
}
