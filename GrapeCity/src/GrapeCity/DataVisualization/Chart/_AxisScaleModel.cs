/*
 * Wraps an IAxisScale held in _scale and exposes its nice bounds, units, value mapping, range,
 * padding, reversal, tick count and ticks through the IAxisScaleModel interface. The bound, unit
 * and value queries return null while no scale is set. Padding and base-value calls act only when
 * the scale also implements IPaddingAxisScale or ITimeAxisScale; otherwise they return null or do
 * nothing. The range, reversal, tick-number, tick and tick-value-model methods call the scale
 * directly, so _scale must be assigned first, which _hasScale can check. _adjustScaleDomain moves
 * the scale's origin to origin values from other axes that fall outside its current domain.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    public class _AxisScaleModel : IAxisScaleModel
    {
        IAxisScale axisScale;
        public IAxisScale _scale { get { return axisScale; } set { this.axisScale = value; } }
        public double? _minimum
        {
            get
            {
                // The property is read once into a local so the null check and the call below use
                // the same reference.
                var scale = _scale;
                if (scale != null)
                    return scale.niceMin();
                return null;
            }
        }
        public double? _maximum
        {
            get
            {
                var scale = _scale;
                if (scale != null)
                    return scale.niceMax();
                return null;
            }
        }
        public double? _majorUnit
        {
            get
            {
                var scale = _scale;
                if (scale != null)
                    return scale._getActualMajorUnit();
                return null;
            }
        }
        public double? _minorUnit
        {
            get
            {
                var scale = _scale;
                if (scale != null)
                    return scale._getActualMinorUnit();
                return null;
            }
        }
        public double? _value(double? value)
        {
            var scale = _scale;
            if (scale != null)
                return scale.value(value);
            return null;
        }
        public double? _getActualValue(double value)
        {
            var scale = _scale;
            if (scale != null)
                return scale._getActualValue(value);
            return null;
        }
        /// <summary>
        /// Only time scales have a base value; any other scale, or no scale, gives null, because
        /// the type test is false for null.
        /// </summary>
        public double? _getBaseValue()
        {
            var scale = _scale;
            if (scale is ITimeAxisScale)
                return ((ITimeAxisScale)scale)._getBaseValue();
            return null;
        }
        /// <summary>
        /// Unlike the queries above, this has no null guard and throws NullReferenceException when
        /// _scale is unset; the setters and tick methods below behave the same way.
        /// </summary>
        public List<double> _getRange()
        {
            return _scale._getRange();
        }
        public void _setRange(List<double> value)
        {
            _scale._setRange(value);
        }
        public void _internalSetRange(List<double> value)
        {
            _scale._internalSetRange(value);
        }
        public List<double> _getRangePadding()
        {
            var scale = _scale;
            // Scales that do not support padding return null here, and the matching setters
            // silently ignore the value.
            if (scale is IPaddingAxisScale)
                return ((IPaddingAxisScale)scale)._getRangePadding();
            return null;
        }
        public void _setRangePadding(List<double> value)
        {
            var scale = _scale;
            if (scale is IPaddingAxisScale)
                ((IPaddingAxisScale)scale)._setRangePadding(value);
        }
        public List<double> _getDomainPadding()
        {
            var scale = _scale;
            if (scale is IPaddingAxisScale)
                return ((IPaddingAxisScale)scale)._getDomainPadding();
            return null;
        }
        public void _setDomainPadding(List<double> value)
        {
            var scale = _scale;
            if (scale is IPaddingAxisScale)
                ((IPaddingAxisScale)scale)._setDomainPadding(value);
        }
        public bool _getReversed()
        {
            return _scale._getReversed();
        }
        public void _setReversed(bool value)
        {
            _scale._setReversed(value);
        }
        public double? _getTickNumber()
        {
            return _scale._getTickNumber();
        }
        public void _setTickNumber(double? value)
        {
            _scale._setTickNumber(value);
        }
        /// <summary>
        /// Returns only the major ticks.
        /// </summary>
        public List<double> _ticks()
        {
            return _scale._getMajorTicks();
        }
        /// <summary>
        /// An end may be moved only when the option gives no explicit bound for it and does not ask
        /// for the actual data value. Null origins, or a null scale, are skipped.
        /// </summary>
        public void _adjustScaleDomain(IAxisOption option, List<double?> otherOrigins)
        {
            var scale = _scale;
            bool adjustMin = option.min == null && !option.useActualMin;
            bool adjustMax = option.max == null && !option.useActualMax;
            foreach (var origin in otherOrigins)
            {
                if (!origin.HasValue)
                    continue;
                if (scale == null)
                    continue;
                // The domain is read again on every pass, so each origin is compared with the
                // domain as it stands after any earlier _setOrigin call.
                var domain = scale._getDomain();
                var domainMin = domain.get(0);
                var domainMax = domain.get(1);
                // Example: with domain [10, 100], an origin of 0 sets the origin when adjustMin
                // holds, 150 does so when adjustMax holds, and 50 changes nothing. Because of the
                // else-if, each origin triggers at most one call.
                if (domainMin.HasValue && origin.Value < domainMin.Value && adjustMin)
                {
                    scale._setOrigin(origin.Value);
                }
                else if (domainMax.HasValue && origin.Value > domainMax.Value && adjustMax)
                {
                    scale._setOrigin(origin.Value);
                }
            }
        }
        public bool _hasScale()
        {
            return _scale != null;
        }
        public List<ITickValueModel> _majorTickValueModels()
        {
            return this._scale._majorTickValueModels();
        }
    }
}
