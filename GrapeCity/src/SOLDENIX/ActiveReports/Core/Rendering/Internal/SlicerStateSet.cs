/*
 * Holds the current value of each slicer, keyed by slicer key, next to the initial values the set
 * was built with, and updates them from slice actions. Apply decodes an action's data and then
 * sets, toggles or resets one slicer; a reset restores the initial value, or null when the slicer
 * had none. A toggle keeps a multi-selection as an object array, adding a value that is absent and
 * removing one that is present. Clone copies the current values but shares the initial ones.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal;

using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.Interactivity;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.Enterprise.Data.DataEngine.DataProcessing;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

internal class SlicerStateSet
{
    private readonly IDictionary<SlicerKey, Variant> _states = new Dictionary<SlicerKey, Variant>();

    public IEnumerable<SlicerState> Slicers => this._states.Select(pair => new SlicerState(pair.Key, pair.Value));

    private readonly IReadOnlyDictionary<SlicerKey, Variant> _initialStates;

    private SlicerStateSet(IReadOnlyDictionary<SlicerKey, Variant> initialStates, IDictionary<SlicerKey, Variant> states)
    {
        _initialStates = initialStates;
        // The current values are copied so a clone and its source can change independently.
        _states = states.ToDictionary(pair => pair.Key, pair => pair.Value);
    }

    public SlicerStateSet(IEnumerable<SlicerState> slicers)
    {
        _initialStates = slicers.ToDictionary(slicer => slicer.Key, slicer => slicer.Value);
        _states = _initialStates.ToDictionary(pair => pair.Key, pair => pair.Value);
    }

    public void Apply(ActionKey actionKey)
    {
        if (actionKey.Kind != ActionKind.Slice)
        {
            // Only slice actions are accepted; other kinds throw.
            throw new ArgumentOutOfRangeException("Wrong action type. Only 'slice' action is supported.");
        }
        ApplySlicerAction(SlicerActionValueExtension.DecodeSlicerInfo(actionKey.ActionData));
    }

    private void ApplySlicerAction(SlicerActionValue action)
    {
        SlicerKey key = (SlicerKey)action.Name;
        Variant initialValue;
        switch (action.Type)
        {
            case SliceActionType.Set:
                _states[key] = Variant.FromObject(action.Value);
                break;
            case SliceActionType.Toggle:
                // A slicer with no state yet starts a one-item selection, so toggling "A" gives
                // ["A"].
                if (!_states.ContainsKey(key))
                {
                    _states.Add(key, Variant.FromObject(new object[]
                    {
                        action.Value
                    }));
                    break;
                }
                object current = _states[key].ToObject();
                // A scalar stored by a Set action counts as a one-item selection.
                object[] items = ToggleItem(current as object[] ?? (current == null ? null : new object[] { current }), action.Value);
                _states[(SlicerKey)action.Name] = Variant.FromObject((object[])items);
                break;
            case SliceActionType.Reset:
                _states[key] = _initialStates.TryGetValue(key, out initialValue) ? initialValue : Variant.Null;
                break;
        }
    }

    /// <summary>
    /// Items are compared by Variant equality, so toggling "B" on ["A","B"] gives ["A"], and
    /// toggling "C" gives ["A","B","C"]; a null array becomes a one-item array.
    /// </summary>
    private static T0[] ToggleItem<T0>(T0[] items, T0 item)
    {
        if (items == null)
        {
            return new T0[]
            {
                item
            };
        }
        Variant varItem = Variant.FromObject(item);
        int index = Array.FindIndex(items, existing => Variant.FromObject(existing) == varItem);
        if (index < 0)
        {
            return ArrayExtensions.AddItem(items, item);
        }
        return ArrayExtensions.RemoveItemAt(items, index);
    }

    public SlicerStateSet Clone()
    {
        return new SlicerStateSet(_initialStates, _states);
    }
}
