/*
 * Edits one interactive filter through two sub-view-models, one for picking values and one for a
 * condition with up to two operands. Apply writes the current UI state into the filter model and
 * then calls the optional callback, and RestoreFromModel does the reverse, copying the model's
 * condition and values back into the UI. The view model listens to the filter's Condition, its
 * Values collection and the static StateApplied event, and restores the UI when they change. The
 * _isApplying and _isRestoring flags keep Apply's own writes from setting off a restore part-way
 * through. Dispose removes all of these subscriptions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Viewer.Common.Model.Interactivity;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.ViewModel.Interactivity;

namespace GrapeCity.ActiveReports.Viewer.Common.ViewModel.Interactivity
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class InteractiveFilterViewModel : ActiveModel, IDisposable
    {
        /// <summary>
        /// Holds every subscription made in the constructor, including the one to the static event;
        /// without removal, that event would keep this instance reachable.
        /// </summary>
        private readonly DisposablesCollection _disposables = new DisposablesCollection();
        private readonly InteractivityFilterModelBase _filter;
        private readonly Action? _onApply;
        private readonly DelegateCommand _applyCommand;
        private readonly DelegateCommand _cancelCommand;
        private FilterUiMode _currentUiMode;
        /// <summary>
        /// True only while Apply is writing to the model; model notifications raised in that time
        /// are ignored.
        /// </summary>
        private bool _isApplying;
        /// <summary>
        /// True only while RestoreFromModel runs; it blocks re-entry into the restore and into
        /// Apply.
        /// </summary>
        private bool _isRestoring;

        public InteractiveFilterViewModel(InteractivityFilterModelBase filter, Action? onApply = null)
        {
            _filter = filter ?? throw new ArgumentNullException(nameof(filter));
            _onApply = onApply;

            ByValue = new ByValueFilterViewModel(filter);
            ByCondition = new ByConditionFilterViewModel(filter.ValueType);

            // Both commands report that they cannot run while an apply or a restore is in
            // progress.
            _applyCommand = new DelegateCommand(Apply, () => !_isApplying && !_isRestoring);
            _cancelCommand = new DelegateCommand(Cancel, () => !_isApplying && !_isRestoring);

            _disposables.Add(_filter.Listen(m => m.Condition, OnModelChanged));
            _disposables.Add(_filter.ListenCollection(m => m.Values, _ => OnModelChanged()));
            InteractivityModel.StateApplied += OnStateApplied;
            _disposables.Add(() => InteractivityModel.StateApplied -= OnStateApplied);

            // Loads the current model state so the UI starts in step with the filter.
            RestoreFromModel();
        }

        private void OnModelChanged()
        {
            // Skipped during bulk state updates as well as during this view model's own apply and
            // restore.
            if (_isApplying || _isRestoring || InteractivityModel.IsUpdatingState)
            {
                return;
            }

            RestoreFromModel();
        }

        private void OnStateApplied()
        {
            // Only this instance's own Apply is skipped here; a restore already in progress is
            // stopped by the guard inside RestoreFromModel.
            if (_isApplying)
            {
                return;
            }

            RestoreFromModel();
        }

        public string DisplayName => string.IsNullOrEmpty(_filter.DisplayName) ? "Untitled" : _filter.DisplayName;

        public FilterUiMode CurrentUiMode
        {
            get => _currentUiMode;
            set => SetProperty(ref _currentUiMode, value);
        }

        /// <summary>
        /// Gets a value indicating whether the mode switch control should be displayed.
        /// Visible only when the filter's UiType is Both (value + condition).
        /// </summary>
        public bool ShowModeSwitchVisible => _filter.UiType == InteractiveFilterUiType.ByValueAndCondition;

        public ByValueFilterViewModel ByValue { get; }

        public ByConditionFilterViewModel ByCondition { get; }

        public ICommand ApplyCommand => _applyCommand;

        public ICommand CancelCommand => _cancelCommand;

        /// <summary>
        /// Three outcomes: By-value mode with at least one selected value sets Include and those
        /// values. By-condition mode with a chosen condition sets that condition and one or two
        /// operands. Anything else clears the filter to None, so by-value mode with nothing ticked
        /// removes the filter rather than filtering out every value.
        /// </summary>
        public void Apply()
        {
            if (_isApplying || _isRestoring)
            {
                return;
            }

            _isApplying = true;
            try
            {
                if (CurrentUiMode == FilterUiMode.ByValue && ByValue.SelectedValues.Any())
                {
                    // Apply by-value filter
                    _filter.Condition = FilterConditionType.Include;
                    // Clearing first makes the new values replace the old list instead of adding
                    // to it.
                    _filter.Values.Clear();
                    _filter.Values.AddRange(ByValue.SelectedValues);
                }
                else if (CurrentUiMode == FilterUiMode.ByCondition &&
                         ByCondition.SelectedConditionType != FilterConditionType.None)
                {
                    // Apply by-condition filter
                    _filter.Condition = ByCondition.SelectedConditionType;
                    _filter.Values.Clear();

                    // Add the condition values
                    IEnumerable<object> valuesToAdd = !ByCondition.ShowSecondInput
                        ? new[] { ByCondition.ConditionValue }
                        : new[] { ByCondition.ConditionValue, ByCondition.ConditionSecondValue };

                    _filter.Values.AddRange(valuesToAdd);
                }
                else
                {
                    // No filter selected
                    _filter.Condition = FilterConditionType.None;
                    _filter.Values.Clear();
                }

                // The callback runs after the model is fully updated and while _isApplying is
                // still set; the finally block clears the flag even if the callback throws.
                _onApply?.Invoke();
            }
            finally
            {
                _isApplying = false;
            }
        }

        public void Cancel()
        {
            // Discards unapplied edits by reloading the UI from the model.
            RestoreFromModel();
        }

        private void RestoreFromModel()
        {
            if (_isRestoring)
            {
                return;
            }

            _isRestoring = true;
            try
            {
                var condition = _filter.Condition;
                var values = _filter.Values;

                switch (condition)
                {
                    // Include maps back to by-value mode: each listed value is ticked when the
                    // model's Values contain it, and all others are unticked.
                    case FilterConditionType.Include:
                        CurrentUiMode = FilterUiMode.ByValue;
                        ByCondition.ClearSelection();
                        foreach (var vm in ByValue.AllValues)
                        {
                            vm.IsSelected = values is not null && values.Contains(vm.Value);
                        }
                        break;
                    case FilterConditionType.None:
                        // Default state — no active filter. Show UiType default mode with empty selection.
                        CurrentUiMode = _filter.UiType == InteractiveFilterUiType.ByCondition
                            ? FilterUiMode.ByCondition
                            : FilterUiMode.ByValue;
                        ByValue.ClearSelection();
                        ByCondition.ClearSelection();
                        break;
                    // Any other condition is shown in by-condition mode; model values [10, 20]
                    // become ConditionValue "10" and ConditionSecondValue "20".
                    default:
                        CurrentUiMode = FilterUiMode.ByCondition;
                        ByValue.ClearSelection();
                        ByCondition.ClearSelection();
                        ByCondition.SelectedConditionType = condition;
                        // A null or empty Values list leaves both operands as ClearSelection left
                        // them.
                        if (values?.Count > 0)
                        {
                            ByCondition.ConditionValue = values[0]?.ToString();
                        }

                        if (values?.Count > 1)
                        {
                            ByCondition.ConditionSecondValue = values[1]?.ToString();
                        }
                        break;
                }
            }
            finally
            {
                _isRestoring = false;
            }
        }

        public void Dispose()
        {
            // Removes the model listeners and the StateApplied handler so that this editor no
            // longer reacts after it is replaced.
            _disposables.Dispose();
        }
    }
}
