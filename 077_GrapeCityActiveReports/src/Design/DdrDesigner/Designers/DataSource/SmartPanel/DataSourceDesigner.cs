/*
 * Adapts one report data source for the data source smart panel. Each setter changes the
 * underlying model inside a ComponentUpdate scope on the report's DataSources or DataSets
 * property, then raises PropertyChanged for bound controls. The connection type is derived from
 * the model in the constructor, then kept in a field that the DataSourceType setter updates
 * together with the connection properties. For external connections the connection string is a
 * name from IConnectionStringsService that can also fix the data provider, so DataProvider and
 * ConnectionStringName consult each other. Changing the provider turns Transaction off for
 * providers listed as not supporting it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
    internal sealed class DataSourceDesigner : INotifyPropertyChanged
    {
        /// <summary>
        /// Outcome of ValidateDataSourceName: InvalidClri when the name fails the CLR identifier
        /// check, ConflictName when another data source in the report already uses it.
        /// </summary>
        public enum DataSourceNameValidationResult
        {
            Success,
            InvalidClri,
            ConflictName
        }

        private readonly PageReportModel.DataSource _dataSource;

        private readonly IServiceProvider _serviceProvider;

        private readonly IExpressionContext _expressionContext;

        private readonly PageReportModel.Report _report;

        private readonly IConnectionStringsService _connectionStrings;

        private readonly SmartPanelDataProviderManager _providerManager;

        /// <summary>
        /// True when editing a shared data source; it skips the name conflict check in
        /// ValidateDataSourceName.
        /// </summary>
        private readonly bool _isShared;

        /// <summary>
        /// Kept separately from the model; set in the constructor and by the DataSourceType setter.
        /// </summary>
        private DataSourceConnectionType _dataSourceType;

        private readonly PropertyDescriptor _dataSourcesProperty;

        private PropertyDescriptor _dataSetsProperty;

        /// <summary>
        /// Provider kinds for which CanUseTransaction is false and ResetUseTransaction forces
        /// Transaction off.
        /// </summary>
        private static SmartPanelProviderType[] _noTransactionDataProviders = new SmartPanelProviderType[4]
        {
            SmartPanelProviderType.Xml,
            SmartPanelProviderType.Json,
            SmartPanelProviderType.Csv,
            SmartPanelProviderType.Other
        };

        /// <summary>
        /// Exposes the model's Transaction property to the panel, with edits registered as updates
        /// of the report's DataSources property.
        /// </summary>
        public readonly GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.ComponentProperty TransactionProperty;

        public DataSourceConnectionType DataSourceType
        {
            get
            {
                return _dataSourceType;
            }
            set
            {
                if (_dataSourceType == value)
                {
                    return;
                }
                ComponentUpdate componentUpdate = null;
                // The change notification is set up only when the report is sited; otherwise the
                // model is changed directly.
                if (_report.Site != null)
                {
                    componentUpdate = new ComponentUpdate(_report, _dataSourcesProperty);
                }
                _dataSourceType = value;
                // Any type change resets the provider to the default and empties the connection
                // string, so no connection setting from the previous type remains.
                _dataSource.ConnectionProperties.DataProvider = DataSourceManager.GetDefaultDataProvider(_serviceProvider);
                // External and Embedded both clear the shared reference; the remaining case, a
                // shared reference, keeps DataSourceReference and turns Transaction on.
                if (value == DataSourceConnectionType.External)
                {
                    _dataSource.DataSourceReference = null;
                    _dataSource.ConnectionProperties.ConnectString = ExpressionInfo.EmptyString;
                    _dataSource.ConnectionProperties.ConnectStringType = ConnectStringType.External;
                }
                else if (value == DataSourceConnectionType.Embedded)
                {
                    _dataSource.DataSourceReference = null;
                    _dataSource.ConnectionProperties.ConnectString = ExpressionInfo.EmptyString;
                    _dataSource.ConnectionProperties.ConnectStringType = ConnectStringType.Embedded;
                }
                else
                {
                    _dataSource.ConnectionProperties.ConnectString = ExpressionInfo.EmptyString;
                    _dataSource.ConnectionProperties.ConnectStringType = ConnectStringType.Embedded;
                    _dataSource.Transaction = true;
                }
                // The update scope is closed before PropertyChanged is raised, so listeners see
                // the finished change.
                componentUpdate?.Dispose();
                OnPropertyChanged();
            }
        }

        public string DataProvider {
            get {
                // When an external connection string name maps to a provider, that provider takes
                // precedence over the value stored in the model.
                if (_dataSourceType == DataSourceConnectionType.External && ConnectionStringSpecifiesDataProvider)
                {
                    return ConnectionStringDataProvider;
                }
                return _dataSource.ConnectionProperties.DataProvider;
            }
            set {
                if (string.Equals(_dataSource.ConnectionProperties.DataProvider, value))
                {
                    return;
                }
                // For an external connection whose string fixes a provider, any other non-null
                // provider is ignored.
                if (_dataSourceType == DataSourceConnectionType.External && ConnectionStringSpecifiesDataProvider && value != null && value != ConnectionStringDataProvider)
                {
                    return;
                }
                using (new ComponentUpdate(_report, _dataSourcesProperty))
                {
                    _dataSource.ConnectionProperties.DataProvider = value;
                    // Outside External the connection string is cleared on a provider change; an
                    // external connection keeps its connection string name.
                    if (_dataSourceType != DataSourceConnectionType.External)
                    {
                        _dataSource.ConnectionProperties.ConnectString = ExpressionInfo.EmptyString;
                    }
                    // Once set to true it stays true for the life of this designer, since nothing
                    // shown resets it.
                    ProviderTypeIsChanged = true;
                }
                // Runs after the update scope closes and before the notification, so the panel
                // already sees Transaction off for providers that cannot use it.
                ResetUseTransaction();
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("DataProvider"));
            }
        }

        public bool ProviderTypeIsChanged { get; private set; }

        public string Name {
            get {
                return _dataSource.Name;
            }
            set {
                // Data sets that referenced the old name (ordinal, case-sensitive match) are
                // repointed first inside an update of DataSets, and the data source is renamed
                // afterwards; for example, renaming DS1 to Sales changes every query whose
                // DataSourceName is DS1 to Sales.
                if (string.Compare(_dataSource.Name, value) != 0)
                {
                    using (new ComponentUpdate(_report, DataSetsProperty))
                    {
                        foreach (IDataSet dataSet in _report.DataSets)
                        {
                            if (string.Compare(dataSet.Query.DataSourceName, _dataSource.Name) == 0)
                            {
                                dataSet.Query.DataSourceName = value;
                            }
                        }
                    }
                    _dataSource.Name = value;
                }
            }
        }

        public bool CanUseTransaction => !_noTransactionDataProviders.Contains(TypeProvider);

        /// <summary>
        /// Uses the model's stored provider, not the DataProvider property, so an external
        /// connection string's provider does not affect CanUseTransaction.
        /// </summary>
        private SmartPanelProviderType TypeProvider => _providerManager.GetSmartPanelProviderType(_dataSource.ConnectionProperties.DataProvider);

        /// <summary>
        /// Looked up on first use and cached.
        /// </summary>
        private PropertyDescriptor DataSetsProperty => _dataSetsProperty ?? (_dataSetsProperty = TypeDescriptor.GetProperties(typeof(PageReportModel.Report))["DataSets"]);

        public PageReportModel.DataSource Component => _dataSource;

        public string ConnectionStringName {
            get {
                // A plain value is returned as text, a constant expression is evaluated without
                // context, and any other expression is evaluated against the designer's expression
                // context, with a null result giving an empty string.
                if (!_dataSource.ConnectionProperties.ConnectString.IsExpression)
                {
                    return (string)_dataSource.ConnectionProperties.ConnectString;
                }
                if (_dataSource.ConnectionProperties.ConnectString.IsConstant)
                {
                    return _dataSource.ConnectionProperties.ConnectString.EvalConstString();
                }
                return _dataSource.ConnectionProperties.ConnectString.Evaluate(_expressionContext)?.ToString() ?? string.Empty;
            }
            set {
                // Compares against the resolved name from the getter, so setting the same text
                // does nothing.
                if (ConnectionStringName == value)
                {
                    return;
                }
                using (new ComponentUpdate(_report, _dataSourcesProperty))
                {
                    _dataSource.ConnectionProperties.ConnectString = (ExpressionInfo)value;
                }
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ConnectionStringName"));
                // When the chosen name maps to a provider, DataProvider is set through its own
                // setter: choosing a name whose provider is P sets DataProvider to P, which passes
                // the external check because P equals ConnectionStringDataProvider, sets
                // ProviderTypeIsChanged and may turn Transaction off.
                if (!string.IsNullOrWhiteSpace(value) && ConnectionStringSpecifiesDataProvider)
                {
                    DataProvider = _connectionStrings.GetProviderName(value);
                }
            }
        }

        private string ConnectionStringDataProvider => _connectionStrings.GetProviderName(ConnectionStringName);

        /// <summary>
        /// True when the current connection string name maps to a provider in the connection
        /// strings service.
        /// </summary>
        public bool ConnectionStringSpecifiesDataProvider => ConnectionStringDataProvider != null;

        public IReadOnlyCollection<string> AvailableConnectionStrings => _connectionStrings.ConnectionStringsNames;

        /// <summary>
        /// Wraps this designer's own Name, so panel edits go through the Name setter and rename
        /// data set references as well.
        /// </summary>
        public GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.ComponentProperty NameProperty { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([CallerMemberName] string name = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public void Update(Action<PageReportModel.DataSource> updateAction)
        {
            // Lets callers change the model in one ComponentUpdate of the DataSources property.
            using (new ComponentUpdate(_report, _dataSourcesProperty))
            {
                updateAction(_dataSource);
            }
        }

        public DataSourceDesigner(PageReportModel.DataSource dataSource, IServiceProvider serviceProvider, PageReportModel.Report report, IConnectionStringsService connectionStrings, bool isShared)
        {
            _dataSource = dataSource;
            _serviceProvider = serviceProvider;
            _report = report;
            _connectionStrings = connectionStrings;
            _isShared = isShared;
            _expressionContext = _serviceProvider.GetService<IExpressionContext>();
            // External is tested first, so an external connection string type wins over a set
            // DataSourceReference; a non-empty reference means SharedReference, and anything else
            // is Embedded.
            if (_dataSource.ConnectionProperties.ConnectStringType == ConnectStringType.External)
            {
                _dataSourceType = DataSourceConnectionType.External;
            }
            else if (!string.IsNullOrEmpty(_dataSource.DataSourceReference))
            {
                _dataSourceType = DataSourceConnectionType.SharedReference;
            }
            else
            {
                _dataSourceType = DataSourceConnectionType.Embedded;
            }
            _providerManager = SmartPanelDataProviderManager.Create(serviceProvider);
            _dataSourcesProperty = TypeDescriptor.GetProperties(typeof(PageReportModel.Report))["DataSources"];
            TransactionProperty = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.ComponentProperty.Create(_dataSource, "Transaction");
            TransactionProperty.AddComponentUpdateNotification(report, _dataSourcesProperty);
            NameProperty = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.ComponentProperty.Create(this, "Name");
            NameProperty.AddComponentUpdateNotification(report, _dataSourcesProperty);
        }

        public DataSourceNameValidationResult ValidateDataSourceName(string name)
        {
            // Identifier validity is checked before conflicts; for a non-shared source the name is
            // compared, ignoring case in the current culture, with every other data source in the
            // report, so "sales" conflicts with an existing "Sales" while the source's own current
            // name does not.
            if (!DesignerHelpers.IsValidCLRIdentifier(name))
            {
                return DataSourceNameValidationResult.InvalidClri;
            }
            if (!_isShared && _report.DataSources.Any((PageReportModel.DataSource ds) => ds != _dataSource && string.Compare(ds.Name, name, ignoreCase: true, CultureInfo.CurrentCulture) == 0))
            {
                return DataSourceNameValidationResult.ConflictName;
            }
            return DataSourceNameValidationResult.Success;
        }

        private void ResetUseTransaction()
        {
            // Only ever clears Transaction; it never turns it back on for providers that allow it.
            if (!CanUseTransaction)
            {
                _dataSource.Transaction = false;
            }
        }
    }
}
