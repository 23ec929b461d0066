/*
 * Flattens a column group tree into value descriptors. At each column position the base class asks
 * for a segment, and this class emits one descriptor per tablix value, so each position spans as
 * many cells as there are values.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixGenerator.Groups;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixWizardGenerators.Core;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.TablixWizardBuilders.Core.TablixValuesBuilders
{
    internal sealed class FlatColumnGroupsBuilder : FlatGroupsBuilderBase
    {
        private IEnumerable<TablixValue> _tablixValues;

        /// <summary>
        /// Column descriptors take the group as ColumnName and its parent as ParentColumnName.
        /// </summary>
        public FlatColumnGroupsBuilder(GroupValue group, IEnumerable<TablixValue> tablixValues, string parentName)
            : base(group, (d, name) => d.ColumnName = name, (d, name) => d.ParentColumnName = name, parentName)
        {
            _tablixValues = tablixValues;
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

            // Each descriptor carries the same total flag and total parent column name. Its column
            // name and parent column name are written through the setters supplied by the base
            // class. With no tablix values, the segment adds nothing.
            for (int i = 0; i < _tablixValues.Count(); ++i)
            {
                var tablixValue = _tablixValues.ElementAt(i);
                ValueDescriptor valueDescriptor = new ValueDescriptor
                {
                    Value = tablixValue,
                    IsTotal = isTotal,
                    TotalParentColumnName = parentGroupTotalName
                };
                nameSetter(valueDescriptor, groupName);
                parentNameSetter(valueDescriptor);
                flatValueDescriptors.Add(valueDescriptor);
            }
        }
    }
}
