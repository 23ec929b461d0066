/*
 * Exposes one chart legend (color, size or shape) to the designer's property grid and keeps the
 * grid in step with the legend mode. Initialize registers the property set. It adds a Field entry
 * only for custom legends outside gauge plots, icon color for size and shape legends, and a range
 * collection for size legends. Reading and writing Mode add or remove the Field entry at run time,
 * then refresh the grid found through the owning chart designer, so the shown properties follow
 * the mode. The legend title goes through the report's localization helpers, falling back to the
 * parent plot's matching series title.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Designers.Converters;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Rdl;
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Linq.Expressions;
using System.Windows.Forms;
using GrapeCity.ActiveReports.PageReportModel;
using Ddr = GrapeCity.ActiveReports.Design.Resources.Ddr.Resources;
using ExpressionInfo = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;
using ExpressionInfoStaticClass =
    GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;
using ResourcesCommon = GrapeCity.ActiveReports.Design.Resources.CommonResources;
using PropertyItemProvider = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.PropertyItemProvider;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    /// <summary>
    /// The class pairs a LegendSeries component with the plot that owns it; title, mode rules and
    /// the legend's default title all consult that plot.
    /// </summary>
    [TypeConverter(typeof(PlotVisibilityConverter))]
    internal class LegendSeriesDesigner : DvChartPartDesigner<LegendSeries>, IPlotItem
    {
        /// <summary>
        /// Chart designer passed to the constructor; its component's site is where this class looks
        /// for the PropertyGrid to refresh after the Field entry is added or removed. When
        /// Initialize is called on its own this stays null and the refresh is skipped.
        /// </summary>
        private DvChartDesigner designer;

        /// <summary>
        /// Assigned in Initialize; Title and Mode read its type, series, name and groupings, so it
        /// must be set before those members are used.
        /// </summary>
        public Plot ParentPlot { get; private set; }

        public LegendSeriesDesigner(LegendSeries legendSeries, Core.ReportItems.Chart.Definition.Chart parent, Plot plot, DvChartDesigner superParentDesigner)
        {
            // Initialize runs before the chart designer is stored, so nothing it does may rely on
            // that field; the chart designer's verb collection is passed on to the base
            // initialization.
            Initialize(legendSeries, parent, plot, superParentDesigner.Verbs);
            this.designer = superParentDesigner;
        }

        public void Initialize(LegendSeries legendSeries, Core.ReportItems.Chart.Definition.Chart parent, Plot plot, DesignerVerbCollection designerVerbs)
        {
            Initialize(legendSeries, parent, designerVerbs);
            this.ParentPlot = plot;

            ComponentProperty(x => x.Action, Categories.Common, new
                EditorAttribute(typeof(LegendActionUITypeEditor), (typeof(UITypeEditor))),
                new DescriptionAttribute(Ddr.LegendSeriesDesigner_Action_Description),
                new TypeConverterAttribute(typeof(ActionRootConverter)));

            // Properties for legends with ExpressionInfo based fields
            if (plot.Type != PlotType.Gauge && this.Component.Mode == LegendMode.Custom)
            {
                // Field is registered here only when the mode is already Custom and the plot is
                // not a gauge; later switches to or from Custom are handled by the Mode setter
                // through AddCustomField and RemoveField.
                AddProperty(this, (x => x.Field), Categories.Common,
                    new TypeConverterAttribute(typeof(FieldsListVariantExpressionInfoConverter)),
                    new DisplayNameAttribute(Ddr.LegendSeriesDesigner_Field_DisplayName),
                    new DescriptionAttribute(Ddr.LegendSeriesDesigner_Field_Description));
            }

            // Mode is registered on this designer's wrapper property, not on the component. Edits
            // therefore go through the setter that maintains the Field entry, and reads go through
            // the getter that may force None.
            AddProperty(this, (x => x.Mode), Categories.Common,
                new DisplayNameAttribute(Ddr.LegendSeriesDesigner_Mode_DisplayName),
                new DescriptionAttribute(Ddr.LegendSeriesDesigner_Mode_Description),
                new TypeConverterAttribute(typeof(LegendModeConverter)));

            AddProperty(this, (x => x.Title), Categories.Appearance);
            ComponentProperty(x => x.Orientation, Categories.Appearance,
                new DisplayNameAttribute(Ddr.LegendSeriesDesigner_Orientation_DisplayName),
                new DescriptionAttribute(Ddr.LegendSeriesDesigner_Orientation_Description));

            ComponentProperty(x => x.Position, Categories.Appearance,
                new DisplayNameAttribute(Ddr.LegendSeriesDesigner_Position_DisplayName),
                new DescriptionAttribute(Ddr.LegendSeriesDesigner_Position_Description));

            ComponentProperty(x => x.Hidden, Categories.Appearance,
                new DisplayNameAttribute(Ddr.PropertyHidden),
                new DescriptionAttribute(Ddr.LegendSeriesDesigner_Hidden_Description));

            ComponentProperty(m => m.MaxHeight, Categories.Appearance,
                new DisplayNameAttribute(Ddr.LegendSeriesDesigner_MaxHeight_DisplayName),
                new DescriptionAttribute(Ddr.LegendSeriesDesigner_MaxHeight_Description),
                new TypeConverterAttribute(typeof(PercentageConverter)));

            ComponentProperty(m => m.MaxWidth, Categories.Appearance,
                new DisplayNameAttribute(Ddr.LegendSeriesDesigner_MaxWidth_DisplayName),
                new DescriptionAttribute(Ddr.LegendSeriesDesigner_MaxWidth_Description),
                new TypeConverterAttribute(typeof(PercentageConverter)));


            // if SizeLegendSeries
            if (legendSeries is SizeLegendSeries)
            {
                // Size and shape legends each get an IconColor property typed as a Color
                // expression. It has an empty-string expression default, a color standard-values
                // converter wrapped for expressions, and a color editor. The cast inside the
                // lambda holds only because of the type check above.
                this.ComponentProperty(x => ((SizeLegendSeries)x).IconColor, Categories.Appearance,
                    new DisplayNameAttribute(Ddr.LegendSeriesDesigner_IconColor_DisplayName),
                    new DescriptionAttribute(Ddr.LegendSeriesDesigner_IconColor_Description),
                    Attributes.Get<ExpressionBaseTypeAttribute>(typeof(Color)),
                    Attributes.Get<object, DefaultValueAttribute>(ExpressionInfoStaticClass.EmptyString),
                    Attributes.Get<TypeConverterAttribute>(typeof(WrappedExpressionConverter<ColorStandardValuesConverter>)),
                    Attributes.Get<EditorAttribute>(typeof(ColorTypeEditor)));
            }
            
            if (legendSeries is ShapeLegendSeries)
            {
                this.ComponentProperty(x => ((ShapeLegendSeries)x).IconColor, Categories.Appearance,
                    new DisplayNameAttribute(Ddr.LegendSeriesDesigner_IconColor_DisplayName),
                    new DescriptionAttribute(Ddr.LegendSeriesDesigner_IconColor_Description),
                    Attributes.Get<ExpressionBaseTypeAttribute>(typeof(Color)),
                    Attributes.Get<object, DefaultValueAttribute>(ExpressionInfoStaticClass.EmptyString),
                    Attributes.Get<TypeConverterAttribute>(typeof(WrappedExpressionConverter<ColorStandardValuesConverter>)),
                    Attributes.Get<EditorAttribute>(typeof(ColorTypeEditor)));
            }

            // Text and title styles expose only color, font and text decoration from their style
            // objects.
            TextStyle = new StyleDesignerEx(legendSeries.TextStyle, new[] { Styles.Color, Styles.Font, Styles.TextDecoration });
            AddProperty(this, (x => x.TextStyle), Categories.Appearance);

            TitleStyle = new StyleDesignerEx(legendSeries.TitleStyle, new[] { Styles.Color, Styles.Font, Styles.TextDecoration });
            AddProperty(this, (x => x.TitleStyle), Categories.Appearance);

            // Border and padding both wrap the legend's own Style object.
            this.Border = new LineStyleDesigner(legendSeries.Style, false, false, false);
            AddProperty(this, (x => x.Border), Categories.Appearance);

            this.BackgroundColor = new StyleDesigner(this.Component.Style, new[] { Styles.BackgroundColor }, false);
            // Unlike Border and Padding, the background color designer is not added as a property
            // of its own; GrabProperties is called on it instead.
            GrabProperties(this.BackgroundColor);

            Padding = new PaddingDesigner(legendSeries.Style);
            AddProperty(this, (x => x.Padding), Categories.Appearance,
                new DefaultValueAttribute(PaddingDesigner.DefaultPadding),
                new TypeConverterAttribute(typeof(PaddingItemDesignerConverter)));

            if (legendSeries is SizeLegendSeries sizeLegendSeries)
            {
                // Only size legends get a Ranges collection, edited with the range collection
                // editor; for other legends Ranges stays null.
                this.Ranges = new RangeOptionCollection(sizeLegendSeries);
                AddProperty(this, (x => x.Ranges), Categories.Appearance,
                    new EditorAttribute(typeof(RangeOptionCollectionEditor), typeof(UITypeEditor)),
                    new DisplayNameAttribute(Ddr.LegendSeriesDesigner_Ranges_DisplayName),
                    new DescriptionAttribute(Ddr.LegendSeriesDesigner_Ranges_Description));
            }
        }

        public ExpressionInfo Title
        {
            get
            {
                // The root component is resolved through the parent's site; outside a hosted page
                // report, report is null and defaultTitle is still passed to the lookup.
                var pageReport = (Parent.Site?.GetService(typeof(IDesignerHost)) as IDesignerHost)?.RootComponent as PageReport;
                // The default comes from the plot series matching the legend type: Color uses
                // ColorSeries, Size uses SizeSeries and any other type ShapeSeries.
                var defaultTitle = LegendType == LegendType.Color ? ParentPlot.ColorSeries.Title : LegendType == LegendType.Size ? ParentPlot.SizeSeries.Title : ParentPlot.ShapeSeries.Title;
                var report = pageReport?.Report;
                // The key joins plot name, legend type and "Title", looked up under the parent's
                // name. For a plot named Plot1 with a color legend it is "Plot1.Color.Title", and
                // ExpressionInfo.FromString converts a stored string.
                return DesignerHelpers.GetLocalizedValue<ExpressionInfo>(report, Parent.Name, $"{ParentPlot.Name}.{LegendType.ToString()}.Title", defaultTitle, ExpressionInfo.FromString);
            }
            set
            {
                var report = ((Parent.Site?.GetService(typeof(IDesignerHost)) as IDesignerHost)?.RootComponent as PageReport)?.Report;
                // When SetLocalizedValue returns false, the title is written instead to the plot
                // series that matches the legend type.
                if (!DesignerHelpers.SetLocalizedValue(report, Parent.Name, $"{ParentPlot.Name}.{LegendType.ToString()}.Title", value))
                {
                    switch (LegendType)
                    {
                        case LegendType.Color: ParentPlot.ColorSeries.Title = value;
                            break;
                        case LegendType.Size: ParentPlot.SizeSeries.Title = value;
                            break;
                        case LegendType.Shape: ParentPlot.ShapeSeries.Title = value;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// BackgroundColor, Border, Padding, TextStyle and TitleStyle are all assigned in
        /// Initialize; Ranges is assigned only for size legends.
        /// </summary>
        public StyleDesigner BackgroundColor { get; set; }
        public LineStyleDesigner Border { get; private set; }
        public PaddingDesigner Padding { get; set; }
        public StyleDesignerEx TextStyle { get; set; }
        public StyleDesignerEx TitleStyle { get; private set; }
        public RangeOptionCollection Ranges { get; private set; }

        /// <summary>
        /// Passes straight through to the component; its grid entry exists only while the mode is
        /// Custom.
        /// </summary>
        public ExpressionInfo Field
        {
            get { return this.Component.Field; }
            set { this.Component.Field = value; }
        }

        public LegendMode Mode
        {
            get
            {
                // Pie, pyramid and funnel plots allow series-group or custom legends only while
                // they have series groupings; gauge plots never allow them.
                bool mustBeNone = ParentPlot.Type == PlotType.Pie || ParentPlot.Type == PlotType.Pyramid || ParentPlot.Type == PlotType.Funnel;

                if (ParentPlot.Type == PlotType.Gauge &&
                    (this.Component.Mode == LegendMode.SeriesGroups || this.Component.Mode == LegendMode.Custom))
                {
                    // Reading Mode has side effects. It can reset the component to None, clear
                    // Field, raise a change notification and remove the Field entry, so
                    // SeriesGroups or Custom on a gauge plot is rewritten the first time Mode is
                    // read.
                    SetNoneAndRemove();
                }
                else if (mustBeNone && ParentPlot.SeriesGroupings.Count == 0 &&
                    (this.Component.Mode == LegendMode.SeriesGroups || this.Component.Mode == LegendMode.Custom))
                {
                    SetNoneAndRemove();
                }

                return this.Component.Mode;
            }

            set
            {
                // The component is updated before the Field entry is adjusted. Any mode other than
                // Custom, None included, empties Field and removes its grid entry; Custom adds the
                // entry again. Switching from Custom to SeriesGroups, for example, sets Field to
                // the empty expression and drops the property.
                this.Component.Mode = value;

                if (this.Component.Mode != LegendMode.Custom || this.Component.Mode == LegendMode.None)
                {
                    this.Component.Field = ExpressionInfoStaticClass.EmptyString;
                    RemoveField();
                }
                else
                {
                    AddCustomField();
                }
            }
        }

        private void SetNoneAndRemove()
        {
            // Called from the Mode getter when the plot type forbids the current mode. If the site
            // offers a change service, it is told that this designer changed, with no member or
            // values given.
            this.Component.Mode = LegendMode.None;
            this.Component.Field = ExpressionInfoStaticClass.EmptyString;
            (this.Site?.GetService(typeof(IComponentChangeService)) as IComponentChangeService)
                ?.OnComponentChanged(this, null, null, null);
            RemoveField();
        }

        private void RemoveField()
        {
            // The Field entry is removed by name; the grid is refreshed only when the chart
            // designer's site supplies a PropertyGrid.
            RemoveProperty("Field");
            var propertyGrid =
                this.designer?.Component?.Site?.GetService(typeof(PropertyGrid)) as PropertyGrid;
            if (propertyGrid != null) propertyGrid.Refresh();
        }

        private void AddCustomField()
        {
            // Registers Field again with the same converter and texts Initialize uses, then
            // refreshes the grid so the entry appears.
            AddProperty(this, (x => x.Field), Categories.Common,
                new TypeConverterAttribute(typeof(FieldsListVariantExpressionInfoConverter)),
                new DisplayNameAttribute(Ddr.LegendSeriesDesigner_Field_DisplayName),
                new DescriptionAttribute(Ddr.LegendSeriesDesigner_Field_Description));

            var propertyGrid = this.designer?.Component?.Site?.GetService(typeof(PropertyGrid)) as PropertyGrid;
            if (propertyGrid != null) propertyGrid.Refresh();
        }

        public LegendType LegendType
        {
            // Read-only view of the component's legend type; Title, the display name and the
            // Action editor all branch on it.
            get { return this.Component.LegendType; }
        }

        public void Clear()
        {
            // Action is replaced by a new Action and Field is emptied before Mode is set.
            // Assigning through the Mode property runs its setter, which also removes the Field
            // entry and refreshes the grid.
            Component.Action = new PageReportModel.Action();
            Component.Field = ExpressionInfoStaticClass.EmptyString;
            Mode = LegendMode.None;

            (this.Site?.GetService(typeof(IComponentChangeService)) as IComponentChangeService)
                ?.OnComponentChanged(this, null, null, null);
        }

        internal override string GetDisplayName()
        {
            // Joins the common legend label and the legend-type name with " - "; an unrecognized
            // legend type gives an empty name, so the text ends in " - ".
            return ResourcesCommon.DvChartLegend + " - " + GetLegendName();
        }

        private string GetLegendName()
        {
            switch (LegendType)
            {
                case LegendType.Color:
                    return Ddr.ColorLegendName;
                case LegendType.Shape:
                    return Ddr.ShapeLegendName;
                case LegendType.Size:
                    return Ddr.SizeLegendName;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Modal editor for the Action property. Rather than editing the value itself, it runs the
        /// provider's Edit command on the legend's parent chart and then returns an action.
        /// </summary>
        private class LegendActionUITypeEditor : UITypeEditor
        {
            public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) => UITypeEditorEditStyle.Modal;

            public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
            {
                // Without a context, or when the edited instance is not a component, editing falls
                // back to the base editor.
                if (context == null)
                {
                    return base.EditValue(context, provider, value);
                }

                if (context.Instance == null || !(context.Instance is IComponent))
                {
                    return base.EditValue(context, provider, value);
                }

                // The provider is created from the edited instance, and its current component must
                // be a legend designer; anything else throws.
                var propertyItemProvider = PropertyItemProvider.Create((IComponent)context.Instance);
                ICollection selection = null;
                if (!(propertyItemProvider.CurrentComponent is LegendSeriesDesigner legendSeriesDesigner))
                {
                    throw new Exception("Invalid current component.");
                }

                // The command receives the chart parent and a one-item collection holding this
                // legend's type, so the edit targets this legend kind.
                propertyItemProvider.ExecuteCommand(ComponentCommand.Edit, legendSeriesDesigner.Parent, (ICollection)(new[]{legendSeriesDesigner.LegendType}) , out selection);

                // If the edited instance is a ReportItem, its Action is returned; otherwise the
                // original value comes back unchanged.
                var item = context.Instance as ReportItem;
                if (item == null)
                    return value;

                return item.Action;
            }
        }
    }
}
