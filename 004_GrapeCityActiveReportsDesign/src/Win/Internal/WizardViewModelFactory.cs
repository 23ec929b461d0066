/*
 * Builds the view models for the designer's wizards. Instance methods derive the map from data
 * sets to fields, using the service provider and the report held by the factory. They then hand
 * that map to the table, tablix, chart or data region wizard. Static overloads take an already
 * built map or data set definitions instead. The new report wizard overloads assemble the offered
 * report types and the data providers allowed by the design configuration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.Configuration;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class WizardViewModelFactory
	{
		private readonly WizardServices _wizardService;

		private readonly Report _report;

		public WizardViewModelFactory(WizardServices wizardService, Report report)
		{
			// Both dependencies are required up front because every instance method uses them to
			// build the field map.
			_wizardService = wizardService ?? throw new ArgumentNullException("wizardService");
			_report = report ?? throw new ArgumentNullException("report");
		}

		private ReportItemWizardSettings CreateReportItemWizardViewModelSettings(IEnumerable<IDataSet> dataSets)
		{
			return new ReportItemWizardSettings(GetDataSetMap(dataSets));
		}

		/// <summary>
		/// Passes the factory's service provider and report to DataSetFieldMapper together with the
		/// data sets.
		/// </summary>
		private Dictionary<DataSetFieldMapper.DataSetDescriptor, ISchemaField[]> GetDataSetMap(IEnumerable<IDataSet> dataSets)
		{
			return DataSetFieldMapper.GetDataSetFieldsMap(dataSets, _wizardService.ServiceProvider, _report);
		}

		public DataRegionWizard CreateDataRegionWizardViewModel(IEnumerable<IDataSet> dataSets, IEnumerable<ParameterItem> parameters, bool isDndApiCall = false)
		{
			// Unlike the table, tablix and chart methods, the data region wizard gets
			// DataRegionWizardSettings2, which also carries isDndApiCall.
			return new DataRegionWizard(_wizardService, new DataRegionWizardSettings2(GetDataSetMap(dataSets), isDndApiCall), parameters);
		}

		public TableWizardViewModel CreateTableWizardViewModel(IEnumerable<IDataSet> dataSets)
		{
			return new TableWizardViewModel(_wizardService, CreateReportItemWizardViewModelSettings(dataSets));
		}

		public TablixWizardViewModel CreateTablixWizardViewModel(IEnumerable<IDataSet> dataSets)
		{
			return new TablixWizardViewModel(_wizardService, CreateReportItemWizardViewModelSettings(dataSets));
		}

		public ChartWizard CreateChartWizardViewModel(IEnumerable<IDataSet> dataSets)
		{
			return new ChartWizard(_wizardService, CreateReportItemWizardViewModelSettings(dataSets));
		}

		/// <summary>
		/// Report types come from the designer's type list plus the sample and image options, and
		/// data providers are filtered by configuration.
		/// </summary>
		public static ReportWizard2 CreateNewReportWizardViewModel(IDataWizardService wizardServices, DataSourceDescriptor[] dataProviders, bool allowStringsFromConfig, bool allowReportFromImage, bool allowSampleReportWithOldConfig)
		{
			DataBindingWizardOptions settings = new DataBindingWizardOptions(allowStringsFromConfig, GetFilteredByConfigDataProviders(wizardServices.ServiceProvider, dataProviders), GetReportOptions(allowReportFromImage, allowSampleReportWithOldConfig));
			return new ReportWizard2(wizardServices, settings);
		}

		public static ReportWizard2 CreateNewReportWizardViewModel(IDataWizardService wizardServices, DataSourceDescriptor[] dataProviders, bool allowStringsFromConfig, IEnumerable<ReportWizardReportType> reportTypes)
		{
			// Every supplied report type is offered as available with no hint; the sample and
			// image options of the other overload are not added.
			List<ReportOption> reportOptions = (from t in reportTypes
				select new ReportOption(t, isAvailable: true, null)).ToList();
			DataBindingWizardOptions settings = new DataBindingWizardOptions(allowStringsFromConfig, GetFilteredByConfigDataProviders(wizardServices.ServiceProvider, dataProviders), reportOptions);
			return new ReportWizard2(wizardServices, settings);
		}

		public static DataRegionWizard CreateDataRegionWizardViewModel(IDataWizardService wizardServices, DataSetDefinition[] dataSets, DataSourceInfo dataSource, ExpressionBuilder expressionBuilder, IEnumerable<ParameterItem> parameters)
		{
			// These settings are built from the data set definitions and the data source rather
			// than from a precomputed field map.
			return new DataRegionWizard(wizardServices, new DataRegionWizardSettings2(wizardServices, dataSets, dataSource, expressionBuilder), parameters);
		}

		public static TableWizardViewModel CreateTableWizardViewModel(WizardServices wizardServices, Dictionary<DataSetFieldMapper.DataSetDescriptor, ISchemaField[]> dataSetFields)
		{
			return new TableWizardViewModel(wizardServices, new ReportItemWizardSettings(dataSetFields));
		}

		public static TablixWizardViewModel CreateTablixWizardViewModel(WizardServices wizardServices, Dictionary<DataSetFieldMapper.DataSetDescriptor, ISchemaField[]> dataSetFields)
		{
			return new TablixWizardViewModel(wizardServices, new ReportItemWizardSettings(dataSetFields));
		}

		public static ChartWizard CreateChartWizardViewModel(WizardServices wizardServices, Dictionary<DataSetFieldMapper.DataSetDescriptor, ISchemaField[]> dataSetFields)
		{
			return new ChartWizard(wizardServices, new ReportItemWizardSettings(dataSetFields));
		}

		public static AIBasedDataRegionWizard CreateAIBasedWizardViewModel(WizardServices wizardServices, Dictionary<DataSetFieldMapper.DataSetDescriptor, ISchemaField[]> dataSetFields, bool isDndApiCall, bool useCache)
		{
			// isDndApiCall goes through the two-argument settings constructor, while useCache goes
			// to the wizard itself.
			return new AIBasedDataRegionWizard(wizardServices, new ReportItemWizardSettings(dataSetFields, isDndApiCall), useCache);
		}

		private static IEnumerable<ReportOption> GetReportOptions(bool allowReportFromImage, bool allowSampleReportWithOldConfig)
		{
			DesignerReportTypeProvider reportTypeProvider = new DesignerReportTypeProvider(null);
			IEnumerable<ReportTypes> reportTypes = reportTypeProvider.GetReportTypes();
			List<ReportOption> list = new List<ReportOption>();
			// Each designer report type is mapped to a wizard report type and offered as
			// available.
			foreach (ReportTypes item in reportTypes)
			{
				ReportWizardReportType type = ReportTypeMapper.MapReportType(item);
				list.Add(new ReportOption(type, isAvailable: true, null));
			}
			// The sample report is added only when allowed and not already produced by the
			// mapping, so it never appears twice in the list.
			if (allowSampleReportWithOldConfig && !list.Any((ReportOption reportType) => reportType.ReportType == ReportWizardReportType.SampleReport))
			{
				list.Add(new ReportOption(ReportWizardReportType.SampleReport, isAvailable: true, null));
			}
			// The image option is always listed last; allowReportFromImage only decides whether it
			// is available, and it carries a hint link about setting credentials.
			list.Add(new ReportOption(ReportWizardReportType.ReportFromImage, allowReportFromImage, new HintLink(DataBindingWizardResources.SetCredentialsHint, DataBindingWizardResources.ReportFromImageCredentialsHintLink, DataBindingWizardResources.ReportFromImageCredentialsHintLinkText)));
			return list;
		}

		private static DataSourceDescriptor[] GetFilteredByConfigDataProviders(IServiceProvider serviceProvider, DataSourceDescriptor[] dataProviders)
		{
			// A missing service provider, configuration service or wizard data source
			// configuration yields null here.
			IEnumerable<DataSourceType> enumerable = (serviceProvider?.GetService(typeof(IDesignConfiguration)) as IDesignConfiguration)?.ReportWizardDataSourceTypesConfiguration?.DataSourceTypes;
			if (enumerable == null)
			{
				// With no configuration, every provider is offered unchanged.
				return dataProviders;
			}
			// Keeps providers whose Category is in the configured list, so an empty configured
			// list leaves none. Example: with two categories configured, providers of a third
			// category are dropped.
			return dataProviders.Where((DataSourceDescriptor dataProvider) => enumerable.Contains(dataProvider.Category)).ToArray();
		}
	}
}
