/*
 * Smart-panel section that picks a named connection string, the data provider and the
 * use-transaction option for a DataSourceDesigner. UI changes are written to the designer, and the
 * designer's PropertyChanged feeds back into the provider editor. The provider editor is enabled
 * only when the chosen connection string does not already specify a provider.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
  internal class DataSourceConnectionStringPropertiesEditor : DesignerActionContainer
  {
    /// <summary>
    /// Shared with the other controls; its PropertyChanged subscription is removed in Dispose.
    /// </summary>
    private readonly DataSourceDesigner _designer;
    private readonly ComboBoxEx _comboBoxConnectionStringNames;
    private readonly DataSourceProviderTypeEditor _dataSourceProviderTypeEditor;
    private readonly LabelEx _labelConnectionStringName;
    private readonly TypedValueEditor _typedValueUseTransaction;

    public DataSourceConnectionStringPropertiesEditor(IServiceProvider serviceProvider, DataSourceDesigner designer) : base(serviceProvider)
    {
      _designer = designer;
      _designer.PropertyChanged += DesignerOnPropertyChanged;

      _labelConnectionStringName = new LabelEx(ServiceProvider);
      _labelConnectionStringName.Text = DataSourceSmartPanel.LabelConnectionStringName;

      var connectionStrings = _designer.AvailableConnectionStrings;
      _comboBoxConnectionStringNames = new ComboBoxEx(ServiceProvider);
      _comboBoxConnectionStringNames.DropDownStyle = ComboBoxStyle.DropDownList;
      _comboBoxConnectionStringNames.Items.AddRange(connectionStrings.Cast<object>().ToArray());
      // SelectedItem is set first; SelectedIndex is set only for indexes above 0, so index 0 and
      // names missing from the list (-1) rely on the SelectedItem assignment.
      _comboBoxConnectionStringNames.SelectedItem = _designer.ConnectionStringName;
      var selectedIndex = connectionStrings.IndexOf(_designer.ConnectionStringName);
      if (selectedIndex > 0)
      {
        _comboBoxConnectionStringNames.SelectedIndex = selectedIndex;
      }
      // Subscribed after the initial selection, so setting it up does not write back to the
      // designer.
      _comboBoxConnectionStringNames.SelectedValueChanged += OnConnectionStringNameChanged;

      _dataSourceProviderTypeEditor = new DataSourceProviderTypeEditor(ServiceProvider, _designer.Component);
      _dataSourceProviderTypeEditor.Enabled = !_designer.ConnectionStringSpecifiesDataProvider;
      _dataSourceProviderTypeEditor.DataProviderTypeChanged += OnDataProviderTypeChanged;

      _typedValueUseTransaction = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, DataSourceSmartPanel.UseTransaction, _designer.TransactionProperty);

      // Layout is suspended while the existing controls are cleared and the four controls added.
      using (new SuspendLayoutTransaction(this))
      {
        Controls.Clear();
        Controls.Add(_labelConnectionStringName);
        Controls.Add(_comboBoxConnectionStringNames);
        Controls.Add(_dataSourceProviderTypeEditor);
        Controls.Add(_typedValueUseTransaction);
      }
    }
    private void DesignerOnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      switch (e.PropertyName)
      {
        // nameof yields the plain property name, which is compared with the designer's
        // PropertyName.
        case nameof(_designer.ConnectionStringName):
          _dataSourceProviderTypeEditor.Enabled = !_designer.ConnectionStringSpecifiesDataProvider;
          break;
        case nameof(_designer.DataProvider):
          _dataSourceProviderTypeEditor.SelectedDataProvider = _designer.DataProvider;
          break;
      }
    }

    protected override void Dispose(bool disposing)
    {
      // Handlers are detached whatever the disposing flag is.
      if (_comboBoxConnectionStringNames != null)
        _comboBoxConnectionStringNames.SelectedValueChanged -= OnConnectionStringNameChanged;
      if (_dataSourceProviderTypeEditor != null)
        _dataSourceProviderTypeEditor.DataProviderTypeChanged -= OnDataProviderTypeChanged;
      if (_designer != null)
        _designer.PropertyChanged -= DesignerOnPropertyChanged;

      base.Dispose(disposing);
    }

    private void OnDataProviderTypeChanged(object sender, EventArgs e)
    {
      _designer.DataProvider = _dataSourceProviderTypeEditor.SelectedDataProvider;
      // The transaction editor is refreshed after the new provider is written to the designer.
      _typedValueUseTransaction.UpdateValue();
    }

    private void OnConnectionStringNameChanged(object sender, EventArgs e)
    {
      // The list is DropDownList, so the selected item is one of the designer's available names.
      string connectionString = _comboBoxConnectionStringNames.SelectedItem.ToString();
      _designer.ConnectionStringName = connectionString;
    }
  }
}
