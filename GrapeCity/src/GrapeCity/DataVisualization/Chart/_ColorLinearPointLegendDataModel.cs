/*
 * Holds the state of a numeric color legend: a linear gradient color scale, the minimum and
 * maximum of the encoded values, and the tick values. _LinearLegendInitializer fills the minimum
 * and maximum from the plotted points, then replaces them with rounded bounds, stores the ticks
 * and sets the scale's domain and color stops. Once that is done, _getColorByPoint maps each
 * point's aggregated value through the scale to a CSS color. queryInterface exposes the model as
 * IColorLegend only when the legend type is Color.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ColorLinearPointLegendDataModel : _SingleLegendDataModel, ILinearLegendDataModel, IColorLegend
    {
        /// <summary>
        /// Created empty in the constructor; its domain and color range are filled in later by
        /// _LinearLegendInitializer._applyGradient.
        /// </summary>
        private ILinearGradientColorScale linearScaleValue;

        public ILinearGradientColorScale __linearScale {
            get {
                return this.linearScaleValue;
            }
            private set {
                this.linearScaleValue = value;
            }
        }

        /// <summary>
        /// Stays null until a point with a non-null, non-NaN aggregate value is seen.
        /// </summary>
        private double? minimumValue;

        public double? __minimum {
            get {
                return this.minimumValue;
            }
            set {
                this.minimumValue = value;
            }
        }

        private double? maximumValue;

        public double? __maximum {
            get {
                return this.maximumValue;
            }
            set {
                this.maximumValue = value;
            }
        }

        private List<double> ticksValue;

        public List<double> __ticks {
            get {
                return this.ticksValue;
            }
            set {
                this.ticksValue = value;
            }
        }

        /// <summary>
        /// The scale starts with null domain and range, so colors from _getColorByPoint depend on
        /// the initializer having run first.
        /// </summary>
        public _ColorLinearPointLegendDataModel(_NumbericLegendEncodingDefinition encodingDefinition, ILegendOption legendOption, ILegendAdopter adopter = null)
            : base(encodingDefinition, legendOption, adopter)
        {
            this.__linearScale = new _LinearGradientColorScale(null, null);
            this._labelBuilder._addLabel(encodingDefinition._label);
        }

        public List<double> _ticks()
        {
            return ArrayExtension.slice(this.__ticks);
        }

        /// <summary>
        /// Reads the point's aggregate for the encoded field and maps it through the linear scale.
        /// It returns null when the definition is not a _NumbericLegendEncodingDefinition or the
        /// point has no value.
        /// </summary>
        public IColor _getColorByPoint(IPointView pointView)
        {
            if (this._definition is _NumbericLegendEncodingDefinition definition)
            {
                var dataField = definition._fieldDefinition()._dataField;
                var value = pointView._getAggregateValue(dataField, definition._aggregate());
                if (value!= null)
                {
                    return new _CssColor(this._linearScale()._scaleValue((double)value).color);
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// Builds a gradient at the given angle over the color stops currently held by the linear
        /// scale.
        /// </summary>
        public ILinearGradientColor _linearColor(double degree)
        {
            return _LinearGradientColor._fromDegree(degree, this._linearScale()._getRange());
        }

        public double? _minimum()
        {
            return this.__minimum;
        }

        public double? _maximum()
        {
            return this.__maximum;
        }

        /// <summary>
        /// Uses the plot definition's own color iterator when it has one, and otherwise falls back
        /// to the plot area's iterator.
        /// </summary>
        public IColorIterator _getColorIterator(IPlotAreaView plotAreaView)
        {
            IColorIterator colorIterator = this._definition._plotDefinition.colorIterator();
            if (colorIterator == null)
            {
                colorIterator = plotAreaView._colorIterator;
            }

            return colorIterator;
        }

        public IValueColorProvider _getColorProvider()
        {
            return this._definition._plotDefinition._valueColorProvider;
        }

        public ILinearGradientColorScale _linearScale()
        {
            return this.__linearScale;
        }

        public string _format()
        {
            return this._definition._format;
        }

        /// <summary>
        /// A request for IColorLegend returns this model only when its legend type is Color; other
        /// names, and Color requests for other legend types, go to the base class.
        /// </summary>
        public override IQueryInterface queryInterface(string name)
        {
            if (name == "IColorLegend")
            {
                if (_LegendUtility._isType(this, LegendType.Color))
                {
                    return this;
                }
            }
            return base.queryInterface(name);
        }
    }
}
