/*
 * Exposes one chart overlay definition as an editable set of designer properties. The constructor
 * names an unnamed overlay, registers the properties every overlay has (Type, Display, LineStyle,
 * Name), and then calls ReInitUncommonOverlayProperties. That method clears every type-specific
 * property and adds back only those that fit the current OverlayType. Setting Type or Axis runs
 * that step again, and RefreshProperties.All makes the grid reload. OverlayCollection gives new
 * overlays the first free "OverlayN" name and wraps each one in a designer bound to the same plot.
 * OverlayCollectionEditor lists items by their overlay name.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Res = GrapeCity.ActiveReports.Design.Resources.Ddr.Resources;
using Definition = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;


namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    internal class OverlayDesigner : ItemDesignerBase<Overlay>, IPlotItem
    {
        /// <summary>
        /// The plot whose Config.Overlays holds this overlay and its siblings. It is read for
        /// default naming and the name uniqueness check. The constructor reads parent.Config
        /// without a null check, so it needs a plot.
        /// </summary>
        private readonly Definition.Plot _parent;

        public Definition.Plot ParentPlot => _parent;
        /// <summary>
        /// Every property name that some overlay type may add, including Field and Axis. The whole
        /// list is removed before the properties for a type are added back.
        /// </summary>
        private readonly string[] _properties = new string[]
        {
            nameof(Field),
            nameof(Axis),
            nameof(AggregateType),
            nameof(LegendLabel),
            nameof(BackgroundColor),
            nameof(Start),
            nameof(End),
            nameof(Order),
            nameof(Period),
            nameof(Value),
            nameof(DetailLevel),
            nameof(DoubleValue),
            nameof(StringValue),
            nameof(ForwardForecastPeriod),
            nameof(BackwardForecastPeriod),
            nameof(Intercept)
        };

        public OverlayDesigner(Overlay overlay, Definition.Plot parent) : base(overlay)
        {
            _parent = parent;

            // An unnamed overlay is named from its 1-based position in the plot's list, so the
            // third overlay becomes "Overlay3". An overlay not in the list gets IndexOf -1, which
            // gives "Overlay0".
            if (string.IsNullOrEmpty(overlay.Name))
            {
                var overlays=parent.Config.Overlays;
                overlay.Name = string.Format("Overlay{0}", overlays.IndexOf(overlay)+1);
            }

            AddProperty<OverlayDesigner>(this, x => x.Type,
                Categories.General,
                new DescriptionAttribute(Res.OverlayDesigner_Type_Description),
                new TypeConverterAttribute(typeof(OverlayTypeConverter)));

            AddProperty(overlay, x => x.Display,
               Categories.General,
               new DescriptionAttribute(Res.OverlayDesigner_DisplayType_Description));

            // The line style designer has to exist before the LineStyle property that exposes it
            // is registered.
            LineStyle = new LineStyleDesigner(overlay.Style, false, false, false);

            AddProperty<OverlayDesigner>(this, x => x.LineStyle, Categories.Appearance);
            AddProperty<OverlayDesigner>(this, x => x.Name,
                Categories.General,
                new TypeConverterAttribute(typeof(NameConverter)));

            // Type-specific properties are added last, after the ones shared by all overlay types.
            ReInitUncommonOverlayProperties(overlay);
        }

        private void ReInitUncommonOverlayProperties(Overlay overlay)
        {
            // Clearing first keeps properties from a previous type out of the grid after the type
            // changes.
            CollectionHelper.ForEach(_properties, x => RemoveProperty(x));

            // Only ReferenceBand rebuilds a background color designer, so every other type leaves
            // this null.
            this.BackgroundColor = null;

            switch (Component.Type)
            {
                // A reference line takes a fixed Value on a chosen Axis, computed from Field with
                // an aggregate.
                case OverlayType.ReferenceLine:
                    {
                        ComponentProperty(x => x.Value,
                            Categories.Config,
                            new DescriptionAttribute(Res.OverlayDesigner_Value_Description));
                        AddProperty<OverlayDesigner>(this, x => x.Axis,
                            Categories.Config,
                            new DescriptionAttribute(Res.OverlayDesigner_Axis_Description));

                        InitFieldProp(overlay);

                        InitProperties(overlay, new string[]{
                            nameof(AggregateType),
                            nameof(LegendLabel),
                            nameof(DetailLevel)});
                    }
                    break;
                // A reference band spans Start to End on an axis and shows the style's background
                // color. GrabProperties pulls that property from the StyleDesigner into this one.
                case OverlayType.ReferenceBand:
                    {
                        AddProperty<OverlayDesigner>(this, x => x.Axis,
                            Categories.Config,
                            new DescriptionAttribute(Res.OverlayDesigner_Axis_Description));

                        InitProperties(overlay, new string[]{
                            nameof(Start),
                            nameof(End)});

                        BackgroundColor = new StyleDesigner(overlay.Style, new[] { Styles.BackgroundColor }, false);
                        GrabProperties(BackgroundColor);
                    }
                    break;
                // Moving-average style trendlines share Field, Period, LegendLabel and
                // DetailLevel.
                case OverlayType.MovingAverageTrendline:
                case OverlayType.CumulativeMovingAverageTrendline:
                case OverlayType.ExponentialMovingAverageTrendline:
                case OverlayType.WeightedMovingAverageTrendline:
                case OverlayType.MovingAnnualTotalTrendline:
                    {
                        InitFieldProp(overlay);
                        InitProperties(overlay, new string[]{
                            nameof(Period),
                            nameof(LegendLabel),
                            nameof(DetailLevel)})
                        ;
                    }
                    break;
                // Fourier adds Order and the backward and forward forecast periods.
                case OverlayType.FourierTrendline:
                    {
                        InitFieldProp(overlay);

                        InitProperties(overlay, new string[]{
                            nameof(Order),
                            nameof(BackwardForecastPeriod),
                            nameof(ForwardForecastPeriod),
                            nameof(LegendLabel),
                            nameof(DetailLevel)});

                    }
                    break;
                // Polynomial is the only type with both Intercept and Order.
                case OverlayType.PolynomialTrendline:
                    {
                        InitFieldProp(overlay);

                        InitProperties(overlay, new string[]{
                            nameof(Intercept),
                            nameof(Order),
                            nameof(BackwardForecastPeriod),
                            nameof(ForwardForecastPeriod),
                            nameof(LegendLabel),
                            nameof(DetailLevel)});

                    }
                    break;
                // Linear and exponential trendlines take Intercept but no Order.
                case OverlayType.LinearTrendline:
                case OverlayType.ExponentialTrendline:
                    {
                        InitFieldProp(overlay);

                        InitProperties(overlay, new string[]{
                            nameof(Intercept),
                            nameof(BackwardForecastPeriod),
                            nameof(ForwardForecastPeriod),
                            nameof(LegendLabel),
                            nameof(DetailLevel)});

                    }
                    break;
                // Power and logarithmic trendlines take only the forecast periods besides the
                // common ones.
                case OverlayType.PowerTrendline:
                case OverlayType.LogarithmicTrendline:
                    {
                        InitFieldProp(overlay);

                        InitProperties(overlay, new string[]{
                            nameof(BackwardForecastPeriod),
                            nameof(ForwardForecastPeriod),
                            nameof(LegendLabel),
                            nameof(DetailLevel)});

                    }
                    break;
                // Any other type keeps only the properties the constructor registered.
                default: return;
            }
        }

        /// <summary>
        /// The description resource key is built from the property name, so "Period" looks up
        /// "OverlayDesigner_Period_Description". If no such resource exists, GetString returns
        /// null.
        /// </summary>
        private void InitProperties(Overlay overlay, string[] properties)
        {
            CollectionHelper.ForEach(properties, p => AddProperty(overlay, p, null, null,
                   Categories.Config,
                   new DescriptionAttribute(Res.ResourceManager.GetString($"OverlayDesigner_{p}_Description"))));
        }

        /// <summary>
        /// Field gets its value choices from DvChartOverlayFieldConverter.
        /// </summary>
        private void InitFieldProp(Overlay overlay)
        {
            AddProperty(overlay, x => x.Field,
                Categories.Config,
                new DescriptionAttribute(Res.OverlayDesigner_Field_Description),
                new TypeConverterAttribute(typeof(DvChartOverlayFieldConverter)));
        }

        /// <summary>
        /// Holds a value only while Type is ReferenceBand.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public StyleDesigner BackgroundColor { get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string Name
        {
            get => Component.Name;
            set
            {
                // A name with leading or trailing whitespace is ignored without error.
                if (value != value.Trim())
                {
                    return;
                }

                var plot = _parent;
                if (plot != null)
                {
                    // The check also compares against this overlay itself, so assigning its
                    // current name again throws.
                    foreach (var overlay in plot.Config.Overlays)
                    {
                        if (overlay.Name == value)
                        {
                            throw new Exception(Res.NotUniqueItemName);
                        }
                    }
                }

                Component.Name = value;
            }
        }

        [RefreshProperties(RefreshProperties.All)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public OverlayType Type
        {
            get => Component.Type;
            set
            {
                // The type is stored first because the rebuild reads Component.Type to choose the
                // properties.
                Component.Type = value;
                ReInitUncommonOverlayProperties(Component);
            }
        }

        /// <summary>
        /// Returns the same plot as ParentPlot.
        /// </summary>
        public Definition.Plot Parent => _parent;

        [RefreshProperties(RefreshProperties.All)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public AxisType Axis
        {
            get => Component.Axis;
            set
            {
                // Changing the axis also rebuilds the type-specific properties.
                Component.Axis = value;
                ReInitUncommonOverlayProperties(Component);
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public LineStyleDesigner LineStyle { get; private set; }

        public override string ToString() => Name;

        /// <summary>
        /// Returns true only for the six listed plot types when there are no category groupings and
        /// the first data series has exactly two values. For example, a Scatter plot with one
        /// series holding an X and a Y value returns true. A Bar plot returns false.
        /// </summary>
        public bool IsXYChart(Definition.Plot plot)
        {
            if (plot.Type == PlotType.RadarBubble ||
            plot.Type == PlotType.Bubble ||
            plot.Type == PlotType.RadarScatter ||
            plot.Type == PlotType.Scatter ||
            plot.Type == PlotType.Line ||
            plot.Type == PlotType.RadarLine)
            {
                if (plot.CategoryGroupings.Count == 0 && plot.DataSeries.Count > 0 && plot.DataSeries.First().Values.Count == 2)
                {
                    return true;
                }
            }

            return false;
        }

    }

    internal sealed class OverlayCollection : DesignCollection<Overlay, OverlayDesigner>
    {
        private Definition.Plot _parent;

        public OverlayCollection(Collection<Overlay> collection, Definition.Plot parent)
        {
            _parent = parent;
            Initialize(collection);
        }

        private string _overlayName = "Overlay";

        /// <summary>
        /// Tries Overlay1 up to Overlay(Count+1). With Count items at least one of those names is
        /// free. For example, with Overlay1 and Overlay3 present, Count is 2 and Overlay2 is
        /// chosen.
        /// </summary>
        protected override Overlay CreateItem(Type type)
        {
            var name = _overlayName;
            for (int i = 1; i <= Count + 1; i++)
            {
                name = _overlayName + i.ToString();
                if (this.All(item => item.Component.Name != name))
                    break;
            }
            return new Overlay() { Name = name };
        }

        /// <summary>
        /// Every designer in the collection shares the plot given to the collection's constructor.
        /// </summary>
        public override OverlayDesigner CreateDesigner(Overlay component)
        {
            return new OverlayDesigner(component, _parent);
        }
    }

    internal sealed class OverlayCollectionEditor : DesignCollectionEditor
    {
        public OverlayCollectionEditor(Type type) : base(type)
        {
        }

        protected override string GetDisplayText(object value)
        {
            // Lists each item by its overlay name. A value that is not an OverlayDesigner shows as
            // null.
            return (value as OverlayDesigner)?.Component.Name;
        }
    }
}
