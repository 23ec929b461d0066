/*
 * Lays out an ordinal axis. The base domain becomes a minimum and maximum, defaulting to -0.5..0.5
 * when both ends are missing, and the policy adjusts them. _calculate then resolves the major and
 * minor units and builds the major, minor, label and data-tick lists, followed by the value range.
 * The ticks() and _dataTicks() accessors call _refresh before returning their cached lists. Data
 * ticks are requested with a step of 1, and the optional callback runs after each regeneration.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _OrdinalAxisScale :
    _PaddingAxisScale,IOrdinalAxisScale
    {
        /// <summary>
        /// May be null. When set, it is invoked with this scale each time data ticks are rebuilt
        /// from a valid range.
        /// </summary>
        private readonly AxisScaleChangeCallback _dataTicksChangeCallBack;

        /// <summary>
        /// Label values returned by ticks(). This stays null until _generateTicks first runs with a
        /// valid range.
        /// </summary>
        private System.Collections.Generic.List<double> _ticks;

        /// <summary>
        /// Starts empty and is replaced, never mutated, on each generation.
        /// </summary>
        private System.Collections.Generic.List<double> _dataTickValues;
        protected readonly IOrdinalAxisScalePolicy _policy;
        public _OrdinalAxisScale(IOrdinalAxisScalePolicy policy,ITickValueModelBuilder majorTickValueModelBuilder,AxisScaleChangeCallback dataTicksChangeCallBack):base(majorTickValueModelBuilder) 
        {
            _dataTickValues = new System.Collections.Generic.List<double>();
            _dataTicksChangeCallBack = dataTicksChangeCallBack;
            _policy = policy;
        }
        public override GrapeCity.DataVisualization.Options.ValueScaleType type {
            get {
                return GrapeCity.DataVisualization.Options.ValueScaleType.Ordinal;
            }
        }
        public override System.Nullable<double> _getTickNumber() {
            // Counts integer positions 0 through floor(max). With ___max = 4.5 this gives 5.
            return (GrapeCity.DataVisualization.TypeScript.Math.floor(___max) + 1);
        }
        /// <summary>
        /// Ignored, because the count is always derived from ___max.
        /// </summary>
        public override void _setTickNumber(System.Nullable<double> value) {
        }
        protected override void _calculateDomain() {
            base._calculateDomain();
            System.Collections.Generic.List<System.Nullable<double>> domain = _getDomain();
            System.Nullable<double> s = GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get(domain,0);
            System.Nullable<double> e = GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get(domain,1);
            // && binds tighter than ||, so the fallback applies only when both ends are NaN or
            // both are null. A single missing end passes through.
            if (GrapeCity.DataVisualization.TypeScript.Functions.isNaN(s) && GrapeCity.DataVisualization.TypeScript.Functions.isNaN(e) || !s.HasValue && !e.HasValue) {
                // A one-slot range around 0. Before policy adjustment, this makes _getTickNumber
                // return floor(0.5) + 1 = 1.
                s = -0.5;
                e = 0.5;
            }
            ___min = (double)s.Value;
            ___max = (double)e.Value;
            _calculateMinMax();
        }

        protected virtual void _calculateMinMax() {
            IDataDomain domain = _policy.calculateMinMax(___min,___max);
            ___min = (double)domain._min.Value;
            ___max = (double)domain._max.Value;
        }

        protected override void _calculateDomainByOrigin() {
            IDataDomain domain = _policy.adjustMinMaxByOrigin(___min,___max,_getOrigin());
            ___min = (double)domain._min.Value;
            ___max = (double)domain._max.Value;
        }

        protected void _calculateValueRange() {
            ___valueRange = _policy.calculateValueRange(_niceMin(),_niceMax());
        }
        public override System.Collections.Generic.List<double> ticks() {
            _refresh();
            return _ticks;
        }

        public System.Collections.Generic.List<double> _dataTicks() {
            _refresh();
            return _dataTickValues;
        }
        protected override void _calculate() {
            base._calculate();
            // NaN means no explicit unit was set, so the policy derives one from the range.
            if (GrapeCity.DataVisualization.TypeScript.Functions.isNaN(_getMajorUnit())) {
                double majorUnit = _policy.calculateMajorUnit(___min,___max);
                _setActualMajorUnit(majorUnit);
            }
            else {
                _setActualMajorUnit(_getMajorUnit());
            }
            if (GrapeCity.DataVisualization.TypeScript.Functions.isNaN(_getMinorUnit())) {
                // The minor unit defaults to half the major unit; for example, a major unit of 2
                // gives 1.
                _setActualMinorUnit(_getActualMajorUnit() * 0.5);
            }
            else {
                _setActualMinorUnit(_getMinorUnit());
            }
            // Units must be set first, because tick generation reads the actual major and minor
            // units.
            _calculateTicks();
            _calculateValueRange();
        }
        protected virtual void _calculateTicks() {
            double min = ___min;
            double max = ___max;
            _generateTicks(min,max);
            _generateDataTicks(min,max);
        }

        protected void _generateDataTicks(System.Nullable<double> min,System.Nullable<double> max) {
            if (!min.HasValue || !max.HasValue || GrapeCity.DataVisualization.TypeScript.Functions.isNaN(min) || GrapeCity.DataVisualization.TypeScript.Functions.isNaN(max)) {
                _dataTickValues = new System.Collections.Generic.List<double>();
            }
            else {
                // Positions run from round(min) to floor(max). A range of 0.4..3.6 asks for
                // positions 0 through 3.
                _dataTickValues = _policy.generateMajorTicks(GrapeCity.DataVisualization.TypeScript.Math.round(min),GrapeCity.DataVisualization.TypeScript.Math.floor(max),1);
                if (_dataTicksChangeCallBack != null) {
                    _dataTicksChangeCallBack(this);
                }
            }
        }

        protected void _generateTicks(System.Nullable<double> min,System.Nullable<double> max) {
            // With an invalid range, all tick lists keep their previous values. Data ticks, by
            // contrast, reset to empty.
            if (min.HasValue && max.HasValue && !GrapeCity.DataVisualization.TypeScript.Functions.isNaN(min) && !GrapeCity.DataVisualization.TypeScript.Functions.isNaN(max)) {
                System.Collections.Generic.List<double> majorTicks = _policy.generateMajorTicks(GrapeCity.DataVisualization.TypeScript.Math.round(min),GrapeCity.DataVisualization.TypeScript.Math.floor(max),_getActualMajorUnit());
                // The major ticks are stored only when their values differ from the current ones.
                if (!_Util.numberArrayEquals(majorTicks,_getMajorTicks())) {
                    _setMajorTicks(majorTicks);
                }
                // Minor ticks use the nice bounds rather than the raw min and max, and they are
                // always stored.
                System.Collections.Generic.List<double> minorTicks = _policy.generateMinorTicks(_niceMin(),_niceMax(),_getActualMajorUnit(),_getActualMinorUnit());
                _setMinorTicks(minorTicks);
                System.Collections.Generic.List<double> labels = _policy.generateLabels((double)min.Value,(double)max.Value,_getActualMajorUnit());
                if (!_Util.numberArrayEquals(labels,_ticks)) {
                    // Changed labels discard the stored tick value models. Unchanged labels keep
                    // the existing models.
                    _ticks = labels;
                    ___majorTickValueModels = new System.Collections.Generic.List<ITickValueModel>();
                }
            }
        }
    }
}
