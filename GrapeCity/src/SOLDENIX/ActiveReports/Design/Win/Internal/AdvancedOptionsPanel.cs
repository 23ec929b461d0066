/*
 * Shows the view model's Keys in a grid bound through a BindingSource, with Name and Value text
 * columns and an unbound link column. Clicking a link runs SelectParameterCommand with that row's
 * name. When a cell in the last row changes, a new key is added, and one key is also added at
 * construction. Name cells get autocompletion from AllAvailableKeys.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Represents advanced options grid.
    /// </summary>
    internal class AdvancedOptionsPanel : Panel
    {
        private DataGridView _gridAdvancedOptions;
        private DataGridViewTextBoxColumn _name;
        private DataGridViewTextBoxColumn _value;
        private DataGridViewLinkColumn _variable;
        private readonly ControlFactory _ui;
        private const string GridPropertyName = "Name";
        private const string GridPropertyValue = "Value";

        /// <summary>
        /// Set on the first edit, so the autocomplete list is built and attached only once.
        /// </summary>
        private bool advancedKeysInit = false;

        /// <summary>
        /// Create instance of <see cref="AdvancedOptionsPanel"/>.
        /// </summary>
        public AdvancedOptionsPanel(ConnectionKeyEditor viewModel, ControlFactory ui)
        {
            ParentVM = viewModel;
            _ui = ui;
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            AutoScroll = true;

            //Grid
            _name = new DataGridViewTextBoxColumn() {AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill};
            _name.DataPropertyName = GridPropertyName;
            _name.HeaderText = DataBindingWizardResources.AdvancedPropertyNameCaption;
            _name.Name = GridPropertyName;

            _value = new DataGridViewTextBoxColumn() { AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill };
            _value.DataPropertyName = GridPropertyValue;
            _value.HeaderText = DataBindingWizardResources.AdvancedPropertyValueCaption;
            _value.Name = GridPropertyValue;

            //The parameters column is not bound to the datasource.
            _variable = new DataGridViewLinkColumn() {AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill};
            _variable.HeaderText = "";
            _variable.Name = "Variable";
            _variable.ReadOnly = true;
            _variable.Resizable = DataGridViewTriState.True;
            _variable.Text = DataBindingWizardResources.SelectParameterCaption;
            _variable.UseColumnTextForLinkValue = true;

            _gridAdvancedOptions = ControlFactory.DataGridView(new BindingSource(ParentVM.Keys, null), grid =>
            {
                grid.AutoGenerateColumns = false;
                grid.Columns.AddRange(new DataGridViewColumn[]{ _name, _value, _variable});
                grid.Name = "gridAdvancedOptions";
                grid.TabIndex = 0;

                grid.CellContentClick += (sender, args) =>
                {
                    if (args.RowIndex < 0) return;

                    var dataGridView = (DataGridView) sender;

                    if (dataGridView.Columns[args.ColumnIndex] is DataGridViewLinkColumn)
                    {
                        var data = _gridAdvancedOptions.Rows[args.RowIndex].DataBoundItem as ConnectionKeyItem;
                        ParentVM?.SelectParameterCommand?.Execute(data?.Name);
                    }
                };

                grid.CellValueChanged += (s, args) =>
                {
                    if (args.RowIndex == _gridAdvancedOptions.RowCount - 1)
                    {
                        AddNewKey();
                    }
                };

                grid.EditingControlShowing += (sender, args) =>
                {
                    var index = _gridAdvancedOptions.CurrentCell.ColumnIndex;
                    if (index > -1)
                    {
                        var autoText = args.Control as TextBox;
                        autoText.AutoCompleteMode = _gridAdvancedOptions.Columns[index].Name == GridPropertyName
                            ? AutoCompleteMode.SuggestAppend
                            : AutoCompleteMode.None;
                        if (!advancedKeysInit)
                        {
                            autoText.AutoCompleteCustomSource = GetAllAvailableKeys();
                            autoText.AutoCompleteSource = AutoCompleteSource.CustomSource;
                            advancedKeysInit = true;
                        }
                    }
                };
            });

            //Delete button.
            var deleteButton = ControlFactory.WideButton(DataBindingWizardResources.RemoveCaption);
            deleteButton.Click += (sender, args) =>
            {
                foreach (DataGridViewRow currentRow in _gridAdvancedOptions.SelectedRows)
                {
                    if (currentRow.Cells[0].Value != null || currentRow.Cells[1].Value != null)
                    {
                        _gridAdvancedOptions.Rows.RemoveAt(currentRow.Index);
                    }
                }
            };
            var mainGroup = ControlFactory.VStack(_gridAdvancedOptions, deleteButton);
            Controls.Add(mainGroup);

            ResumeLayout(false);
            AddNewKey();
        }

        public ConnectionKeyEditor ParentVM { get; }

        /// <summary>
        /// The view model adds the key, and the binding is then reset so the grid shows the new
        /// row.
        /// </summary>
        private void AddNewKey()
        {
            ParentVM.AddNewKey();
            UpdateDataPanels();
        }

        private void UpdateDataPanels()
        {
            var bindingSource = _gridAdvancedOptions.DataSource as BindingSource;
            if (bindingSource == null) return;
            // Passing false tells the BindingSource that only values changed, not the schema.
            bindingSource.ResetBindings(false);
            _gridAdvancedOptions.Refresh();
        }

        /// <summary>
        /// Copies AllAvailableKeys into the collection type that the TextBox autocomplete requires.
        /// </summary>
        private AutoCompleteStringCollection GetAllAvailableKeys()
        {
            var allKeys = new AutoCompleteStringCollection();
            allKeys.AddRange(ParentVM.AllAvailableKeys);
            return allKeys;
        }
    }
}
