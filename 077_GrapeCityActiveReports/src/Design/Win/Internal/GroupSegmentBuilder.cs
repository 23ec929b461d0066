/*
 * Flattens a chain of nested GroupDescriptors into an ordered list of ValueDescriptors. Build
 * starts a recursion at level 0 that records each group name in _groupsSequence. At each level it
 * emits total segments before or after the inner content, and the subclass decides what a segment
 * contains. The two constructor delegates select which name properties (column or row) are filled.
 * _groupsSequence is never cleared, so a second Build on the same instance appends after the names
 * left by the first.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal abstract class GroupSegmentBuilder
    {
        private GroupDescriptor topLevelGroup;
        private Action<ValueDescriptor, string> setCurrentGroupDataAttributeColumn;
        private Action<ValueDescriptor, string> setCurrentGroupDataAttributeParentColumn;
        /// <summary>
        /// Seeds index 0 of _groupsSequence and is the fallback total parent.
        /// </summary>
        private string initialParentGroupName;
        /// <summary>
        /// Index 0 holds the initial parent; index k+1 holds the group visited at recursion level
        /// k.
        /// </summary>
        private readonly List<string> _groupsSequence;

        protected abstract void SetValueDescriptorSegments(List<ValueDescriptor> flatValues, Action<ValueDescriptor, string> setCurrentDataAttribute, 
            Action<ValueDescriptor> completeDataAttributeCreation, string targetGroupName, string targetTotalGroupName, bool isTotalSiblingGroup = false);

        protected GroupSegmentBuilder(GroupDescriptor topLevelGroup, Action<ValueDescriptor, string> setCurrentGroupDataAttributeColumn, 
            Action<ValueDescriptor, string> setCurrentGroupDataAttributeParentColumn, string initialParentGroupName)
        {
            this.topLevelGroup = topLevelGroup;
            this.setCurrentGroupDataAttributeColumn = setCurrentGroupDataAttributeColumn;
            this.setCurrentGroupDataAttributeParentColumn = setCurrentGroupDataAttributeParentColumn;
            this.initialParentGroupName = initialParentGroupName;
            _groupsSequence = new() { this.initialParentGroupName };
        }

        /// <summary>
        /// Called after the current group is added. It returns the entry at max(level-2, 0). For
        /// example, with [T, G0, G1, G2], level 3 gives G0 and levels 0 to 2 give T.
        /// </summary>
        protected string GetTotalParentGroupNameForTotalSegment(int recursionLevel)
        {
            if (_groupsSequence.Count < 2)
                return this.initialParentGroupName;

            var group = recursionLevel - 2;
            if (group < 0) group = 0;

            return _groupsSequence.ElementAt(group);
        }

        /// <summary>
        /// At level k, index k holds the name recorded just before the current group. With [T, G0,
        /// G1], level 1 gives G0. An index out of range throws ArgumentOutOfRangeException.
        /// </summary>
        protected string GetTotalParentGroupNameForGroupSegment(int recursionLevel)
        {
            return _groupsSequence.ElementAt(recursionLevel);
        }

        private IEnumerable<ValueDescriptor> CreateFlatGroupsMap(GroupDescriptor group, string parentName, string sourceGroupName, int recursionLevel)
        {
            int level = recursionLevel;
            var groupName = sourceGroupName;
            var initialRecursionGroupName = parentName;

            // Adding the name before the total lookup keeps the indices used by both Get methods
            // aligned with the level.
            _groupsSequence.Add(group.GroupName);

            var totalParentGroupName = GetTotalParentGroupNameForTotalSegment(level);

            var flatValues = new List<ValueDescriptor>();

            // Sets each descriptor's parent to the enclosing group. At level 1, parentName still
            // carries the initial name, so sourceGroupName (the level-0 group) is used instead.
            // Trace: level 0 gets the initial name, level 1 gets G0 and level 2 gets G1.
            var IterateOverGroupChildren = new Action<ValueDescriptor>(value =>
            {
                var targetParentGroupNameForDbValue = level == 1 ? groupName : initialRecursionGroupName;
                setCurrentGroupDataAttributeParentColumn(value, targetParentGroupNameForDbValue);
            });

            //Process total before
            if (group.IncludeTotal && group.DisplayTotalBeforeGroup)
                CreateTotalValues(flatValues, level, initialRecursionGroupName, groupName, totalParentGroupName);

            // A non-leaf group lets the subclass add its own segment, then appends the child's
            // flattened list. When it recurses, a level-0 group passes the initial name as parent.
            if (group.InternalGroups is not null)
            {
                AddSegmentsForInternalGroup(flatValues, level, group, setCurrentGroupDataAttributeColumn, IterateOverGroupChildren);
                flatValues.AddRange(CreateFlatGroupsMap(group.InternalGroups, level != 0 ? group.GroupName : initialRecursionGroupName, group.GroupName, level + 1));
            }
            else
            {
                // Only the innermost group reaches this branch, as a non-total segment.
                var targetParentGroupNameForDbValueTotal = GetTotalParentGroupNameForGroupSegment(level);
                SetValueDescriptorSegments(flatValues, setCurrentGroupDataAttributeColumn, IterateOverGroupChildren, targetGroupName: group.GroupName, targetTotalGroupName: targetParentGroupNameForDbValueTotal, false);
            }

            //Process total after
            if (group.IncludeTotal && !group.DisplayTotalBeforeGroup)
                CreateTotalValues(flatValues, level, initialRecursionGroupName, groupName, totalParentGroupName);

            return flatValues;
        }

        /// <summary>
        /// The default adds nothing, so intermediate groups produce segments only when a subclass
        /// overrides this.
        /// </summary>
        protected virtual void AddSegmentsForInternalGroup(List<ValueDescriptor> flatValues, int recursionLevel,
            GroupDescriptor innerGroup, Action<ValueDescriptor, string> setCurrentDataAttribute,
            Action<ValueDescriptor> completeDataAttributeCreation)
        {
        }

        /// <summary>
        /// The target name is the enclosing group's name, or the initial name at level 0. The
        /// parent is set to initialRecursionGroupName.
        /// </summary>
        protected virtual void CreateTotalValues(List<ValueDescriptor> flatValues, int recursionLevel, string initialRecursionGroupName, string groupName, string totalParentGroupName, bool isTotalSimblingGroup=true)
        {
            string group = initialRecursionGroupName;
            SetValueDescriptorSegments(flatValues, setCurrentGroupDataAttributeColumn,
                new Action<ValueDescriptor>(gh => 
                {
                    setCurrentGroupDataAttributeParentColumn(gh, group);
                }),
                targetGroupName: recursionLevel == 1 ? groupName : initialRecursionGroupName, targetTotalGroupName: totalParentGroupName, isTotalSimblingGroup);
        }

        /// <summary>
        /// The empty source name is only read at level 1, where the recursion replaces it with the
        /// top group's name.
        /// </summary>
        public IEnumerable<ValueDescriptor> Build()
        {
            return CreateFlatGroupsMap(topLevelGroup, this.initialParentGroupName, string.Empty, 0);
        }
    }
}
