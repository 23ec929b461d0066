/*
 * Shows a labelled drop-down of data provider types for a page-report data source and raises
 * DataProviderTypeChanged when the user picks another one. At construction the combo is filled
 * from the provider manager's available providers, and the data source's current provider is
 * preselected by its readable name. The first entry that resolves to the testing provider is left
 * out of the list. Each combo item pairs a display name with the provider's invariant name as its
 * Id; SelectedDataProvider and GetProviderType read that Id, while Text works on the display name.
 * The selection handler is detached again on dispose.
 */
using System;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.Services;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.ReportsCore.Data.DataProviders;
using System.Linq;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
    /// <summary>
    /// Built once in the constructor; the combo and the label are grouped and stacked as this
    /// container's only child.
    /// </summary>
    internal sealed class DataSourceProviderTypeEditor : DesignerActionContainer
    {
        private ComboBoxEx _comboProviderTypes;
        private readonly GrapeCity.ActiveReports.PageReportModel.DataSource _dataSource;
        private LabelEx _labelProviderType;
        private AssociatedControlGroup _typeControlGroup;
        /// <summary>
        /// Full provider list from the manager, including the skipped testing provider; it stays
        /// null until PopulateProviderList runs, and SelectedDataProvider checks for that.
        /// </summary>
        private DataProviderInfo[] _dataProviders;

        /// <summary>
        /// Name passed to DataProviderFactories.Get to find which provider in the list is the
        /// testing one.
        /// </summary>
        private const string TestingDataProviderName = "TESTING";

        public DataSourceProviderTypeEditor(IServiceProvider serviceProvider, GrapeCity.ActiveReports.PageReportModel.DataSource dataSource) :
            base(serviceProvider, false)
        {
            // The null check has to come before InitializeComponents, because population reads the
            // data source's ConnectionProperties.
            _dataSource = dataSource ?? throw new ArgumentNullException(nameof(dataSource));
            InitializeComponents();
        }

        private void InitializeComponents()
        {
            _comboProviderTypes = new ComboBoxEx(ServiceProvider);
            _labelProviderType = new LabelEx(ServiceProvider);

            System.Windows.Forms.Control result;
            // Layout is suspended while the children are created and stacked, so the Height taken
            // afterwards reflects the finished stack.
            using (new SuspendLayoutTransaction(this, true))
            {
                _labelProviderType.Text = DataSourceSmartPanel.Type;

                // Items must exist before the current provider can be shown as the combo's text.
                PopulateProviderList();
                _comboProviderTypes.Text = _dataSource.ConnectionProperties.DataProvider;

                _comboProviderTypes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
                // The handler is attached only after the initial text is set, so the preselection
                // does not raise DataProviderTypeChanged.
                _comboProviderTypes.SelectedIndexChanged += OnSelectedIndexChanged;

                _typeControlGroup = new AssociatedControlGroup(_labelProviderType, _comboProviderTypes, ServiceProvider)
                { 
                    Margin = System.Windows.Forms.Padding.Empty
                };
                result = Stack(_typeControlGroup);
                Controls.Add(result);
            }
            // The container is exactly as tall as the stacked label and combo group.
            Height = result.Height;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_comboProviderTypes != null)
                {
                    _comboProviderTypes.SelectedIndexChanged -= OnSelectedIndexChanged;
                }
            }
            base.Dispose(disposing);

        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string SelectedDataProvider
        {
            get
            {
                // Once the list is loaded, an empty selection is replaced by the first item.
                // Because that changes the index, reading this property can itself raise
                // DataProviderTypeChanged.
                if (_dataProviders != null)
                {
                    if (_comboProviderTypes.SelectedItem == null)
                    {
                        _comboProviderTypes.SelectedIndex = 0;
                    }

                    return ((ProviderComboItemInfo)_comboProviderTypes.SelectedItem).Id;
                }
                return string.Empty;
            }
            set
            {
                // Ids are matched with ==, which is case-sensitive, unlike the case-insensitive
                // match in PopulateProviderList. An unknown or null value falls back to the first
                // item.
                var selectedItem = _comboProviderTypes.Items.Cast<ProviderComboItemInfo>().FirstOrDefault(name => name.Id == value);
                _comboProviderTypes.SelectedItem = selectedItem;
                if (selectedItem == null)
                {
                    _comboProviderTypes.SelectedIndex = 0;
                }
            }
        }
        
        private void OnSelectedIndexChanged(object sender, EventArgs e)
        {
            OnDataProviderTypeChanged();
        }

        public event EventHandler DataProviderTypeChanged;

        private void OnDataProviderTypeChanged()
        {
            DataProviderTypeChanged?.Invoke(this, EventArgs.Empty);
        }

        private void PopulateProviderList()
        {
            var manager = SmartPanelDataProviderManager.Create(ServiceProvider);
            _dataProviders = manager.AvailableDataProviders;
            var testingProviderIsShown = false;

            // Only the first provider that matches the testing provider is skipped; any later
            // match is added like the others. IsTestingProvider is evaluated again for each item
            // until that first skip.
            foreach (var dataProvider in _dataProviders)
            {
                if (!testingProviderIsShown && IsTestingProvider(dataProvider))
                {
                    testingProviderIsShown = true;
                    continue;
                }

                _comboProviderTypes.Items.Add(new ProviderComboItemInfo(dataProvider.HumanReadableName, dataProvider.InvariantName));
                // Comparison ignores case, so a stored provider "sql" still preselects the item
                // whose invariant name is "SQL", shown by its readable name.
                if (string.Compare(_dataSource.ConnectionProperties.DataProvider, dataProvider.InvariantName, true) == 0)
                {
                    _comboProviderTypes.Text = dataProvider.HumanReadableName;
                }
            }

            // The drop-down is made tall enough to show every item without scrolling, plus two
            // pixels; for example, 5 items of height 15 give 77.
            _comboProviderTypes.DropDownHeight = (_comboProviderTypes.Items.Count * _comboProviderTypes.ItemHeight) + 2;
        }

        private bool IsTestingProvider(DataProviderInfo dataProvider)
        {
            // The testing provider is resolved from the same list on every call. If the resolver
            // yields an entry with an empty invariant name, nothing is treated as the testing
            // provider. Otherwise a match is decided by assembly-qualified name, ignoring case.
            var testingProviderFromResolver = DataProviderFactories.Get(_dataProviders, TestingDataProviderName);
            
            if (string.IsNullOrEmpty(testingProviderFromResolver.InvariantName))
            {
                return false;
            }

            if (string.Compare(dataProvider.AssemblyQualifiedName, testingProviderFromResolver.AssemblyQualifiedName, true) == 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Unlike SelectedDataProvider, this reads the selected item's Id directly without
        /// defaulting the selection, and maps it to a smart-panel type through a newly created
        /// manager.
        /// </summary>
        public SmartPanelProviderType GetProviderType()
        {
            var manager = SmartPanelDataProviderManager.Create(ServiceProvider);
            var providerInvariantName = ((ProviderComboItemInfo)_comboProviderTypes.SelectedItem).Id;

            return manager.GetSmartPanelProviderType(providerInvariantName);
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override string Text
        {
            get
            {
                return _comboProviderTypes.Text;
            }
            set
            {
                _comboProviderTypes.Text = value;
            }
        }

        /// <summary>
        /// Combo item whose ToString supplies the text the ComboBox displays, while Id carries the
        /// invariant provider name.
        /// </summary>
        private sealed class ProviderComboItemInfo
        {
            private readonly string _providerName;

            public ProviderComboItemInfo(string providerName, string id)
            {
                _providerName = providerName;
                Id = id;
            }

            public string Id { get; private set; }

            public override string ToString()
            {
                return _providerName;
            }
        }
    }
}
