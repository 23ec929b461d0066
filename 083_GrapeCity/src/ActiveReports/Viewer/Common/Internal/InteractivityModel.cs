/*
 * Keeps the viewer's filter tree in step with an undo history of applied filter snapshots, and
 * reruns the report after each change. ApplyFiltersToDocument records a snapshot of every filter
 * that has a condition, then runs. Undo, Redo and ResetAll move through the history, write the
 * chosen snapshot back onto the scope and filter models, raise StateApplied, then run. Refresh
 * swaps in a new document tree, drops the cached scope models and reapplies the current snapshot.
 * CanUndo and CanRedo notifications come only from WithUndoRedoNotify.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.ActiveReports.Document;
using InteractivityControlPresentationModel = GrapeCity.ActiveReports.Viewer.Common.Model.Interactivity.InteractivityModelBase;
using RunOptions = GrapeCity.Viewer.Common.Model.RunOptions;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal sealed class InteractivityModel : InteractivityControlPresentationModel
	{
		/// <summary>
		/// Static, so subscribers hear about state applied by any instance.
		/// </summary>
		public static event Action? StateApplied;

		private Interactivity _interactivity;
		private readonly IDelegateCommand _run;
		private readonly UndoHistory _history;
		private IReadOnlyList<Viewer.Common.Model.Interactivity.InteractivityScopeModel>? _children;

		/// <summary>
		/// Gets a value indicating whether the state of the model is currently being updated.
		/// </summary>
		public static bool IsUpdatingState { get; private set; }

		public InteractivityModel(Interactivity interactivity, IDelegateCommand run)
		{
			_interactivity = interactivity ?? throw new ArgumentNullException(nameof(interactivity));
			_run = run;
			_history = new UndoHistory();
		}

		/// <summary>
		/// Built once and cached. Writing state back relies on these being the same model instances
		/// the viewer is bound to.
		/// </summary>
		public override IReadOnlyList<Viewer.Common.Model.Interactivity.InteractivityScopeModel> Children
			=> _children ?? (_children = _interactivity.Children.Select(s => new Viewer.Common.Model.Interactivity.InteractivityScopeModel(s)).ToList());

		internal override void Refresh(Interactivity interactivity)
		{
			_interactivity = interactivity;
			// The cache is dropped so that Children rebuilds its models against the new tree
			// rather than the previous document's filters.
			_children = null;
			ApplyCurrentState(_history.CurrentState);
		}

		public override bool CanUndo => _history.CanUndo;
		public override bool CanRedo => _history.CanRedo;

		public override void Undo()
		{
			var shouldRun = false;

			IsUpdatingState = true;
			try
			{
				WithUndoRedoNotify(() =>
				{
					// At the oldest entry Undo returns false, so nothing is applied and the report
					// is not rerun.
					if (!_history.Undo())
					{
						return;
					}

					ApplyCurrentState(_history.CurrentState);
					shouldRun = true;
				});
			}
			finally
			{
				IsUpdatingState = false;
			}

			// Listeners and the run are invoked only after IsUpdatingState has been cleared.
			if (shouldRun)
			{
				StateApplied?.Invoke();
				Run();
			}
		}

		public override void Redo()
		{
			var shouldRun = false;

			IsUpdatingState = true;
			try
			{
				WithUndoRedoNotify(() =>
				{
					if (!_history.Redo())
					{
						return;
					}

					ApplyCurrentState(_history.CurrentState);
					shouldRun = true;
				});
			}
			finally
			{
				IsUpdatingState = false;
			}

			if (shouldRun)
			{
				StateApplied?.Invoke();
				Run();
			}
		}

		public override void ResetAll()
		{
			IsUpdatingState = true;
			try
			{
				WithUndoRedoNotify(() => _history.Reset());
				// An empty map sets every filter to None with no values. ResetAll reruns the
				// report even if the history was already empty.
				ApplyStateToScopes(Children, []);
			}
			finally
			{
				IsUpdatingState = false;
			}

			StateApplied?.Invoke();
			Run();
		}

		private void ApplyCurrentState(IReadOnlyList<FilterState> state)
		{
			// If a snapshot held two entries with the same FilterId, ToDictionary would throw.
			var stateMap = state.ToDictionary(s => s.FilterId);
			ApplyStateToScopes(Children, stateMap);
		}

		private static void ApplyStateToScopes(IReadOnlyList<Viewer.Common.Model.Interactivity.InteractivityScopeModel> scopes, Dictionary<string, FilterState> stateMap)
		{
			foreach (var scope in scopes)
			{
				foreach (var filter in scope.Filters)
				{
					// A filter missing from the snapshot had no condition when the snapshot was
					// taken, so it is returned to None with no values.
					if (stateMap.TryGetValue(filter.Id, out var state))
					{
						filter.Condition = state.ConditionType;
						// Clearing first makes the filter's values exactly match the snapshot.
						// Each change flows through the filter model into the document filter.
						filter.Values.Clear();
						if (state.Values.Any())
						{
							filter.Values.AddRange(state.Values);
						}
					}
					else
					{
						filter.Condition = FilterConditionType.None;
						filter.Values.Clear();
					}
				}
				ApplyStateToScopes(scope.Children, stateMap);
			}
		}

		public override void ApplyFiltersToDocument()
		{
			WithUndoRedoNotify(() =>
			{
				// ToArray runs the lazy iterator now, so the snapshot holds the values as they are
				// at this moment rather than as they are when it is next read.
				var state = GetCurrentFilterStates(_interactivity.Children).ToArray();
				// Pushing discards any redo entries beyond the current position.
				_history.Push(state);
			});

			Run();
		}

		private void Run()
		{
			_run.Execute(new RunOptions
			{
				ForceDataRefresh = false,
			});
		}

		/// <summary>
		/// Walks the tree depth-first, yielding a scope's own filters before those of its children.
		/// Filters whose condition is None are skipped, and each entry's values are copied into a
		/// new list.
		/// </summary>
		private IEnumerable<FilterState> GetCurrentFilterStates(IReadOnlyList<InteractivityScope> scopes)
		{
			foreach (var scope in scopes)
			{
				var domainFilters = scope.Filters
					.Where(f => f.Condition != FilterConditionType.None);

				foreach (var filter in domainFilters)
				{
					yield return new FilterState(
						filterId: filter.Id,
						conditionType: filter.Condition,
						values: [.. filter.Values]);
				}

				foreach (var childFilter in GetCurrentFilterStates(scope.Children))
				{
					yield return childFilter;
				}
			}
		}

		/// <summary>
		/// CanUndo and CanRedo are compared before and after the action, so a notification is
		/// raised only for a value that actually flipped.
		/// </summary>
		private void WithUndoRedoNotify(Action action)
		{
			var canUndo = _history.CanUndo;
			var canRedo = _history.CanRedo;

			action();

			if (canUndo != _history.CanUndo)
			{
				RaisePropertyChanged(nameof(CanUndo));
			}

			if (canRedo != _history.CanRedo)
			{
				RaisePropertyChanged(nameof(CanRedo));
			}
		}
	}
}
