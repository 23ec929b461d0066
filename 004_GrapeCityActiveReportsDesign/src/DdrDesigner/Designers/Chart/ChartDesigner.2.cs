/*
 * Design-time support for a chart report item: it exposes chart properties as shadow properties,
 * picks the smart panel page to show for the chosen chart part, and keeps a lazily built render
 * component in step with model changes. Editing commands from the nested action list call the
 * designer's add, insert and delete helpers, which change static series, series groupings and
 * category groupings inside one undo transaction each, keeping every static series member paired
 * with a chart series at the same index. Lazily created design wrappers share an
 * initializing-properties counter, so a getter reached again while its wrapper is being built
 * returns null instead of recursing. Component change notifications invalidate, reset or drop the
 * render component and chart data wrapper, and re-sync series types with the chart type except
 * during undo or the type write of SetChartType.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart;
using GrapeCity.ActiveReports.Design.Win;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Tools;


namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart
{
    [ToolboxItem(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed partial class ChartDesigner : ReportItemDesigner, Services.UI.DesignerActionUI.IWizardProvider
    {
        /// <summary>
        /// Pages the smart panel can open on; CreateWizard maps each to a panel builder, and
        /// HomePage doubles as the "no chart part selected" value tested by IsPartSelected.
        /// </summary>
        internal enum SmartPanelPage
        {
            HomePage,
            Title,
            Appearance,
            Data,
            Legend,
            Filters,
            SeriesGrouping,
            CategoryGrouping,
            CustomPaletteColors,
            DataValues,
            AxisXLine,
            AxisXTitle,
            AxisXLabel,
            AxisYLine,
            AxisYTitle,
            AxisYLabel,
            ReferenceLine,
            PlotArea
        }

        private sealed partial class InitializingPropertiesTransaction : IDisposable
        {
            /// <summary>
            /// Raises the designer's initializing-properties level so IsInitializingProperties
            /// reads true until Dispose; levels nest, so the flag only clears when the outermost
            /// using block ends, and a null designer makes the transaction a no-op.
            /// </summary>
            public InitializingPropertiesTransaction(ChartDesigner chartDesigner)
            {
                this.chartDesigner = chartDesigner;
                if (this.chartDesigner != null)

                {

                    chartDesigner.initializingPropertiesLevel++;
                }

            }
            /// <summary>
            /// Undoes the constructor's increment, so a using block restores the level even if the
            /// code it wraps throws.
            /// </summary>
            void IDisposable.Dispose()
            {
                if (this.chartDesigner != null)

                {
                    chartDesigner.initializingPropertiesLevel--;
                    
                }
            }
        }

        /// <summary>
        /// Built on first access from the chart model, the component's site and the site's
        /// expression evaluator service, so Component.Site must be set by then. OnComponentChanged
        /// sets the field back to null when the model object changes, and the next read rebuilds
        /// it.
        /// </summary>
        internal ChartRenderComponent DesignTimeChart
        {
            get
            {
                if (_designTimeChart == null)
                {
                    _designTimeChart = new ChartRenderComponent(ReportItem, Component.Site, Component.Site.GetService<IExpressionEvaluatorService>());
                }
                return _designTimeChart;
            }
        }
        /// <summary>
        /// Chosen by verbs and commands just before the action UI is shown; CreateWizard reads it
        /// to decide which panel to build.
        /// </summary>
        internal SmartPanelPage SmartPanelTarget
        {
            get { return _smartPanelTarget; }
            set { _smartPanelTarget = value; }
        }

        /// <summary>
        /// Several pages share one builder: Appearance, PlotArea and Title open the appearance
        /// panel; the three X axis pages open the X axis panel; the Y axis pages and ReferenceLine
        /// open the Y axis panel; HomePage and anything unlisted open the main panel. For example a
        /// target of AxisXTitle builds the X axis child panel.
        /// </summary>
        public Services.UI.DesignerActionUI.IWizardNavigator CreateWizard()
        {
            switch (_smartPanelTarget)
            {
                case SmartPanelPage.Legend:
                    return ChartSmartPanelBuilder.BuildLegendChildSmartPanel(this);
                case SmartPanelPage.Data:
                    return ChartSmartPanelBuilder.BuildDataChildSmartPanel(this);
                case SmartPanelPage.Appearance:
                case SmartPanelPage.PlotArea:
                case SmartPanelPage.Title:
                    return ChartSmartPanelBuilder.BuildAppearanceChildSmartPanel(this);
                case SmartPanelPage.SeriesGrouping:
                    return ChartSmartPanelBuilder.BuildSeriesGroupingSmartPanel(this);
                case SmartPanelPage.CategoryGrouping:
                    return ChartSmartPanelBuilder.BuildCategoryGroupingSmartPanel(this);
                case SmartPanelPage.DataValues:
                    return ChartSmartPanelBuilder.BuildDataValuesSmartPanel(this);
                case SmartPanelPage.Filters:
                    return ChartSmartPanelBuilder.BuildFiltersSmartPanel(this);
                case SmartPanelPage.CustomPaletteColors:
                    return ChartSmartPanelBuilder.BuildCustomPaletteColorsPanel(this);
                case SmartPanelPage.AxisXLine:
                case SmartPanelPage.AxisXLabel:
                case SmartPanelPage.AxisXTitle:
                    return ChartSmartPanelBuilder.BuildXAxisChildSmartPanel(this);
                case SmartPanelPage.AxisYLine:
                case SmartPanelPage.AxisYLabel:
                case SmartPanelPage.AxisYTitle:
                case SmartPanelPage.ReferenceLine:
                    return ChartSmartPanelBuilder.BuildYAxisChildSmartPanel(this);
                default:
                    return ChartSmartPanelBuilder.BuildMainSmartPanel(this);
            }
        }
        
        /// <summary>
        /// True when the active chart part maps to a page other than HomePage; e.g. a selected
        /// legend maps to Legend and yields true, while a part with no mapping yields false. Verbs
        /// and OpenSmartPanel both branch on this.
        /// </summary>
        internal bool IsPartSelected => ChartActionList.GetSmartPanelFromPartType(chartUI.ActivePartType) != SmartPanelPage.HomePage;

        #region Overrides

        public override void CopyReportItemProperties(GrapeCity.ActiveReports.PageReportModel.ReportItem reportItem)
        {
            GrapeCity.ActiveReports.PageReportModel.Chart assetReportItem = reportItem as GrapeCity.ActiveReports.PageReportModel.Chart;
            if (ReportItem != null) {

            }
        }

        /// <summary>
        /// The base report item cast to the chart model; null if the base item is not a chart,
        /// which ChartActionList rejects with an exception.
        /// </summary>
        internal GrapeCity.ActiveReports.PageReportModel.Chart ReportItem => base.ReportItem as GrapeCity.ActiveReports.PageReportModel.Chart;

        /// <summary>
        /// Gets the glyph for this designer
        /// </summary>
        public override Glyph ControlGlyph
        {
            // Null until Initialize has created chartUI.
            get
            {
                if (chartUI == null)
                {
                    return null;
                }
                return chartUI.ControlGlyph;
            }
        }

        /// <summary>
        /// Runs once per type: fills the shared style list and the chart type command table, then
        /// registers a default design size.
        /// </summary>
        static ChartDesigner()
        {
            // The list of style properties that are exposed by the designer
            StylesArray = new Styles[]
            {
                Styles.BackgroundImage, Styles.BorderColor, Styles.BorderStyle, Styles.BorderWidth,
                Styles.BackgroundColor, Styles.BackgroundGradientType, Styles.BackgroundGradientEndColor,
                Styles.Color, Styles.Font, Styles.Format, Styles.Padding, Styles.TextAlign,
                Styles.TextDecoration, Styles.VerticalAlign, Styles.Direction, Styles.WritingMode,
                Styles.Language, Styles.UnicodeBiDi, Styles.Calendar, Styles.NumeralLanguage,
                Styles.NumeralVariant
            };

            // Pairs each chart type and subtype with a command ID. GetChartTypeFromCommand and
            // GetCommandForChartType search it linearly and take the first match, so IDs and
            // type/subtype pairs must each stay unique; every ID here also appears in a UICommand
            // attribute on OnChartType, which is how the command reaches ChangeChartType.
            typeCommandMap = new ChartTypeCommand[]
            {
                new ChartTypeCommand(ChartType.Column,     ChartSubtype.Plain,                      332),
                new ChartTypeCommand(ChartType.Column,     ChartSubtype.Stacked,                    333),
                new ChartTypeCommand(ChartType.Column,     ChartSubtype.PercentStacked,             334),
                new ChartTypeCommand(ChartType.Bar,        ChartSubtype.Plain,                      321),
                new ChartTypeCommand(ChartType.Bar,        ChartSubtype.Stacked,                    322),
                new ChartTypeCommand(ChartType.Bar,        ChartSubtype.PercentStacked,             323),
                new ChartTypeCommand(ChartType.Combination, ChartSubtype.Plain,                     365),
                new ChartTypeCommand(ChartType.Bubble,     ChartSubtype.Plain,                      331),
                new ChartTypeCommand(ChartType.Area,       ChartSubtype.Plain,                      318),
                new ChartTypeCommand(ChartType.Area,       ChartSubtype.Stacked,                    319),
                new ChartTypeCommand(ChartType.Area,       ChartSubtype.PercentStacked,             320),
                new ChartTypeCommand(ChartType.Doughnut,   ChartSubtype.Plain,                      335),
                new ChartTypeCommand(ChartType.Doughnut,   ChartSubtype.Exploded,                   336),
                new ChartTypeCommand(ChartType.Funnel,     ChartSubtype.Plain,                      340),
                new ChartTypeCommand(ChartType.Waterfall,  ChartSubtype.Plain,                      347),
                new ChartTypeCommand(ChartType.Polar,      ChartSubtype.Plain,                      343),
                new ChartTypeCommand(ChartType.Line,       ChartSubtype.Plain,                      324),
                new ChartTypeCommand(ChartType.Line,       ChartSubtype.Smooth,                     325),
                new ChartTypeCommand(ChartType.Pie,        ChartSubtype.Plain,                      326),
                new ChartTypeCommand(ChartType.Pie,        ChartSubtype.Exploded,                   327),
                new ChartTypeCommand(ChartType.Range,      ChartSubtype.Plain,                      346),
                new ChartTypeCommand(ChartType.Pyramid,    ChartSubtype.Plain,                      341),
                new ChartTypeCommand(ChartType.Radar,      ChartSubtype.Plain,                      345),
                new ChartTypeCommand(ChartType.Scatter,    ChartSubtype.Plain,                      328),
                new ChartTypeCommand(ChartType.Scatter,    ChartSubtype.Line,                       329),
                new ChartTypeCommand(ChartType.Scatter,    ChartSubtype.SmoothLine,                 330),
                new ChartTypeCommand(ChartType.Stock,      ChartSubtype.HighLowClose,               337),
                new ChartTypeCommand(ChartType.Stock,      ChartSubtype.OpenHighLowClose,           338),
                new ChartTypeCommand(ChartType.Stock,      ChartSubtype.Candlestick,                339),
                new ChartTypeCommand(ChartType.Gantt,      ChartSubtype.Plain,                      342)
            };

            // When no culture service is registered, no preferred size is added for chart
            // designers.
            DesignerCultureService designerCultureService = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;
            if (designerCultureService != null)
            {
                designerCultureService.AddPreferableComponentSize(typeof(ChartDesigner), new DesignSize(designerCultureService.ChartDefaultWidth, designerCultureService.ChartDefaultHeight));
            }
        }

        /// <summary>
        /// Handles changes to this chart and to its style designer component: rebuilds part glyphs,
        /// syncs series types, and decides whether the render component is dropped, invalidated or
        /// reset.
        /// </summary>
        protected override void OnComponentChanged(object sender, ComponentChangedEventArgs args)
        {
            // Changes to unrelated components skip all chart-specific handling but still reach the
            // glyph flag and base handling below.
            if (args != null &&
                (
                    args.Component == Component ||
                    IsComponentStyleDesigner(args.Component)
                )
            )
            {
                if (args.Member != null)
                {
                    // Part glyphs are rebuilt after the chart is renamed or its value axes change.
                    if (args.Member.Name == "ComponentName" ||
                        args.Member.Name == "ChartValueAxes")
                    {
                        chartUI.CreateSelectablePartsGlyphs();
                    }
                }

                // If the render component has never been built, there is nothing to refresh; the
                // next DesignTimeChart read creates it from the current model.
                if (_designTimeChart != null) 
                {
                    if (args.Member != null)
                    {
                        if (args.Member.Name == "Type" ||
                            args.Member.Name == "Subtype")
                        {
                            // Undo replays recorded values, and _suppressSync is set by
                            // SetChartType only while Type is written, so the sync runs once
                            // Subtype arrives with the final pair.
                            if (!UndoService.UndoInProgress && !_suppressSync)
                            {
                                SyncChartAndSeriesType();
                            }
                        }
                    }

                    // A null member marks a whole-component change; the chart data wrapper is
                    // destroyed so the next ChartData read rebuilds it from the model.
                    if (args.Member == null ||
                        args.Member.Name == "ChartData")
                    {
                        DestroyChartData();
                    }

                    // If the model object was replaced, the render component is dropped; a size
                    // change only invalidates it, a location change leaves it alone, and every
                    // other change (including a whole-component one) resets it.
                    if (_designTimeChart.ChartDefinition != ReportItem)
                    {
                        _designTimeChart = null;
                    }
                    else if (args.Member != null && args.Member.Name == "ComponentSize")
                    {
                        _designTimeChart.Invalidate();
                    }
                    else if (args.Member == null || args.Member.Name != "ComponentLocation")
                    {
                        _designTimeChart.Reset();
                    }
                }
            }

            // Only the chart's own changes are forwarded to the UI host, not those of its style
            // designer.
            if (Component == args.Component)
            {
                chartUI.OnComponentChanged(sender, args);
            }

            // Glyph bounds are flagged for recalculation after any change, as with scale changes.
            chartUI.UpdateGlypsBounds = true;

            base.OnComponentChanged(sender, args);

            // Data adorners are repainted after base handling so they reflect the updated state.
            if (chartUI.DataAdornersVisible)
            {
                chartUI.InvalidateChart(ChartAdornerController.ChartParts.AllAdornments);
            }
        }
        
        /// <summary>
        /// Makes every series carry the chart's type and subtype; a series whose new type is not
        /// mixable is also moved to the first value axis, or to no axis name when the chart has
        /// none. Example: a chart set to Line/Smooth with a series still Column/Plain gets that
        /// series rewritten to Line/Smooth.
        /// </summary>
        private void SyncChartAndSeriesType()
        {
            var chart = _designTimeChart.ChartDefinition;
            
            // ToArray takes a snapshot before any series is changed, so the writes in the loop
            // cannot alter what is being enumerated.
            var inconsistentSeries =
                chart.ChartData.Where(a => a.Type != chart.Type || a.Subtype != chart.Subtype).ToArray();
            
            // Returning here means no transaction is opened when all series already match.
            if (!inconsistentSeries.Any())
                return;

            // All series updates form one undoable transaction; finally ends it even if a property
            // write throws.
            StartTransaction(ReportComponentDesigner.TransactionOption.CompleteSerialization);
            try
            {
                foreach (var series in inconsistentSeries)
                {
                    series.Type = chart.Type;
                    series.Subtype = chart.Subtype;

                    if (!series.Type.IsMixable())
                    {
                        series.ValueAxisName = chart.ChartValueAxes.Select(a => a.Axis.Name).FirstOrDefault();
                    }
                }
            }
            finally
            {
                EndTransaction();
            }
        }

        protected override void OnScaleChanged(object sender, EventArgs e)
        {
            // A scale change moves glyphs on screen, so their bounds are recalculated.
            chartUI.UpdateGlypsBounds = true;
            base.OnScaleChanged(sender, e);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            // The render component, if built, is invalidated to redraw at the new size.
            if (_designTimeChart != null)
            {
                _designTimeChart.Invalidate();
            }
            base.OnSizeChanged(e);
        }

        /// <summary>
        /// Initializes the component with default values
        /// </summary>
        public override void InitializeComponentDefaults()
        {
            // Base defaults are applied first; the chart-specific values below then replace title,
            // legend, axes and plot area outright.
            base.InitializeComponentDefaults();

            ReportItem.Title = new Title();
            ReportItem.Title.Style.TextAlign = ExpressionInfo.FromString("Center");
            ReportItem.Title.Caption = ExpressionInfo.FromString("Chart title");

            // A new chart shows a column-layout legend at the right centre with smart settings on.
            ReportItem.Legend = new Legend();
            ReportItem.Legend.Visible = true;
            ReportItem.Legend.UseSmartSettings = true;
            ReportItem.Legend.Layout = LegendLayout.Column;
            ReportItem.Legend.Position = LegendPosition.RightCenter;

            // Both axes start visible with captions "Axis X" and "Axis Y".
            ReportItem.CategoryAxis = new ValueCategoryAxis();
            ReportItem.CategoryAxis.Axis.Title.Caption = ExpressionInfo.FromString("Axis X");
            ReportItem.CategoryAxis.Axis.Visible = true;

            ReportItem.ValueAxis = new ValueCategoryAxis();
            ReportItem.ValueAxis.Axis.Title.Caption = ExpressionInfo.FromString("Axis Y");
            ReportItem.ValueAxis.Axis.Visible = true;

            ReportItem.PlotArea = new PlotArea();
            ReportItem.PlotArea.Style.BackgroundColor = ExpressionInfo.FromString("Transparent");

            // 3D starts disabled but with an orthographic projection, rotation and inclination of
            // 20, and real shading already set.
            ReportItem.ThreeDProperties.Enabled = false;
            ReportItem.ThreeDProperties.ProjectionMode = ThreeDPropertiesProjectionMode.Orthographic;
            ReportItem.ThreeDProperties.Rotation = 20;
            ReportItem.ThreeDProperties.Inclination = 20;
            ReportItem.ThreeDProperties.Shading = ThreeDPropertiesShading.Real;
            // A new chart starts with no series.
            ReportItem.ChartData.Clear();

            // The type selector is shown on a fresh chart; SetChartType hides it once a type is
            // picked.
            DisplayTypeSelector = true;
            chartUI.ShowChartTypeSelector = true;

            // Glyphs are rebuilt because title, legend and axes were all replaced above.
            chartUI.CreateSelectablePartsGlyphs();
        }

        #endregion

        #region Data Properties

        /// <summary>
        /// Filter list exposed through the Filters shadow property with the filters editor;
        /// AddShadowProxies seeds it from a new chart's filters.
        /// </summary>
        public List<Filter> Filters { get; private set; }

        #endregion

        #region Constructor and Initialization

        /// <summary>
        /// Constructs a new designer
        /// </summary>
        public ChartDesigner()
        {
            // Part verbs and whole-chart verbs are kept apart; the Verbs property returns one set
            // or the other.
            _chartPartVerbs = new DesignerVerbCollection();
            _chartVerbs = new DesignerVerbCollection();
            // Starting at 1 makes the first default static series label "Value1".
            nextDataLabel = 1;
        }

        public override void Initialize(IComponent comp)
        {
            // Base initialization must run first so ReportItem and the site are available to the
            // steps below.
            base.Initialize(comp);

            // Uses the site name, so the component must already be sited.
            AccessibleName = comp.Site.Name;

            // Shadow properties are registered before the action list is added, so
            // GetSortedActionItems can find them.
            AddShadowProxies(comp);

            // Dataset parameter properties for the chart are added to this designer.
            DatasetParametersDesigner<GrapeCity.ActiveReports.PageReportModel.Chart> p = new DatasetParametersDesigner<GrapeCity.ActiveReports.PageReportModel.Chart>(ReportItem);
            GrabProperties(p);
            ActionLists.Add(new ChartActionList(this));

            var chartTreeDesigner = ((Component)this).GetService(typeof(IDesignerHost)) as IDesignerHost;
            // The UI host gets the designer host from the service provider; glyphs, selection and
            // adorners are all reached through chartUI afterwards.
            chartUI = new ChartUIHost(this, chartTreeDesigner);

            // The render component is left unbuilt until DesignTimeChart is first read.
            _designTimeChart = null;

            CreateVerbs();
        }

        /// <summary>
        /// Creates the smart tag verbs
        /// </summary>
        private void CreateVerbs()
        {
            // Each verb opens the smart panel; the page-specific ones set SmartPanelTarget first
            // in their handlers.
            DesignerVerb openChartSmartPanelVerb = new DesignerVerb(CommonResources.OpenSmartPanelLinkText, OnOpenSmartPanelVerb);

            DesignerVerb openAppearanceSmartPanelVerb = new DesignerVerb(CommonResources.ChartAppearanceLinkText, OnAppearanceVerb);

            DesignerVerb openChartDataSmartPanelVerb = new DesignerVerb(CommonResources.ChartDataLinkText, OnDataVerb);

            DesignerVerb openLegendSmartPanelVerb = new DesignerVerb(CommonResources.ChartLegendLinkText, OnLegendVerb);

            DesignerVerb openXAxisSmartPanelVerb = new DesignerVerb(CommonResources.ChartXAxisLinkText, OnXAxisVerb);

            DesignerVerb openYAxisSmartPanelVerb = new DesignerVerb(CommonResources.ChartYAxisLinkText, OnYAxisVerb);
            
            // With a chart part selected only the generic open verb is offered; otherwise the
            // page-specific verbs are.
            _chartPartVerbs.AddRange(new[] { openChartSmartPanelVerb });
            _chartVerbs.AddRange(new[] {openAppearanceSmartPanelVerb, openChartDataSmartPanelVerb,
                openLegendSmartPanelVerb, openXAxisSmartPanelVerb, openYAxisSmartPanelVerb});
        }
        #endregion

        #region Data System methods

        /// <summary>
        /// Disposes resources other than the component
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // A second call returns at once, without reaching base.Dispose again.
            if (isDisposed)
                return;

            try
            {
                // Managed cleanup (UI host, chart series components, render component state) runs
                // only on explicit disposal; isDisposed is set either way.
                if (disposing)
                {
                    if (chartUI != null)
                        chartUI.Dispose();
                        
                    DestroyChartData();
                    if (_designTimeChart != null)
                    {
                        _designTimeChart.Reset();
                    }
                }
                isDisposed = true;
            }
            finally
            {
                // finally makes base disposal run even if the chart cleanup above throws.
                base.Dispose(disposing);
            }
        }
        #endregion

        public override Styles[] StyleProperties
        {
            // One static array shared by every chart designer instance.
            get { return StylesArray; }
        }

        /// <summary>
        /// Reads and writes the chart's type selector visibility through the model's helpers;
        /// SetChartType writes false through this shadow property.
        /// </summary>
        [ShadowProperty("DisplayTypeSelector", "DisplayTypeSelector")]
        [Browsable(false)]
        private bool DisplayTypeSelector
        {
            get
            {
                return ReportItem.DisplayTypeSelector();
            }
            set
            {
                ReportItem.SetTypeSelectorVisibility(value);
            }
        }

        /// <summary>
        /// Passes straight through to the chart's accessible description.
        /// </summary>
        [ShadowProperty("PropertyAccessibleDescription", "PropertyAccessibleDescriptionDescription")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        internal ExpressionInfo AccessibleInfo
        {
            get
            {
                return ReportItem.AccessibleDescription;
            }
            set
            {
                ReportItem.AccessibleDescription = value;
            }
        }

        /// <summary>
        /// Wrapper over the chart data, built once and cached until DestroyChartData clears it.
        /// While any wrapper is being built the getter returns null, so code reached from a wrapper
        /// constructor cannot start building another.
        /// </summary>
        [ShadowProperty("PropertyChartData", "PropertyChartDataDescription")]
        [Category("Data")]
        [Browsable(false)]
        private DesignChartData ChartData
        {
            get
            {
                if (this.IsInitializingProperties)
                    return null;

                if (chartData == null)
                {
                    // The using block raises the initializing level for the duration of the
                    // constructor and lowers it afterwards, even on failure.
                    using (this.BeginInitializingProperties())
                    {
                        chartData = new DesignChartData(this);
                    }
                }
                return chartData;
            }
        }

        /// <summary>
        /// Same lazy, reentrancy-guarded pattern as ChartData, here for the series groupings
        /// wrapper.
        /// </summary>
        [ShadowProperty("PropertySeriesGroupings", "PropertySeriesGroupingsDescription")]
        [Category("Data")]
        [Browsable(false)]
        private DesignSeriesGroupings SeriesGroupings
        {
            get
            {
                if (this.IsInitializingProperties)
                    return null;

                if (seriesGroupings == null)
                {
                    using (this.BeginInitializingProperties())
                    {
                        seriesGroupings = new DesignSeriesGroupings(this);
                    }
                }
                return seriesGroupings;
            }
        }

        /// <summary>
        /// Same lazy, reentrancy-guarded pattern, for the category groupings wrapper.
        /// </summary>
        [ShadowProperty("PropertyCategoryGroupings", "PropertyCategoryGroupingsDescription")]
        [Category("Data")]
        [Browsable(false)]
        private DesignCategoryGroupings CategoryGroupings
        {
            get
            {
                if (this.IsInitializingProperties)
                    return null;

                if (categoryGroupings == null)
                {
                    using (this.BeginInitializingProperties())
                    {
                        categoryGroupings = new DesignCategoryGroupings(this);
                    }
                }
                return categoryGroupings;
            }

        }

        /// <summary>
        /// Same lazy, reentrancy-guarded pattern; the 3D wrapper is built over the chart model
        /// itself.
        /// </summary>
        [ShadowProperty("PropertyThreeDProperties", "PropertyThreeDPropertiesDescription")]
        [Category("Appearance")]
        [Browsable(false)]
        internal DesignThreeDProperties ThreeDProperties
        {
            get
            {
                if (this.IsInitializingProperties)
                    return null;

                if (designThreeDProperties == null)
                {
                    using (BeginInitializingProperties())
                    {
                        designThreeDProperties = new DesignThreeDProperties(this.ReportItem);
                    }
                }
                return designThreeDProperties;
            }
        }
        
        /// <summary>
        /// Palette name read from and written to the model, converted for display by the palette
        /// type converter.
        /// </summary>
        [ShadowProperty("PropertyChartPalette", "PropertyChartPaletteDescription")]
        [Category("Appearance")]
        [TypeConverter(typeof(ChartPaletteTypeConverter))]
        [ForceConvert(true)]
        internal string Palette 
        {
            get { return ReportItem.ChartPalette; }
            set { ReportItem.ChartPalette = value; }
        }

        /// <summary>
        /// Registers the chart properties the designer shows; a freshly created chart serves as the
        /// template for the property expressions, while values come from the real report item.
        /// </summary>
        private void AddShadowProxies(IComponent comp)
        {
            GrapeCity.ActiveReports.PageReportModel.Chart chart = new GrapeCity.ActiveReports.PageReportModel.Chart();
            // Filters is seeded from the template chart's filter list, so it starts with whatever
            // a new chart holds.
            this.Filters = chart.Filters.ToList();
            this.AddProperty(chart, x => x.Title, Categories.Appearance, BrowsableAttribute.No, new DescriptionAttribute(GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.PropertyChartTitleDescription) as Attribute, new DisplayNameAttribute(GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.PropertyChartTitle) as Attribute);
            this.AddProperty(chart, x => x.CategoryAxis, Categories.Appearance, BrowsableAttribute.No, new DescriptionAttribute(CommonResources.PropertyXAxisDescription) as Attribute, new DisplayNameAttribute(CommonResources.PropertyXAxis) as Attribute);
            this.AddProperty(chart, x => x.ValueAxis, Categories.Appearance, BrowsableAttribute.No, new DescriptionAttribute(CommonResources.PropertyYAxisDescription) as Attribute, new DisplayNameAttribute(CommonResources.PropertyYAxis) as Attribute);
            this.AddProperty(chart, x => x.PlotArea, Categories.Appearance, BrowsableAttribute.No, new DescriptionAttribute(CommonResources.PropertyPlotAreaDescription) as Attribute, new DisplayNameAttribute(CommonResources.PropertyPlotArea) as Attribute);
            this.AddProperty(chart, x => x.Legend, Categories.Data, BrowsableAttribute.No, new DescriptionAttribute(CommonResources.PropertyLegendDescription) as Attribute, new DisplayNameAttribute(CommonResources.PropertyLegend) as Attribute);
            this.AddProperty(chart, x => x.Type, true, Categories.Appearance, new DescriptionAttribute(CommonResources.PropertyChartTypeDescription) as Attribute, new DisplayNameAttribute(CommonResources.PropertyChartType) as Attribute, new TypeConverterAttribute(typeof(ResourceEnumConverter)) as Attribute);
            this.AddProperty(chart, x => x.Subtype, true, Categories.Appearance, new DescriptionAttribute(CommonResources.PropertyChartSubtypeDescription) as Attribute, new DisplayNameAttribute(CommonResources.PropertyChartSubtype) as Attribute, new TypeConverterAttribute(typeof(ResourceEnumConverter)) as Attribute);
            this.AddProperty(chart, x => x.ChartCustomPaletteColors, Categories.Appearance, new DescriptionAttribute(CommonResources.PropertyChartCustomPaletteColorsDescription), new DisplayNameAttribute(CommonResources.PropertyChartCustomPaletteColors));
            this.AddProperty(chart, x => x.PointWidth, Categories.Appearance, new DescriptionAttribute(CommonResources.PropertyPointWidthDescription), new DisplayNameAttribute(CommonResources.PropertyPointWidth));
            this.AddProperty(chart, x => x.DataSetName, Categories.Data, new DescriptionAttribute(CommonResources.PropertyDataSetNameDescription) as Attribute, new DisplayNameAttribute(CommonResources.PropertyDataSetName) as Attribute);
            this.AddProperty(chart, x => x.NoRows, Categories.Data, new DescriptionAttribute(CommonResources.PropertyNoRowsDescription) as Attribute, new DisplayNameAttribute(CommonResources.PropertyNoRows) as Attribute);
            // Filters is registered against the designer itself, not the chart, so
            // GetSortedActionItems gives it the designer as owner.
            this.AddProperty(this, x => x.Filters, Categories.Data, new EditorAttribute(typeof(FiltersUiTypeEditor<GrapeCity.ActiveReports.PageReportModel.ReportItem>), typeof(UITypeEditor)) as Attribute, new DescriptionAttribute(CommonResources.PropertyFiltersDescription) as Attribute, new DisplayNameAttribute(CommonResources.PropertyFilters) as Attribute);
            // Page break properties are left out for dashboard reports.
            if (DesignerHelper.IsDashboardReport(comp) == false)
            {
                this.AddProperty(chart, x => x.PageBreakAtStart, Categories.Layout, new DescriptionAttribute(CommonResources.PropertyPageBreakAtChartStartDescription) as Attribute, new DisplayNameAttribute(CommonResources.PropertyPageBreakAtStart) as Attribute);
                this.AddProperty(chart, x => x.PageBreakAtEnd, Categories.Layout, new DescriptionAttribute(CommonResources.PropertyPageBreakAtChartEndDescription) as Attribute, new DisplayNameAttribute(CommonResources.PropertyPageBreakAtEnd) as Attribute);
            }
            this.AddProperty(chart, x => x.NewPage, Categories.Layout, new DefaultValueAttribute(StartNewPage.Default) as Attribute, new DisplayNameAttribute(Design.Resources.Ddr.Resources.PropertyNewPage) as Attribute, new DescriptionAttribute(Design.Resources.Ddr.Resources.PropertyNewPageDescription) as Attribute);
            // Value axes are registered but hidden; OnComponentChanged still watches this member
            // name to rebuild part glyphs.
            this.AddProperty(chart, x => x.ChartValueAxes, new BrowsableAttribute(false));
        }

        private bool IsInitializingProperties
        {
            // Greater than zero while any InitializingPropertiesTransaction is still undisposed.
            get { return initializingPropertiesLevel > 0; }
        }

        private IDisposable BeginInitializingProperties()
        {
            return new InitializingPropertiesTransaction(this);
        }

        private bool SeriesGroupingNameExixts(SeriesGroupingCollection series, int _n)
        {
            // The candidate name comes from SeriesNameFormat with the chart name and the number;
            // it is compared case-insensitively with each grouping's dynamic series grouping name.
            string pickedSeriesGrpuingName = string.Format(SeriesNameFormat, ReportItem.Name, _n);
            foreach (SeriesGrouping tempSeriesGroup in series)
            {
                if (string.Compare(tempSeriesGroup.DynamicSeries.Grouping.Name, pickedSeriesGrpuingName, true) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        private bool CategoryGroupingNameExists(CategoryGroupingCollection categories, int _n)
        {
            // Same check as for series, using CategoryNameFormat and the dynamic categories
            // grouping names.
            string pickedCategoryGrpuingName = string.Format(CategoryNameFormat, ReportItem.Name, _n);
            foreach (CategoryGrouping tempCatGroup in categories)
            {
                string existingCategoryGroupingName = tempCatGroup.DynamicCategories.Grouping.Name;
                if (string.Compare(pickedCategoryGrpuingName, existingCategoryGroupingName, true) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Tries 1, 2, 3 and so on until a name is free; e.g. if names for 1 and 2 exist, the name
        /// for 3 is returned, while a gap at 1 is reused first.
        /// </summary>
        public string GetNewSeriesGroupingName()
        {
            int _n = 1;
            while (SeriesGroupingNameExixts(ReportItem.SeriesGroupings, _n))
            {
                _n++;
            }
            return string.Format(ChartDesigner.SeriesNameFormat, ReportItem.Name, _n);
        }

        /// <summary>
        /// Same smallest-free-number search as for series names, over the category groupings.
        /// </summary>
        public string GetNewCategoriesGroupingName()
        {
            int _n = 1;
            while (CategoryGroupingNameExists(ReportItem.CategoryGroupings, _n))
            {
                _n++;
            }
            return string.Format(ChartDesigner.CategoryNameFormat, ReportItem.Name, _n);
        }

        private void AddStaticSeries(int index)
        {
            // The counter belongs to this designer and is never reset, so labels go "Value1",
            // "Value2" and so on even after series are deleted.
            AddStaticSeries(index, ExpressionInfo.FromString(String.Format("Value{0}", nextDataLabel++)), ExpressionInfo.FromString(""), "");
        }

        /// <summary>
        /// Adds one static series member and its chart series at the same index, in one
        /// transaction, so static member i and chart data entry i keep referring to the same
        /// series.
        /// </summary>
        private void AddStaticSeries(int index, ExpressionInfo label, ExpressionInfo value, string dataSetName)
        {
            StartTransaction(ReportComponentDesigner.TransactionOption.CompleteSerialization);
            try
            {
                // The chart takes the caller's dataset only if it has none yet; an existing
                // dataset is never replaced.
                if ((ReportItem.DataSetName.Length == 0) && (dataSetName.Length > 0))
                {
                    ReportItem.DataSetName = dataSetName;
                }

                DesignSeriesGroupings series = SeriesGroupings;
                DesignSeriesGrouping seriesGrouping = null;

                // The loop keeps the last grouping that has static members, and DeleteChartSeries
                // picks its grouping the same way.
                foreach (DesignSeriesGrouping grouping in series)
                {
                    if (grouping.StaticSeries != null && grouping.StaticSeries.Count > 0)
                    {
                        seriesGrouping = grouping;
                    }
                }

                DataValue dataValue = new DataValue();
                dataValue.Value = value;

                StaticMember _staticMember = new StaticMember();
                _staticMember.Label = label;
                // With no static grouping yet, an empty one is added and used through its design
                // wrapper.
                if (seriesGrouping == null)
                {
                    SeriesGrouping _seriesGrouping = new SeriesGrouping();
                    int _new_obj_sg = series.Add(_seriesGrouping);
                    seriesGrouping = series[_new_obj_sg];
                }
                // Out-of-range indexes append: with 3 static members, an index of -1 or 7 becomes
                // 3.
                if (index < 0 || index > seriesGrouping.StaticSeries.Count)
                {
                    index = seriesGrouping.StaticSeries.Count;
                }
                seriesGrouping.StaticSeries.Insert(index, _staticMember);

                DesignChartData chartData = ChartData;
                var point = new DataPoint();
                point.DataValues.Add(dataValue);
                // The new chart series takes the chart's current type and subtype and the first
                // value axis name, or null when there are no value axes.
                ChartSeries chartSeries = new ChartSeries
                {
                    Type = this.ReportItem.Type,
                    Subtype = this.ReportItem.Subtype,
                    ValueAxisName = this.ReportItem.ChartValueAxes.Select(m => m.Axis.Name).FirstOrDefault()
                };
                chartSeries.DataPoints.Add(point);
                // Inserted at the same index as the static member to keep the two lists aligned.
                chartData.Insert(index, chartSeries);
            }
            finally
            {
                EndTransaction();
            }
        }

        private void AddCategory(int index)
        {
            // Default category: empty label, the next free generated name, and an empty string
            // literal as group expression.
            AddCategory(index, ExpressionInfo.FromString(""), GetNewCategoriesGroupingName(), ExpressionInfo.FromString("\"\""), "");
        }

        /// <summary>
        /// Inserts one dynamic category grouping in a transaction; the label is set on both the
        /// member and its grouping, and the expression becomes the grouping's only group
        /// expression.
        /// </summary>
        private void AddCategory(int index, ExpressionInfo label, string name, ExpressionInfo expression, string dataSetName)
        {
            StartTransaction(ReportComponentDesigner.TransactionOption.CompleteSerialization);
            try
            {
                if ((ReportItem.DataSetName.Length == 0) && (dataSetName.Length > 0))
                {
                    ReportItem.DataSetName = dataSetName;
                }

                // Negative or too-large indexes append; e.g. with 2 groupings an index of -1
                // becomes 2.
                if (index < 0 || index > CategoryGroupings.Count)
                {
                    index = CategoryGroupings.Count;
                }

                DynamicCategoriesSeries _dynCatSeries = new DynamicCategoriesSeries();
                _dynCatSeries.Label = label;
                _dynCatSeries.Grouping.Label = label;
                _dynCatSeries.Grouping.Name = name;
                _dynCatSeries.Grouping.GroupExpressions.Add(expression);

                CategoryGrouping _catGrouping = new CategoryGrouping();
                _catGrouping.DynamicCategories = _dynCatSeries;
                CategoryGroupings.Insert(index, _catGrouping);
            }
            finally
            {
                EndTransaction();
            }
        }

        private void AddDynamicSeries(int index)
        {
            // Default series grouping: empty label, the next free generated name, and an empty
            // string literal as group expression.
            AddDynamicSeries(index, ExpressionInfo.FromString(""), GetNewSeriesGroupingName(), ExpressionInfo.FromString("\"\""), "");
        }

        /// <summary>
        /// Same construction as AddCategory, but the dynamic member is inserted as a series
        /// grouping.
        /// </summary>
        private void AddDynamicSeries(int index, ExpressionInfo label, string name, ExpressionInfo expression, string dataSetName)
        {
            StartTransaction(ReportComponentDesigner.TransactionOption.CompleteSerialization);
            try
            {
                if ((ReportItem.DataSetName.Length == 0) && (dataSetName.Length > 0))
                {
                    ReportItem.DataSetName = dataSetName;
                }

                // Negative or too-large indexes append at the end of the series groupings.
                if (index < 0 || index > SeriesGroupings.Count)
                {
                    index = SeriesGroupings.Count;
                }

                DynamicCategoriesSeries _dynSeries = new DynamicCategoriesSeries();
                _dynSeries.Label = label;
                _dynSeries.Grouping.Label = label;
                _dynSeries.Grouping.Name = name;
                _dynSeries.Grouping.GroupExpressions.Add(expression);

                SeriesGrouping _seriesGrouping = new SeriesGrouping();
                _seriesGrouping.DynamicSeries = _dynSeries;
                SeriesGroupings.Insert(index, _seriesGrouping);
            }
            finally
            {
                EndTransaction();
            }
        }

        /// <summary>
        /// Removes the static series member and the chart series at the same index; returns false
        /// when there is no static grouping or the index is past its last member. The early returns
        /// still end the transaction through finally.
        /// </summary>
        private bool DeleteChartSeries(int pointIndex)
        {
            StartTransaction(ReportComponentDesigner.TransactionOption.CompleteSerialization);
            try
            {
                DesignSeriesGroupings series = SeriesGroupings;
                DesignSeriesGrouping seriesGrouping = null;
                foreach (DesignSeriesGrouping grouping in series)
                {
                    if (grouping.StaticSeries != null && grouping.StaticSeries.Count > 0)
                    {
                        seriesGrouping = grouping;
                    }
                }

                if (seriesGrouping == null)
                {
                    return false;
                }
                if (pointIndex > seriesGrouping.StaticSeries.Count - 1)
                {
                    return false;
                }

                seriesGrouping.StaticSeries.RemoveAt(pointIndex);
                // When the last static member goes, the now empty grouping is removed too; e.g.
                // deleting index 0 of a single member leaves no static grouping and empty chart
                // data.
                if (seriesGrouping.StaticSeries.Count == 0)
                {
                    series.Remove(seriesGrouping);
                }

                ChartData.RemoveAt(pointIndex);
            }
            finally
            {
                EndTransaction();
            }
            return true;
        }
        /// <summary>
        /// Removes the category grouping at a raw collection index, such as one from
        /// GetCategoryGroupingIndex; out-of-range indexes return false, and the transaction is
        /// still ended.
        /// </summary>
        private bool DeleteCategory(int index)
        {
            StartTransaction(ReportComponentDesigner.TransactionOption.CompleteSerialization);
            try
            {
                if (index < 0 || index >= CategoryGroupings.Count)
                {
                    return false;
                }

                CategoryGroupings.RemoveAt(index);
            }
            finally
            {
                EndTransaction();
            }
            return true;
        }

        /// <summary>
        /// Removes the series grouping at a raw collection index, such as one from
        /// GetSeriesGroupingIndex; out-of-range indexes return false.
        /// </summary>
        private bool DeleteSeries(int index)
        {
            StartTransaction(ReportComponentDesigner.TransactionOption.CompleteSerialization);
            try
            {
                if (index < 0 || index >= SeriesGroupings.Count)
                {
                    return false;
                }
                
                SeriesGroupings.RemoveAt(index);
            }
            finally
            {
                EndTransaction();
            }
            return true;
        }

        /// <summary>
        /// Labels come from the first grouping with static members only; the loop breaks after it.
        /// activeIndex is the position of selectedItem in chart data, or -1 if absent.
        /// </summary>
        internal string[] GetStaticSeriesLabels(IComponent selectedItem, out int activeIndex)
        {
            activeIndex = -1;
            List<string> result = new List<string>();
            foreach (SeriesGrouping grouping in ReportItem.SeriesGroupings)
            {
                if (grouping.StaticSeries != null && grouping.StaticSeries.Count > 0)
                {
                    for (int i = 0; i < grouping.StaticSeries.Count; i++)
                    {
                        // A label different from an empty expression is shown as is; otherwise a
                        // numbered name is used, so labels "Sales" and empty give "Sales" and
                        // "Value 2".
                        if (grouping.StaticSeries[i].Label !=  ExpressionInfo.FromString(""))
                        {
                            result.Add(grouping.StaticSeries[i].Label.Expression);
                        }
                        else
                        {
                            result.Add(String.Format("Value {0}", i + 1));
                        }
                    }
                    break;
                }
            }
            if (ChartData != null)
            {
                for (int i = 0; i < ChartData.Count; i++)
                {
                    if (ChartData[i] == selectedItem)
                    {
                        activeIndex = i;
                    }
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Lists grouping names of category groupings that have dynamic categories. activeIndex
        /// counts positions in this list, not in CategoryGroupings, so it differs from
        /// GetCategoryGroupingIndex when some grouping has no dynamic categories.
        /// </summary>
        internal string[] GetCategoryGroupingNames(IComponent selectedItem, out int activeIndex)
        {
            activeIndex = -1;
            List<string> result = new List<string>();
            if (CategoryGroupings != null)
            {
                foreach (DesignCategoryGrouping grouping in CategoryGroupings)
                {
                    if (grouping.DynamicCategories != null)
                    {
                        if (grouping.DynamicCategories == selectedItem)
                        {
                            activeIndex = result.Count;
                        }
                        
                        // The grouping is read through the design wrapper's "Grouping" value.
                        GroupingDefinition _catGroup = ((DesignComponentWrapper)grouping.DynamicCategories).GetValue("Grouping") as GroupingDefinition;
                        result.Add(_catGroup.Name);
                    }
                }
            }
            
            return result.ToArray();
        }

        /// <summary>
        /// Same as for categories, but groupings with static members are skipped, so only dynamic
        /// series groupings are named.
        /// </summary>
        internal string[] GetSeriesGroupingNames(IComponent selectedItem, out int activeIndex)
        {
            activeIndex = -1;
            List<string> result = new List<string>();
            if (SeriesGroupings != null)
            {
                foreach (DesignSeriesGrouping grouping in SeriesGroupings)
                {
                    if (grouping.StaticSeries == null || grouping.StaticSeries.Count <= 0)
                    {
                        if (grouping.DynamicSeries != null)
                        {
                            if (grouping.DynamicSeries == selectedItem)
                            {
                                activeIndex = result.Count;
                            }
                        
                            GroupingDefinition _seriesGroup = ((DesignComponentWrapper) grouping.DynamicSeries).GetValue("Grouping") as GroupingDefinition;
                            result.Add(_seriesGroup.Name);
                        }
                    }
                }
            }
            
            return result.ToArray();
        }

        /// <summary>
        /// pointIndex is first checked against the whole collection, then counted only over
        /// groupings whose dynamic categories have a non-null label; e.g. if grouping 0 lacks
        /// dynamic categories, pointIndex 0 returns grouping 1's member. Null when too few
        /// groupings qualify.
        /// </summary>
        internal DesignDynamicCategoriesSeries GetDynamicCategoriesAt(int pointIndex)
        {
            if (pointIndex < 0 || pointIndex >= CategoryGroupings.Count)
            {
                return null;
            }

            int _dataIndex = 0;
            foreach (DesignCategoryGrouping grouping in CategoryGroupings)
            {
                if (grouping.DynamicCategories != null &&
                    ((DesignComponentWrapper) grouping.DynamicCategories).GetValue("Label") as ExpressionInfo != null)
                {
                    if (_dataIndex == pointIndex)
                    {
                        return grouping.DynamicCategories;
                    }

                    _dataIndex++;
                }
            }
            return null;
        }

        /// <summary>
        /// Same counting as GetDynamicCategoriesAt, additionally skipping groupings that hold
        /// static members.
        /// </summary>
        internal DesignDynamicCategoriesSeries GetDynamicSeriesAt(int pointIndex)
        {
            if (pointIndex < 0 || pointIndex >= SeriesGroupings.Count)
            {
                return null;
            }

            int _dataIndex = 0;
            foreach (DesignSeriesGrouping grouping in SeriesGroupings)
            {
                if (grouping.StaticSeries == null || grouping.StaticSeries.Count <= 0)
                {
                    if (grouping.DynamicSeries != null
                        && ((DesignComponentWrapper) grouping.DynamicSeries).GetValue("Label") as ExpressionInfo != null)
                    {
                        if (_dataIndex == pointIndex)
                        {
                            return grouping.DynamicSeries;
                        }

                        _dataIndex++;
                    }
                }
            }
            return null;
        }

        internal DesignChartSeries GetDesignChartSeriesAt(int pointIndex)
        {
            // Indexes outside chart data give null instead of throwing.
            if (pointIndex < 0 || pointIndex >= ChartData.Count)
            {
                return null;
            }

            return ChartData[pointIndex];
        }

        /// <summary>
        /// Finds the grouping holding this exact member by reference and returns its raw index in
        /// CategoryGroupings, the form AddCategory and DeleteCategory expect; -1 for null or no
        /// match.
        /// </summary>
        private int GetCategoryGroupingIndex(DesignDynamicCategoriesSeries value)
        {
            if (value == null)
            {
                return -1;
            }
            if (CategoryGroupings != null)
            {
                foreach (DesignCategoryGrouping grouping in CategoryGroupings)
                {
                    if (grouping.DynamicCategories != null)
                    {
                        if (grouping.DynamicCategories == value)
                        {
                            return CategoryGroupings.IndexOf(grouping);
                        }
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Raw index of the series grouping whose dynamic series is this exact member; -1 for null
        /// or no match.
        /// </summary>
        private int GetSeriesGroupingIndex(DesignDynamicCategoriesSeries value)
        {
            if (value == null)
            {
                return -1;
            }
            if (SeriesGroupings != null)
            {
                foreach (DesignSeriesGrouping grouping in SeriesGroupings)
                {
                    if (grouping.DynamicSeries != null)
                    {
                        if (grouping.DynamicSeries == value)
                        {
                            return SeriesGroupings.IndexOf(grouping);
                        }
                    }
                }
            }
            return -1;
        }

        #region ChartTypeExtension
        private partial struct ChartTypeCommand
        {
            public ChartTypeCommand(ChartType type, ChartSubtype subType, int id)
            {
                Type = type;
                SubType = subType;
                ID = id;
            }
        }

        /// <summary>
        /// Command IDs missing from the type table are ignored.
        /// </summary>
        private void ChangeChartType(CommandID cmdId)
        {
            ChartType type;
            ChartSubtype subType;
            if (!GetChartTypeFromCommand(cmdId, out type, out subType))
                return;

            SetChartType(type, subType);
        }

        /// <summary>
        /// Writes type and subtype in one transaction. Sync is suppressed while Type alone is
        /// written, so series are not aligned to a half-changed pair; the Subtype write then syncs
        /// them to the final pair. Example: Column/Stacked to Pie/Exploded syncs series once, to
        /// Pie/Exploded.
        /// </summary>
        internal void SetChartType(ChartType type, ChartSubtype subType)
        {
            StartTransaction();
            try
            {
                _suppressSync = true;
                
                ShadowProperties["Type"].SetValue(ReportItem, type);
                
                _suppressSync = false;
                ShadowProperties["Subtype"].SetValue(ReportItem, subType);
                // Once a type is picked the type selector is hidden, which in turn enables the
                // commands gated on ShowChartTypeSelector.
                ShadowProperties["DisplayTypeSelector"].SetValue(this, false);
            }
            finally
            {
                EndTransaction();
            }
        }

        #endregion

        public IDesignerHost GetDesignerHost()
        {
            return base.GetDesignerHost();            
        }
        /// <summary>
        /// A fresh collection is returned on each read, filled from the part verbs or the chart
        /// verbs according to IsPartSelected.
        /// </summary>
        public override DesignerVerbCollection Verbs
        {
            get
            {
                DesignerVerbCollection _Verbs = new DesignerVerbCollection();
                _Verbs.AddRange(IsPartSelected ? _chartPartVerbs : _chartVerbs);
                return _Verbs;
            }
        }

        protected override void OpenSmartPanel()
        {
            // With a part selected, the page for that part replaces any target set earlier;
            // otherwise the target set by the calling verb or command is kept.
            if (IsPartSelected)
            {
                _smartPanelTarget = ChartActionList.GetSmartPanelFromPartType(chartUI.ActivePartType);
            }

            Services.UI.DesignerActionUIService actionUI = GetService(typeof(Services.UI.DesignerActionUIService)) as Services.UI.DesignerActionUIService;

            // Nothing is shown when the action UI service is not available.
            if (actionUI != null)
            {
                actionUI.ShowUI(Component);
                Focus();
            }
        }

        /// <summary>
        /// Matches on the numeric ID only, not the command group; on no match both outputs are
        /// defaults and false is returned.
        /// </summary>
        private static bool GetChartTypeFromCommand(CommandID cmdId, out ChartType type,
            out ChartSubtype subType)
        {
            type = default;
            subType = default;
            foreach (var chartTypeCommand in typeCommandMap)
            {
                if (chartTypeCommand.ID == cmdId.ID)
                {
                    type = chartTypeCommand.Type;
                    subType = chartTypeCommand.SubType;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds the command in the reports command group; null when the pair is not in the table,
        /// e.g. Column with a Smooth subtype.
        /// </summary>
        internal static CommandID GetCommandForChartType(ChartType type, ChartSubtype subType)
        {
            foreach (var chartTypeCommand in typeCommandMap)
            {
                if (chartTypeCommand.Type == type && chartTypeCommand.SubType == subType)
                {
                    return new CommandID(DesignUIContexts.ReportsUICommandsGroup, chartTypeCommand.ID);
                }
            }

            return null;
        }

        /// <summary>
        /// Destroys every cached chart series component through the designer host and clears the
        /// cache so ChartData rebuilds it. With no host the cache is kept as is.
        /// </summary>
        private void DestroyChartData()
        {
            if (chartData == null)
            {
                return;
            }

            IDesignerHost host = GetDesignerHost();
            if (host == null)
            {
                return;
            }

            foreach (DesignChartSeries series in chartData)
            {
                host.DestroyComponent(series);
            }

            chartData = null;
        }

        /// <summary>
        /// A chart with no dataset accepts any dataset; otherwise names must match, ignoring case
        /// under the current culture. A null dataset is never compatible.
        /// </summary>
        internal bool IsDataSetCompatible(IDataSet selectionDataset)
        {
            if (selectionDataset == null)
                return false;

            if (ReportItem.DataSetName.Length > 0)
            {
                if (string.Compare(ReportItem.DataSetName, selectionDataset.Name, true, CultureInfo.CurrentCulture) != 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The helper returns the field's value expression plus a label and dataset name; the value
        /// is appended as a new static series, possibly binding the chart to that dataset.
        /// </summary>
        internal void AddDataToValues(DataObjectNavigator dataObjectNavigatorRelay)
        {
            ExpressionInfo _value, _label;
            string _groupName;
            string _dataSetName;
            _value = DesignerHelper.GetFieldValue(ReportItem, dataObjectNavigatorRelay, true, true, out _label, out _dataSetName, out _groupName);
            AddStaticSeries(-1, _label, _value, _dataSetName);
        }

        /// <summary>
        /// The field expression serves as both label and group expression of a new series grouping
        /// appended with a generated name.
        /// </summary>
        internal void AddDataToSeries(DataObjectNavigator dataObjectNavigatorRelay)
        {
            ExpressionInfo _value;
            string _dataSetName;
            ExpressionInfo _dummy;
            _value = DesignerHelper.GetFieldValue(ReportItem, dataObjectNavigatorRelay, false, false, out _dummy, out _dataSetName, out _);
            AddDynamicSeries(-1, _value, GetNewSeriesGroupingName(), _value, _dataSetName);
        }

        /// <summary>
        /// Same as AddDataToSeries, but the field becomes a new category grouping.
        /// </summary>
        internal void AddDataToCategories(DataObjectNavigator dataObjectNavigatorRelay)
        {
            ExpressionInfo _value;
            string _dataSetName;
            ExpressionInfo _dummy;
            _value = DesignerHelper.GetFieldValue(ReportItem, dataObjectNavigatorRelay, false, false, out _dummy, out _dataSetName, out _);
            AddCategory(-1, _value, GetNewCategoriesGroupingName(), _value, _dataSetName);
        }

        /// <summary>
        /// Returns whether the component is selected and reports through partSelected whether it is
        /// also the logical selection; both are false without a selection service.
        /// </summary>
        internal bool GetSelectionStatus(out bool partSelected)
        {
            partSelected = false;

            if (SelectionService == null)
            {
                return false;
            }

            partSelected = SelectionService.LogicalSelection == Component;
            return SelectionService.GetComponentSelected(Component);
        }
        
        private void OnOpenSmartPanelVerb(object s, EventArgs e)
        {
            OpenSmartPanel();
        }
        private void OnAppearanceVerb(object s, EventArgs e)
        {
            SmartPanelTarget = SmartPanelPage.Appearance;
            OpenSmartPanel();
        }
        private void OnDataVerb(object s, EventArgs e)
        {
            SmartPanelTarget = SmartPanelPage.Data;
            OpenSmartPanel();
        }
        private void OnLegendVerb(object s, EventArgs e)
        {
            SmartPanelTarget = SmartPanelPage.Legend;
            OpenSmartPanel();
        }
        private void OnXAxisVerb(object s, EventArgs e)
        {
            // The X axis verb targets AxisXLabel, which CreateWizard routes to the X axis panel.
            SmartPanelTarget = SmartPanelPage.AxisXLabel;
            OpenSmartPanel();
        }
        private void OnYAxisVerb(object s, EventArgs e)
        {
            // The Y axis verb targets AxisYLabel, which CreateWizard routes to the Y axis panel.
            SmartPanelTarget = SmartPanelPage.AxisYLabel;
            OpenSmartPanel();
        }

        private sealed partial class ChartActionList : Actions.DesignerActionList
        {
            /// <summary>
            /// Command handlers and smart panel items for the chart; it keeps the designer and its
            /// chart model and throws when the designer's item is not a chart.
            /// </summary>
            public ChartActionList(ChartDesigner designer) : base(designer.Component)
            {
                this.designer = designer;
                chart = designer.ReportItem;
                if (chart == null)
                {
                    throw new ArgumentException("designer");
                }
            }

            /// <summary>
            /// Starts with Appearance and Data headers, adds one item per designer property that
            /// belongs to the chart, then the general actions, then command items inferred from
            /// this list.
            /// </summary>
            public override Actions.DesignerActionItemCollection GetSortedActionItems()
            {
                Actions.DesignerActionItemCollection items = new Actions.DesignerActionItemCollection();
                items.Add(new ActionHeaderItem("Appearance"));
                items.Add(new ActionHeaderItem("Data"));
                foreach (PropertyDescriptor property in designer.ShadowProperties.PropertyDescriptors)
                {
                    if (ReportComponentDesigner.IsDesignerProperty(property, typeof(GrapeCity.ActiveReports.PageReportModel.Chart)))
                    {
                        // Properties declared on the designer, such as Filters, are edited on the
                        // designer; all others on the chart model.
                        IComponent owner = property.ComponentType == typeof(ChartDesigner)
                            ? (IComponent)designer
                            : designer.ReportItem;
                        items.Add(new PropertyActionItem(property, owner));
                    }
                }
                foreach (Actions.DesignerActionItem item in designer.GetGeneralActionList(this))
                {
                    items.Add(item);
                }
                InferCommandItems(this, items);
                return items;
            }

            /// <summary>
            /// Append variant: adds a static series at the end; UpdateSelectedItemCommandStatus
            /// shows it only while no chart series is selected.
            /// </summary>
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 306, "UpdateSelectedItemCommandStatus")]
            private CommandStatus OnAddData(ICollection parameters, out ICollection results)
            {
                results = null;
                designer.AddStaticSeries(-1);
                return CommandStatus.NoError;
            }

            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 307, "UpdateSelectedItemCommandStatus")]
            private CommandStatus OnAddSeries(ICollection parameters, out ICollection results)
            {
                results = null;
                designer.AddDynamicSeries(-1);
                return CommandStatus.NoError;
            }

            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 308, "UpdateSelectedItemCommandStatus")]
            private CommandStatus OnAddCategory(ICollection parameters, out ICollection results)
            {
                results = null;
                designer.AddCategory(-1);
                return CommandStatus.NoError;
            }

            /// <summary>
            /// Inserts a new static series at the selected chart series' index, pushing it and
            /// later ones back; fails when no chart series is selected or it is not in chart data.
            /// </summary>
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 309, "UpdateSelectedItemCommandStatus")]
            private CommandStatus OnInsertData(ICollection parameters, out ICollection results)
            {
                results = null;
                DesignChartSeries series = designer.chartUI.SelectedItem as DesignChartSeries;
                if (series != null)
                {
                    int index = designer.ChartData.IndexOf(series);
                    if (index >= 0)
                    {
                        designer.AddStaticSeries(index);
                        return CommandStatus.NoError;
                    }
                }
                return CommandStatus.CreateExecutionError("Invalid insert position");
            }

            /// <summary>
            /// Inserts a new series grouping at the selected dynamic series' raw index; fails when
            /// nothing suitable is selected.
            /// </summary>
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 310, "UpdateSelectedItemCommandStatus")]
            private CommandStatus OnInsertSeries(ICollection parameters, out ICollection results)
            {
                results = null;
                DesignDynamicCategoriesSeries series = designer.chartUI.SelectedItem as DesignDynamicCategoriesSeries;
                if (series != null)
                {
                    int index = designer.GetSeriesGroupingIndex(series);
                    if (index >= 0)
                    {
                        designer.AddDynamicSeries(index);
                        return CommandStatus.NoError;
                    }
                }
                return CommandStatus.CreateExecutionError("Invalid insert position");
            }

            /// <summary>
            /// Inserts a new category grouping at the selected dynamic categories' raw index; fails
            /// when nothing suitable is selected.
            /// </summary>
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 311, "UpdateSelectedItemCommandStatus")]
            private CommandStatus OnInsertCategory(ICollection parameters, out ICollection results)
            {
                results = null;
                DesignDynamicCategoriesSeries category = designer.chartUI.SelectedItem as DesignDynamicCategoriesSeries;
                if (category != null)
                {
                    int index = designer.GetCategoryGroupingIndex(category);
                    if (index >= 0)
                    {
                        designer.AddCategory(index);
                        return CommandStatus.NoError;
                    }
                }
                return CommandStatus.CreateExecutionError("Invalid insert position");
            }

            /// <summary>
            /// Deletes whatever is selected: a chart series first, then a dynamic member told apart
            /// by its wrapper name. If the selection matches none of these, NoError is returned
            /// without deleting anything.
            /// </summary>
            [UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 17, "UpdateDeleteCommandStatus")]
            private CommandStatus OnDelete(ICollection parameters, out ICollection results)
            {
                results = null;
                int index;
                DesignChartSeries chartSeries = designer.chartUI.SelectedItem as DesignChartSeries;
                if (chartSeries != null)
                {
                    index = designer.ChartData.IndexOf(chartSeries);
                    if (index < 0 || !designer.DeleteChartSeries(index))
                    {
                        return CommandStatus.CreateExecutionError("Failed to delete the series at specified index");
                    }
                    return CommandStatus.NoError;
                }

                DesignDynamicCategoriesSeries dynamicItem = designer.chartUI.SelectedItem as DesignDynamicCategoriesSeries;
                if (dynamicItem != null && ((DesignComponentWrapper)dynamicItem).Name == "DynamicSeries")
                {
                    index = designer.GetSeriesGroupingIndex(dynamicItem);
                    if (index < 0 || !designer.DeleteSeries(index))
                    {
                        return CommandStatus.CreateExecutionError("Failed to delete the series grouping at specified index");
                    }
                    return CommandStatus.NoError;
                }

                if (dynamicItem != null && ((DesignComponentWrapper)dynamicItem).Name == "DynamicCategories")
                {
                    index = designer.GetCategoryGroupingIndex(dynamicItem);
                    if (index < 0 || !designer.DeleteCategory(index))
                    {
                        return CommandStatus.CreateExecutionError("Failed to delete the categories grouping at specified index");
                    }
                }
                return CommandStatus.NoError;
            }

            /// <summary>
            /// A parameter array with exactly one index overrides the selection; e.g. parameters
            /// {2} delete the third static series. Otherwise the selected chart series' index is
            /// used.
            /// </summary>
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 315, "UpdateSelectedItemCommandStatus")]
            private CommandStatus OnDeleteData(ICollection parameters, out ICollection results)
            {
                results = null;
                int index = -1;
                int[] indices = parameters as int[];
                if (indices != null && indices.Length == 1)
                {
                    index = indices[0];
                }
                else
                {
                    DesignChartSeries series = designer.chartUI.SelectedItem as DesignChartSeries;
                    if (series != null)
                    {
                        index = designer.ChartData.IndexOf(series);
                    }
                }
                if (index < 0 || !designer.DeleteChartSeries(index))
                {
                    return CommandStatus.CreateExecutionError("Failed to delete the series at specified index");
                }
                return CommandStatus.NoError;
            }

            /// <summary>
            /// Same parameter-or-selection rule as OnDeleteData, removing a series grouping by raw
            /// index.
            /// </summary>
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 316, "UpdateSelectedItemCommandStatus")]
            private CommandStatus OnDeleteSeries(ICollection parameters, out ICollection results)
            {
                results = null;
                int index = -1;
                int[] indices = parameters as int[];
                if (indices != null && indices.Length == 1)
                {
                    index = indices[0];
                }
                else
                {
                    DesignDynamicCategoriesSeries series = designer.chartUI.SelectedItem as DesignDynamicCategoriesSeries;
                    if (series != null)
                    {
                        index = designer.GetSeriesGroupingIndex(series);
                    }
                }
                if (index < 0 || !designer.DeleteSeries(index))
                {
                    return CommandStatus.CreateExecutionError("Failed to delete the series grouping at specified index");
                }
                return CommandStatus.NoError;
            }

            /// <summary>
            /// Same parameter-or-selection rule, removing a category grouping by raw index.
            /// </summary>
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 317, "UpdateSelectedItemCommandStatus")]
            private CommandStatus OnDeleteCategory(ICollection parameters, out ICollection results)
            {
                results = null;
                int index = -1;
                int[] indices = parameters as int[];
                if (indices != null && indices.Length == 1)
                {
                    index = indices[0];
                }
                else
                {
                    DesignDynamicCategoriesSeries category = designer.chartUI.SelectedItem as DesignDynamicCategoriesSeries;
                    if (category != null)
                    {
                        index = designer.GetCategoryGroupingIndex(category);
                    }
                }
                if (index < 0 || !designer.DeleteCategory(index))
                {
                    return CommandStatus.CreateExecutionError("Failed to delete the categories grouping at specified index");
                }
                return CommandStatus.NoError;
            }

            /// <summary>
            /// Opens the smart panel on the data values page, removing the data adorner first.
            /// </summary>
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 312, "UpdateSelectedItemCommandStatus")]
            private CommandStatus OnEditData(ICollection parameters, out ICollection results)
            {
                results = null;
                designer.SmartPanelTarget = SmartPanelPage.DataValues;
                Services.UI.DesignerActionUIService actionUI = null;
                if (Component != null && Component.Site != null)
                {
                    actionUI = Component.Site.GetService(typeof(Services.UI.DesignerActionUIService)) as Services.UI.DesignerActionUIService;
                }
                if (designer.chartUI != null)
                {
                    designer.chartUI.RemoveDataAdorner();
                }
                actionUI.ShowUI(Component);
                return CommandStatus.NoError;
            }

            /// <summary>
            /// Opens the smart panel on the series grouping page.
            /// </summary>
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 313, "UpdateSelectedItemCommandStatus")]
            private CommandStatus OnEditSeries(ICollection parameters, out ICollection results)
            {
                results = null;
                designer.SmartPanelTarget = SmartPanelPage.SeriesGrouping;
                Services.UI.DesignerActionUIService actionUI = null;
                if (Component != null && Component.Site != null)
                {
                    actionUI = Component.Site.GetService(typeof(Services.UI.DesignerActionUIService)) as Services.UI.DesignerActionUIService;
                }
                actionUI.ShowUI(Component);
                return CommandStatus.NoError;
            }

            /// <summary>
            /// Opens the smart panel on the category grouping page.
            /// </summary>
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 314, "UpdateSelectedItemCommandStatus")]
            private CommandStatus OnEditCategory(ICollection parameters, out ICollection results)
            {
                results = null;
                designer.SmartPanelTarget = SmartPanelPage.CategoryGrouping;
                Services.UI.DesignerActionUIService actionUI = null;
                if (Component != null && Component.Site != null)
                {
                    actionUI = Component.Site.GetService(typeof(Services.UI.DesignerActionUIService)) as Services.UI.DesignerActionUIService;
                }
                actionUI.ShowUI(Component);
                return CommandStatus.NoError;
            }

            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 318, "UpdateTypeStatus")]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 319, "UpdateTypeStatus")]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 320, "UpdateTypeStatus")]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 321, "UpdateTypeStatus")]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 322, "UpdateTypeStatus")]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 323, "UpdateTypeStatus")]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 324, "UpdateTypeStatus")]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 325, "UpdateTypeStatus")]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 326, "UpdateTypeStatus")]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 327, "UpdateTypeStatus")]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 328, "UpdateTypeStatus")]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 329, "UpdateTypeStatus")]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 330, "UpdateTypeStatus")]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 331, "UpdateTypeStatus")]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 332, "UpdateTypeStatus")]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 333, "UpdateTypeStatus")]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 334, "UpdateTypeStatus")]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 335, "UpdateTypeStatus")]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 336, "UpdateTypeStatus")]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 337, "UpdateTypeStatus")]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 338, "UpdateTypeStatus")]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 339, "UpdateTypeStatus")]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 340, "UpdateTypeStatus")]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 341, "UpdateTypeStatus")]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 342, "UpdateTypeStatus")]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 343, "UpdateTypeStatus")]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 345, "UpdateTypeStatus")]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 346, "UpdateTypeStatus")]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 347, "UpdateTypeStatus")]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 365, "UpdateTypeStatus")]
            private CommandStatus OnChartType(ICollection parameters, out ICollection results)
            {
                // The executing command's ID is read from the execution context; ChangeChartType
                // maps it through the type table.
                results = null;
                CommandID commandId = PeekExecutionContext() as CommandID;
                if (commandId == null)
                {
                    return CommandStatus.CreateExecutionError("Unknown error");
                }
                designer.ChangeChartType(commandId);
                return CommandStatus.NoError;
            }

            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 512, "UpdateOpenChartSmartPanel")]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 513, "UpdateOpenChartSmartPanel")]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 514, "UpdateOpenChartSmartPanel")]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 529, "UpdateOpenChartSmartPanel")]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 530, "UpdateOpenChartSmartPanel")]
            private CommandStatus OnOpenChartSmartPanel(ICollection parameters, out ICollection results)
            {
                // Each ID selects a page; any other ID leaves the current target unchanged before
                // the UI is shown.
                CommandID commandId = PeekExecutionContext() as CommandID;
                results = null;
                if (commandId.ID == 512)
                {
                    designer.SmartPanelTarget = SmartPanelPage.Appearance;
                }
                if (commandId.ID == 513)
                {
                    designer.SmartPanelTarget = SmartPanelPage.Data;
                }
                if (commandId.ID == 514)
                {
                    designer.SmartPanelTarget = SmartPanelPage.Legend;
                }
                if (commandId.ID == 529)
                {
                    designer.SmartPanelTarget = SmartPanelPage.AxisXLabel;
                }
                if (commandId.ID == 530)
                {
                    designer.SmartPanelTarget = SmartPanelPage.AxisYLabel;
                }
                if (Component != null && Component.Site != null)
                {
                    (Component.Site.GetService(typeof(Services.UI.DesignerActionUIService)) as Services.UI.DesignerActionUIService).ShowUI(Component);
                }
                return CommandStatus.NoError;
            }

            [UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 397, "UpdatePropertiesStatus")]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 61463)]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 61477)]
            private CommandStatus OnPropSheetOrProperties(ICollection parameters, out ICollection results)
            {
                // 397 opens the page for the active chart part, 61463 the filters page and 61477
                // the custom palette colors page.
                CommandID commandId = PeekExecutionContext() as CommandID;
                results = null;
                if (commandId.ID == 397)
                {
                    designer.SmartPanelTarget = GetSmartPanelFromPartType(designer.chartUI.ActivePartType);
                }
                else if (commandId.ID == 61463)
                {
                    designer.SmartPanelTarget = SmartPanelPage.Filters;
                }
                else if (commandId.ID == 61477)
                {
                    designer.SmartPanelTarget = SmartPanelPage.CustomPaletteColors;
                }
                if (Component != null && Component.Site != null)
                {
                    (Component.Site.GetService(typeof(Services.UI.DesignerActionUIService)) as Services.UI.DesignerActionUIService).ShowUI(Component);
                }
                return CommandStatus.NoError;
            }

            /// <summary>
            /// Chart parts without an entry here, such as AllAdornments, map to HomePage, which
            /// IsPartSelected treats as no part.
            /// </summary>
            internal static SmartPanelPage GetSmartPanelFromPartType(ChartAdornerController.ChartParts partType)
            {
                switch (partType)
                {
                    case ChartAdornerController.ChartParts.ChartTitle:
                        return SmartPanelPage.Title;
                    case ChartAdornerController.ChartParts.ChartLegend:
                        return SmartPanelPage.Legend;
                    case ChartAdornerController.ChartParts.AxisXLine:
                        return SmartPanelPage.AxisXLine;
                    case ChartAdornerController.ChartParts.AxisXTitle:
                        return SmartPanelPage.AxisXTitle;
                    case ChartAdornerController.ChartParts.AxisXLabel:
                        return SmartPanelPage.AxisXLabel;
                    case ChartAdornerController.ChartParts.AxisYLine:
                        return SmartPanelPage.AxisYLine;
                    case ChartAdornerController.ChartParts.AxisYLabel:
                        return SmartPanelPage.AxisYLabel;
                    case ChartAdornerController.ChartParts.AxisYTitle:
                        return SmartPanelPage.AxisYTitle;
                    case ChartAdornerController.ChartParts.PlotArea:
                        return SmartPanelPage.PlotArea;
                    case ChartAdornerController.ChartParts.ReferenceLine:
                        return SmartPanelPage.ReferenceLine;
                    default:
                        return SmartPanelPage.HomePage;
                }
            }

            /// <summary>
            /// Delete is visible only while data adorners are shown and enabled only when a chart
            /// series or dynamic member is selected.
            /// </summary>
            private CommandState UpdateDeleteCommandStatus(int commandId)
            {
                bool enabled = designer.chartUI.SelectedItem is DesignChartSeries || designer.chartUI.SelectedItem is DesignDynamicCategoriesSeries;
                return new CommandState(designer.chartUI.DataAdornersVisible, enabled, false);
            }

            /// <summary>
            /// Visible when a chart part is selected, enabled once the type selector is hidden.
            /// </summary>
            private CommandState UpdatePropertiesStatus(int commandId)
            {
                return new CommandState(designer.IsPartSelected, !designer.chartUI.ShowChartTypeSelector, false);
            }

            /// <summary>
            /// The reverse visibility of UpdatePropertiesStatus: shown only when no chart part is
            /// selected.
            /// </summary>
            private CommandState UpdateOpenChartSmartPanel(int commandId)
            {
                return new CommandState(!designer.IsPartSelected, !designer.chartUI.ShowChartTypeSelector, false);
            }

            /// <summary>
            /// Command IDs fall into three kinds by selected item: chart series, dynamic series,
            /// and dynamic categories. Append commands show when no item of their kind is selected,
            /// insert commands only when one is, and edit/delete commands always show but are
            /// enabled only with a match. Example: with dynamic categories selected, 308 is hidden
            /// while 311 and 317 are usable.
            /// </summary>
            private CommandState UpdateSelectedItemCommandStatus(int commandId)
            {
                bool itemSelected = false;
                DesignDynamicCategoriesSeries dynamicItem;
                switch (commandId)
                {
                    case 306:
                    case 309:
                    case 312:
                    case 315:
                        itemSelected = designer.chartUI.SelectedItem is DesignChartSeries;
                        break;
                    case 307:
                    case 310:
                    case 313:
                    case 316:
                        dynamicItem = designer.chartUI.SelectedItem as DesignDynamicCategoriesSeries;
                        itemSelected = dynamicItem != null && ((DesignComponentWrapper)dynamicItem).Name == "DynamicSeries";
                        break;
                    case 308:
                    case 311:
                    case 314:
                    case 317:
                        dynamicItem = designer.chartUI.SelectedItem as DesignDynamicCategoriesSeries;
                        itemSelected = dynamicItem != null && ((DesignComponentWrapper)dynamicItem).Name == "DynamicCategories";
                        break;
                }

                bool visible;
                bool enabled;
                if (commandId == 306 || commandId == 307 || commandId == 308)
                {
                    visible = !itemSelected;
                    enabled = true;
                }
                else if (commandId == 309 || commandId == 310 || commandId == 311)
                {
                    visible = itemSelected;
                    enabled = true;
                }
                else
                {
                    visible = true;
                    enabled = itemSelected;
                }
                return new CommandState(visible, enabled, false);
            }

            /// <summary>
            /// Always visible and enabled; checked when the command's type and subtype equal the
            /// chart's current ones, e.g. the Line/Smooth entry on a Line/Smooth chart.
            /// </summary>
            private CommandState UpdateTypeStatus(int commandId)
            {
                bool isChecked = false;
                ChartType type;
                ChartSubtype subType;
                if (ChartDesigner.GetChartTypeFromCommand(new CommandID(DesignUIContexts.ReportsUICommandsGroup, commandId), out type, out subType))
                {
                    if (designer.ReportItem.Type == type && designer.ReportItem.Subtype == subType)
                    {
                        isChecked = true;
                    }
                }
                return new CommandState(true, true, isChecked);
            }
        }
    }
}
