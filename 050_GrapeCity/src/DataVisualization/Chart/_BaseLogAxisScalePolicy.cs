/*
 * Provides the default value-range and tick logic for a logarithmic axis. Domains are built as
 * plain min/max pairs, optionally widened to include an origin or overridden by custom bounds.
 * Bounds are rounded outward to powers of the log base, and major tick values are generated, while
 * minor ticks come back empty. calculateCustomMinMax goes through the virtual calculateMinMax, so
 * a subclass's domain is what custom bounds get applied to.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BaseLogAxisScalePolicy : ILogAxisScalePolicy, IAxisScalePolicy, IQueryInterface
    {
        public virtual IDataDomain calculateMinMax(double? min, double? max)
        {
            return new _DataDomain(min, max);
        }

        /// <summary>
        /// Each custom bound replaces its end independently; a null custom value keeps the end
        /// computed by calculateMinMax.
        /// </summary>
        public IDataDomain calculateCustomMinMax(double? min, double? max, double? customMin, double? customMax)
        {
            var range = calculateMinMax(min, max);
            if (customMin.HasValue)
            {
                range._min = customMin;
            }
            if (customMax.HasValue)
            {
                range._max = customMax;
            }
            return range;
        }

        public IDataDomain adjustMinMaxByOrigin(double min, double max, double origin)
        {
            // A NaN origin is ignored, and an origin inside [min, max] changes nothing, so the
            // domain can only widen.
            if (!Functions.isNaN(origin))
            {
                if (origin < min)
                {
                    min = origin;
                }
                else if (origin > max)
                {
                    max = origin;
                }
            }
            return new _DataDomain(min, max);
        }

        public double? calculateNiceMax(double max, double logBase)
        {
            var logF = Math.log(logBase);
            // The base is tested first because a base of exactly 1 has a zero logarithm; that case
            // returns null.
            if (logBase > 1.0)
            {
                // Subtracting 1e-9 keeps an exact power from rounding up one step, so for base 10
                // a max of 1000 stays 1000 while 150 becomes 1000.
                var maxP = Math.ceil(Math.log(max) / logF - 0.000000001);
                return Math.pow(logBase, maxP);
            }
            if (logBase < 1.0)
            {
                var minPow = Math.floor(Math.log(max) / logF - 0.000000001);
                // For a base below 1 and a max of at most 1, a negative power is clamped to 0
                // before the result is rounded up.
                if (max <= 1.0)
                {
                    minPow = minPow < 0 ? 0.0 : minPow;
                }
                return Math.ceil(Math.pow(logBase, minPow));
            }
            return null;
        }

        public double? calculateNiceMin(double min, double logBase)
        {
            var logF = Math.log(logBase);
            if (logBase > 1)
            {
                // Adding 1e-9 lets a value a hair below a power floor to that power; for base 10 a
                // min of 5 gives power 0, so the result is 1.
                var minPow = Math.floor(Math.log(min) / logF + 0.000000001);
                return Math.pow(logBase, minPow);
            }
            if (logBase < 1)
            {
                var minPower = Math.abs(Math.ceil(Math.log(min) / logF - 0.000000001));
                return Math.pow(logBase, minPower);
            }
            return null;
        }

        public virtual List<double> generateMajorTicks(double min, double max, double logBase, double majorUnit)
        {
            var ticks = new List<double>();
            var logF = Math.log(logBase);
            var startPower = (int)Math.floor(Math.log(min) / logF);
            var endPower = (int)Math.ceil(Math.log(max) / logF);

            // With no positive majorUnit, ticks fall on powers of logBase. A positive majorUnit is
            // raised to at least logBase, and when it is larger, ticks become its own powers, so
            // majorUnit 100 over [1, 1e6] gives 1, 100, 1e4, 1e6.
            var segFlag = true;
            var trueMinorUnit = logBase;
            if (majorUnit > 0)
            {
                segFlag = false;
                trueMinorUnit = majorUnit;
            }

            if (trueMinorUnit < logBase)
            {
                trueMinorUnit = logBase;
            }

            if (!segFlag && trueMinorUnit > logBase)
            {
                var unitLog = Math.log(trueMinorUnit);
                startPower = (int)Math.floor(Math.log(min) / unitLog);
                endPower = (int)Math.ceil(Math.log(max) / unitLog);
            }

            for (var i = startPower; i <= endPower; i++)
            {
                if (segFlag)
                {
                    var powerTick = Math.pow(logBase, i);
                    // With the default step equal to logBase, only j = 0 passes this test, so each
                    // in-range power goes to the front of the list through unshift.
                    for (var j = 0; j * trueMinorUnit < logBase - 1; j++)
                    {
                        var currentValue = powerTick * (1 + j * trueMinorUnit);
                        // Floor and ceil can reach one power past the data, so values outside
                        // [min, max] are dropped.
                        if (currentValue < min || currentValue > max)
                        {
                            continue;
                        }
                        if (j != 0)
                        {
                            ticks.push(currentValue);
                        }
                        else
                        {
                            ticks.unshift(currentValue);
                        }
                    }
                }
                else
                {
                    var currentValue = Math.pow(trueMinorUnit, i);
                    if (currentValue < min || currentValue > max)
                    {
                        continue;
                    }
                    ticks.push(currentValue);
                }
            }
            return ticks;
        }

        public virtual List<double> generateMinorTicks(double min, double max, double logBase, double minorUnit)
        {
            return new List<double>();
        }

        public IDataDomain calculateValueRange(double min, double max)
        {
            return new _DataDomain(min, max);
        }

        /// <summary>
        /// Only the exact name "ILogAxisScalePolicy" returns this policy; every other name returns
        /// null.
        /// </summary>
        public virtual IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "ILogAxisScalePolicy": return this;
                default: return null;
            }
        }
    }
}
