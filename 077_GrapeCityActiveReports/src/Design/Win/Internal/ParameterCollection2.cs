/*
 * Edits the list of query parameters and can undo those edits. SaveState snapshots each item's
 * fields. CancelChanges then removes added items, restores edited ones and re-adds removed ones
 * from that snapshot. New items get a String type, Programmatic input and the next free generated
 * name, and they are checked through the shared validator. Snapshot copies instead use a validator
 * that always reports valid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Viewer.Common;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class ParameterCollection2 : CollectionEditor2<ParameterViewModel2>
	{
		private Dictionary<ParameterViewModel2, ParameterViewModel2> _initialState;
		private readonly FakeValidator _fakeValidator;
		private readonly IDataSetValidator _validator;

		public string DefaultParameterName
		{
			get => _defaultParameterName;
			// Blank or null input falls back to "Parameter".
			set => _defaultParameterName = string.IsNullOrWhiteSpace(value) ? "Parameter" : value;
		}
		
		private string _defaultParameterName = "Parameter";

		public override CollectionEditorAction AvailableActions { get; } =
			CollectionEditorAction.Add;

		public ParameterCollection2(IDataSetValidator validator) : base(null)
		{
			_validator = validator;
			_fakeValidator = new FakeValidator();
			_initialState = new Dictionary<ParameterViewModel2, ParameterViewModel2>();
			CreateItem = CreateNewItem;
		}
		
		public override ParameterViewModel2 SelectedItem
		{
			get => _selectedItem;
			set
			{
				// Every item's IsSelected flag is kept in step with the selection.
				SetProperty(ref _selectedItem, value);

				for (var i = 0; i < Items.Count; i++)
				{
					Items[i].IsSelected = Items[i] == _selectedItem;
				}
			}
		}

		public void SaveState()
		{
			_initialState.Clear();
			foreach (var param in Items)
			{
				// Snapshots are keyed by the live item so that CancelChanges can match edited
				// items back to their saved values.
				_initialState.Add(param, new ParameterViewModel2(_fakeValidator)
				{
					DataType = param.DataType,
					InputSource = param.InputSource,
					Name = param.Name,
					TestingValue = param.TestingValue
				});
			}
		}

		public bool Validate()
		{
			foreach (var param in Items)
			{
				// A silent pass runs first so that every item's IsValid is current before a
				// selection is chosen.
				param.Validate(false);
			}
			var firstInvalid = Items.FirstOrDefault(i => !i.IsValid);
			// Selection moves to the first invalid item only when the current item is valid or
			// absent. For example, with A selected and valid and B invalid, B is selected,
			// validated again with its error shown, and false is returned.
			if ((SelectedItem?.IsValid ?? true) && firstInvalid != null)
			{
				SelectedItem = firstInvalid;
			}

			SelectedItem?.Validate();
			return SelectedItem?.IsValid ?? true;
		}

		public void CancelChanges()
		{
			// Iterates backwards so RemoveAt does not shift items that have not yet been visited.
			for (var i = Items.Count - 1; i >= 0; i--)
			{
				var param = Items[i];
				if (!_initialState.ContainsKey(param))
				{
					Items.RemoveAt(i);
				}
			}

			foreach (var pair in _initialState)
			{
				var keyParam = pair.Key;
				var prevState = pair.Value;
				var param = Items.FirstOrDefault(a => a == keyParam);
				if (param == null)
				{
					// A removed item is restored by re-adding its snapshot copy at the end, and
					// that copy keeps the always-valid validator.
					Items.Add(prevState);
				}
				else
				{
					param.DataType = prevState.DataType;
					param.InputSource = prevState.InputSource;
					param.Name = prevState.Name;
					param.TestingValue = prevState.TestingValue;
					param.Validate(false);
				}
			}

			if (!Items.Any(a => a.IsSelected))
			{
				SelectedItem = Items.FirstOrDefault();
			}
		}

		public void Clear()
		{
			SelectedItem = null;
			Items.Clear();
		}

		private ParameterViewModel2 CreateNewItem() =>
			new ParameterViewModel2(_validator)
			{
				DataType = ReportParameterDataType.String,
				InputSource = InputSource.Programmatic,
				Name = GetNextName()
			};

		private string GetNextName()
		{
			string name;
			var i = 1;
			// A trailing digit in the base name adds an underscore separator: "Parameter" gives
			// Parameter1, Parameter2, while "Param2" gives Param2_1.
			var sep = _defaultParameterName.Length > 0 && int.TryParse(_defaultParameterName.Last().ToString(), out _)
				? "_"
				: null;
			do
			{
				name = $"{_defaultParameterName}{sep}{i++}";
				// i is incremented after use, so names 1 to 999 are tried with case-sensitive
				// matching, and the attempt with 1000 throws.
				if (i > 1000)
				{
					throw new IndexOutOfRangeException("Too many parameters with the same name.");
				}
			} while (Items.Any(a => a.Name.Equals(name)));

			return name;
		}

		private class FakeValidator : IDataSetValidator
		{
			public ValidationState ValidationState { get; set; } = ValidationState.Validated;
			public void ValidateDataSet(IDataSetInfo dataSet) { }
			public void ValidateParameter(INamedItem parameter, bool showError) { }
			public Task ValidateQueryAsync(WizardModel2.QueryValidationSettings settings) => Task.CompletedTask;
			public bool ValidateResource(string resource) => true;
		}
	}
}
