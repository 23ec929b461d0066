/*
 * Produces flat value descriptors for a group: each time the base GroupValueFlattener calls
 * SetValueDescriptorSegments, one ValueDescriptor is added per tablix value. Each descriptor
 * carries the value, the total flag and the parent group total name. The callbacks then set its
 * own and parent names before it is appended.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using System.Collections.Generic;
using System.Linq;
using System;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TypeMappers;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class TablixValueDescriptorBuilder : GroupValueFlattener
    {
        /// <summary>
        /// The same values are repeated into every segment the base class requests.
        /// </summary>
        private IEnumerable<TablixValue> _tablixValues;

        protected override void SetValueDescriptorSegments(List<ValueDescriptor> flatValueDescriptors,
            Action<ValueDescriptor, string> nameSetter, Action<ValueDescriptor> parentNameSetter, string groupName,
            string parentGroupTotalName, bool isTotal = false)
        {
            // A null target list adds nothing.
            if (flatValueDescriptors is null)
            {
                return;
            }

            // Descriptors are added in the same order as the values, one per value.
            for (int index = 0; index < _tablixValues.Count(); index++)
            {
                var item = _tablixValues.ElementAt(index);
                ValueDescriptor descriptor = new()
                {
                    Value = item,
                    IsTotal = isTotal,
                    TotalParentColumnName = parentGroupTotalName
                };

                // The group name is set before the parent names, and both are set before the
                // descriptor enters the list.
                nameSetter(descriptor, groupName);
                parentNameSetter(descriptor);
                flatValueDescriptors.Add(descriptor);
            }
        }
    }
}
