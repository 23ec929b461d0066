/*
 * Lets the user pick fields from a data set. A combo box lists the data sets, and a checked list
 * holds a "select all" entry at index 0 followed by the field names. Choosing a data set asks the
 * model to reload Fields, and the binding on Fields rebuilds the list and re-checks
 * SelectedFields. Each check change is mirrored into SelectedFields, and the select-all entry is
 * kept in step with the field entries. While the code sets check states itself,
 * _needCheckSelectAll is cleared so the ItemCheck handler ignores those changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class FieldSelector : BindableControl
    {
        private readonly FieldSelectionModel _viewModel;
        private ComboBox _querySelector;
        private CheckedListBox _checkedListBox;
        /// <summary>
        /// True in normal operation. Set to false around programmatic SetItemChecked calls so the
        /// ItemCheck handler does not react to them.
        /// </summary>
        private bool _needCheckSelectAll;
        private readonly string _title;
        /// <summary>
        /// True only while CreateQuerySelector picks the initial data set, so that first selection
        /// does not clear SelectedFields.
        /// </summary>
        private bool _isInitializingQuerySelector;

        public FieldSelector(FieldSelectionModel viewModel, DesignControlFactory ui, string title) : base(ui)
        {
            _viewModel = viewModel;
            _title = title;

            InitializeComponent();
            BindToModel();
        }

        public FieldSelector(FieldSelectionModel viewModel, IServiceProvider serviceProvider, string title)
            : this(viewModel, new DesignControlFactory(serviceProvider), title)
        {
        }

        public void BindToModel()
        {
            ClearBindings();
            Bindings.Add(_checkedListBox.Bind(_viewModel, m => m.Fields, (lst, strs) =>
            {
                // Rebuilds the list with select-all at index 0, then re-checks the model's
                // selection. If Fields is null, only the list is emptied before re-checking.
                lst.Items.Clear();
                if (strs != null)
                {
                    DrawCheckBoxes(strs.Select(x => x.Name).ToArray());
                }

                SetCheckedState();
            }));
        }

        private void SetCheckedState()
        {
            foreach (var field in _viewModel.SelectedFields)
            {
                // Matches by name with a linear search; the first match wins. Selected fields with
                // no matching entry are skipped.
                int idx = -1;
                for (int i = 0; i < _checkedListBox.Items.Count; i++)
                {
                    if (field.Name == (string)_checkedListBox.Items[i])
                    {
                        idx = i;
                        break;
                    }
                }

                if (idx > -1)
                {
                    _checkedListBox.SetItemChecked(idx, true);
                }
            }
        }

        /// <summary>
        /// Go though checkbox list, if any checkbox check changed
        /// save result to _viewModel;
        ///
        /// when all items checked, check head/select all checkbox;
        /// when any item unchecked, uncheck head/select all checkbox;
        /// </summary>
        private void OnCheckBoxItemChecked(object e, ItemCheckEventArgs a)
        {
            if (!_needCheckSelectAll)
            {
                return;
            }

            int currentIndex = a.Index;
            bool isChecked = a.NewValue == CheckState.Checked;

            // Index 0 is the select-all entry; every other index is a field.
            if (currentIndex > 0)
            {
                OnFieldChecked(currentIndex, isChecked);
            }
            else
            {
                // Toggling select-all sets every field entry to the same state with the handler
                // muted, so the per-field logic does not run for each one.
                _needCheckSelectAll = false;
                for (int i = 1; i < _checkedListBox.Items.Count; i++)
                {
                    _checkedListBox.SetItemChecked(i, isChecked);
                }

                _needCheckSelectAll = true;
            }

            // ItemCheck fires before the new state is applied, so the changing index and its
            // pending value are passed along.
            UpdateSelectedFieldsInViewModel(currentIndex, isChecked);
        }

        private void UpdateSelectedFieldsInViewModel(int currentCheckboxIndex, bool isChecked)
        {
            // Index 0 is skipped. For the changing index the pending value is used, because
            // GetItemChecked still returns the old state. Results follow the order of Fields, not
            // the order of checking. For example, with fields A, B, C and A checked, checking C
            // yields SelectedFields A, C.
            var checkedItems = new List<string>(_checkedListBox.CheckedItems.Count);
            for (int i = 1; i < _checkedListBox.Items.Count; i++)
            {
                if (i == currentCheckboxIndex)
                {
                    if (isChecked)
                    {
                        checkedItems.Add((string)_checkedListBox.Items[i]);
                    }

                    continue;
                }

                if (_checkedListBox.GetItemChecked(i))
                {
                    checkedItems.Add((string)_checkedListBox.Items[i]);
                }
            }

            _viewModel.SelectedFields = _viewModel.Fields.Where(x => checkedItems.Contains(x.Name)).ToList();
        }

        private void OnFieldChecked(int index, bool isChecked)
        {
            // Unchecking any field clears select-all. Checking one sets select-all only if every
            // other field is already checked. For example, with three fields where A and B are
            // checked, checking C checks select-all.
            var isAllFieldsSelected = isChecked;

            if (isAllFieldsSelected)
            {
                for (int i = 1; i < _checkedListBox.Items.Count; i++)
                {
                    if (i == index)
                    {
                        continue;
                    }

                    if (!_checkedListBox.GetItemChecked(i))
                    {
                        isAllFieldsSelected = false;
                        break;
                    }
                }
            }

            // Nothing changes if select-all already has the computed state.
            if (_checkedListBox.GetItemChecked(0) == isAllFieldsSelected)
            {
                return;
            }

            _needCheckSelectAll = false;
            _checkedListBox.SetItemChecked(0, isAllFieldsSelected);
            _needCheckSelectAll = true;
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);

            _needCheckSelectAll = true;
            _checkedListBox = DesignControlFactory.CheckedListBox(true, true);
            _checkedListBox.ItemCheck += OnCheckBoxItemChecked;

            _querySelector = CreateQuerySelector();
            _querySelector.Name = "DefaultFocus";

            var caption = DesignControlFactory.Header(_title);
            caption.Margin = new Padding(4, 0, 0, 0);

            var table = DesignControlFactory.TableLayoutEditors(
                    new[] { DesignControlFactory.ColumnPercent(10), DesignControlFactory.ColumnFill() },
                    new Control[][]
                    {
                        new Control[] { DesignControlFactory.Label(DataBindingWizardResources.QueryCaption), _querySelector },
                        new Control[] { DesignControlFactory.Label(DataBindingWizardResources.FieldsCaption), _checkedListBox }
                    }
                );

            table.Dock = DockStyle.Fill;
            _querySelector.Margin = new Padding(3, DesignControlFactory.DefaultMarginValue, 3, DesignControlFactory.DefaultMarginValue);
            var root = DesignControlFactory.VStack(caption, table);
            root.Dock = DockStyle.Fill;

            Controls.Add(root);
            ResumeLayout();
        }

        private ComboBox CreateQuerySelector()
        {
            var querySelector = DesignControlFactory.ComboBox(false, false);
            if (_viewModel != null && _viewModel.DataSets != null)
            {
                querySelector.Items.AddRange(_viewModel.DataSets.ToArray());
            }

            querySelector.DisplayMember = "DataSetName";
            querySelector.SelectedValueChanged += OnSelectDataSet;

            // The flag is set after the handler is attached. The initial SelectedIndex = 0 then
            // loads fields for the first data set while keeping the existing SelectedFields.
            _isInitializingQuerySelector = true;

            if (querySelector.Items.Count > 0)
            {
                querySelector.SelectedIndex = 0;
            }

            _isInitializingQuerySelector = false;

            return querySelector;
        }

        private void OnSelectDataSet(object sender, EventArgs e)
        {
            if (sender is ComboBox comboBox)
            {
                if (!_isInitializingQuerySelector)
                {
                    // Switching data sets by hand drops the previous field selection.
                    _viewModel.SelectedFields = new List<DdrDesigner.Services.Infrastructure.ReportData.ISchemaField>();
                }

                // A selected item that is not a DataSetDescriptor is passed on as null.
                _viewModel.UpdateFieldsByDataSet(comboBox.SelectedItem as DataSetFieldMapper.DataSetDescriptor);
            }
        }

        private void DrawCheckBoxes(string[] newItems)
        {
            // The capacity covers the field names plus the select-all entry placed first.
            var newItemsList = new List<string>(newItems.Length + 1)
            {
                DataBindingWizardResources.SelectAllCheckBoxCaption
            };
            newItemsList.AddRange(newItems);
            _checkedListBox.Items.AddRange(newItemsList.ToArray());
        }
    }
}
