using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Viewer.Common.Tools;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Viewer.Common.Model.Interactivity
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal sealed class InteractivityModel : InteractivityModelBase
	{
		private Document.Interactivity _interactivity;
		private readonly IDelegateCommand _run;
		private readonly InteractivityHistory _history;
		private IReadOnlyList<InteractivityScopeModel> _children;

		public InteractivityModel(Document.Interactivity interactivity, IDelegateCommand run)
		{
			_interactivity = interactivity ?? throw new ArgumentNullException(nameof(interactivity));
			_run = run;
			_history = new InteractivityHistory();
		}

		/// <summary>
		/// Static, so it is set for every instance while undo, redo or reset writes into filters;
		/// listeners can tell those writes apart from user edits.
		/// </summary>
		public static bool IsUpdatingState { get; private set; }

		public static event Action StateApplied;

		public override IReadOnlyList<InteractivityScopeModel> Children => _children ?? (_children = _interactivity.Children.Select(s => new InteractivityScopeModel(s)).ToList());

		/// <summary>
		/// Scope models are rebuilt lazily from the new document, then the current snapshot is
		/// written into them.
		/// </summary>
		internal override void Refresh(Document.Interactivity interactivity)
		{
			_interactivity = interactivity;
			_children = null;
			// Reapply current state to the new document structure
			ApplyCurrentState(_history.CurrentState);
		}

		public override bool CanUndo => _history.CanUndo;

		public override bool CanRedo => _history.CanRedo;

		/// <summary>
		/// The report runs only after IsUpdatingState is cleared and StateApplied has fired, and
		/// not at all when there was nothing to undo.
		/// </summary>
		public override void Undo()
		{
			bool shouldRun = false;
			IsUpdatingState = true;
			try
			{
				WithUndoRedoNotify(() =>
				{
					if (!_history.Undo())
						return;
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

		public override void Redo()
		{
			bool shouldRun = false;
			IsUpdatingState = true;
			try
			{
				WithUndoRedoNotify(() =>
				{
					if (!_history.Redo())
						return;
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

		/// <summary>
		/// Unlike undo, this always runs the report, even when the history was already empty.
		/// </summary>
		public override void ResetAll()
		{
			IsUpdatingState = true;
			try
			{
				WithUndoRedoNotify(() => _history.Reset());
				// Clear filters (UI update needed, but not history)
				ApplyStateToScopes(Children, new Dictionary<string, FilterState>());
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
			// ToDictionary throws on a repeated FilterId; snapshots come from
			// GetCurrentFilterStates, one entry per active filter.
			var stateMap = state.ToDictionary(s => s.FilterId);
			ApplyStateToScopes(Children, stateMap);
		}

		/// <summary>
		/// Any filter missing from the snapshot is reset to None with no values, so an empty map
		/// clears every filter in the tree.
		/// </summary>
		private static void ApplyStateToScopes(IReadOnlyList<InteractivityScopeModel> scopes, Dictionary<string, FilterState> stateMap)
		{
			foreach (InteractivityScopeModel scope in scopes)
			{
				foreach (InteractivityFilterModelBase filter in scope.Filters)
				{
					if (stateMap.TryGetValue(filter.Id, out FilterState filterState))
					{
						filter.Condition = filterState.ConditionType;
						filter.Values.Clear();
						if (filterState.Values.Any())
						{
							filter.Values.AddRange(filterState.Values);
						}
					}
					else
					{
						// Not in state - clear
						filter.Condition = FilterConditionType.None;
						filter.Values.Clear();
					}
				}
				ApplyStateToScopes(scope.Children, stateMap);
			}
		}

		/// <summary>
		/// Saves the current filter settings of the underlying <see cref="InteractivityScope"/> objects for undo
		/// and triggers a report re-run.
		/// </summary>
		public override void ApplyFiltersToDocument()
		{
			WithUndoRedoNotify(() =>
			{
				// When applying filters, save the current state for undo
				var currentState = GetCurrentFilterStates(_interactivity.Children).ToArray();
				_history.Push(currentState);
			});

			Run();
		}

		private void Run()
		{
			_run.Execute(new RunOptions() { ForceDataRefresh = false });
		}

		/// <summary>
		/// Gets the current filter states from the document.
		/// </summary>
		/// <param name="scopes">The scopes to read filter states from.</param>
		/// <returns>The current filter states.</returns>
		private IEnumerable<FilterState> GetCurrentFilterStates(IReadOnlyList<InteractivityScope> scopes)
		{
			foreach (var scope in scopes)
			{
				foreach (InteractivityFilter filter in scope.Filters.Where(f => f.Condition != FilterConditionType.None))
				{
					yield return new FilterState(filter.Id, filter.Condition, filter.Values.ToArray());
				}

				foreach (var item in GetCurrentFilterStates(scope.Children))
				{
					yield return item;
				}
			}
		}

		/// <summary>
		/// Invokes action with notifications of changes of dependent properties.
		/// <br/>A dependent property is a property that depends on the values of the state stack.
		/// </summary>
		/// <param name="action">The action to invoke.</param>
		private void WithUndoRedoNotify(Action action)
		{
			// Captures the flags before the action so the change events fire only for flags that
			// actually changed.
			bool canUndo = _history.CanUndo;
			bool canRedo = _history.CanRedo;

			action();

			if (canUndo != _history.CanUndo)
				RaisePropertyChanged(nameof(CanUndo));
			if (canRedo != _history.CanRedo)
				RaisePropertyChanged(nameof(CanRedo));
		}
	}
}
