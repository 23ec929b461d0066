/*
 * Turns the data-binding wizard's settings into report content: page settings, report parameters,
 * a data source, datasets, and data regions such as tables, tablixes, charts or AI-suggested
 * items. GetResult maps the finished wizard's root model to a WizardResult2 variant. For a new
 * page report, NewPageReport.GetData loads a default report structure, runs Bind on it and
 * serializes the result to UTF-8 XML bytes. BuildReportItem inserts a single data region at a
 * given location, unwrapping selection models recursively until it reaches a concrete region
 * model. ResetMemory is called on the name creation service before AI items are cloned.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal;

using System;
using System.Linq;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Caches;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Common;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;
using GSDataSource = GrapeCity.Enterprise.Data.DataSource.General.DataSource;
using ReportParameter = GrapeCity.ActiveReports.PageReportModel.ReportParameter;
using Style = GrapeCity.ActiveReports.PageReportModel.Style;
using ReportLanguageExtensions = GrapeCity.ActiveReports.ReportingServices.ExpressionEvaluation.ReportLanguageExtensions;
using IInputControlProvider = GrapeCity.ActiveReports.Design.DataBindingWizard.Services.IInputControlProvider;
using ISampleReportsProvider = GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ISampleReportsProvider;


internal static class WizardReportBinder
{
    /// <summary>
    /// Resets the wizard's name creation memory and wraps that service in a ReportItemCloner with a
    /// fresh DesignerHost2 bound to this report, then lets AIDataRegionBuilder produce the items.
    /// The items are returned unpositioned; ProcessSelectedDataRegion sets their offsets and adds
    /// them to the report.
    /// </summary>
    internal static IEnumerable<ReportItem> BuildAIDataRegions(Report report, AIDataRegionModel model,
                IDataWizardService reportWizardService)
    {
        reportWizardService.NameCreationService.ResetMemory();
        var nameCreationService = new ReportItemCloner(reportWizardService.NameCreationService, new DesignerHost2(), report);
        return AIDataRegionBuilder.BuildAIDataRegions(report, model, nameCreationService);
    }

    /// <summary>
    /// Builds a chart from the model with the given style, palette and size, with no Report
    /// argument. The ReportNameCreationService is created with null instead of the wizard's
    /// service.
    /// </summary>
    public static Chart BuildPreviewChart(ChartDataRegion model, Style chartStyle, string[] customPalette, DesignSize size)
    {
        var builder = new ChartBuilder(model, new ReportNameCreationService(null));
        return builder.BuildPreview(chartStyle, customPalette, size);
    }

    /// <summary>
    /// The three builder wrappers receive null settings when called from Bind. From BuildReportItem
    /// they receive the caller's creation args, which already hold the created item and its
    /// location.
    /// </summary>
    private static ReportItem BuildChart(Report report, ChartDataRegion model, NameCreationService2 nameCreationService,
        ReportItemCreationArgs2? settings = null) => new ChartBuilder(model, nameCreationService).Build(report, settings);

    private static ReportItem BuildTable(Report report, TableSettingsModel model, NameCreationService2 nameCreationService,
        ReportItemCreationArgs2? settings = null) => new TableBuilder2(model, nameCreationService).Build(report, settings);

    private static ReportItem BuildTablix(Report report, TablixSettingsModel2 model, NameCreationService2 nameCreationService,
        ReportItemCreationArgs2? settings = null) => new TablixItemBuilder(model, nameCreationService).Build(report, settings);

    internal static void ProcessPageSettings(Report report, DataBindingSettings settings, NameCreationService2 nameCreationService)
        => GetPageSettingsConfigurator(report, settings, nameCreationService).ConfigurePageSettings(report);

    /// <summary>
    /// Picks the configurator constructor. Image-based reports get the whole settings object. An
    /// AI-based selection passes an item count, the sum of selected charts, tables and tablixes;
    /// for example 2 charts, 1 table and 0 tablixes give 3. Every other case uses the plain type
    /// and page settings overload.
    /// </summary>
    private static ReportPageConfigurator GetPageSettingsConfigurator(Report report, DataBindingSettings settings, NameCreationService2 nameCreationService)
    {
        if (settings.ReportType == ReportWizardReportType.ReportFromImage && settings.ReportFromImageSettings is not null)
        {
            return new ReportPageConfigurator(settings, nameCreationService);
        }
        if (settings.SubModel is DataRegionSelectionModel2 vm && vm.SelectedDataRegionType == DataRegionType.AIBased)
        {
            if (vm.SubModel is not AIDataRegionModel aiBasedViewModel)
            {
                // A selection marked AIBased must wrap an AIDataRegionModel, otherwise no item
                // count can be computed.
                throw new ArgumentException("aiSettings");
            }

            int itemsCount = aiBasedViewModel.SelectedCharts.Count() + aiBasedViewModel.SelectedTables.Count() + aiBasedViewModel.SelectedTablixes.Count();
            return new ReportPageConfigurator(settings.ReportType, settings.PageSettings, itemsCount, nameCreationService);
        }
        return new ReportPageConfigurator(settings.ReportType, settings.PageSettings, nameCreationService);
    }

    /// <summary>
    /// Public entry for inserting one region. It passes the root view model's model and the
    /// wizard's name creation service into the recursive overload below.
    /// </summary>
    public static ReportItem BuildReportItem(this WizardViewModelManager manager, Report report,
        ReportItemCreationArgs2 settings, IDataWizardService wizardServices) =>
        BuildReportItem(manager, report, manager.RootViewModel?.Model, settings, wizardServices.NameCreationService);

    /// <summary>
    /// Maps a concrete region model to the report item type to create; selection wrappers and AI
    /// models are never passed here and would throw.
    /// </summary>
    private static Type GetComponentType(DataRegionModel model) => model switch
    {
        TableSettingsModel => typeof(Table),
        TablixSettingsModel2 => typeof(Tablix),
        ChartDataRegion => typeof(Chart),
        _ => throw new ArgumentException(nameof(model)),
    };

    /// <summary>
    /// Handles three cases. An AI-based model has its first selected item cloned and moved to
    /// settings.Location. A concrete model gets its item created when settings has none, then
    /// filled in by the matching builder. A selection wrapper recurses into its SubModel, so the
    /// type checks run again on the inner model.
    /// </summary>
    private static ReportItem BuildReportItem(this WizardViewModelManager manager, Report report,
        DataRegionModel model, ReportItemCreationArgs2 settings, NameCreationService2 nameCreationService)
    {
        var wizardReportType = model;
        Type? type = null;
        // The selection-wrapper test comes before DataRegionType is read. A wrapper whose selected
        // type is AIBased is therefore unwrapped by the switch instead of being cast to
        // AIDataRegionModel.
        if (!(model is DataRegionSelectionModel2)
           && model.DataRegionType is DataRegionType.AIBased)
        {
            var aiReportItem = GetAIReportItem((AIDataRegionModel) model);
            // Name memory is reset before cloning so the cloner starts from a clean state for the
            // clone's names.
            nameCreationService.ResetMemory();
            var reportItem = new ReportItemCloner(nameCreationService, settings.DesignerHost, report).Clone(aiReportItem);
            reportItem.Left = settings.Location.Left;
            reportItem.Top = settings.Location.Top;
            settings.Item = reportItem;
            return settings.Item;
        }

        if (!(model is DataRegionSelectionModel2))
        {
            type = GetComponentType(model);
            // When SkippedAndCreated is set, only the control type is recorded and null is
            // returned. No item is created or built here.
            if (settings.SkippedAndCreated)
            {
                settings.ControlType = type;
                return null;
            }
            if (settings.Item == null && type != null)
            {
                settings.CreateItem(type);
            }
        }
        // wizardReportType is the same reference as model, so this dispatch sees the selection
        // wrapper before any unwrapping.
        switch (wizardReportType)
        {
            case TableSettingsModel table:
                return BuildTable(report, table, nameCreationService, settings);
            case TablixSettingsModel2 tablix:
                return BuildTablix(report, tablix, nameCreationService, settings);
            case ChartDataRegion chart:
                return BuildChart(report, chart, nameCreationService, settings);
            case DataRegionSelectionModel2 form:
                return BuildReportItem(manager, report, form.SubModel, settings, nameCreationService);
            default:
                throw new Exception(nameof(manager));
        }
    }

    /// <summary>
    /// Only one item is used, chosen in priority order: tables, then charts, then tablixes. With
    /// one chart and two tables selected, the first table wins. Empty selections throw.
    /// </summary>
    private static ReportItem GetAIReportItem(AIDataRegionModel aiBasedViewModel)
    {
        if (aiBasedViewModel.SelectedTables.Any())
        {
            return aiBasedViewModel.SelectedTables.First();
        }

        if (aiBasedViewModel.SelectedCharts.Any())
        {
            return aiBasedViewModel.SelectedCharts.First();
        }
        if (aiBasedViewModel.SelectedTablixes.Any())
        {
            return aiBasedViewModel.SelectedTablixes.First();
        }

        throw new ArgumentException(nameof(aiBasedViewModel));
    }

    /// <summary>
    /// Returns Cancel when the root model is not DataBindingSettings. For image-based reports the
    /// target report type decides the result. Section gives the shared NewSectionReport; Page,
    /// RdlMultiSection and RdlDashboard give a NewPageReport; SampleReport gives a SampleReport.
    /// Any other type cancels.
    /// </summary>
    internal static WizardResult2 GetResult(this WizardViewModelManager manager, IDataWizardService service)
    {
        if (manager.RootViewModel?.Model is not DataBindingSettings model)
        {
            return WizardResult2.Cancel.Instance;
        }

        var reportType = model.ReportType == ReportWizardReportType.ReportFromImage
            ? ReportTypeMapper.MapReportFromImageReportTypeToWizardType(model.ReportFromImageSettings!.TargetReportType)
            : model.ReportType;

        return reportType switch
        {
            ReportWizardReportType.Section => WizardResult2.NewSectionReport.Instance,
            ReportWizardReportType.Page or ReportWizardReportType.RdlMultiSection or
                ReportWizardReportType.RdlDashboard => new WizardResult2.NewPageReport(model, service),
            ReportWizardReportType.SampleReport => new WizardResult2.SampleReport(service.SampleReportsProvider, model),
            _ => WizardResult2.Cancel.Instance,
        };
    }

    /// <summary>
    /// Result of a finished wizard run. The base CacheClearingMode has no initializer, so Cancel
    /// reports the enum's default value, while the other variants override it.
    /// </summary>
    internal class WizardResult2
    {
        public virtual CacheClearMode CacheClearingMode { get; }

        public class Cancel : WizardResult2
        {
            /// <summary>
            /// Cancel and NewSectionReport carry no state, so each exposes one shared instance.
            /// </summary>
            public static Cancel Instance { get; } = new Cancel();
        }

        public class NewSectionReport : WizardResult2
        {
            public override CacheClearMode CacheClearingMode => CacheClearMode.All;
            public static NewSectionReport Instance { get; } = new NewSectionReport();
        }

        public class SampleReport : WizardResult2
        {
            private readonly ISampleReportsProvider _sampleReportsProvider;
            private readonly DataBindingSettings _model;

            public SampleReport(ISampleReportsProvider sampleReportsProvider, DataBindingSettings model)
            {
                _sampleReportsProvider = sampleReportsProvider;
                _model = model;
            }

            public override CacheClearMode CacheClearingMode => CacheClearMode.All;

            /// <summary>
            /// Requires both a selected sample descriptor and a provider, and throws otherwise. The
            /// stream comes from the provider; Name is null when no sample is selected.
            /// </summary>
            public Stream GetReportStream()
            {
                var sampleReportDescriptor = _model.SampleReport;

                if (!sampleReportDescriptor.HasValue || _sampleReportsProvider is null)
                {
                    throw new Exception(CommonResources.SampleReportNotSet);
                }

                return _sampleReportsProvider.GetReportStream(sampleReportDescriptor.Value);
            }

            public string Name => _model.SampleReport?.Name;
        }

        public class NewPageReport : WizardResult2
        {
            private readonly DataBindingSettings _model;
            private readonly IDataWizardService _serviceProvider;

            public NewPageReport(DataBindingSettings model, IDataWizardService serviceProvider)
            {
                _model = model;
                _serviceProvider = serviceProvider;
            }

            /// <summary>
            /// An AI-based data region selection clears caches only partially; every other new page
            /// report clears all of them.
            /// </summary>
            public override CacheClearMode CacheClearingMode =>
                _model.SubModel is DataRegionSelectionModel2 aiForm && aiForm.SelectedDataRegionType == DataRegionType.AIBased
                    ? CacheClearMode.Partially
                    : CacheClearMode.All;

            /// <summary>
            /// Requires a DesignerCultureService in GlobalServices. A default report structure for
            /// the mapped report type is parsed into a PageReport and filled by Bind. It is then
            /// saved as UTF-8 XML into memory.
            /// </summary>
            public byte[] GetData()
            {
                var service = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;

                if (service is null)
                {
                    throw new Exception("cultureService");
                }

                var reportType = _model.ReportType != ReportWizardReportType.ReportFromImage
                    ? ReportTypeMapper.MapDdrReportType(_model.ReportType)
                    : ReportTypeMapper.MapDdrReportType(_model.ReportFromImageSettings!.TargetReportType);

                var report = new PageReport(new StringReader(service.GetDefaultReportStructure(reportType, string.Empty)));
                Bind(report.Report, _model, _serviceProvider);

                var ms = new MemoryStream();
                // The writer is disposed before ToArray so buffered output reaches the stream;
                // MemoryStream.ToArray still works after the stream is closed.
                using (var docWriter = new XmlTextWriter(ms, System.Text.Encoding.UTF8))
                {
                    report.Save(docWriter);
                }
                return ms.ToArray();
            }

            /// <summary>
            /// Default file name for the new report's designer type; any unmapped type throws.
            /// </summary>
            public string Name => ReportType switch
            {
                DesignerReportType.Section => DesignerResources.DefaultReportNameRpx,
                DesignerReportType.Rdl or DesignerReportType.RdlMultiSection => DesignerResources.DefaultReportNameRdl,
                DesignerReportType.RdlDashboard => DesignerResources.DefaultReportNameRdlDashboard,
                DesignerReportType.Page => DesignerResources.DefaultReportNameRdlx,
                _ => throw new ApplicationException("Unsupported report type: " + ReportType.ToString())
            };

            /// <summary>
            /// For image-based reports the target report type is mapped, not ReportFromImage
            /// itself.
            /// </summary>
            public DesignerReportType ReportType => _model.ReportType == ReportWizardReportType.ReportFromImage
                ? ReportTypeMapper.MapDesignerReportType(_model.ReportFromImageSettings.TargetReportType)
                : ReportTypeMapper.MapDesignerReportType(_model.ReportType);
        }
    }

    /// <summary>
    /// Fills a report from wizard settings in a fixed order. Page settings come first. Parameters
    /// are added before datasets because the expression builder uses the same parameter list for
    /// command text. The data source is added before datasets, which reference its name. A data
    /// region is built only for reports not made from an image. The image builder runs whether or
    /// not a data source exists.
    /// </summary>
    public static void Bind(Report report, DataBindingSettings model, IDataWizardService serviceProvider)
    {
        if (model.PageSettings is not null)
        {
            ProcessPageSettings(report, model, serviceProvider.NameCreationService);
        }

        if (model.DataSource is not null)
        {
            var parameters = CreateReportParameters(model);
            report.ReportParameters.AddRange(parameters);
            // A null parameter list becomes an empty array, so the builder always has a
            // collection.
            var expressionBuilder = new ParameterExpressionBuilder(model.Parameters ?? Array.Empty<ParameterItem>());

            var dataSource = CreateDataSource(model);
            report.DataSources.Add(dataSource);

            if (model.DataSets is not null)
            {
                CreateDatasets(report, model, expressionBuilder, dataSource);
            }

            if (model.ReportFromImageSettings is null)
            {
                ProcessSelectedDataRegion(report, model.SubModel, serviceProvider);
            }
        }

        if (model.ReportFromImageSettings is not null)
        {
            ReportImageBuilder.Build(report, model.ReportFromImageSettings, model.PageSettings, serviceProvider.NameCreationService);
        }
    }

    /// <summary>
    /// Builds the chosen region and adds it to the report body. A builder result of null is
    /// skipped, and selection wrappers recurse into their SubModel. AI models can yield several
    /// items. Each gets the left offset and a top offset derived from the report type and page
    /// settings, and all go into divided sections when any exist.
    /// </summary>
    private static void ProcessSelectedDataRegion(Report report, DataRegionModel model, IDataWizardService reportWizardService)
    {
        switch (model)
        {
            case TableSettingsModel table:
                var reportItem = BuildTable(report, table, reportWizardService.NameCreationService);
                if (reportItem is null)
                {
                    break;
                }
                ReportLayoutHelper.AddReportItemToReportBody(report, reportItem);
                break;
            case TablixSettingsModel2 tablix:
                var tablixReportItem = BuildTablix(report, tablix, reportWizardService.NameCreationService);
                if (tablixReportItem is null)
                {
                    break;
                }
                ReportLayoutHelper.AddReportItemToReportBody(report, tablixReportItem);
                break;
            case ChartDataRegion chart:
                var chartReportItem = BuildChart(report, chart, reportWizardService.NameCreationService);
                if (chartReportItem is null)
                {
                    break;
                }
                ReportLayoutHelper.AddReportItemToReportBody(report, chartReportItem);
                break;
            case DataRegionSelectionModel2 form:
                ProcessSelectedDataRegion(report, form.SubModel, reportWizardService);
                break;
            case AIDataRegionModel aiViewModel:
                var items = BuildAIDataRegions(report, aiViewModel, reportWizardService);
                foreach (var item in items)
                {
                    item.Left = ReportLayoutHelper.CalculateLeftOffset();
                    item.Top = ReportLayoutHelper.CalculateTopOffset(model.ReportType, model.PageSettings);
                }

                if (items is not null && items.Any())
                {
                    ReportLayoutHelper.AddReportItemsToDividedSections(report, items);
                }
                break;
        }
    }

    /// <summary>
    /// Works in two passes. The first creates every dataset with a unique name and an untimed
    /// query; the second adds nested datasets. The first pass must be complete before nested
    /// datasets are added, because they need their parent datasets to exist in report.DataSets.
    /// </summary>
    private static void CreateDatasets(Report report, DataBindingSettings settings, ExpressionBuilder expressionBuilder, DataSource dataSource)
    {
         var dataSetToModelMap = new List<(DataSetDefinition, DataSet)>();
        foreach (var item in settings.DataSets)
        {
            // Names already in the report are collected again for each item, so names taken
            // earlier in this loop are also avoided.
            var dataSetName = DataSetUtils.GetUniqueValidName(report.DataSets.Select(ds => ds.Name).ToList(), item.DataSetName, "DataSet", true);
            var dataSet = new DataSet
            {
                Query = new Query
                {
                    DataSourceName = GetDataSource(item, dataSource.Name),
                    CommandText = expressionBuilder.BuildExpressionValue(item.CommandText, EncodingParameters.Quotes),
                    CommandType = item.CommandType,
                    Timeout = 0
                },
                Name = dataSetName,
            };
            // The final unique name is written back to the definition. GetDataSource for a child
            // processed after its parent then references the parent by the name it actually
            // received.
            item.DataSetName = dataSet.Name;
            item.QueryParameters?.ForEach(p => dataSet.Query.QueryParameters.Add(p));
            report.DataSets.Add(dataSet);
            // Fields are copied with an empty value expression, so each one binds only through its
            // DataField.
            dataSet.Fields.AddRange(item.Fields.Select(x =>
                new Field(x.Name, x.DataField, GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString)));
            dataSetToModelMap.Add((item, dataSet));
        }
        foreach (var (dataSetModel, dataSet) in dataSetToModelMap)
        {
                AddNestedDataSets(dataSetModel.Schema, dataSource, report, dataSet);
        }
    }

    /// <summary>
    /// Applies only to JSON and XML providers. Schema fields whose DataType implements IDataReader
    /// are collections. Each one whose name matches a DataField from GetFieldsFromSchema is added
    /// to the parent dataset, and CreateChildDataSets then builds child datasets from the schema. A
    /// null schema is treated as having no fields.
    /// </summary>
    private static void AddNestedDataSets(
        DataSchema2 schema, DataSource dataSource, Report report, DataSet dataSet)
    {
        bool isComplexDataType = dataSource.ConnectionProperties.DataProvider switch
        {
            "JSON" => true,
            "XML" => true,
            _ => false
        };

        if (isComplexDataType)
        {
            var fields = schema is not null ? schema.Fields : new ReadOnlyCollection<ISchemaField>(new List<ISchemaField>());

            var dbFields = DataSetUtils.GetFieldsFromSchema(fields);

            var selectedCollectionFields =
                fields.Where(x => typeof(System.Data.IDataReader).IsAssignableFrom(x.DataType))
                    .Select(x => dbFields.FirstOrDefault(y => y.DataField == x.Name))
                    .Where(x => x != null);

            foreach (var parentFieldBind in selectedCollectionFields)
            {
                dataSet.Fields.Add(new Field(
                    parentFieldBind.Name, parentFieldBind.DataField, GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString));
            }

            DataSetUtils.CreateChildDataSets(
                report.DataSets, dataSet, schema?.Fields ?? Enumerable.Empty<ISchemaField>(), dbFields);
        }
    }

    /// <summary>
    /// Top-level datasets use the report's data source name. A child points at its parent's field
    /// instead: parent "Orders" with parent field "Items" gives "$dataset:Orders/Items".
    /// </summary>
    private static string GetDataSource(DataSetDefinition dataSetModel, string dataSourceName) => dataSetModel.Parent is null
        ? dataSourceName
        : ("$dataset:" + dataSetModel.Parent.DataSetName + "/" + dataSetModel.ParentFieldName);

    /// <summary>
    /// A named connection takes priority and is stored as an expression string. Without one, the
    /// raw connection string is stored as a plain string. Provider and integrated security come
    /// from the settings.
    /// </summary>
    private static DataSource CreateDataSource(DataBindingSettings s) => new()
    {
        Name = s.DataSource.DataSourceName,
        ConnectionProperties = {
            ConnectString = !string.IsNullOrEmpty(s.ConnectionName) ? s.ConnectionName : s.ConnectionString,
            ConnectStringType = !string.IsNullOrEmpty(s.ConnectionName)
                ? ConnectStringType.ExpressionString
                : ConnectStringType.String,
            DataProvider = s.DataSource.DataSourceDescriptor.Provider,
            IntegratedSecurity = s.IsIntegratedSecurity,
        }
    };

    /// <summary>
    /// Lazy iterator, so it runs when Bind calls AddRange. Unnamed parameters are skipped. Each
    /// parameter is nullable, prompts with its own name, and is hidden when its input is
    /// programmatic. String parameters also allow blank values. The parameter's testing value
    /// becomes its single default value.
    /// </summary>
    private static IEnumerable<ReportParameter> CreateReportParameters(DataBindingSettings settings)
    {
        if (settings.Parameters is not null)
        {
            foreach (var parameter in settings.Parameters)
            {
                if (string.IsNullOrEmpty(parameter.Name))
                {
                    continue;
                }

                ReportParameter param = new()
                {
                    Name = parameter.Name,
                    Nullable = true,
                    DataType = parameter.DataType,
                    Hidden = parameter.InputSource == InputSource.Programmatic,
                    DefaultValue = new DefaultValue(),
                    Prompt = parameter.Name,
                    DateOnly = false,
                };

                if (param.DataType == ReportParameterDataType.String)
                {
                    param.AllowBlank = true;
                }

                param.DefaultValue.Values.Add(parameter.TestingValue);

                yield return param;
            }
        }
    }
}
