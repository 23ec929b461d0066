/*
 * Keeps the current value of each slicer in a working map and applies slice actions to it.
 * Construction takes the initial states, kept as a fixed snapshot, and copies them into the
 * working map. Apply accepts only slice actions, decodes their data and changes one slicer's entry
 * by setting, toggling or resetting it. Clone copies the working map and shares the initial
 * snapshot.
 */
using GrapeCity.Enterprise.Data.DataEngine.DataProcessing;
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using GrapeCity.ActiveReports.Core.Rendering.Interactivity;
	using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
	using GrapeCity.Enterprise.Data.DataEngine;
	using GrapeCity.Enterprise.Data.Expressions.Evaluation;

	internal class SlicerStateStore
	{
		/// <summary>
		/// Snapshot of the starting values; only read, by Reset, and passed unchanged to clones.
		/// </summary>
		private readonly IReadOnlyDictionary<SlicerKey, Variant> _initialSlicerState;
		private readonly IDictionary<SlicerKey, Variant> _state = new Dictionary<SlicerKey, Variant>();

		/// <summary>
		/// Actual slicer state
		/// </summary>
		public IEnumerable<SlicerState> Slicers
			=> _state.Select(s => new SlicerState(s.Key, s.Value));

		private SlicerStateStore(
			IReadOnlyDictionary<SlicerKey, Variant> initialState,
			IDictionary<SlicerKey, Variant> state)
		{
			_initialSlicerState = initialState;
			// Copying the map means changes to the clone never reach the source store's
			// dictionary.
			_state = state.ToDictionary(s => s.Key, s => s.Value);
		}

		public SlicerStateStore(IEnumerable<SlicerState> initialStates)
		{
			_initialSlicerState = initialStates.ToDictionary(s => s.Key, s => s.Value);
			// Duplicate keys in initialStates make ToDictionary throw.
			_state = _initialSlicerState.ToDictionary(s => s.Key, s => s.Value);
		}

		public void Apply(ActionKey actionKey)
		{
			if (actionKey.Kind != ActionKind.Slice)
				throw new ArgumentOutOfRangeException("Wrong action type. Only 'slice' action is supported.");

			ApplySlicer(actionKey.ActionData.DecodeSlicerInfo());
		}

		private void ApplySlicer(SlicerActionValue actionData)
		{
			var slicerName = (SlicerKey)actionData.Name;
			// Any other action type falls through and leaves the state unchanged.
			switch (actionData.Type)
			{
				case SliceActionType.Set:
					_state[slicerName] = Variant.FromObject(actionData.Value);
					return;
				case SliceActionType.Toggle:
					// actionData.Value may be a collection or a primitive type
					if (!_state.ContainsKey(slicerName))
						_state.Add(slicerName, Variant.FromObject(new[] { actionData.Value }));
					else
					{
						// The current value is made into an array before toggling: an array stays
						// as is, a scalar is wrapped, and null stays null, which Toggle turns into
						// a one-item array.
						var current = _state[slicerName].ToObject();
						_state[(SlicerKey)actionData.Name] =
							Variant.FromObject(Toggle(current as object[] ?? (current == null ? null : new[] { current }), actionData.Value));
					}
					return;
				case SliceActionType.Reset:
					// A slicer with no initial value is reset to Variant.Null instead of being
					// removed.
					_state[slicerName] = _initialSlicerState.TryGetValue(slicerName, out var initialValue) ?
						initialValue :
						Variant.Null;
					return;
			}
		}

		private static T[] Toggle<T>(T[] items, T item)
		{
			if (items == null)
				return new[] { item };

			var varItem = Variant.FromObject(item);
			// Items are compared as Variant values. For example, toggling 7 in [5, 7] finds index
			// 1 and leaves [5], while toggling 9 gives [5, 7, 9].
			var index = Array.FindIndex(items, x => Variant.FromObject(x) == varItem);
			if (index < 0)
				return ArrayExtensions.AddItem(items, item);

			return ArrayExtensions.RemoveItemAt(items, index);
		}

		/// <summary>
		/// Clones slicer model implementing immutable pattern
		/// </summary>
		public SlicerStateStore Clone() => new SlicerStateStore(_initialSlicerState, _state);
	}
}
