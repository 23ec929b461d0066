/*
 * Acts as the designer for a report Chart item. It shadows chart properties for the property grid
 * and action lists, and builds design-time wrappers for chart data, series groupings and category
 * groupings on first use. It turns menu and smart-panel command IDs into chart-type changes and
 * into adding, inserting, deleting or editing data values, series and categories, each edit
 * bracketed by StartTransaction and EndTransaction. OnComponentChanged handles change
 * notifications: it copies the chart type to mismatched series, drops the cached data wrappers,
 * and resets or invalidates the render host. Verbs and commands set SmartPanelTarget before
 * showing the designer action UI, and CreateWizard reads that field to decide which smart panel to
 * build.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Drawing.Design;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.ThirdPartyComponents.CrossPlatform;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart
{
    [ToolboxItem(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class ChartDesigner : ReportItemDesigner, IWizardProvider
    {
        /// <summary>
        /// Style properties this designer reports through StyleProperties. Every call returns this
        /// same static array, so a caller that changed its contents would change it for every chart
        /// designer.
        /// </summary>
        private static readonly Styles[] StylesArray = new[]
        {
            Styles.BackgroundImage,
            Styles.BorderColor,
            Styles.BorderStyle,
            Styles.BorderWidth,
            Styles.BackgroundColor,
            Styles.BackgroundGradientType,
            Styles.BackgroundGradientEndColor,
            Styles.Color,
            Styles.Font,
            Styles.Format,
            Styles.Padding,
            Styles.TextAlign,
            Styles.TextDecoration,
            Styles.VerticalAlign,
            Styles.Direction,
            Styles.WritingMode,
            Styles.Language,
            Styles.UnicodeBiDi,
            Styles.Calendar,
            Styles.NumeralLanguage,
            Styles.NumeralVariant
        };

        /// <summary>
        /// Holds only the "open smart panel" verb. Verbs returns this collection instead of
        /// _chartVerbs while a chart part such as the title or an axis is the active part.
        /// </summary>
        private readonly DesignerVerbCollection _chartPartVerbs = new DesignerVerbCollection();
        /// <summary>
        /// Chart-level verbs. Each one presets SmartPanelTarget to its page and then calls
        /// OpenSmartPanel, so the smart panel opens straight onto that page.
        /// </summary>
        private readonly DesignerVerbCollection _chartVerbs = new DesignerVerbCollection();
        /// <summary>
        /// Render host, created on first use by DesignTimeChart. Initialize sets it to null, and so
        /// does OnComponentChanged once it points at a chart other than ReportItem; the next access
        /// then builds a new one.
        /// </summary>
        private ChartDesignHost _designTimeChart;
        /// <summary>
        /// Cached design-time wrapper over the chart's series, built on demand by the ChartData
        /// property. DestroyChartData destroys its components and clears it when the whole chart or
        /// its ChartData member changes, and on Dispose.
        /// </summary>
        private DesignChartData chartData;

        /// <summary>
        /// Design-time wrappers for series groupings, category groupings and 3D settings. Each is
        /// created on first access by its property getter and then reused.
        /// </summary>
        private DesignSeriesGroupings seriesGroupings;
        private DesignCategoryGroupings categoryGroupings;
        private DesignThreeDProperties designThreeDProperties;
        /// <summary>
        /// Set to true only while SetChartType writes Type. The resulting change event then skips
        /// SyncChartAndSeriesType, so series are not retyped with the new type paired with the old
        /// subtype.
        /// </summary>
        private bool _suppressSync;
        /// <summary>
        /// Nesting depth of BeginInitializingProperties scopes. While it is above zero, every lazy
        /// wrapper getter returns null, so a getter reached while a wrapper is being built does not
        /// start a second construction.
        /// </summary>
        private int initializingPropertiesLevel;
        /// <summary>
        /// The smart panel page CreateWizard should build next. It stays HomePage, which gives the
        /// main panel, until a verb or command picks another page.
        /// </summary>
        private ChartDesigner.SmartPanelPage _smartPanelTarget = ChartDesigner.SmartPanelPage.HomePage;
        /// <summary>
        /// Created in Initialize. Many members below use it without a null check, so they need
        /// Initialize to have run first.
        /// </summary>
        private ChartInteractionUI chartUI;
        /// <summary>
        /// Running number for default static series labels, starting at 1 from the constructor. It
        /// only ever increases: after adding three values and deleting one, the next label is still
        /// "Value4".
        /// </summary>
        private int nextDataLabel;
        private bool isDisposed;
        /// <summary>
        /// Expands with the chart name and a number: a chart named "Chart1" with number 2 gives
        /// "Chart1_CategoryGroup2". SeriesNameFormat works the same way.
        /// </summary>
        private const string CategoryNameFormat = "{0}_CategoryGroup{1}";
        private const string SeriesNameFormat = "{0}_SeriesGroup{1}";
        /// <summary>
        /// Two-way map between chart type/subtype pairs and command IDs in the reports command
        /// group. The IDs match the UICommand attributes on OnChartType. Both lookup methods scan
        /// the table in order and stop at the first match.
        /// </summary>
        private static readonly ChartTypeCommand[] typeCommandMap = new ChartTypeCommand[]
        {
            new ChartTypeCommand(ChartType.Area, ChartSubtype.Plain, 332),
            new ChartTypeCommand(ChartType.Area, ChartSubtype.Stacked, 333),
            new ChartTypeCommand(ChartType.Area, ChartSubtype.PercentStacked, 334),
            new ChartTypeCommand(ChartType.Bar, ChartSubtype.Plain, 321),
            new ChartTypeCommand(ChartType.Bar, ChartSubtype.Stacked, 322),
            new ChartTypeCommand(ChartType.Bar, ChartSubtype.PercentStacked, 323),
            new ChartTypeCommand(ChartType.DotPlot, ChartSubtype.Plain, 365),
            new ChartTypeCommand(ChartType.Bubble, ChartSubtype.Plain, 331),
            new ChartTypeCommand(ChartType.Column, ChartSubtype.Plain, 318),
            new ChartTypeCommand(ChartType.Column, ChartSubtype.Stacked, 319),
            new ChartTypeCommand(ChartType.Column, ChartSubtype.PercentStacked, 320),
            new ChartTypeCommand(ChartType.Doughnut, ChartSubtype.Plain, 335),
            new ChartTypeCommand(ChartType.Doughnut, ChartSubtype.Exploded, 336),
            new ChartTypeCommand(ChartType.Funnel, ChartSubtype.Plain, 340),
            new ChartTypeCommand(ChartType.Gantt, ChartSubtype.Plain, 347),
            new ChartTypeCommand(ChartType.Kagi, ChartSubtype.Plain, 343),
            new ChartTypeCommand(ChartType.Line, ChartSubtype.Plain, 324),
            new ChartTypeCommand(ChartType.Line, ChartSubtype.Smooth, 325),
            new ChartTypeCommand(ChartType.Pie, ChartSubtype.Plain, 326),
            new ChartTypeCommand(ChartType.Pie, ChartSubtype.Exploded, 327),
            new ChartTypeCommand(ChartType.PointAndFigure, ChartSubtype.Plain, 346),
            new ChartTypeCommand(ChartType.Pyramid, ChartSubtype.Plain, 341),
            new ChartTypeCommand(ChartType.Renko, ChartSubtype.Plain, 345),
            new ChartTypeCommand(ChartType.Scatter, ChartSubtype.Plain, 328),
            new ChartTypeCommand(ChartType.Scatter, ChartSubtype.Line, 329),
            new ChartTypeCommand(ChartType.Scatter, ChartSubtype.SmoothLine, 330),
            new ChartTypeCommand(ChartType.Stock, ChartSubtype.HighLowClose, 337),
            new ChartTypeCommand(ChartType.Stock, ChartSubtype.OpenHighLowClose, 338),
            new ChartTypeCommand(ChartType.Stock, ChartSubtype.Candlestick, 339),
            new ChartTypeCommand(ChartType.ThreeLineBreak, ChartSubtype.Plain, 342)
        };

        /// <summary>
        /// Render host for the chart, built on first access from the component's site and its
        /// expression evaluator service. The component must already be sited.
        /// </summary>
        internal ChartDesignHost DesignTimeChart
        {
            get
            {
                if (_designTimeChart == null)
                {
                    IExpressionEvaluatorService service = Component.Site.GetService<IExpressionEvaluatorService>();
                    _designTimeChart = new ChartDesignHost(ReportItem, Component.Site, service);
                }
                return _designTimeChart;
            }
        }

        internal ChartDesigner.SmartPanelPage SmartPanelTarget
        {
            get
            {
                return _smartPanelTarget;
            }
            set
            {
                _smartPanelTarget = value;
            }
        }

        /// <summary>
        /// Smart panel factory called for IWizardProvider. It builds the panel for the page held in
        /// _smartPanelTarget. Several pages share one builder: PlotArea, Title and Appearance all
        /// give the appearance panel, and the three X-axis pages give the X-axis panel. HomePage,
        /// and any value not listed, gives the main panel.
        /// </summary>
        public IWizardNavigator CreateWizard()
        {
            switch (_smartPanelTarget)
            {
                case ChartDesigner.SmartPanelPage.Legend:
                    return ChartSmartPanelBuilder.BuildLegendChildSmartPanel(this);
                case ChartDesigner.SmartPanelPage.Data:
                    return ChartSmartPanelBuilder.BuildDataChildSmartPanel(this);
                case ChartDesigner.SmartPanelPage.PlotArea:
                case ChartDesigner.SmartPanelPage.Title:
                case ChartDesigner.SmartPanelPage.Appearance:
                    return ChartSmartPanelBuilder.BuildAppearanceChildSmartPanel(this);
                case ChartDesigner.SmartPanelPage.SeriesGrouping:
                    return ChartSmartPanelBuilder.BuildSeriesGroupingSmartPanel(this);
                case ChartDesigner.SmartPanelPage.CategoryGrouping:
                    return ChartSmartPanelBuilder.BuildCategoryGroupingSmartPanel(this);
                case ChartDesigner.SmartPanelPage.DataValues:
                    return ChartSmartPanelBuilder.BuildDataValuesSmartPanel(this);
                case ChartDesigner.SmartPanelPage.Filters:
                    return ChartSmartPanelBuilder.BuildFiltersSmartPanel(this);
                case ChartDesigner.SmartPanelPage.CustomPaletteColors:
                    return ChartSmartPanelBuilder.BuildCustomPaletteColorsPanel(this);
                case ChartDesigner.SmartPanelPage.AxisXLine:
                case ChartDesigner.SmartPanelPage.AxisXLabel:
                case ChartDesigner.SmartPanelPage.AxisXTitle:
                    return ChartSmartPanelBuilder.BuildXAxisChildSmartPanel(this);
                case ChartDesigner.SmartPanelPage.AxisYLine:
                case ChartDesigner.SmartPanelPage.AxisYLabel:
                case ChartDesigner.SmartPanelPage.AxisYTitle:
                case ChartDesigner.SmartPanelPage.ReferenceLine:
                    return ChartSmartPanelBuilder.BuildYAxisChildSmartPanel(this);
                default:
                    return ChartSmartPanelBuilder.BuildMainSmartPanel(this);
            }
        }

        public override void CopyReportItemProperties(ReportItem reportItem)
        {
            Chart chart = reportItem as Chart;
            if (ReportItem == null)
                return;
        }

        /// <summary>
        /// The base report item cast to Chart. It is null when the item is not a Chart, and
        /// ChartActionList's constructor rejects that case.
        /// </summary>
        internal Chart ReportItem
        {
            get
            {
                return base.ReportItem as Chart;
            }
        }

        /// <summary>
        /// Null until Initialize has created the interaction UI. After that it is whatever glyph
        /// the UI supplies.
        /// </summary>
        public override Glyph ControlGlyph
        {
            get
            {
                if (chartUI == null)
                    return null;
                return chartUI.ControlGlyph;
            }
        }

        /// <summary>
        /// Registers the culture service's default chart width and height as the preferred size for
        /// new chart components. If the global service is not available, nothing is registered.
        /// </summary>
        static ChartDesigner()
        {
            var service = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;
            if (service != null)
            {
                service.AddPreferableComponentSize(typeof(ChartDesigner), new DesignSize(service.ChartDefaultWidth, service.ChartDefaultHeight));
            }
        }

        /// <summary>
        /// Reacts to changes on this chart or on its style designer. Which member changed decides
        /// what happens: a glyph rebuild, a series type sync, dropping the data wrappers, or
        /// resetting versus just invalidating the render host.
        /// </summary>
        protected override void OnComponentChanged(object sender, ComponentChangedEventArgs e)
        {
            if (e != null)
            {
                if (e.Component == (Component as IComponent) || IsComponentStyleDesigner(e.Component))
                {
                    // Part glyphs depend on the chart's name and its value axes, so they are
                    // rebuilt when either of these changes.
                    if (e.Member != null && (e.Member.Name == "ComponentName" || e.Member.Name == "ChartValueAxes"))
                    {
                        chartUI.CreateSelectablePartsGlyphs();
                    }

                    if (_designTimeChart != null)
                    {
                        // A Type or Subtype change is copied to the series, except while undo is
                        // replaying changes or while SetChartType is between its Type and Subtype
                        // writes.
                        if (e.Member != null && (e.Member.Name == "Type" || e.Member.Name == "Subtype"))
                        {
                            if (!UndoService.UndoInProgress && !_suppressSync)
                            {
                                SyncChartAndSeriesType();
                            }
                        }

                        // A null member means the whole component changed. That, or a ChartData
                        // change, makes the cached series wrappers stale, so they are destroyed
                        // here and rebuilt on the next ChartData access.
                        if ((e.Member == null) || (e.Member.Name == "ChartData"))
                        {
                            DestroyChartData();
                        }

                        // If the host still points at a different Chart object, it is dropped and
                        // the DesignTimeChart getter builds a fresh one. Otherwise a size change
                        // only invalidates the host, a location change leaves it alone, and any
                        // other change resets it.
                        if (_designTimeChart.ChartDefinition != ReportItem)
                        {
                            _designTimeChart = null;
                        }
                        else
                        {
                            if (e.Member != null && e.Member.Name == "ComponentSize")
                            {
                                _designTimeChart.Invalidate();
                            }
                            else if (e.Member == null || e.Member.Name != "ComponentLocation")
                            {
                                _designTimeChart.Reset();
                            }
                        }
                    }
                }
            }

            // Only changes to the chart component itself reach the interaction UI. Changes to its
            // style designer do not.
            if ((Component as IComponent) == e.Component)
            {
                chartUI.OnComponentChanged(sender, e);
            }

            // Glyph bounds are marked for recalculation after every change, whether or not the
            // host was touched.
            chartUI.UpdateGlypsBounds = true;
            base.OnComponentChanged(sender, e);

            if (chartUI.DataAdornersVisible)
            {
                chartUI.InvalidateChart(ChartInteractionUI.ChartParts.AllAdornments);
            }
        }

        /// <summary>
        /// Copies the chart's type and subtype to every series that differs in either one. If no
        /// series differs, it returns before any transaction is opened. A series whose new type is
        /// not mixable is moved to the first value axis name; with no value axes that name is null.
        /// </summary>
        private void SyncChartAndSeriesType()
        {
            Chart chart = _designTimeChart.ChartDefinition;
            ChartSeries[] array = chart.ChartData.Where(series => series.Type != chart.Type || series.Subtype != chart.Subtype).ToArray();

            if (!array.Any())
            {
                return;
            }

            // The retyping runs inside one transaction. The finally block ends it even if a setter
            // throws partway through the list.
            StartTransaction(ReportComponentDesigner.TransactionOption.CompleteSerialization);

            try
            {
                foreach (ChartSeries series in array)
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

        /// <summary>
        /// A scale (zoom) change moves the glyphs on screen, so their bounds are marked for
        /// recalculation before the base handler runs.
        /// </summary>
        protected override void OnScaleChanged(object sender, EventArgs e)
        {
            chartUI.UpdateGlypsBounds = true;
            base.OnScaleChanged(sender, e);
        }

        /// <summary>
        /// Invalidates the render host only if it already exists, because reading DesignTimeChart
        /// here would create it.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            if (_designTimeChart != null)
            {
                _designTimeChart.Invalidate();
            }
            base.OnSizeChanged(e);
        }

        /// <summary>
        /// Sets the defaults for a newly dropped chart: title, legend, both axes, a transparent
        /// plot area, and 3D turned off. It applies them after the base defaults so they win.
        /// ChartData is cleared so the chart starts with no series, and the type selector is
        /// switched on so the user picks a type first. It uses chartUI, so Initialize must have
        /// run.
        /// </summary>
        public override void InitializeComponentDefaults()
        {
            base.InitializeComponentDefaults();

            ReportItem.Title = new Title();
            ReportItem.Title.Style.TextAlign = ExpressionInfo.FromString("Center");
            ReportItem.Title.Caption = ExpressionInfo.FromString("Chart title");

            ReportItem.Legend = new Legend();
            ReportItem.Legend.Visible = true;
            ReportItem.Legend.UseSmartSettings = true;
            ReportItem.Legend.Layout = LegendLayout.Column;
            ReportItem.Legend.Position = LegendPosition.RightCenter;

            ReportItem.CategoryAxis = new ValueCategoryAxis();
            ReportItem.CategoryAxis.Axis.Title.Caption = ExpressionInfo.FromString("Axis X");
            ReportItem.CategoryAxis.Axis.Visible = true;

            ReportItem.ValueAxis = new ValueCategoryAxis();
            ReportItem.ValueAxis.Axis.Title.Caption = ExpressionInfo.FromString("Axis Y");
            ReportItem.ValueAxis.Axis.Visible = true;

            ReportItem.PlotArea = new PlotArea();
            ReportItem.PlotArea.Style.BackgroundColor = ExpressionInfo.FromString("Transparent");

            ReportItem.ThreeDProperties.Enabled = false;
            ReportItem.ThreeDProperties.ProjectionMode = ThreeDPropertiesProjectionMode.Orthographic;
            ReportItem.ThreeDProperties.Rotation = 20;
            ReportItem.ThreeDProperties.Inclination = 20;
            ReportItem.ThreeDProperties.Shading = ThreeDPropertiesShading.Real;

            ReportItem.ChartData.Clear();

            DisplayTypeSelector = true;
            chartUI.ShowChartTypeSelector = true;
            chartUI.CreateSelectablePartsGlyphs();
        }

        /// <summary>
        /// Setting this to 1 makes the first default static series label "Value1".
        /// </summary>
        public ChartDesigner()
        {
            nextDataLabel = 1;
        }

        /// <summary>
        /// The order of steps matters. The base call sets Component. Shadow proxies and
        /// dataset-parameter properties must exist before ChartActionList, because its items come
        /// from ShadowProperties. The interaction UI is created before the verbs, whose handlers
        /// use it.
        /// </summary>
        public override void Initialize(IComponent component)
        {
            base.Initialize(component);
            // Reads the site name, so the component must be sited when it is initialized.
            AccessibleName = component.Site.Name;

            AddShadowProxies(component);

            var dpd = new DatasetParametersDesigner<Chart>(ReportItem);
            GrabProperties(dpd);
            // ChartActionList's constructor throws ArgumentException if ReportItem is not a Chart,
            // so Initialize fails for any other component.
            ActionLists.Add(new ChartActionList(this));

            IDesignerHost designerHost = GetService(typeof(IDesignerHost)) as IDesignerHost;
            chartUI = new ChartInteractionUI(this, designerHost);
            // Clears the render host so it is built lazily for this component the first time
            // DesignTimeChart is read.
            _designTimeChart = null;

            CreateVerbs();
        }

        /// <summary>
        /// Builds both verb collections once. The part collection holds only the generic "open
        /// smart panel" verb, because OpenSmartPanel itself picks the page from the active part.
        /// </summary>
        private void CreateVerbs()
        {
            var verb1 = new DesignerVerb(CommonResources.OpenSmartPanelLinkText, (sender, args) => OpenSmartPanel());

            var verb2 = new DesignerVerb(CommonResources.ChartAppearanceLinkText, (sender, args) =>
                                                                                  {
                                                                                      SmartPanelTarget = SmartPanelPage.Appearance;
                                                                                      OpenSmartPanel();
                                                                                  });
            var verb3 = new DesignerVerb(CommonResources.ChartDataLinkText, (sender, args) =>
                                                                            {
                                                                                SmartPanelTarget = SmartPanelPage.Data;
                                                                                OpenSmartPanel();
                                                                            });

            var verb4 = new DesignerVerb(CommonResources.ChartLegendLinkText, (sender, args) =>
                                                                              {
                                                                                  SmartPanelTarget = SmartPanelPage.Legend;
                                                                                  OpenSmartPanel();
                                                                              });

            var verb5 = new DesignerVerb(CommonResources.ChartXAxisLinkText, (sender, args) =>
                                                                             {
                                                                                 SmartPanelTarget = SmartPanelPage.AxisXLabel;
                                                                                 OpenSmartPanel();
                                                                             });

            var verb6 = new DesignerVerb(CommonResources.ChartYAxisLinkText, (sender, args) =>
                                                                             {
                                                                                 SmartPanelTarget = SmartPanelPage.AxisYLabel;
                                                                                 OpenSmartPanel();
                                                                             });

            _chartPartVerbs.AddRange(new[] { verb1 });
            _chartVerbs.AddRange(new[] { verb2, verb3, verb4, verb5, verb6 });
        }

        /// <summary>
        /// True when the active chart part maps to a specific smart panel page: a title, the
        /// legend, an axis line, label or title, the plot area or a reference line. Any other part
        /// maps to HomePage and counts as no part selected.
        /// </summary>
        internal bool IsPartSelected
        {
            get
            {
                return ChartActionList.GetSmartPanelFromPartType(chartUI.ActivePartType) != SmartPanelPage.HomePage;
            }
        }

        /// <summary>
        /// Guards against running twice. Cleanup of managed objects happens only when disposing is
        /// true. The finally block makes sure base.Dispose runs once even if disposing the
        /// interaction UI throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (isDisposed)
                return;

            try
            {
                if (disposing)
                {
                    if (chartUI != null)
                    {
                        chartUI.Dispose();
                    }
                    // Destroys the design-time series components through the designer host, then
                    // resets the render host if there is one.
                    DestroyChartData();

                    if (_designTimeChart != null)
                        _designTimeChart.Reset();
                }
                this.isDisposed = true;
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        public override Styles[] StyleProperties
        {
            get
            {
                return StylesArray;
            }
        }

        /// <summary>
        /// Hidden shadow property for whether the chart type selector is shown.
        /// InitializeComponentDefaults turns it on for new charts. SetChartType turns it off
        /// through ShadowProperties, after a type is chosen.
        /// </summary>
        [Browsable(false)]
        [ShadowProperty("DisplayTypeSelector", nameof(DisplayTypeSelector))]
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
        /// Design-time wrapper over the chart's series. It returns null while any wrapper is being
        /// built, which is why GetStaticSeriesLabels checks it for null. The wrapper is built
        /// inside a BeginInitializingProperties scope, so any nested access during construction
        /// also gets null.
        /// </summary>
        [Browsable(false)]
        [Category("Data")]
        [ShadowProperty("PropertyChartData", "PropertyChartDataDescription")]
        private DesignChartData ChartData
        {
            get
            {
                if (IsInitializingProperties)
                    return null;

                if (chartData == null)
                {
                    using (BeginInitializingProperties())
                    {
                        chartData = new DesignChartData(this);
                    }
                }
                return chartData;
            }
        }

        /// <summary>
        /// Works like ChartData: the wrapper is built once under an initializing scope, and the
        /// getter returns null while any wrapper is being built. The Add, Insert and Delete methods
        /// reach the series groupings through this property.
        /// </summary>
        [Browsable(false)]
        [Category("Data")]
        [ShadowProperty("PropertySeriesGroupings", "PropertySeriesGroupingsDescription")]
        private DesignSeriesGroupings SeriesGroupings
        {
            get
            {
                if (IsInitializingProperties)
                    return null;

                if (seriesGroupings == null)
                {
                    using (BeginInitializingProperties())
                    {
                        seriesGroupings = new DesignSeriesGroupings(this);
                    }
                }
                return seriesGroupings;
            }
        }

        /// <summary>
        /// Lazily built category groupings wrapper, with the same null-during-initialization rule
        /// as ChartData and SeriesGroupings.
        /// </summary>
        [Browsable(false)]
        [Category("Data")]
        [ShadowProperty("PropertyCategoryGroupings", "PropertyCategoryGroupingsDescription")]
        private DesignCategoryGroupings CategoryGroupings
        {
            get
            {
                if (IsInitializingProperties)
                    return null;

                if (categoryGroupings == null)
                {
                    using (BeginInitializingProperties())
                    {
                        categoryGroupings = new DesignCategoryGroupings(this);
                    }
                }
                return categoryGroupings;
            }
        }

        /// <summary>
        /// Lazily built wrapper over the chart's 3D settings. It is built from ReportItem rather
        /// than from the designer, and returns null while any wrapper is being built.
        /// </summary>
        [Browsable(false)]
        [Category("Appearance")]
        [ShadowProperty("PropertyThreeDProperties", "PropertyThreeDPropertiesDescription")]
        internal DesignThreeDProperties ThreeDProperties
        {
            get
            {
                if (IsInitializingProperties)
                    return null;

                if (designThreeDProperties == null)
                {
                    using (BeginInitializingProperties())
                    {
                        designThreeDProperties = new DesignThreeDProperties(ReportItem);
                    }
                }
                return designThreeDProperties;
            }
        }

        /// <summary>
        /// Passes straight through to ChartPalette. The attributes attach a palette picker editor
        /// and a converter to the property.
        /// </summary>
        [Editor(typeof(ChartPaletteUiTypeEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(ChartPaletteTypeConverter))]
        [ForceConvert(true)]
        [Category("Appearance")]
        [ShadowProperty("PropertyChartPalette", "PropertyChartPaletteDescription")]
        internal string Palette
        {
            get
            {
                return ReportItem.ChartPalette;
            }
            set
            {
                ReportItem.ChartPalette = value;
            }
        }

        /// <summary>
        /// Adds the chart's properties with descriptions to the shadow properties.
        /// </summary>
        private void AddShadowProxies(IComponent component)
        {
            // A freshly created Chart is the source object handed to AddProperty for the chart's
            // shadow properties. Its Filters are also copied to seed the designer's own Filters
            // list.
            Chart chart = new Chart();

            Filters = chart.Filters.ToList();

            // Title, both axes, the plot area and the legend are registered with
            // BrowsableAttribute.No, which keeps them out of the property grid.
            AddProperty(chart, x => x.Title, Categories.Appearance, BrowsableAttribute.No,
                new DescriptionAttribute(Design.Resources.Ddr.Resources.PropertyChartTitleDescription),
                new DisplayNameAttribute(Design.Resources.Ddr.Resources.PropertyChartTitle));

            AddProperty(chart, x => x.CategoryAxis, Categories.Appearance, BrowsableAttribute.No,
                new DescriptionAttribute(CommonResources.PropertyXAxisDescription),
                new DisplayNameAttribute(CommonResources.PropertyXAxis));

            AddProperty(chart, x => x.ValueAxis, Categories.Appearance, BrowsableAttribute.No,
                new DescriptionAttribute(CommonResources.PropertyYAxisDescription),
                new DisplayNameAttribute(CommonResources.PropertyYAxis));

            AddProperty(chart, x => x.PlotArea, Categories.Appearance, BrowsableAttribute.No,
                new DescriptionAttribute(CommonResources.PropertyPlotAreaDescription),
                new DisplayNameAttribute(CommonResources.PropertyPlotArea));

            AddProperty(chart, x => x.Legend, Categories.Data, BrowsableAttribute.No,
                new DescriptionAttribute(CommonResources.PropertyLegendDescription),
                new DisplayNameAttribute(CommonResources.PropertyLegend));

            // Type and Subtype get ResourceEnumConverter, which supplies the display text for
            // their enum values.
            AddProperty(chart, x => x.Type, true, Categories.Appearance,
                new DescriptionAttribute(CommonResources.PropertyChartTypeDescription),
                new DisplayNameAttribute(CommonResources.PropertyChartType),
                new TypeConverterAttribute(typeof(ResourceEnumConverter)));

            AddProperty(chart, x => x.Subtype, true, Categories.Appearance,
                new DescriptionAttribute(CommonResources.PropertyChartSubtypeDescription),
                new DisplayNameAttribute(CommonResources.PropertyChartSubtype),
                new TypeConverterAttribute(typeof(ResourceEnumConverter)));

            AddProperty(chart, x => x.ChartCustomPaletteColors, Categories.Appearance,
                new DescriptionAttribute(CommonResources.PropertyChartCustomPaletteColorsDescription),
                new DisplayNameAttribute(CommonResources.PropertyChartCustomPaletteColors));

            AddProperty(chart, x => x.PointWidth, Categories.Appearance,
                new DescriptionAttribute(CommonResources.PropertyPointWidthDescription),
                new DisplayNameAttribute(CommonResources.PropertyPointWidth));

            AddProperty(chart, x => x.DataSetName, Categories.Data,
                new DescriptionAttribute(CommonResources.PropertyDataSetNameDescription),
                new DisplayNameAttribute(CommonResources.PropertyDataSetName));

            AddProperty(chart, x => x.NoRows, Categories.Data,
                new DescriptionAttribute(CommonResources.PropertyNoRowsDescription),
                new DisplayNameAttribute(CommonResources.PropertyNoRows));

            // Filters is registered on the designer itself rather than on the chart, with a filter
            // collection editor attached.
            AddProperty(this, x => x.Filters, Categories.Data,
                new EditorAttribute(typeof(FiltersUiTypeEditor<ReportItem>), typeof(UITypeEditor)),
                new DescriptionAttribute(CommonResources.PropertyFiltersDescription),
                new DisplayNameAttribute(CommonResources.PropertyFilters));

            // The page break properties are offered only when the report is not a dashboard
            // report. NewPage is registered either way.
            if (!DesignerHelpers.IsDashboardReport(component))
            {
                AddProperty(chart, x => x.PageBreakAtStart, Categories.Layout,
                    new DescriptionAttribute(CommonResources.PropertyPageBreakAtChartStartDescription),
                    new DisplayNameAttribute(CommonResources.PropertyPageBreakAtStart));

                AddProperty(chart, x => x.PageBreakAtEnd, Categories.Layout,
                    new DescriptionAttribute(CommonResources.PropertyPageBreakAtChartEndDescription),
                    new DisplayNameAttribute(CommonResources.PropertyPageBreakAtEnd));
            }
            AddProperty(chart, x => x.NewPage, Categories.Layout,
                new DefaultValueAttribute(StartNewPage.Next),
                new DisplayNameAttribute(Design.Resources.Ddr.Resources.PropertyNewPage),
                new DescriptionAttribute(Design.Resources.Ddr.Resources.PropertyNewPageDescription));

            // Registered but hidden, so value axes have a shadow property without being shown in
            // the grid.
            AddProperty(chart, x => x.ChartValueAxes, new BrowsableAttribute(false));
        }

        #region Collection items name generation

        /// <summary>
        /// Filter list exposed as the designer-owned Filters shadow property. AddShadowProxies
        /// seeds it from a new Chart.
        /// </summary>
        public List<Filter> Filters { get; private set; }

        private bool IsInitializingProperties
        {
            get { return initializingPropertiesLevel > 0; }
        }

        /// <summary>
        /// Scope object for initializingPropertiesLevel: it adds one when created and takes one
        /// away when disposed. Using it in a using block restores the count even if a wrapper
        /// constructor throws. A null designer makes both steps do nothing.
        /// </summary>
        private sealed class InitializingPropertiesTransaction : IDisposable
        {
            private readonly ChartDesigner chartDesigner;

            public InitializingPropertiesTransaction(ChartDesigner chartDesigner)
            {
                this.chartDesigner = chartDesigner;
                if (chartDesigner != null)
                    chartDesigner.initializingPropertiesLevel++;
            }

            void IDisposable.Dispose()
            {
                if (chartDesigner != null)
                    chartDesigner.initializingPropertiesLevel--;
            }
        }

        private IDisposable BeginInitializingProperties()
        {
            return new InitializingPropertiesTransaction(this);
        }

        /// <summary>
        /// Checks whether "&lt;chart name&gt;_SeriesGroup&lt;num&gt;" is already used, comparing
        /// each grouping's DynamicSeries grouping name without regard to case.
        /// </summary>
        private bool SeriesGroupingNameExixts(SeriesGroupingCollection SeriesGroupings, int num)
        {
            string name = string.Format(SeriesNameFormat, ReportItem.Name, num);
            foreach (SeriesGrouping grouping in SeriesGroupings)
            {
                if (string.Compare(grouping.DynamicSeries.Grouping.Name, name, true) == 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The category counterpart: checks each DynamicCategories grouping name against "&lt;chart
        /// name&gt;_CategoryGroup&lt;num&gt;", ignoring case.
        /// </summary>
        private bool CategoryGroupingNameExists(CategoryGroupingCollection CategryGroupings, int num)
        {
            string name = string.Format(CategoryNameFormat, ReportItem.Name, num);
            foreach (CategoryGrouping grouping in CategryGroupings)
            {
                string compareName = grouping.DynamicCategories.Grouping.Name;
                if (string.Compare(name, compareName, true) == 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the lowest unused number starting from 1. With "Chart1_SeriesGroup1" and
        /// "Chart1_SeriesGroup3" present, 1 is taken and 2 is free, so it returns
        /// "Chart1_SeriesGroup2". Because the check ignores case, "chart1_seriesgroup1" also counts
        /// as taken.
        /// </summary>
        public string GetNewSeriesGroupingName()
        {
            int num = 1;
            while (SeriesGroupingNameExixts(ReportItem.SeriesGroupings, num))
            {
                num++;
            }
            return string.Format(SeriesNameFormat, ReportItem.Name, num);
        }

        /// <summary>
        /// Same search for category groupings. In an empty chart named "Chart1" it returns
        /// "Chart1_CategoryGroup1".
        /// </summary>
        public string GetNewCategoriesGroupingName()
        {
            int num = 1;
            while (CategoryGroupingNameExists(ReportItem.CategoryGroupings, num))
            {
                num++;
            }
            return string.Format(CategoryNameFormat, ReportItem.Name, num);
        }

        #endregion Collection items name generation

        #region Add and Delete

        /// <summary>
        /// Adds a data value with the next default label ("Value1", "Value2", ...), an empty value
        /// expression and no dataset name. An index of -1 appends it.
        /// </summary>
        private void AddStaticSeries(int index)
        {
            AddStaticSeries(index, ExpressionInfo.FromString(string.Format("Value{0}", nextDataLabel++)), ExpressionInfo.FromString(string.Empty), string.Empty);
        }

        /// <summary>
        /// Adds a static member to the static series grouping and a matching ChartSeries to
        /// ChartData, both at the same index. This keeps the two lists aligned by position, which
        /// DeleteChartSeries relies on. The chart takes datasetName only if it has no dataset yet.
        /// </summary>
        private void AddStaticSeries(int index, ExpressionInfo label, ExpressionInfo value, string datasetName)
        {
            StartTransaction(ReportComponentDesigner.TransactionOption.CompleteSerialization);
            try
            {
                if (ReportItem.DataSetName.Length == 0 && datasetName.Length > 0)
                    ReportItem.DataSetName = datasetName;

                var collection = SeriesGroupings;
                DesignSeriesGrouping stGrouping = null;

                // The loop does not break, so if several groupings hold static members, the last
                // one is used. DeleteChartSeries picks its grouping the same way.
                foreach (DesignSeriesGrouping item in collection)
                {
                    if (item.StaticSeries != null && item.StaticSeries.Count > 0)
                    {
                        stGrouping = item;
                    }
                }

                var stSeries = new StaticMember();
                stSeries.Label = label;

                // If there is no static grouping yet, one is added. Its design wrapper is fetched
                // by the index that Add returns.
                if (stGrouping == null)
                {
                    var newSeriesGrouping = new SeriesGrouping();
                    int newIndex = collection.Add(newSeriesGrouping);
                    stGrouping = collection[newIndex];
                }

                // A negative or too-large index means append. With 3 static members, -1 and 7 both
                // become 3.
                if (index < 0 || index > stGrouping.StaticSeries.Count)
                    index = stGrouping.StaticSeries.Count;

                stGrouping.StaticSeries.Insert(index, stSeries);

                // Each new series gets one data point holding one data value set to the given
                // expression.
                DesignChartData collection1 = ChartData;

                DataValue dv = new DataValue();
                dv.Value = value;
                var dp = new DataPoint();
                dp.DataValues.Add(dv);

                // The new series copies the chart's current type and subtype and the first value
                // axis name, so it matches what SyncChartAndSeriesType would enforce.
                var series = new ChartSeries
                {
                    Type = ReportItem.Type,
                    Subtype = ReportItem.Subtype,
                    ValueAxisName = ReportItem.ChartValueAxes.Select(a => a.Axis.Name).FirstOrDefault()
                };

                series.DataPoints.Add(dp);
                collection1.Insert(index, series);
            }
            finally
            {
                EndTransaction();
            }
        }

        /// <summary>
        /// Adds a category grouping with an empty label, the next free category grouping name and a
        /// group expression of the two-character text "", appended at the end when index is -1.
        /// </summary>
        private void AddCategory(int index)
        {
            AddCategory(index, ExpressionInfo.FromString(string.Empty), GetNewCategoriesGroupingName(), ExpressionInfo.FromString("\"\""), string.Empty);
        }

        /// <summary>
        /// Wraps the label, name and group expression in a DynamicCategoriesSeries inside a new
        /// CategoryGrouping and inserts it. The label goes on both the member and its grouping. An
        /// out-of-range index appends.
        /// </summary>
        private void AddCategory(int index, ExpressionInfo label, string groupingName, ExpressionInfo groupExpression, string datasetName)
        {
            StartTransaction(ReportComponentDesigner.TransactionOption.CompleteSerialization);
            try
            {
                if (ReportItem.DataSetName.Length == 0 && datasetName.Length > 0)
                    ReportItem.DataSetName = datasetName;

                if (index < 0 || index > CategoryGroupings.Count)
                    index = CategoryGroupings.Count;

                var dynamicSeries = new DynamicCategoriesSeries();
                dynamicSeries.Label = label;
                dynamicSeries.Grouping.Label = label;
                dynamicSeries.Grouping.Name = groupingName;
                dynamicSeries.Grouping.GroupExpressions.Add(groupExpression);

                var item = new CategoryGrouping();
                item.DynamicCategories = dynamicSeries;

                CategoryGroupings.Insert(index, item);
            }
            finally
            {
                EndTransaction();
            }
        }

        /// <summary>
        /// Adds a dynamic series grouping with an empty label, the next free series grouping name
        /// and a group expression of the two-character text "".
        /// </summary>
        private void AddDynamicSeries(int index)
        {
            AddDynamicSeries(index, ExpressionInfo.FromString(string.Empty), GetNewSeriesGroupingName(), ExpressionInfo.FromString("\"\""), string.Empty);
        }

        /// <summary>
        /// Mirrors AddCategory but inserts into SeriesGroupings. The dynamic series member uses the
        /// same DynamicCategoriesSeries type as categories do.
        /// </summary>
        private void AddDynamicSeries(int index, ExpressionInfo label, string groupingName, ExpressionInfo groupExpression, string datasetName)
        {
            StartTransaction(ReportComponentDesigner.TransactionOption.CompleteSerialization);
            try
            {
                if (ReportItem.DataSetName.Length == 0 && datasetName.Length > 0)
                    ReportItem.DataSetName = datasetName;

                if (index < 0 || index > SeriesGroupings.Count)
                    index = SeriesGroupings.Count;

                var dynamicSeries = new DynamicCategoriesSeries();
                dynamicSeries.Label = label;
                dynamicSeries.Grouping.Label = label;
                dynamicSeries.Grouping.Name = groupingName;
                dynamicSeries.Grouping.GroupExpressions.Add(groupExpression);

                var item = new SeriesGrouping();
                item.DynamicSeries = dynamicSeries;

                SeriesGroupings.Insert(index, item);
            }
            finally
            {
                EndTransaction();
            }
        }

        /// <summary>
        /// Removes the static member at index and the ChartData series at the same position. The
        /// static grouping is removed once its last member is gone. It returns false, with the
        /// transaction still closed by finally, when there is no static grouping or index is past
        /// its end. Negative indexes are not checked here; every caller rejects them first.
        /// </summary>
        private bool DeleteChartSeries(int index)
        {
            StartTransaction(ReportComponentDesigner.TransactionOption.CompleteSerialization);
            try
            {
                DesignSeriesGroupings collection = SeriesGroupings;
                DesignSeriesGrouping stGrouping = null;

                foreach (DesignSeriesGrouping item in collection)
                {
                    if (item.StaticSeries != null && item.StaticSeries.Count > 0)
                    {
                        stGrouping = item;
                    }
                }

                if (stGrouping == null)
                    return false;

                if (index > stGrouping.StaticSeries.Count - 1)
                    return false;

                stGrouping.StaticSeries.RemoveAt(index);
                if (stGrouping.StaticSeries.Count == 0)
                {
                    collection.Remove(stGrouping);
                }

                ChartData.RemoveAt(index);
            }
            finally
            {
                EndTransaction();
            }
            return true;
        }

        /// <summary>
        /// Returns false when index is outside CategoryGroupings. The finally block still ends the
        /// transaction that was started.
        /// </summary>
        private bool DeleteCategory(int index)
        {
            StartTransaction(ReportComponentDesigner.TransactionOption.CompleteSerialization);
            try
            {
                if (index < 0 || index >= CategoryGroupings.Count)
                    return false;

                CategoryGroupings.RemoveAt(index);
            }
            finally
            {
                EndTransaction();
            }
            return true;
        }

        /// <summary>
        /// Returns false when index is outside SeriesGroupings. That index counts every grouping,
        /// the static one included.
        /// </summary>
        private bool DeleteSeries(int index)
        {
            StartTransaction(ReportComponentDesigner.TransactionOption.CompleteSerialization);
            try
            {
                if (index < 0 || index >= SeriesGroupings.Count)
                    return false;

                SeriesGroupings.RemoveAt(index);
            }
            finally
            {
                EndTransaction();
            }
            return true;
        }

        /// <summary>
        /// Returns the labels of the first grouping that holds static members. Members whose label
        /// compares equal to an empty expression get "Value &lt;n&gt;", with a space and numbered
        /// from 1, so an unlabeled second member shows "Value 2". index is set to component's
        /// position in ChartData, or stays -1.
        /// </summary>
        internal string[] GetStaticSeriesLabels(IComponent component, out int index)
        {
            index = -1;
            List<string> labels = new List<string>();
            foreach (SeriesGrouping sgroup in ReportItem.SeriesGroupings)
            {
                if (sgroup.StaticSeries != null && sgroup.StaticSeries.Count > 0)
                {
                    for (int i = 0; i < sgroup.StaticSeries.Count; i++)
                    {
                        if (sgroup.StaticSeries[i].Label != ExpressionInfo.FromString(string.Empty))
                        {
                            labels.Add(sgroup.StaticSeries[i].Label.Expression.ToString());
                        }
                        else
                        {
                            labels.Add(string.Format("Value {0}", i + 1));
                        }
                    }
                    break;
                }
            }

            if (ChartData != null)
            {
                for (int i = 0; i < ChartData.Count; i++)
                {
                    if (ChartData[i] == component)
                        index = i;
                }
            }

            return labels.ToArray();
        }

        /// <summary>
        /// Collects grouping names of category groupings that have dynamic categories. index is
        /// component's position in the returned list, which is not always its position in
        /// CategoryGroupings; GetCategoryGroupingIndex gives that one.
        /// </summary>
        internal string[] GetCategoryGroupingNames(IComponent component, out int index)
        {
            index = -1;
            List<string> labels = new List<string>();
            if (CategoryGroupings != null)
            {
                foreach (DesignCategoryGrouping dcgroup in CategoryGroupings)
                {
                    if (dcgroup.DynamicCategories != null)
                    {
                        if (dcgroup.DynamicCategories == component)
                            index = labels.Count;

                        // The grouping is read through IWrappedComponent.GetValue, which yields
                        // its design wrapper rather than the model grouping.
                        var temp = ((IWrappedComponent)dcgroup.DynamicCategories).GetValue("Grouping") as DesignGrouping;
                        labels.Add(temp.Name);
                    }
                }
            }

            return labels.ToArray();
        }

        /// <summary>
        /// Skips groupings that hold static members, so index counts dynamic groupings only. For
        /// groupings [static, A, B], component B gives index 1.
        /// </summary>
        internal string[] GetSeriesGroupingNames(IComponent component, out int index)
        {
            index = -1;
            List<string> labels = new List<string>();
            if (SeriesGroupings != null)
            {
                foreach (DesignSeriesGrouping dsgroup in SeriesGroupings)
                {
                    if (dsgroup.StaticSeries == null || dsgroup.StaticSeries.Count <= 0)
                    {
                        if (dsgroup.DynamicSeries != null)
                        {
                            if (dsgroup.DynamicSeries == component)
                                index = labels.Count;

                            var temp = ((IWrappedComponent)dsgroup.DynamicSeries).GetValue("Grouping") as DesignGrouping;
                            labels.Add(temp.Name);
                        }
                    }
                }
            }

            return labels.ToArray();
        }

        /// <summary>
        /// Index counts only category groupings whose dynamic member has a Label ExpressionInfo.
        /// The bounds check uses the full count, so if fewer groupings qualify, a valid-looking
        /// index can still return null.
        /// </summary>
        internal DesignDynamicCategoriesSeries GetDynamicCategoriesAt(int Index)
        {
            if (Index < 0 || Index >= CategoryGroupings.Count)
                return null;

            int idx = 0;
            foreach (DesignCategoryGrouping dsgroup in CategoryGroupings)
            {
                if (dsgroup.DynamicCategories != null && ((IWrappedComponent)dsgroup.DynamicCategories).GetValue("Label") as ExpressionInfo != null)
                {
                    if (idx == Index)
                        return dsgroup.DynamicCategories;

                    //Skip this valid one
                    idx++;
                }
            }
            return null;
        }

        /// <summary>
        /// Like GetDynamicCategoriesAt, but it also skips groupings that hold static members before
        /// counting qualifying dynamic series.
        /// </summary>
        internal DesignDynamicCategoriesSeries GetDynamicSeriesAt(int Index)
        {
            if (Index < 0 || Index >= SeriesGroupings.Count)
                return null;

            int idx = 0;
            foreach (DesignSeriesGrouping dsgroup in SeriesGroupings)
            {
                if (dsgroup.StaticSeries == null || dsgroup.StaticSeries.Count <= 0)
                {
                    if (dsgroup.DynamicSeries != null && ((IWrappedComponent)dsgroup.DynamicSeries).GetValue("Label") as ExpressionInfo != null)
                    {
                        if (idx == Index)
                            return dsgroup.DynamicSeries;

                        //Skip this valid one
                        idx++;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Bounds-checked access to ChartData that returns null instead of throwing.
        /// </summary>
        internal DesignChartSeries GetDesignChartSeriesAt(int Index)
        {
            if (Index < 0 || Index >= ChartData.Count)
                return null;

            return ChartData[Index];
        }

        /// <summary>
        /// Returns the position within the full CategoryGroupings collection, which is the index
        /// that AddCategory and DeleteCategory expect. It returns -1 for null or for a component
        /// that is not found.
        /// </summary>
        private int GetCategoryGroupingIndex(DesignDynamicCategoriesSeries component)
        {
            if (component == null)
                return -1;

            foreach (DesignCategoryGrouping dcgroup in CategoryGroupings)
            {
                if (dcgroup.DynamicCategories != null && dcgroup.DynamicCategories == component)
                    return CategoryGroupings.IndexOf(dcgroup);
            }
            return -1;
        }

        /// <summary>
        /// Returns the position within the full SeriesGroupings collection, static grouping
        /// included, as AddDynamicSeries and DeleteSeries expect.
        /// </summary>
        private int GetSeriesGroupingIndex(DesignDynamicCategoriesSeries component)
        {
            if (component == null)
                return -1;

            foreach (DesignSeriesGrouping dsgroup in SeriesGroupings)
            {
                if (dsgroup.DynamicSeries != null && dsgroup.DynamicSeries == component)
                    return SeriesGroupings.IndexOf(dsgroup);
            }
            return -1;
        }
        #endregion Add and Delete

        #region Chart Type

        /// <summary>
        /// Ignores command IDs that are not in typeCommandMap.
        /// </summary>
        private void ChangeChartType(CommandID cmdId)
        {
            ChartType chartType;
            ChartSubtype subType;

            if (!GetChartTypeFromCommand(cmdId, out chartType, out subType))
                return;

            SetChartType(chartType, subType);
        }

        /// <summary>
        /// Writes Type with sync suppressed, then Subtype with sync on. The single sync therefore
        /// sees the new type and the new subtype together. It then hides the type selector. All
        /// three writes go through ShadowProperties inside one transaction.
        /// </summary>
        internal void SetChartType(ChartType chartType, ChartSubtype subType)
        {
            StartTransaction();
            try
            {
                _suppressSync = true;
                ShadowProperties["Type"].SetValue(ReportItem, chartType);
                _suppressSync = false;
                ShadowProperties["Subtype"].SetValue(ReportItem, subType);
                ShadowProperties["DisplayTypeSelector"].SetValue(this, false);
            }
            finally
            {
                EndTransaction();
            }
        }

        /// <summary>
        /// One row of typeCommandMap: a chart type, its subtype and the command ID that selects
        /// them.
        /// </summary>
        private struct ChartTypeCommand
        {
            public readonly ChartType Type;
            public readonly ChartSubtype SubType;
            public readonly int ID;

            public ChartTypeCommand(ChartType type, ChartSubtype subType, int id)
            {
                Type = type;
                SubType = subType;
                ID = id;
            }
        }
        #endregion Chart Type

        #region ChartDesigner ChartActionList

        /// <summary>
        /// Command and action-item provider for the chart. Its UICommand-tagged handlers edit
        /// through the designer's private Add and Delete methods, and its status handlers decide
        /// whether each command is visible, enabled or checked.
        /// </summary>
        private sealed class ChartActionList : DesignerActionList
        {
            private readonly Chart chart;
            private readonly ChartDesigner designer;

            public ChartActionList(ChartDesigner chartDesigner) : base(chartDesigner.Component)
            {
                designer = chartDesigner;
                chart = chartDesigner.ReportItem;
                if (chart == null)
                    throw new ArgumentException("designer");
            }

            /// <summary>
            /// Builds the action list: the Appearance and Data category headers, a property item
            /// for each shadow property that is a designer property for Chart, the designer's
            /// general items, and the items InferCommandItems adds. Properties declared on
            /// ChartDesigner are bound to the designer; all others are bound to the chart.
            /// </summary>
            public override DesignerActionItemCollection GetSortedActionItems()
            {
                var items = new DesignerActionItemCollection();

                items.Add(new ActionCategoryItem("Appearance"));
                items.Add(new ActionCategoryItem("Data"));

                foreach (PropertyDescriptor pdc in designer.ShadowProperties.PropertyDescriptors)
                {
                    if (IsDesignerProperty(pdc, typeof(Chart)))
                    {
                        items.Add(new PropertyActionItem(
                            pdc,
                            pdc.ComponentType == typeof(ChartDesigner) ? (IComponent)designer : designer.ReportItem));
                    }
                }

                foreach (var item in designer.GetGeneralActionList(this))
                    items.Add(item);

                InferCommandItems(this, items);

                return items;
            }

            #region General

            /// <summary>
            /// Command 306 appends a default data value. Its visibility comes from
            /// UpdateSelectedItemCommandStatus.
            /// </summary>
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 306, nameof(UpdateSelectedItemCommandStatus))]
            private CommandStatus OnAddData(ICollection id, out ICollection output)
            {
                output = null;
                designer.AddStaticSeries(-1);
                return CommandStatus.NoError;
            }

            /// <summary>
            /// Command 307 appends a default series grouping at the end.
            /// </summary>
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 307, nameof(UpdateSelectedItemCommandStatus))]
            private CommandStatus OnAddSeries(ICollection id, out ICollection output)
            {
                output = null;
                designer.AddDynamicSeries(-1);
                return CommandStatus.NoError;
            }

            /// <summary>
            /// Command 308 appends a default category grouping at the end.
            /// </summary>
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 308, nameof(UpdateSelectedItemCommandStatus))]
            private CommandStatus OnAddCategory(ICollection id, out ICollection output)
            {
                output = null;
                designer.AddCategory(-1);
                return CommandStatus.NoError;
            }

            /// <summary>
            /// Inserts a new data value at the selected series' ChartData index, so the new value
            /// takes that position and the selected one moves down by one. It reports an error when
            /// the selection is not a series in ChartData.
            /// </summary>
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 309, nameof(UpdateSelectedItemCommandStatus))]
            private CommandStatus OnInsertData(ICollection id, out ICollection output)
            {
                output = null;
                DesignChartSeries designSeries = designer.chartUI.SelectedItem as DesignChartSeries;
                if (designSeries != null)
                {
                    int index = designer.ChartData.IndexOf(designSeries);
                    if (index >= 0)
                    {
                        designer.AddStaticSeries(index);
                        return CommandStatus.NoError;
                    }
                }
                return CommandStatus.CreateExecutionError("Invalid insert position");
            }

            /// <summary>
            /// Inserts before the selected dynamic series, using its index in the full
            /// SeriesGroupings collection.
            /// </summary>
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 310, nameof(UpdateSelectedItemCommandStatus))]
            private CommandStatus OnInsertSeries(ICollection id, out ICollection output)
            {
                output = null;
                DesignDynamicCategoriesSeries designCategories = designer.chartUI.SelectedItem as DesignDynamicCategoriesSeries;
                if (designCategories != null)
                {
                    int index = designer.GetSeriesGroupingIndex(designCategories);
                    if (index >= 0)
                    {
                        designer.AddDynamicSeries(index);
                        return CommandStatus.NoError;
                    }
                }
                return CommandStatus.CreateExecutionError("Invalid insert position");
            }

            /// <summary>
            /// Inserts before the selected dynamic categories member, using its index in the full
            /// CategoryGroupings collection.
            /// </summary>
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 311, nameof(UpdateSelectedItemCommandStatus))]
            private CommandStatus OnInsertCategory(ICollection id, out ICollection output)
            {
                output = null;
                DesignDynamicCategoriesSeries designCategories = designer.chartUI.SelectedItem as DesignDynamicCategoriesSeries;
                if (designCategories != null)
                {
                    int index = designer.GetCategoryGroupingIndex(designCategories);
                    if (index >= 0)
                    {
                        designer.AddCategory(index);
                        return CommandStatus.NoError;
                    }
                }
                return CommandStatus.CreateExecutionError("Invalid insert position");
            }

            /// <summary>
            /// Standard delete command, from a different command group than the other handlers. It
            /// decides by the selection's type: a chart series, a dynamic member whose wrapper name
            /// is "DynamicSeries", or one named "DynamicCategories". Any other selection returns
            /// NoError and changes nothing.
            /// </summary>
            [UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 17, nameof(UpdateDeleteCommandStatus))]
            private CommandStatus OnDelete(ICollection id, out ICollection output)
            {
                output = null;
                DesignChartSeries designSeries = designer.chartUI.SelectedItem as DesignChartSeries;
                if (designSeries != null)
                {
                    int index = designer.ChartData.IndexOf(designSeries);
                    if (index < 0 || !designer.DeleteChartSeries(index))
                    {
                        return CommandStatus.CreateExecutionError("Failed to delete the series at specified index");
                    }
                    return CommandStatus.NoError;
                }
                DesignDynamicCategoriesSeries designCategories = designer.chartUI.SelectedItem as DesignDynamicCategoriesSeries;
                if ((designCategories != null) && (((IWrappedComponent)designCategories).Name == "DynamicSeries"))
                {
                    int index = designer.GetSeriesGroupingIndex(designCategories);
                    if (index < 0 || !designer.DeleteSeries(index))
                    {
                        return CommandStatus.CreateExecutionError("Failed to delete the series grouping at specified index");
                    }
                    return CommandStatus.NoError;
                }
                if ((designCategories != null) && (((IWrappedComponent)designCategories).Name == "DynamicCategories"))
                {
                    int index = designer.GetCategoryGroupingIndex(designCategories);
                    if (index < 0 || !designer.DeleteCategory(index))
                    {
                        return CommandStatus.CreateExecutionError("Failed to delete the categories grouping at specified index");
                    }
                }
                return CommandStatus.NoError;
            }

            /// <summary>
            /// Uses the index passed in id when id is an int array of exactly one element.
            /// Otherwise it falls back to the selected series' position in ChartData.
            /// </summary>
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 315, nameof(UpdateSelectedItemCommandStatus))]
            private CommandStatus OnDeleteData(ICollection id, out ICollection output)
            {
                output = null;
                int index = -1;
                int[] selectedIndices = id as int[];
                if (selectedIndices != null && selectedIndices.Length == 1)
                {
                    index = selectedIndices[0];
                }
                else
                {
                    DesignChartSeries designSeries = designer.chartUI.SelectedItem as DesignChartSeries;
                    if (designSeries != null)
                    {
                        index = designer.ChartData.IndexOf(designSeries);
                    }
                }

                if (index < 0 || !designer.DeleteChartSeries(index))
                {
                    return CommandStatus.CreateExecutionError("Failed to delete the series at specified index");
                }
                return CommandStatus.NoError;
            }

            /// <summary>
            /// Same index choice as OnDeleteData. The fallback is the selected member's position in
            /// the full SeriesGroupings collection.
            /// </summary>
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 316, nameof(UpdateSelectedItemCommandStatus))]
            private CommandStatus OnDeleteSeries(ICollection id, out ICollection output)
            {
                output = null;
                int index = -1;
                int[] selectedIndices = id as int[];
                if (selectedIndices != null && selectedIndices.Length == 1)
                {
                    index = selectedIndices[0];
                }
                else
                {
                    DesignDynamicCategoriesSeries designCategories = designer.chartUI.SelectedItem as DesignDynamicCategoriesSeries;
                    if (designCategories != null)
                    {
                        index = designer.GetSeriesGroupingIndex(designCategories);
                    }
                }

                if (index < 0 || !designer.DeleteSeries(index))
                {
                    return CommandStatus.CreateExecutionError("Failed to delete the series grouping at specified index");
                }
                return CommandStatus.NoError;
            }

            /// <summary>
            /// Same index choice again. The fallback is the selected member's position in the full
            /// CategoryGroupings collection.
            /// </summary>
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 317, nameof(UpdateSelectedItemCommandStatus))]
            private CommandStatus OnDeleteCategory(ICollection id, out ICollection output)
            {
                output = null;
                int index = -1;
                int[] selectedIndices = id as int[];
                if (selectedIndices != null && selectedIndices.Length == 1)
                {
                    index = selectedIndices[0];
                }
                else
                {
                    DesignDynamicCategoriesSeries designCategories = designer.chartUI.SelectedItem as DesignDynamicCategoriesSeries;
                    if (designCategories != null)
                    {
                        index = designer.GetCategoryGroupingIndex(designCategories);
                    }
                }

                if (index < 0 || !designer.DeleteCategory(index))
                {
                    return CommandStatus.CreateExecutionError("Failed to delete the categories grouping at specified index");
                }
                return CommandStatus.NoError;
            }

            /// <summary>
            /// Points the smart panel at the data values page, removes the data adorner from the
            /// chart, and then shows the action UI for the component.
            /// </summary>
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 312, nameof(UpdateSelectedItemCommandStatus))]
            private CommandStatus OnEditData(ICollection id, out ICollection output)
            {
                output = null;
                designer.SmartPanelTarget = ChartDesigner.SmartPanelPage.DataValues;
                DesignerActionUIService actionUIService = null;
                if (Component != null && Component.Site != null)
                {
                    actionUIService = Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
                }
                if (designer.chartUI != null)
                {
                    designer.chartUI.RemoveDataAdorner();
                }
                actionUIService.ShowUI(Component);
                return CommandStatus.NoError;
            }

            /// <summary>
            /// Points the smart panel at the series grouping page before showing the action UI.
            /// </summary>
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 313, nameof(UpdateSelectedItemCommandStatus))]
            private CommandStatus OnEditSeries(ICollection id, out ICollection output)
            {
                output = null;
                designer.SmartPanelTarget = ChartDesigner.SmartPanelPage.SeriesGrouping;
                DesignerActionUIService actionUIService = null;
                if (Component != null && Component.Site != null)
                {
                    actionUIService = Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
                }

                actionUIService.ShowUI(Component);
                return CommandStatus.NoError;
            }

            /// <summary>
            /// Points the smart panel at the category grouping page before showing the action UI.
            /// </summary>
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 314, nameof(UpdateSelectedItemCommandStatus))]
            private CommandStatus OnEditCategory(ICollection id, out ICollection output)
            {
                output = null;
                designer.SmartPanelTarget = ChartDesigner.SmartPanelPage.CategoryGrouping;
                DesignerActionUIService actionUIService = null;
                if (Component != null && Component.Site != null)
                {
                    actionUIService = Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
                }

                actionUIService.ShowUI(Component);
                return CommandStatus.NoError;
            }

            /// <summary>
            /// Every chart-type command ID in typeCommandMap is routed here. The ID actually
            /// invoked is read from the execution context and then converted back to a type and
            /// subtype.
            /// </summary>
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 318, nameof(UpdateTypeStatus))]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 319, nameof(UpdateTypeStatus))]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 320, nameof(UpdateTypeStatus))]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 321, nameof(UpdateTypeStatus))]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 322, nameof(UpdateTypeStatus))]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 323, nameof(UpdateTypeStatus))]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 324, nameof(UpdateTypeStatus))]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 325, nameof(UpdateTypeStatus))]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 326, nameof(UpdateTypeStatus))]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 327, nameof(UpdateTypeStatus))]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 328, nameof(UpdateTypeStatus))]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 329, nameof(UpdateTypeStatus))]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 330, nameof(UpdateTypeStatus))]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 331, nameof(UpdateTypeStatus))]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 332, nameof(UpdateTypeStatus))]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 333, nameof(UpdateTypeStatus))]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 334, nameof(UpdateTypeStatus))]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 335, nameof(UpdateTypeStatus))]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 336, nameof(UpdateTypeStatus))]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 337, nameof(UpdateTypeStatus))]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 338, nameof(UpdateTypeStatus))]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 339, nameof(UpdateTypeStatus))]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 340, nameof(UpdateTypeStatus))]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 341, nameof(UpdateTypeStatus))]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 342, nameof(UpdateTypeStatus))]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 343, nameof(UpdateTypeStatus))]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 345, nameof(UpdateTypeStatus))]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 346, nameof(UpdateTypeStatus))]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 347, nameof(UpdateTypeStatus))]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 365, nameof(UpdateTypeStatus))]
            private CommandStatus OnChartType(ICollection id, out ICollection output)
            {
                output = null;
                CommandID cmdId = PeekExecutionContext() as CommandID;
                if (cmdId == null)
                {
                    return CommandStatus.CreateExecutionError("Unknown error");
                }

                designer.ChangeChartType(cmdId);
                return CommandStatus.NoError;
            }

            #endregion General

            #region SmartPanel

            /// <summary>
            /// Maps commands 512, 513, 514, 529 and 530 to the Appearance, Data, Legend, X-axis
            /// label and Y-axis label pages, then shows the action UI. Any other ID leaves the
            /// previous target unchanged.
            /// </summary>
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 512, nameof(UpdateOpenChartSmartPanel))]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 513, nameof(UpdateOpenChartSmartPanel))]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 514, nameof(UpdateOpenChartSmartPanel))]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 529, nameof(UpdateOpenChartSmartPanel))]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 530, nameof(UpdateOpenChartSmartPanel))]
            private CommandStatus OnOpenChartSmartPanel(ICollection id, out ICollection output)
            {
                var cmdId = PeekExecutionContext() as CommandID;
                output = null;
                if (cmdId.ID == 512)
                {
                    designer.SmartPanelTarget = ChartDesigner.SmartPanelPage.Appearance;
                }

                if (cmdId.ID == 513)
                {
                    designer.SmartPanelTarget = ChartDesigner.SmartPanelPage.Data;
                }

                if (cmdId.ID == 514)
                {
                    designer.SmartPanelTarget = ChartDesigner.SmartPanelPage.Legend;
                }

                if (cmdId.ID == 529)
                {
                    designer.SmartPanelTarget = ChartDesigner.SmartPanelPage.AxisXLabel;
                }

                if (cmdId.ID == 530)
                {
                    designer.SmartPanelTarget = ChartDesigner.SmartPanelPage.AxisYLabel;
                }

                if (Component != null)
                {
                    if (Component.Site != null)
                        (Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService).ShowUI(Component);
                }

                return CommandStatus.NoError;
            }

            /// <summary>
            /// Command 397 opens the page for the active chart part, 61463 opens Filters and 61477
            /// opens CustomPaletteColors. The action UI is shown only when the component is sited.
            /// </summary>
            [UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 397, nameof(UpdatePropertiesStatus))]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 61463)]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 61477)]
            private CommandStatus OnPropSheetOrProperties(ICollection id, out ICollection output)
            {
                var cmdId = PeekExecutionContext() as CommandID;
                output = null;
                if (cmdId.ID == 397)
                {
                    designer.SmartPanelTarget = GetSmartPanelFromPartType(designer.chartUI.ActivePartType);
                }
                else if (cmdId.ID == 61463)
                {
                    designer.SmartPanelTarget = ChartDesigner.SmartPanelPage.Filters;
                }
                else if (cmdId.ID == 61477)
                {
                    designer.SmartPanelTarget = ChartDesigner.SmartPanelPage.CustomPaletteColors;
                }

                if (Component != null && Component.Site != null)
                {
                    var dau = Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
                    dau.ShowUI(Component);
                }

                return CommandStatus.NoError;
            }

            /// <summary>
            /// Maps an interaction part to its smart panel page. Any part not listed gives
            /// HomePage, and IsPartSelected treats HomePage as "no part selected".
            /// </summary>
            internal static ChartDesigner.SmartPanelPage GetSmartPanelFromPartType(ChartInteractionUI.ChartParts chartParts)
            {
                switch (chartParts)
                {
                    case ChartInteractionUI.ChartParts.ChartTitle:
                        return SmartPanelPage.Title;
                    case ChartInteractionUI.ChartParts.ChartLegend:
                        return SmartPanelPage.Legend;
                    case ChartInteractionUI.ChartParts.AxisXLine:
                        return SmartPanelPage.AxisXLine;
                    case ChartInteractionUI.ChartParts.AxisXTitle:
                        return SmartPanelPage.AxisXTitle;
                    case ChartInteractionUI.ChartParts.AxisXLabel:
                        return SmartPanelPage.AxisXLabel;
                    case ChartInteractionUI.ChartParts.AxisYLine:
                        return SmartPanelPage.AxisYLine;
                    case ChartInteractionUI.ChartParts.AxisYLabel:
                        return SmartPanelPage.AxisYLabel;
                    case ChartInteractionUI.ChartParts.AxisYTitle:
                        return SmartPanelPage.AxisYTitle;
                    case ChartInteractionUI.ChartParts.PlotArea:
                        return SmartPanelPage.PlotArea;
                    case ChartInteractionUI.ChartParts.ReferenceLine:
                        return SmartPanelPage.ReferenceLine;
                }
                return SmartPanelPage.HomePage;
            }
            #endregion SmartPanel

            #region CommandStatusHandler

            /// <summary>
            /// The delete command is visible only while data adorners are shown. It is enabled when
            /// the selection is a chart series or a dynamic member.
            /// </summary>
            private CommandState UpdateDeleteCommandStatus(int i)
            {
                var index = designer.chartUI.SelectedItem is DesignChartSeries || designer.chartUI.SelectedItem is DesignDynamicCategoriesSeries;
                return new CommandState(designer.chartUI.DataAdornersVisible, index, false);
            }

            /// <summary>
            /// Visible only when a chart part is selected, and enabled unless the type selector is
            /// showing. UpdateOpenChartSmartPanel is its mirror image, so the two commands never
            /// show at the same time.
            /// </summary>
            private CommandState UpdatePropertiesStatus(int i)
            {
                return new CommandState(designer.IsPartSelected, !designer.chartUI.ShowChartTypeSelector, false);
            }

            private CommandState UpdateOpenChartSmartPanel(int i)
            {
                return new CommandState(!designer.IsPartSelected, !designer.chartUI.ShowChartTypeSelector, false);
            }

            /// <summary>
            /// The first switch decides whether the selection matches the command's kind: data for
            /// 306/309/312/315, series for 307/310/313/316, categories for 308/311/314/317. Then
            /// Add commands show only when it does not match, Insert commands show only when it
            /// does, and Edit/Delete commands always show but are enabled only on a match. For
            /// example, selecting a series grouping hides Add Series, shows Insert Series and
            /// enables Delete Series.
            /// </summary>
            private CommandState UpdateSelectedItemCommandStatus(int i)
            {
                DesignDynamicCategoriesSeries designCategories;
                Boolean isCategoriesOrSeries = false;
                switch (i)
                {
                    case 306:
                    case 309:
                    case 312:
                    case 315:
                        isCategoriesOrSeries = designer.chartUI.SelectedItem is DesignChartSeries;
                        break;

                    case 307:
                    case 310:
                    case 313:
                    case 316:
                        designCategories = designer.chartUI.SelectedItem as DesignDynamicCategoriesSeries;
                        isCategoriesOrSeries = designCategories != null && ((IWrappedComponent)designCategories).Name == "DynamicSeries";
                        break;

                    case 308:
                    case 311:
                    case 314:
                    case 317:
                        designCategories = designer.chartUI.SelectedItem as DesignDynamicCategoriesSeries;
                        isCategoriesOrSeries = designCategories != null && ((IWrappedComponent)designCategories).Name == "DynamicCategories";
                        break;
                }

                var visible = false;
                var enable = false;
                switch (i)
                {
                    case 306:
                    case 307:
                    case 308:
                        visible = false == isCategoriesOrSeries;
                        enable = true;
                        break;
                    case 309:
                    case 310:
                    case 311:
                        visible = isCategoriesOrSeries;
                        enable = true;
                        break;
                    default:
                        visible = true;
                        enable = isCategoriesOrSeries;
                        break;
                }/*End Switch */
                return new CommandState(visible, enable, false);
            }

            /// <summary>
            /// Always visible and enabled. The third flag is true only for the command whose type
            /// and subtype both equal the chart's. For a chart set to Line/Smooth, only 325 gets
            /// it.
            /// </summary>
            private CommandState UpdateTypeStatus(int i)
            {
                var flag = false;
                ChartType chartType;
                ChartSubtype chartSubtype;
                var cmdId = new CommandID(UIContexts.ReportsUICommandsGroup, i);
                if (ChartDesigner.GetChartTypeFromCommand(cmdId, out chartType, out chartSubtype) && designer.ReportItem.Type == chartType && designer.ReportItem.Subtype == chartSubtype)
                {
                    flag = true;
                }
                return new CommandState(true, true, flag);
            }
            #endregion CommandStatusHandler
        }
        #endregion ChartDesigner ChartActionList

        /// <summary>
        /// Smart panel pages. CreateWizard picks a builder from this value, and
        /// GetSmartPanelFromPartType produces it from chart parts.
        /// </summary>
        internal enum SmartPanelPage
        {
            HomePage = 0,
            SeriesGrouping = 1,
            CategoryGrouping = 2,
            DataValues = 3,
            Filters = 4,
            CustomPaletteColors = 5,
            AxisXLine = 6,
            AxisXLabel = 7,
            AxisXTitle = 8,
            AxisYLine = 9,
            AxisYLabel = 10,
            AxisYTitle = 11,
            PlotArea = 12,
            Title = 13,
            Legend = 14,
            Data = 15,
            Appearance = 16,
            ReferenceLine = 17
        }

        #region Misc
        /// <summary>
        /// Public pass-through to the base designer host lookup, also used by DestroyChartData.
        /// </summary>
        public IDesignerHost GetDesignerHost()
        {
            return base.GetDesignerHost();
        }

        /// <summary>
        /// Returns a new collection on each call, filled from the part verbs or the chart verbs
        /// depending on whether a chart part is selected.
        /// </summary>
        public override DesignerVerbCollection Verbs
        {
            get
            {
                var verbCollection = new DesignerVerbCollection();
                // chart designer verbs and chart part designer verbs are separate verb collections.
                verbCollection.AddRange(IsPartSelected ? _chartPartVerbs : _chartVerbs);
                return verbCollection;
            }
        }

        /// <summary>
        /// When a part is selected, its page replaces any preset target. Otherwise the target set
        /// earlier, for example by a verb, is kept. Focus moves back to the designer only when the
        /// action UI service was found.
        /// </summary>
        protected override void OpenSmartPanel()
        {
            if (IsPartSelected)
            {
                SmartPanelTarget = ChartActionList.GetSmartPanelFromPartType(chartUI.ActivePartType);
            }

            var dau = GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;

            if ((dau != null))
            {
                dau.ShowUI(Component);
                Focus();
            }
        }

        /// <summary>
        /// Matches on the command's numeric ID only, not its group GUID. When nothing matches it
        /// returns false and leaves the outputs at Column/Stacked.
        /// </summary>
        private static bool GetChartTypeFromCommand(CommandID cmdId, out ChartType chartType, out ChartSubtype subType)
        {
            chartType = ChartType.Column;
            subType = ChartSubtype.Stacked;

            foreach (var cmd in typeCommandMap)
            {
                if (cmd.ID == cmdId.ID)
                {
                    chartType = cmd.Type;
                    subType = cmd.SubType;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Reverse lookup. Pie/Exploded gives command 327 in the reports group, and a pair missing
        /// from the table, such as Pie/Stacked, gives null.
        /// </summary>
        internal static CommandID GetCommandForChartType(ChartType chartType, ChartSubtype subType)
        {
            foreach (var cmd in typeCommandMap)
            {
                if ((cmd.Type == chartType) && (cmd.SubType == subType))
                {
                    return new CommandID(UIContexts.ReportsUICommandsGroup, cmd.ID);
                }
            }

            return null;
        }

        /// <summary>
        /// Destroys each cached series wrapper through the designer host and clears the cache so
        /// ChartData rebuilds it. With no host available, the cache is left as it is.
        /// </summary>
        private void DestroyChartData()
        {
            if (chartData == null)
                return;

            var designer = GetDesignerHost();
            if (designer == null)
                return;

            foreach (DesignChartSeries item in chartData)
                designer.DestroyComponent(item);

            chartData = null;
        }

        /// <summary>
        /// A null dataset is never compatible. A chart with no dataset name accepts any dataset;
        /// otherwise names must match ignoring case under the current culture. A chart bound to
        /// "Sales" accepts "sales" and rejects "Orders".
        /// </summary>
        internal bool IsDataSetCompatible(IDataSet dataset)
        {
            if ((dataset == null) || ((ReportItem.DataSetName.Length > 0) && (string.Compare(ReportItem.DataSetName, dataset.Name, true, CultureInfo.CurrentCulture) != 0)))
                return false;

            return true;
        }

        /// <summary>
        /// Adds a dropped field as a new data value at the end, using the field's display text as
        /// label and its value expression as value. The chart adopts the field's dataset only if it
        /// has none.
        /// </summary>
        internal void AddDataToValues(DataObjectNavigator reportItem)
        {
            ExpressionInfo fieldDisplayText, fieldValue;
            string dsname, fieldExpression;
            fieldValue = DesignerHelpers.GetFieldValue(ReportItem, reportItem, true, true, out fieldDisplayText, out dsname, out fieldExpression);
            AddStaticSeries(-1, fieldDisplayText, fieldValue, dsname);
        }

        /// <summary>
        /// Adds a dropped field as a series grouping at the end. The field's value expression
        /// serves as both the label and the group expression, under the next free series grouping
        /// name.
        /// </summary>
        internal void AddDataToSeries(DataObjectNavigator reportItem)
        {
            ExpressionInfo fieldDisplayText, fieldValue;
            string dsname, fieldExpression;
            fieldValue = DesignerHelpers.GetFieldValue(ReportItem, reportItem, false, false, out fieldDisplayText, out dsname, out fieldExpression);
            AddDynamicSeries(-1, fieldValue, GetNewSeriesGroupingName(), fieldValue, dsname);
        }

        /// <summary>
        /// Adds a dropped field as a category grouping at the end, using the field's value
        /// expression as both label and group expression, under the next free category grouping
        /// name.
        /// </summary>
        internal void AddDataToCategories(DataObjectNavigator reportItem)
        {
            ExpressionInfo fieldDisplayText, fieldValue;
            string dsname, fieldExpression;
            fieldValue = DesignerHelpers.GetFieldValue(ReportItem, reportItem, false, false, out fieldDisplayText, out dsname, out fieldExpression);
            AddCategory(-1, fieldValue, GetNewCategoriesGroupingName(), fieldValue, dsname);
        }

        /// <summary>
        /// isPrimarySelection tells whether this chart is the logical selection. The return value
        /// tells whether it is selected at all. Without a selection service both are false.
        /// </summary>
        internal bool GetSelectionStatus(out bool isPrimarySelection)
        {
            isPrimarySelection = false;
            if (SelectionService == null)
                return false;

            isPrimarySelection = (SelectionService.LogicalSelection == Component as IComponent);
            return SelectionService.GetComponentSelected(Component);
        }
        #endregion Misc
    }
}
