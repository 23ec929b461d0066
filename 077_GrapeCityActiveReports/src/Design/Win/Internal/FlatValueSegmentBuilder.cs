using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixGenerator.Groups;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Column layout: emits one descriptor per nesting value for each group or total segment.
    /// </summary>
    internal sealed class FlatValueSegmentBuilder : GroupSegmentBuilder
    {
        private IEnumerable<TablixValue> nestingGroupValues;

        protected override void SetValueDescriptorSegments(
            List<ValueDescriptor> flatValues, Action<ValueDescriptor, string> setCurrentDataAttribute, 
            Action<ValueDescriptor> completeDataAttributeCreation, string targetGroupName, string targetTotalGroupName, bool isTotalSiblingGroup = false)
        {
            if (flatValues is null) return;

            var i = 0;

            // nestingGroupValues is never assigned in this class, so the loop needs it set before
            // Build runs.
            while (i < this.nestingGroupValues.Count())
            {
                var groupIterationValue = this.nestingGroupValues.ElementAt(i);

                var currentDataAttribute = new ValueDescriptor();

                currentDataAttribute.Value = groupIterationValue;
                // Every value in the segment shares the same total flag and total parent name.
                currentDataAttribute.IsTotal = isTotalSiblingGroup;
                currentDataAttribute.TotalParentColumnName = targetTotalGroupName;

                setCurrentDataAttribute.Invoke(currentDataAttribute, targetGroupName);
                completeDataAttributeCreation.Invoke(currentDataAttribute);

                flatValues.Add(currentDataAttribute);
                i++;
            }
        }
    }
}
