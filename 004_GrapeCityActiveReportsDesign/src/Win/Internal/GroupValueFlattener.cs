/*
 * Turns one chain of nested group definitions into a flat list of value descriptors by recursing
 * once per level through InternalGroups. Each level appends its group name to _groupsSequence,
 * which starts with the scope name. That sequence is then read by index to choose the parent-total
 * row name for group and total segments. Subclasses decide how a segment becomes a descriptor, and
 * they may add segments for groups that contain inner groups. Totals go before or after a group's
 * segments according to DisplayTotalBeforeGroup.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal;

using System;
using System.Collections.Generic;
using System.Linq;

internal abstract class GroupValueFlattener
{
    private readonly GroupDefinition _group;
    private readonly Action<ValueDescriptor, string> _nameSetter;
    private readonly Action<ValueDescriptor, string> _parentNameSetter;
    private readonly string _tablixScopeName;
    /// <summary>
    /// Holds the scope name, then one group name per level visited, so index L+1 holds the level-L
    /// group.
    /// </summary>
    private readonly List<string> _groupsSequence;

    protected GroupValueFlattener(
        GroupDefinition group,
        Action<ValueDescriptor, string> nameSetter,
        Action<ValueDescriptor, string> parentNameSetter,
        string parentName)
    {
        _group = group;
        _nameSetter = nameSetter;
        _parentNameSetter = parentNameSetter;
        _tablixScopeName = parentName;
        _groupsSequence = new List<string> { _tablixScopeName };
    }

    /// <summary>
    /// Picks the entry two levels up, with negative indexes clamped to 0. For scope S and groups
    /// G0..G3 at level 3, the sequence is S,G0,G1,G2,G3 and index 1 yields G0. Levels 0 to 2 all
    /// yield S.
    /// </summary>
    protected string GetTotalParentGroupNameForTotalSegment(int currentLevel)
    {
        if (_groupsSequence.Count < 2)
        {
            return _tablixScopeName;
        }

        var previousGroupNameOnCurrentOrTopLevel = currentLevel - 2;
        if (previousGroupNameOnCurrentOrTopLevel < 0)
        {
            previousGroupNameOnCurrentOrTopLevel = 0;
        }

        return _groupsSequence.ElementAt(previousGroupNameOnCurrentOrTopLevel);
    }

    /// <summary>
    /// At level L this returns the entry added by the level above, which is the scope name at level
    /// 0. At level 2 it is G1.
    /// </summary>
    protected string GetTotalParentGroupNameForGroupSegment(int currentLevel) => _groupsSequence.ElementAt(currentLevel);

    private IEnumerable<ValueDescriptor> CreateFlatGroupsMap(GroupDefinition group, string parentName, string sourceGroupName, int level)
    {
        // The name must be added before the lookups below so that index arithmetic matches the
        // current level.
        _groupsSequence.Add(group.GroupName);
        var totalParentGroupName = GetTotalParentGroupNameForTotalSegment(level);

        var flatGroupSegments = new List<ValueDescriptor>();
        // At level 1 the parent is the level-0 group, passed in as sourceGroupName, instead of the
        // scope name. Deeper levels use parentName, which the caller set to its own group name.
        void ParentNameSetter(ValueDescriptor group) =>
            _parentNameSetter.Invoke(group, level == 1 ? sourceGroupName : parentName);

        if (group.IncludeTotal && group.DisplayTotalBeforeGroup)
        {
            CreateTotalValues(flatGroupSegments, level, parentName, sourceGroupName, totalParentGroupName, true);
        }

        if (group.InternalGroups != null)
        {
            // Intermediate groups only get their own segments if a subclass adds them here.
            // Recursion then flattens the inner group one level deeper.
            AddSegmentsForInternalGroup(flatGroupSegments, level, group, _nameSetter, ParentNameSetter);

            flatGroupSegments.AddRange(
                CreateFlatGroupsMap(group.InternalGroups, level != 0 ? group.GroupName : parentName, group.GroupName, level + 1));
        }
        else
        {
            // Only the innermost group of the chain gets a segment through the base path.
            var totalParentRowName = GetTotalParentGroupNameForGroupSegment(level);
            SetValueDescriptorSegments(
                flatGroupSegments,
                _nameSetter,
                ParentNameSetter,
                group.GroupName,
                totalParentRowName);
        }

        if (group.IncludeTotal && !group.DisplayTotalBeforeGroup)
        {
            CreateTotalValues(flatGroupSegments, level, parentName, sourceGroupName, totalParentGroupName, true);
        }

        return flatGroupSegments;
    }

    protected virtual void AddSegmentsForInternalGroup(
        List<ValueDescriptor> flatValueDescriptors,
        int level,
        GroupDefinition group,
        Action<ValueDescriptor, string> nameSetter,
        Action<ValueDescriptor> parentNameSetter)
    {
    }

    /// <summary>
    /// Default total is a single segment named after sourceGroupName at level 1 and after
    /// parentName otherwise, with parentName as its parent.
    /// </summary>
    protected virtual void CreateTotalValues(
        List<ValueDescriptor> flatValueDescriptors,
        int level,
        string parentName,
        string sourceGroupName,
        string parentGroupTotalName,
        bool isTotal = true) =>
        SetValueDescriptorSegments(
            flatValueDescriptors,
            _nameSetter,
            group => _parentNameSetter.Invoke(group, parentName),
            level == 1 ? sourceGroupName : parentName,
            parentGroupTotalName,
            isTotal: isTotal);

    protected abstract void SetValueDescriptorSegments(
        List<ValueDescriptor> flatValueDescriptors,
        Action<ValueDescriptor, string> nameSetter,
        Action<ValueDescriptor> parentNameSetter,
        string groupName,
        string parentGroupTotalName,
        bool isTotal = false);

    /// <summary>
    /// Starts at level 0 with the scope as parent and an empty source group name.
    /// </summary>
    public IEnumerable<ValueDescriptor> Build()
        => CreateFlatGroupsMap(_group, _tablixScopeName, string.Empty, 0);
}
