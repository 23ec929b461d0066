/*
 * Turns the choices collected by the report wizard into report content. GetResult picks a
 * WizardResult subtype from the chosen report type. For page-style reports, NewPageReport.GetData
 * loads the culture's default report structure, passes it to Bind, and serializes the result to
 * UTF-8 XML bytes. Bind sets up page settings, report parameters, a data source and data sets,
 * with child data sets for JSON and XML providers. It then builds the selected table, tablix,
 * chart or AI-based items, or hands the report to the report-from-image builder. BuildReportItem
 * is the separate path that fills a single data region described by ReportItemWizardSettings,
 * which carries the target item and its location.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.Helpers;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.ChartWizardBuilders;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.TableWizardBuilders.TableControl;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Caches;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixWizardGenerators;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixWizardGenerators.TablixControl;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Settings;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Common;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.AIBased;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Table;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Tablix;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.ReportFromImageBuilder;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DesignerHost;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using static GrapeCity.ActiveReports.PageReportModel.Style;
using GrapeCity.ActiveReports.Rdl.Tools;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
    /// <summary>
    /// Holds stateless helpers and extension methods on IWizardManager. All state travels through
    /// the Report, the wizard models and the services passed in.
    /// </summary>
    static class DataBindingProcessor
    {
        /// <summary>
        /// Resets the name creation service's memory before cloning, then clones with a new
        /// DesignerHost2 tied to this report. The returned items are not positioned or added here;
        /// ProcessSelectedDataRegion does that.
        /// </summary>
        internal static IEnumerable<ReportItem> BuildAIDataRegions(PageReportModel.Report report, AIBasedViewModel model, IReportWizardService reportWizardService)
        {
            reportWizardService.NameCreationService.ResetMemory();
            ReportItemCloner cloner = new ReportItemCloner(reportWizardService.NameCreationService, new Win.Internal.DesignerHost2(), report);
            return AIDataRegionItemsBuilder.BuildAIDataRegions(report, model, cloner);
        }

        /// <summary>
        /// Builds a chart definition for preview only. It uses its own
        /// ReportWizardNameCreationService constructed with null rather than the caller's service,
        /// and no report is passed, so nothing is added to a report.
        /// </summary>
        public static GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart BuildPreviewChart(ChartWizardModel model, Style chartStyle, string[] customPalette, DesignSize size)
        {
            var builder = new ChartBuilder(model, new ReportWizardNameCreationService(null));
            return builder.BuildPreview(chartStyle, customPalette, size);
        }

        /// <summary>
        /// The three Build helpers below differ only in the builder type. When settings is omitted,
        /// a region is built for a new report (ProcessSelectedDataRegion); when it is supplied, the
        /// region is built into an existing item (BuildReportItem).
        /// </summary>
        private static ReportItem BuildChart(Report report, ChartWizardModel model, IReportWizardNameCreationService nameCreationService, ReportItemWizardSettings settings = null)
        {
            return ((IReportItemBuilder)new ChartBuilder(model, nameCreationService)).Build(report, settings);
        }

        private static ReportItem BuildTable(Report report, TableWizardModel model, IReportWizardNameCreationService nameCreationService, ReportItemWizardSettings settings = null)
        {
            return ((IReportItemBuilder)new TableBuilder(model, nameCreationService)).Build(report, settings);
        }

        private static ReportItem BuildTablix(Report report, TablixWizardModel model, IReportWizardNameCreationService nameCreationService, ReportItemWizardSettings settings = null)
        {
            return ((IReportItemBuilder)new TablixBuilder(model, nameCreationService)).Build(report, settings);
        }

        internal static void ProcessPageSettings(Report report, WizardModel settings, IReportWizardNameCreationService nameCreationService)
        {
            var configurator = GetPageSettingsConfigurator(report, settings, nameCreationService);
            configurator.ConfigurePageSettings(report);
        }

        /// <summary>
        /// Chooses among three PageSettingsConfigurator constructors. A report-from-image with
        /// settings gets the whole model. An AI-based data region passes the total number of
        /// selected items, so 2 charts, 1 table and 0 tablixes give 3. Every other case gets just
        /// the report type and page settings.
        /// </summary>
        private static PageSettingsConfigurator GetPageSettingsConfigurator(Report report, WizardModel settings, IReportWizardNameCreationService nameCreationService)
        {
            if (settings.ReportType == ReportWizardReportType.ReportFromImage && settings.ReportFromImageSettings != null)
            {
                return new PageSettingsConfigurator(settings, nameCreationService);
            }

            if (settings.SubModel is DataRegionWizardModel { SelectedDataRegionType: DataRegionType.AIBased } dataRegionWizardModel)
            {
                // An AI-based selection whose sub-model is not an AIBasedViewModel cannot be
                // counted, so it is rejected.
                if (dataRegionWizardModel.SubModel is not AIBasedViewModel aIBasedViewModel)
                {
                    throw new ArgumentException("aiSettings");
                }

                var itemsCount = aIBasedViewModel.SelectedCharts.Count() + aIBasedViewModel.SelectedTables.Count() + aIBasedViewModel.SelectedTablixes.Count();
                return new PageSettingsConfigurator(settings.ReportType, settings.PageSettings, itemsCount, nameCreationService);
            }

            return new PageSettingsConfigurator(settings.ReportType, settings.PageSettings, nameCreationService);
        }

        public static ReportItem BuildReportItem(this IWizardManager manager, Report report, ReportItemWizardSettings settings, IReportWizardService wizardServices)
        {
            // Starts from the root view model's model, which may be a DataRegionWizardModel that
            // the private overload unwraps by recursing into its SubModel.
            return BuildReportItem(manager, report, manager.RootViewModel?.Model, settings, wizardServices.NameCreationService);
        }

        /// <summary>
        /// Maps a concrete wizard model to the report item type that settings.CreateItem should
        /// instantiate; any other model type throws.
        /// </summary>
        private static Type GetComponentType(IWizardModel model)
        {
            if (model is TableWizardModel)
            {
                return typeof(Table);
            }
            else if (model is TablixWizardModel)
            {
                return typeof(Tablix);
            }
            else if (model is ChartWizardModel)
            {
                return typeof(GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart);
            }
            else
            {
                throw new ArgumentException(nameof(model));
            }
        }

        /// <summary>
        /// Leaf models are handled in two stages. First, AI-based models are cloned directly, and
        /// the other types make sure settings has an item of the right type. Then the switch
        /// dispatches to the matching builder. A DataRegionWizardModel skips the first stage and
        /// recurses with its SubModel, which then goes through that stage. Any other model type
        /// ends in the exception at the bottom.
        /// </summary>
        private static ReportItem BuildReportItem(this IWizardManager manager, Report report, IWizardModel model, ReportItemWizardSettings settings, IReportWizardNameCreationService nameCreationService)
        {
            var currentModel = model;
            if (model is not DataRegionWizardModel)
            {
                if (model.DataRegionType == DataRegionType.AIBased)
                {
                    // The cast assumes that an AI-based DataRegionType always comes with an
                    // AIBasedViewModel; any other model type raises InvalidCastException here.
                    var reportItem = GetAIReportItem((AIBasedViewModel)model);
                    // The name creation service is reset just before the clone, so the cloned
                    // item's names come from a fresh start against the target report.
                    nameCreationService.ResetMemory();
                    var clonedReportItem = new ReportItemCloner(nameCreationService, settings.DesignerHost, report).Clone(reportItem);
                    // Only one AI item is placed, at the drop location held in settings. It is
                    // stored in settings.Item and returned without going through a builder.
                    clonedReportItem.Left = settings.Location.Left;
                    clonedReportItem.Top = settings.Location.Top;
                    settings.Item = clonedReportItem;
                    return settings.Item;
                }

                var controlType = GetComponentType(model);
                // In the skipped-and-created case only the control type is recorded for the caller
                // and nothing is built, hence the null result.
                if (settings.SkippedAndCreated)
                {
                    settings.ControlType = controlType;
                    return null;
                }
                // An item is created only when settings does not already carry one, so a builder
                // fills an existing item in place rather than replacing it.
                if (settings.Item == null && controlType != null)
                {
                    settings.CreateItem(controlType);
                }
            }

            switch (currentModel)
            {
                case TableWizardModel tableWizardModel:
                    return BuildTable(report, tableWizardModel, nameCreationService, settings);
                case TablixWizardModel tablixWizardModel:
                    return BuildTablix(report, tablixWizardModel, nameCreationService, settings);
                case ChartWizardModel chartWizardModel:
                    return BuildChart(report, chartWizardModel, nameCreationService, settings);
                case DataRegionWizardModel dataRegionWizardModel:
                    return BuildReportItem(manager, report, dataRegionWizardModel.SubModel, settings, nameCreationService);
            }
            throw new Exception(nameof(manager));
        }

        /// <summary>
        /// Picks a single item with fixed precedence: tables, then charts, then tablixes, taking
        /// the first of each. For example, one chart and two tables yield the first table. If all
        /// three are empty, it throws.
        /// </summary>
        private static ReportItem GetAIReportItem(AIBasedViewModel aiBasedViewModel)
        {
            if (aiBasedViewModel.SelectedTables.Any())
                return aiBasedViewModel.SelectedTables.First();

            if (aiBasedViewModel.SelectedCharts.Any())
                return aiBasedViewModel.SelectedCharts.First();

            if (aiBasedViewModel.SelectedTablixes.Any())
                return aiBasedViewModel.SelectedTablixes.First();

            throw new ArgumentException(nameof(aiBasedViewModel));
        }

        /// <summary>
        /// Returns Cancel when there is no root model or it is not a WizardModel. A
        /// report-from-image is dispatched on its target report type, mapped back to a wizard type,
        /// so it can end up as a section, page or other result.
        /// </summary>
        internal static WizardResult GetResult(this IWizardManager manager, IReportWizardService service)
        {
            if (manager.RootViewModel?.Model is not WizardModel settings)
            {
                return WizardResult.Cancel.Instance;
            }
            var reportType = settings.ReportType == ReportWizardReportType.ReportFromImage ?
                ReportTypeMapper.MapReportFromImageReportTypeToWizardType(settings.ReportFromImageSettings.TargetReportType) : settings.ReportType;
            WizardResult result;
            switch (reportType)
            {
                case ReportWizardReportType.Section:
                    result = WizardResult.NewSectionReport.Instance;
                    break;
                case ReportWizardReportType.Page:
                case ReportWizardReportType.RdlMultiSection:
                case ReportWizardReportType.RdlDashboard:
                    // Page, multi-section and dashboard reports share NewPageReport. It keeps the
                    // model and services so the report is built later, when GetData is called.
                    result = new WizardResult.NewPageReport(settings, service);
                    break;
                case ReportWizardReportType.SampleReport:
                    result = new WizardResult.SampleReport(service.SampleReportsProvider, settings);
                    break;
                default:
                    result = WizardResult.Cancel.Instance;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Order matters here. Page settings come first, the data source is added before the data
        /// sets that refer to it by name, and data sets exist before any data region is built. Data
        /// regions are built only when a data source is present and this is not a
        /// report-from-image. The report-from-image builder runs whenever its settings exist, with
        /// or without a data source.
        /// </summary>
        public static void Bind(Report report, WizardModel model, IReportWizardService serviceProvider)
        {
            if (model.PageSettings != null)
            {
                ProcessPageSettings(report, model, serviceProvider.NameCreationService);
            }
            if (model.DataSource != null)
            {
                var reportParameters = CreateReportParameters(model);
                report.ReportParameters.AddRange(reportParameters);

                // A null parameter list becomes an empty one, so command text can still be built
                // through the expression builder.
                var expressionBuilder = new ParametersExpressionBuilder(model.Parameters ?? Array.Empty<ParameterViewModel>());
                var dataSource = CreateDataSource(model);
                report.DataSources.Add(dataSource);
                if (model.DataSets != null)
                {
                    CreateDatasets(report, model, expressionBuilder, dataSource);
                }
                if (model.ReportFromImageSettings == null)
                {
                    ProcessSelectedDataRegion(report, model.SubModel, serviceProvider);
                }
            }
            if (model.ReportFromImageSettings != null)
            {
                ReportFromImageBuilder.ReportFromImageBuilder.Build(report, model.ReportFromImageSettings, model.PageSettings, serviceProvider.NameCreationService);
            }
        }

        /// <summary>
        /// Each built table, tablix or chart is added to the report body unless its builder
        /// returned null. DataRegionWizardModel is unwrapped recursively. Model types not listed
        /// are ignored.
        /// </summary>
        private static void ProcessSelectedDataRegion(PageReportModel.Report report, IWizardModel model, IReportWizardService reportWizardService)
        {
            switch (model)
            {
                case TableWizardModel tableWizardModel:
                {
                    var reportItem = BuildTable(report, tableWizardModel, reportWizardService.NameCreationService);
                    if (reportItem != null)
                    {
                        ReportHelpers.AddReportItemToReportBody(report, reportItem);
                    }

                    break;
                }
                case TablixWizardModel tablixWizardModel:
                {
                    var reportItem = BuildTablix(report, tablixWizardModel, reportWizardService.NameCreationService);
                    if (reportItem != null)
                    {
                        ReportHelpers.AddReportItemToReportBody(report, reportItem);
                    }

                    break;
                }
                case ChartWizardModel chartWizardModel:
                {
                    var reportItem = BuildChart(report, chartWizardModel, reportWizardService.NameCreationService);
                    if (reportItem != null)
                    {
                        ReportHelpers.AddReportItemToReportBody(report, reportItem);
                    }

                    break;
                }
                case DataRegionWizardModel dataRegionWizardModel:
                    ProcessSelectedDataRegion(report, dataRegionWizardModel.SubModel, reportWizardService);
                    break;
                case AIBasedViewModel aiBasedViewModel:
                {
                    var reportItems = BuildAIDataRegions(report, aiBasedViewModel, reportWizardService);
                    
                    // Every AI item gets the same left offset and the same top offset, computed
                    // from the report type and page settings. AddReportItemsToDividedSections then
                    // distributes them across sections.
                    foreach (var reportItem in reportItems)
                    {
                        reportItem.Left = ReportHelpers.CalculateLeftOffset();
                        reportItem.Top = ReportHelpers.CalculateTopOffset(model.ReportType, model.PageSettings);
                    }
                    
                    if (reportItems != null && reportItems.Any())
                    {
                        ReportHelpers.AddReportItemsToDividedSections(report, reportItems);
                    }
                }
                    break;
            }
        }

        /// <summary>
        /// Works in two passes. The first creates every top-level data set and adds it to the
        /// report. The second adds nested fields and child data sets, only after all the data sets
        /// from the first pass are in report.DataSets.
        /// </summary>
        private static void CreateDatasets(PageReportModel.Report report, WizardModel settings, IExpressionBuilder expressionBuilder, DataSource dataSource)
        {
            var dataSetsList = new List<(DataSetModel model, PageReportModel.DataSet dataSet)>();
            foreach (var modelDataSet in settings.DataSets)
            {
                // Names already in the report, including those added earlier in this loop, are
                // passed in, so a clashing model name is replaced by a unique valid one.
                var dataSetName = DataSetUtils.GetUniqueValidName(
                    report.DataSets.Select(ds => ds.Name).ToList(),
                    modelDataSet.DataSetName,
                    "DataSet",
                    true);
                var dataSet = new PageReportModel.DataSet
                {
                    Query = new Query
                    {
                        DataSourceName = GetDataSource(modelDataSet, dataSource.Name),
                        CommandText = expressionBuilder.BuildExpressionValue(modelDataSet.CommandText, EncodingParameters.Quotes),
                        CommandType = modelDataSet.CommandType,
                        Timeout = 0,
                    },
                    Name = dataSetName,
                };
                // The final name is written back to the model. When a parent data set is processed
                // before its child, the child's "$dataset:" reference built in GetDataSource then
                // uses the parent's actual name.
                modelDataSet.DataSetName = dataSet.Name;

                modelDataSet.QueryParameters?.ForEach(p => dataSet.Query.QueryParameters.Add(p));

                report.DataSets.Add(dataSet);
                // The fields are copied from the model by name and DataField, with the third Field
                // argument passed as null.
                dataSet.Fields.AddRange(modelDataSet.Fields.Select(x => new PageReportModel.Field(x.Name, x.DataField, null)));
                dataSetsList.Add((modelDataSet, dataSet));
            }

            foreach (var tuple in dataSetsList)
            {
                var (modelDataSet, dataSet) = tuple;
                var schema = modelDataSet.Schema;
                AddNestedDataSets(schema, dataSource, report, dataSet);
            }
        }

        /// <summary>
        /// Does something only when the data source's provider is "JSON" or "XML". A null schema is
        /// treated as having no fields.
        /// </summary>
        private static void AddNestedDataSets(ISchemaView schema, DataSource dataSource, Report report, PageReportModel.DataSet dataSet)
        {
            var dataProvider = dataSource.ConnectionProperties.DataProvider;
            var schemaIsAvailable = dataProvider is "JSON" or "XML";
            if (schemaIsAvailable)
            {
                var schemaFields = schema?.Fields ?? new ReadOnlyCollection<ISchemaField>(new List<ISchemaField>());
                var dbFields = DataSetUtils.GetFieldsFromSchema(schemaFields);
                // Schema fields whose DataType implements IDataReader are matched to generated
                // fields by DataField equal to the schema field name. The matches are added to the
                // parent data set as fields, and unmatched ones are dropped.
                var nestedFields = schemaFields
                    .Where(x => typeof(IDataReader).IsAssignableFrom(x.DataType))
                    .Select(x => dbFields.FirstOrDefault(y => y.DataField == x.Name))
                    .Where(x => x != null);
                foreach (var field in nestedFields)
                {
                    dataSet.Fields.Add(new PageReportModel.Field(field.Name, field.DataField, null));
                }

                // Child data sets are created from the same schema fields and the generated
                // fields, and are added into report.DataSets.
                DataSetUtils.CreateChildDataSets(
                    report.DataSets,
                    dataSet,
                    schema?.Fields ?? Enumerable.Empty<ISchemaField>(),
                    dbFields);
            }
        }

        /// <summary>
        /// A top-level data set points at the real data source. A child data set refers to its
        /// parent's field, so parent "Orders" with field "Items" gives "$dataset:Orders/Items".
        /// </summary>
        private static string GetDataSource(DataSetModel dataSetModel, string dataSourceName)
        {
            return dataSetModel.Parent == null
                ? dataSourceName
                : "$dataset:" + dataSetModel.Parent.DataSetName + "/" + dataSetModel.ParentFieldName;
        }

        /// <summary>
        /// A non-empty connection name takes precedence. It becomes the connect string with type
        /// SharedDataSource. Without one, the raw connection string is stored with type
        /// NotEncrypted.
        /// </summary>
        private static DataSource CreateDataSource(WizardModel s)
        {
            return new DataSource
            {
                Name = s.DataSource.DataSourceName,
                ConnectionProperties =
                {
                    ConnectString = !string.IsNullOrEmpty(s.ConnectionName) ? s.ConnectionName : s.ConnectionString,
                    ConnectStringType = !string.IsNullOrEmpty(s.ConnectionName)
                        ? ConnectStringType.SharedDataSource
                        : ConnectStringType.NotEncrypted,
                    DataProvider = s.DataSource.DataSourceDescriptor.Provider,
                    IntegratedSecurity = s.IsIntegratedSecurity,
                }
            };
        }

        /// <summary>
        /// A lazy iterator that is enumerated when Bind calls AddRange. A null parameter list
        /// yields nothing, and parameters with no name are skipped.
        /// </summary>
        private static IEnumerable<ReportParameter> CreateReportParameters(WizardModel settings)
        {
            if (settings.Parameters == null) yield break;

            foreach (var p in settings.Parameters)
            {
                if (string.IsNullOrEmpty(p.Name)) continue;
                
                // Each parameter is nullable, and its prompt is its name. It is hidden when its
                // input source is programmatic.
                var paramModel = new ReportParameter
                {
                    Name = p.Name,
                    Nullable = true,
                    DataType = p.DataType,
                    Hidden = p.InputSource == InputSource.Programmatic,
                    DefaultValue = new DefaultValue(),
                    Prompt = p.Name,
                    DateOnly = false,
                };
                // Only string parameters may be blank.
                if (paramModel.DataType == ReportParameterDataType.String)
                {
                    paramModel.AllowBlank = true;
                }
                // The parameter's testing value becomes its single default value.
                paramModel.DefaultValue.Values.Add(p.TestingValue);
                yield return paramModel;
            }
        }

        /// <summary>
        /// The outcome of the wizard, telling the caller what to create and how much cached state
        /// to clear. Cancel does not override CacheClearingMode, so it reports the enum's default
        /// value.
        /// </summary>
        internal class WizardResult
        {
            public virtual CacheClearMode CacheClearingMode { get; }

            public class Cancel : WizardResult
            {
                /// <summary>
                /// Cancel and NewSectionReport are stateless, so each exposes one shared instance.
                /// </summary>
                public static Cancel Instance { get; } = new();
            }

            public class NewSectionReport : WizardResult
            {
                public override CacheClearMode CacheClearingMode => CacheClearMode.All;

                public static NewSectionReport Instance { get; } = new();
            }

            public class SampleReport : WizardResult
            {
                private readonly ISampleReportsProvider _sampleReportsProvider;
                private readonly WizardModel _model;

                public SampleReport(ISampleReportsProvider sampleReportsProvider, WizardModel model)
                {
                    _sampleReportsProvider = sampleReportsProvider;
                    _model = model;
                }

                public override CacheClearMode CacheClearingMode => CacheClearMode.All;

                /// <summary>
                /// Throws with a resource message when no sample report is selected or no provider
                /// was supplied. Otherwise the provider resolves the descriptor to a stream.
                /// </summary>
                public Stream GetReportStream()
                {
                    if (_model.SampleReport is not { } descriptor || _sampleReportsProvider == null)
                    {
                        throw new Exception(CommonResources.SampleReportNotSet);
                    }
                    return _sampleReportsProvider.GetReportStream(descriptor);
                }

                public string Name => _model.SampleReport?.Name;
            }

            public class NewPageReport : WizardResult
            {
                private readonly WizardModel _model;
                private readonly IReportWizardService _serviceProvider;

                public NewPageReport(WizardModel model, IReportWizardService serviceProvider)
                {
                    _model = model;
                    _serviceProvider = serviceProvider;
                }

                /// <summary>
                /// Only an AI-based data region asks for partial cache clearing; every other new
                /// page report clears all.
                /// </summary>
                public override CacheClearMode CacheClearingMode
                {
                    get
                    {
                        if (_model.SubModel is DataRegionWizardModel { SelectedDataRegionType: DataRegionType.AIBased})
                        {
                            return CacheClearMode.Partially;
                        }

                        return CacheClearMode.All;
                    }
                }

                /// <summary>
                /// Needs the DesignerCultureService from GlobalServices and throws without it. It
                /// parses the culture's default report structure for the mapped report type, binds
                /// the wizard model into it, then saves it as XML.
                /// </summary>
                public byte[] GetData()
                {
                    var culture = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;
                    if (culture == null)
                    {
                        throw new Exception("cultureService");
                    }

                    // A report-from-image is created with its target report type, not with the
                    // ReportFromImage wizard type.
                    var reportType = _model.ReportType != ReportWizardReportType.ReportFromImage
                        ? ReportTypeMapper.MapDdrReportType(_model.ReportType)
                        : ReportTypeMapper.MapDdrReportType(_model.ReportFromImageSettings.TargetReportType);

                    var report = new PageReport(new StringReader(culture.GetDefaultReportStructure(reportType, string.Empty)));
                    DataBindingProcessor.Bind(report.Report, _model, _serviceProvider);
                    var ms = new MemoryStream();
                    // The writer is disposed before ToArray, which flushes its buffered output
                    // into the MemoryStream. ToArray still works after the stream is closed.
                    using (var xtr = new XmlTextWriter(ms, Encoding.UTF8))
                    {
                        report.Save(xtr);
                    }

                    return ms.ToArray();
                }

                /// <summary>
                /// Default file name by designer report type. Rdl and RdlMultiSection share one
                /// name, and any unlisted type throws ApplicationException.
                /// </summary>
                public string Name
                {
                    get
                    {
                        var name = ReportType switch
                        {
                            DesignerReportType.Section => DesignerResources.DefaultReportNameRpx,
                            DesignerReportType.Rdl => DesignerResources.DefaultReportNameRdl,
                            DesignerReportType.RdlMultiSection => DesignerResources.DefaultReportNameRdl,
                            DesignerReportType.RdlDashboard => DesignerResources.DefaultReportNameRdlDashboard,
                            DesignerReportType.Page => DesignerResources.DefaultReportNameRdlx,
                            _ => throw new ApplicationException("Unsupported report type: " + ReportType),
                        };
                        return name;
                    }
                }

                /// <summary>
                /// Like GetData, this uses the target report type for report-from-image models, so
                /// Name and the generated data agree.
                /// </summary>
                public DesignerReportType ReportType
                {
                    get
                    {
                        return _model.ReportType == ReportWizardReportType.ReportFromImage
                            ? ReportTypeMapper.MapDesignerReportType(_model.ReportFromImageSettings.TargetReportType)
                            : ReportTypeMapper.MapDesignerReportType(_model.ReportType);
                    }
                }
            }
        }
    }
}
