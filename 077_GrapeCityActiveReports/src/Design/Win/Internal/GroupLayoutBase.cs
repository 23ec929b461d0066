/*
 * Turns a chained GroupDescriptor into nested TablixMember segments, one group member per level.
 * Optional total segments go before or after each group as siblings in the caller's list.
 * BuildGroupsLayout starts the recursion at level 0. Each level names its group, recurses into
 * InternalGroups, adds extenders at the deepest level, sets expand/collapse toggles, and appends
 * the collected children to the group member. Subclasses decide what a total segment and an
 * extender look like.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal {
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;

/// <summary>
/// Base class with the common
/// <br />logic for building groups hierarchy.
///</summary>
internal abstract class GroupLayoutBase : ElementsFactoryHolder
{
    /// <summary>
    /// A composite format string that gets TablixName, the source field name and the level number
    /// as arguments 0, 1 and 2.
    /// </summary>
    private readonly string _groupPrefix;
    private readonly GroupDescriptor _group;
    /// <summary>
    /// Passed through unchanged to VisibilityToggler when a toggle action is set.
    /// </summary>
    private readonly bool _isHierarchicalMode;
    public GroupLayoutBase(
        TablixBuilder builder,
        string groupPrefix,
        int countValues,
        int groupsLevelsCount,
        GroupDescriptor group,
        Length groupSize,
        string tablixName,
        bool isHierarchicalMode = true)
        : base(builder)
    {
        _groupPrefix = groupPrefix;
        CountValues = countValues;
        GroupsLevelsCount = groupsLevelsCount;
        _group = @group;
        GroupSize = groupSize;
        TablixName = tablixName;
        _isHierarchicalMode = isHierarchicalMode;
    }

    /// <summary>
    /// Specify group size.
    /// </summary>
    protected Length GroupSize { get; }

    protected string TablixName { get; }

    /// <summary>
    /// The number of elements that need to be created as a linear hierarchy inside a group segment.
    /// </summary>
    protected int CountValues { get; }

    /// <summary>
    /// The number of levels in a hierarchy that can present segments for all actual grouping levels.
    /// </summary>
    protected int GroupsLevelsCount { get; }

    protected virtual void AddExtendersToGroup(List<TablixMember> tablixMembers)
    {
    }

    protected abstract void AddTotalSegments(List<TablixMember> tablixMembers, int groupLevel);

    protected void AddToggleAction(PreviousGroupInfo previousGroupSorting, TablixMember groupMember)
    {
        VisibilityToggler.SetToggleAction(previousGroupSorting, groupMember, _isHierarchicalMode);
    }

    /// <summary>
    /// Converts tablix groups into a nested Tablix members only with actual grouping levels.
    /// </summary>
    /// <returns>Builds grouping hierarchy with tablix members.</returns>
    protected IEnumerable<TablixMember> BuildGroupsLayout()
    {
        var tablixMembers = new List<TablixMember>();
        // The default PreviousGroupInfo marks the top level as having no enclosing group, so no
        // toggle is set on it.
        BuildGroupLayout(_group, tablixMembers, default(PreviousGroupInfo), 0);
        return tablixMembers;
    }

    private void BuildGroupLayout(GroupDescriptor group, List<TablixMember> memberSegments, PreviousGroupInfo previousGroupSorting, int level)
    {
        // The level number becomes the third argument of the name pattern, so two levels grouping
        // on the same field still get different names.
        string currentGroupSortingExpression = level.ToString();
        // Total segments are siblings of the group member, so they go into memberSegments, before
        // or after the group according to DisplayTotalBeforeGroup.
        if (group.IncludeTotal && group.DisplayTotalBeforeGroup)
        {
            AddTotalSegments(memberSegments, level);
        }

        var (groupMember, groupName) = CreateGroupMember(group, currentGroupSortingExpression);
        memberSegments.Add(groupMember);
        // Nested groups and extenders are collected in this separate list and appended to the
        // group member at the end, which keeps them in creation order.
        var internalSegments = groupMember.TablixMembers.ToList();
        if (group.InternalGroups != null)
        {
            // The nested level gets this group's name and expand/collapse setting, so its member
            // can toggle from this group.
            var currentGroupSorting = new PreviousGroupInfo(group.ExpandCollapseGroup, groupName);
            BuildGroupLayout(group.InternalGroups, internalSegments, currentGroupSorting, level + 1);
        }

        // Only the deepest level gets extenders, and only when there is more than one value. With
        // CountValues 0 or 1 nothing is added.
        if (level == GroupsLevelsCount - 1 && CountValues > 1)
        {
            AddExtendersToGroup(internalSegments);
        }

        // A toggle is set only when an enclosing group exists and its info marks it as
        // expand/collapse.
        if (!previousGroupSorting.IsEmpty() && previousGroupSorting.IsPreviousGroupExpandCollapse)
        {
            AddToggleAction(previousGroupSorting, groupMember);
        }

        if (group.IncludeTotal && !group.DisplayTotalBeforeGroup)
        {
            AddTotalSegments(memberSegments, level);
        }

        AddCreatedMembersToCollection(internalSegments, groupMember);
    }

    /// <summary>
    /// Adds created TablixMember segments into the targetTablixMember by the linear order.
    /// </summary>
    protected virtual void AddCreatedMembersToCollection(IEnumerable<TablixMember> members, TablixMember targetTablixMember)
    {
        // Returns without change on a null or empty list or a null target.
        if (members == null || members.Count() <= 0 || targetTablixMember == null)
        {
            return;
        }

        for (int index = 0; index < members.Count(); index++)
        {
            targetTablixMember.TablixMembers.Add(members.ElementAt(index));
        }
    }

    protected TablixMember CreateEmptyMember()
    {
        // Builds a blank header cell at GroupSize. Subclasses use it to pad total segments down to
        // the leaf depth.
        var headerCell = ElementsFactory.CreateTablixHeader(string.Empty, string.Empty, GroupSize);
        TextBoxStyler.ApplyDefaultHeaderStyle(headerCell.CellContents.ReportItem as TextBox);

        return TablixBuilder.CreateTablixMember(headerCell);
    }

    /// <summary>
    /// Generates a segment whose header shows the Total caption.
    /// </summary>
    /// <returns>Created total TablixMember member.</returns>
    protected TablixMember CreateTotalMember()
    {
        var headerCell = ElementsFactory.CreateFieldTablixHeader(ReportDefaults.TotalString, GroupSize, false);
        TextBoxStyler.ApplyDefaultHeaderStyle(headerCell.CellContents.ReportItem as TextBox);

        return TablixBuilder.CreateTablixMember(headerCell);
    }

    protected virtual (TablixMember Group, string Name) CreateGroupMember(GroupDescriptor group, string groupSortingSegment)
    {
        var headerCell = ElementsFactory.CreateFieldTablixHeader(group.SourceFieldName, GroupSize, true);
        // For example, at level 1 the pattern gets TablixName, the field name and "1".
        string groupName = string.Format(_groupPrefix, TablixName, group.SourceFieldName, groupSortingSegment);
        // Name of the group should be unique inside single report
        group.GroupName = groupName;
        // The same name is written to the descriptor, the header text box and its designer site,
        // when there is one, so all three stay in step.
        var tb = headerCell.CellContents.ReportItem as TextBox;
        tb.Name = groupName;
        if (tb.Site != null)
        {
            tb.Site.Name = groupName;
        }

        TextBoxStyler.ApplyDefaultHeaderStyle(tb);

        // The member gets the descriptor's page-break and sorting settings before it is returned.
        var tablixGroup = TablixBuilder.CreateTablixGroup(group.SourceFieldName, groupName, headerCell);
        SetPageBreakAndSorting(tablixGroup, group);
        return (tablixGroup, groupName);
    }

    protected void SetPageBreakAndSorting(TablixMember grouping, GroupDescriptor group)
    {
        if (grouping == null)
        {
            return;
        }

        // The page break is set only when the member has a Grouping, and a sort is added only when
        // it has a Sorting collection and the factory returns a sort.
        if (grouping.Grouping != null)
        {
            var pageBreak = PageBreakFactory.GetPageBreakForGroup(group.StartGroupOnNewPage);
            grouping.Grouping.PageBreak = pageBreak;
        }

        if (grouping.Sorting != null)
        {
            var sortBy = SortingFactory.GetSorting(group.SortingItem, group.SourceFieldName);
            if (sortBy != null)
            {
                grouping.Sorting.Add(sortBy);
            }
        }
    }
}
}
