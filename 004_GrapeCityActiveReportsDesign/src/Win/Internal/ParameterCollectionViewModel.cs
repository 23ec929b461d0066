/*
 * Manages the editable list of report parameters with snapshot and rollback. SaveState copies each
 * item's fields into a detached ParameterItem keyed by the live item. CancelChanges removes items
 * added since then, puts back saved items that were removed, and restores the fields of the rest.
 * New items get the String type, Programmatic input and a generated unique name. Validate checks
 * every item quietly, then moves the selection to an invalid item and revalidates it with alerts.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class ParameterCollectionViewModel : ItemListModel<ParameterItem>
    {
        /// <summary>
        /// Maps each live item to its snapshot copy, as taken by SaveState.
        /// </summary>
        private Dictionary<ParameterItem, ParameterItem> _initialState;
        private readonly FakeValidator _fakeValidator;
        private readonly IValidator _validator;

        public string DefaultParameterName
        {
            get => _defaultParameterName;
            // A null or blank value falls back to "Parameter".
            set => _defaultParameterName = string.IsNullOrWhiteSpace(value) ? "Parameter" : value;
        }
        private string _defaultParameterName = "Parameter";

        /// <summary>
        /// Only adding is offered as an editor action.
        /// </summary>
        public override CollectionEditorAction AvailableActions { get; } =
            CollectionEditorAction.Add;

        public ParameterCollectionViewModel(IValidator validator) : base(null)
        {
            _validator = validator;
            _fakeValidator = new FakeValidator();
            _initialState = new Dictionary<ParameterItem, ParameterItem>();
            CreateItem = CreateNewItem;
        }

        public override ParameterItem SelectedItem
        {
            get => _selectedItem;
            set
            {
                SetProperty(ref _selectedItem, value);
                // Keeps the IsSelected flags in step with SelectedItem; setting null clears every
                // flag.
                for (var i = 0; i < Items.Count; i++)
                {
                    Items[i].IsSelected = Items[i] == _selectedItem;
                }
            }
        }

        public void SaveState()
        {
            _initialState.Clear();
            foreach (var item in Items)
            {
                // Snapshot copies use the no-op validator, so validating them never raises alerts.
                _initialState.Add(item, new ParameterItem(_fakeValidator)
                {
                    DataType = item.DataType, InputSource = item.InputSource, Name = item.Name, TestingValue = item.TestingValue
                });
            }
        }

        public bool Validate()
        {
            foreach (var item in Items)
            {
                item.Validate(false);
            }

            var invalidItem = Items.FirstOrDefault(i => !i.IsValid);
            // The selection moves to the first invalid item only when the current selection is
            // valid or there is none, so an invalid selected item keeps the focus.
            if ((SelectedItem?.IsValid ?? true) &&  invalidItem != null)
            {
                SelectedItem = invalidItem;
            }
            // This pass shows alerts by default, and the result reflects only the selected item.
            SelectedItem?.Validate();
            return SelectedItem?.IsValid ?? true;
        }

        public void CancelChanges()
        {
            // The loop walks backwards so that RemoveAt does not shift indices not yet visited.
            for (int i = Items.Count - 1; i >= 0; i--)
            {
                var item = Items[i];
                if (!_initialState.ContainsKey(item))
                {
                    Items.RemoveAt(i);
                }
            }

            foreach (var pair in _initialState)
            {
                var savedItem = pair.Value;
                var currentItem = Items.FirstOrDefault(p => p == pair.Key);
                if (currentItem == null)
                {
                    // A saved item that is no longer in the list comes back as its snapshot copy.
                    Items.Add(savedItem);
                    continue;
                }
                currentItem.DataType = savedItem.DataType;
                currentItem.InputSource = savedItem.InputSource;
                currentItem.Name = savedItem.Name;
                currentItem.TestingValue = savedItem.TestingValue;
                // Revalidates quietly so that IsNameValid matches the restored name.
                currentItem.Validate(false);
            }

            // If nothing is selected after the rollback, selects the first item, or null when the
            // list is empty.
            if (!Items.Any(i => i.IsSelected))
            {
                SelectedItem = Items.FirstOrDefault();
            }
        }

        public void Clear()
        {
            SelectedItem = null;
            Items.Clear();
        }

        private ParameterItem CreateNewItem()
        {
            return new ParameterItem(_validator)
            {
                DataType = ReportParameterDataType.String,
                InputSource = InputSource.Programmatic,
                Name = GetNextName(),
            };
        }

        /// <summary>
        /// Appends a counter to the default name and skips names already used, comparing
        /// case-sensitively. "Parameter" yields Parameter1, Parameter2 and so on. A base name
        /// ending in a digit, such as "Param2", gets an underscore, giving Param2_1. The counter is
        /// incremented before the limit check, so candidates 1 to 999 are tried and building the
        /// 1000th throws.
        /// </summary>
        private string GetNextName()
        {
            int i = 1;
            string separator = _defaultParameterName.Length > 0 && int.TryParse(_defaultParameterName.Last().ToString(), out _) ? "_" : null;
            var existingNames = Items.Select(item => item.Name).ToHashSet();
            string name;
            do
            {
                name = $"{_defaultParameterName}{separator}{i++}";
                if (i > 1000)
                {
                    throw new IndexOutOfRangeException("Too many parameters with the same name.");
                }
            } while (existingNames.Contains(name));

            return name;
        }

        /// <summary>
        /// Accepts everything and always reports Validated.
        /// </summary>
        private class FakeValidator : IValidator
        {
            public void ValidateDataSet(DataSetModel dataSet)
            {
            }

            public void ValidateParameter(IParameter parameter, bool displayAlert)
            {
            }

            public Task ValidateQueryAsync(WizardManager.QueryValidationSettings settings)
            {
                return Task.CompletedTask;
            }

            public bool ValidateResource(string uri) => true;

            public ValidationState ValidationState { get; set; } = ValidationState.Validated;
        }
    }
}
