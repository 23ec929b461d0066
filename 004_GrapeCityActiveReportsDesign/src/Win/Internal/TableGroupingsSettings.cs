/*
 * Data holders for table grouping: TableGroupingsSettings pairs a rows-layout flag with a list of
 * TableGroupSettings, each recording a group's source field and type, sort option, header and
 * footer inclusion and repetition, page break and expand/collapse choices.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class TableGroupingsSettings
    {
        internal bool IsRowsLayout { get; set; }
        internal IEnumerable<TableGroupSettings> TableGroupings { get; set; }
    }

    internal class TableGroupSettings
    {
        internal SortingOption SortingItem;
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
