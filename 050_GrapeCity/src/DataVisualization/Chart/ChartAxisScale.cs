/*
 * Maps positive data values onto a screen span on a logarithmic scale, and supplies log and
 * ordinal variants that honour user-supplied bounds. Computing the domain runs the base domain
 * step and then lets the policy adjust ___min and ___max. `_calculate` turns those into rounded
 * helper bounds, builds major and minor ticks from them, and finally derives ___valueRange.
 * `value` refreshes that state before interpolating. Most of the numeric rules (rounding, tick
 * placement, custom bounds) are delegated to the injected policy object.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System;
    using System.Collections.Generic;
    using GrapeCity.DataVisualization.TypeScript;
    using GrapeCity.DataVisualization;
    using GrapeCity.DataVisualization.Common;
    using GrapeCity.DataVisualization.Chart;
    using GrapeCity.DataVisualization.Chart.Options;
    using GrapeCity.DataVisualization.Chart.Style;
    using GrapeCity.DataVisualization.Chart.Series;
    using GrapeCity.DataVisualization.Chart.Series.Base;
    using GrapeCity.DataVisualization.Chart.Style.Base;
    using GrapeCity.DataVisualization.Kpi;
    using GrapeCity.DataVisualization.Kpi.Style;
    using D = GrapeCity.DataVisualization.Chart.Options;
    using GrapeCity.DataVisualization.Infrastructure;
    using GrapeCity.ActiveReports.Chart;
    using GrapeCity.ActiveReports.Chart.Series;
    using GrapeCity.ActiveReports.Chart.Scale;
    using GrapeCity.ActiveReports.Chart.Options;

    /// <summary>
    /// Log scale whose lower and/or upper bound can be fixed. A non-null bound both feeds the
    /// policy's custom min/max calculation and suppresses nice rounding on that side.
    /// </summary>
    public class _CustomLogAxisScale :_LogAxisScale{

        private readonly double? _minValue;
        private readonly double? _maxValue;

        public _CustomLogAxisScale(double logBase, double? minValue, double? maxValue, ILogAxisScalePolicy policy, ITickValueModelBuilder majorTickValueModelBuilder ) : base( logBase, policy, majorTickValueModelBuilder ){

            this._minValue = minValue;
            this._maxValue = maxValue;
        }

        /// <summary>
        /// With a fixed minimum, the incoming value is returned unchanged rather than rounded
        /// outward. Note that it returns the parameter, not _minValue itself.
        /// </summary>
        protected override double _createNiceMinValue( double minValue ) {

            if ( this._minValue != null ){

                return minValue;
            } else return base._createNiceMinValue(minValue);
        }

        protected override double _createNiceMaxValue( double maxValue ) {

            if ( this._maxValue != null ){

                return maxValue;
            } else return base._createNiceMaxValue(maxValue);
        }

        /// <summary>
        /// Replaces the policy's automatic min/max with its custom variant, passing the user
        /// bounds. The results are cast to double, so the policy must return non-null values.
        /// </summary>
        protected override void _calculateMinMax() {

            var value = this._policy.calculateCustomMinMax( this.___min, this.___max, this._minValue, this._maxValue );

            this.___min = (double) value._min;
            this.___max = (double) value._max;
        }
    }

    public class _LogAxisScale :_PaddingAxisScale , ILogAxisScale {

        private const double _defaultTickNumber = 10;

        /// <summary>
        /// Starts at 10; `_setTickNumber(null)` resets it to this default rather than storing null.
        /// </summary>
        private double? _tickNumber = _defaultTickNumber;

        /// <summary>
        /// Rounded bounds computed in `_calculate`; they are used for tick generation and as
        /// fallbacks in `_niceMin` and `_niceMax`.
        /// </summary>
        private double _minValueHelper;
        private double _maxValueHelper;

        protected readonly double _logBase;
        protected readonly ILogAxisScalePolicy _policy;

        public _LogAxisScale( double logBase, ILogAxisScalePolicy policy, ITickValueModelBuilder majorTickValueModelBuilder) : base( majorTickValueModelBuilder ) {

            // A base of 1 is rejected because log 1 is 0, so the scale would have no direction.
            if ( logBase == 1 ){

                throw new AssertError( ErrorCode.InvalidArgument, logBase );
            }

            this._logBase = logBase;
            this._policy = policy;
        }

        public override GrapeCity.DataVisualization.Options.ValueScaleType type {

            get
            {
                return GrapeCity.DataVisualization.Options.ValueScaleType.Logarithmic;
            }
        }

        public override double? _getTickNumber() {
            return this._tickNumber;
        }

        public override void _setTickNumber( double? value ) {

            if ( this._tickNumber != value){

                this._tickNumber = value == null ? (_defaultTickNumber) : (value);

                this._dirty();
            }
        }

        protected override double _niceMin(){

            var min = ArrayExtension.@get( this._getDomain(), 0 );

            var niceMin = base._niceMin();

            // The base class's nice minimum wins only when the domain min is usable and the value
            // is positive and below the helper. For example, with a helper of 1, a base value of
            // 0.5 is returned, but a base value of 0 falls back to 1.
            if ( min.HasValue && !Functions.isNaN(min) && niceMin > 0 && niceMin < this._minValueHelper ){

                return niceMin;
            } else {

                return this._minValueHelper;
            }
        }

        protected override double _niceMax(){

            var max = ArrayExtension.@get( this._getDomain(), 1 );

            var niceMax = base._niceMax();

            // The larger of the base nice maximum and the helper is kept, provided the domain max
            // is usable.
            if ( max.HasValue && !Functions.isNaN(max) && niceMax > this._maxValueHelper ){

                return niceMax;
            }
            
            return this._maxValueHelper;
        }

        public override double? value(double? domainValue ) {

            if ( domainValue is null || Functions.isNaN(domainValue) ){

                return null;
            }

            // Zero and negative values have no logarithm, so they cannot be placed on the axis.
            if ( domainValue <= 0 ){

                return null;
            }

            // Refreshes first so that ___valueRange and the start/end positions reflect any
            // pending changes.
            this._refresh();

            var domainValue2 = (double) domainValue;


            var valueRange = this.___valueRange;
            var max = (double) valueRange._max;
            var min = (double) valueRange._min;
            var x1 = this._start();
            var x2 = this._end();

            // Interpolates by the ratio of natural logs, so the actual base only picks the
            // direction. For example, with min 1, max 100 and a span of 0 to 200, a value of 10
            // gives ln10/ln100 = 0.5, which maps to 100.
            if ( this._logBase > 1 ){

                var lb = GrapeCity.DataVisualization.TypeScript.Math.log( max / min );

                // When min equals max, the ratio is 1 and its log is 0, so a null return avoids
                // dividing by zero.
                if ( lb == 0 ){

                    return null;
                }

                return GrapeCity.DataVisualization.TypeScript.Math.log( domainValue2 / min ) / lb * ( x2 - x1 ) + x1;
            }

            // For bases below 1 the axis is reversed: max maps to x1 and min maps to x2.
            if ( this._logBase < 1 ){

                var lb = GrapeCity.DataVisualization.TypeScript.Math.log( min / max );

                if ( lb == 0 ){

                    return null;
                }

                return GrapeCity.DataVisualization.TypeScript.Math.log( domainValue2 / max ) / lb * ( x2 - x1 ) + x1;
            }

            // Only reached when the base compares neither above nor below 1, for example when it
            // is NaN.
            return null;
        }

        protected override void _calculateDomain() {

            base._calculateDomain();
            // The policy adjustment must run after the base domain step, because it reads the
            // ___min and ___max that step produced.
            this._calculateMinMax();
        }

        protected virtual void _calculateMinMax() {

            var value = this._policy.calculateMinMax( this.___min, this.___max );

            this.___min = (double) value._min;
            this.___max = (double) value._max;
        }

        protected override void _calculateDomainByOrigin(){
            var value = this._policy.adjustMinMaxByOrigin( this.___min, this.___max, this._getOrigin() );

            this.___min = (double) value._min;
            this.___max = (double) value._max;
        }

        /// <summary>
        /// Relies on the helpers set in `_calculate`, so it must run after them.
        /// </summary>
        protected void _calculateValueRange( ) {

            this.___valueRange = this._policy.calculateValueRange( this._niceMin() , this._niceMax() );
        }

        protected override void _calculate() {

            base._calculate();

            // For a non-positive base the helpers are not recomputed and keep their previous
            // values, which start at 0.
            if ( this._logBase > 0 ){

                this._maxValueHelper = _createNiceMaxValue( this.___max );
                this._minValueHelper = _createNiceMinValue( this.___min );

                // A non-positive or NaN minimum is replaced by 1, keeping the lower bound valid
                // for logarithms.
                if ( this._minValueHelper <= 0 || Functions.isNaN(this._minValueHelper) ){

                    this._minValueHelper = 1;
                }

                if ( Functions.isNaN(this._maxValueHelper) ){

                    this._maxValueHelper = this.___max;
                }

                // An inverted pair is forced apart. For example, a min helper of 10 and a max
                // helper of 5 become 10 and 11.
                if (this._maxValueHelper < this._minValueHelper){

                    this._maxValueHelper = this._minValueHelper + 1;
                }
            }

            var ticks = this.__generateMajorTicks( this._minValueHelper , this._maxValueHelper , this._getMajorUnit() );

            // Major ticks are replaced only when their contents differ, whereas minor ticks are
            // always reassigned.
            if ( !_Util.numberArrayEquals( ticks, this._getMajorTicks() ) ){

                this._setMajorTicks( ticks );
            }

            var minorTicks =this.__generateMinorTicks( this._minValueHelper, this._maxValueHelper, this._getMinorUnit() );

            this._setMinorTicks( minorTicks ); 

            // Runs last because `_niceMin` and `_niceMax` read the helpers computed above.
            this._calculateValueRange();
        }

        protected virtual double _createNiceMinValue( double minValue ) {

            var niceMin = this._policy.calculateNiceMin( minValue, this._logBase );

            return (double) niceMin;
        }

        protected virtual double _createNiceMaxValue( double maxValue ) {

            var niceMax = this._policy.calculateNiceMax( maxValue, this._logBase );

            return (double) niceMax;
        }

        private List<double> __generateMajorTicks( double a, double b, double c ){

            return this._policy.generateMajorTicks( a, b, this._logBase, c );
        }

        private List<double> __generateMinorTicks( double a, double b, double c ){

            return this._policy.generateMinorTicks( a, b, this._logBase, c );
        }

    }

    /// <summary>
    /// Ordinal scale whose bounds come from the policy's custom min/max calculation using optional
    /// user values.
    /// </summary>
    public class _CustomOrdinalAxisScale : _OrdinalAxisScale {

        private readonly double? _minValue;

        private readonly double? _maxValue;

        public _CustomOrdinalAxisScale( double? minValue, double? maxValue, IOrdinalAxisScalePolicy policy, ITickValueModelBuilder majorTickValueModelBuilder, AxisScaleChangeCallback dataTicksChangeCallBack): base(policy, majorTickValueModelBuilder, dataTicksChangeCallBack)
        {
            this._minValue = minValue;
            this._maxValue = maxValue;
        }

        protected override void _calculateMinMax()
        {
            var value = this._policy.calculateCustomMinMax(this.___min, this.___max, this._minValue, this._maxValue);

            this.___min = (double) value._min;
            this.___max = (double) value._max;
        }

        /// <summary>
        /// Both regular ticks and data ticks are generated from the adjusted ___min and ___max, so
        /// they share the same range.
        /// </summary>
        protected override void _calculateTicks()
        {
            var min = this.___min;
            var max = this.___max;

            this._generateTicks(min, max);
            this._generateDataTicks(min, max);
        }

    }
}
