/*
 * Wraps a report DataSource model object for the data source editor. It exposes the connection
 * type, data provider, name and connection string as properties that write through to the model
 * and raise PropertyChanged. Model edits run inside a ComponentUpdate on the report's DataSources
 * or DataSets property, and NameProperty and TransactionProperty also notify through DataSources.
 * The connection type is derived in the constructor and afterwards changes only through the
 * DataSourceType setter. For External sources, a named connection string from
 * IConnectionStringsService can dictate the provider; that provider then overrides the stored
 * DataProvider and blocks other values.
 */
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Xml;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
	internal sealed class DataSourceDesigner : INotifyPropertyChanged
	{
		#region --- Fields and Constructors ---

		private readonly PageReportModel.DataSource _dataSource;
		private readonly IServiceProvider _serviceProvider;
		private readonly IExpressionContext _expressionContext;
		private readonly PageReportModel.Report _report;
		private readonly IConnectionStringsService _connectionStrings;
		private readonly SmartPanelDataProviderManager _providerManager;
		private readonly bool _isShared;

		private DataSourceConnectionType _dataSourceType;
		private readonly PropertyDescriptor _dataSourcesProperty;
		private PropertyDescriptor _dataSetsProperty;
		/// <summary>
		/// Providers for which CanUseTransaction is false. Switching DataProvider to one of these
		/// forces Transaction off.
		/// </summary>
		private static SmartPanelProviderType[] _noTransactionDataProviders = new SmartPanelProviderType[]
		{
			SmartPanelProviderType.Xml,
			SmartPanelProviderType.Json,
			SmartPanelProviderType.Csv,
			SmartPanelProviderType.Other,
		};

		public DataSourceDesigner(
			PageReportModel.DataSource dataSource,
			IServiceProvider serviceProvider,
			PageReportModel.Report report,
			IConnectionStringsService connectionStrings,
			bool isShared)
		{
			_dataSource = dataSource;
			_serviceProvider = serviceProvider;
			_report = report;
			_connectionStrings = connectionStrings;
			_isShared = isShared;
			_expressionContext = serviceProvider.GetService<IExpressionContext>();

			// An External connect string decides the type first. Otherwise a non-empty
			// DataSourceReference gives SharedReference: a reference "Shared1" gives
			// SharedReference, while null or "" gives Embedded.
			if ( _dataSource.ConnectionProperties.ConnectStringType == ConnectStringType.External )
			{
				_dataSourceType = DataSourceConnectionType.External;
			}
			else
			{
				_dataSourceType = string.IsNullOrEmpty(_dataSource.DataSourceReference)
					? DataSourceConnectionType.Embedded
					: DataSourceConnectionType.SharedReference;
			}

			_providerManager = SmartPanelDataProviderManager.Create(serviceProvider);

			// Looked up once and used as the changed member for every ComponentUpdate on
			// DataSources.
			_dataSourcesProperty = TypeDescriptor.GetProperties(typeof(PageReportModel.Report))["DataSources"];


			TransactionProperty = ComponentProperty.Create(_dataSource, nameof(PageReportModel.DataSource.Transaction));
			TransactionProperty.AddComponentUpdateNotification(report, _dataSourcesProperty);

			NameProperty = ComponentProperty.Create(this, nameof(Name));
			NameProperty.AddComponentUpdateNotification(report, _dataSourcesProperty);
		}

		#endregion

		#region --- Properties ---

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

				global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate.ComponentUpdate update = null;
				// An update is opened only when the report is sited; an unsited report is changed
				// without one.
				if (_report.Site != null)
				{
					update = new global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate.ComponentUpdate(_report, _dataSourcesProperty);
				}

				_dataSourceType = value;
				// Each type switch resets the provider to the default and clears the connect
				// string, so earlier connection settings are not carried into the new type.
				_dataSource.ConnectionProperties.DataProvider = GrapeCity.ActiveReports.Design.Win.Internal.DataSourceService.GetDefaultDataProvider(_serviceProvider);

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
					// The shared-reference branch leaves DataSourceReference as it is and turns
					// Transaction on.
					_dataSource.ConnectionProperties.ConnectString = ExpressionInfo.EmptyString;
					_dataSource.ConnectionProperties.ConnectStringType = ConnectStringType.Embedded;
					// ReSharper disable once PossibleNullReferenceException
					_dataSource.Transaction = true;
				}

				// ReSharper disable once AssignNullToNotNullAttribute
				update?.Dispose();

				// PropertyChanged is raised only after the update above has been closed.
				OnPropertyChanged(nameof(DataSourceType));
			}
		}

		public string DataProvider
		{
			get
			{
				// For an External source whose named connection string names a provider, that
				// provider is reported instead of the stored one.
				if (DataSourceType == DataSourceConnectionType.External && ConnectionStringSpecifiesDataProvider)
				{
					return ConnectionStringDataProvider;
				}
				// ReSharper disable once PossibleNullReferenceException
				return _dataSource.ConnectionProperties.DataProvider;
			}
			set
			{
				if (string.Equals(_dataSource.ConnectionProperties.DataProvider, value))
					return;

				// A non-null provider that differs from the connection string's provider is
				// silently ignored for such External sources. Null still passes through.
				if (DataSourceType == DataSourceConnectionType.External &&
					ConnectionStringSpecifiesDataProvider && value != null && value != ConnectionStringDataProvider)
					return;

				using (new global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate.ComponentUpdate(_report, _dataSourcesProperty))
				{
					// ReSharper disable once PossibleNullReferenceException
					_dataSource.ConnectionProperties.DataProvider = value;
					// A non-external source drops its connection string, so a string built for the
					// previous provider is not kept.
					if (DataSourceType != DataSourceConnectionType.External)
						// ReSharper disable once PossibleNullReferenceException
						_dataSource.ConnectionProperties.ConnectString = ExpressionInfo.EmptyString;
					ProviderTypeIsChanged = true;
				}
				// Runs after the update closes. For example, switching to Xml sets Transaction to
				// false.
				ResetUseTransaction();
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DataProvider)));
			}
		}

		public bool ProviderTypeIsChanged { get; private set; }

		public string Name
		{
			get
			{
				// ReSharper disable once PossibleNullReferenceException
				return _dataSource.Name;
			}
			set
			{
				// ReSharper disable once PossibleNullReferenceException
				if (string.Compare(_dataSource.Name, value) == 0)
					return;

				// Renaming also points every data set whose query named the old name at the new
				// one; the comparison is case-sensitive. The loop runs before _dataSource.Name
				// changes because it matches against the old name.
				using (new global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate.ComponentUpdate(_report, DataSetsProperty))
				{
					// ReSharper disable once PossibleNullReferenceException
					foreach (var dataset in _report.DataSets)
						if (string.Compare(dataset.Query.DataSourceName, _dataSource.Name) == 0)
							dataset.Query.DataSourceName = value;
				}

				// ReSharper disable once PossibleNullReferenceException
				_dataSource.Name = value;
			}
		}

		public bool CanUseTransaction => !_noTransactionDataProviders.Contains(TypeProvider);

		public DataSourceNameValidationResult ValidateDataSourceName(string name)
		{
			if (GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.IsValidCLRIdentifier(name) == false)
				return DataSourceNameValidationResult.InvalidClri;
			// Conflicts are checked only for non-shared sources. The check skips this data source
			// itself and ignores case, so "ds1" conflicts with an existing "DS1".
			if (_isShared == false && _report.DataSources.Any(ds => !ReferenceEquals(ds, _dataSource) && string.Compare(ds.Name, name, true, CultureInfo.CurrentCulture) == 0))
				return DataSourceNameValidationResult.ConflictName;

			return DataSourceNameValidationResult.Success;
		}

		private void ResetUseTransaction()
		{
			if (!CanUseTransaction)
			{
				_dataSource.Transaction = false;
			}
		}

		private SmartPanelProviderType TypeProvider
		{
			get
			{
				// Always taken from the stored provider, not from the connection string's
				// provider.
				return _providerManager.GetSmartPanelProviderType(_dataSource.ConnectionProperties.DataProvider);
			}
		}

		private PropertyDescriptor DataSetsProperty
		{
			get
			{
				if (_dataSetsProperty == null)
					_dataSetsProperty = TypeDescriptor.GetProperties(typeof(PageReportModel.Report))["DataSets"];
				return _dataSetsProperty;
			}
		}

		public PageReportModel.DataSource Component => _dataSource;

		public enum DataSourceNameValidationResult
		{
			Success,
			InvalidClri,
			ConflictName,
		}

		public string ConnectionStringName
		{
			get
			{
				// There are three cases. A plain string is returned as is, and a constant
				// expression is evaluated without a context. Any other expression is evaluated
				// against the designer's expression context, with a null result returned as an
				// empty string.
				if (!_dataSource.ConnectionProperties.ConnectString.IsExpression)
					// ReSharper disable once PossibleNullReferenceException
					return (string)_dataSource.ConnectionProperties.ConnectString;
				if (_dataSource.ConnectionProperties.ConnectString.IsConstant)
					// ReSharper disable once PossibleNullReferenceException
					return _dataSource.ConnectionProperties.ConnectString.EvalConstString();
				var value = _dataSource.ConnectionProperties.ConnectString.Evaluate(_expressionContext);
				return value == null ? string.Empty : value.ToString();
			}
			set
			{
				// The check compares against the evaluated getter value, so an expression that
				// evaluates to the same text is not rewritten.
				if (ConnectionStringName == value)
					return;
				using ( new global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate.ComponentUpdate(_report, _dataSourcesProperty))
				{
					// ReSharper disable once PossibleNullReferenceException
					_dataSource.ConnectionProperties.ConnectString = value;
				}

				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ConnectionStringName)));

				// A non-blank name that resolves to a provider sets DataProvider, which applies
				// that setter's checks and transaction reset.
				if (!string.IsNullOrWhiteSpace(value) && ConnectionStringSpecifiesDataProvider)
				{
					DataProvider = _connectionStrings.GetProviderName(value);
				}
			}
		}

		private string ConnectionStringDataProvider => _connectionStrings.GetProviderName(ConnectionStringName);

		/// <summary>
		/// A null provider name from the service means the connection string does not fix the
		/// provider.
		/// </summary>
		public bool ConnectionStringSpecifiesDataProvider => ConnectionStringDataProvider != null;

		public IReadOnlyCollection<string> AvailableConnectionStrings => _connectionStrings.ConnectionStringsNames.ToList();

		public ComponentProperty NameProperty { get; private set; }

		public readonly ComponentProperty TransactionProperty;

		/// <summary>
		/// Only an Embedded connect string seeds the builder; any other type starts the builder
		/// from an empty string.
		/// </summary>
		public IConnectionBuilder GetConnectionBuilder()
		{
			// ReSharper disable once PossibleNullReferenceException
			return ConnectionBuilderManager.Create(_serviceProvider,
				_dataSource.ConnectionProperties.ConnectStringType == ConnectStringType.Embedded
					? _dataSource.ConnectionProperties.ConnectString
					: ExpressionInfo.EmptyString,
				_dataSource.ConnectionProperties.DataProvider).ConnectionBuilder;
		}

		#endregion

		#region Implementation of INotifyPropertyChange
		
		public event PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		private bool SetField<T>(ref T field, T value, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
		{
			// Returns false and raises nothing when the values are equal under
			// EqualityComparer<T>.Default.
			if (EqualityComparer<T>.Default.Equals(field, value))
				return false;
			field = value;
			OnPropertyChanged(propertyName);
			return true;
		}

		#endregion
	}
}
