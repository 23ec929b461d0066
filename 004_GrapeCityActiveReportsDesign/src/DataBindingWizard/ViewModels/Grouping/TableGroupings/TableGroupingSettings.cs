/*
 * A plain field bag describing one table grouping: its source field and type, sorting, whether
 * headers and footers are included and repeated, the page-break choice and the expand/collapse
 * choice.
 */
using System;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TableGroupings
{
    internal class TableGroupingSettings
    {
        internal SortingItem SortingItem;
        internal bool IncludeGroupHeader;
        internal bool IncludeGroupFooter;
        internal bool RepeatGroupHeader;
        internal bool RepeatGroupFooter;
        internal string SourceFieldName;
        internal Type SourceFieldType;
        internal bool StartGroupOnNewPage;
        internal bool ExpandCollapseGroup;
    }
}
