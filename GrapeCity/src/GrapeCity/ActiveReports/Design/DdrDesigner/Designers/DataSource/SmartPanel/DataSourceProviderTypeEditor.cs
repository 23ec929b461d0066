/*
 * Shows a labelled drop-down list of data providers for a report data source and raises
 * DataProviderTypeChanged whenever the selection changes. During construction it fetches the
 * available providers. It lists each one as an item that pairs the human-readable name with the
 * invariant name, skipping the first provider that matches the testing provider.
 * SelectedDataProvider and GetProviderType read the selected item's invariant name. The
 * SelectedDataProvider setter selects by invariant name and falls back to the first item. Text
 * reads and writes the combo's text directly.
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.ReportsCore.Data.DataProviders;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
    internal sealed class DataSourceProviderTypeEditor : DesignerActionContainer
    {
        private ComboBoxEx _comboProviderTypes;
        private readonly PageReportModel.DataSource _dataSource;
        private LabelEx _labelProviderType;
        private AssociatedControlGroup _typeControlGroup;
        private DataProviderInfo[] _dataProviders;
        /// <summary>
        /// Name used to look up the testing provider, whose assembly-qualified name marks the entry
        /// that is left out of the list.
        /// </summary>
        private const string TestingDataProviderName = "TESTING";

        public DataSourceProviderTypeEditor(IServiceProvider serviceProvider, PageReportModel.DataSource dataSource) : base(serviceProvider, false)
        {
            _dataSource = dataSource ?? throw new ArgumentNullException(nameof(dataSource));
            InitializeComponents();
        }

        private void InitializeComponents()
        {
            _comboProviderTypes = new ComboBoxEx(ServiceProvider, null);
            _labelProviderType = new LabelEx(ServiceProvider, null);

            Control stack;
            using (new SuspendLayoutTransaction(this, true))
            {
                _labelProviderType.Text = DataSourceSmartPanel.Type;
                PopulateProviderList();
                _comboProviderTypes.Text = _dataSource.ConnectionProperties.DataProvider;
                _comboProviderTypes.DropDownStyle = ComboBoxStyle.DropDownList;
                // The handler is attached only after the list is filled and the initial text is
                // set, so that setup raises no DataProviderTypeChanged.
                _comboProviderTypes.SelectedIndexChanged += OnSelectedIndexChanged;
                _typeControlGroup = new AssociatedControlGroup(_labelProviderType, _comboProviderTypes, ServiceProvider)
                {
                    Margin = Padding.Empty
                };
                stack = Stack(_typeControlGroup);
                Controls.Add(stack);
            }
            // Read after the layout transaction ends, so the container's height matches the single
            // stacked label and combo row.
            Height = stack.Height;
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

        public string SelectedDataProvider
        {
            get
            {
                // Returns an empty string when no provider array was obtained.
                if (_dataProviders != null)
                {
                    // With nothing selected, the first item is forced. This selection raises
                    // SelectedIndexChanged and therefore DataProviderTypeChanged from inside a
                    // getter.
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
                // The match is an exact, case-sensitive comparison with the invariant name, unlike
                // the case-insensitive match in PopulateProviderList. For example, "sql" does not
                // match an Id of "SQL", so the first item is selected instead.
                var type = _comboProviderTypes.Items.Cast<ProviderComboItemInfo>().FirstOrDefault(a => a.Id == value);
                _comboProviderTypes.SelectedItem = type;
                if (type == null)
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
            var dataProviderManager = SmartPanelDataProviderManager.Create(ServiceProvider);
            _dataProviders = dataProviderManager.AvailableDataProviders;
            // The flag makes only the first testing match get skipped. Any later provider that
            // matches is listed like any other.
            bool testingProvider = false;
            foreach (var item in _dataProviders)
            {
                if (!testingProvider && IsTestingProvider(item))
                {
                    testingProvider = true;
                }
                else
                {
                    _comboProviderTypes.Items.Add(new ProviderComboItemInfo(item.HumanReadableName, item.InvariantName));
                    // Case-insensitive match against the data source's stored provider. If several
                    // items match, the last one sets the combo text.
                    if (string.Compare(_dataSource.ConnectionProperties.DataProvider, item.InvariantName, true) == 0)
                    {
                        _comboProviderTypes.Text = item.HumanReadableName;
                    }
                }
            }

            // Sizes the drop-down to show every item without scrolling. For example, 5 items with
            // an ItemHeight of 15 give 5 * 15 + 2 = 77 pixels.
            _comboProviderTypes.DropDownHeight = _comboProviderTypes.Items.Count * _comboProviderTypes.ItemHeight + 2;
        }

        /// <summary>
        /// Looks up the testing entry by name on every call. It returns false when that entry has
        /// an empty InvariantName. Otherwise it compares assembly-qualified names
        /// case-insensitively.
        /// </summary>
        private bool IsTestingProvider(DataProviderInfo providerInfo)
        {
            var testingInfo = DataProviderFactories.Get(_dataProviders, TestingDataProviderName);
            if (string.IsNullOrEmpty(testingInfo.InvariantName))
            {
                return false;
            }

            if (String.Compare(providerInfo.AssemblyQualifiedName, testingInfo.AssemblyQualifiedName, true) == 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Uses a new provider manager to map the selected invariant name to a smart-panel provider
        /// type. Unlike SelectedDataProvider, it does not fall back when nothing is selected; it
        /// assumes an item is already selected.
        /// </summary>
        public SmartPanelProviderType GetProviderType()
        {
            var dataProviderManager = SmartPanelDataProviderManager.Create(ServiceProvider);
            var selectedProvider = ((ProviderComboItemInfo)_comboProviderTypes.SelectedItem).Id;
            return dataProviderManager.GetSmartPanelProviderType(selectedProvider);
        }

        /// <summary>
        /// Combo item: ToString supplies the displayed human-readable name, while Id carries the
        /// invariant name that callers read back.
        /// </summary>
        private sealed class ProviderComboItemInfo
        {
            private readonly string _providerName;

            public ProviderComboItemInfo(string providerName, string providerId)
            {
                _providerName = providerName;
                Id = providerId;
            }

            public string Id { get; private set; }

            public override string ToString()
            {
                return _providerName;
            }
        }

        public override string Text
        {
            get => _comboProviderTypes.Text;
            set
            {
                _comboProviderTypes.Text = value;
            }
        }
    }
}
