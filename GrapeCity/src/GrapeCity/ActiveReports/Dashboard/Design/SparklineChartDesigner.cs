/*
 * Supplies the report designer's editing surface for a sparkline report item. It registers the
 * item's sparkline custom properties, keeps its series value and grouping expressions in the
 * item's custom data, and draws a preview from randomly generated sample values. Initialize must
 * run first: it guarantees the custom data and a first data-row grouping that later accessors
 * index, and it creates the UI object that owns glyphs and selection. That UI shows two strips,
 * one above and one below the item. Dropping a data field on a strip sets the series value or
 * appends a grouping expression, and clicking a label selects it for Delete. Action-list commands
 * switch the sparkline type or open the smart panel on a chosen wizard page, and Validate reports
 * dataset and expression errors.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.VisualStudio;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources.Dashboard;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.Rendering.Components.Dashboard;
using GrapeCity.ActiveReports.Rendering.Components.Sparkline;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Gdi;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Tools;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Design.Win.Internal;
using ComponentChangedEventArgs = System.ComponentModel.Design.ComponentChangedEventArgs;
using ValidationContext = GrapeCity.ActiveReports.PageReportModel.ValidationContext;
using Series = GrapeCity.ActiveReports.Rendering.Components.Sparkline.Series;
using Range = GrapeCity.ActiveReports.Rendering.Components.Sparkline.Range;
using LineStyle = GrapeCity.ActiveReports.Rendering.Components.Dashboard.LineStyle;
using FillStyle = GrapeCity.ActiveReports.Rendering.Components.Dashboard.FillStyle;

namespace GrapeCity.ActiveReports.Dashboard.Design
{
    using ColorTypeEditor = GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor.ColorTypeEditor;
    using Matrix = System.Drawing.Drawing2D.Matrix;
    using Resources = GrapeCity.ActiveReports.Design.Resources.Dashboard.Resources;
    /// <summary>
    /// Sparkline chart designer.
    /// </summary>
    [Guid("CB98665A-1FA1-41f6-B4BC-6805826C4292")]
    [ToolboxBitmap(typeof(Resources), "Resources.SparklineToolboxIcon.bmp")]
    [ControlName("Sparkline")]
    internal sealed class SparklineChartDesigner : ReportItemDesignerBase, ISparklineChart, IReportItem, IRenderComponent, IServiceProvider, IDocumentMapItem, IWizardProvider, IValidateable
    {
        /// <summary>
        /// Picks which wizard page CreateWizard builds; the edit-group and filters commands set it
        /// only while the smart panel is being shown.
        /// </summary>
        enum SmartPanelPage
        {
            HomePage,
            EditGroup,
            Filters
        }
        /// <summary>
        /// Stays HomePage except while OnEditRange or OnEditFilters is inside ShowUI; their finally
        /// blocks restore it, so a wizard opened any other way starts at the home page.
        /// </summary>
        private SmartPanelPage SmartPanelTarget;

        /// <summary>
        /// Runs once for the type. It registers the default size that new sparklines get, chosen by
        /// the culture's unit system, and then injects the dashboard resources. When no culture
        /// service is available, no preferred size is registered.
        /// </summary>
        static SparklineChartDesigner()
        {
            DesignerCultureService? cs = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;
            if (cs != null)
            {
                // Metric cultures get 5cm by 0.75cm; all others get 2in by 0.25in.
                cs.AddPreferableComponentSize(
                    typeof(SparklineChartDesigner),
                    cs.IsMetric ?
                        new DesignSize("5cm", "0.75cm") :
                        new DesignSize("2in", "0.25in")
                );
            }

            EmbeddedResourceManager.InjectTo(typeof(Resources));
        }

        public override void Initialize(IComponent component)
        {
            base.Initialize(component);

            // Items created without custom data get an empty container, so Parameters and the
            // property accessors below never see null custom data.
            if (ReportItem.CustomData == null)
            {
                ReportItem.CustomData = new PageReportModel.CustomData();
            }
            // Parameters wraps the dataset parameter collection of the custom data, so edits made
            // through it land in the model.
            Parameters = new ParameterItemList(ReportItem.CustomData.DataSetParameters, component);
            // The SeriesValue setter and each grouping helper index DataRowGroupings[0] without a
            // count check, so one grouping must exist from here on.
            if (ReportItem.CustomData.DataRowGroupings.Count == 0)
            {
                ReportItem.CustomData.DataRowGroupings.Add(new DataGrouping());
            }
            SupportsComposition = true;

            // Registers the smart-panel action list; its commands read _chartUI, which is assigned
            // on the next step.
            ActionLists.Add(new SparklineChartActionList(this));

            // Creating the UI also creates the strip glyphs; ControlGlyph, the label getters and
            // the action list all reach it through _chartUI, so they depend on Initialize having
            // run.
            _chartUI = new SparklineUI(this);
        }

        /// <summary>
        /// Lets a dragged data field be composed onto the item; any other value is left to the base
        /// rule.
        /// </summary>
        public override CompositionCapabilities CanAccept(object value)
        {
            IDataFieldValueResolver? resolver = value as IDataFieldValueResolver;
            if (resolver != null && resolver.IsDataField())
            {
                return new CompositionCapabilities(true);
            }
            return base.CanAccept(value);
        }

        /// <summary>
        /// After the base handling, repaints the chart only while the data strips are shown, so
        /// their labels reflect the changed model.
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
        /// A sparkline can become a report part only when it sits directly in the report body and
        /// the report can act as a library.
        /// </summary>
        protected internal override bool CanBeReportPart()
        {
            return Parent is BodyDesigner && ReportDesigner.CanBeLibrary();
        }

        /// <summary>
        /// Returns null for every type, so no child item is ever created inside a sparkline.
        /// </summary>
        public override ReportItem? Add(Type reportItemType, DesignPoint designPoint, DesignSize designSize)
        {
            return null;
        }

        protected internal override bool IsAllowedInsideReportPart
        {
            get { return true; }
        }

        /// <summary>
        /// Registers the designer-only properties shown in the property grid. Each one maps a name
        /// constant to a sparkline custom property key of the report item and gives it a default.
        /// The ISparklineChart members and Validate read the values back through the same name
        /// constants, so a name changed here must change there too.
        /// </summary>
        protected override void AddCustomProperties()
        {
            // The type is an expression whose values are SparklineType names, with Line as the
            // default.
            DesignerCustomProperties.Add(CustomPropertyDescriptor.Create(SparklineTypePropertyName,
                                                                  "sparkline:Type",
                                                                  typeof(ExpressionInfo),
                                                                  new Attribute[]
                {
                    Categories.Data,
                    new DescriptionAttribute(Resources.SparklineTypePropertyDescription),
                    new DefaultValueAttribute("Line"),
                    new ExpressionBaseTypeAttribute(typeof(SparklineType)),
                    new TypeConverterAttribute(typeof(EnumExpressionInfoConverter))
                }));
            DesignerCustomProperties.Add(CustomPropertyDescriptor.Create(MarkerVisibilityPropertyName,
                                                                  "sparkline:Marker.Visibility",
                                                                  typeof(bool),
                                                                  new Attribute[]
                {
                    Categories.Appearance,
                    new DescriptionAttribute(Resources.SparklineMarkerVisibilityPropertyDescription),
                    new DefaultValueAttribute("True")
                }));
            // Marker colour is an expression edited with the colour editor; it defaults to Black,
            // which MarkerColor also uses as its fallback.
            DesignerCustomProperties.Add(CustomPropertyDescriptor.Create(MarkerColorPropertyName,
                                                                  "sparkline:Marker.Color",
                                                                  typeof(ExpressionInfo),
                                                                  new Attribute[]
                {
                    Categories.Appearance,
                    new DescriptionAttribute(Resources.SparklineMarkerColorPropertyDescription),
                    new DefaultValueAttribute("Black"),
                    new EditorAttribute(typeof(ColorTypeEditor), typeof(UITypeEditor)),
                    new TypeConverterAttribute(typeof(ColorExpressionInfoConverter))
                }));
            // Line style and fill style both build on the sparkline:ChartStyle key; the line
            // default is a black 1pt line.
            DesignerCustomProperties.Add(FieldPropertyDescriptor.Create(ChartLineStylePropertyName,
                    new LineProperties(ReportItem, "sparkline:ChartStyle", "Black, 1pt"),
                    new Attribute[]
                    {
                        Categories.Appearance,
                        new DescriptionAttribute(Resources.SparklineChartLineStylePropertyDescription)
                    }));
            // The fill defaults to no fill, with Black as its colour part.
            DesignerCustomProperties.Add(FieldPropertyDescriptor.Create(ChartFillStylePropertyName,
                    new GradientProperties(ReportItem, "sparkline:ChartStyle", "None, Black"),
                    new Attribute[]
                    {
                        Categories.Appearance,
                        new DescriptionAttribute(Resources.SparklineChartFillStylePropertyDescription)
                    }));

            // Maximum column width defaults to an empty expression, and the converter limits it to
            // a positive length or nothing. MaximumColumnWidth turns an empty or invalid value
            // into 0pt.
            DesignerCustomProperties.Add(CustomPropertyDescriptor.Create(MaxColumnWidthPropertyName,
                                                                  "sparkline:MaximumColumnWidth",
                                                                  typeof(ExpressionInfo),
                                                                  new Attribute[]
                {
                    Categories.Appearance,
                    new DescriptionAttribute(Resources.SparklineMaxColumnWidthPropertyDescription),
                    new DefaultValueAttribute((string)ExpressionInfo.FromString("")),
                    new EditorAttribute(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor)),
                    new TypeConverterAttribute(typeof(PositiveNullableLengthExpressionInfoConverter))
                }));
            // Range shading is hidden by default.
            DesignerCustomProperties.Add(CustomPropertyDescriptor.Create(RangeVisibilityPropertyName,
                                                                  "sparkline:RangeVisibility",
                                                                  typeof(bool),
                                                                  new Attribute[]
                {
                    Categories.Appearance,
                    new DescriptionAttribute(Resources.SparklineRangeVisibilityPropertyDescription),
                    new DefaultValueAttribute("False")
                }));
            // The range backdrop bundles lower and upper bound expressions with a fill;
            // EvaluateDesignRange turns it into the preview range.
            DesignerCustomProperties.Add(FieldPropertyDescriptor.Create(RangePropertyName,
                    new RangeBackdropProperties(ReportItem, "sparkline:Range", "None, Gray"),
                    new Attribute[]
                    {
                        Categories.Appearance,
                        new DescriptionAttribute(Resources.SparklineRangePropertyDescription)
                    }));
        }

        [Category("Data"), ShadowProperty("DataSetParameters", "The collection of parameters to pass to the dataset."), Editor(typeof(ParameterCollectionEditor2), typeof(UITypeEditor)), LocalizedDescription("SparklineDataSetParametersPropertyDescription")]
        internal ParameterItemList? Parameters { get; private set; }

        [Category("Data"), ShadowProperty("Filters", "A collection of filters to apply to the data region."), Editor(typeof(FilterTypeEditor<CustomReportItem>), typeof(UITypeEditor)), LocalizedDescription("SparklineFiltersPropertyDescription")]
        internal List<Filter> Filters
        {
            get
            {
                // Builds a new list from the model's filters on each read, so adding to or
                // removing from the returned list does not change the item.
                return ReportItem.CustomData!.Filters.ToList();
            }
        }

        /// <summary>
        /// Reads and writes the dataset name in the custom data directly and raises no change
        /// notification of its own. SetSeriesValue and AddGroupingExpression fill it from the first
        /// dropped field when it is still empty.
        /// </summary>
        [Category("Data"), ShadowProperty("DataSetName", "The dataset to use for this data region."), TypeConverter(typeof(DataSetNameConverter)), LocalizedDescription("SparklineDataSetPropertyDescription")]
        internal string DataSetName
        {
            get
            {
                return ReportItem.CustomData!.DataSetName;
            }
            set
            {
                ReportItem.CustomData!.DataSetName = value;
            }
        }

        [Category("Data"), ShadowProperty("SeriesValue", "Gets or sets the expression to use for series values."), TypeConverter(typeof(VariantExpressionInfoConverter)), Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor)), LocalizedDescription("SparklineSeriesValuePropertyDescription")]
        internal ExpressionInfo SeriesValue
        {
            get
            {
                // The value lives as the sparkline:Value custom property of the first data-row
                // grouping. When the grouping or the property is missing, an empty expression is
                // returned rather than null.
                if (ReportItem.CustomData!.DataRowGroupings.Count > 0)
                {
                    CustomPropertyDefinition? cpd = ReportItem.CustomData!.DataRowGroupings[0].CustomProperties["sparkline:Value"];
                    if (cpd != null)
                    {
                        return cpd.Value;
                    }
                }
                return ExpressionInfo.FromString(string.Empty);
            }
            set
            {
                // Wraps the edit in changing and changed notifications for the SeriesValue
                // property, so listeners such as undo and the property grid see it. The old value
                // is captured before the model is touched.
                var descriptor = TypeDescriptor.GetProperties(ReportItem).Find(SeriesValuePropertyName, false);
                if (ComponentChangeService != null)
                {
                    ComponentChangeService.OnComponentChanging(ReportItem, descriptor);
                }
                object oldValue = SeriesValue;
                DataGrouping dataGrouping = this.ReportItem.CustomData!.DataRowGroupings[0];
                CustomPropertyDefinition? def = dataGrouping.CustomProperties["sparkline:Value"];
                // A null or empty value removes the property entirely rather than storing an empty
                // expression; the Delete command relies on this to clear the series value.
                if (value == null || IsEmptyExpression(value))
                {
                    if (def != null)
                    {
                        ReportItem.CustomData!.DataRowGroupings[0].CustomProperties.Remove(def);
                    }
                }
                else
                {
                    // The first non-empty value creates the property; later values overwrite its
                    // Value.
                    if (def == null)
                    {
                        def = new CustomPropertyDefinition("sparkline:Value", value);
                        dataGrouping.CustomProperties.Add(def);
                    }
                    def.Value = value;
                }
                if (ComponentChangeService != null)
                {
                    ComponentChangeService.OnComponentChanged(ReportItem, descriptor, oldValue, value);
                }
            }
        }

        /// <summary>
        /// Casts to the interface so the explicitly implemented ISparklineChart members can be
        /// called from inside the class.
        /// </summary>
        private ISparklineChart Chart
        {
            get { return (ISparklineChart)this; }
        }

        SparklineType ISparklineChart.SparklineType
        {
            get
            {
                var expr = (ExpressionInfo)(this.DesignerCustomProperties[SparklineTypePropertyName].GetValue(Component));
                // Only a constant expression can be evaluated at design time; an expression that
                // refers to data falls back to Line, and Line is also the default passed to
                // EvaluateEnumExpression.
                if (expr.IsConstant)
                {
                    return (SparklineType)EvaluateEnumExpression(expr, SparklineType.Line);
                }
                return SparklineType.Line;
            }
        }

        Series ISparklineChart.Series
        {
            // Supplies preview data, not report data. The sample array is chosen by type:
            // non-negative values for Columns and Area, an 8-value subset for StackedBar, steps of
            // -1, 0 and 1 for Whiskers, and signed values otherwise. Each read wraps the cached
            // array in a new Series, so repeated reads see the same numbers.
            get
            {
                // temporary for testing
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
            get { return (bool)this.DesignerCustomProperties[MarkerVisibilityPropertyName].GetValue(Component); }
        }

        /// <summary>
        /// Names of the designer properties registered in AddCustomProperties; the interface
        /// members, Validate and the SeriesValue setter look properties up by these names.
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

        Color ISparklineChart.MarkerColor
        {
            get
            {
                // Evaluates the colour expression to a string and converts it to a Color, falling
                // back to Black.
                Color defaultColor = Color.Black;
                var expr = (ExpressionInfo)this.DesignerCustomProperties[MarkerColorPropertyName].GetValue(Component);
                return ColorExtension.ToColor(ReportDesignHelpers.Evaluate<string>(this.Evaluator, expr), defaultColor);
            }
        }

        LineStyle ISparklineChart.LineStyle
        {
            get
            {
                // Hands the stored line properties to the base evaluator, which turns them into
                // the LineStyle used by the preview.
                LineProperties lineStyle = (LineProperties)this.DesignerCustomProperties[ChartLineStylePropertyName].GetValue(Component);
                return EvaluateDesignLineStyle(lineStyle);
            }
        }

        FillStyle ISparklineChart.FillStyle
        {
            get
            {
                GradientProperties fillStyle = (GradientProperties)this.DesignerCustomProperties[ChartFillStylePropertyName].GetValue(Component);
                return EvaluateDesignFillStyle(fillStyle);
            }
        }

        Length ISparklineChart.MaximumColumnWidth
        {
            get
            {
                // Starts from 0pt and replaces it only with a constant expression that gives a
                // valid length. For example, a constant 4pt yields 4pt, while a field-based
                // expression or an invalid string keeps 0pt.
                Length defaultWidth = "0pt";
                ExpressionInfo expr = (ExpressionInfo)this.DesignerCustomProperties[MaxColumnWidthPropertyName].GetValue(Component);
                if (expr != null)
                {
                    if (expr.IsConstant)
                    {
                        Length exprWidth = (Length)EvaluateStringExpression(expr);
                        if (exprWidth.IsValid)
                        {
                            defaultWidth = exprWidth;
                        }
                    }
                }
                return defaultWidth;
            }
        }

        /// <summary>
        /// Builds the preview range. Each bound defaults to the sample series' minimum or maximum
        /// and is replaced by its expression only when that expression is constant. For example, if
        /// the samples span -80 to 90, a constant lower value of 0 combined with a data-bound upper
        /// value gives the range 0 to 90. The backdrop fill is evaluated the same way as the chart
        /// fill.
        /// </summary>
        internal Range EvaluateDesignRange(RangeBackdropProperties range)
        {
            double min = Chart.Series.Statistics.Min;
            if (range.LowerValue != null && range.LowerValue.IsConstant)
            {
                min = EvaluateDoubleExpression(range.LowerValue);
            }
            double max = Chart.Series.Statistics.Max;
            if (range.UpperValue != null && range.UpperValue.IsConstant)
            {
                max = EvaluateDoubleExpression(range.UpperValue);
            }

            return new Range(min, max, EvaluateDesignFillStyle(range.Backdrop));
        }
        Range ISparklineChart.Range
        {
            get
            {
                // Reads the range property and delegates to EvaluateDesignRange, so the range
                // follows the same sample statistics as the preview.
                RangeBackdropProperties range = (RangeBackdropProperties)this.DesignerCustomProperties[RangePropertyName].GetValue(Component);
                return EvaluateDesignRange(range);
            }
        }

        bool ISparklineChart.RangeVisibility
        {
            get { return (bool)this.DesignerCustomProperties[RangeVisibilityPropertyName].GetValue(Component); }
        }

        object IServiceProvider.GetService(Type serviceType)
        {
            // As the bullet designer: the renderer takes the designer as a report item; members of the
            // runtime interfaces that this design-time object does not support throw NotSupportedException.
            throw new NotSupportedException();
        }

        IEnumerable<IRenderComponent> IRenderComponent.RenderComponents => throw new NotSupportedException();

        string IDocumentMapItem.Label => throw new NotSupportedException();

        void IReportItem.Initialize(IDataScope dataScope, IPropertyBag propertyBag)
        {
            throw new NotSupportedException();
        }

        Extensibility.Rendering.Components.ChangeResult IReportItem.OnClick(IReportItem clickedItem, int x, int y, string tocData, Extensibility.Rendering.Components.MouseButton button)
        {
            throw new NotSupportedException();
        }

        string IReportItem.DataElementName => throw new NotSupportedException();

        Extensibility.Rendering.Components.DataElementOutput IReportItem.DataElementOutput => throw new NotSupportedException();

        /// <summary>
        /// Unlike most IReportItem members here, Name is answered, using the designer's own name.
        /// </summary>
        string IReportItem.Name
        {
            get { return Name; }
        }

        Length IReportItem.Top => throw new NotSupportedException();

        Length IReportItem.Left => throw new NotSupportedException();

        Length IReportItem.Width => throw new NotSupportedException();

        Length IReportItem.Height => throw new NotSupportedException();

        string IReportItem.Bookmark => throw new NotSupportedException();

        string IReportItem.ToolTip => throw new NotSupportedException();

        int IReportItem.ZIndex => throw new NotSupportedException();

        Extensibility.Rendering.Components.IStyle IReportItem.Style => throw new NotSupportedException();

        bool IReportItem.Hidden => throw new NotSupportedException();

        Extensibility.Rendering.Components.IAction IReportItem.Action => throw new NotSupportedException();

        string IReportItem.ToggleItem => throw new NotSupportedException();

        bool IReportItem.IsDynamicallyHidden => throw new NotSupportedException();

        string IReportItem.StyleName => throw new NotSupportedException();

        TargetDeviceKind IReportItem.TargetDevice => throw new NotSupportedException();

        bool IReportItem.KeepTogether => throw new NotSupportedException();

        /// <summary>
        /// Created in Initialize; holds the strip glyphs and the current selection that the label
        /// getters and commands read.
        /// </summary>
        private SparklineUI? _chartUI;

        IWizardNavigator IWizardProvider.CreateWizard()
        {
            // Chooses the first wizard page from SmartPanelTarget: the edit-group or filters page
            // when a command has set it, otherwise the home page.
            switch (SmartPanelTarget)
            {
                case SmartPanelPage.EditGroup:
                    return SparklineWizardFactory.CreateGroupEditPageWizard(this);
                case SmartPanelPage.Filters:
                    return SparklineWizardFactory.CreateFiltersPageWizard(this);
            }
            return SparklineWizardFactory.CreateHomePageWizard(this);
        }

        protected override void DrawGlyph(Graphics graphics, Rectangle rectangle)
        {
            // Paints the design-time preview by running the regular sparkline renderer with this
            // designer as the ISparklineChart source. The graphics state is saved first and
            // restored in finally, so the scaling and translation applied here never leak into the
            // caller's painting.
            GraphicsState state = graphics.Save();
            try
            {
                // GDI graphics is scaled to twips, we have to reset that expecting that all methods
                // expects points. Also we have to restore coordinates within bounds of the component.
                RectangleF bounds = rectangle;
                ScaleToTwipsGraphicsAndBound(graphics, ref bounds);

                // Some misterios line shifting...
                Matrix m = graphics.Transform;
                // Converts the pixel offset of the current transform to twips at 1440 per inch.
                // For example, an OffsetX of 96 at 96 DPI gives 1440. Appending a translation of
                // 1440 - 96 makes the final offset 1440, which places the origin where the
                // twip-scaled drawing expects it.
                float dx = (float)m.OffsetX / graphics.DpiX * 1440;
                float dy = (float)m.OffsetY / graphics.DpiY * 1440;
                m.Translate(dx - m.OffsetX, dy - m.OffsetY, MatrixOrder.Append);
                graphics.Transform = m; // resets the graphic's world transform adding the new one.


                // Builds a render context over a GDI canvas for the given graphics, with the
                // configured line-breaking setting and a null target device. It then asks the
                // factory for the graphics renderer of this component.
                IConfigurationManager configMgr = GlobalServices.Instance.EnsureConfigurationManager();
                var factory = new DocRenderersFactory(FontsFactory);
                var rc = new GraphicsRenderContext(NullTargetDevice.Instance, GraphicsCanvasFactory.Create(graphics, FontsFactory, new GraphicsCanvasFactory.CanvasSettings() { LineBreaking = configMgr.GetLineBreaking() }), MetricsProvider, factory, null, null, true, true, true);
                var renderer = factory.GetRenderer<IGraphicsRenderer>(this);
                // DesignGlyphRenderItem pairs this designer with the computed bounds, so the
                // preview fills the component area.
                renderer.Render(rc, new DesignGlyphRenderItem(this, bounds));

            }
            finally
            {
                graphics.Restore(state);
            }
        }

        public override Glyph ControlGlyph
        {
            get
            {
                // Delegates to the UI, which creates and registers the glyph on first read.
                return _chartUI.ControlGlyph;
            }
        }

        SparklineType GetSparklineType()
        {
            return Chart.SparklineType;
        }

        /// <summary>
        /// Writes through the registered descriptor so the change goes through the property system;
        /// it does nothing if the property was never registered.
        /// </summary>
        void SetSparklineType(SparklineType value)
        {
            CustomPropertyDescriptor? dcp = this.DesignerCustomProperties[SparklineTypePropertyName];
            if (dcp == null) return;
            dcp.SetValue(Component, value);
        }

        /// <summary>
        /// Supplies the label for the series-value strip. The out flag tells whether the current
        /// selection is the series value. The result is null for an empty expression, and in that
        /// case the strip draws only its description.
        /// </summary>
        string? GetSeriesValueLabel(out bool selected)
        {
            selected = false;

            SparklineUI.SelectedObject? selection = _chartUI.SelectedItem as SparklineUI.SelectedObject;
            if (selection != null)
            {
                selected = (selection.SelectedType == SparklineUI.SelectedObjectType.SeriesValue);
            }

            ExpressionInfo value = this.SeriesValue;
            if (IsEmptyExpression(value))
            {
                return null;
            }
            return value.ToString();
        }

        /// <summary>
        /// Returns one label per group expression of the first grouping, in order, and a null
        /// expression leaves a null entry. selectedIndex is the index of the selected expression,
        /// or -1 when the selection is not a grouping expression.
        /// </summary>
        string?[] GetGroupingLabels(out int selectedIndex)
        {
            selectedIndex = -1;
            SparklineUI.SelectedObject? selection = _chartUI.SelectedItem as SparklineUI.SelectedObject;
            if (selection != null)
            {
                if (selection.SelectedType == SparklineUI.SelectedObjectType.GroupingExpression)
                {
                    selectedIndex = selection.SelectedIndex;
                }
            }
            ExpressionInfoCollection geic = ReportItem.CustomData!.DataRowGroupings[0].Grouping.GroupExpressions;
            string?[] result = new string[geic.Count];
            for (int i = 0; i < result.Length; ++i)
            {
                ExpressionInfo ei = geic[i];
                if (ei != null)
                {
                    result[i] = ei.ToString();
                }
            }
            return result;
        }

        /// <summary>
        /// Adopts the dropped field's dataset only when the item has none yet, so a field from a
        /// second dataset never replaces the first. The value is then assigned through SeriesValue,
        /// which raises the change notifications.
        /// </summary>
        void SetSeriesValue(ExpressionInfo value, string datasetname)
        {
            if (string.IsNullOrEmpty(DataSetName))
            {
                if (!string.IsNullOrEmpty(datasetname))
                {
                    DataSetName = datasetname;
                }
            }
            SeriesValue = value;
        }

        /// <summary>
        /// True once the first grouping has any group expression; SeriesValueGlyph passes it to the
        /// resolver when a field is dropped.
        /// </summary>
        bool IsAnyGroupExpression()
        {
            return ReportItem.CustomData!.DataRowGroupings[0].Grouping.GroupExpressions.Count > 0;
        }

        /// <summary>
        /// Appends a group expression to the first grouping and names the grouping if it is still
        /// unnamed. It then raises a component-changed notification with no member, so the whole
        /// item counts as changed.
        /// </summary>
        void AddGroupingExpression(ExpressionInfo value, string datasetname)
        {
            if (string.IsNullOrEmpty(DataSetName) && !string.IsNullOrEmpty(datasetname))
            {
                DataSetName = datasetname;
            }

            Grouping grouping = ReportItem.CustomData!.DataRowGroupings[0].Grouping;
            // The name check runs only while the grouping holds at most one expression before the
            // add, so a grouping is named at its first or second expression. A name that is
            // already set is never replaced.
            if (grouping.GroupExpressions.Count <= 1)
            {
                if (grouping.Name == null || grouping.Name.Length <= 0)
                {
                    grouping.Name = LayoutHelpers.GetReportItemGroupingName(ReportItem);
                }
            }
            grouping.GroupExpressions.Add(value);
            if (ComponentChangeService != null)
            {
                ComponentChangeService.OnComponentChanged(ReportItem, null, null, null);
            }
        }

        /// <summary>
        /// Removes the expression at index and throws ArgumentOutOfRangeException outside 0 to
        /// Count - 1. Removing the last expression also clears the grouping name, which undoes the
        /// naming done in AddGroupingExpression.
        /// </summary>
        void RemoveGroupingExpressionAt(int index)
        {
            Grouping grouping = ReportItem.CustomData!.DataRowGroupings[0].Grouping;
            if (index < 0 || index >= grouping.GroupExpressions.Count)
            {
                throw new ArgumentOutOfRangeException("index");
            }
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

        public ValidationEntry[] Validate(ValidationContext context)
        {
            // Collects error entries for the dataset and for each stored expression and returns
            // them as an array, which is empty when nothing is found.
            List<ValidationEntry> entries = new List<ValidationEntry>();
            // A missing dataset is reported only when the component is a ReportItem, because its
            // name goes into the message.
            if (string.IsNullOrEmpty(DataSetName))
            {
                ReportItem? reportItem = Component as ReportItem;
                if (reportItem != null)
                {
                    string message = string.Format(Resources.SparkLineMustSpecifyDataSet, reportItem.Name);
                    entries.Add(new ValidationEntry(Severity.Error, message, new InvalidOperationException(message), this));
                }
            }
            else if (context.ContextualInformation.Contains("DataSetNames"))
            {
                // A named dataset is checked against DataSetNames only when the context supplies
                // that list; a name absent from the list is an error.
                StringCollection? dataSetNames = context.ContextualInformation["DataSetNames"] as StringCollection;
                if (dataSetNames != null && !dataSetNames.Contains(DataSetName))
                {
                    string message = string.Format(Resources.SparkLineInvalidDataSet, DataSetName);
                    entries.Add(new ValidationEntry(Severity.Error, message, new InvalidOperationException(message), this));
                }
            }

            // Each sub-expression of the fill, line, marker, column width, range and series value
            // is checked under its own label, so a bad expression is reported against its specific
            // property.
            GradientProperties fillStyle = (GradientProperties)this.DesignerCustomProperties[ChartFillStylePropertyName].GetValue(Component);
            GrapeCity.ActiveReports.Design.Win.Internal.DesignHelpers.CheckIfExpressionIsBad(fillStyle.FillColor, entries, context, "FillStyle.FillColor", ReportItem);
            GrapeCity.ActiveReports.Design.Win.Internal.DesignHelpers.CheckIfExpressionIsBad(fillStyle.GradientEndColor, entries, context, "FillStyle.GradientEndColor", ReportItem);
            GrapeCity.ActiveReports.Design.Win.Internal.DesignHelpers.CheckIfExpressionIsBad(fillStyle.GradientStyle, entries, context, "FillStyle.GradientStyle", ReportItem);

            LineProperties lineStyle = (LineProperties)this.DesignerCustomProperties[ChartLineStylePropertyName].GetValue(Component);
            GrapeCity.ActiveReports.Design.Win.Internal.DesignHelpers.CheckIfExpressionIsBad(lineStyle.LineColor, entries, context, "LineStyle.LineColor", ReportItem);
            GrapeCity.ActiveReports.Design.Win.Internal.DesignHelpers.CheckIfExpressionIsBad(lineStyle.LineWidth, entries, context, "LineStyle.LineWidth", ReportItem);

            GrapeCity.ActiveReports.Design.Win.Internal.DesignHelpers.CheckIfExpressionIsBad((ExpressionInfo)this.DesignerCustomProperties[MarkerColorPropertyName].GetValue(Component), entries, context, MarkerColorPropertyName, ReportItem);
            GrapeCity.ActiveReports.Design.Win.Internal.DesignHelpers.CheckIfExpressionIsBad((ExpressionInfo)this.DesignerCustomProperties[MaxColumnWidthPropertyName].GetValue(Component), entries, context, MaxColumnWidthPropertyName, ReportItem);

            RangeBackdropProperties range = (RangeBackdropProperties)this.DesignerCustomProperties[RangePropertyName].GetValue(Component);
            GrapeCity.ActiveReports.Design.Win.Internal.DesignHelpers.CheckIfExpressionIsBad(range.Backdrop.GradientStyle, entries, context, "Range.GradientStyle", ReportItem);
            GrapeCity.ActiveReports.Design.Win.Internal.DesignHelpers.CheckIfExpressionIsBad(range.Backdrop.FillColor, entries, context, "Range.FillColor", ReportItem);
            GrapeCity.ActiveReports.Design.Win.Internal.DesignHelpers.CheckIfExpressionIsBad(range.UpperValue, entries, context, RangeBackdropProperties.MaxValuePropertyName, ReportItem);
            GrapeCity.ActiveReports.Design.Win.Internal.DesignHelpers.CheckIfExpressionIsBad(range.LowerValue, entries, context, RangeBackdropProperties.MinValuePropertyName, ReportItem);

            GrapeCity.ActiveReports.Design.Win.Internal.DesignHelpers.CheckIfExpressionIsBad(SeriesValue, entries, context, SeriesValuePropertyName, ReportItem);
            return entries.ToArray();
        }

        #region Design-time sample values

        /// <summary>
        /// Sample values for the design-time preview. Each array is generated lazily on first
        /// request and kept in a static field, so it is shared by every sparkline designer in the
        /// process and stays the same between repaints.
        /// </summary>
        private static class StubValues
        {
            /// <summary>
            /// Most arrays hold N = 10 values; the stacked-bar array holds 8.
            /// </summary>
            private const int N = 10;
            private const double maxValue = 100d;
            private const double minValue = -100d;

            private static readonly Random _rand = new Random();
            private static double[]? _values;
            private static double[]? _positiveValues;
            private static double[]? _stackedBarValues;
            private static double[]? _whiskersValues;

            public static double[] GetValues()
            {
                if (_values == null)
                {
                    _values = new double[N];
                    for (int i = 0; i < _values.Length; ++i)
                    {
                        // Scales NextDouble from [0, 1) to [-100, 100); for example, 0.25 * 200 -
                        // 100 gives -50.
                        _values[i] = _rand.NextDouble() * (maxValue - minValue) + minValue;
                    }
                }
                return _values;
            }

            public static double[] GetPositiveValues()
            {
                if (_positiveValues == null)
                {
                    _positiveValues = new double[N];
                    for (int i = 0; i < _positiveValues.Length; ++i)
                    {
                        // Scales NextDouble to [0, 100).
                        _positiveValues[i] = _rand.NextDouble() * maxValue;
                    }
                }
                return _positiveValues;
            }

            public static double[] GetStackedBarValues()
            {
                if (_stackedBarValues == null)
                {
                    _stackedBarValues = new double[8];
                    // Copies the first 8 positive values, generating them if needed, so stacked
                    // bars show a prefix of the Columns and Area sample.
                    Array.Copy(GetPositiveValues(), _stackedBarValues, 8);
                }
                return _stackedBarValues;
            }

            public static double[] GetWiskersValues()
            {
                if (_whiskersValues == null)
                {
                    _whiskersValues = new double[N];
                    for (int i = 0; i < _whiskersValues.Length; ++i)
                    {
                        // Maps each draw to a step: up to 0.4 gives -1, 0.6 or more gives 1, and
                        // the band between gives 0, so the steps are about 40% down, 40% up and
                        // 20% flat.
                        double sample = _rand.NextDouble();
                        if (sample <= 0.4)
                        {
                            _whiskersValues[i] = -1d;
                        }
                        else if (sample >= 0.6)
                        {
                            _whiskersValues[i] = 1d;
                        }
                        else
                        {
                            _whiskersValues[i] = 0d;
                        }
                    }
                }
                return _whiskersValues;
            }
        }

        #endregion

        #region Chart actions list

        /// <summary>
        /// Smart-panel action list for the sparkline. Its UICommand-attributed handlers set
        /// normalizedSelection to null and return a CommandStatus, and they act on the designer
        /// through its private helpers.
        /// </summary>
        private sealed class SparklineChartActionList : DesignerActionList
        {
            private readonly SparklineChartDesigner _designer;

            public SparklineChartActionList(SparklineChartDesigner designer)
                : base(designer.Component)
            {
                _designer = designer;
            }

            public override DesignerActionItemCollection GetSortedActionItems()
            {
                // Starts from the designer's general actions and then lets InferCommandItems add
                // the command items, so the general actions come first.
                DesignerActionItemCollection actionItems = new DesignerActionItemCollection();

                // Add the general action list...
                foreach (DesignerActionItem dai in _designer.GetGeneralActionList(this))
                {
                    actionItems.Add(dai);
                }
                InferCommandItems(this, actionItems);

                return actionItems;
            }
            [UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", (int)VSConstants.VSStd97CmdID.Cut, "UpdateFormattingCommandStatus")]
            [UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", (int)VSConstants.VSStd97CmdID.Paste, "UpdateFormattingCommandStatus")]
            private CommandStatus OnCutOrPaste(ICollection selection, out ICollection normalizedSelection)
            {
                normalizedSelection = null;
                return CommandStatus.NoError;
            }
            [UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", (int)VSConstants.VSStd97CmdID.Delete, "UpdateFormattingCommandStatus")]
            private CommandStatus OnDelete(ICollection selection, out ICollection normalizedSelection)
            {
                normalizedSelection = null;
                if (!_designer._chartUI.AreAdornersVisible)
                {
                    return CommandStatus.UnsupportedCommand;
                }
                SparklineUI.SelectedObject? so = _designer._chartUI.SelectedItem as SparklineUI.SelectedObject;
                if (so != null)
                {
                    switch (so.SelectedType)
                    {
                        case SparklineUI.SelectedObjectType.SeriesValue:
                            _designer.SeriesValue = null;
                            break;
                        default:
                            _designer.RemoveGroupingExpressionAt(so.SelectedIndex);
                            break;
                    }
                }
                return CommandStatus.NoError;
            }
            /// <summary>
            /// Enables and supports the commands only while the strips are visible and the
            /// selection is a strip item rather than the component.
            /// </summary>
            CommandState UpdateFormattingCommandStatus(int commandID)
            {
                bool isHitTested = _designer._chartUI.SelectedItem is SparklineUI.SelectedObject;
                bool enabled = _designer._chartUI.AreAdornersVisible & isHitTested;
                bool supported = _designer._chartUI.AreAdornersVisible & isHitTested;
                return new CommandState(enabled, supported, false);
            }

            [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 356, null, "Edit Group...", true, false, "")]
            private CommandStatus OnEditRange(ICollection selection, out ICollection normalizedSelection)
            {
                normalizedSelection = null;

                DesignerActionUIService? actionUIService = null;

                if (Component != null)
                {
                    if (Component.Site != null)
                    {
                        actionUIService = (Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService);
                    }
                }

                if (actionUIService != null)
                {
                    try
                    {
                        _designer.SmartPanelTarget = SmartPanelPage.EditGroup;
                        actionUIService.ShowUI(Component);
                    }
                    finally
                    {
                        _designer.SmartPanelTarget = SmartPanelPage.HomePage;
                    }
                }

                return CommandStatus.NoError;
            }
            [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 61463, "UpdateGridItemsPropertiesStatus")]
            private CommandStatus OnEditFilters(ICollection selection, out ICollection normalizedSelection)
            {
                normalizedSelection = null;

                DesignerActionUIService? actionUIService = null;

                if (Component != null)
                {
                    if (Component.Site != null)
                    {
                        actionUIService = (Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService);
                    }
                }

                if (actionUIService != null)
                {
                    try
                    {
                        _designer.SmartPanelTarget = SmartPanelPage.Filters;
                        actionUIService.ShowUI(Component);
                    }
                    finally
                    {
                        _designer.SmartPanelTarget = SmartPanelPage.HomePage;
                    }
                }

                return CommandStatus.NoError;
            }

            private CommandStatus OnCommandSparklineType(ICollection selection, out ICollection normalizedSelection)
            {
                normalizedSelection = null;
                return CommandStatus.NoError;
            }

            [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 357, null, "Line", true, false, "UpdateLineType")]
            private CommandStatus OnCommandLineType(ICollection selection, out ICollection normalizedSelection)
            {
                normalizedSelection = null;
                if (_designer.GetSparklineType() != SparklineType.Line)
                {
                    _designer.SetSparklineType(SparklineType.Line);
                }
                return CommandStatus.NoError;
            }

            [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 358, null, "Area", true, false, "UpdateAreaType")]
            private CommandStatus OnCommandAreaType(ICollection selection, out ICollection normalizedSelection)
            {
                normalizedSelection = null;
                if (_designer.GetSparklineType() != SparklineType.Area)
                {
                    _designer.SetSparklineType(SparklineType.Area);
                }
                return CommandStatus.NoError;
            }

            [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 359, null, "Stacked Bar", true, false, "UpdateStackedBarType")]
            private CommandStatus OnCommandStackedBarType(ICollection selection, out ICollection normalizedSelection)
            {
                normalizedSelection = null;
                if (_designer.GetSparklineType() != SparklineType.StackedBar)
                {
                    _designer.SetSparklineType(SparklineType.StackedBar);
                }
                return CommandStatus.NoError;
            }

            [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 360, null, "Columns", true, false, "UpdateColumnsType")]
            private CommandStatus OnCommandColumnsType(ICollection selection, out ICollection normalizedSelection)
            {
                normalizedSelection = null;
                if (_designer.GetSparklineType() != SparklineType.Columns)
                {
                    _designer.SetSparklineType(SparklineType.Columns);
                }
                return CommandStatus.NoError;
            }

            [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 361, null, "Whiskers", true, false, "UpdateWhiskersType")]
            private CommandStatus OnCommandWhiskersType(ICollection selection, out ICollection normalizedSelection)
            {
                normalizedSelection = null;
                if (_designer.GetSparklineType() != SparklineType.Whiskers)
                {
                    _designer.SetSparklineType(SparklineType.Whiskers);
                }
                return CommandStatus.NoError;
            }

            /// <summary>
            /// Each status method builds the command state from whether the current type matches
            /// the command's type.
            /// </summary>
            private CommandState UpdateLineType(int commandID)
            {
                return new CommandState(_designer.GetSparklineType() == SparklineType.Line);
            }

            private CommandState UpdateAreaType(int commandID)
            {
                return new CommandState(_designer.GetSparklineType() == SparklineType.Area);
            }

            private CommandState UpdateStackedBarType(int commandID)
            {
                return new CommandState(_designer.GetSparklineType() == SparklineType.StackedBar);
            }

            private CommandState UpdateColumnsType(int commandID)
            {
                return new CommandState(_designer.GetSparklineType() == SparklineType.Columns);
            }

            private CommandState UpdateWhiskersType(int commandID)
            {
                return new CommandState(_designer.GetSparklineType() == SparklineType.Whiskers);
            }

        }

        #endregion

        #region UI

        /// <summary>
        /// Design-surface UI of the sparkline: owns the control glyph, the two data strips and the
        /// behavior that handles clicks and drops, and tracks which strip item is selected.
        /// </summary>
        private sealed class SparklineUI : ReportItemBaseUI
        {
            private readonly Behavior _behavior;

            public SparklineUI(SparklineChartDesigner designer)
                : base(designer)
            {
                // The series-value strip is added before the groupings strip, which is the order
                // DropChartData visits them in.
                _behavior = new SparklineChartBehavior(this);
                Adorner.Glyphs.Add(new SeriesValueGlyph(this));
                Adorner.Glyphs.Add(new GroupingsGlyph(this));
            }

            private SparklineChartDesigner Designer
            {
                get { return (SparklineChartDesigner)base.Designer; }
            }

            private Behavior Behavior
            {
                get { return _behavior; }
            }

            public override Glyph? ControlGlyph
            {
                get
                {
                    // The first read creates the control glyph and registers it with the default
                    // adorner; every read returns the glyph.
                    if (_controlGlyph == null)
                    {
                        _controlGlyph = new ChartControlGlyph(this);
                        Designer.BehaviorService.AddToDefaultAdorner(_controlGlyph);
                    }
                    return _controlGlyph;
                }
            }

            /// <summary>
            /// Hiding the strips clears the selection, so no strip item stays selected while it is
            /// not shown; the setter repaints.
            /// </summary>
            protected override void OnRemoveDataAdorner()
            {
                this.SelectedItem = null;
            }

            /// <summary>
            /// Mouse and drag behavior shared by the sparkline's glyphs: clicks select items and
            /// toggle the data strips, and dropped data fields go to the strip under the cursor.
            /// </summary>
            private sealed class SparklineChartBehavior : NonSurfaceDropBehavior
            {
                private readonly SparklineUI chartUI;

                public SparklineChartBehavior(SparklineUI chartUI)
                {
                    if (chartUI == null)
                        throw new ArgumentNullException("chartUI");

                    this.chartUI = chartUI;
                }

                /// <summary>
                /// Treats the move and resize cursors as a sign that the click hit a handle for
                /// moving or sizing the control.
                /// </summary>
                private static bool IsMoveable(Cursor cursor)
                {
                    return cursor == Cursors.SizeAll || cursor == Cursors.SizeNS ||
                           cursor == Cursors.SizeWE || cursor == Cursors.SizeNESW ||
                           cursor == Cursors.SizeNWSE;
                }

                /// <summary>
                /// Only the control glyph can be moved, and only while the data strips are not
                /// added to the behavior service.
                /// </summary>
                public override bool CanMoveGlyph(Glyph glyph)
                {
                    return base.CanMoveGlyph(glyph)
                           && glyph == chartUI.ControlGlyph
                           && !chartUI.Designer.BehaviorService.Adorners.Contains(chartUI.Adorner);
                }

                /// <summary>
                /// Glyphs of other designers go straight to the base. Otherwise the glyph under the
                /// cursor selects its item first. The click then focuses the designer, hides the
                /// strips when a move or resize handle was hit, or shows the strips if they are
                /// hidden. The base handler runs last.
                /// </summary>
                public override bool OnMouseDown(Glyph g, MouseButtons button, Point mouseLoc)
                {
                    if (!(g.ComponentDesigner is SparklineChartDesigner))
                        return base.OnMouseDown(g, button, mouseLoc);

                    IObjectSelector? selector = g as IObjectSelector;
                    if (selector != null)
                    {
                        selector.SelectObjectAtPoint(mouseLoc);
                    }

                    if (!g.ComponentDesigner.Focused) g.ComponentDesigner.Focus();
                    else if (IsMoveable(g.GetHitTest(mouseLoc))) // move the control while dragging grahpped
                    {
                        if (chartUI.AreAdornersVisible)
                            chartUI.RemoveDataAdorner(); // move the control
                    }
                    else if (!chartUI.AreAdornersVisible) // otherwise move etc
                        chartUI.AddDataAdorner(); // isnt visible yet, show it

                    return base.OnMouseDown(g, button, mouseLoc);
                }

                public override void OnDragOver(Glyph glyph, DragEventArgs e)
                {
                    if (e == null)
                        return;

                    // Rejects the drag unless move tracking is on, the target is a strip rather
                    // than the control glyph, and data is present; every rejection sets the effect
                    // to None.
                    if (!TrackingInfo.TrackMove || glyph is SparklineUI.ChartControlGlyph || e.Data == null)
                    {
                        e.Effect = DragDropEffects.None;
                        return;
                    }

                    DragDropInfo dbdi = new DragDropInfo(this, glyph, e, false);
                    if (dbdi.DataFieldValueResolver == null || !dbdi.DataFieldValueResolver.IsDataField())
                    {
                        e.Effect = DragDropEffects.None;
                        return;
                    }

                    // The accepted drag info is stored for the drop, and its effects become the
                    // drag effect.
                    DragDrop = dbdi;
                    e.Effect = DragDrop.Effects;
                }

                /// <summary>
                /// Falls back to the base when no drag is under way, tracking is off, the drop
                /// allows neither copy nor move, or the target is not a strip. Otherwise the drop
                /// info is rebuilt from this event and the field is added. Tracking and drag state
                /// are then reset before the base handler runs.
                /// </summary>
                public override void OnDragDrop(Glyph g, DragEventArgs e)
                {
                    DragDropInfo dbdi = this.DragDrop;
                    if (!dbdi.Dragging || !TrackingInfo.TrackMove || e == null || ((e.AllowedEffect & (DragDropEffects.Copy | DragDropEffects.Move)) == 0))
                    {
                        base.OnDragDrop(g, e);
                        return;
                    }

                    if (g == null || g is SparklineUI.ChartControlGlyph || e.Data == null)
                    {
                        base.OnDragDrop(g, e);
                        return;
                    }

                    this.DragDrop = new DragDropInfo(this, g, e, false);

                    DropChartData();
                    this.TrackingInfo = new MouseTrackingInfo(); // reset everything
                    this.DragDrop = default(DragDropInfo);
                    base.OnDragDrop(g, e);
                }

                /// <summary>
                /// Hands the data field to each strip glyph whose bounds contain the drop location;
                /// a drop outside both strips adds nothing.
                /// </summary>
                private void DropChartData()
                {
                    if (DragDrop.DataFieldValueResolver == null || !DragDrop.DataFieldValueResolver.IsDataField())
                        return;

                    // Every glyph in this adorner is cast to AdornerGlyph; the constructor adds
                    // only the two strip glyphs to it.
                    foreach (SparklineUI.AdornerGlyph glyph in chartUI.Adorner.Glyphs)
                    {
                        Rectangle r = glyph.Bounds;
                        if (r.Contains(DragDrop.Location))
                        {
                            glyph.AddDataField(DragDrop.DataFieldValueResolver);
                        }
                    }
                }
            }


            /// <summary>
            /// Glyph over the item body: it paints the preview, and a click on it selects the whole
            /// component.
            /// </summary>
            private sealed class ChartControlGlyph : ControlBodyGlyph, IObjectSelector
            {
                private readonly SparklineUI _chartUI;

                public ChartControlGlyph(SparklineUI chartUI)
                    : base(chartUI.Designer.BehaviorService, chartUI.Designer, null)
                {
                    _chartUI = chartUI;
                }

                public override Behavior Behavior
                {
                    get
                    {
                        if (_chartUI == null)
                            return null;
                        return _chartUI.Behavior;
                    }
                }

                public override Guid UIContext { get { return new Guid("ea2237e6-fad2-4c38-9786-96f743cf34ab"); } }

                /// <summary>
                /// The item is painted unless this pass paints only the selection; the base body
                /// painting runs only while the strips are hidden.
                /// </summary>
                public override void Paint(PaintEventArgs pe)
                {
                    if (!PaintSelectionOnly(pe))
                        _chartUI.Designer.OnItemPaint(pe);
                    if (!_chartUI.AreAdornersVisible)
                        base.Paint(pe);
                }

                /// <summary>
                /// Any point selects the component itself, which replaces any strip item selection.
                /// </summary>
                public void SelectObjectAtPoint(Point point)
                {
                    _chartUI.SelectedItem = _chartUI.Designer.Component;
                }
            }

            /// <summary>
            /// Base for the two data strips. Both belong to this designer and share the sparkline
            /// behavior. They report the behavior's cursor inside their bounds and null outside,
            /// and they take dropped fields and clicks through their abstract members.
            /// </summary>
            private abstract class AdornerGlyph : Glyph, IObjectSelector
            {
                private readonly SparklineUI _chartUI;

                protected AdornerGlyph(SparklineUI chartUI)
                    : base(chartUI.Behavior)
                {
                    _chartUI = chartUI;
                }

                protected SparklineUI ChartUI
                {
                    get { return _chartUI; }
                }

                public override Guid UIContext { get { return new Guid("ea2237e6-fad2-4c38-9786-96f743cf34ab"); } }

                public override Control ComponentDesigner
                {
                    get { return _chartUI.Designer; }
                }

                public override IComponent? Component
                {
                    get { return _chartUI.Designer.Component; }
                }
                public override Cursor? GetHitTest(Point point)
                {
                    if (!Bounds.Contains(point)) return null;
                    return Behavior.Cursor;
                }
                public abstract void AddDataField(IDataFieldValueResolver resolver);

                #region IObjectSelector

                public abstract void SelectObjectAtPoint(System.Drawing.Point point);

                #endregion
            }

            /// <summary>
            /// Strip above the item, holding the series value label and a description.
            /// </summary>
            private sealed class SeriesValueGlyph : AdornerGlyph
            {
                /// <summary>
                /// Rectangle of the label drawn in the last Paint, or Empty when no label was
                /// drawn; SelectObjectAtPoint tests clicks against it.
                /// </summary>
                Rectangle itemRect;
                public SeriesValueGlyph(SparklineUI chartUI)
                    : base(chartUI)
                {
                }

                /// <summary>
                /// Draws the border and background, then a label button if a series value exists,
                /// then the description in the space left over. For example, with the inner area
                /// starting at x 10, 200 wide, and a 50-wide label, the label spans x 12 to 62. The
                /// description then starts at 63 with width 147 before its final trimming.
                /// </summary>
                public override void Paint(PaintEventArgs pe)
                {
                    Rectangle r = Bounds;

                    pe.Graphics.DrawRectangle(ChartUI.AdornerBorderPen, r);
                    r.Inflate(-2, -2);
                    pe.Graphics.FillRectangle(ChartUI.AdornerBackgroundBrush, r);
                    // Reset before drawing, so a cleared series value also clears the clickable
                    // area.
                    itemRect = Rectangle.Empty;

                    bool labelSelected;
                    string? labelValue = ChartUI.Designer.GetSeriesValueLabel(out labelSelected);

                    Rectangle descriptionRect = r;

                    if (!string.IsNullOrEmpty(labelValue))
                    {
                        int[] labelWidths = ChartUI.GetItemWidths((int)r.Width, new string[] { labelValue });
                        int left = r.Left + 2;
                        int top = r.Top + 2;
                        Rectangle labelRect = itemRect = new Rectangle(left, top, labelWidths[0], r.Height - 4);

                        ControlPaint.DrawButton(pe.Graphics, labelRect, ButtonState.Flat);

                        if (labelSelected)
                        {
                            pe.Graphics.DrawRectangle(ChartUI.SelectedAdornerPen, labelRect);
                        }

                        // The text is drawn inside the button, inset by the item padding.
                        labelRect.Inflate(-ItemTextPadding.Width, -ItemTextPadding.Height);
                        pe.Graphics.DrawString(labelValue, ChartUI.AdornerFont, ChartUI.AdornerItemTextBrush, labelRect, ChartUI.HorizontalTextFormat);

                        left += labelWidths[0] + 1;
                        descriptionRect.X = left;
                        descriptionRect.Width = r.Width - (descriptionRect.Left - r.Left);
                    }


                    // Finally draw description.
                    descriptionRect.Width -= 2;
                    descriptionRect.Y += 2;
                    descriptionRect.Height -= 4;
                    pe.Graphics.DrawString(Resources.SeriesValueGlyphValue, ChartUI.AdornerFont, ChartUI.AdornerTextBrush, descriptionRect, ChartUI.TextFormat);
                }

                /// <summary>
                /// Resolves the dropped field into an expression, passing IsAnyGroupExpression as
                /// both resolver flags, and stores it together with its dataset; a null expression
                /// leaves the item unchanged.
                /// </summary>
                public override void AddDataField(IDataFieldValueResolver resolver)
                {
                    string? datasetname;
                    bool aggregatable = ChartUI.Designer.IsAnyGroupExpression();
                    ExpressionInfo ei = resolver.ResolveDataFieldValue(ChartUI.Designer.ReportItem, aggregatable, aggregatable, out datasetname);
                    if (ei != null)
                    {
                        ChartUI.Designer.SetSeriesValue(ei, datasetname);
                    }
                }

                #region IObjectSelector

                /// <summary>
                /// A click on the label selects the series value, with index -1. A click anywhere
                /// else, including when no label is drawn, selects the component.
                /// </summary>
                public override void SelectObjectAtPoint(System.Drawing.Point point)
                {
                    if (itemRect.Contains(point))
                    {
                        ChartUI.SelectedItem = new SelectedObject(SelectedObjectType.SeriesValue, -1);
                    }
                    else
                    {
                        ChartUI.SelectedItem = ChartUI.Designer.Component;
                    }
                }

                #endregion

                /// <summary>
                /// Has the width of the item's client area and a height of DataAdornerHeight, and
                /// is moved up by that height so it sits just above the item.
                /// </summary>
                public override Rectangle Bounds
                {
                    get
                    {
                        if (ChartUI.Designer == null) return Rectangle.Empty;
                        Rectangle r = DesignerHelpers.GetClientRectangle(ChartUI.Designer);
                        Rectangle result = new Rectangle(r.Left, r.Top, r.Width, ChartUI.DataAdornerHeight);
                        result.Y -= result.Height;
                        return result;
                    }
                }
            }

            /// <summary>
            /// Strip below the item, showing one label button per group expression followed by a
            /// description.
            /// </summary>
            private sealed class GroupingsGlyph : AdornerGlyph
            {
                /// <summary>
                /// Widths computed in the last Paint; SelectObjectAtPoint repeats the layout from
                /// them, so clicks are matched against what was drawn. The array stays empty until
                /// the first paint, so earlier clicks select the component.
                /// </summary>
                private int[]? labelWidths;
                public GroupingsGlyph(SparklineUI chartUI)
                    : base(chartUI)
                {
                    labelWidths = new int[0];
                }

                /// <summary>
                /// Lays labels out left to right with a one-pixel gap between them. For example,
                /// with the inner area at x 10 and widths of 40 and 30, the labels start at 12 and
                /// 53 and the description at 84.
                /// </summary>
                public override void Paint(PaintEventArgs pe)
                {
                    Rectangle r = Bounds;

                    pe.Graphics.DrawRectangle(ChartUI.AdornerBorderPen, r);
                    r.Inflate(-2, -2);
                    pe.Graphics.FillRectangle(ChartUI.AdornerBackgroundBrush, r);

                    int selectedIndex;
                    string?[] labelValues = ChartUI.Designer.GetGroupingLabels(out selectedIndex);

                    Rectangle descriptionRect = r;
                    labelWidths = new int[0];

                    if (labelValues != null && labelValues.Length > 0)
                    {
                        labelWidths = ChartUI.GetItemWidths((int)r.Width, labelValues);
                        int left = r.Left + 2;
                        int top = r.Top + 2;
                        int height = r.Height - 4;
                        for (int i = 0; i < labelWidths.Length; ++i)
                        {
                            Rectangle labelRect = new Rectangle(left, top, labelWidths[i], height);

                            ControlPaint.DrawButton(pe.Graphics, labelRect, ButtonState.Flat);

                            if (selectedIndex == i)
                            {
                                pe.Graphics.DrawRectangle(ChartUI.SelectedAdornerPen, labelRect);
                            }

                            labelRect.Inflate(-ItemTextPadding.Width, -ItemTextPadding.Height);
                            pe.Graphics.DrawString(labelValues[i], ChartUI.AdornerFont, ChartUI.AdornerItemTextBrush, labelRect, ChartUI.HorizontalTextFormat);
                            left += labelWidths[i] + 1;
                        }

                        descriptionRect.X = left;
                        descriptionRect.Width = r.Width - (descriptionRect.Left - r.Left);
                    }

                    // Finally draw description.
                    descriptionRect.Height -= 2;
                    descriptionRect.X += 2;
                    descriptionRect.Width -= 4;
                    pe.Graphics.DrawString(Resources.GroupingGlyphValue, ChartUI.AdornerFont, ChartUI.AdornerTextBrush, descriptionRect, ChartUI.TextFormat);
                }

                public override void AddDataField(IDataFieldValueResolver resolver)
                {
                    string? datasetname;
                    // Group expressions are resolved without aggregation; the expression is
                    // appended and the dataset adopted in the same way as for the series value.
                    ExpressionInfo ei = resolver.ResolveDataFieldValue(ChartUI.Designer.ReportItem, false, false, out datasetname);
                    ChartUI.Designer.AddGroupingExpression(ei, datasetname);
                }

                #region IObjectSelector

                /// <summary>
                /// Replays the Paint layout with the same inset, start offset, height and one-pixel
                /// gaps, so the two must stay in step. The first label containing the point selects
                /// its grouping expression, and a miss selects the component.
                /// </summary>
                public override void SelectObjectAtPoint(System.Drawing.Point point)
                {
                    Rectangle r = Bounds;
                    r.Inflate(-2, -2);
                    int selectedIndex = -1;

                    int left = r.Left + 2;
                    int top = r.Top + 2;
                    int height = r.Height - 4;
                    for (int i = 0; i < labelWidths.Length; ++i)
                    {
                        Rectangle labelRect = new Rectangle(left, top, labelWidths[i], height);
                        if (labelRect.Contains(point))
                        {
                            selectedIndex = i;
                            break;
                        }
                        left += labelWidths[i] + 1;
                    }

                    if (selectedIndex >= 0)
                    {
                        ChartUI.SelectedItem = new SelectedObject(SelectedObjectType.GroupingExpression, selectedIndex);
                    }
                    else
                    {
                        ChartUI.SelectedItem = ChartUI.Designer.Component;
                    }
                }

                #endregion

                /// <summary>
                /// Same size as the series strip, but moved down by the item's height so it sits
                /// just below the item.
                /// </summary>
                public override Rectangle Bounds
                {
                    get
                    {
                        if (ChartUI.Designer == null) return Rectangle.Empty;
                        Rectangle r = DesignerHelpers.GetClientRectangle(ChartUI.Designer);
                        Rectangle result = new Rectangle(r.Left, r.Top, r.Width, ChartUI.DataAdornerHeight);
                        result.Y += r.Height;
                        return result;
                    }
                }
            }

            /// <summary>
            /// Which kind of strip item is selected.
            /// </summary>
            public enum SelectedObjectType
            {
                SeriesValue,
                GroupingExpression

            }

            /// <summary>
            /// Selection of a strip item: its type plus the grouping index, which is -1 for the
            /// series value.
            /// </summary>
            internal sealed class SelectedObject
            {
                public readonly SelectedObjectType SelectedType;
                public readonly int SelectedIndex;

                public SelectedObject(SelectedObjectType selectedType, int selectedIndex)
                {
                    SelectedType = selectedType;
                    SelectedIndex = selectedIndex;
                }
            }

            private ChartControlGlyph? _controlGlyph;
            private object? selectedItem;
            /// <summary>
            /// Selection shared by the glyphs, the label getters and the commands. It holds the
            /// component itself, a SelectedObject, or null after the strips are removed. Setting a
            /// different object repaints the chart. The comparison is by reference, so a new
            /// SelectedObject counts as different even when its type and index match.
            /// </summary>
            public object SelectedItem
            {
                get { return selectedItem; }
                private set
                {
                    if (selectedItem == value)
                        return;
                    selectedItem = value;
                    InvalidateChart();
                }
            }
        }
        #endregion
    }
}
