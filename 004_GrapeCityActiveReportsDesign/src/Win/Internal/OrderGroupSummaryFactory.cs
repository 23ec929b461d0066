/*
 * Specialises group flattening through the _order mode. In Sequential mode each group that has
 * inner groups gets a segment of its own with an empty total-parent name, and totals are produced
 * only at level 0. Every segment becomes exactly one value descriptor added to the list.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal;

using System;
using System.Collections.Generic;

internal sealed partial class OrderGroupSummary : GroupValueFlattener
{
    /// <summary>
    /// The ordering mode that switches between the sequential and default flattening.
    /// </summary>
    private DataBindingWizard.Services.Generators.TablixGenerator.Groups.TypeOrderGroup _order;

    protected override void AddSegmentsForInternalGroup(
        List<ValueDescriptor> flatValueDescriptors,
        int level,
        GroupDefinition group,
        Action<ValueDescriptor, string> nameSetter,
        Action<ValueDescriptor> parentNameSetter)
    {
        if (_order == DataBindingWizard.Services.Generators.TablixGenerator.Groups.TypeOrderGroup.Sequential)
        {
            // Sequential mode lists intermediate groups as their own rows; other modes add nothing
            // for them.
            SetValueDescriptorSegments(flatValueDescriptors, nameSetter, parentNameSetter, group.GroupName, string.Empty);
        }
    }

    protected override void CreateTotalValues(
        List<ValueDescriptor> flatValueDescriptors,
        int level,
        string parentName,
        string sourceGroupName,
        string parentGroupTotalName,
        bool isTotal = true)
    {
        // In Sequential mode inner levels have no totals, so only the outermost group can produce
        // one.
        if (_order == DataBindingWizard.Services.Generators.TablixGenerator.Groups.TypeOrderGroup.Sequential && level > 0)
        {
            return;
        }
        base.CreateTotalValues(flatValueDescriptors, level, parentName, sourceGroupName, parentGroupTotalName, isTotal);
    }

    protected override void SetValueDescriptorSegments(
        List<ValueDescriptor> flatValueDescriptors,
        Action<ValueDescriptor, string> nameSetter,
        Action<ValueDescriptor> parentNameSetter,
        string groupName,
        string parentGroupTotalName,
        bool isTotal = false)
    {
        // A null list means nothing is recorded and the setters are not called.
        if (flatValueDescriptors == null)
        {
            return;
        }

        var flatGroup = new ValueDescriptor
        {
            IsTotal = isTotal,
            TotalParentRowName = parentGroupTotalName
        };

        // The name is set before the parent name. Both setters come from the caller, so they
        // decide which descriptor fields are filled.
        nameSetter.Invoke(flatGroup, groupName);
        parentNameSetter.Invoke(flatGroup);

        flatValueDescriptors.Add(flatGroup);
    }
}
