/*
 * Expands column groups into flat column descriptors: the base class walks the group chain, and
 * for every leaf or total segment it reaches, this builder adds one descriptor per tablix value,
 * so the column axis gets segments × values entries. The constructor binds the two base setters to
 * ColumnName and ParentColumnName.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
    /// <summary>
    /// Provides logic for creating descriptors that describing columns and values.
    /// </summary>
    internal sealed class ColumnSegmentsBuilder : GroupSegmentsBuilder
    {
        /// <summary>
        /// These are the values repeated under each segment, and the descriptors of every segment
        /// reference the same TablixCellValue instances.
        /// </summary>
        private IEnumerable<TablixCellValue> _tablixValues;

        #region Constructors

        public ColumnSegmentsBuilder(TablixGroup group, IEnumerable<TablixCellValue> tablixValues, string tablixScopeName)
            : base(group,
                  (v, s) =>
                  {
                      v.ColumnName = s;
                  },
                  (v, s) =>
                  {
                      v.ParentColumnName = s;
                  }, tablixScopeName)
        {
            _tablixValues = tablixValues;
        }

        #endregion

        /// <inheritdoc/>
        protected override void SetValueDescriptorSegments(List<ValueDescriptor> flatValueDescriptors,
            Action<ValueDescriptor, string> nameSetter,
            Action<ValueDescriptor> parentNameSetter,
            string groupName,
            string parentGroupTotalName,
            bool isTotal = false)
        {
            if (flatValueDescriptors == null)
            {
                return;
            }
            // For 3 values, a call adds 3 descriptors in value order, each with the same group
            // name, total flag and TotalParentColumnName. An empty value list adds nothing.
            int nValueIndex = 0;
            while (nValueIndex < _tablixValues.Count())
            {
                var columnValue = _tablixValues.ElementAt(nValueIndex);
                ValueDescriptor currentDescriptor = new ValueDescriptor();
                currentDescriptor.Value = columnValue;
                currentDescriptor.IsTotal = isTotal;
                currentDescriptor.TotalParentColumnName = parentGroupTotalName;
                nameSetter(currentDescriptor, groupName);
                parentNameSetter(currentDescriptor);
                flatValueDescriptors.Add(currentDescriptor);
                nValueIndex++;
            }
        }
    }
}
