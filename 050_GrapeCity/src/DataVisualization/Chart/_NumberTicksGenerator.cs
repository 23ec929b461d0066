/*
 * Builds evenly spaced axis tick values covering a numeric range. The range and a wanted tick
 * count are checked once in the constructor. The first _ticks call picks an interval of 1, 2 or 5
 * times a power of ten, or uses a unit set beforehand, and caches the resulting list.
 */
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _NumberTicksGenerator
    {
        public double? _getUnit()
        {
            return _unit;
        }

        public void _setUnit(double? value)
        {
            _unit = value;
        }

        /// <summary>
        /// The list is built once and reused, so a unit set through _setUnit after the first call
        /// does not change the result.
        /// </summary>
        public List<double> _ticks()
        {
            if (_valueTicks == null)
            {
                _valueTicks = _calculateTicks(_minimum(), _maximum());
            }

            return _valueTicks;
        }

        protected double _minimum()
        {
            return _minValue;
        }

        protected double _maximum()
        {
            return _maxValue;
        }

        protected double _count()
        {
            return _countValue;
        }

        public _NumberTicksGenerator(double minimum, double maximum, double count)
        {
            // Equal bounds are allowed and later yield a single tick.
            if (maximum < minimum) throw new AssertError(ErrorCode.LowerThanOrEqualToNumberValueRequired, new object[] { maximum, minimum });
            if (count <= 0) throw new AssertError(ErrorCode.PositiveIntegerExpected, new object[] { count });

            _minValue = minimum;
            _maxValue = maximum;
            _countValue = count;
        }

        /// <summary>
        /// Geometric midpoints between the nice steps 1, 2, 5 and 10, used to round a normalized
        /// interval to the nearest of them.
        /// </summary>
        private static readonly double _sqrt50 = Math.sqrt(50);
        private static readonly double _sqrt10 = Math.sqrt(10);
        private static readonly double _sqrt2 = Math.sqrt(2);

        private readonly double _minValue;
        private readonly double _maxValue;
        private readonly double _countValue;
        private double? _unit;
        private List<double> _valueTicks;

        private double _indexOfGe(double a)
        {
            // Zero is handled first because multiplying it by ten would never leave the loop.
            if (a == 0) return 0;
            var index = 0;
            // Counts the factors of ten needed to bring a fraction to magnitude 1 or more: for
            // 0.05 the loop gives 0.5, then 5, so it returns 2. Values of magnitude 1 or more
            // return 0.
            while (-1 < a && a < 1)
            {
                a *= 10;
                index++;
            }
            return index;
        }

        protected List<double> _calculateTicks(double minimum, double maximum)
        {
            double? unit = null;
            double digits;
            double start;
            double end;
            double test;

            var result = new List<double>();

            // A zero-width range returns only its one value, which also keeps _niceInterval from
            // taking the log of a zero quotient.
            if (maximum == minimum)
            {
                result.push(minimum);
                return result;
            }

            if ((unit = _getUnit()) == null)
            {
                unit = _niceInterval(minimum, maximum, _count());
            }

            digits = _indexOfGe(unit.Value);
            // A unit set through _setUnit keeps its decimal places, up to the 15 that toFixed
            // can round to.
            while (_getUnit() != null && digits < 15 && _niceFloor(unit.Value, digits) != unit.Value)
            {
                digits++;
            }
            // Rounds the unit to the chosen number of decimals, so a computed 0.2 stays 0.2 with
            // digits 1.
            unit = _niceFloor(unit.Value, digits);

            // Snaps the bounds outward to multiples of the unit: with min 3, max 97 and unit 20
            // this gives 0 and 100.
            start = Math.floor(minimum / unit.Value) * unit.Value;
            end = Math.ceil(maximum / unit.Value) * unit.Value;

            // Each step and both bounds are rounded to the same decimals so floating drift such as
            // 0.1 + 0.2 does not skip or duplicate the last tick.
            for (test = _niceFloor(start, digits); test <= _niceFloor(end, digits); test = _niceFloor(test + unit.Value, digits))
            {
                result.push(test);
            }
            return result;
        }

        private double _niceFloor(double a, double digits)
        {
            // Rounds through a fixed-decimal string and parses it back.
            return Functions.parseFloat(a.toFixed(digits));
        }

        private double _niceInterval(double a, double b, double c)
        {
            if (b < a) throw new AssertError(ErrorCode.LowerThanOrEqualToNumberValueRequired, new object[] { b, a });
            if (c <= 0) throw new AssertError(ErrorCode.PositiveIntegerExpected, new object[] { c });

            // Example: a 0, b 100, c 5 gives quotient 20, digit 10 and a normalized value of 2.
            // That is at least sqrt2 but below sqrt10, so the unit is 20 and the ticks run 0, 20,
            // …, 100.
            var quotient = (b - a) / c;
            var digit = Math.pow(10, Math.floor(Math.log(quotient) / Math.LN10));
            var quotientDigitNormalized = quotient / digit;
            var unit = digit;
            if (quotientDigitNormalized >= _sqrt50)
            {
                unit *= 10;
            }
            else if (quotientDigitNormalized >= _sqrt10)
            {
                unit *= 5;
            }
            else if (quotientDigitNormalized >= _sqrt2)
            {
                unit *= 2;
            }

            return unit;
        }
    }
}
