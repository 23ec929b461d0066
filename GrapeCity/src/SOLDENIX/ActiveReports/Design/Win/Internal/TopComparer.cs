/*
 * Orders report items by their Top position, through one shared instance. If either item is null
 * the pair compares as equal.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class TopComparer : IComparer<ReportItem>
    {
        public static TopComparer Instance { get; private set; }

        static TopComparer()
        {
            Instance = new TopComparer();
        }

        public int Compare(ReportItem a, ReportItem b)
        {
            if (a != null && b != null)
            {
                return a.Top.CompareTo(b.Top);
            }
            return 0;
        }
    }
}
