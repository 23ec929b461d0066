/*
 * Panel that edits the advanced options of an AdvancedOptionsViewModel in a grid of name, value
 * and variable columns. When a cell in the last row changes, a new key is added to the view model
 * and the grid is rebound, so there is a fresh row to type into. Clicking a link cell passes that
 * row's option name to SelectParameterCommand. While a name cell is being edited, its text box
 * suggests keys taken from AllAvailableKeys; the advancedKeysInit flag ensures that key list is
 * loaded only once. Delete removes selected rows that have a value in their first or second cell.
 */
using System;
using System.Collections.Generic;
using System.Resources;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal partial class AdvancedOptionsPanel : Panel
    {
        public AdvancedOptionsPanel(AdvancedOptionsViewModel vm, BindingContext ui)
        {
            ParentVM = vm;
            _ui = ui;
            InitializeComponent();
        }

        /// <summary>
        /// The view model changes first and the grid is refreshed afterwards, so the new key
        /// appears as a row.
        /// </summary>
        private void AddNewKey()
        {
            ParentVM.AddNewKey();
            UpdateDataPanels();
        }

        private void UpdateDataPanels()
        {
            // When the grid is not bound through a BindingSource, nothing is refreshed.
            if (!((_gridAdvancedOptions.DataSource is BindingSource bindingSource))) return;
            // Passing false re-reads the list items without rebuilding the column schema.
            bindingSource.ResetBindings(false);
            _gridAdvancedOptions.Refresh();
        }

        private AutoCompleteStringCollection GetAllAvailableKeys()
        {
            var autoCompleteSourceCollection = new AutoCompleteStringCollection();
            // AddRange copies the keys as they are now, so later changes to AllAvailableKeys do
            // not reach this collection.
            autoCompleteSourceCollection.AddRange(ParentVM.AllAvailableKeys);
            return autoCompleteSourceCollection;
        }

        private void InitializeDataGridView(DataGridView view)
        {
            // With auto-generation off, the grid shows only the three columns added here, whatever
            // properties the bound items have.
            view.AutoGenerateColumns = false;
            view.Columns.AddRange(_name, _value, _variable);
            view.Name = @"gridAdvancedOptions";
            view.TabIndex = 0;

            view.CellContentClick += (sender, e) =>
            {
                // A RowIndex of -1 is a click on the column header, which has no bound item.
                if (e.RowIndex < 0)
                    return;
                if (((DataGridView) sender).Columns[e.ColumnIndex] is DataGridViewLinkColumn)
                {
                    //get value of Name Column for this row
                    var vm = _gridAdvancedOptions.Rows[e.RowIndex].DataBoundItem as AdvancedOption;
                    // If the row is not an AdvancedOption, null is passed; a missing view model or
                    // command skips the call.
                    ParentVM?.SelectParameterCommand?.Execute(vm?.Name);
                }
            };
            view.CellValueChanged += (sender, e) =>
            {
                // For example, with RowCount 3, an edit in row 2 calls AddNewKey; an edit in row 0
                // or row 1 does not.
                if (e.RowIndex == _gridAdvancedOptions.RowCount - 1)
                    AddNewKey();
            };
            view.EditingControlShowing += (sender, e) =>
            {
                var columnIndex = _gridAdvancedOptions.CurrentCell.ColumnIndex;
                if (columnIndex > -1)
                {
                    var autoComp = e.Control as TextBox;
                    // Suggestions are turned on only in the column named GridPropertyName and are
                    // off in every other column.
                    autoComp.AutoCompleteMode = _gridAdvancedOptions.Columns[columnIndex].Name == GridPropertyName
                        ? AutoCompleteMode.Suggest
                        : AutoCompleteMode.None;
                    // The custom source is built and assigned only the first time an editing
                    // control appears.
                    if (!advancedKeysInit)
                    {
                        autoComp.AutoCompleteCustomSource = GetAllAvailableKeys();
                        autoComp.AutoCompleteSource =
                            AutoCompleteSource.CustomSource;
                        advancedKeysInit = true;
                    }
                }
            };
        }

        /// <summary>
        /// Same link-click handling as the handler attached in InitializeDataGridView.
        /// </summary>
        private void GridAdvancedOptions_CellContentClick(object sender,
            DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0)
                return;
            if (((DataGridView) sender).Columns[e.ColumnIndex] is DataGridViewLinkColumn)
            {
                //get value of Name Column for this row
                var vm = _gridAdvancedOptions.Rows[e.RowIndex].DataBoundItem as AdvancedOption;
                ParentVM?.SelectParameterCommand?.Execute(vm?.Name);
            }
        }

        /// <summary>
        /// Same last-row check as in InitializeDataGridView: an edit in the final row adds a key.
        /// </summary>
        private void GridAdvancedOptions_CellValueChanged(object sender,
            DataGridViewCellEventArgs e)
        {
            if (e.RowIndex == _gridAdvancedOptions.RowCount - 1)
                AddNewKey();
        }

        /// <summary>
        /// Same auto-complete setup as the EditingControlShowing handler in InitializeDataGridView.
        /// </summary>
        private void GridAdvancedOptions_EditingControlShowing(object sender,
            DataGridViewEditingControlShowingEventArgs e)
        {
            var columnIndex = _gridAdvancedOptions.CurrentCell.ColumnIndex;
            if (columnIndex > -1)
            {
                var autoComp = e.Control as TextBox;
                autoComp.AutoCompleteMode = _gridAdvancedOptions.Columns[columnIndex].Name == GridPropertyName
                    ? AutoCompleteMode.Suggest
                    : AutoCompleteMode.None;
                if (!advancedKeysInit)
                {
                    autoComp.AutoCompleteCustomSource = GetAllAvailableKeys();
                    autoComp.AutoCompleteSource =
                        AutoCompleteSource.CustomSource;
                    advancedKeysInit = true;
                }
            }
        }
        private void DeleteButton_Click(object sender, EventArgs e)
        {
            foreach (DataGridViewRow row in _gridAdvancedOptions.SelectedRows)
            {
                // A row whose first two cells are both null, such as an untouched blank row, is
                // kept; any other selected row is removed by its current index.
                if (row.Cells[0].Value != null || row.Cells[1].Value != null)
                    _gridAdvancedOptions.Rows.RemoveAt(row.Index);
            }
        }
    }
}
