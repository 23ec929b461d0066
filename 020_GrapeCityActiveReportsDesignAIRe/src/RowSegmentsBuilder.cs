/*
 * Expands row groups into flat row descriptors: the base class walks the group chain, and this
 * builder adds exactly one descriptor per leaf or total segment, with RowName and ParentRowName
 * set through the setters bound in the constructor.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
    internal sealed class RowSegmentsBuilder : GroupSegmentsBuilder
    {
        public RowSegmentsBuilder(TablixGroup group, string tablixScopeName) :
            base(group,
                  (v, s) =>
                  {
                      v.RowName = s;
                  },
                  (v, s) =>
                  {
                      v.ParentRowName = s;
                  }, tablixScopeName)
        {

        }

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
            // Unlike the column builder, it carries no Value; the row descriptor only contributes
            // naming and the total flag to each cell built later.
            var _tablixValueDescriptor = new ValueDescriptor();
            _tablixValueDescriptor.IsTotal = isTotal;
            _tablixValueDescriptor.TotalParentRowName = parentGroupTotalName;
            nameSetter(_tablixValueDescriptor, groupName);
            parentNameSetter(_tablixValueDescriptor);
            flatValueDescriptors.Add(_tablixValueDescriptor);
        }
    }
}
