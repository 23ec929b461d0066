using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows.Forms;
using System.Resources;
using GrapeCity.ActiveReports.Design.Resources;
using Resources = GrapeCity.ActiveReports.Design.DataBindingWizard.DataBindingWizardResources;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal partial class AdvancedOptionsPanel : Panel
    {
		public AdvancedOptionsPanel(AdvancedOptionsModel parentVM)
		{
			ParentVM = parentVM;
			InitializeComponent();
		}

		private void AddNewKey()
		{
			ParentVM.AddNewKey();
			UpdateDataPanels();
		}

		private void UpdateDataPanels()
		{
			var dataBinding = this._gridAdvancedOptions.DataSource as BindingSource;
			if (dataBinding == null)
			{
				return;
			}
			dataBinding.ResetBindings(false);
			this._gridAdvancedOptions.Refresh();
		}

		private AutoCompleteStringCollection GetAllAvailableKeys()
		{
			var result = new AutoCompleteStringCollection();
			result.AddRange(ParentVM.AllAvailableKeys);

			return result;
		}

		private void InitializeGridStyle(DataGridView view)
		{
			view.AutoGenerateColumns = false;
			view.Columns.AddRange(this._name, this._value, this._variable);
			view.Name = "gridAdvancedOptions";
			view.TabIndex = 0;
			view.CellContentClick += (s, e) =>
			{
				if (e.RowIndex < 0) return;
				if (((DataGridView)s).Columns[e.ColumnIndex] is DataGridViewLinkColumn)
				{
					var key = this._gridAdvancedOptions.Rows[e.RowIndex].DataBoundItem as AdvancedOptionEntry;
					this.ParentVM?.SelectParameterCommand?.Execute(key?.Name);
				}
			};
			view.CellValueChanged += (sender, eventArgs) =>
			{
				if (eventArgs.RowIndex == this._gridAdvancedOptions.RowCount - 1)
				{
					AddNewKey();
				}
			};
			view.EditingControlShowing += (sender, eventArgs) =>
			{
				var columnIndex = this._gridAdvancedOptions.CurrentCell.ColumnIndex;
				if (columnIndex > -1)
				{
					var textBox = eventArgs.Control as TextBox;
					textBox.AutoCompleteMode = this._gridAdvancedOptions.Columns[columnIndex].Name == GridPropertyName
						? AutoCompleteMode.SuggestAppend
						: AutoCompleteMode.None;
					if (!this.advancedKeysInit)
					{
						textBox.AutoCompleteCustomSource = this.GetAllAvailableKeys();
						textBox.AutoCompleteSource = AutoCompleteSource.CustomSource;
						this.advancedKeysInit = true;
					}
				}
			};
		}

		private void gridAdvancedOptions_CellContentClick(object sender, DataGridViewCellEventArgs e)
		{
			if (e.RowIndex < 0) return;
			if (((DataGridView)sender).Columns[e.ColumnIndex] is DataGridViewLinkColumn)
			{
				var key = this._gridAdvancedOptions.Rows[e.RowIndex].DataBoundItem as AdvancedOptionEntry;
				this.ParentVM?.SelectParameterCommand?.Execute(key?.Name);
			}
		}

		private void gridAdvancedOptions_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			if (e.RowIndex == this._gridAdvancedOptions.RowCount - 1)
			{
				AddNewKey();
			}
		}

		private void gridAdvancedOptions_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
		{
			var columnIndex = this._gridAdvancedOptions.CurrentCell.ColumnIndex;
			if (columnIndex > -1)
			{
				var textBox = e.Control as TextBox;
				textBox.AutoCompleteMode = this._gridAdvancedOptions.Columns[columnIndex].Name == GridPropertyName
					? AutoCompleteMode.SuggestAppend
					: AutoCompleteMode.None;
				if (!this.advancedKeysInit)
				{
					textBox.AutoCompleteCustomSource = this.GetAllAvailableKeys();
					textBox.AutoCompleteSource = AutoCompleteSource.CustomSource;
					this.advancedKeysInit = true;
				}
			}
		}

		private void _removeButton_Click(object sender, EventArgs e)
		{
			foreach (DataGridViewRow row in _gridAdvancedOptions.SelectedRows)
				if (row.Cells[0].Value != null || row.Cells[1].Value != null)
				{
					_gridAdvancedOptions.Rows.RemoveAt(row.Index);
				}
		}
	}
}
