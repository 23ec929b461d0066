/*
 * Builds the row-group hierarchy of tablix members through GroupLayoutBase. Each total is a single
 * captioned member padded with blank members down to the leaf level. CountValues is fixed at 0, so
 * no extenders are added. Call Build to get the top-level members.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal {
using System.Collections.Generic;
using GrapeCity.ActiveReports.PageReportModel;

/// <summary>
/// Implementation of the <see cref="GroupLayoutBase"/>
/// <br />logic for building row groups.
///</summary>
internal sealed class RowGroupLayout : GroupLayoutBase, IBuilder<IEnumerable<TablixMember>>
{
    public RowGroupLayout(
        GroupDescriptor rowsGroup,
        int groupsLevelsCount,
        Length rowHeight,
        string tablixName,
        TablixBuilder rwmToolBuilder)
        : base(rwmToolBuilder, ReportDefaults.TablixRowGroupNamePattern, 0, groupsLevelsCount, rowsGroup, rowHeight, tablixName)
    {
    }

    protected override void AddTotalSegments(List<TablixMember> tablixMembers, int groupLevel)
    {
        var groupingMember = CreateTotalMember();
        // For example, with three group levels a total at level 1 gets one blank member below it,
        // and a total at level 2 gets none.
        var nestedLevelsCount = GroupsLevelsCount - (groupLevel + 1);
        if (nestedLevelsCount > 0)
        {
            CreateNestedSegments(nestedLevelsCount, groupingMember);
        }

        tablixMembers.Add(groupingMember);
    }

    /// <summary>
    /// Chains the given number of blank members under outerMember, each one inside the one before,
    /// and returns outerMember.
    /// </summary>
    private TablixMember CreateNestedSegments(int nestedLevelsCount, TablixMember outerMember)
    {
        TablixMember memberSegment = outerMember;
        TablixMember currentNestedSegment = memberSegment;
        for (int index = 0; index < nestedLevelsCount; index++)
        {
            TablixMember nestedGroupSegment = CreateEmptyMember();
            currentNestedSegment.TablixMembers.Add(nestedGroupSegment);
            currentNestedSegment = nestedGroupSegment;
        }

        return memberSegment;
    }

    public IEnumerable<TablixMember> Build()
    {
        return BuildGroupsLayout();
    }
}
}
