/*
 * Edits the model's Keys list in a DataGridView bound through a BindingSource, with name, value
 * and link columns. The model is asked to add a key once at construction and again whenever a cell
 * in the last row changes, and the binding is then reset so the grid shows the new row. Clicking a
 * link passes that row's name to the model's SelectParameterCommand. Name cells suggest entries
 * from the model's available keys, and the Remove button deletes the selected rows that hold data.
 */
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class AdvancedOptionsPanel : Panel
	{
		private DataGridView _gridAdvancedOptions;
		private DataGridViewTextBoxColumn _name;
		private DataGridViewTextBoxColumn _value;
		private DataGridViewLinkColumn _variable;

		private const string GridPropertyName = nameof(KeyValueItemModel.Name);
		private const string GridPropertyValue = nameof(KeyValueItemModel.Value);

		/// <summary>
		/// Set after the first editing TextBox gets the custom autocomplete source, so the key list
		/// is built only once.
		/// </summary>
		private bool advancedKeysInit;

		public AdvancedOptionsPanel(AdvancedOptionsModel parentData)
		{
			ParentVM = parentData;
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			SuspendLayout();

			AutoScroll = true;
			_name = new DataGridViewTextBoxColumn();
			_value = new DataGridViewTextBoxColumn();
			_variable = new DataGridViewLinkColumn();
			// 
			// Name
			// 
			_name.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			_name.DataPropertyName = GridPropertyName;
			_name.HeaderText = DataBindingWizardResources.AdvancedPropertyNameCaption;
			_name.Name = GridPropertyName;
			// 
			// Value
			// 
			_value.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			_value.DataPropertyName = GridPropertyValue;
			_value.HeaderText = DataBindingWizardResources.AdvancedPropertyValueCaption;
			_value.Name = GridPropertyValue;
			// 
			// Variable
			// 
			_variable.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			_variable.HeaderText = "";
			_variable.Name = "Variable";
			_variable.ReadOnly = true;
			_variable.Resizable = DataGridViewTriState.True;
			_variable.Text = DataBindingWizardResources.SelectParameterCaption;
			_variable.UseColumnTextForLinkValue = true;

			_gridAdvancedOptions = DesignControlFactory.DataGridView(new BindingSource(ParentVM.Keys, null), gridAdvancedOptions =>
			{
				gridAdvancedOptions.AutoGenerateColumns = false;
				gridAdvancedOptions.Columns.AddRange(new DataGridViewColumn[] { this._name, this._value, this._variable });
				gridAdvancedOptions.Name = "gridAdvancedOptions";
				gridAdvancedOptions.TabIndex = 0;
				gridAdvancedOptions.CellContentClick += gridAdvancedOptions_CellContentClick;
				gridAdvancedOptions.CellValueChanged += gridAdvancedOptions_CellValueChanged;
				gridAdvancedOptions.EditingControlShowing += gridAdvancedOptions_EditingControlShowing;
			});

			var removeParam = DesignControlFactory.WideButton(DataBindingWizardResources.RemoveCaption);
			removeParam.Click += deleteEvent_Click;

			var stackPanel = DesignControlFactory.VStack(_gridAdvancedOptions, removeParam);

			Controls.Add(stackPanel);
			ResumeLayout(false);

			AddNewKey();
		}

		public AdvancedOptionsModel ParentVM { get; }

		private void AddNewKey()
		{
			ParentVM.AddNewKey();
			UpdateDataPanels();
		}

		/// <summary>
		/// Forces the grid to re-read the model's list after it changes. The method does nothing if
		/// the data source is not a BindingSource.
		/// </summary>
		private void UpdateDataPanels()
		{
			if (_gridAdvancedOptions.DataSource is not BindingSource source)
				return;

			source.ResetBindings(false);
			_gridAdvancedOptions.Refresh();
		}

		private AutoCompleteStringCollection GetAllAvailableKeys()
		{
			var autoComplete = new AutoCompleteStringCollection();
			autoComplete.AddRange(ParentVM.AllAvailableKeys);

			return autoComplete;
		}

		private void gridAdvancedOptions_CellContentClick(object s, DataGridViewCellEventArgs e)
		{
			if (e.RowIndex < 0)
				return;

			// Only clicks in the link column act; the header row (index -1) was already excluded
			// above.
			if (s is DataGridView grid && grid.Columns[e.ColumnIndex] is DataGridViewLinkColumn)
			{
				var item = _gridAdvancedOptions.Rows[e.RowIndex].DataBoundItem as KeyValueItemModel;
				ParentVM?.SelectParameterCommand?.Execute(item?.Name);
			}
		}

		private void gridAdvancedOptions_CellValueChanged(object s, DataGridViewCellEventArgs e)
		{
			// Any edit in the last row appends a key, so an empty row stays available for typing.
			if (e.RowIndex == _gridAdvancedOptions.RowCount - 1)
				AddNewKey();
		}

		private void gridAdvancedOptions_EditingControlShowing(object s, DataGridViewEditingControlShowingEventArgs e)
		{
			var columnIndex = _gridAdvancedOptions.CurrentCell.ColumnIndex;
			if (columnIndex <= -1)
				return;

			var textBox = e.Control as TextBox;

			// The mode is set on every show, because DataGridView reuses one editing TextBox, and
			// only the name column should suggest.
			textBox.AutoCompleteMode = _gridAdvancedOptions.Columns[columnIndex].Name == GridPropertyName ? AutoCompleteMode.SuggestAppend : AutoCompleteMode.None;
			if (advancedKeysInit)
				return;

			textBox.AutoCompleteCustomSource = GetAllAvailableKeys();
			textBox.AutoCompleteSource = AutoCompleteSource.CustomSource;
			advancedKeysInit = true;
		}

		private void deleteEvent_Click(object s, System.EventArgs e)
		{
			foreach (DataGridViewRow row in _gridAdvancedOptions.SelectedRows)
			{
				// Rows whose first two cells are both null are left in place.
				if (row.Cells[0].Value == null && row.Cells[1].Value == null)
					continue;

				_gridAdvancedOptions.Rows.RemoveAt(row.Index);
			}
		}
	}
}
