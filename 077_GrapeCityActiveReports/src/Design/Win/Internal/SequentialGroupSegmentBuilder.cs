/*
 * Row-axis segment builder. Each call emits a single descriptor naming the group as RowName and
 * its parent as ParentRowName, with no per-value copies. Under Sequential order, every group in
 * the chain gets its own row and only top-level totals are emitted. Under any other order, only
 * the innermost group and all totals produce rows.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixGenerator.Groups;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class SequentialGroupSegmentBuilder : GroupSegmentBuilder
    {
        private TypeOrderGroup groupsOrder;

        /// <summary>
        /// Row descriptors take the group as RowName and its parent as ParentRowName.
        /// </summary>
        public SequentialGroupSegmentBuilder(GroupDescriptor topLevelGroup, string initialParentGroupName, TypeOrderGroup groupsOrder)
            : base(topLevelGroup, (d, name) => d.RowName = name, (d, name) => d.ParentRowName = name, initialParentGroupName)
        {
            this.groupsOrder = groupsOrder;
        }

        /// <summary>
        /// Outside Sequential order this adds nothing. Intermediate group rows get an empty
        /// TotalParentRowName.
        /// </summary>
        protected override void AddSegmentsForInternalGroup(
            List<ValueDescriptor> flatValues, int recursionLevel,
            GroupDescriptor internalGroup, Action<ValueDescriptor, string> actionAddRouteDescriptorSegment,
            Action<ValueDescriptor> actionCompleteRouteDescriptor)
        {
            if (groupsOrder == TypeOrderGroup.Sequential)
                SetValueDescriptorSegments(flatValues, actionAddRouteDescriptorSegment, actionCompleteRouteDescriptor, targetGroupName: internalGroup.GroupName, targetTotalGroupName: string.Empty, false);
        }

        /// <summary>
        /// Example in Sequential order: G0 with total, then G1, then G2 as leaf. This gives rows
        /// G0, G1, G2 and only the level-0 total.
        /// </summary>
        protected override void CreateTotalValues(
            List<ValueDescriptor> flatValues, int recursionLevel, string initialRecursionGroupName, string groupName,
            string totalParentGroupName, bool isTotalSimblingGroup = true)
        {
            if (groupsOrder == TypeOrderGroup.Sequential && recursionLevel > 0)
                return;

            base.CreateTotalValues(flatValues, recursionLevel, initialRecursionGroupName, groupName, totalParentGroupName, isTotalSimblingGroup);
        }

        /// <summary>
        /// The value collection is not involved: one call adds exactly one descriptor.
        /// </summary>
        protected override void SetValueDescriptorSegments(List<ValueDescriptor> flatValues, 
            Action<ValueDescriptor, string> setCurrentDataAttribute,
            Action<ValueDescriptor> completeDataAttributeCreation, string targetGroupName, string targetTotalGroupName, bool isTotalGroup = false)
        {
            // A null list makes the call add nothing.
            if (flatValues is null) return;

            var routeDescriptorSegment = new ValueDescriptor()
            {
                IsTotal = isTotalGroup,
                TotalParentRowName = targetTotalGroupName
            };

            setCurrentDataAttribute.Invoke(routeDescriptorSegment, targetGroupName);
            completeDataAttributeCreation.Invoke(routeDescriptorSegment);

            flatValues.Add(routeDescriptorSegment);
        }
    }
}
