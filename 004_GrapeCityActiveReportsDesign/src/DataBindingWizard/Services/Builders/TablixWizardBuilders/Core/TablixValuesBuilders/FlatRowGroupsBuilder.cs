/*
 * Flattens a row group tree into value descriptors, adding one descriptor per row segment and no
 * tablix value. The descriptor's name, parent name and total parent row name are the row fields.
 * The group ordering type decides whether groups that contain an inner group get their own row and
 * whether totals appear below the outermost level.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixGenerator.Groups;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixWizardGenerators.Core;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.TablixWizardBuilders.Core.TablixValuesBuilders
{
    internal sealed class FlatRowGroupsBuilder : FlatGroupsBuilderBase
    {
        private TypeOrderGroup _typeOrderGroup;

        /// <summary>
        /// Row descriptors take the group as RowName and its parent as ParentRowName.
        /// </summary>
        public FlatRowGroupsBuilder(GroupValue group, string parentName, TypeOrderGroup typeOrderGroup)
            : base(group, (d, name) => d.RowName = name, (d, name) => d.ParentRowName = name, parentName)
        {
            _typeOrderGroup = typeOrderGroup;
        }

        protected override void AddSegmentsForInternalGroup(
            List<ValueDescriptor> flatValueDescriptors,
            int level, GroupValue group,
            System.Action<ValueDescriptor, string> nameSetter,
            System.Action<ValueDescriptor> parentNameSetter)
        {
            // Only the Sequential ordering adds a row for a group that holds an inner group, with
            // an empty total parent name. Other orderings emit rows only at the leaf level.
            if (_typeOrderGroup == TypeOrderGroup.Sequential)
            {
                SetValueDescriptorSegments(flatValueDescriptors,
                    nameSetter,
                    parentNameSetter,
                    group.GroupName,
                    parentGroupTotalName: string.Empty);
            }
        }

        protected override void CreateTotalValues(
            List<ValueDescriptor> flatValueDescriptors,
            int level, string parentName,
            string sourceGroupName,
            string parentGroupTotalName,
            bool isTotal = true)
        {
            // In Sequential ordering only the level-0 group can add a total row, even when inner
            // groups have IncludeTotal set. Other orderings add a total at every level that asks
            // for one.
            if (_typeOrderGroup == TypeOrderGroup.Sequential && level > 0)
            {
                return;
            }
            base.CreateTotalValues(flatValueDescriptors,
                level, parentName,
                sourceGroupName,
                parentGroupTotalName,
                isTotal);
        }

        protected override void SetValueDescriptorSegments(
            List<ValueDescriptor> flatValueDescriptors,
            System.Action<ValueDescriptor, string> nameSetter,
            System.Action<ValueDescriptor> parentNameSetter,
            string groupName,
            string parentGroupTotalName,
            bool isTotal = false)
        {
            if (flatValueDescriptors == null)
            {
                return;
            }

            // Unlike columns, one descriptor stands for the whole row segment, whatever the number
            // of tablix values.
            ValueDescriptor valueDescriptor = new ValueDescriptor
            {
                IsTotal = isTotal,
                TotalParentRowName = parentGroupTotalName
            };
            nameSetter(valueDescriptor, groupName);
            parentNameSetter(valueDescriptor);
            flatValueDescriptors.Add(valueDescriptor);
        }
    }
}
