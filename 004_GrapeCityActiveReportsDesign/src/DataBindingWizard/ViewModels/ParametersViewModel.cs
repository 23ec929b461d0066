/*
 * Holds the editable list of report parameters behind a collection editor whose only action is
 * Add. New rows get a unique name derived from DefaultParameterName. SaveState snapshots every
 * row's values so that CancelChanges can later drop added rows, restore removed ones and roll back
 * edits. Validate checks all rows silently and then moves the selection to an invalid row so that
 * its error is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Viewer.Common;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
    internal class ParametersViewModel : CollectionItemsViewModel<ParameterViewModel>
    {
        public string DefaultParameterName
        {
            get => _defaultParameterName;
            // Null, empty or whitespace input falls back to "Parameter", so the name GetNextName
            // builds on is never empty.
            set => _defaultParameterName = string.IsNullOrWhiteSpace(value) ? "Parameter" : value;
        }

        public override CollectionEditorAction AvailableActions { get; } = CollectionEditorAction.Add;

        public override ParameterViewModel SelectedItem
        {
            get => _selectedItem;
            set
            {
                SetProperty(ref _selectedItem, value);
                // After the assignment, every row is flagged false except one equal to the new
                // selection. Setting null, or a row not in Items, clears all flags.
                for (int i = 0; i < Items.Count; i++)
                    Items[i].IsSelected = Items[i] == _selectedItem;
            }
        }

        public ParametersViewModel(IValidator validator) : base(null)
        {
            _validator = validator;
            _fakeValidator = new FakeValidator();
            _initialState = new Dictionary<ParameterViewModel, ParameterViewModel>();
            CreateItem = CreateNewItem;
        }

        public void SaveState()
        {
            _initialState.Clear();
            foreach (var parameter in Items)
            {
                // Copies use the validator that does nothing, so building the snapshot triggers no
                // real validation or alerts. The live row itself is the key, which lets
                // CancelChanges tell which rows still exist.
                _initialState.Add(parameter,
                    new ParameterViewModel(_fakeValidator)
                    {
                        DataType = parameter.DataType,
                        InputSource = parameter.InputSource,
                        Name = parameter.Name,
                        TestingValue = parameter.TestingValue
                    });
            }
        }

        public bool Validate()
        {
            foreach (var parameter in Items)
                parameter.Validate(false);

            var errorParameter = Items.FirstOrDefault(i => !i.IsValid);
            // The selection moves only when it is valid or absent, so an invalid selected row
            // keeps focus. Example: with rows A (valid, selected) and B (invalid), the selection
            // moves to B.
            if ((SelectedItem?.IsValid ?? true) && errorParameter != null)
                SelectedItem = errorParameter;
            // Revalidating the selected row with alerts on shows its outcome to the user, and its
            // validity is the result. With no selection the method returns true.
            SelectedItem?.Validate();
            return SelectedItem?.IsValid ?? true;
        }

        public void CancelChanges()
        {
            // Walks backwards so that RemoveAt does not shift rows still to be checked. Rows
            // missing from the snapshot were added after SaveState.
            for (int i = Items.Count - 1; i >= 0; i--)
            {
                var item = Items[i];
                if (!_initialState.ContainsKey(item))
                    Items.RemoveAt(i);
            }

            foreach (var pair in _initialState)
            {
                var savedParameter = pair.Value;
                // A missing key means the original row was removed after the snapshot, so a new
                // row with its saved values is added in its place.
                var currentParameter = Items.FirstOrDefault(p => p == pair.Key);
                if (currentParameter == null)
                {
                    // The recreated row gets the real validator and goes to the end of the list,
                    // so its position can differ from the one it had.
                    Items.Add(new ParameterViewModel(_validator)
                    {
                        DataType = savedParameter.DataType,
                        InputSource = savedParameter.InputSource,
                        Name = savedParameter.Name,
                        TestingValue = savedParameter.TestingValue
                    });
                    continue;
                }

                currentParameter.DataType = savedParameter.DataType;
                currentParameter.InputSource = savedParameter.InputSource;
                currentParameter.Name = savedParameter.Name;
                currentParameter.TestingValue = savedParameter.TestingValue;
                // Validated silently so that IsNameValid matches the restored name.
                currentParameter.Validate(false);
            }

            // If the selected row was removed, the first remaining row is selected instead, or
            // nothing when the list is empty.
            if (!Items.Any(i => i.IsSelected))
                SelectedItem = Items.FirstOrDefault();
        }

        public void Clear()
        {
            SelectedItem = null;
            Items.Clear();
        }

        private ParameterViewModel CreateNewItem() =>
            new ParameterViewModel(_validator)
            {
                DataType = ReportParameterDataType.String,
                InputSource = InputSource.Programmatic,
                Name = GetNextName()
            };

        private string GetNextName()
        {
            var index = 1;
            // A default name ending in a digit gets an underscore separator, so "Param2" yields
            // "Param2_1" rather than "Param21".
            var prefix = _defaultParameterName.Length > 0 && int.TryParse(_defaultParameterName.Last().ToString(), out _)
                ? "_"
                : null;
            const int indexMaxValue = 1000;
            var existingNames = Items.Select(item => item.Name).ToHashSet();
            // Tries suffixes from 1 upward and skips exact, case-sensitive matches; with
            // "Parameter1" taken, it returns "Parameter2". Because index is incremented before the
            // limit check, suffixes 1 to 999 are tried, and the exception is thrown when the
            // candidate ending in 1000 is built.
            while (true)
            {
                var newName = string.Concat(_defaultParameterName, prefix, index++);
                if (index > indexMaxValue)
                    throw new IndexOutOfRangeException("Too many parameters with the same name.");

                if (existingNames.Contains(newName))
                    continue;

                return newName;
            }
        }

        private string _defaultParameterName = "Parameter";
        private Dictionary<ParameterViewModel, ParameterViewModel> _initialState;
        private readonly FakeValidator _fakeValidator;
        private readonly IValidator _validator;

        /// <summary>
        /// Validator for snapshot copies that validates nothing, always reports Validated and
        /// accepts every resource.
        /// </summary>
        private class FakeValidator : IValidator
        {
            public ValidationState ValidationState { get; set; } = ValidationState.Validated;
            public void ValidateDataSet(IDataSetViewModel dataSet) {}
            public void ValidateParameter(IParameterViewModel parameter, bool displayAlert) {}
            public System.Threading.Tasks.Task ValidateQueryAsync(WizardManager.QueryValidationSettings settings) => System.Threading.Tasks.Task.CompletedTask;
            public bool ValidateResource(string uri) => true;
        }
    }
}
