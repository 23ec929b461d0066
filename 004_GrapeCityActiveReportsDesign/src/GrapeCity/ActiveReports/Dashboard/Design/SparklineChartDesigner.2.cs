/*
 * Provides the design-time behaviour of the sparkline report item. It sets up the item's custom
 * data: a dataset name, parameters, filters and a single data row grouping. It exposes the
 * sparkline's settings as designer custom properties stored under "sparkline:" keys. It also
 * implements the sparkline chart interface, so the shared renderer can draw a preview in the
 * designer from random placeholder values cached in StubValues and chosen per sparkline type. The
 * series value is kept as a custom property on the first data row grouping, and grouping
 * expressions live in that grouping's Grouping; both are edited through the nested SparklineUI
 * glyphs and the action list. Initialize must run before any of this, because it guarantees the
 * grouping exists and creates the UI. Validate reports a missing or unknown dataset and checks the
 * stored expressions.
 */
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.UITypeEditors.Common;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Drawing.Gdi;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components.Dashboard;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Tools;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using DashboardResources = GrapeCity.ActiveReports.Design.Resources.Dashboard.Resources;

namespace GrapeCity.ActiveReports.Dashboard.Design
{
    [System.Drawing.ToolboxBitmap(typeof(DashboardResources), "Resources.SparklineToolboxIcon.bmp")]
    [Guid("CB98665A-1FA1-41f6-B4BC-6805826C4292")]
    [DesignerName("Sparkline")]
    sealed partial class SparklineChartDesigner : ReportItemDesignerBase,
        Rendering.Components.Sparkline.ISparklineChart,
        Extensibility.Rendering.Components.IReportItem,
        Extensibility.Rendering.Components.IRenderComponent,
        IServiceProvider,
        Extensibility.Rendering.Components.IDocumentMapItem,
        IWizardProvider,
        PageReportModel.IValidateable
    {
        /// <summary>
        /// Sparklines may be placed inside a report part.
        /// </summary>
        protected internal override bool IsAllowedInsideReportPart => true;

        /// <summary>
        /// Runs once for the type. It registers the default size of a new sparkline with the
        /// culture service when that service is available: 5cm by 0.75cm in metric cultures, 2in by
        /// 0.25in otherwise. It then hands the dashboard resources to the embedded resource
        /// manager.
        /// </summary>
        static SparklineChartDesigner()
        {
            var cultureService = GrapeCity.ActiveReports.Design.GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;

            if (cultureService != null)
            {
                cultureService.AddPreferableComponentSize(typeof(SparklineChartDesigner),
                    cultureService.IsMetric
                        ? new DesignSize("5cm", "0.75cm")
                        : new DesignSize("2in", "0.25in")
                );
            }

            EmbeddedResourceManager.InjectTo(typeof(DashboardResources));
        }

        #region IReportItem

        /// <summary>
        /// Prepares the model before anything reads it. CustomData is created if missing, so
        /// Parameters, DataSetName, Filters and SeriesValue never meet a null. One empty data row
        /// grouping is added when none exists, because the SeriesValue setter and the grouping
        /// helpers index DataRowGroupings[0] without checking. The UI is created last, and
        /// OnComponentChanged and ControlGlyph rely on _chartUI having been set here.
        /// </summary>
        public override void Initialize(System.ComponentModel.IComponent component)
        {
            base.Initialize(component);

            if (ReportItem.CustomData == null)
            {
                ReportItem.CustomData = new PageReportModel.CustomData();
            }
            Parameters = new ParameterItemList(ReportItem.CustomData.DataSetParameters, component);

            if (ReportItem.CustomData.DataRowGroupings.Count == 0)
            {
                ReportItem.CustomData.DataRowGroupings.Add(new PageReportModel.DataGrouping());
            }

            SupportsComposition = true;

            ActionLists.Add(new SparklineChartActionList(this));

            _chartUI = new SparklineUI(this);
        }

        /// <summary>
        /// Any drag source that resolves to a data field can be composed onto the sparkline;
        /// everything else falls back to the base rules.
        /// </summary>
        public override CompositionCapabilities CanAccept(object dragDropData)
        {
            if (dragDropData is IDataFieldValueResolver resolver)
            {
                if (resolver.IsDataField())
                    return new CompositionCapabilities(true);
            }
            return base.CanAccept(dragDropData);
        }

        [Category("Data")]
        [SRDescription("SparklineDataSetParametersPropertyDescription")]
        [ShadowProperty("DataSetParameters", "The collection of parameters to pass to the dataset.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        internal ParameterItemList Parameters { get; private set; }

        /// <summary>
        /// ToList builds a new list on every read, so adding to or removing from the returned list
        /// does not change the report's filters.
        /// </summary>
        [Category("Data")]
        [SRDescription("SparklineFiltersPropertyDescription")]
        [ShadowProperty("Filters", "A collection of filters to apply to the data region.")]
        internal List<PageReportModel.Filter> Filters => ReportItem.CustomData.Filters.ToList();

        [Category("Data")]
        [SRDescription("SparklineDataSetPropertyDescription")]
        [ShadowProperty("DataSetName", "The dataset to use for this data region.")]
        [TypeConverter(typeof(DataSetNameConverter))]
        internal string DataSetName
        {
            get => ReportItem.CustomData.DataSetName;
            set => ReportItem.CustomData.DataSetName = value;
        }

        /// <summary>
        /// After the base handling, the chart is invalidated only while the data adorner is shown,
        /// so the labels drawn in the adorner strips pick up changes made elsewhere.
        /// </summary>
        protected override void OnComponentChanged(object sender, ComponentChangedEventArgs e)
        {
            base.OnComponentChanged(sender, e);
            if (_chartUI.AreAdornersVisible)
            {
                _chartUI.InvalidateChart();
            }
        }

        /// <summary>
        /// The item is offered as a report part only when it sits directly in the report body and
        /// the report itself can be a library.
        /// </summary>
        protected internal override bool CanBeReportPart()
        {
            return Parent is BodyDesigner && ReportDesigner.CanBeLibrary();
        }

        /// <summary>
        /// Returns null, so nothing can be added inside a sparkline through this call.
        /// </summary>
        public override PageReportModel.ReportItem Add(Type reportItemType, DesignPoint point, DesignSize size)
        {
            return null;
        }

        /// <summary>
        /// Registers the sparkline's designer properties. Each maps a property name to a
        /// "sparkline:" custom property key on the report item, with a default value. The line and
        /// fill styles are composites that share the "sparkline:ChartStyle" prefix, with defaults
        /// "Black, 1pt" and "None, Black"; the range composite defaults to "None, Gray". The
        /// ISparklineChart getters and Validate look these up by name, so every name they use must
        /// be registered here.
        /// </summary>
        protected override void AddCustomProperties()
        {
            DesignerCustomProperties.Add(CustomProperty.Create(SparklineTypePropertyName, "sparkline:Type",
                typeof (ExpressionInfo),
                Categories.Data,
                new DescriptionAttribute(DashboardResources.SparklineTypePropertyDescription),
                new DefaultValueAttribute("Line"),
                new ExpressionBaseTypeAttribute(typeof (Rendering.Components.Sparkline.SparklineType)),
                new TypeConverterAttribute(typeof (EnumExpressionInfoConverter))
                ));

            //Markers
            DesignerCustomProperties.Add(CustomProperty.Create(MarkerVisibilityPropertyName,
                "sparkline:Marker.Visibility",
                typeof (bool),
                Categories.Appearance,
                new DescriptionAttribute(DashboardResources.SparklineMarkerVisibilityPropertyDescription),
                new DefaultValueAttribute("True")
                ));
            // The color is stored as an expression and only turned into a color by the MarkerColor
            // getter, which falls back to black.
            DesignerCustomProperties.Add(CustomProperty.Create(MarkerColorPropertyName, "sparkline:Marker.Color",
                typeof (ExpressionInfo),
                Categories.Appearance,
                new DescriptionAttribute(DashboardResources.SparklineMarkerColorPropertyDescription),
                new DefaultValueAttribute("Black"),
                new EditorAttribute(typeof (ColorTypeEditor), typeof (System.Drawing.Design.UITypeEditor)),
                new TypeConverterAttribute(typeof (ColorExpressionInfoConverter))
                ));

            //Line style
            DesignerCustomProperties.Add(CompositePropertyDescriptor.Create(ChartLineStylePropertyName,
                new LineStyleProperties(ReportItem, "sparkline:ChartStyle", "Black, 1pt"),
                Categories.Appearance,
                new DescriptionAttribute(DashboardResources.SparklineChartLineStylePropertyDescription)
                ));
            //Fill style
            DesignerCustomProperties.Add(CompositePropertyDescriptor.Create(ChartFillStylePropertyName,
                new FillStyleProperties(ReportItem, "sparkline:ChartStyle", "None, Black"),
                Categories.Appearance,
                new DescriptionAttribute(DashboardResources.SparklineChartFillStylePropertyDescription)
                ));
            //Max column width
            DesignerCustomProperties.Add(CustomProperty.Create(MaxColumnWidthPropertyName,
                "sparkline:MaximumColumnWidth",
                typeof (ExpressionInfo),
                Categories.Appearance,
                new DescriptionAttribute(DashboardResources.SparklineMaxColumnWidthPropertyDescription),
                new DefaultValueAttribute((string)ExpressionInfo.FromString(String.Empty)),
                new EditorAttribute(typeof (ExpressionInfoUITypeEditor), typeof (System.Drawing.Design.UITypeEditor)),
                new TypeConverterAttribute(typeof (PositiveNullableLengthExpressionInfoConverter))
                ));
            //Show range
            DesignerCustomProperties.Add(CustomProperty.Create(RangeVisibilityPropertyName,
                "sparkline:RangeVisibility",
                typeof (bool),
                Categories.Appearance,
                new DescriptionAttribute(DashboardResources.SparklineRangeVisibilityPropertyDescription),
                new DefaultValueAttribute("False")
                ));
            //Range properties
            DesignerCustomProperties.Add(CompositePropertyDescriptor.Create(RangePropertyName, new RangePropertyNames(ReportItem, "sparkline:Range", "None, Gray"),
                Categories.Appearance,
                new DescriptionAttribute(DashboardResources.SparklineRangePropertyDescription)
                ));
        }
        #endregion

        [Category("Data")]
        [SRDescription("SparklineSeriesValuePropertyDescription")]
        [ShadowProperty("SeriesValue", "Gets or sets the expression to use for series values.")]
        [TypeConverter(typeof(VariantExpressionInfoConverter))]
        internal ExpressionInfo SeriesValue
        {
            // Reads the "sparkline:Value" custom property of the first data row grouping. When
            // there is no grouping or no such property, it returns an empty expression rather than
            // null.
            get
            {
                if (ReportItem.CustomData.DataRowGroupings.Count > 0)
                {
                    var definition = ReportItem.CustomData.DataRowGroupings[0].CustomProperties["sparkline:Value"];
                    if (definition != null)
                    {
                        return definition.Value;
                    }
                }
                return ExpressionInfo.FromString(String.Empty);
            }
            // The property descriptor is found by name on the report item and used for both change
            // notifications. The value read before the change is passed as the old value. A null
            // or empty expression removes the custom property entirely, so the getter falls back
            // to its empty result. Any other value creates the property on first use and updates
            // it in place afterwards.
            set
            {
                var pdSeriesValue = TypeDescriptor.GetProperties(ReportItem).Find(SeriesValuePropertyName, false);

                if (ComponentChangeService != null)
                {
                    ComponentChangeService.OnComponentChanging(ReportItem, pdSeriesValue);
                }

                var oldValue = SeriesValue;

                // The first grouping is indexed directly; Initialize guarantees that it exists.
                var group = ReportItem.CustomData.DataRowGroupings[0];
                var cp = group.CustomProperties["sparkline:Value"];
                if (value == null || ReportItemDesignerBase.IsEmptyExpression(value))
                {
                    if (cp != null)
                        group.CustomProperties.Remove(cp);
                }
                else
                {
                    if (cp == null)
                    {
                        cp = new PageReportModel.CustomPropertyDefinition("sparkline:Value", value);
                        group.CustomProperties.Add(cp);
                    }
                    cp.Value = value;
                }

                if (ComponentChangeService != null)
                    ComponentChangeService.OnComponentChanged(ReportItem, pdSeriesValue, oldValue, value);
            }
        }

        #region ISparklineChart
        /// <summary>
        /// Lets the designer call its own explicit ISparklineChart members, such as
        /// Chart.SparklineType and Chart.Series.
        /// </summary>
        private Rendering.Components.Sparkline.ISparklineChart Chart => this;

        /// <summary>
        /// Only a constant expression can be evaluated at design time. EvaluateEnumExpression is
        /// given Line as the value to fall back on.
        /// </summary>
        Rendering.Components.Sparkline.SparklineType Rendering.Components.Sparkline.ISparklineChart.SparklineType
        {
            get
            {
                var value = (ExpressionInfo)DesignerCustomProperties[SparklineTypePropertyName].GetValue(Component);
                if (value.IsConstant)
                {
                    return (Rendering.Components.Sparkline.SparklineType) EvaluateEnumExpression(value, Rendering.Components.Sparkline.SparklineType.Line);
                }
                //for non-constant expressions we have to use Line type
                return Rendering.Components.Sparkline.SparklineType.Line;
            }
        }

        static partial class StubValues
        {
            /// <summary>
            /// One Random instance serves every generator. Each array below is filled once, on its
            /// first request, and the same instance is returned on every later call. Because the
            /// arrays are static, the preview stays the same between repaints and every sparkline
            /// designer shares the same data.
            /// </summary>
            static StubValues()
            {
                _rand = new System.Random();
            }

            /// <summary>
            /// NextDouble returns a value in [0, 1), so each entry falls in [minValue, minValue +
            /// 200).
            /// </summary>
            public static double[] GetValues()
            {
                if (_values == null)
                {
                    _values = new double[N];
                    for (int i = 0; i < _values.Length; i++)
                    {
                        _values[i] = _rand.NextDouble()*200 + minValue;
                    }
                }
                return _values;
            }

            /// <summary>
            /// Each entry is non-negative, in [0, maxValue). These values are used for the Columns
            /// and Area types.
            /// </summary>
            public static double[] GetPositiveValues()
            {
                if (_positiveValues == null)
                {
                    _positiveValues = new double[N];
                    for (int i = 0; i < _positiveValues.Length; i++)
                    {
                        _positiveValues[i] = _rand.NextDouble()*maxValue;
                    }
                }
                return _positiveValues;
            }

            /// <summary>
            /// Reuses the first 8 positive values, so stacked bars show the same numbers as the
            /// columns and area previews. This needs N to be at least 8, otherwise Array.Copy
            /// throws.
            /// </summary>
            public static double[] GetStackedBarValues()
            {
                if (_stackedBarValues == null)
                {
                    _stackedBarValues = new double[8];
                    System.Array.Copy(GetPositiveValues(), _stackedBarValues, 8);
                }
                return _stackedBarValues;
            }

            /// <summary>
            /// Each entry is -1, 0 or 1. A draw of 0.4 or less gives -1, a draw of 0.6 or more
            /// gives 1, and anything in between gives 0. That makes roughly 40% of the entries -1,
            /// 40% 1 and 20% 0; a draw of 0.5, for example, gives 0.
            /// </summary>
            public static double[] GetWiskersValues()
            {
                if (_whiskersValues == null)
                {
                    _whiskersValues = new double[N];
                    for (int i = 0; i < _whiskersValues.Length; i++)
                    {
                        var rnd = _rand.NextDouble();
                        if (rnd <= 0.4)
                            _whiskersValues[i] = -1;
                        else if (rnd >= 0.6)
                            _whiskersValues[i] = 1;
                        else _whiskersValues[i] = 0;
                    }
                }
                return _whiskersValues;
            }
        }

        /// <summary>
        /// Picks placeholder data by the current sparkline type and wraps it in a Series. Columns
        /// and Area get the non-negative values, StackedBar gets the first 8 of those, Whiskers
        /// gets the -1/0/1 values, and any other type gets the general set. Nothing from the bound
        /// dataset is read here.
        /// </summary>
        Rendering.Components.Sparkline.Series Rendering.Components.Sparkline.ISparklineChart.Series
        {
            get
            {
                double[] values;
                switch (Chart.SparklineType)
                {
                    case Rendering.Components.Sparkline.SparklineType.Columns:
                    case Rendering.Components.Sparkline.SparklineType.Area:
                        values = StubValues.GetPositiveValues();
                        break;
                    case Rendering.Components.Sparkline.SparklineType.StackedBar:
                        values = StubValues.GetStackedBarValues();
                        break;
                    case Rendering.Components.Sparkline.SparklineType.Whiskers:
                        values = StubValues.GetWiskersValues();
                        break;
                    default:
                        values = StubValues.GetValues();
                        break;
                }

                return Rendering.Components.Sparkline.Series.Create(values);
            }
        }

        /// <summary>
        /// Marker visibility is stored as a plain bool and returned without any expression
        /// evaluation.
        /// </summary>
        bool Rendering.Components.Sparkline.ISparklineChart.MarkerVisibility =>
            (bool)DesignerCustomProperties[MarkerVisibilityPropertyName].GetValue(Component);

        /// <summary>
        /// The expression is evaluated to a string and converted to a color, with black passed to
        /// ToColor as the fallback.
        /// </summary>
        System.Drawing.Color Rendering.Components.Sparkline.ISparklineChart.MarkerColor
        {
            get
            {
                var defaultColor = System.Drawing.Color.Black;
                var markerColorExpression = (ExpressionInfo)DesignerCustomProperties[MarkerColorPropertyName].GetValue(Component);
                return DesignerHelper.Evaluate<string>(Evaluator, markerColorExpression).ToColor(defaultColor);
            }
        }

        LineStyle Rendering.Components.Sparkline.ISparklineChart.LineStyle
        {
            get
            {
                // The composite's sub-properties are evaluated into a concrete style by the base
                // helper.
                var lineStyle = (LineStyleProperties) DesignerCustomProperties[ChartLineStylePropertyName].GetValue(Component);
                return EvaluateDesignLineStyle(lineStyle);
            }
        }

        FillStyle Rendering.Components.Sparkline.ISparklineChart.FillStyle
        {
            get
            {
                var fillStyle = (FillStyleProperties) DesignerCustomProperties[ChartFillStylePropertyName].GetValue(Component);
                return EvaluateDesignFillStyle(fillStyle);
            }
        }

        /// <summary>
        /// Starts at 0pt and is replaced only when the expression is non-null, constant and
        /// evaluates to a valid length. A constant "5pt" gives 5pt, while a field expression or a
        /// string that is not a valid length leaves 0pt.
        /// </summary>
        PageReportModel.Length Rendering.Components.Sparkline.ISparklineChart.MaximumColumnWidth
        {
            get
            {
                PageReportModel.Length maxWidth = (PageReportModel.Length)"0pt";
                var maxWidthExpression = (ExpressionInfo)DesignerCustomProperties[MaxColumnWidthPropertyName].GetValue(Component);
                if (maxWidthExpression != null)
                {
                    if (maxWidthExpression.IsConstant)
                    {
                        PageReportModel.Length value = (PageReportModel.Length)EvaluateStringExpression(maxWidthExpression);
                        if (value.IsValid)
                        {
                            maxWidth = value;
                        }
                    }
                }
                return maxWidth;
            }
        }

        /// <summary>
        /// The bounds come from EvaluateDesignRange, which uses the placeholder series' statistics
        /// unless constant bounds are set.
        /// </summary>
        Rendering.Components.Sparkline.Range Rendering.Components.Sparkline.ISparklineChart.Range
        {
            get
            {
                var range = (RangePropertyNames)DesignerCustomProperties[RangePropertyName].GetValue(Component);
                return EvaluateDesignRange(range);
            }
        }

        bool Rendering.Components.Sparkline.ISparklineChart.RangeVisibility =>
            (bool)DesignerCustomProperties[RangeVisibilityPropertyName].GetValue(Component);
        #endregion

        /// <summary>
        /// Opens the wizard page named by SmartPanelTarget. The action list's Edit Group and
        /// Filters commands set that target just before showing the UI and reset it to HomePage
        /// afterwards, so any other opening lands on the home page.
        /// </summary>
        IWizardNavigator IWizardProvider.CreateWizard()
        {
            switch (SmartPanelTarget)
            {
                case SmartPanelPage.EditGroup:
                    return WizardNavigator.CreateGroupEditPageWizard(this);
                case SmartPanelPage.Filters:
                    return WizardNavigator.CreateFiltersPageWizard(this);
                default:
                    return WizardNavigator.CreateHomePageWizard(this);
            }
        }

        /// <summary>
        /// Renders a preview of the sparkline into imageRect through the document renderer, working
        /// in twips. The graphics state is saved first and restored in finally, so the scaling and
        /// translation done here never leak to the caller, even if rendering throws.
        /// </summary>
        protected override void DrawGlyph(System.Drawing.Graphics graphics, System.Drawing.Rectangle imageRect)
        {
            var state = graphics.Save();
            try
            {
                var bounds = (System.Drawing.RectangleF) imageRect;
                ScaleToTwipsGraphicsAndBound(graphics, ref bounds);

                // Converts the transform's current offset from device pixels to twips (1440 per
                // inch) by appending the difference. For example, an offset of 96 at 96 DPI should
                // become 1440, so moveX is 1440 - 96 = 1344, and appending it puts the offset at
                // 1440.
                var matrix = graphics.Transform;
                float moveX = matrix.OffsetX / graphics.DpiX * 1440 - matrix.OffsetX;
                float moveY = matrix.OffsetY / graphics.DpiY * 1440 - matrix.OffsetY;
                matrix.Translate(moveX, moveY, System.Drawing.Drawing2D.MatrixOrder.Append);
                graphics.Transform = matrix;
                // Canvas line breaking and font hinting are taken from the global configuration
                // manager.
                var config = GrapeCity.ActiveReports.Design.GlobalServices.Instance.EnsureConfigurationManager();
                var renderersFactory = new DocRenderersFactory(FontsFactory);
                var targetDevice = DesignPreferences.Instance;
                var canvasGraphics = graphics;
                var fontsFactory = FontsFactory;
                var renderContext =
                    new Drawing.GraphicsRenderContext(
                        targetDevice,
                        Drawing.Gdi.GraphicsCanvasFactory.Create(
                            canvasGraphics, fontsFactory,new Drawing.Gdi.GraphicsCanvasFactory.CanvasSettings()
                            {
                                LineBreaking = config.GetLineBreaking(),
                                FontHinting = config.IsTrueTypeFontHinting()
                                    ? FontHinting.Enabled
                                    : FontHinting.Disabled
                            }),
                        MetricsProvider,
                        renderersFactory,
                        null,
                        null,
                        true,
                        true,
                        true);
                // The renderer is looked up for the designer itself, which implements the
                // sparkline chart and report item interfaces. The layout area is built from this
                // designer and the scaled bounds.
                var renderer = renderersFactory.GetRenderer<Drawing.IGraphicsRenderer>(this);
                renderer.Render(renderContext, new PreviewRenderingLayoutArea(this, bounds));
            }
            finally
            {
                graphics.Restore(state);
            }
        }

        /// <summary>
        /// Forwards to the UI's lazily created control glyph, so _chartUI must already exist.
        /// </summary>
        public override Glyph ControlGlyph => _chartUI.ControlGlyph;

        #region Property helpers

        /// <summary>
        /// Each bound defaults to the placeholder series' Min or Max and is replaced only by a
        /// constant expression. For example, a constant LowerValue of 10 with no UpperValue gives a
        /// range from 10 up to the series maximum. Non-constant bounds are ignored at design time.
        /// The backdrop is evaluated like the chart fill.
        /// </summary>
        internal Rendering.Components.Sparkline.Range EvaluateDesignRange(RangePropertyNames range)
        {
            double minValue = Chart.Series.Statistics.Min;
            if (range.LowerValue != null && range.LowerValue.IsConstant)
            {
                minValue = EvaluateDoubleExpression(range.LowerValue);
            }

            double maxValue = Chart.Series.Statistics.Max;
            if (range.UpperValue != null && range.UpperValue.IsConstant)
            {
                maxValue = EvaluateDoubleExpression(range.UpperValue);
            }

            FillStyle fill = EvaluateDesignFillStyle(range.Backdrop);
            return new Rendering.Components.Sparkline.Range(minValue, maxValue, fill);
        }

        /// <summary>
        /// Used by the action list. For a non-constant type expression this reports Line.
        /// </summary>
        private Rendering.Components.Sparkline.SparklineType GetSparklineType()
        {
            return Chart.SparklineType;
        }

        #endregion

        #region Publics for UI

        /// <summary>
        /// Writes through the registered property descriptor. It does nothing when the lookup by
        /// name returns null.
        /// </summary>
        private void SetSparklineType(Rendering.Components.Sparkline.SparklineType type)
        {
            var cp = DesignerCustomProperties[SparklineTypePropertyName];
            if (cp == null)
                return;
            cp.SetValue(Component, type);
        }

        /// <summary>
        /// Supplies the series value label for the adorner: null when no series value is set,
        /// otherwise the expression text. isSelected reports whether the current selection is the
        /// series value part.
        /// </summary>
        private string GetSeriesValueLabel(out bool isSelected)
        {
            isSelected = false;
            var selection = _chartUI.SelectedItem as SparklineUI.SelectedObject;
            if (selection != null)
            {
                isSelected = selection.SelectedType == SparklineUI.SelectedObjectType.SeriesValue;
            }
            var value = SeriesValue;
            if (ReportItemDesignerBase.IsEmptyExpression(value))
                return null;
            return value.ToString();
        }

        /// <summary>
        /// Returns one label per group expression of the first grouping, leaving a null entry for
        /// each null expression. selectedIndex stays -1 unless a grouping label is selected, in
        /// which case it is that label's index.
        /// </summary>
        private string[] GetGroupingLabels(out int selectedIndex)
        {
            selectedIndex = -1;
            var selection = _chartUI.SelectedItem as SparklineUI.SelectedObject;
            if (selection != null)
            {
                if (selection.SelectedType == SparklineUI.SelectedObjectType.GroupingExpression)
                {
                    selectedIndex = selection.SelectedIndex;
                }
            }
            var grouping = ReportItem.CustomData.DataRowGroupings[0].Grouping;
            var expressions = grouping.GroupExpressions;
            string[] labels = new string[expressions.Count];
            for (int i = 0; i < labels.Length; i++)
            {
                var expression = expressions[i];
                if (expression != null)
                {
                    labels[i] = expression.ToString();
                }
            }
            return labels;
        }

        /// <summary>
        /// Binds the sparkline to the dropped field's dataset only when no dataset is set yet. An
        /// existing DataSetName is never overwritten, and an empty dataSetName leaves the current
        /// value as it is.
        /// </summary>
        private void SetSeriesValue(ExpressionInfo value, string dataSetName)
        {
            if (string.IsNullOrEmpty(DataSetName))
            {
                if (!string.IsNullOrEmpty(dataSetName))
                {
                    DataSetName = dataSetName;
                }
            }

            SeriesValue = value;
        }

        /// <summary>
        /// True when the first grouping holds at least one group expression. SeriesValueGlyph uses
        /// this to choose how a dropped field is resolved.
        /// </summary>
        private bool IsAnyGroupExpression()
        {
            return ReportItem.CustomData.DataRowGroupings[0].Grouping.GroupExpressions.Count > 0;
        }

        /// <summary>
        /// Binds the dataset the same way SetSeriesValue does. The grouping receives a generated
        /// name when it has none and holds at most one expression before the add, so adding the
        /// first expression also names the grouping. The change is announced with no member and no
        /// values.
        /// </summary>
        private void AddGroupingExpression(ExpressionInfo value, string dataSetName)
        {
            if (string.IsNullOrEmpty(DataSetName) && !string.IsNullOrEmpty(dataSetName))
            {
                DataSetName = dataSetName;
            }

            var grouping = ReportItem.CustomData.DataRowGroupings[0].Grouping;
            if (grouping.GroupExpressions.Count <= 1)
            {
                if (String.IsNullOrEmpty(grouping.Name))
                {
                    grouping.Name = MarginHelper.GetReportItemGroupingName(ReportItem);
                }
            }
            grouping.GroupExpressions.Add(value);

            if (ComponentChangeService != null)
            {
                ComponentChangeService.OnComponentChanged(ReportItem, null, null, null);
            }
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException for an index outside the current expressions. Once
        /// the last expression is removed the grouping's name is cleared, so the next
        /// AddGroupingExpression generates a fresh one.
        /// </summary>
        private void RemoveGroupingExpressionAt(int index)
        {
            var grouping = ReportItem.CustomData.DataRowGroupings[0].Grouping;
            if (index < 0 || index >= grouping.GroupExpressions.Count)
                throw new System.ArgumentOutOfRangeException("index");
            grouping.GroupExpressions.RemoveAt(index);
            if (grouping.GroupExpressions.Count <= 0 && !string.IsNullOrEmpty(grouping.Name))
            {
                grouping.Name = null;
            }
            if (ComponentChangeService != null)
            {
                ComponentChangeService.OnComponentChanged(ReportItem, null, null, null);
            }
        }
        #endregion

        #region IValidateable
        /// <summary>
        /// Collects errors into a list rather than throwing. A missing DataSetName is an error,
        /// reported only when the component is a ReportItem, whose name goes into the message. A
        /// set name is checked against the "DataSetNames" collection when the context supplies one,
        /// and is left unchecked otherwise. After that, the fill and line sub-expressions, marker
        /// color, maximum column width, range backdrop and bounds, and the series value are each
        /// checked by CheckIfExpressionIsBad, which adds to the same list.
        /// </summary>
        public PageReportModel.ValidationEntry[] Validate(PageReportModel.ValidationContext context)
        {
            var errors = new List<PageReportModel.ValidationEntry>();
            if (string.IsNullOrEmpty(DataSetName))
            {
                var reportItem = Component as PageReportModel.ReportItem;
                if (reportItem != null)
                {
                    string message = string.Format(DashboardResources.SparkLineMustSpecifyDataSet, reportItem.Name);
                    errors.Add(new PageReportModel.ValidationEntry(PageReportModel.Severity.Error, message, new InvalidOperationException(message), this));
                }
            }
            else if (context.ContextualInformation.Contains("DataSetNames"))
            {
                var dataSetNames = context.ContextualInformation["DataSetNames"] as System.Collections.Specialized.StringCollection;
                if (dataSetNames != null && !dataSetNames.Contains(DataSetName))
                {
                    string message = string.Format(DashboardResources.SparkLineInvalidDataSet, DataSetName);
                    errors.Add(new PageReportModel.ValidationEntry(PageReportModel.Severity.Error, message, new InvalidOperationException(message), this));
                }
            }

            //Fill Style expressions
            var fillStyle = (FillStyleProperties)DesignerCustomProperties[ChartFillStylePropertyName].GetValue(Component);
            fillStyle.FillColor.CheckIfExpressionIsBad(errors, context, "FillStyle.FillColor", ReportItem);
            fillStyle.GradientEndColor.CheckIfExpressionIsBad(errors, context, "FillStyle.GradientEndColor", ReportItem);
            fillStyle.GradientStyle.CheckIfExpressionIsBad(errors, context, "FillStyle.GradientStyle", ReportItem);

            //Line Style expressions
            var lineStyle = (LineStyleProperties)DesignerCustomProperties[ChartLineStylePropertyName].GetValue(Component);
            lineStyle.LineColor.CheckIfExpressionIsBad(errors, context, "LineStyle.LineColor", ReportItem);
            lineStyle.LineWidth.CheckIfExpressionIsBad(errors, context, "LineStyle.LineWidth", ReportItem);

            //Marker Color
            var color = (ExpressionInfo)DesignerCustomProperties[MarkerColorPropertyName].GetValue(Component);
            color.CheckIfExpressionIsBad(errors, context, MarkerColorPropertyName, ReportItem);
            //Max Column Width
            var maxWidth = (ExpressionInfo)DesignerCustomProperties[MaxColumnWidthPropertyName].GetValue(Component);
            maxWidth.CheckIfExpressionIsBad(errors, context, MaxColumnWidthPropertyName, ReportItem);
            //Range properties

            var range = (RangePropertyNames)DesignerCustomProperties[RangePropertyName].GetValue(Component);
            range.Backdrop.GradientStyle.CheckIfExpressionIsBad(errors, context, "Range.GradientStyle", ReportItem);
            range.Backdrop.FillColor.CheckIfExpressionIsBad(errors, context, "Range.FillColor", ReportItem);
            range.UpperValue.CheckIfExpressionIsBad(errors, context, RangePropertyNames.MaxValuePropertyName, ReportItem);
            range.LowerValue.CheckIfExpressionIsBad(errors, context, RangePropertyNames.MinValuePropertyName, ReportItem);

            SeriesValue.CheckIfExpressionIsBad(errors, context, SeriesValuePropertyName, ReportItem);

            return errors.ToArray();
        }
        #endregion

        #region IReportItem
        /// <summary>
        /// Explicit interface member that forwards to the base Name.
        /// </summary>
        string Extensibility.Rendering.Components.IReportItem.Name => base.Name;
        #endregion
    }
}
