/*
 * Wraps the IAxisScale held in _scale and exposes its nice bounds, units, range, padding,
 * direction and ticks through IAxisScaleModel. The value getters return null when no scale is set,
 * but the range, reversal, tick-number and tick members call the scale directly, so callers should
 * check _hasScale first. Padding and base-value access only work when the scale also implements
 * IPaddingAxisScale or ITimeAxisScale.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart {
    public class _AxisScaleModel : IAxisScaleModel
    {
        private IAxisScale _scaleValue;
        public IAxisScale _scale { get { return _scaleValue; } set { _scaleValue = value; } }
        public double? _minimum { get { return _scale == null ? (double?)null : _scale.niceMin(); } }
        public double? _maximum { get { return _scale == null ? (double?)null : _scale.niceMax(); } }
        public double? _majorUnit { get { return _scale == null ? (double?)null : _scale._getActualMajorUnit(); } }
        public double? _minorUnit { get { return _scale == null ? (double?)null : _scale._getActualMinorUnit(); } }
        public double? _value(double? value) { return _scale == null ? (double?)null : _scale.value(value); }
        public double? _getActualValue(double value) { return _scale == null ? (double?)null : _scale._getActualValue(value); }
        /// <summary>
        /// Only time scales have a base value; other scale kinds and a missing scale give null.
        /// </summary>
        public double? _getBaseValue() { return _scale is ITimeAxisScale ? ((ITimeAxisScale)_scale)._getBaseValue() : (double?)null; }
        public List<double> _getRange() { return _scale._getRange(); }
        public void _setRange(List<double> value) { _scale._setRange(value); }
        public void _internalSetRange(List<double> value) { _scale._internalSetRange(value); }
        /// <summary>
        /// Returns null, and the padding setters do nothing, when the scale has no padding support.
        /// </summary>
        public List<double> _getRangePadding() { return _scale is IPaddingAxisScale ? ((IPaddingAxisScale)_scale)._getRangePadding() : null; }
        public void _setRangePadding(List<double> value)
        {
            if (_scale is IPaddingAxisScale)
            {
                ((IPaddingAxisScale)_scale)._setRangePadding(value);
            }
        }
        public List<double> _getDomainPadding() { return _scale is IPaddingAxisScale ? ((IPaddingAxisScale)_scale)._getDomainPadding() : null; }
        public void _setDomainPadding(List<double> value)
        {
            if (_scale is IPaddingAxisScale)
            {
                ((IPaddingAxisScale)_scale)._setDomainPadding(value);
            }
        }
        public bool _getReversed() { return _scale._getReversed(); }
        public void _setReversed(bool value) { _scale._setReversed(value); }
        public double? _getTickNumber() { return _scale._getTickNumber(); }
        public void _setTickNumber(double? value) { _scale._setTickNumber(value); }
        public List<double> _ticks() { return _scale._getMajorTicks(); }
        public void _adjustScaleDomain(IAxisOption option, List<double?> otherOrigins)
        {
            var scale = _scale;
            // An end can be adjusted only when the option sets no explicit bound and does not ask
            // for the actual data bound.
            var adjustMin = option.min == null && !option.useActualMin;
            var adjustMax = option.max == null && !option.useActualMax;
            foreach (var origin in otherOrigins)
            {
                if (origin == null || scale == null)
                {
                    continue;
                }
                // The domain is read inside the loop, so each origin is compared against the
                // domain as left by any earlier _setOrigin call.
                var domain = scale._getDomain();
                double? minDomain = domain.get(0);
                double? maxDomain = domain.get(1);
                // With domain [10, 50] and adjustMin true, an origin of 0 is below 10 and goes to
                // _setOrigin, while an origin of 30 is ignored; only one branch runs per origin.
                if (adjustMin && origin < minDomain)
                {
                    scale._setOrigin(origin.Value);
                }
                else if (adjustMax && origin > maxDomain)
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
            return _scale._majorTickValueModels();
        }
    }
}
