/*
 * Wraps one report DataSource for the smart panel, exposing its connection type, provider, name
 * and connection string as properties that write through to the model. Most writes happen inside a
 * ComponentUpdate scope on the report's DataSources or DataSets property, so change notification
 * reaches the report. The connection type is inferred once in the constructor. When the type is
 * External and the selected connection string has a provider registered in
 * IConnectionStringsService, that provider overrides the stored one and blocks conflicting
 * changes. Changing the provider clears a non-external connection string and switches Transaction
 * off for providers listed in _noTransactionDataProviders.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Win.Controls.DataSource.SmartPanel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
    internal sealed class DataSourceDesigner : INotifyPropertyChanged
    {
        private readonly GrapeCity.ActiveReports.PageReportModel.DataSource _dataSource;
        private readonly IServiceProvider _serviceProvider;
        private readonly IExpressionContext _expressionContext;
        private readonly Report _report;

        private readonly IConnectionStringsService _connectionStrings;

        private readonly SmartPanelDataProviderManager _providerManager;
        private readonly bool _isShared;
        private DataSourceConnectionType _dataSourceType;

        public enum DataSourceNameValidationResult
        {
            Success, 
            InvalidClri, 
            ConflictName
        }

        /// <summary>
        /// Provider types that cannot use transactions; ResetUseTransaction sets Transaction to
        /// false when one of these is selected.
        /// </summary>
        private static SmartPanelProviderType[] _noTransactionDataProviders =
            new[]
            {
                SmartPanelProviderType.Xml,
                SmartPanelProviderType.Json,
                SmartPanelProviderType.Csv,
                SmartPanelProviderType.Other,
            };

        private readonly PropertyDescriptor _dataSourcesProperty;
        private PropertyDescriptor _dataSetsProperty;

        public readonly ComponentProperty TransactionProperty;

        public DataSourceDesigner(
            GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, 
            IServiceProvider serviceProvider, 
            Report report, 
            IConnectionStringsService connectionStrings,
            bool isShared)
        {
            _dataSource = dataSource;
            _serviceProvider = serviceProvider;
            _report = report;
            _connectionStrings = connectionStrings;
            _isShared = isShared;

            _expressionContext = _serviceProvider.GetService<IExpressionContext>();

                 // External is checked first, so an external connect string wins even when a
                 // DataSourceReference is also set.
                 if (_dataSource.ConnectionProperties.ConnectStringType == ConnectStringType.External)
                _dataSourceType = DataSourceConnectionType.External;
            else if (!string.IsNullOrEmpty(_dataSource.DataSourceReference))
                _dataSourceType = DataSourceConnectionType.SharedReference;
            else
                _dataSourceType = DataSourceConnectionType.Embedded;
            _providerManager =
                SmartPanelDataProviderManager.Create(serviceProvider);

            _dataSourcesProperty = TypeDescriptor.GetProperties(
                typeof(Report))["DataSources"];
            TransactionProperty = ComponentProperty.Create(
                (object)_dataSource, "Transaction");
            TransactionProperty.AddComponentUpdateNotification(
                report, _dataSourcesProperty);

            // Targets this designer's Name property rather than the model's, so edits through
            // NameProperty run the dataset rename in the Name setter.
            NameProperty = ComponentProperty.Create(this, "Name");
            NameProperty.AddComponentUpdateNotification(
                report, _dataSourcesProperty);
        }

        public DataSourceConnectionType DataSourceType
        {
            get
            {
                return _dataSourceType;
            }
            set
            {
                if (_dataSourceType == value)
                    return;

                ComponentUpdate componentUpdate = null;
                // Without a site no update scope is opened, and the model is changed without
                // report notification.
                if (_report.Site != null)
                {
                    componentUpdate = new ComponentUpdate(
                        _report, _dataSourcesProperty);
                }

                _dataSourceType = value;
                // Every change of connection type resets the provider to the default one.
                _dataSource.ConnectionProperties.DataProvider = 
                    _serviceProvider.GetDefaultDataProvider();
                if (value == DataSourceConnectionType.External)
                {
                    _dataSource.DataSourceReference = null;
                    _dataSource.ConnectionProperties.ConnectString = 
                        ExpressionInfo.EmptyString;
                    _dataSource.ConnectionProperties.ConnectStringType = 
                        ConnectStringType.External;
                }
                else if (value == DataSourceConnectionType.Embedded)
                {
                    _dataSource.DataSourceReference = null;
                    _dataSource.ConnectionProperties.ConnectString =
                        ExpressionInfo.EmptyString;
                    _dataSource.ConnectionProperties.ConnectStringType = 
                        ConnectStringType.Embedded;
                }
                else
                {
                    // Shared reference branch: DataSourceReference is left as it is, the connect
                    // string is emptied and Transaction is switched on.
                    _dataSource.ConnectionProperties.ConnectString =
                        ExpressionInfo.EmptyString;
                    _dataSource.ConnectionProperties.ConnectStringType = 
                        ConnectStringType.Embedded;
                    _dataSource.Transaction = true;
                }

                componentUpdate?.Dispose();
                OnPropertyChanged(nameof(DataSourceType));
            }
        }

        public string DataProvider
        {
            get
            {
                // An external connection string with its own registered provider takes priority
                // over the provider stored in the model.
                if (_dataSourceType == DataSourceConnectionType.External && ConnectionStringSpecifiesDataProvider)
                {
                    return ConnectionStringDataProvider;
                }
                return _dataSource.ConnectionProperties.DataProvider;
            }
            set
            {
                // Equality is tested against the stored provider, not against the value the getter
                // would return.
                if (string.Equals(_dataSource.ConnectionProperties.DataProvider, value))
                {
                    return;
                }
                // In External mode with a provider fixed by the connection string, any non-null
                // value other than that provider is ignored; null still passes.
                if (_dataSourceType == DataSourceConnectionType.External &&
                    ConnectionStringSpecifiesDataProvider &&
                    value != null && value != ConnectionStringDataProvider)
                    return;

                using (new ComponentUpdate(_report, _dataSourcesProperty))
                {
                    _dataSource.ConnectionProperties.DataProvider = value;
                    // An external connect string names a connection, so it is kept; for every
                    // other type the old string is emptied because it belongs to the previous
                    // provider.
                    if (_dataSourceType != DataSourceConnectionType.External)
                    {
                        _dataSource.ConnectionProperties.ConnectString = ExpressionInfo.EmptyString;
                    }
                    // Once set, this flag stays true for the designer's lifetime; nothing shown
                    // here sets it back to false.
                    ProviderTypeIsChanged = true;
                }

                // Runs after the update scope, reading the new provider through TypeProvider.
                ResetUseTransaction();
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DataProvider)));
            }
        }

        public bool ProviderTypeIsChanged { get; private set; }

        public string Name
        {
            get
            {
                return _dataSource.Name;
            }

            set
            {
                // Ordinal, case-sensitive comparison, so a change only in letter case still
                // renames.
                if (string.Compare(_dataSource.Name, value) == 0)
                    return;

                // Datasets are matched against the old name, so they must be updated before
                // _dataSource.Name is assigned. This assignment is outside any update scope and
                // raises no PropertyChanged.
                using (new ComponentUpdate(_report, DataSetsProperty))
                {
                    foreach (IDataSet reportDataSet in _report.DataSets)
                    {
                        if (string.Compare(reportDataSet.Query.DataSourceName,
                            _dataSource.Name) == 0)
                        {
                            reportDataSet.Query.DataSourceName = value;
                        }
                    }
                }

                _dataSource.Name = value;
            }
        }

        public bool CanUseTransaction
        {
            get { return !_noTransactionDataProviders.Contains(TypeProvider); }
        }

        /// <summary>
        /// Example: with another data source named "data1", validating "Data1" returns ConflictName
        /// because names are compared ignoring case. Shared data sources skip the conflict check
        /// and only need a valid identifier.
        /// </summary>
        public DataSourceNameValidationResult ValidateDataSourceName(string name)
        {
            if (!name.IsValidCLRIdentifier())
                return DataSourceNameValidationResult.InvalidClri;
            if (!_isShared && _report.DataSources.Any(dataSourceItem =>
                dataSourceItem != _dataSource &&
                string.Compare(dataSourceItem.Name, name, true, System.Globalization.CultureInfo.CurrentCulture) == 0))
            {
                return DataSourceNameValidationResult.ConflictName;
            }
            return DataSourceNameValidationResult.Success;
        }

        private void ResetUseTransaction()
        {
            if (!CanUseTransaction)
                _dataSource.Transaction = false;
        }

        private SmartPanelProviderType TypeProvider
        {
            get { return _providerManager.GetSmartPanelProviderType(_dataSource.ConnectionProperties.DataProvider); }
        }
        /// <summary>
        /// Looked up once and then cached in _dataSetsProperty.
        /// </summary>
        private PropertyDescriptor DataSetsProperty
        {
            get
            {
                return _dataSetsProperty ??
                       (_dataSetsProperty = TypeDescriptor.GetProperties(typeof(Report))["DataSets"]);
            }
        }

        public GrapeCity.ActiveReports.PageReportModel.DataSource Component
        {
            get { return _dataSource; }
        }

        /// <summary>
        /// A plain string is returned as is, a constant expression is evaluated without context,
        /// and any other expression is evaluated in the service's IExpressionContext, with a null
        /// result giving an empty string.
        /// </summary>
        public string ConnectionStringName
        {
            get
            {
                if (!_dataSource.ConnectionProperties.ConnectString.IsExpression)
                {
                    return _dataSource.ConnectionProperties.ConnectString;
                }

                if (_dataSource.ConnectionProperties.ConnectString.IsConstant)
                {
                    return _dataSource.ConnectionProperties.ConnectString.EvalConstString();
                }

                var result = _dataSource.ConnectionProperties.ConnectString.Evaluate(_expressionContext);
                return result == null ? string.Empty : result.ToString();
            }

            set
            {
                // Compares with the evaluated value, so writing a string equal to what an
                // expression evaluates to changes nothing.
                if (ConnectionStringName == value)
                {
                    return;
                }

                using (new ComponentUpdate(_report, _dataSourcesProperty))
                {
                    _dataSource.ConnectionProperties.ConnectString = value;
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ConnectionStringName)));

                // Goes through the DataProvider setter, so all of that setter's rules apply,
                // including emptying a non-external connect string.
                if (!string.IsNullOrWhiteSpace(value) && ConnectionStringSpecifiesDataProvider)
                {
                    DataProvider = _connectionStrings.GetProviderName(value);
                }
                
            }
        }

        private string ConnectionStringDataProvider
        {
            get { return _connectionStrings.GetProviderName(ConnectionStringName); }
        }

        /// <summary>
        /// True only when the service returns a non-empty provider name for the current connection
        /// string.
        /// </summary>
        public bool ConnectionStringSpecifiesDataProvider
        {
            get { return !String.IsNullOrEmpty(ConnectionStringDataProvider); }
        }

        public IEnumerable<string> AvailableConnectionStrings
        {
            get { return _connectionStrings.ConnectionStringsNames; }
        }

        public ComponentProperty NameProperty { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Runs the caller's change to the model inside one update scope on the report's
        /// DataSources property, so several edits notify the report together.
        /// </summary>
        public void Update(Action<GrapeCity.ActiveReports.PageReportModel.DataSource> updateAction)
        {
            using (new ComponentUpdate(_report, _dataSourcesProperty))
            {
                updateAction(_dataSource);
            }
        }
    }
}
