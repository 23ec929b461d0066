/*
 * Declares the internal contracts the report designer and its wizards work through: stored
 * preferences, clipboard and toolbox data navigators, moving controls by snap points, wizard
 * models and services, style and bitmap rendering, a cache of AI-built data regions, and stored or
 * resolved data source credentials. Only interfaces and one constant class are declared, so each
 * implementation decides the actual behaviour. Several contracts are shaped around ordered use;
 * for example, the mover receives its views once in BeginMove while later calls pass only deltas
 * and options.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportFromImageServices;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Common;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;

namespace GrapeCity.ActiveReports.Design.Win.Internal {
    using StyleTreeBuilder = GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportColors.StyleTree;
    using EvaluatedStyle = GrapeCity.ActiveReports.Design.Win.Internal.StyleValueSet;
    using Analyzer = GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportFromImageServices.Analyzer;
    using RecognizedReport = GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportFromImageServices.Analyzer.ReportFromImageRecognizerResult;
    using WizardSteps = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.WizardManager;
    using WizardItemContext = GrapeCity.ActiveReports.Design.DataBindingWizard.Settings.ReportItemWizardSettings;
    using TableWizardSettings = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Table.TableWizardModel;
    using GlyphPoint = GrapeCity.ActiveReports.Design.ArDesigner.SnapLines.SnapPoint;
    using RenderOptions = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.AIBased.DataRegionsSelector.PreviewRenderers.Base.RenderOptions;
    using CredentialInfo = GrapeCity.ActiveReports.Design.Win.Internal.Credentials2;
    using SchemaManager = GrapeCity.ActiveReports.Design.Win.Internal.IDataSourceService;
    using ReportParameter2 = GrapeCity.ActiveReports.Design.Win.Internal.ParameterItem;
    /// <summary>
    /// Name-keyed preference storage; GetEnumerator returns IDictionaryEnumerator, so callers walk
    /// the preferences as key/value pairs rather than by name.
    /// </summary>
    internal interface IPreferenceStore
    {
        object GetPreference(string preferenceName);
        void SetPreferenceValue(string preferenceName, object value);
        IDictionaryEnumerator GetEnumerator();
    }
    /// <summary>
    /// Wraps data for the designer's data objects; a navigator can be created from a live object,
    /// from a category plus object, or from a category, type and serialized data, and can also be
    /// recovered from an existing IDataObject.
    /// </summary>
    internal interface IDataObjectNavigatorFactory
    {
        DataObjectNavigator CreateDataObjectNavigator(object forObject);
        DataObjectNavigator CreateDataObjectNavigator(DataObjectNavigator.Category category, object forObject);
        DataObjectNavigator CreateDataObjectNavigator(DataObjectNavigator.Category category, Type forObjectType, object serializedData);
        DataObjectNavigator GetDataObjectNavigator(IDataObject fromDataObject);
        /// <summary>
        /// Both checks inspect an IDataObject without creating a navigator, so callers can filter
        /// drag or paste data before building one.
        /// </summary>
        bool IsToolboxData(IDataObject dataObject);
        bool CheckDataObjectCategory(IDataObject dataObject, DataObjectNavigator.Category category);
    }
    /// <summary>
    /// BeginMove is the only member that receives the views and hit-test points; PaintDecoration,
    /// MoveControls and MoveByStep take only a delta or direction with options, and EndMove takes
    /// nothing.
    /// </summary>
    internal interface IControlMover
    {
        void BeginMove(IList<IMovingPointsProvider> controlViews, HitTestPoints hitTestPoints);
        void EndMove();
        void PaintDecoration(SizeF delta, MoveControlsOptions options);
        /// <summary>
        /// Returns a SizeF rather than void, so the caller receives a delta back from the move
        /// instead of assuming the one it passed.
        /// </summary>
        SizeF MoveControls(SizeF delta, MoveControlsOptions options);
        /// <summary>
        /// Unlike MoveControls, this also takes a snap line type named restrictedTypes alongside
        /// the step direction.
        /// </summary>
        SizeF MoveByStep(SizeF direction, MoveControlsOptions options, DdrDesigner.Behavior.SnapLines.SnapLineType restrictedTypes);
    }
    internal interface IItemInfoContextProvider
    {
        ControlPlacementInfo GetItemInfoContext();
    }
    /// <summary>
    /// Supplies the snap points used during a move: points that travel with the hit-tested handle,
    /// points that stay fixed, and the single moving point for that handle.
    /// </summary>
    internal interface IMovingPointsProvider
    {
        IEnumerable<GlyphPoint> GetMovingPoints(HitTestPoints hitTestPoints);
        IEnumerable<GlyphPoint> GetFixedPoints();
        PointF GetMovingPoint(HitTestPoints hitTestPoints);
    }
    /// <summary>
    /// Adds a section index to the moving-point contract, for providers that belong to a numbered
    /// section.
    /// </summary>
    internal interface ISectionPointsProvider : IMovingPointsProvider
    {
        int GetSectionIndex();
    }
    internal interface IDataRegionWizardOptions
    {
        bool AutoInvokeDataRegionWizard { get; set; }
    }
    internal static class LicenseKeys
    {
        internal const string LicenseKey = "YOUR_LICENSE_KEY";
    }
    /// <summary>
    /// Builds an expression evaluator service from a set of report parameters, so evaluation sees
    /// the parameter list passed in at creation.
    /// </summary>
    internal interface IExpressionEvaluatorFactory
    {
        GrapeCity.ActiveReports.Core.Rendering.IExpressionEvaluatorService GetExpressionEvaluatorService(IEnumerable<ReportParameter2> parameters);
    }
    internal interface IComponentFactory
    {
        TableLayoutPanel CreateComponent();
    }
    internal interface INamedParameter
    {
        string Name { get; }
    }
    /// <summary>
    /// IsValid has a public setter, so it can be set independently of calling Validate, which
    /// returns a ValidationResult.
    /// </summary>
    internal interface IValidatable
    {
        bool IsValid { get; set; }
        ValidationResult Validate();
    }
    internal interface IDataSetReference
    {
        string DataSetName { get; }
    }
    /// <summary>
    /// Groups the services a wizard step needs behind one object: the service provider, wizard
    /// manager, theme provider, evaluator factory, AI data region cache and name creation.
    /// </summary>
    internal interface IWizardServices
    {
        IServiceProvider ServiceProvider { get; }
        IWizardManager WizardManager { get; }
        IThemeProvider ReportColorsProvider { get; }
        IExpressionEvaluatorFactory EvaluatorService { get; }
        IDataRegionCache AIDataRegionsCache { get; }
        INameCreationService2 NameCreationService { get; }
    }
    internal interface IPageSize
    {
        Length Width { get; }
        Length Height { get; }
        GrapeCity.Viewer.Common.Margin MarginValue { get; }
    }
    /// <summary>
    /// ReportType and PageSettings are always present on the model, while DataRegionType is
    /// nullable, so a model can exist before a data region kind is chosen.
    /// </summary>
    internal interface IReportWizardModel
    {
        ReportWizardReportType ReportType { get; set; }
        PageSettingsModel PageSettings { get; set; }
        DataRegionType? DataRegionType { get; set; }
    }
    /// <summary>
    /// SubModel is itself an IReportWizardModel, so wizard models can nest one level inside
    /// another.
    /// </summary>
    internal interface IReportWizardSubModel : IReportWizardModel
    {
        IReportWizardModel SubModel { get; set; }
    }
    internal interface IWizardDataSource
    {
        IEnumerable<IDataSetReference> DataSets { get; }
        IEnumerable<INamedParameter> Parameters { get; }
    }
    /// <summary>
    /// BeforeFinish takes a FinishState and returns one, letting the finisher pass through or
    /// replace the state before the wizard completes.
    /// </summary>
    internal interface IWizardFinisher
    {
        bool CanGoNext();
        WizardSteps.FinishState BeforeFinish(WizardSteps.FinishState finishState);
    }
    /// <summary>
    /// Returns a bool instead of void, so the caller gets a result back from each busy state
    /// change.
    /// </summary>
    internal interface IBusyStateController
    {
        bool SetBusyState(bool isBusy);
    }
    /// <summary>
    /// ShowError takes an error type, caption and details as separate strings, while ShowSuccess
    /// takes one message; SuppressSuccessMsg toggles success messages with a flag.
    /// </summary>
    internal interface IMessageNotifier
    {
        void ShowSuccess(string message);
        void ShowError(string errorType, string caption, string details);
        void HideInfo();
        void SuppressSuccessMsg(bool suppress);
    }
    /// <summary>
    /// Name and page number boxes take page width, page height and panel width; the current date
    /// box takes only page height and panel width.
    /// </summary>
    internal interface IReportDecorationFactory
    {
        PageReportModel.TextBox CreateReportName(Length pageWidth, Length pageHeight, Length panelWidth);
        PageReportModel.TextBox CreatePageNumbers(Length pageWidth, Length pageHeight, Length panelWidth);
        PageReportModel.TextBox CreateCurrentDate(Length pageHeight, Length panelWidth);
    }
    internal interface IGroupFieldSelection
    {
        string GroupName { get; set; }
        string SourceFieldName { get; set; }
        IEnumerable<ISchemaField> SelectedFields { get; }
    }
    internal interface IBitmapRenderer
    {
        Bitmap Render(RenderOptions renderOptions);
    }
    internal interface IExpressionBuilder
    {
        /// <summary>
        /// When no encoding is given, the expression is built with EncodingParameters.Quotes.
        /// </summary>
        ExpressionInfo BuildExpressionValue(string expression, EncodingParameters encodingParameters = EncodingParameters.Quotes);
    }
    internal interface ICredentialsOptions
    {
        bool IsWindowsAuth { get; set; }
    }
    internal interface IThemeProvider
    {
        IEnumerable<ThemeDescriptor> Themes { get; }
        IEnumerable<StyleSheet> StyleSheets { get; }
        Style DefaultStyle { get; }
        Stream GetTheme(string uri);
    }
    /// <summary>
    /// Recognition runs as a Task over an image stream; progress is exposed both as a current
    /// status property and as a change event, and CancelRecognition is a separate call.
    /// </summary>
    internal interface IReportFromImageRecognizer
    {
        Analyzer.RecognitionStatus CurrentRecognitionStatus { get; }
        event Action<Analyzer.RecognitionStatus> RecognitionStatusChanged;
        Task<RecognizedReport> RecognizeReportFromImage(Stream imageStream);
        void CancelRecognition();
    }
    /// <summary>
    /// Extends IRenderer with a Setup step that receives options of type TOptions, alongside the
    /// inherited Render over a style tree.
    /// </summary>
    internal interface IConfigurableRenderer<TOptions> : IRenderer
    {
        void Setup(TOptions options);
    }
    internal interface IRenderer
    {
        Bitmap Render(StyleTreeBuilder styleTree);
    }
    /// <summary>
    /// Chooses a renderer from the report item type and an evaluated default style.
    /// </summary>
    internal interface IRendererFactory
    {
        IRenderer GetRenderer(ReportItemType itemType, EvaluatedStyle defaultStyle);
    }
    internal interface IStyleEvaluator
    {
        EvaluatedStyle EvaluateStyle(Style style);
    }
    internal interface IIndentLevel
    {
        int Level { get; set; }
    }
    /// <summary>
    /// Alternating styles are addressed by integer index, with MaxIndex as the upper bound exposed
    /// to callers; values are read back as evaluated styles and written as Style objects.
    /// </summary>
    internal interface IAlternatingStyleSettings
    {
        string SettingName { get; }
        int MaxIndex { get; }
        IList<PropertyValuePair> GetStyleExpressions();
        EvaluatedStyle GetAlternatingValues(int index);
        void SetAlternation(int index, Style alternatingStyle);
    }
    /// <summary>
    /// Caches AI-built report item descriptors keyed by data set name and data source name, with
    /// the builder type narrowing Get and optional in Remove, where it defaults to null.
    /// </summary>
    internal interface IDataRegionCache
    {
        IEnumerable<GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Converters.ReportItemDescriptor> Get(string dataSetName, string dataSourceName, GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder.DataRegionBuilderType dataRegionBuilderType);
        void Remove(string dataSetName, string dataSourceName, GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder.DataRegionBuilderType? dataRegionBuilderType = null);
        /// <summary>
        /// Stores the field names together with the descriptors, which the Contains overload taking
        /// field names can compare against.
        /// </summary>
        void AddOrUpdate(string dataSetName, string dataSourceName, IEnumerable<GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Converters.ReportItemDescriptor> descriptor, IEnumerable<string> fields);
        /// <summary>
        /// Takes a data source and a set of data set names to keep, so clearing is scoped to that
        /// data source.
        /// </summary>
        void ClearExcept(string dataSourceName, IReadOnlyCollection<string> dataSetNames);
        bool Contains(string dataSetName, string dataSourceName);
        bool Contains(string dataSetName, string dataSourceName, IEnumerable<string> fieldNames);
        void Remove(string dataSourceName);
        bool IsEmpty();
        void Clear();
    }
    internal interface IBuilder<TResult>
    {
        TResult Build();
    }
    internal interface IStyleApplicable
    {
        void ApplyStyle();
    }
    internal interface IReportItemBuilder
    {
        ReportItem Build(Report report, WizardItemContext settings);
    }
    /// <summary>
    /// Table parts are built separately from the wizard settings; summary rows are created first
    /// and then passed into both CreateGroups and CreateFooter.
    /// </summary>
    internal interface ITableStructureBuilder
    {
        IEnumerable<TableGroup> CreateGroups(TableWizardSettings tableWizardSettings, Table table, IEnumerable<TableRow> footerSummaryRows);
        IEnumerable<TableRow> CreateSummaryRows(TableWizardSettings tableWizardSettings);
        Details CreateDetails(TableWizardSettings tableWizardSettings, Report report, Table table, Length initialWidth);
        /// <summary>
        /// limitColumnMaxSize defaults to false, so header columns are only capped when a caller
        /// asks for it.
        /// </summary>
        Header CreateHeader(Table table, TableWizardSettings tableWizardSettings, Report report, Length initialWidth, bool limitColumnMaxSize = false);
        Footer CreateFooter(IEnumerable<TableRow> footerSummaryRows);
    }
    internal interface IReportItemCloner
    {
        ReportItem Clone(ReportItem source);
    }
    /// <summary>
    /// CreateName takes only a control type, and ResetMemory takes no arguments.
    /// </summary>
    internal interface INameCreationService2
    {
        string CreateName(Type controlType);
        void ResetMemory();
    }
    internal interface IChartTemplateBuilder
    {
        DdrDesigner.Designers.DvChart.UI.TemplateManager.ChartTemplateContext Build();
    }
    internal interface IDataRegionsBuilder
    {
        /// <summary>
        /// The cancellation token is nullable and defaults to null, so builds can be started
        /// without any cancellation.
        /// </summary>
        Task<IEnumerable<GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Converters.ReportItemDescriptor>> BuildDataRegionsAsync(GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder.DataRegionBuilderType dataRegionType, DataSetSettings fields, GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Converters.Services.INameCreationService nameCreationService, CancellationToken? cancellationToken = null);
    }
    /// <summary>
    /// Gives the component size for a data region builder type and returns a report item with
    /// normalized row sizes.
    /// </summary>
    internal interface IDataRegionLayout
    {
        GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Models.ComponentSize GetComponentSize(GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder.DataRegionBuilderType dataRegionType);
        ReportItem NormalizeRowSizes(ReportItem item);
    }
    /// <summary>
    /// Credentials can be stored, read and cleared either per DataSource or per connection string;
    /// reads return a nullable value, so no stored credentials comes back as null rather than an
    /// exception.
    /// </summary>
    internal interface ICredentialStore
    {
        CredentialInfo? GetCredentials(DataSource dataSource);
        CredentialInfo? GetCredentials(string connectionString);
        void SetCredentials(DataSource dataSource, CredentialInfo credentials);
        void SetCredentials(string connectionString, CredentialInfo credentials);
        void ClearCredentials(DataSource dataSource);
        void ClearCredentials(GrapeCity.ActiveReports.Data.DbDataSource dataSource);
        void Clear();
    }
    /// <summary>
    /// Both overloads take an owner window and a schema provider along with the data source or
    /// connection details, and return nullable credentials, so a caller must handle the case where
    /// none are resolved.
    /// </summary>
    internal interface ICredentialResolver
    {
        CredentialInfo? ResolveCredentials(DataSource dataSource, IWin32Window owner, SchemaManager schemaProvider);
        CredentialInfo? ResolveCredentials(string connectionString, string providerName, GrapeCity.ActiveReports.Data.CredentialsMode credentialsMode, IWin32Window owner, SchemaManager schemaProvider);
    }
}

namespace GrapeCity.ActiveReports.Toolbar
{
}
