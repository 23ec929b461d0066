/*
 * Data holders for row grouping: RowGroupsSettings adds a stepped-layout flag to the inherited
 * group list, and each RowGroupSettings records one group's source field and type, sort option,
 * page break, expand/collapse and total-row choices.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class RowGroupsSettings : GroupingsSettings
    {
        internal bool SteppedRowGroups { get; set; }
    }

    internal class GroupingsSettings
    {
        internal IEnumerable<RowGroupSettings> Groupings { get; set; }
    }

    internal class RowGroupSettings
    {
        internal SortingOption SortingItem;
        internal string SourceFieldName;
        internal Type SourceFieldType;
        internal bool StartGroupOnNewPage;
        internal bool ExpandCollapseGroup;

        internal bool IncludeTotalRow;
        internal bool DisplayTotalRowFirst;
    }
}
