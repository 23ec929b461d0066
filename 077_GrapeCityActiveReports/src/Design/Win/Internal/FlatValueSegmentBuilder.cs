/*
 * Column-axis segment builder. At each leaf group or total position that the base recursion
 * reaches, it emits one ValueDescriptor per tablix value, so every value is repeated for each
 * column segment. The base constructor receives setters that fill ColumnName and ParentColumnName,
 * and tablixName becomes the initial parent group name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixGenerator.Groups;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class FlatValueSegmentBuilder : GroupSegmentBuilder
    {
        /// <summary>
        /// The values copied into every segment, enumerated again on each
        /// SetValueDescriptorSegments call.
        /// </summary>
        private IEnumerable<TablixValue> nestingGroupValues;

        /// <summary>
        /// The column groups' segments: each group level names the column (and its parent column)
        /// of the values nested in it.
        /// </summary>
        public FlatValueSegmentBuilder(GroupDescriptor columns, IEnumerable<TablixValue> values, string tablixName)
            : base(columns, (value, name) => value.ColumnName = name, (value, name) => value.ParentColumnName = name, tablixName)
        {
            nestingGroupValues = values;
        }

        /// <summary>
        /// Builds one descriptor per nesting value and stamps IsTotal and TotalParentColumnName on
        /// it. For example, with 3 values, a leaf call plus a trailing total call add 6
        /// descriptors.
        /// </summary>
        protected override void SetValueDescriptorSegments(
            List<ValueDescriptor> flatValues, Action<ValueDescriptor, string> setCurrentDataAttribute, 
            Action<ValueDescriptor> completeDataAttributeCreation, string targetGroupName, string targetTotalGroupName, bool isTotalSiblingGroup = false)
        {
            // A null list makes the call add nothing.
            if (flatValues is null) return;

            var i = 0;

            // Count() and ElementAt(i) enumerate the sequence again on every pass, so it must
            // yield the same items in the same order each time.
            while (i < this.nestingGroupValues.Count())
            {
                var groupIterationValue = this.nestingGroupValues.ElementAt(i);

                var currentDataAttribute = new ValueDescriptor();

                currentDataAttribute.Value = groupIterationValue;
                currentDataAttribute.IsTotal = isTotalSiblingGroup;
                currentDataAttribute.TotalParentColumnName = targetTotalGroupName;

                // ColumnName is set first, then the completion callback supplied by the base class
                // sets ParentColumnName.
                setCurrentDataAttribute.Invoke(currentDataAttribute, targetGroupName);
                completeDataAttributeCreation.Invoke(currentDataAttribute);

                flatValues.Add(currentDataAttribute);
                i++;
            }
        }
    }
}
