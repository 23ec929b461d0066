/*
 * Builds the view models that drive the table, tablix and other data wizards, plus the settings
 * and XML connection models they use. TableWizardViewModel and TablixWizardViewModel each begin
 * with a fields step built from a map of data set fields. Each time the user moves on,
 * BeforeNextAsync lets the shared WizardManager check the current step and then copies that step's
 * result into the Model. TryGetNextStep then reads the manager's CurrentStep to build the next
 * step. WizardViewModelFactory builds these view models either from report data sets, which it
 * maps to field dictionaries through DataSetSchemaMapper, or straight from field dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.Viewer.Common.Model;
using XmlConnectionString = GrapeCity.BI.Data.DataProviders.Xml.XmlConnectionString;
using ISchemaField = GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.ISchemaField;
using WizardSteps = GrapeCity.ActiveReports.Design.Win.Internal.WizardModel2.WizardSteps;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Table wizard sequence: fields, then grouping, then columns (skipped when no ungrouped fields
	/// remain), then report colors; results accumulate in a TableDataSettings instance.
	/// </summary>
	internal class TableWizardViewModel : IStepViewModel
	{
		/// <summary>
		/// Taken from the services at construction; both BeforeNextAsync and TryGetNextStep read
		/// its CurrentStep, so the two methods work on whichever step the manager currently shows.
		/// </summary>
		private WizardManager _wizardManager;
		private readonly IWizardContext _services;

		IReportWizardModel IStepViewModel.Model => Model;

		public WizardModel2.IWizardStep<INotifyPropertyChanged> FirstStep { get; private set; }

		public TableDataSettings Model { get; }


		public TableWizardViewModel(
			IWizardContext services,
			ReportItemWizardSettings modelSettings)
		{
			// Only DataSetFields is taken from modelSettings to build the first step; the settings
			// object itself is not kept.
			_services = services;
			_wizardManager = _services.WizardManager;
			Model = new TableDataSettings();
			FirstStep = GetFirstStep(modelSettings.DataSetFields);
		}

		public string GetFormTitle() => GrapeCity.ActiveReports.Design.DataBindingWizard.DataBindingWizardResources.TableWizardTitle;

		/// <summary>
		/// Does nothing, so going back leaves any result already saved into Model in place until
		/// that step is saved again.
		/// </summary>
		public void BeforeGoBack(WizardModel2.IWizardStep<INotifyPropertyChanged> model)
		{
		}

		public async Task<bool> BeforeNextAsync()
		{
			// The manager's own check runs first; on false nothing is saved and the wizard stays
			// on the current step. Resuming on the captured context keeps SaveStepResult on the
			// caller's context.
			var result = await _wizardManager.BeforeNextAsync().ConfigureAwait(continueOnCapturedContext: true);
			if (!result)
			{
				return false;
			}
			// CurrentStep is still the step being left here, because the next step is only built
			// later by TryGetNextStep.
			SaveStepResult(Model, _wizardManager.CurrentStep);
			return true;
		}

		public bool TryGetNextStep(out WizardModel2.IWizardStep<INotifyPropertyChanged> step)
		{
			// Stays null for any step not matched below, including ReportColors, so the method
			// returns false and the sequence ends there.
			step = null;

			switch (_wizardManager.CurrentStep)
			{
				case WizardSteps.TableFields tableFieldsViewModel:
					// Only the fields the user selected on the fields step reach the grouping
					// step.
					step = GetTableGroupingsStep(tableFieldsViewModel.ViewModel.SelectedFields);
					break;
				case WizardSteps.TableGrouping groupingViewModel:
					// The as-cast passes null when the manager is not an AlertManager.
					// GetTableColumnsStep returns null when every selected field is a grouping
					// field, and the ?? then jumps straight to the colors step.
					step = GetTableColumnsStep(groupingViewModel.ViewModel, _wizardManager as AlertManager)
						?? GetReportColorsStep(_services.ReportColorsProvider);
					break;
				case WizardSteps.TableColumns _:
					step = GetReportColorsStep(_services.ReportColorsProvider);
					break;
			}

			return step != null;
		}

		/// <summary>
		/// Each step type writes exactly one part of the settings and returns; steps of other types
		/// change nothing.
		/// </summary>
		private static void SaveStepResult(
			TableDataSettings modelSettings,
			WizardModel2.IWizardStep<INotifyPropertyChanged> step)
		{
			if (step is WizardSteps.TableColumns columnsViewModel)
			{
				modelSettings.TableColumnsSettings = columnsViewModel.TableColumnsSettings;
				return;
			}

			if (step is WizardSteps.TableGrouping groupingViewModel)
			{
				modelSettings.TableGroupingsSettings = groupingViewModel.TableGroupingsSettings;
				return;
			}

			if (step is WizardSteps.TableFields fieldsViewModel)
			{
				modelSettings.TableFieldsSettings = fieldsViewModel.FieldsSettingsModel;
				return;
			}

			if (step is WizardSteps.ReportColors colorsViewModel)
			{
				// When the columns step was skipped, TableColumnsSettings can still be null here;
				// an empty column list is put in its place before the styles are stored.
				if (modelSettings.TableColumnsSettings is null)
				{
					modelSettings.TableColumnsSettings = new ColumnsDefinition()
					{
						Columns = new List<GroupingColumnSettings>()
					};
				}
				modelSettings.StylesRootNode = colorsViewModel.ViewModel.GetStyleRootNode();
			}
		}

		private static WizardSteps.TableFields GetFirstStep(
			Dictionary<string, ISchemaField[]> fields)
			=> new WizardSteps.TableFields(new DataSetFieldsModel(fields));

		/// <summary>
		/// The report type chosen in Model is passed to the grouping layout together with the
		/// selected fields.
		/// </summary>
		private WizardSteps.TableGrouping GetTableGroupingsStep(
			IReadOnlyCollection<ISchemaField> fields)
			=> new WizardSteps.TableGrouping(new RowsLayoutModel(fields, Model.ReportType));

		private static WizardSteps.TableColumns GetTableColumnsStep(
			RowsLayoutModel tableGroupingsViewModel,
			AlertManager wizardManager)
		{
			// Keeps the selected fields whose Name matches no grouping's SourceFieldName, compared
			// case-insensitively in the invariant culture. If Groupings is null, the ?. yields
			// null and != true holds, so every selected field is kept. Example: selected Region,
			// Sales and Qty with a grouping on "region" leave Sales and Qty.
			var groupingFields = tableGroupingsViewModel.SelectedFields
				.Where(x => tableGroupingsViewModel.Groupings?.Items
					.Any(y => string.Equals(
						x.Name,
						y.SourceFieldName,
						StringComparison.InvariantCultureIgnoreCase)) != true)
				.ToList();
			// Every selected field is used for grouping, so there is nothing to place in columns
			// and the caller moves on to the colors step.
			if (!groupingFields.Any())
			{
				return null;
			}
			return new WizardSteps.TableColumns(new GroupingsViewModel(groupingFields, wizardManager));
		}

		private static WizardSteps.ReportColors GetReportColorsStep(IDataBindingWizardService reportColorsProvider)
			=> new WizardSteps.ReportColors(new ThemePreviewViewModel(reportColorsProvider, ReportItemType.Table));
	}

	/// <summary>
	/// Tablix wizard sequence: fields, then row grouping, then column grouping, then values, then
	/// report colors; results accumulate in a ChartDataSettings instance.
	/// </summary>
	internal class TablixWizardViewModel : IStepViewModel
	{
		private WizardManager _wizardManager;
		private readonly IWizardContext _services;

		IReportWizardModel IStepViewModel.Model => Model;

		public WizardModel2.IWizardStep<INotifyPropertyChanged> FirstStep { get; private set; }

		public ChartDataSettings Model { get; }


		public TablixWizardViewModel(
			IWizardContext services,
			ReportItemWizardSettings modelSettings)
		{
			_services = services;
			_wizardManager = _services.WizardManager;
			Model = new ChartDataSettings();
			FirstStep = GetFirstStep(modelSettings.DataSetFields);
		}

		public string GetFormTitle() => GrapeCity.ActiveReports.Design.DataBindingWizard.DataBindingWizardResources.TablixWizardTitle;

		public void BeforeGoBack(WizardModel2.IWizardStep<INotifyPropertyChanged> model)
		{
		}

		public async Task<bool> BeforeNextAsync()
		{
			var result = await _wizardManager.BeforeNextAsync().ConfigureAwait(continueOnCapturedContext: true);
			// SaveStepResult always returns true, so the result is simply the manager's answer.
			return result && SaveStepResult();
		}

		public bool TryGetNextStep(out WizardModel2.IWizardStep<INotifyPropertyChanged> step)
		{
			switch (_wizardManager.CurrentStep)
			{
				case WizardSteps.TablixFields tablixFieldsViewModel:
					step = GetTablixRowGroupingsStep(tablixFieldsViewModel.ViewModel.SelectedFields);
					break;
				case WizardSteps.TablixRowGrouping tablixRowGroupingViewModel:
					// RowGroupingsSettings was stored by SaveStepResult when BeforeNextAsync ran
					// on this step, so BeforeNextAsync must complete before this call. The column
					// and values steps receive the previous step model's Fields rather than a
					// selection.
					step = GetTablixColumnGroupingsStep(tablixRowGroupingViewModel.ViewModel.Fields, Model.RowGroupingsSettings.Groupings.Any());
					break;
				case WizardSteps.TablixColumnGrouping tablixColumnGroupingViewModel:
					step = GetTablixValuesStep(tablixColumnGroupingViewModel.ViewModel.Fields);
					break;
				case WizardSteps.TablixValues _:
					step = GetReportColorsStep(_services.ReportColorsProvider);
					break;
				default:
					// Any other step, including ReportColors, ends the sequence.
					step = null;
					break;
			}

			return step != null;
		}

		private bool SaveStepResult()
		{
			// Unlike the table version, the colors step stores only the style root and fills in no
			// default settings.
			switch (_wizardManager.CurrentStep)
			{
				case WizardSteps.TablixRowGrouping tablixRowGroupingViewModel:
					Model.RowGroupingsSettings = tablixRowGroupingViewModel.TablixRowGroupingsSettings;
					break;
				case WizardSteps.TablixColumnGrouping tablixColumnGroupingViewModel:
					Model.ColumnGroupingsSettings = tablixColumnGroupingViewModel.TablixColumnGroupingsSettings;
					break;
				case WizardSteps.TablixValues tablixValuesViewModel:
					Model.ValuesSettings = tablixValuesViewModel.TablixValuesSettingsModel;
					break;
				case WizardSteps.TablixFields fieldsViewModel:
					Model.FieldsSettings = fieldsViewModel.FieldsSettingsModel;
					break;
				case WizardSteps.ReportColors colorsViewModel:
					Model.StylesRootNode = colorsViewModel.ViewModel.GetStyleRootNode();
					break;
			}

			return true;
		}

		private static WizardSteps.TablixFields GetFirstStep(Dictionary<string, ISchemaField[]> fields)
				=> new WizardSteps.TablixFields(new DataSetFieldsModel(fields));

		private static WizardSteps.TablixValues
			GetTablixValuesStep(IEnumerable<ISchemaField> fields)
			=> new WizardSteps.TablixValues(new TablixValuesModel(fields));

		private WizardSteps.TablixRowGrouping
			GetTablixRowGroupingsStep(IEnumerable<ISchemaField> fields)
			=> new WizardSteps.TablixRowGrouping(new SteppedGroupingsModel(fields, Model.ReportType));

		private WizardSteps.TablixColumnGrouping GetTablixColumnGroupingsStep(
			IEnumerable<ISchemaField> fields, bool hasRowGroupings)
			=> new WizardSteps.TablixColumnGrouping(new TotalsLayoutModel(fields, Model.ReportType), hasRowGroupings);

		private static WizardSteps.ReportColors GetReportColorsStep(IDataBindingWizardService reportColorsProvider)
			=> new WizardSteps.ReportColors(new ThemePreviewViewModel(reportColorsProvider, ReportItemType.Tablix));
	}

	/// <summary>
	/// Represents a base view model settings for report wizards.
	/// </summary>
	internal class ReportItemWizardSettings
	{
		/// <summary>
		/// Gets an actual data fields grouped by data sources or data sets.
		/// </summary>
		public Dictionary<string, ISchemaField[]> DataSetFields { get; }

		public ReportItemWizardSettings(Dictionary<string, ISchemaField[]> dataSetFields)
		{
			DataSetFields = dataSetFields;
		}
	}

	/// <summary>
	/// Instance methods use the services and report given to the constructor; the static overloads
	/// take everything as arguments and need no instance.
	/// </summary>
	internal class WizardViewModelFactory
	{
		private readonly IWizardContext _wizardService;
		private readonly GrapeCity.ActiveReports.PageReportModel.Report _report;

		public WizardViewModelFactory(
			IWizardContext wizardService,
			GrapeCity.ActiveReports.PageReportModel.Report report)
		{
			// Both dependencies are required, so instance methods never see a null service or
			// report.
			_wizardService = wizardService ?? throw new ArgumentNullException(nameof(wizardService));
			_report = report ?? throw new ArgumentNullException(nameof(report));
		}

		private ReportItemWizardSettings
			CreateReportItemWizardViewModelSettings(
			IEnumerable<GrapeCity.ActiveReports.PageReportModel.IDataSet> dataSets)
		{
			return new ReportItemWizardSettings(GetDataSetMap(dataSets));
		}

		/// <summary>
		/// Builds a new map on every call: each Create method reads the data set schemas again
		/// through DataSetSchemaMapper, using the service provider and the report.
		/// </summary>
		private Dictionary<string, ISchemaField[]> GetDataSetMap(
			IEnumerable<
			GrapeCity.ActiveReports.PageReportModel.IDataSet>
			dataSets)
			=> DataSetSchemaMapper.GetDataSetFieldsMap(
				dataSets,
				_wizardService.ServiceProvider,
				_report);

		public DataRegionViewModel CreateDataRegionWizardViewModel(
			IEnumerable<GrapeCity.ActiveReports.PageReportModel.IDataSet> dataSets,
			IEnumerable<ParameterViewModel2> reportItemSchemaFields)
		{
			// Uses the dictionary constructor of DataRegionWizardSettings, so NeedUpdate starts
			// false and the service properties stay null.
			return new DataRegionViewModel(
				_wizardService,
				new DataRegionWizardSettings(GetDataSetMap(dataSets)),
				reportItemSchemaFields);
		}

		public TableWizardViewModel CreateTableWizardViewModel(
			IEnumerable<
			GrapeCity.ActiveReports.PageReportModel.IDataSet>
			dataSets)
			=> new TableWizardViewModel(
				_wizardService,
				CreateReportItemWizardViewModelSettings(dataSets));

		public TablixWizardViewModel CreateTablixWizardViewModel(
			IEnumerable<
			GrapeCity.ActiveReports.PageReportModel.IDataSet>
			dataSets)
			=> new TablixWizardViewModel(
				_wizardService,
				CreateReportItemWizardViewModelSettings(dataSets));

		public ChartWizard CreateChartWizardViewModel(
			IEnumerable<
			GrapeCity.ActiveReports.PageReportModel.IDataSet>
			dataSets)
			=> new ChartWizard(
				_wizardService,
				CreateReportItemWizardViewModelSettings(dataSets));

		public static ReportWizardViewModel CreateNewReportWizardViewModel(
			IWizardDataService dataService,
			DataSourceDescriptor[] dataSources,
			bool allowDataSourceCreation,
			bool includeSampleReport)
		{
			// The report type list comes from the default configuration, with the sample report
			// optionally added after it.
			var options = new ReportWizardOptions(allowDataSourceCreation, dataSources, GetReportTypes(includeSampleReport));
			return new ReportWizardViewModel(dataService, options);
		}

		public static ReportWizardViewModel CreateNewReportWizardViewModel(
			IWizardDataService dataService,
			DataSourceDescriptor[] dataSources,
			bool allowDataSourceCreation,
			IEnumerable<ReportWizardReportType> reportTypes)
		{
			// The caller's report types are used as given, with no configured defaults added.
			var options = new ReportWizardOptions(allowDataSourceCreation, dataSources, reportTypes);
			return new ReportWizardViewModel(dataService, options);
		}

		public static DataRegionViewModel CreateDataRegionWizardViewModel(
			IWizardDataService services,
			DataSetNode[] dataSets,
			GrapeCity.ActiveReports.PageReportModel.DataSource dataSource,
			ExpressionBuilder2 expressionBuilder,
			IEnumerable<ParameterViewModel2> reportItemSchemaFields)
			=> new DataRegionViewModel(
				services,
				new DataRegionWizardSettings(services, dataSets, dataSource, expressionBuilder),
				reportItemSchemaFields);

		public static TableWizardViewModel CreateTableWizardViewModel(
			IWizardContext services,
			Dictionary<string, ISchemaField[]> dataSetFields)
			=> new TableWizardViewModel(services, new ReportItemWizardSettings(dataSetFields));

		public static TablixWizardViewModel CreateTablixWizardViewModel(
			IWizardContext services,
			Dictionary<string, ISchemaField[]> dataSetFields)
			=> new TablixWizardViewModel(services, new ReportItemWizardSettings(dataSetFields));

		public static ChartWizard CreateChartWizardViewModel(
			IWizardContext services,
			Dictionary<string, ISchemaField[]> dataSetFields)
			=> new ChartWizard(services, new ReportItemWizardSettings(dataSetFields));

		/// <summary>
		/// Each configured type is mapped in order and SampleReport is appended last when
		/// requested. Example: two configured types with includeSampleReport true give three
		/// entries, the sample being third.
		/// </summary>
		private static IEnumerable<ReportWizardReportType> GetReportTypes(bool includeSampleReport)
		{
			var configurator = new DefaultReportTypeConfigurator(null);
			IEnumerable<GrapeCity.ActiveReports.ReportsCore.Configuration.ReportTypes> configuredTypes = configurator.GetReportTypes();
			var reportTypes = new List<ReportWizardReportType>();
			foreach (var configuredType in configuredTypes)
			{
				reportTypes.Add(ReportTypeMapper.MapReportType(configuredType));
			}
			if (includeSampleReport)
			{
				reportTypes.Add(ReportWizardReportType.SampleReport);
			}
			return reportTypes;
		}
	}

	/// <summary>
	/// Represents an XML DS model.
	/// </summary>
	internal class XmlConnectionViewModel2 : ActiveModel
	{
		/// <summary>
		/// ConnectionString reads these backing fields directly and builds a new
		/// XmlConnectionString on every read.
		/// </summary>
		private string _uri;
		private string _xsltUri;
		/// <summary>
		/// Receives an action that applies the chosen parameter, plus the name of the property
		/// being set; the callback decides when, or whether, that action runs.
		/// </summary>
		private Action<Action<ParameterInfo>, string> _selectParameterFn;

		public XmlConnectionViewModel2(
			Action<Action<ParameterInfo>, string> selectParameterFn)
			=> _selectParameterFn = selectParameterFn;

		/// <summary>
		/// Validate property.
		/// </summary>
		public bool Validate(string propertyName, string value)
		{
			// Only Uri is required; null, empty or whitespace-only values fail. XsltUri and any
			// other name always pass.
			switch (propertyName)
			{
				case nameof(Uri):
					return !string.IsNullOrWhiteSpace(value);
				default:
					return true;
			}
		}

		/// <summary>
		/// Gets and sets XML-file path.
		/// </summary>
		public string Uri
		{
			get => _uri;
			set => SetProperty(() => Uri, ref _uri, value);
		}

		/// <summary>
		/// Gets and sets transformation file path.
		/// </summary>
		public string XsltUri
		{
			get => _xsltUri;
			set => SetProperty(() => XsltUri, ref _xsltUri, value);
		}

		/// <summary>
		/// Selects parameter value to be set as the <see cref="Uri"/> property value.
		/// </summary>
		public void SelectFilePathParameter()
			=> _selectParameterFn(
				parameter =>
				{
					// The parameter's DisplayValue becomes the Uri, going through the property
					// setter.
					Uri = parameter.DisplayValue;
				},
				nameof(Uri));

		/// <summary>
		/// Selects parameter value to be set as the <see cref="XsltUri"/> property value.
		/// </summary>
		public void SelectTransformationPathParameter()
			=> _selectParameterFn(
				parameter =>
				{
					XsltUri = parameter.DisplayValue;
				},
				nameof(XsltUri));

		/// <summary>
		/// Gets connection string.
		/// </summary>
		public string ConnectionString => new XmlConnectionString
		{
			Uri = _uri,
			XsltUri = _xsltUri
		}.ToString();
	}

	/// <summary>
	/// Holds either a ready field map (dictionary constructor) or the services, data sets, data
	/// source and expression builder used to obtain one (services constructor), with NeedUpdate
	/// telling which case applies.
	/// </summary>
	internal class DataRegionWizardSettings
	{
		/// <summary>
		/// The dictionary constructor writes this field directly, bypassing the setter, so
		/// NeedUpdate keeps its default of false.
		/// </summary>
		private Dictionary<string, ISchemaField[]> _fields;

		/// <summary>
		/// Gets services, provided to wizard viewmodel.
		/// </summary>
		public IWizardDataService ReportServices
		{
			get;
		}

		/// <summary>
		/// Gets available datasets.
		/// </summary>
		public DataSetNode[] DataSets
		{
			get;
		}

		/// <summary>
		/// Gets the data source.
		/// </summary>
		public GrapeCity.ActiveReports.PageReportModel.DataSource DataSource
		{
			get;
		}

		/// <summary>
		/// Gets the expression builder.
		/// </summary>
		public ExpressionBuilder2 ExpressionBuilder
		{
			get;
		}

		/// <summary>
		/// Gets or private sets a value indicating whether the <see cref="DataSetFields"/> should be updated.
		/// </summary>
		public bool NeedUpdate
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets or sets fields of available datasets.
		/// </summary>
		public Dictionary<string, ISchemaField[]> DataSetFields
		{
			get => _fields;
			set
			{
				_fields = value;
				// Any assignment through the property, null included, marks the fields as current.
				NeedUpdate = false;
			}
		}

		/// <summary>
		/// Initalize a new instance of <see cref="DataRegionWizardSettings"/> class.
		/// </summary>
		public DataRegionWizardSettings(
			Dictionary<string, ISchemaField[]> dataSetFields) => this._fields = dataSetFields;

		/// <summary>
		/// Initalize a new instance of <see cref="DataRegionWizardSettings"/> class.
		/// </summary>
		public DataRegionWizardSettings(
			IWizardDataService services,
			DataSetNode[] datasets,
			GrapeCity.ActiveReports.PageReportModel.DataSource dataSource,
			ExpressionBuilder2 expressionBuilder)
		{
			// Fields are not loaded yet in this mode: _fields stays null and NeedUpdate stays true
			// until DataSetFields is assigned.
			NeedUpdate = true;
			ReportServices = services;
			DataSets = datasets;
			DataSource = dataSource;
			ExpressionBuilder = expressionBuilder;
		}
	}
}
