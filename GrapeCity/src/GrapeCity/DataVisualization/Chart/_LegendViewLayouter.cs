/*
 * Places legend rectangles inside a container rectangle and picks the legend data model to build
 * for each kind of legend encoding definition. The layouter sets only the left edge of each legend
 * in the horizontal pass and only the top edge in the vertical pass, so a caller runs both to
 * position a legend fully. Each builder checks the definition's runtime type, looks up a legend
 * option by plot name and legend type, and returns a data model or null when the definition is not
 * its kind.
 */
using System.Collections.Generic;

using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _LegendViewLayouter : ILegendViewLayouter
    {
        /// <summary>
        /// Container whose width, height, left and top bound the layout; every computed offset is
        /// shifted by its left or top.
        /// </summary>
        private readonly IRectangle _rectangle;

        public _LegendViewLayouter(IRectangle rectangle)
        {
            _rectangle = rectangle;
        }

        /// <summary>
        /// Assigns rect.left for every legend from its hAlign, leaving widths and tops unchanged;
        /// an empty list does nothing.
        /// </summary>
        public void layoutHorizontal(List<_LegendRect> legends)
        {
            double availableWidth = _rectangle.width;

            foreach (var view in legends)
            {
                // The space is widened to the largest legend plus its horizontal margins, so a
                // legend wider than the container starts at its left margin instead of getting a
                // negative offset.
                availableWidth = Math.Max(view.rect.width + view.margin.left + view.margin.right, availableWidth);
            }

            double left = 0;

            foreach (var view in legends)
            {

                IRectangle rect = view.rect;

                IMarginOption margin = view.margin;

                left = 0;

                    var hAlign = view.view._option.hAlign;
                    if (hAlign == HAlign.Center)
                    {
                        // Centres the legend within the space left by the margins, e.g. width 200,
                        // legend 50, margins 10 and 10 give (200-50-20)/2 = 65.
                        left = (availableWidth - rect.width - margin.left - margin.right) / 2;
                    }
                    else if (hAlign == HAlign.Right)
                    {
                        // Right alignment counts back from the far edge, so with the same numbers
                        // the offset is 200-50-10 = 140.
                        left = availableWidth - rect.width - margin.right;
                    }
                    else
                    {
                        // Any other alignment, left included, falls back to the left margin.
                        left = margin.left;
                    }

                // Offsets are relative to the container, so its left edge is added to get the
                // final position.
                rect.left = left + _rectangle.left;
            }
        }

        /// <summary>
        /// Vertical counterpart of layoutHorizontal: only rect.top is assigned, from each legend's
        /// vAlign.
        /// </summary>
        public void layoutVertical(List<_LegendRect> legends)
        {

            double availableHeight = _rectangle.height;

            foreach (var view in legends)
            {
                // Grows the height to the tallest legend plus its top and bottom margins, like the
                // width in layoutHorizontal.
                availableHeight = Math.Max(view.rect.height + view.margin.top + view.margin.bottom, availableHeight);
            }

            double top = 0;

            foreach (var view in legends)
            {
                IRectangle rect = view.rect;

                IMarginOption margin = view.margin;
                top = 0;
                    
                    var vAlign = view.view._option.vAlign;
                    if (vAlign == VAlign.Bottom)
                    {
                        top = availableHeight - rect.height - margin.bottom;
                    }
                    else if (vAlign == VAlign.Middle)
                    {
                        // Middle centres within the space left by both margins, e.g. height 100,
                        // legend 40, margins 5 and 5 give (100-40-10)/2 = 25.
                        top = (availableHeight - rect.height - margin.top - margin.bottom) / 2;
                    }
                    else
                    {
                        // Top and any other value use the top margin.
                        top = margin.top;
                    }

                rect.top = top + _rectangle.top;
            }
        }
    }

    public class _BinItemizedRangeLegendBuilder : _LegendDataModelBuilder
    {
        public _BinItemizedRangeLegendBuilder(ILegendAdopter adopter = null) : base(adopter)
        {

        }

        /// <summary>
        /// The option is looked up with the definition's own legend type, unlike the plain range
        /// builder.
        /// </summary>
        public override ILegendDataModel _buildLegendDataModel(ILegendDefinition legendEncodingDefinition, ILegendOptionPickPolicy legendOptionPickPolicy)
        {
            if (legendEncodingDefinition is _BinItemizedRangeLegendEncodingDefinition)
            {
                return new _RangeDataPointItemizedLegendDataModel(legendEncodingDefinition as _BinItemizedRangeLegendEncodingDefinition, legendOptionPickPolicy._getOption((legendEncodingDefinition as _BinItemizedRangeLegendEncodingDefinition)._plotDefinition._plotOption.name, (legendEncodingDefinition as _BinItemizedRangeLegendEncodingDefinition)._legendType), _adopter);
            }
            return null;
        }
    }

    public class _ItemizedRangeLegendBuilder : _LegendDataModelBuilder
    {
        public _ItemizedRangeLegendBuilder(ILegendAdopter adopter = null) : base(adopter)
        {
        }

        public override ILegendDataModel _buildLegendDataModel(ILegendDefinition legendEncodingDefinition, ILegendOptionPickPolicy legendOptionPickPolicy)
        {
            if (legendEncodingDefinition is _ItemizedRangeLegendEncodingDefinition)
            {
                // The option is always looked up as a Size legend, whatever the definition holds.
                return new _RangeDataPointItemizedLegendDataModel(legendEncodingDefinition as _ItemizedRangeLegendEncodingDefinition, legendOptionPickPolicy._getOption((legendEncodingDefinition as _ItemizedRangeLegendEncodingDefinition)._plotDefinition._plotOption.name, LegendType.Size), _adopter);
            }
            return null;
        }
    }

    public class _ItemizedValueLegendBuilder : _LegendDataModelBuilder
    {
        public _ItemizedValueLegendBuilder(ILegendAdopter adopter = null) : base(adopter)
        {
        }

        public override ILegendDataModel _buildLegendDataModel(ILegendDefinition legendEncodingDefinition, ILegendOptionPickPolicy legendOptionPickPolicy)
        {
            if (legendEncodingDefinition is _ItemizedSingleDataFieldLegendEncodingDefinition)
            {
                // Only Shape, Color and BackgroundColor give a model, each using the option for
                // that same legend type.
                switch ((legendEncodingDefinition as _ItemizedSingleDataFieldLegendEncodingDefinition)._legendType)
                {
                    case LegendType.Shape:
                        ILegendOption legendOption = legendOptionPickPolicy._getOption((legendEncodingDefinition as _ItemizedSingleDataFieldLegendEncodingDefinition)._plotDefinition._plotOption.name, LegendType.Shape);
                        return new _ValueDataPointItemizedLegendDataModel(legendEncodingDefinition as _ItemizedSingleDataFieldLegendEncodingDefinition, legendOption, _adopter);
                    case LegendType.Color:
                        return new _ValueDataPointItemizedLegendDataModel(legendEncodingDefinition as _ItemizedSingleDataFieldLegendEncodingDefinition, legendOptionPickPolicy._getOption((legendEncodingDefinition as _ItemizedSingleDataFieldLegendEncodingDefinition)._plotDefinition._plotOption.name, LegendType.Color), _adopter);
                    case LegendType.BackgroundColor:
                        return new _ValueDataPointItemizedLegendDataModel(legendEncodingDefinition as _ItemizedSingleDataFieldLegendEncodingDefinition, legendOptionPickPolicy._getOption((legendEncodingDefinition as _ItemizedSingleDataFieldLegendEncodingDefinition)._plotDefinition._plotOption.name, LegendType.BackgroundColor), _adopter);
                    // Every other legend type falls through to the null result below.
                    default:
                        break;
                }
            }
            return null;
        }
    }

    public class _NumbericLegendBuilder : _LegendDataModelBuilder
    {
        public _NumbericLegendBuilder(ILegendAdopter adopter = null) : base(adopter)
        {
        }

        public override ILegendDataModel _buildLegendDataModel(ILegendDefinition legendEncodingDefinition, ILegendOptionPickPolicy legendOptionPickPolicy)
        {
            if (legendEncodingDefinition is _NumbericLegendEncodingDefinition)
            {
                // Numeric legends always read the Color option of their plot.
                ILegendOption legendOption = legendOptionPickPolicy._getOption((legendEncodingDefinition as _NumbericLegendEncodingDefinition)._plotDefinition._plotOption.name, LegendType.Color);
                // Defined ranges take precedence over the gradient setting and produce an itemized
                // range model.
                if (legendOption != null && legendOption.ranges != null)
                {
                    return new _RangeDataPointItemizedLegendDataModel(legendEncodingDefinition as _NumbericLegendEncodingDefinition, legendOption, _adopter);
                }
                else
                {
                    // A missing option also yields the linear colour model, which then receives
                    // null; the short-circuit keeps gradient from being read on a null option.
                    if (legendOption == null || legendOption.gradient.enabled)
                    {
                        return new _ColorLinearPointLegendDataModel(legendEncodingDefinition as _NumbericLegendEncodingDefinition, legendOption, _adopter);
                    }
                    else
                    {
                        // With an option that has no ranges and gradient disabled, values are
                        // itemized one by one.
                        return new _ValueDataPointItemizedLegendDataModel(legendEncodingDefinition as _NumbericLegendEncodingDefinition, legendOption, _adopter);
                    }
                }
            }
            return null;
        }
    }
}
