/*
 * Logarithmic and ordinal axis scales, with subclasses that honour user-fixed bounds. For the log
 * scale, _calculateDomain lets the policy settle ___min and ___max. _calculate then turns them
 * into rounded bounds _minValue and _maxValue, builds major and minor ticks between them, and
 * finally stores ___valueRange. value() maps positive data values into the start–end span by
 * taking logarithms of ratios within that range. The custom subclasses send the bounds through the
 * policy's calculateCustomMinMax, and the custom log scale leaves a bound unrounded when it is
 * fixed.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;
using System;
using System.Collections.Generic;
using static GrapeCity.DataVisualization.TypeScript.Functions;

namespace GrapeCity.DataVisualization.Chart
{
	public class _CustomLogAxisScale : _LogAxisScale
	{
		private readonly double? _customMinValue;
		private readonly double? _customMaxValue;

		public _CustomLogAxisScale(double logBase, double? minValue, double? maxValue, ILogAxisScalePolicy policy, ITickValueModelBuilder majorTickValueModelBuilder)
			: base(logBase, policy, majorTickValueModelBuilder)
		{
			_customMinValue = minValue;
			_customMaxValue = maxValue;
		}

		protected override double _createNiceMinValue(double minValue)
		{
			// When a custom minimum exists, the value is returned as passed rather than being
			// rounded by the policy.
			if (_customMinValue != null)
				return minValue;
			else
				return base._createNiceMinValue(minValue);
		}

		protected override double _createNiceMaxValue(double maxValue)
		{
			if (_customMaxValue != null)
				return maxValue;
			else
				return base._createNiceMaxValue(maxValue);
		}

		protected override void _calculateMinMax()
		{
			var minmax = _policy.calculateCustomMinMax(___min, ___max, _customMinValue, _customMaxValue);
			___min = (double)minmax._min;
			___max = (double)minmax._max;
		}
	}

	public class _LogAxisScale : _PaddingAxisScale, ILogAxisScale
	{
		private const double DEFAULT_TICK_NUMBER = 10;
		/// <summary>
		/// Passing null to the setter restores 10, so this field never becomes null.
		/// </summary>
		private double? _tickNumber = DEFAULT_TICK_NUMBER;
		private double _minValue;
		private double _maxValue;

		protected readonly double _logBase;
		protected readonly ILogAxisScalePolicy _policy;

		public _LogAxisScale(double logBase, ILogAxisScalePolicy policy, ITickValueModelBuilder majorTickValueModelBuilder)
			: base(majorTickValueModelBuilder)
		{
			// A base of 1 is rejected because log(1) is zero and would give every decade zero
			// width.
			if (logBase == 1) throw new AssertError(ErrorCode.InvalidArgument, logBase);
			_logBase = logBase;
			_policy = policy;
		}

		public override GrapeCity.DataVisualization.Options.ValueScaleType type { get { return GrapeCity.DataVisualization.Options.ValueScaleType.Logarithmic; } }
		public override double? _getTickNumber()
		{
			return _tickNumber;
		}

		public override void _setTickNumber(double? value)
		{
			// _dirty runs only on a real change, so setting the same value again does not trigger
			// a recalculation.
			if (_tickNumber != value)
			{
				switch (value)
				{
					case null:
						_tickNumber = DEFAULT_TICK_NUMBER;
						break;
					default:
						_tickNumber = value;
						break;
				}
				_dirty();
			}
		}

		protected override double _niceMin()
		{
			var minValue = ArrayExtension.get(_getDomain(), 0);
			var niceValue = base._niceMin();
			// The padded minimum from the base class wins only if it is positive and lower than
			// _minValue. For example, with _minValue 10, a nice value of 5 gives 5, while -2 gives
			// 10.
			if (minValue != null && !isNaN(minValue) && niceValue > 0 && niceValue < _minValue)
				return niceValue;
			return _minValue;
		}

		protected override double _niceMax()
		{
			var maxValue = ArrayExtension.get(_getDomain(), 1);
			var niceValue = base._niceMax();
			if (maxValue != null && !isNaN(maxValue) && niceValue > _maxValue)
				return niceValue;
			return _maxValue;
		}

		public override double? value(double? domainValue)
		{
			// Zero, negative and NaN values have no logarithm, so they get no position.
			if (domainValue == null || isNaN(domainValue) || domainValue <= 0)
				return null;
			_refresh();
			double current = domainValue.Value;
			var valueRange = ___valueRange;
			double max = valueRange._max.Value, min = valueRange._min.Value;
			double start = _start(), end = _end();
			if (_logBase > 1)
			{
				// The ratio does not depend on the base. With min 1, max 100, start 0, end 200 and
				// current 10: log(10)/log(100) = 0.5, which gives 100. A result of zero means min
				// equals max, and the method returns null.
				double range = GrapeCity.DataVisualization.TypeScript.Math.log(max / min);
				if (range != 0)
					return GrapeCity.DataVisualization.TypeScript.Math.log(current / min) / range * (end - start) + start;
				return null;
			}
			// A base below 1 measures from max, so max maps to start and min maps to end, which
			// reverses the axis.
			if (_logBase < 1)
			{
				double range = GrapeCity.DataVisualization.TypeScript.Math.log(min / max);
				if (range != 0)
					return GrapeCity.DataVisualization.TypeScript.Math.log(current / max) / range * (end - start) + start;
				return null;
			}
			return null;
		}

		protected override void _calculateDomain()
		{
			base._calculateDomain();
			// The policy adjusts the bounds only after the base domain has been found.
			_calculateMinMax();
		}

		protected virtual void _calculateMinMax()
		{
			var minmax = _policy.calculateMinMax(___min, ___max);
			___min = (double)minmax._min;
			___max = (double)minmax._max;
		}

		protected override void _calculateDomainByOrigin()
		{
			var minmax = _policy.adjustMinMaxByOrigin(___min, ___max, _getOrigin());
			___min = (double)minmax._min;
			___max = (double)minmax._max;
		}

		protected void _calculateValueRange()
		{
			___valueRange = _policy.calculateValueRange(_niceMin(), _niceMax());
		}

		protected override void _calculate()
		{
			base._calculate();
			if (_logBase > 0)
			{
				_maxValue = _createNiceMaxValue(___max);
				_minValue = _createNiceMinValue(___min);
				// The maximum is rounded first, so it can end up below a minimum that was forced
				// to 1. For example, a max of 0.5 then becomes 2.
				if (_minValue <= 0 || isNaN(_minValue))
					_minValue = 1;
				if (isNaN(_maxValue))
					_maxValue = ___max;
				if (_maxValue < _minValue)
					_maxValue = _minValue + 1;
			}
			var ticks = _generateMajorTicks(_minValue, _maxValue, _getMajorUnit());
			// Major ticks are replaced only when their contents differ.
			if (!_Util.numberArrayEquals(ticks, _getMajorTicks()))
				_setMajorTicks(ticks);
			var minorTicks = _generateMinorTicks(_minValue, _maxValue, _getMinorUnit());
			_setMinorTicks(minorTicks);
			// This must run last because _niceMin and _niceMax read the _minValue and _maxValue
			// set above.
			_calculateValueRange();
		}

		protected virtual double _createNiceMinValue(double minValue)
		{
			return _policy.calculateNiceMin(minValue, _logBase).Value;
		}

		protected virtual double _createNiceMaxValue(double maxValue)
		{
			return _policy.calculateNiceMax(maxValue, _logBase).Value;
		}

		private List<double> _generateMajorTicks(double a, double b, double c)
		{
			return _policy.generateMajorTicks(a, b, _logBase, c);
		}

		private List<double> _generateMinorTicks(double a, double b, double c)
		{
			return _policy.generateMinorTicks(a, b, _logBase, c);
		}
	}

	/// <summary>
	/// Ordinal scale whose bounds come from calculateCustomMinMax using the user-given minimum and
	/// maximum.
	/// </summary>
	public class _CustomOrdinalAxisScale : _OrdinalAxisScale
	{
		private readonly double? _customMinValue;
		private readonly double? _customMaxValue;

		public _CustomOrdinalAxisScale(
				double? minValue,
				double? maxValue,
				IOrdinalAxisScalePolicy policy,
				ITickValueModelBuilder majorTickValueModelBuilder,
				AxisScaleChangeCallback dataTicksChangeCallBack
			)
			: base(policy, majorTickValueModelBuilder, dataTicksChangeCallBack)
		{
			_customMinValue = minValue;
			_customMaxValue = maxValue;
		}

		protected override void _calculateMinMax()
		{
			var minmax = _policy.calculateCustomMinMax(___min, ___max, _customMinValue, _customMaxValue);
			___min = (double)minmax._min;
			___max = (double)minmax._max;
		}

		protected override void _calculateTicks()
		{
			// Both tick sets use the policy-adjusted ___min and ___max unchanged.
			double max = ___max, min = ___min;
			_generateTicks((double?)min, (double?)max);
			_generateDataTicks((double?)min, (double?)max);
		}
	}
}
