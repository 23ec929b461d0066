/*
 * Builds the property-grid view of a plot's configuration. Most PlotConfig members are registered
 * directly through ComponentProperty. The nested parts are wrapped in their own designers: bar
 * line style, bar settings, rules, overlays, gauge pointers and custom labels, each built from the
 * owning Plot, and some also from the report item. Background color is routed to the config's
 * style, and changing UnpivotData raises an event for listeners. A nested type editor opens the
 * report designer's Edit command for the plot's parent instead of editing an action value inline.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Designers.Converters;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Rdl;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    internal sealed class PlotConfigDesigner : ItemDesignerBase<PlotConfig>, IReportItemChild
    {
        public PlotConfigDesigner(PlotConfig component, ReportItem parent,Plot plotComponent)
            : base(component)
        {
            Parent = parent;
            ComponentProperty(x => x.BarLines, Categories.Config);
            //Bar Lines Style
            BarLineStyle = new LineStyleDesigner(component.BarLineStyle, true, true, false);
            AddProperty(this, x => x.BarLineStyle, Categories.Config, new DescriptionAttribute(Resources.Ddr.Resources.PropertyBarLinesStyleDescription));

            ComponentProperty(x => x.ClippingMode, Categories.Config);
            ComponentProperty(x => x.InnerRadius, Categories.Config, new TypeConverterAttribute(typeof(InnerRadiusConverter)));
            ComponentProperty(x => x.LineAspect, Categories.Config);
            ComponentProperty(x => x.Offset, Categories.Config, new TypeConverterAttribute(typeof(PercentageConverter)), new DescriptionAttribute(Resources.Ddr.Resources.PropertyPlotOffestDescription));
            ComponentProperty(x => x.SwapAxes, Categories.Config);
            ComponentProperty(x => x.Radial, Categories.Config);
            ComponentProperty(x => x.ShowNulls, Categories.Config);
            ComponentProperty(x => x.StartAngle, Categories.Config);
            ComponentProperty(x => x.Sweep, Categories.Config);
            ComponentProperty(x => x.Opacity, Categories.Config, new TypeConverterAttribute(typeof(PercentageValueConverter)), new DescriptionAttribute(Resources.Ddr.Resources.PropertyPlotOpacityDescription));
            ComponentProperty(x => x.SymbolOpacity, Categories.Config, new TypeConverterAttribute(typeof(PercentageConverter)), new DisplayNameAttribute(Resources.Ddr.Resources.PropertyPlotSymbolOpacityName), new DescriptionAttribute(Resources.Ddr.Resources.PropertyPlotSymbolOpacityDescription));
            ComponentProperty(x => x.SymbolSize, Categories.Config, new DisplayNameAttribute(Resources.Ddr.Resources.PropertyPlotSymbolSizeName), new DescriptionAttribute(Resources.Ddr.Resources.PropertyPlotSymbolSizeDescription));
            ComponentProperty(x => x.Action, Categories.Common, new EditorAttribute(typeof(PlotActionUITypeEditor), typeof(UITypeEditor)), new TypeConverterAttribute(typeof(ActionRootConverter)));

            Bar = new BarDesigner(component.Bar);
            // The Bar designer is always created, but it appears in the grid only for Category
            // plots.
            if (plotComponent.PlotChartType == PlotChartType.Category)
                AddProperty(this, x => x.Bar, Categories.Design);

            // Background color is an expression that defaults to the empty expression. It is typed
            // as Color, so it gets the color converter and color editor.
            AddProperty(this, x => x.BackgroundColor, Categories.Appearance,
                Attributes.Get<object, DefaultValueAttribute>(Enterprise.Data.Expressions.ExpressionInfo.EmptyString),
                Attributes.Get<ExpressionBaseTypeAttribute>(typeof(Color)),
                Attributes.Get<TypeConverterAttribute>(typeof(BaseStyleConverter<ColorStandardValuesConverter>)),
                Attributes.Get<EditorAttribute>(typeof(ColorTypeEditor2)),
                new DescriptionAttribute(Resources.Ddr.Resources.PropertyPlotBackgroundColorDescription));

            // Rules and Overlays need only the plot, while Pointers and CustomLabels also receive
            // the report item, for their own designers.
            Rules = new RuleCollection(component.Rules, plotComponent);
            Overlays = new OverlayCollection(component.Overlays, plotComponent);
            Pointers = new PointerCollection(component.Pointers, parent, plotComponent);
            AddProperty(this, x => x.Pointers, Categories.Config,
                new EditorAttribute(typeof(PointerCollectionEditor), typeof(UITypeEditor)), new DisplayNameAttribute(Resources.Ddr.Resources.PropertyPlotGaugePointersName), new DescriptionAttribute(Resources.Ddr.Resources.PropertyPlotGaugePointersDescription));
            CustomLabels = new LabelsCollection(component.CustomLabels, parent, plotComponent);
            AddProperty(this, x => x.CustomLabels, Categories.Config, new EditorAttribute(typeof(LabelsCollectionEditor), typeof(UITypeEditor)), new DisplayNameAttribute(Resources.Ddr.Resources.PropertyPlotGaugeLabelsName), new DescriptionAttribute(Resources.Ddr.Resources.PropertyPlotGaugeLabelsDescription));
            AddProperty(this, x => x.Rules, Categories.Config, new EditorAttribute(typeof(RuleCollectionEditor), typeof(UITypeEditor)), new DescriptionAttribute(Resources.Ddr.Resources.PropertyPlotRulesDescription));
            AddProperty(this, x => x.Overlays, Categories.Config, new EditorAttribute(typeof(OverlayCollectionEditor), typeof(UITypeEditor)), new DescriptionAttribute(Resources.Ddr.Resources.DvOverlays));
            AddProperty(this, x => x.UnpivotData, Categories.Config, new DescriptionAttribute(Resources.Ddr.Resources.DvUnpivotData));
        }

        /// <summary>
        /// Raised by the UnpivotData setter after the model value has changed.
        /// </summary>
        internal event EventHandler OnUnpivotDataChanged;

        public bool UnpivotData
        {
            get { return Component.UnpivotData; }
            set
            {
                Component.UnpivotData = value;
                // The model is updated before notifying, so handlers read the new value.
                OnUnpivotDataChanged.Invoke(this, EventArgs.Empty);
            }
        }


        #region Public Properties
        public LineStyleDesigner BarLineStyle { get; private set; }

        public ReportItem Parent { get; }

        public BarDesigner Bar { get; }

        public RuleCollection Rules { get; }

        public OverlayCollection Overlays { get; }

        public PointerCollection Pointers { get; }

        public LabelsCollection CustomLabels { get; }

        /// <summary>
        /// Reads and writes the config's Style object directly; it has no backing field of its own.
        /// </summary>
        public ExpressionInfo BackgroundColor
        {
            get
            {
                return Component.Style.BackgroundColor;
            }
            set
            {
                Component.Style.BackgroundColor = value;
            }
        }
        /// <summary>
        /// Opens a modal edit of the whole plot item through the designer command, rather than an
        /// inline value editor.
        /// </summary>
        class PlotActionUITypeEditor : UITypeEditor
        {
            public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
            {
                return UITypeEditorEditStyle.Modal;
            }

            public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
            {
                // Without a context, or with an instance that is not an IComponent, the base
                // UITypeEditor behavior applies and the value comes back unchanged.
                if (context == null)
                {
                    return base.EditValue(context, provider, value);
                }
                if (context.Instance == null || !(context.Instance is IComponent))
                {
                    return base.EditValue(context, provider, value);
                }

                var propertyItemProvider = PropertyItemProvider.Create((IComponent)context.Instance);
                System.Collections.ICollection selection = null;
                var desCategory = propertyItemProvider.CurrentComponent as PlotDesigner;
                if (desCategory == null)
                {
                    // The command needs the plot designer's parent, so a selection that is not a
                    // PlotDesigner is rejected.
                    throw new Exception("Invalid current component.");
                }

                // The selection returned by the command is not used afterwards.
                propertyItemProvider.ExecuteCommand(ReportDesignerCommands.Edit, desCategory.Parent, new int[1], out selection);

                // After the edit, the instance's current Action is returned when it is a
                // ReportItem, so the grid picks up changes the command made; otherwise the
                // incoming value is returned unchanged.
                var originalReportProps = context.Instance as ReportItem;
                if (originalReportProps == null)
                {
                    return value;
                }
                else
                {
                    return originalReportProps.Action;
                }
            }

        }

        #endregion
    }


}
