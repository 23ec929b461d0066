/*
 * Reference-line overlays for cartesian charts. The aggregator reduces a list of nullable values
 * to one number, using the aggregate kind set in the overlay option. The range policy reads the
 * values of the overlay's item views and reports their minimum and maximum on the axis the option
 * names, skipping values outside optional bounds. The legend builder turns each cartesian item
 * view that has a legend into a legend item. The definition creates the cartesian overlay view for
 * cartesian plots other than text plots, and returns the legend builder through queryInterface.
 */
using System.Collections.Generic;
using System.Linq;
using static GrapeCity.DataVisualization.TypeScript.ArrayExtension;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{

    public class _ReferenceLineAggregater
    {
        /// <summary>
        /// Returns null when the list is null or empty, or when the aggregate kind matches no case
        /// below. Any percentile type other than Inclusive takes the exclusive path.
        /// </summary>
        public static double? aggregate(List<double?> values, IReferenceLineOverlayOption option)
        {
            if (values == null)
            {
                return null;
            }

            if (values.Count <= 0)
            {
                return null;
            }

            switch (option.aggregate)
            {
                case ReferenceLineAggregate.Sum:
                    return Statics.Sum(values);
                case ReferenceLineAggregate.Count:
                    return Statics.Count(values);
                case ReferenceLineAggregate.Average:
                    return Statics.Average(values);
                case ReferenceLineAggregate.Max:
                    return Statics.Max(values);
                case ReferenceLineAggregate.Min:
                    return Statics.Min(values);
                case ReferenceLineAggregate.Median:
                    return Statics.Median(values);
                case ReferenceLineAggregate.Percentile:
                    if (option.arguments.percentileType == PercentileType.Inclusive)
                    {
                        return Statics.PercentileINC(values, option.arguments.Percentile);
                    }

                    return Statics.PercentileEXC(values, option.arguments.Percentile);
            }

            return null;
        }
    }

    public class _CartesianReferenceLineOverlayRangePolicy : IOverlayRangePolicy
    {
        readonly IReferenceLineCartesianOverlayView _overlayView;

        public _CartesianReferenceLineOverlayRangePolicy(IReferenceLineCartesianOverlayView overlayView)
        {
            _overlayView = overlayView;
        }

        /// <summary>
        /// Fills only the pair for the option's axis, so the other axis stays unset. Despite their
        /// names, maxXValue and minXValue hold Y values when the axis is Y. For example, with axis
        /// X, values 3, 8 and 12, startX 5 and endX 10, both 3 and 12 are skipped, so minX and maxX
        /// are both 8.
        /// </summary>
        public IOverlayRange getOverlayRange(double? startX = null, double? endX = null, double? startY = null, double? endY = null)
        {
            var range = new _OverlayRange();

            double? maxXValue = default(double?);
            double? minXValue = default(double?);
            var itemViews = _overlayView._itemViews();
            // Read once before the loop, so every item view is measured on the same axis.
            var isXAxis = _overlayView._referenceLineOverlayDefinition()._option.axis == AxisType.X;

            foreach (var item in itemViews)
            {
                var value = (item as IReferenceLineCartesianOverlayItemView)._value();

                if (isXAxis)
                {
                    // Bounds are only checked for a value that is present. A null value goes on to
                    // the min/max step.
                    if (value.HasValue && !this.valid(value.Value, startX, endX))
                    {
                        continue;
                    }

                    if (maxXValue.HasValue)
                    {
                        maxXValue = Math.max(maxXValue, value);
                        minXValue = Math.min(minXValue, value);
                    }
                    else
                    {
                        // The first kept value seeds both ends. If that value is null, the
                        // HasValue test stays false, so the next value seeds them again.
                        maxXValue = minXValue = value;
                    }
                }
                else
                {
                    if (value.HasValue && !this.valid(value.Value, startY, endY))
                    {
                        continue;
                    }

                    if (maxXValue.HasValue)
                    {
                        maxXValue = Math.max(maxXValue, value);
                        minXValue = Math.min(minXValue, value);
                    }
                    else
                    {
                        maxXValue = minXValue = value;
                    }
                }

            }


            if (isXAxis)
            {
                range.maxX = maxXValue;
                range.minX = minXValue;
            }
            else
            {
                range.maxY = maxXValue;
                range.minY = minXValue;
            }
            
            return range;
        }

        /// <summary>
        /// Both bounds are inclusive, and a null bound leaves that side open. For example, valid(5,
        /// 5, null) is true.
        /// </summary>
        bool valid(double a, double? b, double? c)
        {
            if (b.HasValue && a < b)
            {
                return false;
            }

            if (c.HasValue && a > c)
            {
                return false;
            }

            return true;
        }
    }

    public class _ReferenceLineOverlayLegendItemsBuilder : _OverlayLegendItemsBuilder
    {
        public _ReferenceLineOverlayLegendItemsBuilder(IReferenceLineDefinition definition) : base(definition)
        {
        }

        public override List<_ItemizedLegendItemDataModel> buildLegendItemDataModels(_OverlayItemizedLegendDataModel legend, IOverlayView overlayView)
        { 
            // Overlay views that are not cartesian reference-line views contribute no legend
            // items.
            if (!(overlayView is _ReferenceLineCartesianOverlayView))
                return new List<_ItemizedLegendItemDataModel>();

            var result = new List<_ItemizedLegendItemDataModel>();
            var ol = ArrayExtension.asArray<IReferenceLineCartesianOverlayItemView>(((object)overlayView as _ReferenceLineCartesianOverlayView)._itemViews());

            // A single formatter is built from the plot's plugin collection and shared by all
            // items.
            var formatter = _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()._stringFormating(null
                , legend._definition._plotDefinition._pluginCollection);

            foreach (var item in ol)
            {
                if (!item._hasLegend())
                {
                    continue;
                }

                // The label is passed as a delegate, so it is read from the item when the legend
                // asks for it, not when the item is built.
                result.push(new _ItemizedOverlayLegendItem(legend, () => item._getLegendLabel(), item.getSymbol(), formatter));
            }

            return result;
        }
    }

    public class _ReferenceLineDefinition : _BaseOverlayDefinition<IReferenceLineOverlayOption>, IReferenceLineDefinition
    {
        ILegendDefinition _legendDefinition;
        public ILegendDefinition _legendOverlayDefinition { get { return _legendDefinition; } private set { _legendDefinition = value; } }

        /// <summary>
        /// The option's display value is passed to the base with Front as the fallback. The legend
        /// definition is created once per reference-line definition.
        /// </summary>
        public _ReferenceLineDefinition(IPlotDefinition plotDefinition, IReferenceLineOverlayOption option) : base(plotDefinition, option, (option.display)._toNonNullEnum(OverlayDisplay.Front))
        {
            _legendOverlayDefinition = new _LegendOverlayDefinition(plotDefinition, LegendType.Overlay);
        }

        public override IOverlayView _buildOverlayView(IPlotView plotView)
        {
            // Tested before the cartesian check, so a text cartesian plot gets no overlay even if
            // it also passes that check.
            if (plotView is ITextCartesianPlotView)
            {
                return null;
            }

            if (plotView is ICartesianPlotView)
            {
                return new _ReferenceLineCartesianOverlayView(plotView as ICartesianPlotView, this);
            }

            return null;
        }

        /// <summary>
        /// Only the legend-builder name is recognised, and each call returns a new builder. Any
        /// other name returns null.
        /// </summary>
        public override IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "IOverlayLegendItemsBuilder":
                    return new _ReferenceLineOverlayLegendItemsBuilder(this);
            }

            return null;
        }
    }
}
