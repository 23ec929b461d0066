/*
 * Tracks the current value of each slicer, starting from a supplied set of initial values. Slice
 * actions come in through Apply, which decodes the action data and passes it to ApplySlice.
 * ApplySlice either replaces a value (Set), adds or removes one item in an array value (Toggle),
 * or restores the initial value (Reset). The initial-state dictionary is never modified after
 * construction, so Clone can share it, while current values are copied into a new dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.Interactivity;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Rendering.Tablix2
{
    internal class SlicerStateMap
    {
        /// <summary>
        /// Initial value per slicer; Reset reads from it, and nothing writes to it after
        /// construction.
        /// </summary>
        private readonly IReadOnlyDictionary<SlicerKey, Variant> _slicerInitialStates;

        /// <summary>
        /// Current value per slicer; Slicers enumerates this dictionary, not the initial states.
        /// </summary>
        private readonly IDictionary<SlicerKey, Variant> _slicersValues = new Dictionary<SlicerKey, Variant>();
        
        public IEnumerable<SlicerState> Slicers =>
            _slicersValues.Select(kvp => new SlicerState(kvp.Key, kvp.Value));

        private SlicerStateMap(
            IReadOnlyDictionary<SlicerKey, Variant> slicerInitialStates,
            IDictionary<SlicerKey, Variant> slicersValues)
        {
            _slicerInitialStates = slicerInitialStates;
            // Copies the current values into a new dictionary so later slices on the clone leave
            // the source map untouched.
            _slicersValues = slicersValues.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
        }

        public SlicerStateMap(IEnumerable<SlicerState> initialStates)
        {
            // ToDictionary throws if two initial states share a key.
            _slicerInitialStates = initialStates.ToDictionary(s => s.Key, s => s.Value);
            _slicersValues = _slicerInitialStates.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
        }

        public void Apply(ActionKey actionKey)
        {
            if (actionKey.Kind != ActionKind.Slice)
            {
                throw new ArgumentOutOfRangeException("Wrong action type. Only 'slice' action is supported.");
            }

            // The decoded info carries the slicer name, the operation type and the value used
            // below.
            var value = actionKey.ActionData.DecodeSlicerInfo();
            ApplySlice(value);
        }

        private void ApplySlice(SlicerActionValue value)
        {
            var key = (SlicerKey)value.Name;
            switch (value.Type)
            {
                case SliceActionType.Set:
                    _slicersValues[key] = Variant.FromObject(value.Value);
                    break;
                case SliceActionType.Toggle:
                    // When a slicer has no entry yet, toggling creates a one-item array holding
                    // the value.
                    if (!_slicersValues.ContainsKey(key))
                    {
                        _slicersValues.Add(key, Variant.FromObject(new object[] { value.Value }));
                        break;
                    }
                    var previous = _slicersValues[key];
                    var obj = (object[]) previous.ToObject();
                    // Toggling treats the stored value as an object array, for example toggling b
                    // on [a, b] finds index 1 and removes it, while toggling c adds it.
                    var toggledArray = ArrayToggle(obj, value.Value);
                    _slicersValues[(SlicerKey)value.Name] = Variant.FromObject(toggledArray);
                    break;
                case SliceActionType.Reset:
                    // A slicer with no initial state resets to Variant.Null rather than being
                    // removed.
                    _slicersValues[key] = _slicerInitialStates.TryGetValue(key, out var originState)
                        ? originState
                        : Variant.Null;
                    break;
                default:
                    // Unknown operation types leave the current values unchanged.
                    return; // unsupported action type
            }
        }

        private static T[] ArrayToggle<T>(T[] arr, T item)
        {
            // A null array is treated as empty, so the item becomes the only element.
            if (arr == null)
            {
                return new[] {item};
            }

            var varItem = Variant.FromObject(item);
            // Elements are compared as Variants, not by reference or the elements' own Equals.
            var i = Array.FindIndex(arr, a => Variant.FromObject(a) == varItem);
            return i < 0 ? arr.AddItem(item) : arr.RemoveItemAt(i);
        }

        public SlicerStateMap Clone()
        {
            return new SlicerStateMap(_slicerInitialStates, _slicersValues);
        }
    }
}
