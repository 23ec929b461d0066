/*
 * Builds the smart-panel editor for a data source's connection settings: a drop-down of named
 * connection strings, a data-provider selector and a use-transaction editor. Choices made in these
 * controls are written straight to the DataSourceDesigner. The designer's PropertyChanged events
 * flow back to refresh the provider selector, so the panel and the designer stay in step. Dispose
 * unhooks the handlers on both sides.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Core.DataProviders;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;

#endregion

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
    // The user can use smart panel to modify connection properties
	internal class DataSourceConnectionStringPropertiesEditor : DesignerActionContainer
	{
		private readonly DataSourceDesigner _designer;
		private readonly ComboBoxEx _comboBoxConnectionStringNames;
		private readonly DataSourceProviderTypeEditor _dataSourceProviderTypeEditor;
		private readonly LabelEx _labelConnectionStringName;
	    private readonly TypedValueEditor _typedValueUseTransaction;

        public DataSourceConnectionStringPropertiesEditor(IServiceProvider serviceProvider, DataSourceDesigner designer)
			: base(serviceProvider)
		{
			_designer = designer;
			_designer.PropertyChanged += DesignerOnPropertyChanged;
			_labelConnectionStringName = new LabelEx(ServiceProvider)
			{
				Text = Resources.SmartPanels.DataSource.LabelConnectionStringName
			};


			// The list is built once, so the same sequence fills the combo box and gives the saved
			// name's index.
			var availableConnectionStringNames = _designer.AvailableConnectionStrings.ToList();
			_comboBoxConnectionStringNames = new ComboBoxEx(ServiceProvider) { DropDownStyle = ComboBoxStyle.DropDownList };
			_comboBoxConnectionStringNames.Items.AddRange(availableConnectionStringNames.Cast<object>().ToArray());
			_comboBoxConnectionStringNames.SelectedItem = _designer.ConnectionStringName;
			// IndexOf returns -1 when the saved name is not among the available names; the index
			// is then ignored and the selection is left as it is.
			var connectStringNameOfSavedReport = availableConnectionStringNames.IndexOf(_designer.ConnectionStringName);
			if (connectStringNameOfSavedReport > 0)//reportConnStringName is 1st item (blank value)
			{
				_comboBoxConnectionStringNames.SelectedIndex = connectStringNameOfSavedReport;
			}
			// Subscribing only after the initial selection keeps the setup from writing the saved
			// name back to the designer.
			_comboBoxConnectionStringNames.SelectedValueChanged += OnConnectionStringNameChanged;

			_dataSourceProviderTypeEditor = new DataSourceProviderTypeEditor(ServiceProvider, _designer.Component);
			// The provider selector is locked when the chosen named connection string already
			// specifies a provider.
			_dataSourceProviderTypeEditor.Enabled = !this._designer.ConnectionStringSpecifiesDataProvider;
			_dataSourceProviderTypeEditor.DataProviderTypeChanged += OnDataProviderTypeChanged;

			_typedValueUseTransaction = new TypedValueEditor(
                this.ServiceProvider,
                LayoutStyle.NoLabel,
                Resources.SmartPanels.DataSource.UseTransaction,
                _designer.TransactionProperty);

			// Layout is suspended while the controls are replaced and added in this order.
			using (new SuspendLayoutTransaction(this))
			{
                Controls.Clear();
				this.Controls.Add(_labelConnectionStringName);
				this.Controls.Add(_comboBoxConnectionStringNames);
				this.Controls.Add(_dataSourceProviderTypeEditor);
                this.Controls.Add(_typedValueUseTransaction);
			}
		}

        /// <summary>
        /// Reflects designer changes made elsewhere: a new provider updates the selector, and a new
        /// connection-string name updates whether the selector can be used.
        /// </summary>
        private void DesignerOnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
                case nameof(_designer.DataProvider):
                    this._dataSourceProviderTypeEditor.SelectedDataProvider = _designer.DataProvider;
					break;
                case nameof(_designer.ConnectionStringName):
					this._dataSourceProviderTypeEditor.Enabled = !this._designer.ConnectionStringSpecifiesDataProvider;
					break;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (_comboBoxConnectionStringNames != null)
			{
				_comboBoxConnectionStringNames.SelectedValueChanged -= OnConnectionStringNameChanged;
			}
          
			if (_dataSourceProviderTypeEditor != null)
			{
				_dataSourceProviderTypeEditor.DataProviderTypeChanged -= OnDataProviderTypeChanged;
			}

			if (_designer != null)
			{
				_designer.PropertyChanged -= DesignerOnPropertyChanged;
			}

			base.Dispose(disposing);
		}


		private void OnDataProviderTypeChanged(object sender, EventArgs e)
		{
			// After writing the new provider to the designer, the transaction editor re-reads its
			// property value.
			this._designer.DataProvider = this._dataSourceProviderTypeEditor.SelectedDataProvider;
			this._typedValueUseTransaction.UpdateValue();
		}

		private void OnConnectionStringNameChanged(object sender, EventArgs eventArgs)
		{
			// The combo box is a DropDownList, so the selected item is always one of the available
			// names; it is stored as its string form.
			var newConnectionStringName = this._comboBoxConnectionStringNames.SelectedItem.ToString();
			this._designer.ConnectionStringName = newConnectionStringName;
		}

	}
}
