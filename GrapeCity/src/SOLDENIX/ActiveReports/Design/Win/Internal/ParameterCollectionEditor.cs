/*
 * Manages the list of report parameters in the data binding wizard: it adds auto-named string
 * parameters, keeps one item selected, validates the list and rolls back edits. SaveState must run
 * before editing, because CancelChanges rebuilds the list from that snapshot. The snapshot holds
 * value copies keyed by the live instances, and the copies are made with a validator that does
 * nothing. The SelectedItem setter keeps each item's IsSelected flag in step with the selection.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.Viewer.Common;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class ParameterCollectionEditor : CollectionEditorBase<ParameterViewModel2>
	{
		/// <summary>
		/// Maps each live parameter at save time to a copy of its data type, input source, name and
		/// testing value.
		/// </summary>
		private Dictionary<ParameterViewModel2, ParameterViewModel2> _initialState;

		public string DefaultParameterName
		{
			get => _defaultParameterName;
			// Null, empty or whitespace input falls back to Parameter.
			set => _defaultParameterName = string.IsNullOrWhiteSpace(value) ? "Parameter" : value;
		}

		/// <summary>
		/// Counter for generated names. It advances on every call and only Clear resets it, so
		/// numbers of deleted parameters are not reused. Example: Parameter1, then Parameter2.
		/// </summary>
		private int _lastNameIndex = 1;
		private string _defaultParameterName = "Parameter";
		private readonly NullParameterValidator _fakeValidator;
		private readonly ParentViewModel _validator;

		public override CollectionEditorAction AvailableActions { get; } = CollectionEditorAction.Add;

		public ParameterCollectionEditor(ParentViewModel validator)
		{
			_validator = validator;
			_fakeValidator = new NullParameterValidator();
			_initialState = new Dictionary<ParameterViewModel2, ParameterViewModel2>();
			AddCommand = new DelegateCommand(AddParameter);
		}


		public override ParameterViewModel2 SelectedItem
		{
			get => _selectedItem;
			set
			{
				SetProperty(ref _selectedItem, value);
				for (int i = 0; i < Items.Count; i++)
				{
					// Exactly the selected item gets IsSelected set to true; setting null clears
					// the flag on every item.
					Items[i].IsSelected = Items[i] == _selectedItem;
				}
			}
		}

		public void AddParameter()
		{
			if (!AvailableActions.HasFlag(CollectionEditorAction.Add))
			{
				return;
			}

			// New parameters are strings with programmatic input and are checked by the wizard's
			// validator.
			var parameter = new ParameterViewModel2(_validator)
			{
				DataType = GrapeCity.ActiveReports.PageReportModel.ReportParameterDataType.String,
				InputSource = InputSource.Programmatic,
			};
			parameter.Name = GetNextName();
			Items.Add(parameter);
			SelectedItem = parameter;
			// Refreshes the delete command's enabled state after the list and selection change.
			DeleteCommand.RaiseCanExecuteChanged();
		}

		public void SaveState()
		{
			_initialState.Clear();
			foreach (var parameter in Items)
			{
				// The copies use the validator that does nothing, so building the snapshot
				// triggers no real validation.
				_initialState.Add(parameter, new ParameterViewModel2(_fakeValidator)
				{
					DataType = parameter.DataType,
					InputSource = parameter.InputSource,
					Name = parameter.Name,
					TestingValue = parameter.TestingValue,
				});
			}
		}

		public bool Validate()
		{
			foreach (var parameter in Items)
			{
				// Every item is validated first, so IsValid is current for the search below.
				parameter.Validate(false);
			}
			var firstInvalid = Items.FirstOrDefault(a => !a.IsValid);
			// The selection moves to the first invalid item only if the current selection is valid
			// or nothing is selected; an invalid selection stays where it is. The result is the
			// selected item's validity, or true when nothing is selected.
			if ((SelectedItem?.IsValid ?? true) && firstInvalid != null)
			{
				SelectedItem = firstInvalid;
			}
			SelectedItem?.Validate();
			return SelectedItem?.IsValid ?? true;

		}

		public void CancelChanges()
		{
			// Items added since SaveState are removed first, walking backwards so the indexes stay
			// valid.
			for (int i = Items.Count - 1; i >= 0; i--)
			{
				if (!_initialState.ContainsKey(Items[i]))
				{
					Items.RemoveAt(i);
				}
			}

			foreach (var state in _initialState)
			{
				var parameter = Items.FirstOrDefault(a => a == state.Key);
				var savedState = state.Value;
				if (parameter is null)
				{
					// Saved items that were deleted come back as the original instance, with the
					// saved values put back.
					parameter = state.Key;
					Items.Add(parameter);
				}
				parameter.DataType = savedState.DataType;
				parameter.InputSource = savedState.InputSource;
				parameter.Name = savedState.Name;
				parameter.TestingValue = savedState.TestingValue;
			}

			// After the saved values are restored, any items that are still invalid are removed.
			for (int i = Items.Count - 1; i >= 0; i--)
			{
				if (!Items[i].IsValid)
					Items.RemoveAt(i);
			}

			// If the selected item was removed, the first remaining item becomes selected, or null
			// when the list is empty.
			if (!Items.Any(a => a.IsSelected))
			{
				SelectedItem = Items.FirstOrDefault();
			}
		}

		public void Clear()
		{
			SelectedItem = null;
			Items.Clear();
			// Resets numbering so the next added parameter is numbered 1 again.
			_lastNameIndex = 1;
		}

		private string GetNextName() => $"{_defaultParameterName}{_lastNameIndex++}";

		/// <summary>
		/// Validator whose checks do nothing and whose state is always Validated; it is used only
		/// for the snapshot copies.
		/// </summary>
		private class NullParameterValidator : ParentViewModel
		{
			public void ValidateDataSet(IDataSetItem dataSet)
			{
			}

			public void ValidateParameter(IParameterViewModel parameter, bool specifyName)
			{
			}

			public Task ValidateQueryAsync(DataSourceWizard.QueryValidationSettings settings) => Task.CompletedTask;

			public bool ValidateResource(string resource) => true;

			public ValidationState ValidationState { get; set; } = ValidationState.Validated;
		}
	}
}
