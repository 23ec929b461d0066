/*
 * Edits the view model's Keys in a grid with name, value and read-only link columns, bound through
 * a BindingSource. A blank key is added when the panel is built and again whenever a cell in the
 * last row changes, so there is always an empty row to type into. Clicking a row's link runs
 * SelectParameterCommand with that row's name.
 */
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using System;
using System.Linq;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views
{
	/// <summary>
	/// Represents a panel with provider's advanced options.
	/// </summary>
	internal class AdvancedOptionsPanel : Panel
	{
		#region Non-Public

		//Property names for data panels have to be provided manually because
		//localization of UI cause that property descriptors cannot be accessed by simple names.
		//But localization have to be possible for column headers. Use those properly after localization happen only.
		private const string GridPropertyName = "Name";
		private const string GridPropertyValue = "Value";

		#endregion

		#region Designer Fields
		private DataGridView _gridAdvancedOptions;
		private DataGridViewTextBoxColumn _name;
		private DataGridViewTextBoxColumn _value;
		private DataGridViewLinkColumn _variable;
		#endregion
		/// <summary>
		/// Set after the first editing TextBox receives the key list, so GetAllAvailableKeys runs
		/// only once. Later editing controls only have their AutoCompleteMode switched by column.
		/// </summary>
		bool advancedKeysInit;

		public AdvancedOptionsPanel(ConnectionStringKeysViewModel parentData)
		{
			ParentVM = parentData;
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			AutoScroll = true;
			_name = new DataGridViewTextBoxColumn();
			_value = new DataGridViewTextBoxColumn();
			_variable = new DataGridViewLinkColumn();

			_name.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			_name.DataPropertyName = GridPropertyName;
			_name.HeaderText = DataBindingWizardResources.AdvancedPropertyNameCaption;
			_name.Name = GridPropertyName;
			_value.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			_value.DataPropertyName = GridPropertyValue;
			_value.HeaderText = DataBindingWizardResources.AdvancedPropertyValueCaption;
			_value.Name = GridPropertyValue;
			_variable.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			_variable.HeaderText = "";
			_variable.Name = "Variable";
			_variable.ReadOnly = true;
			_variable.Resizable = DataGridViewTriState.True;
			_variable.Text = DataBindingWizardResources.SelectParameterCaption;
			_variable.UseColumnTextForLinkValue = true;
			_gridAdvancedOptions = DataWizardUiFactory.DataGridView(
				dataSource: new BindingSource(ParentVM.Keys, null),
				d =>
				{
					d.AutoGenerateColumns = false;
					d.Columns.AddRange(_name, _value, _variable);
					d.Name = "gridAdvancedOptions";
					d.TabIndex = 0;
					d.CellContentClick += (s, e) =>
					{
						if (e.RowIndex < 0) return;
						if ((s as DataGridView).Columns[e.ColumnIndex] is DataGridViewLinkColumn)
						{
							var connectionStringsVM = _gridAdvancedOptions.Rows[e.RowIndex].DataBoundItem as ConnectionStringKeyViewModel;
							ParentVM?.SelectParameterCommand?.Execute(connectionStringsVM?.Name);
						}
					};
					d.CellValueChanged += (s, e) =>
					{
						if (e.RowIndex == (_gridAdvancedOptions.RowCount - 1))
						{
							AddNewKey();
						}
					};
					d.EditingControlShowing += (s, e) =>
					{
						var columnIndex = _gridAdvancedOptions.CurrentCell.ColumnIndex;
						if (columnIndex > -1)
						{
							var tb = e.Control as TextBox;
							tb.AutoCompleteMode = _gridAdvancedOptions.Columns[columnIndex].Name == GridPropertyName
								? AutoCompleteMode.SuggestAppend
								: AutoCompleteMode.None;
							if (!advancedKeysInit)
							{
								tb.AutoCompleteCustomSource = GetAllAvailableKeys();
								tb.AutoCompleteSource = AutoCompleteSource.CustomSource;
								advancedKeysInit = true;
							}
						}
					};
				});

			var btnRemoveKey = DataWizardUiFactory.WideButton(DataBindingWizardResources.RemoveCaption);
			btnRemoveKey.Click += (s, e) =>
				{
					foreach (DataGridViewRow row in _gridAdvancedOptions.SelectedRows)
					{
						if (row.Cells[0].Value != null || row.Cells[1].Value != null)
						{
							_gridAdvancedOptions.Rows.RemoveAt(row.Index);
						}
					}
				};
			var container = DataWizardUiFactory.VStack(_gridAdvancedOptions, btnRemoveKey);
			Controls.Add(container);
			ResumeLayout(false);
			AddNewKey();
		}

		public ConnectionStringKeysViewModel ParentVM { get; }

		void AddNewKey()
		{
			ParentVM.AddNewKey();
			// The key is added to the view model behind the BindingSource. ResetBindings(false)
			// signals changed values rather than a changed schema, so the grid picks up the new
			// row.
			UpdateDataPanels();
		}

		void UpdateDataPanels()
		{
			if (_gridAdvancedOptions.DataSource is BindingSource bs)
			{
				bs.ResetBindings(false);
				_gridAdvancedOptions.Refresh();
			}
		}

		AutoCompleteStringCollection GetAllAvailableKeys()
		{
			AutoCompleteStringCollection keys = new AutoCompleteStringCollection();
			keys.AddRange(ParentVM.AllAvailableKeys);
			return keys;
		}
	}
}
