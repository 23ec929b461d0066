/*
 * A plain field bag for one tablix grouping: source field name and type, sorting, the page-break
 * choice, the expand/collapse choice, and whether a total row is shown and whether it comes first.
 */
using System;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixGrouping
{
    internal class TablixGroupingSettings
    {
        internal SortingItem SortingItem;
        internal string SourceFieldName;
        internal Type SourceFieldType;
        internal bool StartGroupOnNewPage;
        internal bool ExpandCollapseGroup;
        internal bool IncludeTotalRow;
        internal bool DisplayTotalRowFirst;
    }
}
