/*
 * Provides the design-time behaviour of a sparkline report item. Its settings live as "sparkline:"
 * custom properties on the item's CustomData, and the series value sits on the first data row
 * grouping, which Initialize guarantees exists. The explicit ISparklineChart members evaluate only
 * constant expressions and supply cached random stub series, chosen by type, so that DrawGlyph can
 * render a preview without data. A nested SparklineUI shows two adorner strips, one above the item
 * and one below it, for the series value and the grouping expressions. These strips accept dropped
 * data fields and track a selection that the nested action list uses for delete, type, group and
 * filter commands. Validate reports a missing or unknown dataset and passes every
 * expression-valued setting to the shared bad-expression check.
 */
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.PropertyInspector;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources.Dashboard;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Gdi;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components.Dashboard;
using GrapeCity.ActiveReports.Rendering.Components.Sparkline;
using GrapeCity.ActiveReports.Rendering.Components.ToC;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Tools;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DrawingGraphics = System.Drawing.Graphics;
using DrawingRectangle = System.Drawing.Rectangle;

namespace GrapeCity.ActiveReports.Dashboard.Design
{
    /// <exclude/>
    [Guid("CB98665A-1FA1-41f6-B4BC-6805826C4292")]
    [ToolboxBitmap(typeof(Resources), "Resources.SparklineToolboxIcon.bmp")]
    [GrapeCity.ActiveReports.Design.Win.Internal.DesignerCategory("Sparkline")]
    internal sealed class SparklineChartDesigner : ReportItemDesignerBase, ISparklineChart, GrapeCity.ActiveReports.Extensibility.Rendering.Components.IReportItem, IWizardProvider, IValidateable
    {
        /// <summary>
        /// Chooses the page that CreateWizard builds. The action list sets it to EditGroup or
        /// Filters only while ShowUI runs and puts it back to HomePage in a finally block, so any
        /// other opening of the panel gets the home page. Its default value is HomePage, because
        /// that member is 0.
        /// </summary>
        private SmartPanelPage SmartPanelTarget;
        /// <summary>
        /// Created in Initialize and read by OnComponentChanged, ControlGlyph, the label helpers
        /// and the action list, so all of these assume Initialize has already run.
        /// </summary>
        private SparklineUI _chartUI;

        /// <summary>
        /// AddCustomProperties registers the designer custom properties under these names. The
        /// ISparklineChart getters, SetSparklineType and Validate look the descriptors up by the
        /// same strings. SeriesValuePropertyName is also used to find the report item's own
        /// property descriptor for change notifications.
        /// </summary>
        internal const string SparklineTypePropertyName = "SparklineType";
        internal const string MarkerVisibilityPropertyName = "MarkerVisibility";
        internal const string MarkerColorPropertyName = "MarkerColor";
        internal const string ChartLineStylePropertyName = "LineStyle";
        internal const string ChartFillStylePropertyName = "FillStyle";
        internal const string RangePropertyName = "Range";
        internal const string RangeVisibilityPropertyName = "RangeVisibility";
        internal const string SeriesValuePropertyName = "SeriesValue";
        internal const string MaxColumnWidthPropertyName = "MaximumColumnWidth";

        /// <summary>
        /// Runs once, before the type is first used. It registers a default size for newly placed
        /// sparklines when the culture service exists, and it injects the embedded resources of the
        /// Resources type.
        /// </summary>
        static SparklineChartDesigner()
        {
            DesignerCultureService cultureService = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;
            if (cultureService != null)
            {
                // For example, in a metric culture a new sparkline starts at 5cm by 0.75cm; in any
                // other culture it starts at 2in by 0.25in.
                cultureService.AddPreferableComponentSize(typeof(SparklineChartDesigner), 
                    cultureService.IsMetric ?
                        new DesignSize("5cm", "0.75cm") :
                        new DesignSize("2in", "0.25in"));
            }

            EmbeddedResourceManager.InjectTo(typeof(Resources));
        }

        #region IComponentDesigner

        /// <exclude/>
        public override void Initialize(IComponent component)
        {
            // The base initialization runs first so that ReportItem is available to the CustomData
            // checks below.
            base.Initialize(component);

            // CustomData is created when it is absent because Parameters, Filters, DataSetName,
            // SeriesValue and the grouping helpers all dereference it without a null check.
            if (ReportItem.CustomData == null)
            {
                ReportItem.CustomData = new CustomData();
            }
            // Parameters is built over the CustomData dataset parameter collection and the
            // component, and it is exposed to the property grid through the shadow property below.
            this.Parameters = new ParameterItemList(ReportItem.CustomData.DataSetParameters, component);
            // At least one grouping must exist. The SeriesValue setter, GetGroupingLabels,
            // IsAnyGroupExpression, AddGroupingExpression and RemoveGroupingExpressionAt all index
            // DataRowGroupings[0] directly, so an empty collection would throw there.
            if (ReportItem.CustomData.DataRowGroupings.Count == 0)
            {
                ReportItem.CustomData.DataRowGroupings.Add(new DataGrouping());
            }

            SupportsComposition = true;

            // Registering the action list activates its UICommand-attributed handlers for this
            // component: cut, paste, delete, group, filters and the five sparkline types.
            ActionLists.Add(new SparklineChartActionList(this));

            // The UI is built last, after CustomData and the first grouping are guaranteed,
            // because its glyphs read both when they paint.
            _chartUI = new SparklineUI(this);
        }

        protected internal override bool IsAllowedInsideReportPart { get; } = true;

        /// <exclude/>
        public override CompositionCapabilities CanAccept(object data)
        {
            // A drop payload is accepted when it resolves to a data field. Non-resolvers and
            // resolvers that are not data fields fall back to the base decision.
            var resolver = data as IDataFieldValueResolver;
            if (resolver != null)
            {
                if (resolver.IsDataField())
                {
                    return new CompositionCapabilities(true);
                }
            }
            return base.CanAccept(data);
        }

        /// <summary>After the component's value is changed.</summary>
        /// <param name="sender">The component for which the value was changed.</param>
        /// <param name="e">Additional information.</param>
        /// <remarks>Refreshes the control's adorners.</remarks>
        protected override void OnComponentChanged(object sender, ComponentChangedEventArgs e)
        {
            // The chart is repainted after a change only while the data adorners are shown, so the
            // series and grouping labels match the new state. When the adorners are hidden, no
            // extra invalidation happens.
            base.OnComponentChanged(sender, e);
            if (_chartUI.AreAdornersVisible)
            {
                _chartUI.InvalidateChart();
            }
        }

        #endregion

        /// <summary>Determines if the report item can be promoted to a report part.</summary>
        /// <returns>True if the control can be a report part.</returns>
        protected internal override bool CanBeReportPart()
        {
            // An item qualifies only when its parent is the report body itself and the report
            // designer allows libraries.
            return Parent is BodyDesigner && ReportDesigner.CanBeLibrary();
        }

        /// <summary>This method is not supported.</summary>
        /// <param name="type">The type of report item to be added to the control.</param>
        /// <param name="at">Not Supported.</param>
        /// <param name="size">Not Supported.</param>
        /// <returns>Not Supported.</returns>
        public override ReportItem Add(Type type, DesignPoint at, DesignSize size)
        {
            // Null is returned for every type, so no child items can be added inside a sparkline
            // through this designer.
            return null;
        }

        /// <exclude/>
        protected override void AddCustomProperties()
        {
            // Each descriptor maps a designer property name to a "sparkline:" custom property key
            // on the report item. The type is an expression restricted to SparklineType values and
            // defaults to Line.
            DesignerCustomProperties.Add(PropertyDescriptorEx.Create(
                SparklineTypePropertyName, "sparkline:Type", typeof(ExpressionInfo),
                Categories.Data,
                new DescriptionAttribute(Resources.SparklineTypePropertyDescription),
                new DefaultValueAttribute("Line"),
                new ExpressionBaseTypeAttribute(typeof(SparklineType)),
                new TypeConverterAttribute(typeof(EnumExpressionInfoConverter))));

            // Marker visibility is a plain bool, not an expression, so the ISparklineChart getter
            // can cast it directly.
            DesignerCustomProperties.Add(PropertyDescriptorEx.Create(
                MarkerVisibilityPropertyName, "sparkline:Marker.Visibility", typeof(bool),
                Categories.Appearance,
                new DescriptionAttribute(Resources.SparklineMarkerVisibilityPropertyDescription),
                new DefaultValueAttribute("True")));

            // The marker color is an expression edited with the color editor. Its default is
            // Black, the same fallback that ISparklineChart.MarkerColor uses.
            DesignerCustomProperties.Add(PropertyDescriptorEx.Create(
                MarkerColorPropertyName, "sparkline:Marker.Color", typeof(ExpressionInfo),
                Categories.Appearance,
                new DescriptionAttribute(Resources.SparklineMarkerColorPropertyDescription),
                new DefaultValueAttribute("Black"),
                new EditorAttribute(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor.ColorTypeEditor), typeof(UITypeEditor)),
                new TypeConverterAttribute(typeof(ColorExpressionInfoConverter))));

            // The line and fill styles are composite descriptors that share the
            // "sparkline:ChartStyle" key, each with its own default text. Validate checks their
            // sub-expressions separately.
            DesignerCustomProperties.Add(CompositePropertyDescriptor.Create(
                ChartLineStylePropertyName, new LineProperties(ReportItem, "sparkline:ChartStyle", "Black, 1pt"),
                Categories.Appearance,
                new DescriptionAttribute(Resources.SparklineChartLineStylePropertyDescription)));

            DesignerCustomProperties.Add(CompositePropertyDescriptor.Create(
                ChartFillStylePropertyName, new GradientProperties(ReportItem, "sparkline:ChartStyle", "None, Black"),
                Categories.Appearance,
                new DescriptionAttribute(Resources.SparklineChartFillStylePropertyDescription)));

            // The maximum column width defaults to an empty expression, which the
            // MaximumColumnWidth getter turns into 0pt. The converter limits the value to positive
            // lengths or none.
            DesignerCustomProperties.Add(PropertyDescriptorEx.Create(
                MaxColumnWidthPropertyName, "sparkline:MaximumColumnWidth", typeof(ExpressionInfo),
                Categories.Appearance,
                new DescriptionAttribute(Resources.SparklineMaxColumnWidthPropertyDescription),
                new DefaultValueAttribute(ExpressionInfo.FromString("")),
                new EditorAttribute(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor)),
                new TypeConverterAttribute(typeof(PositiveNullableLengthExpressionInfoConverter))));

            // The range is hidden by default, so a range is drawn only after RangeVisibility is
            // turned on.
            DesignerCustomProperties.Add(PropertyDescriptorEx.Create(
                RangeVisibilityPropertyName, "sparkline:RangeVisibility", typeof(bool),
                Categories.Appearance,
                new DescriptionAttribute(Resources.SparklineRangeVisibilityPropertyDescription),
                new DefaultValueAttribute("False")));

            // The range combines lower and upper value expressions with a backdrop fill.
            // EvaluateDesignRange and Validate read these parts back from this composite value.
            DesignerCustomProperties.Add(CompositePropertyDescriptor.Create(
                RangePropertyName, new RangeProperties(ReportItem, "sparkline:Range", "None, Gray"),
                Categories.Appearance,
                new DescriptionAttribute(Resources.SparklineRangePropertyDescription)));
        }

        #region SparklineChart properties

        /// <sortOrder>3</sortOrder>
        [Category("Data"),
        ShadowProperty("DataSetParameters", "The collection of parameters to pass to the dataset."),
        Editor(typeof(ParameterCollectionEditor), typeof(UITypeEditor)),
        LocalizedDescription("SparklineDataSetParametersPropertyDescription"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        internal ParameterItemList Parameters { get; private set; }

        /// <sortOrder>2</sortOrder>
        [Category("Data"),
        ShadowProperty("Filters", "A collection of filters to apply to the data region."),
        Editor(typeof(EditFiltersTypeEditor<CustomReportItem>), typeof(UITypeEditor)),
        LocalizedDescription("SparklineFiltersPropertyDescription")]
        internal List<Filter> Filters
        {
            // ToList returns a new list on every read, so adding to or removing from the returned
            // list does not change CustomData; the filters editor is the place to edit them.
            get
            {
                return ReportItem.CustomData.Filters.ToList();
            }
        }

        /// <sortOrder>1</sortOrder>
        [Category("Data"),
        ShadowProperty("DataSetName", "The dataset to use for this data region."),
        TypeConverter(typeof(DataSetNameConverter)),
        LocalizedDescription("SparklineDataSetPropertyDescription")]
        internal string DataSetName
        {
            get
            {
                // DataSetName reads and writes CustomData directly and raises no change
                // notification itself. SetSeriesValue and AddGroupingExpression set it just before
                // a step that does notify.
                return ReportItem.CustomData.DataSetName;
            }
            set
            {
                ReportItem.CustomData.DataSetName = value;
            }
        }

        /// <sortOrder>1</sortOrder>
        [Category("Data"),
        ShadowProperty("SeriesValue", "Gets or sets the expression to use for series values."),
        TypeConverter(typeof(VariantExpressionInfoConverter)),
        Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor)),
        LocalizedDescription("SparklineSeriesValuePropertyDescription")]
        internal ExpressionInfo SeriesValue
        {
            get
            {
                // The getter reads "sparkline:Value" from the first grouping. When there is no
                // grouping or no such property, it returns an empty expression instead of null, so
                // callers can call IsEmptyExpression or ToString safely.
                if (ReportItem.CustomData.DataRowGroupings.Count > 0)
                {
                    var value = ReportItem.CustomData.DataRowGroupings[0].CustomProperties["sparkline:Value"];
                    if (value != null)
                        return value.Value;
                }
                return ExpressionInfo.FromString("");
            }
            set
            {
                // The report item property found under SeriesValuePropertyName describes this
                // change to the component change service, and the whole edit is bracketed by
                // OnComponentChanging and OnComponentChanged.
                PropertyDescriptor itemPropertyDescriptor = TypeDescriptor.GetProperties(ReportItem).Find(SeriesValuePropertyName, false);
                if (ComponentChangeService != null)
                {
                    ComponentChangeService.OnComponentChanging(ReportItem, itemPropertyDescriptor);
                }
                // The old value is captured before the mutation so that the changed event carries
                // both the previous and the new expression.
                ExpressionInfo oldValue = SeriesValue;
                var group = ReportItem.CustomData.DataRowGroupings[0];
                var currentValue = group.CustomProperties["sparkline:Value"];
                // A null or empty value removes the custom property entirely rather than storing
                // an empty one, so the getter then reports an empty expression. A non-empty value
                // creates the property on first use and overwrites it afterwards.
                if (value == null || IsEmptyExpression(value))
                {
                    if (currentValue != null)
                        ReportItem.CustomData.DataRowGroupings[0].CustomProperties.Remove(currentValue);
                }
                else
                {
                    if (currentValue == null)
                    {
                        currentValue = new CustomPropertyDefinition("sparkline:Value", value);
                        group.CustomProperties.Add(currentValue);
                    }
                    currentValue.Value = value;
                }

                if (ComponentChangeService != null)
                {
                    ComponentChangeService.OnComponentChanged(ReportItem, itemPropertyDescriptor, oldValue, value);
                }
            }
        }

        #endregion

        #region ISparklineChart

        /// <summary>
        /// This self-reference through the interface lets the class call its own explicitly
        /// implemented members, such as Chart.SparklineType and Chart.Series.
        /// </summary>
        private ISparklineChart Chart => this;

        SparklineType ISparklineChart.SparklineType
        {
            get
            {
                // Only a constant expression is evaluated. An expression that is not constant
                // appears as Line in the designer, and so do the type commands that compare
                // against GetSparklineType.
                var type = (ExpressionInfo)DesignerCustomProperties[SparklineTypePropertyName].GetValue(Component);
                if (type.IsConstant)
                    return (SparklineType)EvaluateEnumExpression(type, SparklineType.Line);
                return SparklineType.Line;
            }
        }

        Series ISparklineChart.Series
        {
            get
            {
                // The stub data depends on the type. Columns and Area get ten values in 0 to 100,
                // StackedBar gets eight such values, and Whiskers gets ten values of -1, 0 or 1.
                // Line and any other type get ten values in -100 to 100. The arrays are cached, so
                // the preview keeps its shape across repaints.
                double[] values;
                switch (Chart.SparklineType)
                {
                    case SparklineType.Columns:
                    case SparklineType.Area:
                        values = StubValues.GetPositiveValues();
                        break;
                    case SparklineType.StackedBar:
                        values = StubValues.GetStackedBarValues();
                        break;
                    case SparklineType.Whiskers:
                        values = StubValues.GetWiskersValues();
                        break;
                    default:
                        values = StubValues.GetValues();
                        break;
                }
                return Series.Create(values);
            }
        }

        bool ISparklineChart.MarkerVisibility
        {
            get
            {
                // The descriptor holds a bool (see AddCustomProperties), so a direct cast is used.
                return (bool)DesignerCustomProperties[MarkerVisibilityPropertyName].GetValue(Component);
            }
        }

        Color ISparklineChart.MarkerColor
        {
            get
            {
                var defaultValue = Color.Black;
                var markerColor = (ExpressionInfo)DesignerCustomProperties[MarkerColorPropertyName].GetValue(Component);
                // The color expression is evaluated to a string through the designer Evaluator and
                // then converted, with Black passed as the default color.
                var value = DesignerHelpers.Evaluate<string>(Evaluator, markerColor);
                return value.ToColor(defaultValue);
            }
        }

        LineStyle ISparklineChart.LineStyle
        {
            get
            {
                var chartLineStyle = (LineProperties)DesignerCustomProperties[ChartLineStylePropertyName].GetValue(Component);
                // The composite line settings are turned into a LineStyle by the base helper; the
                // same pattern applies to FillStyle below.
                return EvaluateDesignLineStyle(chartLineStyle);
            }
        }

        FillStyle ISparklineChart.FillStyle
        {
            get
            {
                var chartFillStyle = (GradientProperties)DesignerCustomProperties[ChartFillStylePropertyName].GetValue(Component);
                return EvaluateDesignFillStyle(chartFillStyle);
            }
        }

        Length ISparklineChart.MaximumColumnWidth
        {
            get
            {
                // The width starts at 0pt and is replaced only by a constant expression that
                // yields a valid Length. A null expression, a non-constant expression or an
                // invalid length leaves it at 0pt.
                Length maximumLength = new Length(0, LengthUnitType.Point);

                //check if the column width expression is not empty
                var maxColumnWidth = (ExpressionInfo)DesignerCustomProperties[MaxColumnWidthPropertyName].GetValue(Component);
                if (maxColumnWidth != null)
                {                   
                   if (maxColumnWidth.IsConstant)
                    {
                        // For example, a constant "6pt" that parses as valid gives 6pt, while a
                        // field expression never reaches this line and stays at 0pt.
                        Length length = (Length)EvaluateStringExpression(maxColumnWidth);
                        if (length.IsValid)
                            maximumLength = length;
                    }
                }
                return maximumLength;
            }
        }

        Range ISparklineChart.Range
        {
            get
            {
                var designRange = (RangeProperties)DesignerCustomProperties[RangePropertyName].GetValue(Component);
                // The range is derived from the stub series plus the constant parts of the design
                // range; see EvaluateDesignRange.
                return EvaluateDesignRange(designRange);
            }
        }

        bool ISparklineChart.RangeVisibility
        {
            get
            {
                return (bool)DesignerCustomProperties[RangeVisibilityPropertyName].GetValue(Component);
            }
        }

        #endregion

        /// <summary>
        /// The explicit IReportItem.Name returns the designer's Name, so the renderer can identify
        /// this item.
        /// </summary>
        string GrapeCity.ActiveReports.Extensibility.Rendering.Components.IReportItem.Name => Name;

        IWizardNavigator IWizardProvider.CreateWizard()
        {
            // EditGroup and Filters open their own wizards, while HomePage and any other value
            // open the home page wizard.
            switch (SmartPanelTarget)
            {
                case SmartPanelPage.EditGroup:
                    return SmartPanelWizardFactory.CreateGroupEditPageWizard(this);
                case SmartPanelPage.Filters:
                    return SmartPanelWizardFactory.CreateFiltersPageWizard(this);
                default:
                    return SmartPanelWizardFactory.CreateHomePageWizard(this);
            }
        }

        protected override void DrawGlyph(DrawingGraphics graphics, DrawingRectangle bounds)
        {
            // The graphics state is saved here and restored in finally, so the twips scaling and
            // translation applied below never leak into later painting by the caller.
            GraphicsState state = graphics.Save();
            try
            {
                RectangleF twipsBounds = bounds;
                // Both the graphics and the bounds are scaled to twips, and twipsBounds becomes
                // the rectangle handed to the renderer.
                ScaleToTwipsGraphicsAndBound(graphics, ref twipsBounds);
                Matrix transform = graphics.Transform;
                // The pixel offset of the transform is converted to twips at 1440 per inch. For
                // example, an OffsetX of 96 at 96 DPI becomes 1440.
                float offsetX = transform.OffsetX / graphics.DpiX * 1440f;
                float offsetY = transform.OffsetY / graphics.DpiY * 1440f;
                // The appended translation adds the difference between the two offsets, so the
                // matrix offset ends up equal to the twips value; in the example above, 1344 is
                // added to 96 to give 1440.
                transform.Translate(offsetX - transform.OffsetX, offsetY - transform.OffsetY, MatrixOrder.Append);
                // Graphics.Transform returns a copy of the matrix, so the adjusted matrix must be
                // assigned back before it takes effect.
                graphics.Transform = transform;

                // The global configuration supplies the line-breaking and TrueType font-hinting
                // choices used by the canvas below.
                IConfigurationManager configurationManager = GlobalServicesExtensions.EnsureConfigurationManager(GlobalServices.Instance, null);
                var renderersFactory = new DocRenderersFactory(FontsFactory);
                var canvasSettings = new GraphicsCanvasFactory.CanvasSettings
                {
                    LineBreaking = SettingsExtensions.GetLineBreaking(configurationManager),
                    FontHinting = SettingsExtensions.IsTrueTypeFontHinting(configurationManager) ? FontHinting.TrueType : FontHinting.Auto
                };
                var renderContext = new GraphicsRenderContext(NoTargetDevice.Instance,
                    GraphicsCanvasFactory.Create(graphics, FontsFactory, canvasSettings),
                    MetricsProvider, renderersFactory, null, null, true, true, true);
                // The renderer is looked up for this designer, which is itself the ISparklineChart
                // and IReportItem being drawn. It renders the item into the twips bounds, using
                // the stub series and evaluated styles.
                renderersFactory.GetRenderer<IGraphicsRenderer>(this).Render(renderContext, new RenderItemWrapper(this, twipsBounds));
            }
            finally
            {
                graphics.Restore(state);
            }
        }

        /// <summary>
        /// The glyph comes from the UI, which creates it once and registers it with the default
        /// adorner.
        /// </summary>
        public override Glyph ControlGlyph
        {
            get
            {
                return _chartUI.ControlGlyph;
            }
        }

        #region SparklineChart methods
        internal Range EvaluateDesignRange(RangeProperties designRange)
        {
            // By default the range spans the minimum and maximum of the stub series. A constant
            // lower or upper expression overrides its side, and a non-constant one keeps the
            // series bound.
            double lowerValue = Chart.Series.Statistics.Min;
            if (designRange.LowerValue != null && designRange.LowerValue.IsConstant)
                lowerValue = EvaluateDoubleExpression(designRange.LowerValue);

            double upperValue = Chart.Series.Statistics.Max;
            if (designRange.UpperValue != null && designRange.UpperValue.IsConstant)
                upperValue = EvaluateDoubleExpression(designRange.UpperValue);

            // For example, a constant lower value "0" with a non-constant upper value gives
            // Range(0, series max, backdrop fill).
            return new Range(lowerValue, upperValue, EvaluateDesignFillStyle(designRange.Backdrop));
        }

        /// <summary>
        /// The stub values are static, so every sparkline designer in the process shares the same
        /// arrays. Each array is generated once, on first request, from a single Random.
        /// </summary>
        static class StubValues
        {
            static readonly System.Random _rand = new System.Random();
            const int N = 10;
            /// <summary>
            /// N sets the length of most stub arrays. GetValues spans a width of 200 starting at
            /// minValue, and GetPositiveValues scales by maxValue.
            /// </summary>
            const double maxValue = 100, minValue = -100;
            static double[] _values, _positiveValues, _stackedBarValues, _whiskersValues;

            public static double[] GetValues()
            {
                if (_values == null)
                {
                    _values = new double[N];
                    for (int i = 0; i < _values.Length; i++)
                    {
                        // NextDouble returns a value in [0, 1), so each value falls in [-100,
                        // 100). For example, 0.25 gives 0.25 * 200 - 100 = -50.
                        _values[i] = _rand.NextDouble() * 200 + minValue;
                    }
                }
                return _values;
            }

            public static double[] GetPositiveValues()
            {
                if (_positiveValues == null)
                {
                    _positiveValues = new double[N];
                    for (int i = 0; i < _positiveValues.Length; i++)
                    {
                        // Each positive value falls in [0, 100), for example 0.5 gives 50.
                        _positiveValues[i] = _rand.NextDouble() * maxValue;
                    }
                }
                return _positiveValues;
            }

            public static double[] GetStackedBarValues()
            {
                if (_stackedBarValues == null)
                {
                    // The stacked bar data is the first eight positive values, so its preview
                    // matches the start of the Columns and Area previews. GetPositiveValues
                    // creates those values first if they do not exist yet.
                    _stackedBarValues = new double[8];
                    Array.Copy(GetPositiveValues(), _stackedBarValues, _stackedBarValues.Length);
                }
                return _stackedBarValues;
            }

            public static double[] GetWiskersValues()
            {
                if (_whiskersValues == null)
                {
                    _whiskersValues = new double[N];
                    for (int i = 0; i < _whiskersValues.Length; i++)
                    {
                        var rnd = _rand.NextDouble();
                        // Draws of 0.4 or below give -1, draws of 0.6 or above give 1, and draws
                        // in between give 0, so a draw of 0.5 gives 0.
                        if (rnd <= 0.4)
                            _whiskersValues[i] = -1.0;
                        else if (rnd >= 0.6)
                            _whiskersValues[i] = 1.0;
                        else _whiskersValues[i] = 0;
                    }
                }
                return _whiskersValues;
            }
        }

        SparklineType GetSparklineType()
        {
            // This goes through the interface getter, so a non-constant type expression reads as
            // Line here as well.
            return Chart.SparklineType;
        }

        void SetSparklineType(SparklineType value)
        {
            // The method returns silently when the descriptor is not registered. Otherwise it sets
            // the value through the descriptor on the component.
            var descriptor = DesignerCustomProperties[SparklineTypePropertyName];
            if (descriptor == null)
            {
                return;
            }
            descriptor.SetValue(Component, value);
        }

        string GetSeriesValueLabel(out bool selected)
        {
            // Selected becomes true only when the current UI selection is the series value item.
            selected = false;
            var item = _chartUI.SelectedItem as SparklineUI.SelectedObject;
            if (item != null)
                selected = item.SelectedType == SparklineUI.SelectedObjectType.SeriesValue;

            ExpressionInfo exp = SeriesValue;
            // An empty expression returns null, so SeriesValueGlyph draws no button and the
            // caption fills the strip.
            if (IsEmptyExpression(exp))
                return null;
            return exp.ToString();
        }

        string[] GetGroupingLabels(out int selectedIndex)
        {
            // The index stays -1 unless a grouping expression item is selected, in which case the
            // index of that item is returned.
            selectedIndex = -1;
            var item = _chartUI.SelectedItem as SparklineUI.SelectedObject;
            if (item != null)
                if (item.SelectedType == SparklineUI.SelectedObjectType.GroupingExpression)
                    selectedIndex = item.SelectedIndex;

            var gExps = ReportItem.CustomData.DataRowGroupings[0].Grouping.GroupExpressions;
            string[] labels = new string[gExps.Count];
            // The method produces one label per group expression, and a null expression leaves a
            // null entry at its index.
            for (int i = 0; i < labels.Length; i++)
            {
                var exp = gExps[i];
                if (exp != null)
                    labels[i] = exp.ToString();
            }

            return labels;
        }

        void SetSeriesValue(ExpressionInfo exp, string dataSetName)
        {
            // The dataset of a dropped field is adopted only when none is set yet, so an existing
            // dataset is never overwritten by a drop.
            if (string.IsNullOrEmpty(DataSetName))
            {
                if (!string.IsNullOrEmpty(dataSetName))
                    DataSetName = dataSetName;
            }
            // This assignment goes through the property setter, so the removal or creation of the
            // custom property raises the change events.
            SeriesValue = exp;
        }

        bool IsAnyGroupExpression()
        {
            // The result is passed by SeriesValueGlyph to the resolver when it builds the value
            // expression for a drop.
            return ReportItem.CustomData.DataRowGroupings[0].Grouping.GroupExpressions.Count > 0;
        }

        void AddGroupingExpression(ExpressionInfo exp, string dataSetName)
        {
            // As with SetSeriesValue, the dropped field's dataset is taken only when the item has
            // none yet.
            if (string.IsNullOrEmpty(DataSetName) && !string.IsNullOrEmpty(dataSetName))
                DataSetName = dataSetName;

            var grouping = this.ReportItem.CustomData.DataRowGroupings[0].Grouping;
            // The grouping is named only while it has at most one expression and no name yet. For
            // example, on the first drop it has 0 expressions and a null name, so a name is
            // generated before the expression is added.
            if (grouping.GroupExpressions.Count <= 1)
            {
                if (grouping.Name == null || grouping.Name.Length <= 0)
                {
                    grouping.Name = ReportItemHelpers.GetReportItemGroupingName(this.ReportItem);
                }
            }
            grouping.GroupExpressions.Add(exp);

            if (this.ComponentChangeService != null)
            {
                // The change is reported for the whole component with no member or values, so
                // listeners refresh generally rather than for one property.
                this.ComponentChangeService.OnComponentChanged(this.ReportItem, null, null, null);
            }
        }

        void RemoveGroupingExpressionAt(int index)
        {
            var group = ReportItem.CustomData.DataRowGroupings[0].Grouping;
            // A negative index, or one at or past the expression count, throws before anything is
            // changed.
            if (index < 0 || index >= group.GroupExpressions.Count)
                throw new ArgumentOutOfRangeException("index");

            group.GroupExpressions.RemoveAt(index);

            // After the last expression is removed, the grouping name is cleared, so a later first
            // drop generates a new one.
            if (group.GroupExpressions.Count <= 0 && !string.IsNullOrEmpty(group.Name))
            {
                group.Name = null;
            }

            if (this.ComponentChangeService != null)
            {
                this.ComponentChangeService.OnComponentChanged(this.ReportItem, null, null, null);
            }
        }

        public ValidationEntry[] Validate(ValidationContext context)
        {
            // Entries collect every finding; an empty array means nothing was reported.
            var entries = new List<ValidationEntry>();
            // A missing dataset is an error that names the report item. The dataset list check
            // below runs only when a dataset is set.
            if (string.IsNullOrEmpty(DataSetName))
            {
                var reportItem = Component as ReportItem;
                if (reportItem != null)
                {
                    string message = string.Format(Resources.SparkLineMustSpecifyDataSet, reportItem.Name);
                    entries.Add(new ValidationEntry(Severity.Error, message, new InvalidOperationException(message), this));
                }
            }
            else if (context.ContextualInformation.Contains("DataSetNames"))
            {
                var dataSetNames = context.ContextualInformation["DataSetNames"] as StringCollection;
                if (dataSetNames != null && !dataSetNames.Contains(DataSetName))
                {
                    string message = string.Format(Resources.SparkLineInvalidDataSet, DataSetName);
                    entries.Add(new ValidationEntry(Severity.Error, message, new InvalidOperationException(message), this));
                }
            }

            // Each expression-valued setting is passed to the shared check, which adds its own
            // entries to the list, labelled with the names given here.
            var fillStyle = (GradientProperties)DesignerCustomProperties[ChartFillStylePropertyName].GetValue(Component);
            DesignerConstants.CheckIfExpressionIsBad(fillStyle.FillColor, entries, context, "FillStyle.FillColor", ReportItem);
            DesignerConstants.CheckIfExpressionIsBad(fillStyle.GradientEndColor, entries, context, "FillStyle.GradientEndColor", ReportItem);
            DesignerConstants.CheckIfExpressionIsBad(fillStyle.GradientStyle, entries, context, "FillStyle.GradientStyle", ReportItem);

            var lineStyle = (LineProperties)DesignerCustomProperties[ChartLineStylePropertyName].GetValue(Component);
            DesignerConstants.CheckIfExpressionIsBad(lineStyle.LineColor, entries, context, "LineStyle.LineColor", ReportItem);
            DesignerConstants.CheckIfExpressionIsBad(lineStyle.LineWidth, entries, context, "LineStyle.LineWidth", ReportItem);

            DesignerConstants.CheckIfExpressionIsBad((ExpressionInfo)DesignerCustomProperties[MarkerColorPropertyName].GetValue(Component), entries, context, MarkerColorPropertyName, ReportItem);
            DesignerConstants.CheckIfExpressionIsBad((ExpressionInfo)DesignerCustomProperties[MaxColumnWidthPropertyName].GetValue(Component), entries, context, MaxColumnWidthPropertyName, ReportItem);

            // The range check covers both the backdrop fill and the two bound expressions that
            // EvaluateDesignRange reads.
            var range = (RangeProperties)DesignerCustomProperties[RangePropertyName].GetValue(Component);
            DesignerConstants.CheckIfExpressionIsBad(range.Backdrop.GradientStyle, entries, context, "Range.GradientStyle", ReportItem);
            DesignerConstants.CheckIfExpressionIsBad(range.Backdrop.FillColor, entries, context, "Range.FillColor", ReportItem);
            DesignerConstants.CheckIfExpressionIsBad(range.UpperValue, entries, context, RangeProperties.MaxValuePropertyName, ReportItem);
            DesignerConstants.CheckIfExpressionIsBad(range.LowerValue, entries, context, RangeProperties.MinValuePropertyName, ReportItem);

            // The series value is read through the property, so a missing value reaches the check
            // as an empty expression rather than null.
            DesignerConstants.CheckIfExpressionIsBad(SeriesValue, entries, context, SeriesValuePropertyName, ReportItem);
            return entries.ToArray();
        }

        /// <summary>
        /// HomePage is 0, so it is also the default value of the SmartPanelTarget field.
        /// </summary>
        private enum SmartPanelPage
        {
            HomePage = 0,
            EditGroup = 1,
            Filters = 2
        }

        #endregion

        #region SparklineChartActionList

        /// <exclude/>
        private sealed class SparklineChartActionList : DesignerActionList
        {
            /// <summary>
            /// The UICommand attributes below bind each handler to a pair of command set GUID and
            /// id made from these constants.
            /// </summary>
            private const string StandardCommandSetGuid = "5efc7975-14bc-11cf-9b2b-00aa00573819";
            private const int CutCommandId = 16;
            private const int DeleteCommandId = 17;
            private const int PasteCommandId = 26;

            private const string DesignerCommandSetGuid = "25E51843-4FFF-4D70-817C-ADE01A6864A0";
            private const int EditGroupCommandId = 356;
            private const int LineTypeCommandId = 357;
            private const int AreaTypeCommandId = 358;
            private const int StackedBarTypeCommandId = 359;
            private const int ColumnsTypeCommandId = 360;
            private const int WhiskersTypeCommandId = 361;
            private const int EditFiltersCommandId = 61463;

            /// <summary>
            /// The action list keeps the designer to reach its UI state and its private helpers
            /// from the command handlers.
            /// </summary>
            private readonly SparklineChartDesigner _designer;
            public SparklineChartActionList(SparklineChartDesigner designer)
                : base(designer.Component)
            {
                _designer = designer;
            }

            public override DesignerActionItemCollection GetSortedActionItems()
            {
                var items = new DesignerActionItemCollection();
                // The designer's general action items come first, and then InferCommandItems adds
                // its command items to the same collection.
                foreach (var i in _designer.GetGeneralActionList(this))
                {
                    items.Add(i);
                }
                InferCommandItems(this, items);
                return items;
            }

            /// <summary>
            /// Cut and Paste are consumed without changing anything and report NoError. Their
            /// enabled state follows UpdateFormattingCommandStatus.
            /// </summary>
            [UICommand(StandardCommandSetGuid, CutCommandId, "UpdateFormattingCommandStatus")]
            [UICommand(StandardCommandSetGuid, PasteCommandId, "UpdateFormattingCommandStatus")]
            private CommandStatus OnCutOrPaste(ICollection rtIDs, out ICollection list)
            {
                list = null;
                return CommandStatus.NoError;
            }

            [UICommand(StandardCommandSetGuid, DeleteCommandId, "UpdateFormattingCommandStatus")]
            private CommandStatus OnDelete(ICollection objects, out ICollection list)
            {
                list = null;
                // While the adorners are hidden, Delete reports UnsupportedCommand and removes
                // nothing here.
                if (!_designer._chartUI.AreAdornersVisible)
                    return CommandStatus.UnsupportedCommand;

                var item = _designer._chartUI.SelectedItem as SparklineUI.SelectedObject;
                // The selected series value is removed by assigning null, which makes the setter
                // remove the custom property. Any other SelectedObject removes the grouping
                // expression at its index. When the whole component is selected, nothing is
                // removed but NoError is still returned.
                if (item != null)
                {
                    if (item.SelectedType == SparklineUI.SelectedObjectType.SeriesValue)
                    {
                        _designer.SeriesValue = null;
                    }
                    else
                    {
                        _designer.RemoveGroupingExpressionAt(item.SelectedIndex);
                    }
                }
                return CommandStatus.NoError;
            }

            private CommandState UpdateFormattingCommandStatus(int rtIDs)
            {
                // The command is available and supported only when the adorners are visible and a
                // series value or grouping item is selected, not the component itself.
                bool hasItemSelected = _designer._chartUI.SelectedItem is SparklineUI.SelectedObject;
                bool available = _designer._chartUI.AreAdornersVisible && hasItemSelected;
                bool supported = _designer._chartUI.AreAdornersVisible && hasItemSelected;
                return new CommandState(available, supported, false);
            }


            [UICommand(DesignerCommandSetGuid, EditGroupCommandId, null, "Edit Group...", true, false, "")]
            private CommandStatus OnEditRange(ICollection rtIDs, out ICollection list)
            {
                list = null;
                DesignerActionUIService suiService = null;
                // The smart panel service is read from the component's site, so nothing opens when
                // the component is unsited or the service is absent.
                if (Component != null && Component.Site != null)
                {
                    suiService = Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
                }
                if (suiService != null)
                {
                    try
                    {
                        // The target is set just before ShowUI so that a wizard created during
                        // that call starts on the group page. The finally block restores HomePage
                        // even if ShowUI throws.
                        _designer.SmartPanelTarget = SmartPanelPage.EditGroup;
                        suiService.ShowUI(Component);
                    }
                    finally
                    {
                        _designer.SmartPanelTarget = SmartPanelPage.HomePage;
                    }
                }
                return CommandStatus.NoError;
            }


            [UICommand(DesignerCommandSetGuid, EditFiltersCommandId, "UpdateGridItemsPropertiesStatus")]
            private CommandStatus OnEditFilters(ICollection rtIDs, out ICollection list)
            {
                list = null;
                DesignerActionUIService suiService = null;
                if (Component != null && Component.Site != null)
                {
                    suiService = Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
                }
                if (suiService != null)
                {
                    try
                    {
                        // This handler uses the same pattern as Edit Group, with the Filters page
                        // as the target.
                        _designer.SmartPanelTarget = SmartPanelPage.Filters;
                        suiService.ShowUI(Component);
                    }
                    finally
                    {
                        _designer.SmartPanelTarget = SmartPanelPage.HomePage;
                    }
                }
                return CommandStatus.NoError;
            }

            private CommandStatus OnCommandSparklineType(ICollection rtIDs, out ICollection list)
            {
                list = null;
                //do nothing here
                return CommandStatus.NoError;
            }

            [UICommand(DesignerCommandSetGuid, LineTypeCommandId, null, "Line", true, false, "UpdateLineType")]
            private CommandStatus OnCommandLineType(ICollection rtIDs, out ICollection list)
            {
                list = null;
                // The type is written only when it differs from the current one, which avoids a
                // redundant property set and change notification. The other type handlers follow
                // the same pattern.
                if (_designer.GetSparklineType() != SparklineType.Line)
                    _designer.SetSparklineType(SparklineType.Line);
                return CommandStatus.NoError;
            }

            [UICommand(DesignerCommandSetGuid, AreaTypeCommandId, null, "Area", true, false, "UpdateAreaType")]
            private CommandStatus OnCommandAreaType(ICollection rtIDs, out ICollection list)
            {
                list = null;
                if (_designer.GetSparklineType() != SparklineType.Area)
                    _designer.SetSparklineType(SparklineType.Area);
                return CommandStatus.NoError;
            }

            [UICommand(DesignerCommandSetGuid, StackedBarTypeCommandId, null, "Stacked Bar", true, false, "UpdateStackedBarType")]
            private CommandStatus OnCommandStackedBarType(ICollection rtIDs, out ICollection list)
            {
                list = null;
                if (_designer.GetSparklineType() != SparklineType.StackedBar)
                    _designer.SetSparklineType(SparklineType.StackedBar);
                return CommandStatus.NoError;
            }

            [UICommand(DesignerCommandSetGuid, ColumnsTypeCommandId, null, "Columns", true, false, "UpdateColumnsType")]
            private CommandStatus OnCommandColumnsType(ICollection rtIDs, out ICollection list)
            {
                list = null;

                if (_designer.GetSparklineType() != SparklineType.Columns)
                    _designer.SetSparklineType(SparklineType.Columns);
                return CommandStatus.NoError;
            }

            [UICommand(DesignerCommandSetGuid, WhiskersTypeCommandId, null, "Whiskers", true, false, "UpdateWhiskersType")]
            private CommandStatus OnCommandWhiskersType(ICollection rtIDs, out ICollection list)
            {
                list = null;
                if (_designer.GetSparklineType() != SparklineType.Whiskers)
                    _designer.SetSparklineType(SparklineType.Whiskers);
                return CommandStatus.NoError;
            }

            private CommandState UpdateLineType(int buttonID)
            {
                // Each Update handler builds its state from whether the current type equals its
                // own type.
                return new CommandState(_designer.GetSparklineType() == SparklineType.Line);
            }

            private CommandState UpdateAreaType(int buttonID)
            {
                return new CommandState(_designer.GetSparklineType() == SparklineType.Area);
            }

            private CommandState UpdateStackedBarType(int buttonID)
            {
                return new CommandState(_designer.GetSparklineType() == SparklineType.StackedBar);
            }

            private CommandState UpdateColumnsType(int buttonID)
            {
                return new CommandState(_designer.GetSparklineType() == SparklineType.Columns);
            }

            private CommandState UpdateWhiskersType(int buttonID)
            {
                return new CommandState(_designer.GetSparklineType() == SparklineType.Whiskers);
            }

        }
        #endregion SparklineChartActionList

        #region SparklineUI
        /// <summary>
        /// SparklineUI holds the selection, the shared behavior and the glyphs. The two adorner
        /// glyphs are added to Adorner when it is constructed, and the control glyph is created
        /// lazily.
        /// </summary>
        private sealed class SparklineUI : ReportItemBaseUI
        {
            /// <summary>
            /// One behavior instance is shared by the control glyph and both adorner glyphs.
            /// </summary>
            private readonly Behavior _behavior;
            private ChartControlGlyph _controlGlyph;
            public enum SelectedObjectType
            {
                SeriesValue = 0,
                GroupingExpression
            }

            /// <summary>
            /// A SelectedObject cannot be changed after creation. Its index is -1 for the series
            /// value and the expression index for a grouping.
            /// </summary>
            internal sealed class SelectedObject
            {
                public readonly SelectedObjectType SelectedType;
                public readonly int SelectedIndex;
                public SelectedObject(SelectedObjectType type, int index)
                {
                    SelectedType = type;
                    SelectedIndex = index;
                }
            }

            /// <summary>
            /// The selection holds null, the designer's component, or a SelectedObject.
            /// </summary>
            private object selectedItem;

            public SparklineUI(SparklineChartDesigner designer)
                : base(designer)
            {
                // The behavior must exist before the glyphs are created, because the AdornerGlyph
                // constructor passes chartUI.Behavior to its base.
                _behavior = new SparklineChartBehavior(this);
                Adorner.Glyphs.Add(new SeriesValueGlyph(this));
                Adorner.Glyphs.Add(new GroupingsGlyph(this));
            }

            private SparklineChartDesigner Designer
            {
                get
                {
                    return (SparklineChartDesigner)base.Designer;
                }
            }
            private Behavior Behavior
            {
                get
                {
                    return this._behavior;
                }
            }
            public override Glyph ControlGlyph
            {
                get
                {
                    // On first access the glyph is created and registered with the default adorner
                    // once; every later call returns the same instance.
                    if (this._controlGlyph == null)
                    {
                        this._controlGlyph = new ChartControlGlyph(this);
                        this.Designer.BehaviorService.AddToDefaultAdorner(this._controlGlyph);
                        return this._controlGlyph;
                    }
                    return this._controlGlyph;
                }
            }

            protected override void OnRemoveDataAdorner()
            {
                // Clearing the selection when the adorners are removed disables the Delete, Cut
                // and Paste states, which require a SelectedObject.
                SelectedItem = null;
            }

            public object SelectedItem
            {
                get
                {
                    return this.selectedItem;
                }
                private set
                {
                    // Values are compared by reference, so a new SelectedObject with the same type
                    // and index still counts as a change and repaints the chart.
                    if (selectedItem == value)
                        return;

                    this.selectedItem = value;
                    InvalidateChart();
                }
            }

            private sealed class SparklineChartBehavior : GrapeCity.ActiveReports.Design.Win.Internal.NonSurfaceDropBehavior
            {
                private SparklineUI chartUI;
                public SparklineChartBehavior(SparklineUI chartUI)
                {
                    if (chartUI == null)
                        throw new System.ArgumentNullException("chartUI");
                    this.chartUI = chartUI;
                }

                /// <summary>
                /// The move and resize cursors mark the spots where a press starts a move or
                /// resize.
                /// </summary>
                private static bool IsMoveable(System.Windows.Forms.Cursor cursor)
                {
                    return cursor == Cursors.SizeAll || cursor == Cursors.SizeNS || cursor == Cursors.SizeWE || cursor == Cursors.SizeNESW || cursor == Cursors.SizeNWSE;
                }
                public override bool CanMoveGlyph(Glyph glyph)
                {
                    // Only the control glyph can move, and only while the data adorner is not
                    // among the behavior service adorners, so the body cannot be dragged while the
                    // adorners are shown.
                    if (base.CanMoveGlyph(glyph))
                    {
                        if (object.ReferenceEquals(glyph, this.chartUI.ControlGlyph))
                        {
                            return !chartUI.Designer.BehaviorService.Adorners.Contains(chartUI.Adorner);
                        }
                    }
                    return false;
                }
                public override bool OnMouseDown(Glyph p, MouseButtons button, Point p2)
                {
                    // Glyphs of other designers get only the base handling.
                    if (p.ComponentDesigner is SparklineChartDesigner == false)
                    {
                        return base.OnMouseDown(p, button, p2);
                    }
                    var selector = p as IObjectSelector;
                    // The object under the point is selected before any focus or adorner change.
                    if (selector != null)
                        selector.SelectObjectAtPoint(p2);
                    // A press on an unfocused item only focuses it. On a focused item, a press on
                    // a move or resize cursor hides the adorners, and any other press shows them.
                    // For example, a first click focuses the item and a second click inside it
                    // shows the strips.
                    if (!p.ComponentDesigner.Focused)
                    {
                        p.ComponentDesigner.Focus();
                    }
                    else if (IsMoveable(p.GetHitTest(p2)))
                    {
                        if (this.chartUI.AreAdornersVisible)
                        {
                            this.chartUI.RemoveDataAdorner();
                        }
                    }
                    else if (!this.chartUI.AreAdornersVisible)
                    {
                        this.chartUI.AddDataAdorner();
                    }
                    return base.OnMouseDown(p, button, p2);
                }

                public override void OnDragOver(Glyph glyph, DragEventArgs e)
                {
                    if (e == null)
                        return;

                    // A drag over the body, a drag while no move is tracked, or a drag without
                    // data is refused.
                    if (!base.TrackingInfo.TrackMove || glyph is ChartControlGlyph || e.Data == null)
                    {
                        e.Effect = DragDropEffects.None;
                        return;
                    }
                    var info = new DefaultControlBehavior.DragDropInfo(this, glyph, e, false);
                    // Only report data items are accepted; the drag info is stored for use by
                    // OnDragDrop.
                    if (info.DataObjectNavigator == null
                        || info.DataObjectNavigator.ObjectCategory != DataObjectNavigator.Category.ReportData)
                    {
                        e.Effect = DragDropEffects.None;
                        return;
                    }
                    DragDrop = info;
                    e.Effect = DragDrop.Effects;
                }

                public override void OnDragDrop(Glyph glyph, DragEventArgs e)
                {
                    var oldDragDrop = DragDrop;
                    // The custom drop runs only during a tracked drag that allows copy or move.
                    // Drops on the body, or with no glyph or no data, go straight to the base.
                    if (oldDragDrop.Dragging && TrackingInfo.TrackMove && e != null && (e.AllowedEffect & (DragDropEffects.Copy | DragDropEffects.Move)) != 0)
                    {
                        if (glyph == null || glyph is ChartControlGlyph || e.Data == null)
                        {
                            base.OnDragDrop(glyph, e);
                            return;
                        }
                        // The drag info is rebuilt at the drop point and applied. Tracking and
                        // drag info are then reset before the base handler runs.
                        DragDrop = new DefaultControlBehavior.DragDropInfo(this, glyph, e, false);
                        DropChartData();
                        TrackingInfo = new DefaultControlBehavior.MouseTrackingInfo();
                        DragDrop = default(DefaultControlBehavior.DragDropInfo);
                    }
                    base.OnDragDrop(glyph, e);
                }

                private void DropChartData()
                {
                    if (DragDrop.DataObjectNavigator == null
                        || DragDrop.DataObjectNavigator.ObjectCategory != DataObjectNavigator.Category.ReportData)
                        return;

                    // A dataset object is accepted only when its resolver reports a data field.
                    if (DragDrop.DataObjectNavigator.GetObject() is IDataSet)
                    {
                        if (!DragDrop.DataFieldValueResolver.IsDataField())
                            return;
                    }
              
                    // Every adorner glyph whose bounds contain the drop location receives the
                    // field; the two strips are stacked one above the other.
                    foreach (AdornerGlyph glyph in chartUI.Adorner.Glyphs)
                    {
                        var bounds = glyph.Bounds;
                        if (bounds.Contains(DragDrop.Location))
                        {
                            glyph.AddDataField(DragDrop.DataObjectNavigator);
                        }
                    }
                }
            }


            private sealed class ChartControlGlyph : ControlBodyGlyph, IObjectSelector
            {
                private readonly SparklineUI _chartUI;
                public ChartControlGlyph(SparklineUI chartUI)
                    : base(chartUI.Designer.BehaviorService, chartUI.Designer, null)
                {
                    this._chartUI = chartUI;
                }
                public override Behavior Behavior
                {
                    get
                    {
                        // There is no behavior when the glyph has no UI.
                        if (this._chartUI == null)
                        {
                            return null;
                        }
                        return this._chartUI.Behavior;
                    }
                }

                public override Guid UIContext
                {
                    get
                    {
                        return new Guid("ea2237e6-fad2-4c38-9786-96f743cf34ab");
                    }
                }

                public override void Paint(PaintEventArgs pe)
                {
                    // The item body is painted unless this paint is for selection only. The base
                    // painting is skipped while the adorners are visible.
                    if (!PaintSelectionOnly(pe))
                    {
                        _chartUI.Designer.OnItemPaint(pe);
                    }
                    if (!_chartUI.AreAdornersVisible)
                        base.Paint(pe);
                }

                public void SelectObjectAtPoint(Point p)
                {
                    // Selecting the body selects the whole component, which clears any adorner
                    // item selection.
                    _chartUI.SelectedItem = _chartUI.Designer.Component;
                }
            }

            private abstract class AdornerGlyph : Glyph, IObjectSelector
            {
                private readonly SparklineUI _chartUI;

                protected AdornerGlyph(SparklineUI chartUI)
                    : base(chartUI.Behavior)
                {
                    this._chartUI = chartUI;
                }

                protected SparklineUI ChartUI
                {
                    get
                    {
                        return _chartUI;
                    }
                }

                public override Guid UIContext => new Guid("ea2237e6-fad2-4c38-9786-96f743cf34ab");

                public override System.Windows.Forms.Control ComponentDesigner => _chartUI.Designer;

                public override System.ComponentModel.IComponent Component => _chartUI.Designer.Component;

                public override Cursor GetHitTest(Point p)
                {
                    // Outside its bounds the glyph has no cursor; inside, it uses the shared
                    // behavior's cursor.
                    if (!Bounds.Contains(p))
                        return null;
                    return Behavior.Cursor;
                }

                public abstract void AddDataField(IDataFieldValueResolver dataFieldValueResolver);
                public abstract void SelectObjectAtPoint(Point p);
            }

            private sealed class SeriesValueGlyph : AdornerGlyph
            {
                /// <summary>
                /// The button rectangle from the last paint is used by SelectObjectAtPoint. It is
                /// empty before the first paint and whenever there is no label.
                /// </summary>
                private Rectangle itemRect;
                public SeriesValueGlyph(SparklineUI chartUI)
                    : base(chartUI)
                {
                }
                public override void Paint(PaintEventArgs pe)
                {
                    // The strip has a border, a background inset by 2 px, an optional value button
                    // at the left and a caption to its right.
                    Rectangle r = Bounds;
                    pe.Graphics.DrawRectangle(ChartUI.AdornerBorderPen, r);

                    r.Inflate(-2, -2);
                    pe.Graphics.FillRectangle(ChartUI.AdornerBackgroundBrush, r);

                    itemRect = Rectangle.Empty;
                    var label = ChartUI.Designer.GetSeriesValueLabel(out bool selected);
                    Rectangle textRect = r;
                    if (!string.IsNullOrEmpty(label))
                    {
                        // For example, with an inset left of 10, a width of 200 and a label width
                        // of 60, the button spans x 12 to 72 and the caption starts at 73 with
                        // width 137.
                        int[] labelWidths = ChartUI.GetItemWidths(r.Width, new[] { label });
                        int x = r.Left + 2;
                        int y = r.Top + 2;
                        int width = labelWidths[0];
                        int height = r.Height - 4;
                        Rectangle itemR = itemRect = new Rectangle(x, y, width, height);
                        ControlPaint.DrawButton(pe.Graphics, itemR, ButtonState.Flat);
                        if (selected)
                            pe.Graphics.DrawRectangle(ChartUI.SelectedAdornerPen, itemR);
                        itemR.Inflate(-ReportItemDesignerBase.ReportItemBaseUI.ItemTextPadding.Width, -ReportItemDesignerBase.ReportItemBaseUI.ItemTextPadding.Height);
                        pe.Graphics.DrawString(label, ChartUI.AdornerFont, ChartUI.AdornerItemTextBrush, itemR, ChartUI.HorizontalTextFormat);

                        x += labelWidths[0] + 1;
                        textRect.X = x;
                        textRect.Width = r.Width - (textRect.Left - r.Left);
                    }
                    // The caption is trimmed by 2 px on the right and by 2 px at the top and
                    // bottom, which gives 135 in the example above.
                    textRect.Width -= 2;
                    textRect.Y += 2;
                    textRect.Height -= 4;

                    pe.Graphics.DrawString(Resources.SeriesValueGlyphValue, ChartUI.AdornerFont, ChartUI.AdornerTextBrush, textRect, ChartUI.TextFormat);
                }

                public override void AddDataField(IDataFieldValueResolver dataFieldValueResolver)
                {
                    string dataSetName;
                    // Whether any grouping exists is passed for both resolver flags when building
                    // the value expression.
                    var hasGroupExpression = ChartUI.Designer.IsAnyGroupExpression();
                    var exp = dataFieldValueResolver.ResolveDataFieldValue(ChartUI.Designer.ReportItem, hasGroupExpression, hasGroupExpression, out dataSetName);
                    // Only a non-null expression is applied; a null one leaves the series value
                    // unchanged.
                    if (exp != null)
                    {
                        ChartUI.Designer.SetSeriesValue(exp, dataSetName);
                    }
                }

                public override void SelectObjectAtPoint(Point p)
                {
                    // A hit on the value button selects the series value, and any other point
                    // selects the whole component.
                    if (itemRect.Contains(p))
                    {
                        ChartUI.SelectedItem = new SelectedObject(SelectedObjectType.SeriesValue, -1);
                        return;
                    }
                    ChartUI.SelectedItem = ChartUI.Designer.Component;
                }

                public override Rectangle Bounds
                {
                    get
                    {
                        // The strip spans the width of the client rectangle, is DataAdornerHeight
                        // tall and sits directly above it.
                        if (ChartUI.Designer == null)
                            return Rectangle.Empty;

                        var cRect = DesignerConstants.GetClientRectangle(this.ChartUI.Designer);
                        var rect = new Rectangle(cRect.Left, cRect.Top, cRect.Width, ChartUI.DataAdornerHeight);
                        rect.Y -= rect.Height;

                        return rect;
                    }
                }
            }

            private sealed class GroupingsGlyph : AdornerGlyph
            {
                /// <summary>
                /// The label widths are cached from the last paint, so hit tests use the layout the
                /// user saw.
                /// </summary>
                private int[] labelWidths;
                public GroupingsGlyph(SparklineUI chartUI)
                    : base(chartUI)
                {
                    labelWidths = new int[0];
                }

                public override void Paint(PaintEventArgs pe)
                {
                    Rectangle r = Bounds;
                    pe.Graphics.DrawRectangle(ChartUI.AdornerBorderPen, r);

                    r.Inflate(-2, -2);
                    pe.Graphics.FillRectangle(ChartUI.AdornerBackgroundBrush, r);

                    int selectedIndex;
                    var labels = ChartUI.Designer.GetGroupingLabels(out selectedIndex);
                    Rectangle textRect = r;
                    labelWidths = new int[0];
                    if (labels != null && labels.Length > 0)
                    {
                        // The buttons are laid out left to right with a 1 px gap, and the caption
                        // follows the last button.
                        labelWidths = ChartUI.GetItemWidths(r.Width, labels);
                        int x = r.Left + 2;
                        int y = r.Top + 2;
                        int height = r.Height - 4;
                        for (int i = 0; i < labelWidths.Length; i++)
                        {
                            Rectangle itemR = new Rectangle(x, y, labelWidths[i], height);
                            ControlPaint.DrawButton(pe.Graphics, itemR, ButtonState.Flat);
                            if (selectedIndex == i)
                                pe.Graphics.DrawRectangle(ChartUI.SelectedAdornerPen, itemR);
                            itemR.Inflate(-ReportItemDesignerBase.ReportItemBaseUI.ItemTextPadding.Width, -ReportItemDesignerBase.ReportItemBaseUI.ItemTextPadding.Height);
                            pe.Graphics.DrawString(labels[i], ChartUI.AdornerFont, ChartUI.AdornerItemTextBrush, itemR, ChartUI.HorizontalTextFormat);

                            x += labelWidths[i] + 1;
                        }
                        textRect.X = x;
                        textRect.Width = r.Width - (textRect.Left - r.Left);
                    }
                    // Unlike the series strip, this caption is trimmed by 2 px at the bottom and
                    // by 2 px on each side.
                    textRect.Height -= 2;
                    textRect.X += 2;
                    textRect.Width -= 4;
                    pe.Graphics.DrawString(Resources.GroupingGlyphValue, ChartUI.AdornerFont, ChartUI.AdornerTextBrush, textRect, ChartUI.TextFormat);
                }

                public override void AddDataField(IDataFieldValueResolver dataFieldValueResolver)
                {
                    string dataSetName;
                    // Both resolver flags are false, and the expression is passed on without a
                    // null check.
                    var exp = dataFieldValueResolver.ResolveDataFieldValue(ChartUI.Designer.ReportItem, false, false, out dataSetName);
                    ChartUI.Designer.AddGroupingExpression(exp, dataSetName);
                }

                public override void SelectObjectAtPoint(Point p)
                {
                    // The same layout as Paint is recomputed from the cached widths. For example,
                    // with widths 50 and 40 and an inset left of 10, x=70 hits index 1.
                    Rectangle r = Bounds;
                    r.Inflate(-2, -2);
                    int selectedIndex = -1;
                    int x = r.Left + 2;
                    int y = r.Top + 2;
                    int height = r.Height - 4;
                    for (int i = 0; i < labelWidths.Length; i++)
                    {
                        Rectangle itemR = new Rectangle(x, y, labelWidths[i], height);
                        if (itemR.Contains(p))
                        {
                            selectedIndex = i;
                            break;
                        }
                        x += labelWidths[i] + 1;
                    }
                    // A miss on every button selects the whole component instead.
                    if (selectedIndex >= 0)
                    {
                        ChartUI.SelectedItem = new SelectedObject(SelectedObjectType.GroupingExpression, selectedIndex);
                        return;
                    }
                    ChartUI.SelectedItem = ChartUI.Designer.Component;
                }

                public override Rectangle Bounds
                {
                    get
                    {
                        // The strip spans the width of the client rectangle, is DataAdornerHeight
                        // tall and sits directly below it.
                        if (ChartUI.Designer == null)
                            return Rectangle.Empty;

                        var cRect = DesignerConstants.GetClientRectangle(this.ChartUI.Designer);
                        var rect = new Rectangle(cRect.Left, cRect.Top, cRect.Width, ChartUI.DataAdornerHeight);
                        rect.Y += cRect.Height;

                        return rect;
                    }
                }
            }
        }
        #endregion
    }
}
