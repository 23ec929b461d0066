/*
 * Two comparers sort report controls in ascending order, one by their Left coordinate and one by
 * their Top coordinate. Controls with equal coordinates compare as 0, so a sort gives them no set
 * relative order.
 */
using System;
using GrapeCity.ActiveReports.Design.ArDesigner.Designers;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using GrapeCity.ActiveReports.SectionReportModel;
using System.Diagnostics.CodeAnalysis;

namespace GrapeCity.ActiveReports.Design.ArDesigner.CommandProcessors
{
    internal sealed class ReportDesignerCommandProcessor : StandardCommandProcessor
    {
        private sealed class SortControlsByLeftComparer : System.Collections.Generic.Comparer<ARControl>
        {
            public override int Compare(ARControl x, ARControl y)
            {
                return x.Left.CompareTo(y.Left);
            }
        }
        private sealed class SortControlsByTopComparer : System.Collections.Generic.Comparer<ARControl>
        {
            public override int Compare(ARControl x, ARControl y)
            {
                return x.Top.CompareTo(y.Top);
            }
        }
    }
}
