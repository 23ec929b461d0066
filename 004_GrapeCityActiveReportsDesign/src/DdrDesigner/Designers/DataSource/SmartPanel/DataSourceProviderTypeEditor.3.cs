/*
 * Shows the data providers that a smart panel reports as available in a combo box, preselects the
 * one named in the data source's connection properties, and reads or changes that choice by
 * provider id. The list is filled once by PopulateProviderList, and the getter, the setter,
 * GetProviderType and Text all work on that combo box. Every change of the selected index is
 * passed on as DataProviderTypeChanged. GetProviderType asks a new provider manager to map the
 * selected id to a smart panel provider type.
 */
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.ReportsCore.Data.DataProviders;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
  internal sealed partial class DataSourceProviderTypeEditor : DesignerActionContainer
  {
    public DataSourceProviderTypeEditor(IServiceProvider serviceProvider, GrapeCity.ActiveReports.PageReportModel.DataSource dataSource)
      : base(serviceProvider, false)
    {
      // The data source must be known before the components are built, because filling the list
      // compares each provider with its connection properties.
      this._dataSource = dataSource != null ? dataSource : throw new ArgumentNullException(nameof (dataSource));
      this.InitializeComponents();
    }

    protected override void Dispose(bool disposing)
    {
      // Unhooks the handler only on an explicit dispose. The null check covers a dispose that
      // happens before the combo box exists.
      if (disposing && this._comboProviderTypes != null)
        this._comboProviderTypes.SelectedIndexChanged -= new EventHandler(this.OnSelectedIndexChanged);
      base.Dispose(disposing);
    }

    public string SelectedDataProvider
    {
      get
      {
        // The getter returns an empty string until the provider list has been fetched. After that
        // it never returns an id for "no selection".
        if (this._dataProviders != null)
        {
          // With no item selected, reading this property selects the first item as a side effect,
          // and that selection raises DataProviderTypeChanged.
          if (this._comboProviderTypes.SelectedItem == null)
            this._comboProviderTypes.SelectedIndex = 0;
          return ((DataSourceProviderTypeEditor.ProviderComboItemInfo) this._comboProviderTypes.SelectedItem).Id;
        }
        return string.Empty;
      }
      set
      {
        // Ids are compared exactly, with case, here, while PopulateProviderList preselects without
        // regard to case.
        DataSourceProviderTypeEditor.ProviderComboItemInfo comboItemInfo = this._comboProviderTypes.Items.Cast<DataSourceProviderTypeEditor.ProviderComboItemInfo>().FirstOrDefault<DataSourceProviderTypeEditor.ProviderComboItemInfo>((Func<DataSourceProviderTypeEditor.ProviderComboItemInfo, bool>) (item => item.Id == value));
        this._comboProviderTypes.SelectedItem = (object) comboItemInfo;
        // An id that is not in the list falls back to the first item, so setting "Unknown" selects
        // index 0 instead of clearing the selection.
        if (comboItemInfo != null)
          return;
        this._comboProviderTypes.SelectedIndex = 0;
      }
    }

    private void OnSelectedIndexChanged(object sender, EventArgs e) => this.OnDataProviderTypeChanged();

    public event EventHandler DataProviderTypeChanged;

    private void OnDataProviderTypeChanged()
    {
      if (this.DataProviderTypeChanged == null)
        return;
      this.DataProviderTypeChanged((object) this, EventArgs.Empty);
    }

    private void PopulateProviderList()
    {
      SmartPanelDataProviderManager panelDataProviderManager = SmartPanelDataProviderManager.Create(this.ServiceProvider);
      this._dataProviders = panelDataProviderManager.AvailableDataProviders;
      // Only the first provider that matches the testing provider is left out. Any later provider
      // that matches is added as usual.
      bool testingProviderSkipped = false;
      foreach (DataProviderInfo availableDataProvider in this._dataProviders)
      {
        if (!testingProviderSkipped && this.IsTestingProvider(availableDataProvider))
        {
          testingProviderSkipped = true;
        }
        else
        {
          this._comboProviderTypes.Items.Add((object) new DataSourceProviderTypeEditor.ProviderComboItemInfo(availableDataProvider.HumanReadableName, availableDataProvider.InvariantName));
          // The match ignores case, so a stored "system.data.sqlclient" still selects that entry.
          // If several entries match, the last one's name ends up as the combo text.
          if (string.Compare(this._dataSource.ConnectionProperties.DataProvider, availableDataProvider.InvariantName, true) == 0)
            this._comboProviderTypes.Text = availableDataProvider.HumanReadableName;
        }
      }
      // The list opens tall enough to show every item without scrolling. For example, 5 items of
      // height 15 give 5 * 15 + 2 = 77 pixels.
      this._comboProviderTypes.DropDownHeight = this._comboProviderTypes.Items.Count * this._comboProviderTypes.ItemHeight + 2;
    }

    private bool IsTestingProvider(DataProviderInfo dpi)
    {
      // The testing provider is looked up again from the full list on each call. An empty
      // invariant name means there is none, so no provider counts as the testing one.
      DataProviderInfo testingProvider = DataProviderFactories.Get((IEnumerable<DataProviderInfo>) this._dataProviders, DataSourceProviderTypeEditor.TestingDataProviderName);
      return !string.IsNullOrEmpty(testingProvider.InvariantName) && string.Compare(dpi.AssemblyQualifiedName, testingProvider.AssemblyQualifiedName, true) == 0;
    }

    public SmartPanelProviderType GetProviderType()
    {
      SmartPanelDataProviderManager panelDataProviderManager = SmartPanelDataProviderManager.Create(this.ServiceProvider);
      // Casts the selected item directly, so this method relies on an item being selected, as the
      // SelectedDataProvider getter ensures.
      return panelDataProviderManager.GetSmartPanelProviderType(((DataSourceProviderTypeEditor.ProviderComboItemInfo) this._comboProviderTypes.SelectedItem).Id);
    }

    public override string Text
    {
      // Text passes straight through to the combo box, so setting it selects by display name, not
      // by id.
      get => this._comboProviderTypes.Text;
      set => this._comboProviderTypes.Text = value;
    }

    private sealed partial class ProviderComboItemInfo
    {
      public ProviderComboItemInfo(string providerName, string id)
      {
        this._providerName = providerName;
        this.Id = id;
      }

      public override string ToString() => this._providerName;
    }
  }
}
