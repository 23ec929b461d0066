/*
 * Walks a chain of nested groups from the outermost inward and turns it into an ordered flat list
 * of value descriptors. The subclass constructors supply setters that decide whether names land in
 * the row or column fields, and subclasses create the descriptors for each segment. Build starts
 * the recursion at level 0 with an empty source group name. Each level can emit a total before its
 * content, then either segments for an inner group followed by that group's recursion, or leaf
 * segments, then a total after. The sequence of group names visited is kept on the instance.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixGenerator.Groups;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixWizardGenerators.Core;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.TablixWizardBuilders.Core.TablixValuesBuilders
{
    internal abstract class FlatGroupsBuilderBase
    {
        private GroupValue _group;
        private System.Action<ValueDescriptor, string> _nameSetter;
        private System.Action<ValueDescriptor, string> _parentNameSetter;
        private string _parentName;
        /// <summary>
        /// Starts as the outer parent name. Each level of recursion appends its group name and
        /// nothing is removed, so index 0 is the parent and index k+1 is the group at level k.
        /// </summary>
        private readonly List<string> _groupsSequence;

        protected FlatGroupsBuilderBase(
            GroupValue group,
            System.Action<ValueDescriptor, string> nameSetter,
            System.Action<ValueDescriptor, string> parentNameSetter,
            string parentName)
        {
            _group = group;
            _nameSetter = nameSetter;
            _parentNameSetter = parentNameSetter;
            _parentName = parentName;

            _groupsSequence = new List<string>
            {
                _parentName
            };
        }

        protected abstract void SetValueDescriptorSegments(
            List<ValueDescriptor> flatValueDescriptors,
            System.Action<ValueDescriptor, string> nameSetter,
            System.Action<ValueDescriptor> parentNameSetter,
            string groupName,
            string parentGroupTotalName,
            bool isTotal = false);

        /// <summary>
        /// The index is currentLevel minus 2, clamped to 0. With sequence [Tablix1, A, B, C],
        /// levels 0, 1 and 2 read Tablix1 and level 3 reads A. With fewer than two entries the
        /// outer parent name is returned.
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
        /// Reads the entry just above the current level: the outer parent at level 0, otherwise the
        /// enclosing group's name.
        /// </summary>
        protected string GetTotalParentGroupNameForGroupSegment(int currentLevel)
        {
            return _groupsSequence.ElementAt(currentLevel);
        }

        private IEnumerable<ValueDescriptor> CreateFlatGroupsMap(
            GroupValue group,
            string parentName,
            string sourceGroupName,
            int level)
        {
            // Must be appended before either name lookup below, because both lookups index into
            // the sequence by level.
            _groupsSequence.Add(group.GroupName);
            string parentGroupTotalName = GetTotalParentGroupNameForTotalSegment(level);
            List<ValueDescriptor> flatValueDescriptors = new List<ValueDescriptor>();

            var totalParentName = new System.Action<ValueDescriptor>(_ =>
            {
                // At level 1 the parent is the level-0 group, passed in as sourceGroupName. Other
                // levels use parentName.
                _parentNameSetter(_, level == 1 ? sourceGroupName : parentName);
            });

            if (group.IncludeTotal && group.DisplayTotalBeforeGroup)
            {
                CreateTotalValues(flatValueDescriptors, level, parentName, sourceGroupName, parentGroupTotalName);
            }

            if (group.InternalGroups != null)
            {
                AddSegmentsForInternalGroup(flatValueDescriptors, level, group, _nameSetter, totalParentName);

                // The inner group inherits the outer parent name when this is level 0 and this
                // group's name deeper down. Trace with parent Tablix1, group A holding leaf B: B
                // runs at level 1 with parent Tablix1 and source A, its leaf segment gets parent A
                // and total parent A, and B's total is named A with parent Tablix1.
                flatValueDescriptors.AddRange(CreateFlatGroupsMap(
                    group.InternalGroups,
                    level != 0
                        ? group.GroupName
                        : parentName,
                        group.GroupName,
                        level + 1));
            }
            else
            {
                string parentGroupTotalNameForGroup = GetTotalParentGroupNameForGroupSegment(level);
                SetValueDescriptorSegments(
                    flatValueDescriptors,
                    _nameSetter,
                    totalParentName,
                    group.GroupName,
                    parentGroupTotalNameForGroup,
                    false);
            }

            if (group.IncludeTotal && !group.DisplayTotalBeforeGroup)
            {
                CreateTotalValues(flatValueDescriptors, level, parentName, sourceGroupName, parentGroupTotalName);
            }

            return flatValueDescriptors;
        }

        /// <summary>
        /// The base version adds nothing for groups that contain an inner group.
        /// </summary>
        protected virtual void AddSegmentsForInternalGroup(
            List<ValueDescriptor> flatValueDescriptors,
            int level,
            GroupValue group,
            System.Action<ValueDescriptor, string> nameSetter,
            System.Action<ValueDescriptor> parentNameSetter)
        { }

        protected virtual void CreateTotalValues(
            List<ValueDescriptor> flatValueDescriptors,
            int level,
            string parentName,
            string sourceGroupName,
            string parentGroupTotalName,
            bool isTotal = true)
        {
            // A total segment is named after the enclosing group rather than its own group: the
            // source group at level 1, otherwise parentName. Its parent name is always parentName.
            SetValueDescriptorSegments(flatValueDescriptors, _nameSetter, _ =>
            {
                _parentNameSetter(_, parentName);
            }, level == 1 ? sourceGroupName : parentName, parentGroupTotalName, isTotal);
        }

        public IEnumerable<ValueDescriptor> Build()
        {
            return CreateFlatGroupsMap(_group, _parentName, string.Empty, 0);
        }
    }
}
