/*
 * Builds the column-group hierarchy of tablix members, with GroupLayoutBase doing the recursive
 * walk and this class supplying the column-specific extenders and totals. Each total takes
 * CountValues side-by-side members. The deepest group gets CountValues leaf members when there is
 * more than one value. Call Build after construction to get the top-level members.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal {
using System.Collections.Generic;
using GrapeCity.ActiveReports.PageReportModel;

/// <summary>
/// Converts a tablix column group into a groups hierarchy of tablix members.
///</summary>
internal sealed class ColumnGroupLayout : GroupLayoutBase, IBuilder<IEnumerable<TablixMember>>
{
    public ColumnGroupLayout(
        TablixBuilder rwmToolBuilder,
        GroupDescriptor columnGroup,
        int groupsLevelsCount,
        int valuesCount,
        string tablixName,
        Length cellHeight)
        : base(rwmToolBuilder, ReportDefaults.TablixColumnGroupNamePattern, valuesCount, groupsLevelsCount, columnGroup, cellHeight, tablixName)
    {
    }

    /// <summary>
    /// The base calls this only at the deepest group level and only when CountValues exceeds one;
    /// with three values it adds three header-less leaf members.
    /// </summary>
    protected override void AddExtendersToGroup(List<TablixMember> tablixMembers)
    {
        int countExtenders = CountValues;
        for (int extenderIndex = 0; extenderIndex < countExtenders; extenderIndex++)
        {
            tablixMembers.Add(TablixBuilder.CreateTablixMember());
        }
    }

    protected override void AddTotalSegments(List<TablixMember> tablixMembers, int groupLevel)
    {
        // Adds one member per value: the first shows the Total caption and the rest are blank, so
        // a total spans as many columns as there are values.
        for (int childIndex = 0; childIndex < CountValues; childIndex++)
        {
            TablixMember tablixMember;
            if (childIndex == 0)
            {
                tablixMember = CreateTotalMember();
            }
            else
            {
                tablixMember = CreateEmptyMember();
            }

            CreateInternalSegments(tablixMember, groupLevel);
            tablixMembers.Add(tablixMember);
        }
    }

    private void CreateInternalSegments(TablixMember memberSegment, int groupLevel)
    {
        // Levels below this one. With three group levels and groupLevel 0 this is 2, giving total,
        // empty, empty, leaf, so the total reaches the same depth as the real groups.
        var nestedLevelsCount = GroupsLevelsCount - (groupLevel + 1);
        var currentMemberSegment = memberSegment;
        for (int index = 0; index < nestedLevelsCount; index++)
        {
            TablixMember nestedGroupSegment = CreateEmptyMember();
            currentMemberSegment.TablixMembers.Add(nestedGroupSegment);
            currentMemberSegment = nestedGroupSegment;
        }

        // Every chain ends in a header-less leaf, even when no nested levels remain.
        currentMemberSegment.TablixMembers.Add(TablixBuilder.CreateTablixMember());
    }

    public IEnumerable<TablixMember> Build()
    {
        return BuildGroupsLayout();
    }
}
}
