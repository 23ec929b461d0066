/*
 * Presents chart overlays in the property grid, one OverlayDesigner per Overlay model object. Each
 * designer registers the properties every overlay shares. It also registers a set that depends on
 * the overlay's type and axis, and rebuilds that set whenever either changes. The owning Plot is
 * held by both the designer and the collection: name uniqueness is checked against its overlays,
 * and its chart type and encodings decide how a reference line's value is edited.
 * OverlayCollection builds the designers and picks unused default names, and
 * OverlayCollectionEditor lists each item by its model name.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.ActiveReports.Design.Win.Internal;
using AxisType = GrapeCity.DataVisualization.Options.AxisType;
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    internal class OverlayDesigner : ItemDesignerBase<Overlay>
    {
        public OverlayDesigner(Overlay component, Plot parent) : base(component)
        {
            _parent = parent;
            // An unnamed overlay is named from its 1-based position in the plot's list, so the
            // third overlay (index 2) becomes "Overlay3"; if it is not in the list yet, IndexOf
            // gives -1 and the name is "Overlay0".
            if (string.IsNullOrEmpty(component.Name))
            {
                Collection<Overlay> overlays = parent.Config.Overlays;
                component.Name = $"Overlay{overlays.IndexOf(component) + 1}";
            }
            AddProperty(this, x => x.Type, Categories.General, new DescriptionAttribute(Resources.Ddr.Resources.DvOverlayType), new TypeConverterAttribute(typeof(OverlayTypeConverter)));
            AddProperty(component, x => x.Display, Categories.General, new DescriptionAttribute(Resources.Ddr.Resources.DvOverlayDisplayType));
            LineStyle = new LineStyleDesigner(component.Style, false, false, false);
            AddProperty(this, x => x.LineStyle, Categories.Appearance);
            AddProperty(this, x => x.Name, Categories.General, new TypeConverterAttribute(typeof(NameConverter)));
            // Runs after the shared properties are registered, so the type-specific rows are added
            // to them.
            ReInitUncommonOverlayProperties(component);
        }

        /// <summary>
        /// Every type-specific property name that the switch below adds by name is listed here, so
        /// each rebuild removes all of them before adding the ones the current type needs.
        /// </summary>
        private string[] _properties = {
            "Field",
            "Axis",
            "AggregateType",
            "LegendLabel",
            "BackgroundColor",
            "Start",
            "End",
            "Order",
            "Period",
            "DetailLevel",
            "DoubleValue",
            "StringValue",
            "ForwardForecastPeriod",
            "BackwardForecastPeriod",
            "Intercept",

        };

        /// <summary>
        /// Rebuilds the type-dependent part of the grid. It is called from the constructor and from
        /// the Type and Axis setters, so the visible rows always match the current type and axis.
        /// </summary>
        private void ReInitUncommonOverlayProperties(Overlay component)
        {
            // Removing first stops rows from an earlier type surviving a switch. Clearing
            // BackgroundColor leaves a style designer only while the type is ReferenceBand.
            _properties.ForEach(p => RemoveProperty(p));
            BackgroundColor = null;
            // Overlay types with no case here keep only the shared properties.
            switch (Component.Type)
            {
                case OverlayType.ReferenceLine:
                    // The value is edited as a number on the Y axis or on an XY chart, and as text
                    // otherwise; for example, an X-axis line on a Scatter plot with no category
                    // field and two fields in the first value encoding gets DoubleValue.
                    if (Component.Axis == AxisType.Y)
                        AddProperty(this, x => x.DoubleValue, Categories.Config, new DisplayNameAttribute("Value"), new DescriptionAttribute(Resources.Ddr.Resources.DvOverlayValue));
                    else if(IsXYChart(_parent)) AddProperty(this, x => x.DoubleValue, Categories.Config, new DisplayNameAttribute("Value"), new DescriptionAttribute(Resources.Ddr.Resources.DvOverlayValue));
                    else
                        AddProperty(this, x => x.StringValue, Categories.Config, new DisplayNameAttribute("Value"), new DescriptionAttribute(Resources.Ddr.Resources.DvOverlayValue));
                    AddProperty(this, x => x.Axis, Categories.Config, new DescriptionAttribute(Resources.Ddr.Resources.ResourceManager.GetString("DvOverlayAxis")));
                    InitFieldProp(component);
                    InitProperties(component, new[] { "AggregateType", "LegendLabel", "DetailLevel" });
                    break;
                case OverlayType.ReferenceBand:
                    AddProperty(this, x => x.Axis, Categories.Config, new DescriptionAttribute(Resources.Ddr.Resources.ResourceManager.GetString("DvOverlayAxis")));
                    InitProperties(component, new[] { "Start", "End"});
                    BackgroundColor = new StyleDesigner(component.Style, new[] { Styles.BackgroundColor }, false);
                    GrabProperties(BackgroundColor);
                    break;
                case OverlayType.MovingAverageTrendline:
                case OverlayType.CumulativeMovingAverageTrendline:
                case OverlayType.ExponentialMovingAverageTrendline:
                case OverlayType.WeightedMovingAverageTrendline:
                case OverlayType.MovingAnnualTotalTrendline:
                    InitFieldProp(component);
                    InitProperties(component, new[] { "Period", "LegendLabel", "DetailLevel" });
                    break;
                case OverlayType.FourierTrendline:
                    InitFieldProp(component);
                    InitProperties(component, new[] { "Order", "BackwardForecastPeriod", "ForwardForecastPeriod", "LegendLabel", "DetailLevel" });
                    break;
                case OverlayType.PolynomialTrendline:
                    InitFieldProp(component);
                    InitProperties(component, new[] { "Intercept", "Order", "BackwardForecastPeriod", "ForwardForecastPeriod", "LegendLabel", "DetailLevel" });
                    break;
                case OverlayType.LinearTrendline:
                case OverlayType.ExponentialTrendline:
                    InitFieldProp(component);
                    InitProperties(component, new[] { "Intercept", "BackwardForecastPeriod", "ForwardForecastPeriod", "LegendLabel", "DetailLevel" });
                    break;
                case OverlayType.PowerTrendline:
                case OverlayType.LogarithmicTrendline:
                    InitFieldProp(component);
                    InitProperties(component, new[] { "BackwardForecastPeriod", "ForwardForecastPeriod", "LegendLabel", "DetailLevel" });
                    break;
            }
        }

        private void InitProperties(Overlay component, string[] properties)
        {
            // Each name is bound to the model property of that name, and its description comes
            // from the resource key "DvOverlay" plus the name, so "Period" reads
            // "DvOverlayPeriod".
            properties.ForEach(p => AddProperty(component, p, null, null, Categories.Config, new DescriptionAttribute(Resources.Ddr.Resources.ResourceManager.GetString("DvOverlay" + p))));
        }

        private void InitFieldProp(Overlay component)
        {
            AddProperty(component, x => x.Field, Categories.Config, new DescriptionAttribute(Resources.Ddr.Resources.ResourceManager.GetString("DvOverlayFieldName")), new TypeConverterAttribute(typeof(DvChartOverlayFieldConverter)));
        }

        public StyleDesigner BackgroundColor { get; set; }

        public string Name
        {
            get { return Component.Name; }
            set
            {
                // A name with leading or trailing spaces, such as " Trend", is silently ignored
                // and the old name stays.
                if (value != value.Trim()) return; //can't start or end with spaces 
                if (_parent != null)
                    foreach (Overlay overlay in _parent.Config.Overlays)
                    {
                        // Every overlay of the parent plot is compared, and a match raises an
                        // exception carrying the not-unique-name message instead of assigning.
                        if (overlay.Name == value)
                            throw new Exception(Resources.Ddr.Resources.NotUniqueItemName);
                    }
                Component.Name = value;
            }
        }

        /// <summary>
        /// RefreshProperties.All makes the property grid query the whole property set again, so
        /// rows added or removed by the rebuild show up right away.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        public OverlayType Type
        {
            get { return Component.Type; }
            set
            {
                Component.Type = value;
                ReInitUncommonOverlayProperties(Component);
            }
        }

        public Plot Parent
        {
            get { return _parent; }
        }

        public string StringValue
        {
            // StringValue and DoubleValue share the single Component.Value; whichever setter ran
            // last decides what is stored.
            get => Component.Value?.ToString();
            set => Component.Value = value.ToString();
        }

        public double? DoubleValue
        {
            // Returns null unless the stored value is a double, so a value stored as the text "5"
            // reads back as null here.
            get => Component.Value is double ? (double)Component.Value : (double?)null;
            set => Component.Value = value;
        }

        [RefreshProperties(RefreshProperties.All)]
        public AxisType Axis
        {
            get { return Component.Axis; }
            set
            {
                Component.Axis = value;
                ReInitUncommonOverlayProperties(Component);
            }
        }
        public LineStyleDesigner LineStyle { get; private set; }

        public override string ToString() { return Name; }

        private Plot _parent;

        /// <summary>
        /// An XY chart needs all three checks to pass: the plot is one of six scatter, bubble or
        /// line types, it has no category field, and its first value encoding holds exactly two
        /// fields (one for X, one for Y).
        /// </summary>
        public bool IsXYChart(Plot plot)
        {
            if (plot.PlotChartType == PlotChartType.RadarBubble || plot.PlotChartType == PlotChartType.Bubble ||
                plot.PlotChartType == PlotChartType.RadarScatter || plot.PlotChartType == PlotChartType.Scatter || plot.PlotChartType == PlotChartType.Line || plot.PlotChartType == PlotChartType.RadarLine)
                if (plot.Encodings.Category.GetFieldItems().Count() == 0 && plot.Encodings.Values.Count > 0 && plot.Encodings.Values[0].GetFieldItems().Count() == 2)
                    return true;

            return false;

        }
    }

    internal sealed class OverlayCollection: DesignCollection<Overlay, OverlayDesigner>
    {
        public OverlayCollection(Collection<Overlay> components, Plot parent)
        {
            _parent = parent;
            // _parent is set before Initialize, so any designer created through CreateDesigner
            // during initialization already gets the plot.
            Initialize(components);
        }

        protected override Overlay CreateItem(Type type)
        {
            var name = _overlayName; 
            // Tries Overlay1 through Overlay(Count+1) and keeps the first name no item uses. For
            // example, with Overlay1 and Overlay3 present, it yields Overlay2. Count items can
            // take at most Count of these names, so one is always free.
            for (int i = 1; i <= Count + 1; i++)
            {
                name = _overlayName + i.ToString();
                if (this.All(overlay => overlay.Component.Name != name)) 
                    break;
            }
            return new Overlay() { Name = name };
        }

        public override OverlayDesigner CreateDesigner(Overlay component)
        {
            return new OverlayDesigner(component, _parent);
        }

        private Plot _parent;
        private string _overlayName = "Overlay"; 
    }

    internal sealed class OverlayCollectionEditor : GrapeCity.ActiveReports.Design.Win.Internal.ReportCollectionEditor
    {
        public OverlayCollectionEditor(Type type)
            : base(type)
        {
        }

        /// <summary>
        /// The editor's list shows the overlay's model name, and null for any value that is not an
        /// OverlayDesigner.
        /// </summary>
        protected override string GetDisplayText(object value)
        {
            OverlayDesigner overlay = value as OverlayDesigner;
            return overlay?.Component.Name;
        }
    }
}
