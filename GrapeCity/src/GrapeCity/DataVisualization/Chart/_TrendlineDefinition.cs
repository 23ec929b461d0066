/*
 * Maps values into a zero-to-one range based on a set's minimum and maximum, maps them back again,
 * and defines a trendline overlay for plots. LinearNormalizer is built from a list through
 * FromValues. Its Evaluate then normalizes a value, or denormalizes it on an instance produced by
 * Invert, which keeps the same min, max and mean. _TrendlineDefinition creates a legend overlay
 * definition when constructed and builds a trendline view only for Cartesian plot views that are
 * not text Cartesian views. It also answers a query for a legend items builder.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    /** @ignore */
    public class LinearNormalizer : IFunction
    {
        public double max
        {
            get
            {
                return this._max;
            }
            private set
            {
                this._max = value;
            }
        }

        private double _max;
        public double min
        {
            get
            {
                return this._min;
            }
            private set
            {
                this._min = value;
            }
        }

        private double _min;
        public double mean
        {
            get
            {
                return this._mean;
            }
            private set
            {
                this._mean = value;
            }
        }

        private double _mean;
        public bool isInvert
        {
            get
            {
                return this._isInvert;
            }
            private set
            {
                this._isInvert = value;
            }
        }

        private bool _isInvert;

        public string TypeName()
        {
            return "LinearNormalizer";
        }

        protected LinearNormalizer(double min, double max, double mean, bool isInvert)
        {
            this.max = max;
            this.min = min;
            this.mean = mean;
            this.isInvert = isInvert;
        }

        /// <summary>
        /// Returns null for a null or empty list. Null entries add 0 to the sum but still count in
        /// the divisor, so they pull the mean toward zero.
        /// </summary>
        static public LinearNormalizer FromValues(List<double?> set)
        {
            if (set == null || set.Count == 0)
            {
                return null;
            }

            double max = set[0] ?? 0;
            double min = max;
            double sum = 0;

            foreach (var value in set)
            {
                sum += value ?? 0;
                max = Math.max(value, max);
                min = Math.min(value, min);
            }

            // If every value is equal, the range is reset to 0..1 so Normalize never divides by
            // zero. For example, {5, 5} keeps a mean of 5, and 5 then normalizes to 5.
            if (max == min)
            {
                max = 1;
                min = 0;
            }

            // For {2, 4, 8}: min is 2, max is 8 and mean is 14/3, about 4.67. Normalize(5) then
            // gives (5-2)/6 = 0.5.
            return new LinearNormalizer(min, max, sum / set.Count, false);
        }

        /// <summary>
        /// A missing or NaN input yields null instead of a number. Otherwise the isInvert flag
        /// chooses the direction of the mapping.
        /// </summary>
        public double? Evaluate(double? x)
        {
            if (!x.HasValue || Functions.isNaN(x))
            {
                return null;
            }

            if (this.isInvert)
            {
                return this.Denormalize(x.Value);
            }

            return this.Normalize(x.Value);
        }

        /// <summary>
        /// Returns a new instance with the flag flipped and leaves this one unchanged. With the
        /// range 2..8, Denormalize(0.5) gives 0.5*6+2 = 5, which undoes Normalize.
        /// </summary>
        public LinearNormalizer Invert()
        {
            return new LinearNormalizer(this.min, this.max, this.mean, !this.isInvert);
        }

        double Normalize(double value)
        {
            return (value - this.min) / (this.max - this.min);
        }

        double Denormalize(double value)
        {
            return value * (this.max - this.min) + this.min;
        }

        public Expression expression()
        {
            return null;
        }
    }

    /** @ignore */
    public class _TrendlineDefinition : _BaseOverlayDefinition<Options.ITrendlineOverlayOption>, ITrendlineDefinition
    {
        public ILegendDefinition _legendOverlayDefinition
        {
            get
            {
                return this._legendDefinition;
            }
            private set
            {
                this._legendDefinition = value;
            }
        }

        private ILegendDefinition _legendDefinition;

        /// <summary>
        /// Front is passed as the fallback display for the overlay.
        /// </summary>
        public _TrendlineDefinition(IPlotDefinition plotDefinition, Options.ITrendlineOverlayOption option) : base(plotDefinition, option, _NativeExtension._toNonNullEnum(option.display, Options.OverlayDisplay.Front))
        {
            this._legendOverlayDefinition = new _LegendOverlayDefinition(plotDefinition, Options.LegendType.Overlay);
        }

        /// <summary>
        /// The text Cartesian check comes first, so those views get no trendline even if they also
        /// match ICartesianPlotView.
        /// </summary>
        public override IOverlayView _buildOverlayView(IPlotView plotView)
        {
            if (plotView is ITextCartesianPlotView)
            {
                return null;
            }

            if (plotView is ICartesianPlotView)
            {
                return new _CartesianTrendlineOverlayView(plotView as ICartesianPlotView, this);
            }

            return null;
        }

        /// <summary>
        /// Only the name "IOverlayLegendItemsBuilder" yields a builder, and each call creates a new
        /// one. Every other name returns null.
        /// </summary>
        public override IQueryInterface queryInterface(string name)
        {
            if (name == "IOverlayLegendItemsBuilder")
            {
                return new _TrendlineLineOverlayLegendItemsBuilder(this);
            }

            return null;
        }
    }
}
