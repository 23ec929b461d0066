/*
 * Builds the individual pages of the report wizard as small step classes, each wrapping one view
 * model through WizardStepBase and deciding when the Next and Finish buttons are enabled.
 * Connection steps (SQL, CSV, Excel, JSON, Web API, XML) pass the entered paths and connection
 * strings through ParameterSubstitutor with the wizard's report parameters. Their BeforeNext
 * checks run in a fixed order: empty input, then resource lookup, then a test connection and a
 * schema load, and any exception becomes an error result instead of escaping. Data-set steps
 * enable Next and Finish once at least one data set has a query, and the table, tablix and chart
 * steps turn their view model rows into settings objects exposed as properties. Marker interfaces
 * such as ISkippableStep, ISkipOnBackStep, IFinishableStep and IFinalStep tell the hosting
 * WizardModel2 which buttons to offer and how Back behaves.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor.Core;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Extensibility.Data.SchemaModel;
using GrapeCity.BI.Data.DataProviders.Csv;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Viewer.Common.Model;
using IAsyncCommand = GrapeCity.ActiveReports.Viewer.Common.IAsyncCommand;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal partial class WizardModel2
	{
		internal partial class WizardSteps
		{
			/// <summary>
			/// Wraps a ConnectionString model in a DataSourceSelectionViewModel and hands it to a
			/// SqlConnection step tagged with the SQL Server descriptor. Unlike the MySQL,
			/// PostgreSQL and SQLite factories below, it takes no DbProviderFactory. The same
			/// parameters sequence goes into both the connection model and the step, and the step's
			/// constructor throws ArgumentNullException if it is null.
			/// </summary>
			public static SqlConnection<ConnectionString> MsSqlConnection(
				Action<Action<ParameterInfo>, string> openConnectionStringBuilder,
				Action<AdvancedOptionsModel, string> showDialogServerExplorer,
				IPackageService packageService,
				bool silentMode,
				IEnumerable<ParameterViewModel2> parameters)
			{
				return new SqlConnection<ConnectionString>(
					new DataSourceSelectionViewModel<ConnectionString>(
						new ConnectionString(openConnectionStringBuilder, showDialogServerExplorer, parameters),
						packageService,
						silentMode),
					DataSourceDescriptor.MSSQLServer,
					parameters);
			}

			/// <summary>
			/// Same construction as MsSqlConnection, but with a MySqlConnectionString model that
			/// also receives the DbProviderFactory, and the MySQL descriptor that later tags the
			/// step's TestConnectionSettings.
			/// </summary>
			public static SqlConnection<MySqlConnectionString> MySqlConnection
			(
				Action<Action<ParameterInfo>, string> openConnectionStringBuilder,
				Action<AdvancedOptionsModel, string> showDialogServerExplorer,
				IPackageService packageService,
				bool silentMode,
				DbProviderFactory dbProviderFactory,
				IEnumerable<ParameterViewModel2> parameters
			)
			{
				return new SqlConnection<MySqlConnectionString>(
					new DataSourceSelectionViewModel<MySqlConnectionString>(
						new MySqlConnectionString(openConnectionStringBuilder, showDialogServerExplorer, dbProviderFactory, parameters),
						packageService,
						silentMode),
					DataSourceDescriptor.MySQL,
					parameters);
			}

			/// <summary>
			/// PostgreSQL variant of the same construction: a PgSqlConnectionString model with the
			/// provider factory, tagged with the PostgreSQL descriptor.
			/// </summary>
			public static SqlConnection<PgSqlConnectionString> PgSqlConnection
			(
				Action<Action<ParameterInfo>, string> openConnectionStringBuilder,
				Action<AdvancedOptionsModel, string> showDialogServerExplorer,
				IPackageService packageService,
				bool silentMode,
				DbProviderFactory dbProviderFactory,
				IEnumerable<ParameterViewModel2> parameters
			)
			{
				return new SqlConnection<PgSqlConnectionString>(
					new DataSourceSelectionViewModel<PgSqlConnectionString>(
						new PgSqlConnectionString(openConnectionStringBuilder, showDialogServerExplorer, dbProviderFactory, parameters),
						packageService,
						silentMode),
					DataSourceDescriptor.PostgreSQL,
					parameters);
			}

			/// <summary>
			/// SQLite variant; SqliteViewModel stands in the connection-string slot, which compiles
			/// only because it satisfies SqlConnection's IConnectionSettings constraint.
			/// </summary>
			public static SqlConnection<SqliteViewModel> SqliteConnection
			(
				Action<Action<ParameterInfo>, string> openConnectionStringBuilder,
				Action<AdvancedOptionsModel, string> showDialogServerExplorer,
				IPackageService packageService,
				bool silentMode,
				DbProviderFactory dbProviderFactory,
				IEnumerable<ParameterViewModel2> parameters
			)
			{
				return new SqlConnection<SqliteViewModel>(
					new DataSourceSelectionViewModel<SqliteViewModel>(
						new SqliteViewModel(openConnectionStringBuilder, showDialogServerExplorer, dbProviderFactory, parameters),
						packageService,
						silentMode),
					DataSourceDescriptor.SQLite,
					parameters);
			}

			/// <summary>
			/// Gauge ranges page. Next is always enabled and Finish never is, so validation happens
			/// only in BeforeNext, which keeps the user here with a titled error when there are no
			/// range values (CountValues of zero or less, or no view model).
			/// </summary>
			public sealed class GaugeRanges : WizardStepBase<GaugeRangeCollectionModel>, IValidatingStep
			{
				private GaugeRangeCollectionModel _viewModel;

				public GaugeRanges(GaugeRangeCollectionModel viewModel) : base(viewModel)
				{
					_viewModel = viewModel;
				}

				public override bool CanFinish() => false;

				public override bool CanGoNext() => true;

				Task<StepResult> IValidatingStep.BeforeNext()
				{
					if (_viewModel == null || _viewModel.CountValues <= 0)
					{
						// A Cannot result carries a title, header and body that
						// WizardModel2.BeforeNextAsync shows in its info panel before refusing the
						// move.
						return Task.FromResult(StepResult.CannotInstance(
							DataBindingWizardResources.ChartRangesTitle,
							DataBindingWizardResources.ChartRangesCountErrorHeader,
							DataBindingWizardResources.ChartRangesCountErrorBody));
					}
					return Task.FromResult(StepResult.CanInstance);
				}
			}

			/// <summary>
			/// Chart groupings page with no validation of its own: Next always allowed and Finish
			/// never, so the user has to continue through the remaining chart pages.
			/// </summary>
			public sealed class ChartDataGroupings : WizardStepBase<ChartDataViewModel>
			{
				public ChartDataGroupings(ChartDataViewModel viewModel) : base(viewModel)
				{
				}

				public override bool CanFinish() => false;

				public override bool CanGoNext() => true;
			}

			/// <summary>
			/// Chart data-set page. Being an ISkippableStep, it shows Skip and Create when the
			/// wizard was created with isDndApiCall set.
			/// </summary>
			public sealed class ChartQuery : WizardStepBase<ChartBindingModel>, ISkippableStep
			{
				public ChartQuery(ChartBindingModel viewModel) : base(viewModel)
				{
				}

				public override bool CanGoNext()
				{
					// Both a non-empty selected query and a chosen plot type are required;
					// CanFinish keeps the base default of true.
					return !string.IsNullOrEmpty(ViewModel.SelectedQuery) && ViewModel.SelectedPlotType.HasValue;
				}
			}

			/// <summary>
			/// Values page shared by every ChartViewModelBase model. The plot type passed in
			/// changes only the wording of the count error: Gauge shows pointer texts, every other
			/// type shows value texts.
			/// </summary>
			public sealed class ChartValues<TViewModel> : WizardStepBase<TViewModel>, IValidatingStep where TViewModel : ChartViewModelBase
			{
				private TViewModel _viewModel;
				private DvChartTemplateType _plotType;

				public ChartValues(TViewModel viewModel, DvChartTemplateType plotType) : base(viewModel)
				{
					_plotType = plotType;
					_viewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
				}

				public override bool CanFinish() => false;

				public override bool CanGoNext() => true;

				Task<StepResult> IValidatingStep.BeforeNext()
				{
					// Checks run in order and the first failure wins: at least one selected value,
					// then unique captions. E.g. zero selected values reports the count error even
					// if captions would also clash.
					if (_viewModel == null || _viewModel.CountSelectedValues <= 0)
					{
						var isGauge = _plotType == DvChartTemplateType.Gauge;
						return Task.FromResult(StepResult.CannotInstance(
							isGauge ? DataBindingWizardResources.ChartPointersTitle : DataBindingWizardResources.ChartValueTitle,
							isGauge ? DataBindingWizardResources.ChartPointersCountErrorHeader : DataBindingWizardResources.ChartValueCountErrorHeader,
							isGauge ? DataBindingWizardResources.ChartPointersCountErrorBody : DataBindingWizardResources.ChartValueCountErrorBody));
					}

					// A non-empty return is treated as a duplicate caption; the same formatted
					// NameAlreadyExists text is used for both the message and the details.
					var notUniqueCaption = _viewModel.TryGetFirstNotUniqueValueCaption();
					if (!string.IsNullOrEmpty(notUniqueCaption))
					{
						return Task.FromResult(StepResult.CannotInstance(
							CommonResources.ChartDataValuesVlalidationErrorTitle,
							string.Format(CommonResources.NameAlreadyExists, notUniqueCaption),
							string.Format(CommonResources.NameAlreadyExists, notUniqueCaption)));
					}
					return Task.FromResult(StepResult.CanInstance);
				}
			}

			/// <summary>
			/// Page that picks which data region to add. The selector is built with every
			/// DataRegionType value and the given command, and DataSetFields passes the field
			/// schemas through unchanged. As an ISkipOnBackStep, when Back would return to this
			/// page the host instead drops the current view model and restores the step remembered
			/// when it was added.
			/// </summary>
			public sealed class AddDataRegion : WizardStepBase<DataRegionTypeSelector>, IHelpLinkStep, ISkipOnBackStep
			{
				public string HelpButtonLink => DataBindingWizardResources.AddDataRegionHelpButtonLink;

				public Dictionary<string, ISchemaField[]> DataSetFields { get; }

				public DataRegionType SelectedDataRegion => ViewModel.DataRegionType;

				/// <summary>
				/// The dataSetFields dictionary is stored as given, with no copy or null check.
				/// </summary>
				public AddDataRegion(Dictionary<string, ISchemaField[]> dataSetFields, IAsyncCommand command)
					: base(new DataRegionTypeSelector(Enum.GetValues(typeof(DataRegionType)).Cast<DataRegionType>(), command))
				{
					DataSetFields = dataSetFields;
				}
			}

			/// <summary>
			/// Table columns page. Each grouping row becomes a GroupingColumnSettings, and
			/// BeforeNext requires at least one column and non-blank header text on every column.
			/// Finish is disabled here.
			/// </summary>
			public sealed class TableColumns : WizardStepBase<GroupingsViewModel>, IValidatingStep
			{
				private GroupingsViewModel _tableColumnsViewModel;

				public TableColumns(GroupingsViewModel viewModel) : base(viewModel)
				{
					_tableColumnsViewModel = viewModel;
				}

				public override bool CanFinish() => false;

				public ColumnsDefinition TableColumnsSettings
				{
					get
					{
						// Null rows are skipped, so Columns can be shorter than Groupings.Items;
						// order follows the list index.
						var columns = new List<GroupingColumnSettings>();
						for (int i = 0; i < _tableColumnsViewModel.Groupings.Items.Count; i++)
						{
							var item = _tableColumnsViewModel.Groupings.Items[i];
							if (item != null)
							{
								// Alignment and format come from the row's getter methods, while
								// sort, header text and source field are copied directly.
								columns.Add(new GroupingColumnSettings
								{
									IncludeSum = item.IncludeSum,
									IncludeCount = item.IncludeCount,
									IncludeMax = item.IncludeMax,
									IncludeMin = item.IncludeMin,
									IncludeAverage = item.IncludeAverage,
									AlignmentType = item.GetAlignmentType(),
									FormatType = item.GetFormatType(),
									SortingItem = item.SortingValue,
									HeaderText = item.HeaderText,
									SourceFieldName = item.SourceFieldName
								});
							}
						}
						return new ColumnsDefinition { Columns = columns };
					}
				}

				public async Task<StepResult> BeforeNext()
				{
					// An empty column list fails first. Otherwise the first column whose header
					// text is null, empty or whitespace fails, naming its GroupName in the
					// details; e.g. headers "Name" and "  " fail on the second.
					if (_tableColumnsViewModel.Groupings.Items.Count <= 0)
					{
						return StepResult.CannotInstance(
							DataBindingWizardResources.TableColumnsErrorTitle,
							DataBindingWizardResources.TableColumnsCountFieldHeader,
							DataBindingWizardResources.TableColumnsCountFieldsError);
					}

					foreach (var item in _tableColumnsViewModel.Groupings.Items)
					{
						if (string.IsNullOrWhiteSpace(item.HeaderText))
						{
							return StepResult.CannotInstance(
								DataBindingWizardResources.TableColumnsErrorTitle,
								DataBindingWizardResources.TableColumnHeaderTextError,
								string.Format(DataBindingWizardResources.TableColumnsEmptyHeaderTextDetails, item.GroupName));
						}
					}
					return StepResult.CanInstance;
				}
			}

			/// <summary>
			/// Field selection page for tables. Next needs at least one selected field, and
			/// FieldsSettingsModel maps each selected field to a FieldMapping by its Name, together
			/// with the selected data set. Skip and Create is offered here in drag-and-drop mode.
			/// </summary>
			public sealed class TableFields : WizardStepBase<DataSetFieldsModel>, ISkippableStep
			{
				private DataSetFieldsModel _fieldsViewModel;

				public TableFields(DataSetFieldsModel viewModel) : base(viewModel)
				{
					_fieldsViewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
				}

				public DataSetFieldsSettings FieldsSettingsModel
				{
					get
					{
						var fields = new List<FieldMapping>();
						// SelectedFields is walked by index through ElementAt; null entries are
						// dropped, so the result can be shorter than Count.
						for (int i = 0; i < _fieldsViewModel.SelectedFields.Count; i++)
						{
							var field = _fieldsViewModel.SelectedFields.ElementAt(i);
							if (field != null)
							{
								fields.Add(new FieldMapping { SourceFieldName = field.Name });
							}
						}
						return new DataSetFieldsSettings { Fields = fields, DataSetName = _fieldsViewModel.SelectedDataset };
					}
				}

				/// <summary>
				/// No event is raised from this class; the host re-evaluates this when its Listen
				/// subscription on the view model reports a change.
				/// </summary>
				public override bool CanGoNext() => ViewModel.SelectedFields.Count > 0;
			}

			/// <summary>
			/// Row grouping page for tables. Each non-null row becomes a HeaderFooterGroupSettings
			/// carrying header/footer inclusion and repetition, sorting, page-break and
			/// expand/collapse flags. IsRowsLayout is copied from the view model, and Finish is
			/// disabled.
			/// </summary>
			public sealed class TableGrouping : WizardStepBase<RowsLayoutModel>
			{
				private RowsLayoutModel _tableGroupingsViewModel;

				public TableGrouping(RowsLayoutModel viewModel) : base(viewModel)
				{
					_tableGroupingsViewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
				}

				public override bool CanFinish() => false;

				public RowsLayoutSettings TableGroupingsSettings
				{
					get
					{
						var groupings = new List<HeaderFooterGroupSettings>();
						for (int i = 0; i < _tableGroupingsViewModel.Groupings.Items.Count; i++)
						{
							var item = _tableGroupingsViewModel.Groupings.Items[i];
							if (item != null)
							{
								groupings.Add(new HeaderFooterGroupSettings
								{
									SourceFieldName = item.SourceFieldName,
									IncludeGroupFooter = item.IncludeGroupFooter,
									IncludeGroupHeader = item.IncludeGroupHeader,
									RepeatGroupFooter = item.RepeatGroupFooter,
									RepeatGroupHeader = item.RepeatGroupHeader,
									SortingItem = item.SortingValue,
									StartGroupOnNewPage = item.StartEachGroupOnNewPage,
									ExpandCollapseGroup = item.IsExpandCollapse
								});
							}
						}
						return new RowsLayoutSettings { TableGroupings = groupings, IsRowsLayout = ViewModel.IsRowsLayout };
					}
				}
			}

			/// <summary>
			/// Column groups page for a tablix; existsRowGroups is fixed when the step is created
			/// and never updated.
			/// </summary>
			public sealed class TablixColumnGrouping : WizardStepBase<TotalsLayoutModel>
			{
				private bool _existsRowGroups;

				public TablixColumnGrouping(TotalsLayoutModel viewModel, bool existsRowGroups) : base(viewModel)
				{
					_existsRowGroups = existsRowGroups;
					// Adding or removing column groups changes whether Next is allowed, so list
					// changes raise CanGoNextChanged and the host refreshes its buttons.
					ViewModel.Groupings.Items.ListChanged += (_, __) => RaiseCanGoNextChanged();
				}

				/// <summary>
				/// A tablix needs at least one group on some axis: with row groups from an earlier
				/// page, zero column groups is accepted; without them, one or more is required.
				/// E.g. existsRowGroups false with an empty list gives false.
				/// </summary>
				public override bool CanGoNext() => _existsRowGroups || ViewModel.Groupings.Items.Count > 0;

				public GroupSettingsBase TablixColumnGroupingsSettings
				{
					get
					{
						// Null rows are skipped; each remaining row contributes sorting,
						// expand/collapse, page-break and total-row settings in list order.
						var groupings = new List<GroupItemSettings>();
						for (int i = 0; i < ViewModel.Groupings.Items.Count; i++)
						{
							var item = ViewModel.Groupings.Items[i];
							if (item != null)
							{
								groupings.Add(new GroupItemSettings
								{
									SourceFieldName = item.SourceFieldName,
									SortingItem = item.SortingValue,
									ExpandCollapseGroup = item.IsExpandCollapse,
									StartGroupOnNewPage = item.StartEachGroupOnNewPage,
									DisplayTotalRowFirst = item.DisplayTotalRowFirst,
									IncludeTotalRow = item.IncludeTotalRow
								});
							}
						}
						return new GroupSettingsBase { Groupings = groupings };
					}
				}
			}

			/// <summary>
			/// Field selection page for tablixes, with the same rules as TableFields: at least one
			/// selected field, skippable in drag-and-drop mode.
			/// </summary>
			public sealed class TablixFields : WizardStepBase<DataSetFieldsModel>, ISkippableStep
			{
				private DataSetFieldsModel _fieldsViewModel;

				public TablixFields(DataSetFieldsModel viewModel) : base(viewModel)
				{
					_fieldsViewModel = viewModel;
				}

				public override bool CanGoNext() => ViewModel.SelectedFields.Count > 0;

				public DataSetFieldsSettings FieldsSettingsModel
				{
					get
					{
						var fields = new List<FieldMapping>();
						// Same mapping as TableFields: each non-null selected field becomes a
						// FieldMapping by name, along with the selected data set.
						for (int i = 0; i < _fieldsViewModel.SelectedFields.Count; i++)
						{
							var field = _fieldsViewModel.SelectedFields.ElementAt(i);
							if (field != null)
							{
								fields.Add(new FieldMapping { SourceFieldName = field.Name });
							}
						}
						return new DataSetFieldsSettings { Fields = fields, DataSetName = _fieldsViewModel.SelectedDataset };
					}
				}
			}

			/// <summary>
			/// Row groups page for a tablix. It overrides neither CanGoNext nor CanFinish, so both
			/// stay enabled through the base defaults.
			/// </summary>
			public sealed class TablixRowGrouping : WizardStepBase<SteppedGroupingsModel>
			{
				private SteppedGroupingsModel _tablixRowGroupingsViewModel;

				public TablixRowGrouping(SteppedGroupingsModel viewModel) : base(viewModel)
				{
					_tablixRowGroupingsViewModel = viewModel;
				}

				public SteppedGroupSettings TablixRowGroupingsSettings
				{
					get
					{
						// Null rows are skipped; SteppedRowGroups is copied from the view model
						// alongside the list.
						var groupings = new List<GroupItemSettings>();
						for (int i = 0; i < _tablixRowGroupingsViewModel.Groupings.Items.Count; i++)
						{
							var item = _tablixRowGroupingsViewModel.Groupings.Items[i];
							if (item != null)
							{
								groupings.Add(new GroupItemSettings
								{
									SourceFieldName = item.SourceFieldName,
									SortingItem = item.SortingValue,
									StartGroupOnNewPage = item.StartEachGroupOnNewPage,
									ExpandCollapseGroup = item.IsExpandCollapse,
									DisplayTotalRowFirst = item.DisplayTotalRowFirst,
									IncludeTotalRow = item.IncludeTotalRow
								});
							}
						}
						return new SteppedGroupSettings { Groupings = groupings, SteppedRowGroups = ViewModel.SteppedRowGroups };
					}
				}
			}

			/// <summary>
			/// Values page for a tablix. At least one value row is required, and list changes raise
			/// CanGoNextChanged so Next tracks additions and removals.
			/// </summary>
			public sealed class TablixValues : WizardStepBase<TablixValuesModel>
			{
				public TablixValues(TablixValuesModel viewModel) : base(viewModel)
				{
					ViewModel.Groupings.Items.ListChanged += (_, __) => RaiseCanGoNextChanged();
				}

				public override bool CanGoNext() => ViewModel.Groupings.Items.Count > 0;

				public TablixSettingsHolder TablixValuesSettingsModel
				{
					get
					{
						// Each non-null row becomes a TablixValueSettings whose format, aggregate
						// and display types come from the row's getter methods.
						var values = new List<TablixValueSettings>();
						for (int i = 0; i < ViewModel.Groupings.Items.Count; i++)
						{
							var item = ViewModel.Groupings.Items[i];
							if (item != null)
							{
								values.Add(new TablixValueSettings
								{
									SourceFieldName = item.SourceFieldName,
									FormatType = item.GetFormatType(),
									AggregateType = item.GetAggregateType(),
									DisplayType = item.GetDisplayType()
								});
							}
						}
						return new TablixSettingsHolder { TablixValuesSettings = values };
					}
				}
			}

			/// <summary>
			/// Class selection for an object data source. Its model is built from the AssemblyPath
			/// of the ObjectConnection step passed in, so that step must already have a path when
			/// this one is created.
			/// </summary>
			public sealed class ObjectDataSets : WizardStepBase<ClassDataSourceModel>, IFinishableStep, ISkipOnBackStep
			{
				public ObjectDataSets(ObjectConnection connection, IPackageService packageService)
					: base(new ClassDataSourceModel(connection.ViewModel.AssemblyPath, packageService))
				{
				}

				/// <summary>
				/// Next and Finish share one rule: at least one selected class.
				/// </summary>
				private bool Validate() => ViewModel.SelectedClasses.Count > 0;

				public override bool CanFinish() => Validate();

				public override bool CanGoNext() => Validate();
			}

			public sealed partial class SqlDataSets : WizardStepBase<DataSetsViewModel>, IValidatingStep, IFinishableStep, ISkipOnBackStep
			{
				public readonly DataSources DataSource;

				/// <summary>
				/// A data set without a query does not block; one data set with a non-empty query
				/// is enough for both Next and Finish.
				/// </summary>
				private bool Validate()
				{
					return ViewModel.DataSets.Items.Any(dataSet => !string.IsNullOrEmpty(dataSet.Query));
				}

				public override bool CanGoNext() => Validate();

				public override bool CanFinish() => Validate();

				/// <summary>
				/// Validates every data set, including ones without a query, awaiting each in turn,
				/// and stops at the first that is not validated. The CannotSilently result means
				/// the host adds no message of its own.
				/// </summary>
				public async Task<StepResult> BeforeNext()
				{
					foreach (var dataSet in ViewModel.DataSets.Items)
					{
						await dataSet.ValidateAsync();
						if (!dataSet.IsValidated)
						{
							return StepResult.CannotSilentlyInstance;
						}
					}
					return StepResult.CanInstance;
				}
			}

			/// <summary>
			/// Connection page shared by the SQL providers. The user either builds a connection
			/// string in the provider-specific model or picks a named connection string from
			/// configuration. Settings returns the string to test together with the provider
			/// descriptor fixed by the factory method.
			/// </summary>
			public sealed class SqlConnection<TConnectionType> : WizardStepBase<DataSourceSelectionViewModel<TConnectionType>>, IConnectionSettingsProvider, ISqlConnection
				where TConnectionType : IConnectionSettings
			{
				private DataSourceDescriptor _dataSource;
				private IDisposable _sqllistener;
				private IEnumerable<ParameterViewModel2> _parameters;

				internal SqlConnection(DataSourceSelectionViewModel<TConnectionType> viewModel, DataSourceDescriptor dataSource, IEnumerable<ParameterViewModel2> parameters)
					: base(viewModel)
				{
					_parameters = parameters ?? throw new ArgumentNullException(nameof(parameters));
					_dataSource = dataSource;
					// Listens to the connection model so every edit re-evaluates Next; the
					// subscription handle is kept in _sqllistener.
					_sqllistener = DsViewModel.Listen(_ => RaiseCanGoNextChanged());
				}

				public TestConnectionSettings Settings
				{
					get
					{
						// A configured connection string is returned as stored, without parameter
						// substitution. The built string is substituted with the wizard parameters
						// first.
						if (FromConfig)
						{
							return new TestConnectionSettings(ConnectionStringFromConfig, _dataSource);
						}
						return new TestConnectionSettings(
							(string)ParameterSubstitutor.SubstituteParameters((ExpressionInfo)ViewModel.DataSourceViewModel.ConnectionString, _parameters, true),
							_dataSource);
					}
				}

				public bool FromConfig => ViewModel.IsConnectionStringFromConfig;

				public string ConnectionStringName => ViewModel.ConnectionName;

				public string ConnectionStringFromConfig
				{
					get
					{
						// Returns the connection string of the first configured entry whose Name
						// equals ConnectionName with ordinal, case-sensitive comparison, or null
						// when none matches.
						return ViewModel.ConnectionStrings
							.Where(settings => settings.Name == ConnectionStringName)
							.Select(settings => settings.ConnectionString)
							.FirstOrDefault();
					}
				}

				public IConnectionSettings DsViewModel => (IConnectionSettings)ViewModel.DataSourceViewModel;

				public override bool CanGoNext()
				{
					// && binds tighter than ||, so this reads (not from config and the model
					// allows Next) or (from config and a connection name that is not blank).
					return !FromConfig && DsViewModel.CanGoNext || FromConfig && !string.IsNullOrWhiteSpace(ConnectionStringName);
				}
			}

			/// <summary>
			/// CSV file page. Next requires a valid, non-empty URI, an acceptable start row and,
			/// for delimited files, a column delimiter. BeforeNext then checks that the resource
			/// exists and test-connects.
			/// </summary>
			public sealed class CsvConnection : WizardStepBase<CsvSettingsModel>, IValidatingStep
			{
				private IEnumerable<ParameterViewModel2> _parameters;
				private IDataSetValidator _validator;
				private IWizardDataService _services;

				public CsvConnection(Action<Action<ParameterInfo>, string> openConnectionStringBuilder, IEnumerable<ParameterViewModel2> parameters, IDataSetValidator validator, IWizardDataService services)
					: base(new CsvSettingsModel(openConnectionStringBuilder))
				{
					_parameters = parameters ?? throw new ArgumentNullException(nameof(parameters));
					_validator = validator ?? throw new ArgumentNullException(nameof(validator));
					_services = services ?? throw new ArgumentNullException(nameof(services));
				}

				/// <summary>
				/// Both Uri and ConnectionString are recomputed on every read from the current view
				/// model text and parameters.
				/// </summary>
				internal ExpressionInfo Uri => ParameterSubstitutor.SubstituteParameters((ExpressionInfo)ViewModel.Uri, _parameters, true);

				internal ExpressionInfo ConnectionString => ParameterSubstitutor.SubstituteParameters((ExpressionInfo)ViewModel.ConnectionString, _parameters, true);

				private bool Validate()
				{
					var isValid = !ExpressionExtensions.IsNullOrEmpty(Uri) && ExpressionExtensions.IsValid(Uri) && ViewModel.IsValidStartRowValue(ViewModel.DataStartsRow);
					// Fixed-width files need no delimiter, so the delimiter check applies only
					// when Fixed is false.
					if (!ViewModel.Fixed)
					{
						isValid = isValid && !string.IsNullOrEmpty(ViewModel.ColumnDelimiter);
					}
					return isValid;
				}

				public override bool CanGoNext() => Validate();

				public async Task<StepResult> BeforeNext()
				{
					// The empty check repeats here because BeforeNext can run without CanGoNext
					// having been consulted.
					if (ExpressionExtensions.IsNullOrEmpty(Uri))
					{
						return StepResult.CannotInstance(DataBindingWizardResources.CsvConnectionTitle, DataBindingWizardResources.ConnectionError, DataBindingWizardResources.CSVFilePathIsEmpty);
					}

					try
					{
						if (!_validator.ValidateResource((string)Uri))
						{
							return StepResult.CannotInstance(DataBindingWizardResources.CsvConnectionTitle, DataBindingWizardResources.ConnectionError, DataBindingWizardResources.CSVFileNotFound);
						}

						// A null test result counts as success; only a result with IsSuccess false
						// stops the step, with its ErrorMessage as the details.
						var result = await _services.TestConnectionAsync(DataSourceDescriptor.CSV.Provider, (string)ConnectionString, _validator);
						if (result != null && !result.IsSuccess)
						{
							return StepResult.CannotInstance(DataBindingWizardResources.CsvConnectionTitle, DataBindingWizardResources.ConnectionError, result.ErrorMessage);
						}
					}
					catch (Exception ex)
					{
						// Any exception from the resource check or the test connection becomes an
						// ordinary error result, so BeforeNext does not throw to the host for
						// these.
						return StepResult.CannotInstance(DataBindingWizardResources.CsvConnectionTitle, DataBindingWizardResources.ConnectionError, ex.Message);
					}
					return StepResult.CanInstance;
				}
			}

			/// <summary>
			/// CSV data-set page built from the previous CsvConnection step: its substituted
			/// connection string, its fixed or delimited choice and the validator seed a new
			/// CsvDataSourceViewModel.
			/// </summary>
			public sealed class CsvDataSets : WizardStepBase<CsvDataSourceViewModel>, IValidatingStep, IFinishableStep, ISkipOnBackStep
			{
				private readonly CsvConnectionString _csvConnectionBuilderFromPreviousStep;

				public CsvDataSets(IDataSetValidator validator, CsvConnection connection, IServiceProvider serviceProvider, AlertManager alertManager)
					: base(new CsvDataSourceViewModel(
						serviceProvider,
						new CsvConnectionString((string)connection.ConnectionString),
						connection.ViewModel.Fixed ? CsvDataType.Fixed : CsvDataType.Delimited,
						alertManager,
						validator))
				{
					// Keeps the connection page's builder so ConnectionString can reuse its
					// settings with the columns edited on this page.
					_csvConnectionBuilderFromPreviousStep = connection.ViewModel.Builder;
					// The default data set name is derived from the builder the new view model
					// holds.
					ViewModel.DataSetName = DataSetUtils.GetCsvDataSetNameFromFile(ViewModel.Builder);
				}

				internal ExpressionInfo ConnectionString
				{
					get
					{
						// Without a builder from the connection page, the model's own builder is
						// serialized.
						if (_csvConnectionBuilderFromPreviousStep == null)
						{
							return (ExpressionInfo)ViewModel.Builder.ToString();
						}
						// Copies this page's column definitions onto the connection page's
						// builder, changing that object, then serializes it; every read repeats
						// the copy.
						_csvConnectionBuilderFromPreviousStep.Columns = ViewModel.Builder.Columns;
						return (ExpressionInfo)_csvConnectionBuilderFromPreviousStep.ToString();
					}
				}

				public Task<StepResult> BeforeNext()
				{
					// Invalid column types are reported first, with the %ERROR% placeholder in the
					// details replaced by the type error text. Otherwise HasNoError decides
					// between success and a silent refusal.
					if (ViewModel.GetInvalidColumnNames().Count() > 0)
					{
						var details = DataBindingWizardResources.CSVInvalidColumnTypes.Replace("%ERROR%", DataBindingWizardResources.CsvTypeErrorText);
						return Task.FromResult(StepResult.CannotInstance(DataBindingWizardResources.CSVDataSetErrorTitle, DataBindingWizardResources.CSVDataSetError, details));
					}
					return Task.FromResult(ViewModel.HasNoError() ? StepResult.CanInstance : StepResult.CannotSilentlyInstance);
				}
			}

			public sealed class CustomConnection : WizardStepBase<ConnectionStringModel>, IConnectionSettingsProvider
			{
				public CustomConnection() : base(new ConnectionStringModel())
				{
				}

				/// <summary>
				/// Always tags the string with the SQLite descriptor and uses the view model text
				/// without parameter substitution.
				/// </summary>
				public TestConnectionSettings Settings => new TestConnectionSettings(ViewModel.ConnectionString, DataSourceDescriptor.SQLite);
			}

			/// <summary>
			/// Excel file page: an empty-path check, a resource check, then a schema load whose
			/// result stays in the public Schema field.
			/// </summary>
			public sealed class ExcelConnection : WizardStepBase<ExcelSourceViewModel>, IValidatingStep
			{
				private IEnumerable<ParameterViewModel2> _parameters;
				private readonly IWizardDataService _service;
				private readonly IDataSetValidator _validator;
				public DataSchema Schema;

				public ExcelConnection(Action<Action<ParameterInfo>, string> openConnectionStringBuilder, DbProviderFactory dbProviderFactory, IEnumerable<ParameterViewModel2> parameters, IDataSetValidator validator, IWizardDataService service)
					: base(new ExcelSourceViewModel(openConnectionStringBuilder, dbProviderFactory))
				{
					_parameters = parameters ?? throw new ArgumentNullException(nameof(parameters));
					_service = service ?? throw new ArgumentNullException(nameof(service));
					_validator = validator ?? throw new ArgumentNullException(nameof(validator));
				}

				public async Task<bool> LoadSchema()
				{
					// Builds a temporary data source with provider EXCEL and the
					// parameter-substituted connection string only to request the schema; a null
					// schema is reported as false.
					var dataSource = new GrapeCity.ActiveReports.PageReportModel.DataSource
					{
						ConnectionProperties = new GrapeCity.ActiveReports.PageReportModel.ConnectionProperties
						{
							DataProvider = "EXCEL",
							ConnectString = ParameterSubstitutor.SubstituteParameters((ExpressionInfo)ViewModel.ConnectionString, _parameters, true)
						}
					};
					Schema = await _service.GetSchemaAsync(dataSource, default(Credentials2), _parameters);
					return Schema != null;
				}

				internal ExpressionInfo Path => ParameterSubstitutor.SubstituteParameters((ExpressionInfo)ViewModel.Path, _parameters, true);

				private bool Validate()
				{
					// Next needs a non-empty path that parses as a valid expression; existence is
					// checked only in BeforeNext.
					return !ExpressionExtensions.IsNullOrEmpty(Path) && ExpressionExtensions.IsValid(Path);
				}

				public override bool CanGoNext() => Validate();

				public async Task<StepResult> BeforeNext()
				{
					if (ExpressionExtensions.IsNullOrEmpty(Path))
					{
						return StepResult.CannotInstance(DataBindingWizardResources.ExcelFileConnectionErrorTitle, DataBindingWizardResources.ConnectionError, DataBindingWizardResources.Error_ExcelPathIsEmpty);
					}

					try
					{
						if (!_validator.ValidateResource((string)Path))
						{
							return StepResult.CannotInstance(DataBindingWizardResources.ExcelFileConnectionErrorTitle, DataBindingWizardResources.ConnectionError, DataBindingWizardResources.ExcelFileNotFound);
						}

						// A failed schema load gets its own message, separate from a missing file.
						if (!await LoadSchema())
						{
							return StepResult.CannotInstance(DataBindingWizardResources.ExcelFileConnectionErrorTitle, DataBindingWizardResources.ConnectionError, DataBindingWizardResources.Error_CantGetTheExcelSchema);
						}
					}
					catch (Exception ex)
					{
						return StepResult.CannotInstance(DataBindingWizardResources.ExcelFileConnectionErrorTitle, DataBindingWizardResources.ConnectionError, ex.Message);
					}
					return StepResult.CanInstance;
				}
			}

			public sealed class ExcelDataSets : WizardStepBase<ExcelDataSetsViewModel>, IValidatingStep, IFinishableStep, ISkipOnBackStep
			{
				/// <summary>
				/// Data-set page over an Excel schema. The constructor runs the collection's
				/// AddCommand once with a null argument, when that command exists, and hooks list
				/// changes so Next and Finish refresh.
				/// </summary>
				public ExcelDataSets(IDataSetValidator validator, DataSchema schema) : base(new ExcelDataSetsViewModel(schema, validator))
				{
					ViewModel.DataSets.AddCommand?.Execute(null);
					ViewModel.DataSets.Items.ListChanged += (_, __) => RaiseCanGoNextChanged();
				}

				private bool Validate()
				{
					return ViewModel.DataSets.Items.Any(dataSet => !string.IsNullOrEmpty(dataSet.Query));
				}

				public override bool CanGoNext() => Validate();

				public override bool CanFinish() => Validate();

				public Task<StepResult> BeforeNext()
				{
					// Validation here calls the synchronous ValidateViewModel, unlike the awaited
					// ValidateAsync of the SQL, JSON and XML data sets; the first data set that is
					// not validated stops the step silently.
					foreach (DataSetItemViewModel dataSet in ViewModel.DataSets.Items)
					{
						dataSet.ValidateViewModel();
						if (!dataSet.IsValidated)
						{
							return Task.FromResult(StepResult.CannotSilentlyInstance);
						}
					}
					return Task.FromResult(StepResult.CanInstance);
				}
			}

			/// <summary>
			/// JSON file page. The checks run in order: empty path, resource, test connection,
			/// schema load.
			/// </summary>
			public sealed class JsonConnection : WizardStepBase<JsonSourceViewModel>, IValidatingStep
			{
				private IEnumerable<ParameterViewModel2> _parameters;
				private readonly IWizardDataService _service;
				private IDataSetValidator _validator;
				public ISchemaModel Schema;

				public JsonConnection(Action<Action<ParameterInfo>, string> openConnectionStringBuilder, IEnumerable<ParameterViewModel2> parameters, IDataSetValidator validator, IWizardDataService service)
					: base(new JsonSourceViewModel(openConnectionStringBuilder))
				{
					_parameters = parameters ?? throw new ArgumentNullException(nameof(parameters));
					_service = service ?? throw new ArgumentNullException(nameof(service));
					_validator = validator ?? throw new ArgumentNullException(nameof(validator));
				}

				/// <summary>
				/// Requests the schema with provider JSON, the parameter-substituted connection
				/// string and the query "$", the JSONPath root. The service is a parameter, and
				/// BeforeNext passes the step's own.
				/// </summary>
				public async Task<bool> LoadSchema(IWizardDataService service)
				{
					var dataSource = new GrapeCity.ActiveReports.PageReportModel.DataSource
					{
						ConnectionProperties = new GrapeCity.ActiveReports.PageReportModel.ConnectionProperties
						{
							DataProvider = "JSON",
							ConnectString = ConnectionString
						}
					};
					var query = new GrapeCity.ActiveReports.PageReportModel.Query { CommandText = (ExpressionInfo)"$" };
					Schema = await service.GetSchemaAsync(dataSource, query, default(Credentials2), _parameters);
					return Schema != null;
				}

				internal ExpressionInfo Path => ParameterSubstitutor.SubstituteParameters((ExpressionInfo)ViewModel.Path, _parameters, true);

				internal ExpressionInfo ConnectionString => ParameterSubstitutor.SubstituteParameters((ExpressionInfo)ViewModel.ConnectionString, _parameters, true);

				public override bool CanGoNext()
				{
					return !ExpressionExtensions.IsNullOrEmpty(Path) && ExpressionExtensions.IsValid(Path);
				}

				public async Task<StepResult> BeforeNext()
				{
					if (ExpressionExtensions.IsNullOrEmpty(Path))
					{
						return StepResult.CannotInstance(DataBindingWizardResources.JsonConnectionTitle, DataBindingWizardResources.ConnectionError, DataBindingWizardResources.Error_JsonPathIsEmpty);
					}

					try
					{
						if (!_validator.ValidateResource((string)Path))
						{
							return StepResult.CannotInstance(DataBindingWizardResources.JsonConnectionTitle, DataBindingWizardResources.ConnectionError, DataBindingWizardResources.Error_JsonFileNotFound);
						}

						// A null test result counts as success; only IsSuccess false stops here,
						// before the schema is requested.
						var result = await _service.TestConnectionAsync(DataSourceDescriptor.Json.Provider, (string)ConnectionString, _validator);
						if (result != null && !result.IsSuccess)
						{
							return StepResult.CannotInstance(DataBindingWizardResources.JsonConnectionTitle, DataBindingWizardResources.ConnectionError, result.ErrorMessage);
						}

						if (!await LoadSchema(_service))
						{
							return StepResult.CannotInstance(DataBindingWizardResources.JsonConnectionTitle, DataBindingWizardResources.ConnectionError, DataBindingWizardResources.Error_CantGetTheSchema);
						}
					}
					catch (Exception ex)
					{
						return StepResult.CannotInstance(DataBindingWizardResources.JsonConnectionTitle, DataBindingWizardResources.ConnectionError, ex.Message);
					}
					return StepResult.CanInstance;
				}
			}

			public sealed partial class JsonDataSets : WizardStepBase<QueryDataSetsViewModel>, IValidatingStep, IFinishableStep, ISkipOnBackStep
			{
				private bool Validate()
				{
					return ViewModel.DataSets.Items.Any(dataSet => !string.IsNullOrEmpty(dataSet.Query));
				}

				public override bool CanGoNext() => Validate();

				public override bool CanFinish() => Validate();

				public async Task<StepResult> BeforeNext()
				{
					// Data sets are validated one by one with awaits; the first unvalidated one
					// returns a silent refusal.
					foreach (var dataSet in ViewModel.DataSets.Items)
					{
						await dataSet.ValidateAsync();
						if (!dataSet.IsValidated)
						{
							return StepResult.CannotSilentlyInstance;
						}
					}
					return StepResult.CanInstance;
				}
			}

			public sealed class ObjectConnection : WizardStepBase<AssemblyReferenceModel>
			{
				public ObjectConnection(IPackageService packageService) : base(new AssemblyReferenceModel(packageService))
				{
				}

				/// <summary>
				/// Next needs an assembly path, which ObjectDataSets later reads to build its class
				/// list.
				/// </summary>
				public override bool CanGoNext() => !string.IsNullOrEmpty(ViewModel.AssemblyPath);
			}

			public sealed class DataSource : WizardStepBase<DataSourceStepFactory>
			{
				public DataSource(DataSourceStepFactory viewModel) : base(viewModel)
				{
				}

				/// <summary>
				/// First page of the data source branch; Next needs a selected data source in the
				/// DataSourceStepFactory.
				/// </summary>
				public override bool CanGoNext() => ViewModel.SelectedDataSource != null;
			}

			/// <summary>
			/// Web API page. Next needs a valid, non-empty URL. BeforeNext only loads the schema,
			/// with no resource or test-connection check. HasHeaders reports whether any HTTP
			/// headers were entered.
			/// </summary>
			public sealed class WebApiConnection : WizardStepBase<WebApiViewModel>, IConnectionSettingsProvider, IValidatingStep
			{
				private IEnumerable<ParameterViewModel2> _parameters;
				private IWizardDataService _services;
				public ISchemaModel Schema;

				public WebApiConnection(Action<Action<ParameterInfo>, string> openConnectionStringBuilder, IEnumerable<ParameterViewModel2> parameters, IWizardDataService services)
					: base(new WebApiViewModel(openConnectionStringBuilder))
				{
					_parameters = parameters ?? throw new ArgumentNullException(nameof(parameters));
					_services = services ?? throw new ArgumentNullException(nameof(services));
				}

				/// <summary>
				/// Settings substitutes parameters into the connection string and tags it with the
				/// JSON API descriptor.
				/// </summary>
				public TestConnectionSettings Settings => new TestConnectionSettings(
					(string)ParameterSubstitutor.SubstituteParameters((ExpressionInfo)ViewModel.ConnectionString, _parameters, true),
					DataSourceDescriptor.JsonAPI);

				internal ExpressionInfo Url => ParameterSubstitutor.SubstituteParameters((ExpressionInfo)ViewModel.Url, _parameters, true);

				internal bool HasHeaders => ViewModel.HttpHeaders != null && ViewModel.HttpHeaders.Count > 0;

				public override bool CanGoNext()
				{
					return !ExpressionExtensions.IsNullOrEmpty(Url) && ExpressionExtensions.IsValid(Url);
				}

				public bool LoadSchema(IDataSourceService schemaProvider)
				{
					var dataSource = new GrapeCity.ActiveReports.PageReportModel.DataSource
					{
						ConnectionProperties = new GrapeCity.ActiveReports.PageReportModel.ConnectionProperties
						{
							DataProvider = "JSON",
							ConnectString = ParameterSubstitutor.SubstituteParameters((ExpressionInfo)ViewModel.ConnectionString, _parameters, true)
						}
					};
					// GetSchema is synchronous with query "$"; BeforeNext runs this method through
					// Task.Run, so the request does not block the calling thread.
					Schema = schemaProvider.GetSchema(dataSource, new GrapeCity.ActiveReports.PageReportModel.Query { CommandText = (ExpressionInfo)"$" }, default(Credentials2));
					return Schema != null;
				}

				public async Task<StepResult> BeforeNext()
				{
					if (ExpressionExtensions.IsNullOrEmpty(Url))
					{
						return StepResult.CannotInstance(DataBindingWizardResources.WebApiRequestErrorTitle, DataBindingWizardResources.ConnectionError, DataBindingWizardResources.Error_UrlIsEmpty);
					}

					try
					{
						if (!await Task.Run(() => LoadSchema(_services.SchemaProvider)))
						{
							return StepResult.CannotInstance(DataBindingWizardResources.WebApiRequestErrorTitle, DataBindingWizardResources.ConnectionError, DataBindingWizardResources.Error_CantGetTheSchema);
						}
					}
					catch (Exception ex)
					{
						return StepResult.CannotInstance(DataBindingWizardResources.WebApiRequestErrorTitle, DataBindingWizardResources.ConnectionError, ex.Message);
					}
					return StepResult.CanInstance;
				}
			}

			/// <summary>
			/// XML file page with an optional XSLT file. Both URIs are checked, then a test
			/// connection, then a schema load stored in Schema.
			/// </summary>
			public sealed class XmlConnection : WizardStepBase<XmlConnectionViewModel2>, IValidatingStep
			{
				private readonly IEnumerable<ParameterViewModel2> _parameters;
				private readonly IWizardDataService _services;
				private readonly IDataSetValidator _validator;

				public XmlConnection(Action<Action<ParameterInfo>, string> openConnectionStringBuilder, IEnumerable<ParameterViewModel2> parameters, IDataSetValidator validator, IWizardDataService services)
					: base(new XmlConnectionViewModel2(openConnectionStringBuilder))
				{
					_parameters = parameters ?? throw new ArgumentNullException(nameof(parameters));
					_validator = validator ?? throw new ArgumentNullException(nameof(validator));
					// Unlike parameters and validator, services is stored without a null check.
					_services = services;
				}

				public async Task<DataSchema> LoadSchema()
				{
					var dataSource = new GrapeCity.ActiveReports.PageReportModel.DataSource
					{
						ConnectionProperties = new GrapeCity.ActiveReports.PageReportModel.ConnectionProperties
						{
							DataProvider = "XML",
							ConnectString = ConnectionString
						}
					};
					// The schema is kept in the Schema property, and BeforeNext treats a null
					// return as failure.
					Schema = await _services.GetSchemaAsync(dataSource, default(Credentials2), _parameters);
					return Schema;
				}

				private ExpressionInfo EvaluateExpression(string expression)
				{
					// ConnectionString, Uri and XsltUri all evaluate their view model text this
					// way on every read.
					return ParameterSubstitutor.SubstituteParameters((ExpressionInfo)expression, _parameters, true);
				}

				internal ExpressionInfo ConnectionString => EvaluateExpression(ViewModel.ConnectionString);

				internal ExpressionInfo Uri => EvaluateExpression(ViewModel.Uri);

				internal ExpressionInfo XsltUri => EvaluateExpression(ViewModel.XsltUri);

				public DataSchema Schema { get; private set; }

				public override bool CanGoNext()
				{
					var isValid = !ExpressionExtensions.IsNullOrEmpty(Uri) && ExpressionExtensions.IsValid(Uri);
					// An XSLT URI is optional but must be a valid expression once entered. E.g. a
					// valid Uri with an empty XSLT gives true; a valid Uri with a non-empty
					// invalid XSLT gives false.
					if (!ExpressionExtensions.IsNullOrEmpty(XsltUri))
					{
						isValid = isValid && !ExpressionExtensions.IsNullOrEmpty(XsltUri) && ExpressionExtensions.IsValid(XsltUri);
					}
					return isValid;
				}

				public async Task<StepResult> BeforeNext()
				{
					if (ExpressionExtensions.IsNullOrEmpty(Uri))
					{
						return StepResult.CannotInstance(DataBindingWizardResources.XmlConnectionTitle, DataBindingWizardResources.ConnectionError, DataBindingWizardResources.Error_XmlPathIsEmpty);
					}

					try
					{
						if (!_validator.ValidateResource((string)Uri))
						{
							return StepResult.CannotInstance(DataBindingWizardResources.XmlConnectionTitle, DataBindingWizardResources.ConnectionError, DataBindingWizardResources.XmlFileNotFound);
						}

						// The XSLT resource is checked only when an XSLT URI was given.
						if (!ExpressionExtensions.IsNullOrEmpty(XsltUri) && !_validator.ValidateResource((string)XsltUri))
						{
							return StepResult.CannotInstance(DataBindingWizardResources.XmlConnectionTitle, DataBindingWizardResources.ConnectionError, DataBindingWizardResources.XsltFileNotFound);
						}

						var result = await _services.TestConnectionAsync(DataSourceDescriptor.XML.Provider, (string)ConnectionString, _validator);
						if (result != null && !result.IsSuccess)
						{
							return StepResult.CannotInstance(DataBindingWizardResources.XmlConnectionTitle, DataBindingWizardResources.ConnectionError, result.ErrorMessage);
						}

						if (await LoadSchema() == null)
						{
							return StepResult.CannotInstance(DataBindingWizardResources.XmlConnectionTitle, DataBindingWizardResources.ConnectionError, DataBindingWizardResources.Error_CantGetTheSchema);
						}
					}
					catch (Exception ex)
					{
						return StepResult.CannotInstance(DataBindingWizardResources.XmlConnectionTitle, DataBindingWizardResources.ConnectionError, ex.Message);
					}
					return StepResult.CanInstance;
				}
			}

			public sealed partial class XmlDataSets : WizardStepBase<QueryDataSetsViewModel>, IValidatingStep, IFinishableStep, ISkipOnBackStep
			{
				private bool Validate()
				{
					return ViewModel.DataSets.Items.Any(dataSet => !string.IsNullOrEmpty(dataSet.Query));
				}

				public override bool CanGoNext() => Validate();

				public override bool CanFinish() => Validate();

				public async Task<StepResult> BeforeNext()
				{
					foreach (var dataSet in ViewModel.DataSets.Items)
					{
						await dataSet.ValidateAsync();
						if (!dataSet.IsValidated)
						{
							return StepResult.CannotSilentlyInstance;
						}
					}
					return StepResult.CanInstance;
				}
			}

			/// <summary>
			/// Page setup page. Finish and BeforeNext both require a valid paper size within
			/// inclusive inch limits: width 2 to 160, height 2 to 1000.
			/// </summary>
			public sealed class PageSettingsStep : WizardStepBase<PageSettingsModel2>, IFinishableStep, IValidatingStep
			{
				private PageSettingsModel2 viewModel;
				private const float minHeight = 2f;
				private const float maxHeight = 1000f;
				private const float minWidth = 2f;
				private const float maxWidth = 160f;

				public PageSettingsStep(PageSettingsModel2 viewModel) : base(viewModel)
				{
					this.viewModel = viewModel;
				}

				/// <summary>
				/// A new PageSettingsModel is built on every read, with the paper size taken from
				/// GetPaperSize.
				/// </summary>
				internal PageSettingsModel PageSettings => new PageSettingsModel
				{
					Orientation = viewModel.Orientation,
					IncludePageFooter = viewModel.IncludePageFooter,
					IncludePageHeader = viewModel.IncludePageHeader,
					MarginValue = viewModel.MarginValue,
					PaperSize = viewModel.GetPaperSize(),
					ShowCurrentDate = viewModel.ShowCurrentDate,
					ShowPageNumbers = viewModel.ShowPageNumbers,
					ShowReportName = viewModel.ShowReportName
				};

				public override bool CanFinish()
				{
					var paperSize = viewModel.GetPaperSize();
					var width = paperSize.Width.ToInches();
					var height = paperSize.Height.ToInches();
					// E.g. 8.5 × 11 inches passes, while a width of 200 inches or an invalid size
					// disables Finish.
					return paperSize.Width.IsValid && paperSize.Height.IsValid
						&& width >= minWidth && width <= maxWidth
						&& height >= minHeight && height <= maxHeight;
				}

				public async Task<StepResult> BeforeNext()
				{
					// Width is checked before height, so a page with both out of range reports
					// only the width error, formatted with the limits.
					var width = PageSettings.PaperSize.Width;
					var widthInches = width.ToInches();
					if (!width.IsValid || widthInches < minWidth || widthInches > maxWidth)
					{
						return StepResult.CannotInstance(
							DataBindingWizardResources.PageSettingsErrorTitle,
							DataBindingWizardResources.PageSettingsPageSizeError,
							string.Format(DataBindingWizardResources.PageSettingsIncorrectWidthError, minWidth, maxWidth));
					}

					// PageSettings is read again here, so the height comes from a freshly built
					// model.
					var height = PageSettings.PaperSize.Height;
					var heightInches = height.ToInches();
					if (!height.IsValid || heightInches < minHeight || heightInches > maxHeight)
					{
						return StepResult.CannotInstance(
							DataBindingWizardResources.PageSettingsErrorTitle,
							DataBindingWizardResources.PageSettingsPageSizeError,
							string.Format(DataBindingWizardResources.PageSettingsIncorrectHeightError, minHeight, maxHeight));
					}
					return StepResult.CanInstance;
				}
			}

			/// <summary>
			/// Final theme page: Next is always disabled and Finish uses the base default of true.
			/// </summary>
			public sealed class ReportColors : WizardStepBase<ThemePreviewViewModel>, IFinalStep
			{
				public ReportColors(ThemePreviewViewModel viewModel) : base(viewModel)
				{
				}

				public override bool CanGoNext() => false;
			}

			public sealed class SampleReportStep : WizardStepBase<SampleReportsViewModel>, IFinalStep
			{
				private readonly SampleReportsViewModel _viewModel;

				public override bool CanGoNext() => false;

				public override bool CanFinish()
				{
					// Finish requires a selected sample whose Path exists on disk at the moment
					// the command state is evaluated.
					return _viewModel.SelectedReport.HasValue && File.Exists(_viewModel.SelectedReport.Value.Path);
				}

				public SampleReportStep(SampleReportsViewModel viewModel) : base(viewModel)
				{
					_viewModel = viewModel;
				}
			}

			public sealed class NewReport : WizardStepBase<ReportTypeButtonGroup>, IFinishableStep, IHelpLinkStep
			{
				private readonly ReportTypeButtonGroup _viewModel;

				public string HelpButtonLink => DataBindingWizardResources.HelpButtonLink;

				public NewReport(ReportTypeButtonGroup viewModel) : base(viewModel)
				{
					_viewModel = viewModel;
				}

				/// <summary>
				/// Finish is allowed for every report type except SampleReport.
				/// </summary>
				public override bool CanFinish() => _viewModel.ReportType != ReportWizardReportType.SampleReport;

				/// <summary>
				/// Next needs a report type other than the enum default.
				/// </summary>
				public override bool CanGoNext() => _viewModel.ReportType != default(ReportWizardReportType);
			}

			/// <summary>
			/// Read-only view of SqlConnection's connection choice that does not depend on its
			/// generic connection type.
			/// </summary>
			public interface ISqlConnection
			{
				bool FromConfig { get; }
				string ConnectionStringName { get; }
				IConnectionSettings DsViewModel { get; }
			}
		}
	}
}
