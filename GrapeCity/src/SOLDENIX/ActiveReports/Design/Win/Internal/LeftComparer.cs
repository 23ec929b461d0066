/*
 * Orders report items by their Left position, through one shared instance. If either item is null
 * the pair compares as equal.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class LeftComparer : IComparer<ReportItem>
    {
        public static LeftComparer Instance { get; private set; }

        static LeftComparer()
        {
            Instance = new LeftComparer();
        }

        public int Compare(ReportItem a, ReportItem b)
        {
            if (a != null && b != null)
            {
                return a.Left.CompareTo(b.Left);
            }
            return 0;
        }
    }
}
