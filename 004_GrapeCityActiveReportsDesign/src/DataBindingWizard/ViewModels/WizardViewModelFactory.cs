/*
 * Creates the view models for the data binding and report wizards. Instance methods take data sets
 * and turn them into a map from data set descriptor to schema fields, using the stored service and
 * report. They then wrap that map in settings for the table, tablix, chart or data region wizard,
 * while the static overloads take a ready map or other inputs instead. The new-report wizard
 * methods also build the list of report type options, and they narrow the data providers to the
 * categories allowed by the design configuration when such a list is configured.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.CommonTools;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.WizardViewModels;
using GrapeCity.ActiveReports.Design.Configuration;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.Tools;
using ModelReport = GrapeCity.ActiveReports.PageReportModel.Report;
using ModelDataSet = GrapeCity.ActiveReports.PageReportModel.IDataSet;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
    internal class WizardViewModelFactory
    {
        private readonly IDataWizardService _wizardService;
        private readonly ModelReport _report;

        public WizardViewModelFactory(IDataWizardService wizardService, ModelReport report)
        {
            // Both are required because every instance method uses them to build the field map.
            _wizardService = wizardService ?? throw new ArgumentNullException(nameof(wizardService));
            _report = report ?? throw new ArgumentNullException(nameof(report));
        }

        private ReportItemWizardViewModelSettings CreateReportItemWizardViewModelSettings(IEnumerable<ModelDataSet> dataSets)
        {
            return new ReportItemWizardViewModelSettings(GetDataSetMap(dataSets));
        }

        /// <summary>
        /// Called once for each created wizard, with the data sets passed to that wizard.
        /// </summary>
        private Dictionary<DataSetFieldsMapProvider.DataSetDescriptor, ISchemaField[]> GetDataSetMap(IEnumerable<ModelDataSet> dataSets)
        {
            return DataSetFieldsMapProvider.GetDataSetFieldsMap(dataSets, _wizardService.ServiceProvider, _report);
        }

        public DataRegionWizardViewModel CreateDataRegionWizardViewModel(
            IEnumerable<ModelDataSet> dataSets,
            IEnumerable<ParameterViewModel> parameters,
            bool isDndApiCall = false)
        {
            // Only this instance method forwards isDndApiCall; the table, tablix and chart methods
            // use settings where it is false.
            return new DataRegionWizardViewModel(_wizardService,
                new DataRegionWizardViewModelSettings(GetDataSetMap(dataSets), isDndApiCall), parameters);
        }

        public TableWizardViewModel CreateTableWizardViewModel(IEnumerable<ModelDataSet> dataSets)
        {
            return new TableWizardViewModel(_wizardService, CreateReportItemWizardViewModelSettings(dataSets));
        }

        public TablixWizardViewModel CreateTablixWizardViewModel(IEnumerable<ModelDataSet> dataSets)
        {
            return new TablixWizardViewModel(_wizardService, CreateReportItemWizardViewModelSettings(dataSets));
        }

        public ChartWizardViewModel CreateChartWizardViewModel(IEnumerable<ModelDataSet> dataSets)
        {
            return new ChartWizardViewModel(_wizardService, CreateReportItemWizardViewModelSettings(dataSets));
        }

        public static ReportWizardViewModel CreateNewReportWizardViewModel(
            IReportWizardService wizardServices,
            DataSourceDescriptor[] dataProviders,
            bool allowStringsFromConfig,
            bool allowReportFromImage,
            bool allowSampleReportWithOldConfig)
        {
            // The report options come from the configured report types, plus the sample and
            // from-image entries added by GetReportOptions.
            var wizardSettings = new ReportWizardSettings(
                allowStringsFromConfig,
                GetFilteredByConfigDataProviders(wizardServices.ServiceProvider, dataProviders),
                GetReportOptions(allowReportFromImage, allowSampleReportWithOldConfig));
            return new ReportWizardViewModel(wizardServices, wizardSettings);
        }

        public static ReportWizardViewModel CreateNewReportWizardViewModel(IReportWizardService wizardServices, DataSourceDescriptor[] dataProviders, bool allowStringsFromConfig,
            IEnumerable<ReportWizardReportType> reportTypes)
        {
            // Here the options are exactly the given types, one option per type in the given
            // order, with no sample or from-image entries added; repeated types give repeated
            // options.
            var reportOptions = reportTypes.Select(t => new ReportWizardOption(t)).ToList();
            var wizardSettings = new ReportWizardSettings(allowStringsFromConfig, GetFilteredByConfigDataProviders(wizardServices.ServiceProvider, dataProviders), reportOptions);
            return new ReportWizardViewModel(wizardServices, wizardSettings);
        }

        public static DataRegionWizardViewModel CreateDataRegionWizardViewModel(
            IReportWizardService wizardServices,
            DataSetModel[] dataSets,
            DataSourceModel dataSource,
            ViewModels.Common.IExpressionBuilder expressionBuilder,
            IEnumerable<ParameterViewModel> parameters
        )
        {
            // This overload builds its settings from data set and data source models and an
            // expression builder rather than from a field map.
            return new DataRegionWizardViewModel(wizardServices,
                new DataRegionWizardViewModelSettings(wizardServices, dataSets, dataSource, expressionBuilder),
                parameters);
        }

        public static TableWizardViewModel CreateTableWizardViewModel(IDataWizardService wizardServices,
            Dictionary<DataSetFieldsMapProvider.DataSetDescriptor, ISchemaField[]> dataSetFields)
        {
            return new TableWizardViewModel(wizardServices, new ReportItemWizardViewModelSettings(dataSetFields));
        }

        public static TablixWizardViewModel CreateTablixWizardViewModel(IDataWizardService wizardServices,
            Dictionary<DataSetFieldsMapProvider.DataSetDescriptor, ISchemaField[]> dataSetFields)
        {
            return new TablixWizardViewModel(wizardServices, new ReportItemWizardViewModelSettings(dataSetFields));
        }

        public static ChartWizardViewModel CreateChartWizardViewModel(
            IDataWizardService wizardServices,
            Dictionary<DataSetFieldsMapProvider.DataSetDescriptor, ISchemaField[]> dataSetFields)
        {
            return new ChartWizardViewModel(wizardServices, new ReportItemWizardViewModelSettings(dataSetFields));
        }

        public static AIBasedWizardViewModel CreateAIBasedWizardViewModel(
            IDataWizardService wizardServices,
            Dictionary<DataSetFieldsMapProvider.DataSetDescriptor, ISchemaField[]> dataSetFields,
            bool isDndApiCall,
            bool useCache)
        {
            // The AI-based wizard receives isDndApiCall in its settings, and useCache goes to the
            // view model itself.
            return new AIBasedWizardViewModel(wizardServices, new ReportItemWizardViewModelSettings(dataSetFields, isDndApiCall), useCache);
        }

        private static IEnumerable<ReportWizardOption> GetReportOptions(bool allowReportFromImage, bool allowSampleReportWithOldConfig)
        {
            // The configurator is created with a null argument, and its report types are mapped
            // one by one into options, keeping their order.
            var reportTypesConfigurator = new ReportTypesConfigurator(null);
            var reportTypes = reportTypesConfigurator.GetReportTypes();

            var options = new List<ReportWizardOption>();
            foreach (var type in reportTypes)
            {
                var reportType = ReportTypeMapper.MapReportType(type);
                options.Add(new ReportWizardOption(reportType));
            }

            // SampleReport is appended only when requested and not already among the configured
            // types, so this step adds no second copy.
            if (allowSampleReportWithOldConfig)
            {
                if (!options.Any(reportType => reportType.ReportType == ReportWizardReportType.SampleReport))
                {
                    options.Add(new ReportWizardOption(ReportWizardReportType.SampleReport));
                }
            }

            // The from-image option is always added last. allowReportFromImage controls only
            // whether it is enabled, and its hint carries the credentials text and link.
            options.Add(new ReportWizardOption(
                ReportWizardReportType.ReportFromImage,
                enabled: allowReportFromImage,
                hint: new WizardButtonHint(
                    DataBindingWizardResources.SetCredentialsHint,
                    DataBindingWizardResources.ReportFromImageCredentialsHintLink,
                    DataBindingWizardResources.ReportFromImageCredentialsHintLinkText)));

            return options;
        }

        private static DataSourceDescriptor[] GetFilteredByConfigDataProviders(
            IServiceProvider serviceProvider,
            DataSourceDescriptor[] dataProviders)
        {
            // A missing service provider or configuration service gives null and leaves the
            // providers unfiltered.
            var designConfiguration = serviceProvider?.GetService(typeof(IDesignConfiguration)) as IDesignConfiguration;
            var dataSourceTypes = designConfiguration?.ReportWizardDataSourceTypesConfiguration?.DataSourceTypes;
            // With no configured list there is no filtering, and the input array itself is
            // returned.
            if (dataSourceTypes == null)
            {
                return dataProviders;
            }
            // Keeps the providers whose Category is in the configured list, in their original
            // order; an empty list yields an empty array. For example, with categories A and B
            // configured, providers of categories A, C and B come back as A and B.
            return dataProviders.Where(dataProvider => dataSourceTypes.Contains(dataProvider.Category)).ToArray();
        }
    }
}
