/*
 * Smart-panel container that edits a data source's connection string name, data provider and
 * use-transaction setting through its DataSourceDesigner. Choosing a name in the combo box writes
 * DataSourceDesigner.ConnectionStringName. The designer's PropertyChanged then reselects the
 * provider or, when the chosen connection string already names a provider, disables the provider
 * editor. Choosing a provider writes DataSourceDesigner.DataProvider and refreshes the transaction
 * editor.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
    internal partial class DataSourceConnectionStringPropertiesEditor : DesignerActionContainer
    {
        public DataSourceConnectionStringPropertiesEditor(IServiceProvider serviceProvider, DataSourceDesigner designer)
            : base(serviceProvider)
        {
            _designer = designer;
            // Dispose detaches this handler; otherwise the designer's event would keep a reference
            // to this container.
            _designer.PropertyChanged += DesignerOnPropertyChanged;

            _labelConnectionStringName = new LabelEx(ServiceProvider, null)
            {
                Text = DataSourceSmartPanel.LabelConnectionStringName
            };
            _comboBoxConnectionStringNames = new ComboBoxEx(ServiceProvider, null)
            {
                DropDownStyle = ComboBoxStyle.DropDownList
            };
            IReadOnlyCollection<string> availableConnectionStrings = _designer.AvailableConnectionStrings;
            // A DropDownList combo only accepts the listed names, so the item read in
            // OnConnectionStringNameChanged is always one of them.
            _comboBoxConnectionStringNames.Items.AddRange(availableConnectionStrings.Cast<object>().ToArray());
            _comboBoxConnectionStringNames.SelectedItem = _designer.ConnectionStringName;
            int connectionNameIndex = CollectionExtensions2.IndexOf(availableConnectionStrings, _designer.ConnectionStringName);
            if (connectionNameIndex > 0)
            {
                _comboBoxConnectionStringNames.SelectedIndex = connectionNameIndex;
            }
            // The handler is attached after the initial selection, so setting up the combo does
            // not write back into the designer.
            _comboBoxConnectionStringNames.SelectedValueChanged += OnConnectionStringNameChanged;
            _dataSourceProviderTypeEditor = new DataSourceProviderTypeEditor(ServiceProvider, _designer.Component)
            {
                Enabled = !_designer.ConnectionStringSpecifiesDataProvider
            };
            _dataSourceProviderTypeEditor.DataProviderTypeChanged += OnDataProviderTypeChanged;
            _typedValueUseTransaction = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, DataSourceSmartPanel.UseTransaction, _designer.TransactionProperty);

            // Layout is suspended while the four controls are added, so the container lays them
            // out once.
            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                Controls.Add(_labelConnectionStringName);
                Controls.Add(_comboBoxConnectionStringNames);
                Controls.Add(_dataSourceProviderTypeEditor);
                Controls.Add(_typedValueUseTransaction);
            }
        }

        private void DesignerOnPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(DataSourceDesigner.DataProvider):
                    _dataSourceProviderTypeEditor.SelectedDataProvider = _designer.DataProvider;
                    break;
                case nameof(DataSourceDesigner.ConnectionStringName):
                    // Changing the connection string name can change whether it specifies a
                    // provider, so the editor's enabled state is recomputed.
                    _dataSourceProviderTypeEditor.Enabled = !_designer.ConnectionStringSpecifiesDataProvider;
                    break;
            }
        }

        /// <summary>
        /// Control events and the designer's PropertyChanged handler are detached here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_designer != null)
            {
                _designer.PropertyChanged -= DesignerOnPropertyChanged;
            }
            if (_comboBoxConnectionStringNames != null)
            {
                _comboBoxConnectionStringNames.SelectedValueChanged -= OnConnectionStringNameChanged;
            }
            if (_dataSourceProviderTypeEditor != null)
            {
                _dataSourceProviderTypeEditor.DataProviderTypeChanged -= OnDataProviderTypeChanged;
            }
            base.Dispose(disposing);
        }

        private void OnDataProviderTypeChanged(object? sender, EventArgs e)
        {
            _designer.DataProvider = _dataSourceProviderTypeEditor.SelectedDataProvider;
            // The transaction editor rereads its value, since changing the provider can change it.
            _typedValueUseTransaction.UpdateValue();
        }

        private void OnConnectionStringNameChanged(object? sender, EventArgs e)
        {
            string connectionStringName = _comboBoxConnectionStringNames.SelectedItem.ToString()!;
            _designer.ConnectionStringName = connectionStringName;
        }
    }
}
