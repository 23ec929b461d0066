/*
 * Flattens a chain of nested groups into an ordered list of ValueDescriptors for one axis. Build
 * recurses from level 0 through InternalGroups, and the leaf group gets its segments from the
 * subclass's SetValueDescriptorSegments. On the way back, each group with IncludeTotal appends
 * total segments, so leaf segments come first and then totals from the innermost group outward.
 * The subclass's two setters decide whether names go to row or column properties, and
 * _groupsSequence records the visited names for the total-parent lookups.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
    /// <summary>
    /// Provides common logic for creatin flatten descriptors that present column and row groups.
    /// </summary>
    internal abstract class GroupSegmentsBuilder
    {
        private TablixGroup _group;
        private Action<ValueDescriptor, string> _nameSetter;
        private Action<ValueDescriptor, string> _parentNameSetter;
        private string _parentName;
        /// <summary>
        /// Starts as the scope name and gains one name per level, so at level L it holds the scope
        /// at index 0 and the level-i group at index i + 1. Nothing clears it, so this layout holds
        /// for the first Build on an instance.
        /// </summary>
        private readonly List<string> _groupsSequence;

        #region Constructors

        protected GroupSegmentsBuilder(TablixGroup group, Action<ValueDescriptor, string> nameSetter,
            Action<ValueDescriptor, string> parentNameSetter, string parentName)
        {
            _group = group;
            _nameSetter = nameSetter;
            _parentNameSetter = parentNameSetter;
            _parentName = parentName;
            _groupsSequence = new List<string>() { _parentName };
        }

        #endregion

        #region Abstract members

        /// <summary>
        /// Sets <see cref="ValueDescriptor"/> values and adds in the list. 
        /// </summary>
        protected abstract void SetValueDescriptorSegments(List<ValueDescriptor> flatValueDescriptors,
            Action<ValueDescriptor, string> nameSetter,
            Action<ValueDescriptor> parentNameSetter,
            string groupName,
            string parentGroupTotalName,
            bool isTotal = false);

        #endregion

        /// <summary>
        /// Clamps level − 2 to 0, so levels 0 to 2 return the scope name and level 3 returns the
        /// level-0 group's name.
        /// </summary>
        protected string GetTotalParentGroupNameForTotalSegment(int currentLevel)
        {
            if (_groupsSequence.Count < 2)
            {
                return _parentName;
            }
            int parentGroupIndex = currentLevel - 2;
            if (parentGroupIndex < 0)
            {
                parentGroupIndex = 0;
            }
            return _groupsSequence.ElementAt(parentGroupIndex);
        }

        /// <summary>
        /// Returns the entry above the current group: the scope at level 0, and the level-0 group's
        /// name at level 1.
        /// </summary>
        protected string GetTotalParentGroupNameForGroupSegment(int currentLevel)
        {
            return _groupsSequence.ElementAt(currentLevel);
        }

        private IEnumerable<ValueDescriptor> CreateFlatGroupsMap(TablixGroup group, string parentName, string sourceGroupName, int level)
        {
            _groupsSequence.Add(group.GroupName);
            string parentTotalGroupName = GetTotalParentGroupNameForTotalSegment(level);

            List<ValueDescriptor> flatValueDescriptors = new List<ValueDescriptor>();
            // Level 1 uses the level-0 group's name, passed as sourceGroupName, and every other
            // level uses the parentName argument.
            Action<ValueDescriptor> parentNameValueSetter = (ValueDescriptor n) =>
            {
                _parentNameSetter(n, level == 1 ? sourceGroupName : parentName);
            };

            if (group.InternalGroups!=null)
            {
                AddSegmentsForInternalGroup(flatValueDescriptors, level,  group, _nameSetter, parentNameValueSetter);
                flatValueDescriptors.AddRange(CreateFlatGroupsMap(group.InternalGroups,
                    level != 0 ? group.GroupName : parentName,
                    group.GroupName,
                    level + 1));
            }
            else
            {
                string parentGroupTotalName = GetTotalParentGroupNameForGroupSegment(level);
                SetValueDescriptorSegments(flatValueDescriptors, _nameSetter, parentNameValueSetter, group.GroupName, parentGroupTotalName);
            }
           

            // With scope T and Year > Quarter, both totalled, the order is: Quarter leaf (parent
            // Year, total parent Year), then Quarter's total named Year with parent T, then Year's
            // total named T with parent T.
            if (group.IncludeTotal)
            {
                CreateTotalValues(flatValueDescriptors, level, parentName, sourceGroupName, parentTotalGroupName);
            }

            return flatValueDescriptors;
        }

        protected virtual void AddSegmentsForInternalGroup(List<ValueDescriptor> flatValueDescriptors, 
            int level, 
            TablixGroup group, 
            Action<ValueDescriptor, string> nameSetter, 
            Action<ValueDescriptor> parentNameSetter)
        {

        }

        protected virtual void CreateTotalValues(List<ValueDescriptor> flatValueDescriptors,
            int level,
            string parentName,
            string sourceGroupName,
            string parentGroupTotalName,
            bool isTotal = true)
        {
             SetValueDescriptorSegments(flatValueDescriptors,
                _nameSetter,
                group =>
                {
                    _parentNameSetter(group, parentName);
                },
                level == 1 ? sourceGroupName : parentName,
                parentGroupTotalName,
                isTotal);
        }


        public IEnumerable<ValueDescriptor> Build()
        {
            return CreateFlatGroupsMap(_group, _parentName, string.Empty, 0);
        }
    }
}
