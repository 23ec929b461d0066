/*
 * Computes a linear chart axis's value range, tick spacing and tick positions.
 * calculateCustomMinMax merges the data extent from the overridable calculateMinMax with optional
 * user bounds through the private adjustBy helpers. calculateMajorUnit picks a round step from a
 * range and a tick count using calculateExponent and the niceNumber overloads.
 * calculateNiceMin/calculateNiceMax snap bounds outward to that step, and calculateTicks lists the
 * tick values. The class keeps no state, so its public methods can be called in any order.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    ///<hidden/>
    public class _BaseLinearAxisScalePolicy : ILinearAxisScalePolicy, IAxisScalePolicy, IQueryInterface
    {
        /// <summary>
        /// Returns 0 for non-positive or NaN input. Otherwise it truncates log10 toward zero and,
        /// when the scaled value is under 3, rewrites the exponent. Example: 100 gives log 2 and
        /// 100/100 = 1 &lt; 3, so it becomes -1; 100/10^-1 = 1000 is not under 3, so it returns -1.
        /// For 500, 500/100 = 5 so 2 is returned unchanged.
        /// </summary>
        private double calculateExponent(double value)
        {
            if (value <= 0 || Functions.isNaN(value))
            {
                return 0;
            }
            double logarithm = Math.log(value) / Math.LN10;
            double exponent = logarithm >= 0 ? Math.floor(logarithm) : Math.ceil(logarithm);
            if (value / Math.pow(10d, exponent) < 3)
            {
                exponent = -exponent + 1;
                if (value / Math.pow(10d, exponent) < 3)
                {
                    exponent++;
                }
            }
            return exponent;
        }

        /// <summary>
        /// Scales value by 10^exponent and maps the fraction onto 1, 2, 4, 5 or 10. With round the
        /// fraction goes to the nearest of these; without it, to the next one up. Sign is dropped
        /// and zero is returned as is. Example: (40, 1, true) gives fraction 4, so 4 * 10 = 40.
        /// </summary>
        private double niceNumber(double value, double exponent, bool round)
        {
            if (value == 0)
            {
                return value;
            }
            if (value < 0)
            {
                value = -value;
            }
            double fraction = value / Math.pow(10d, exponent);
            double niceFraction = 10;
            if (round)
            {
                if (fraction < 1.5)
                {
                    niceFraction = 1;
                }
                else if (fraction < 3)
                {
                    niceFraction = 2;
                }
                else if (fraction < 4.5)
                {
                    niceFraction = 4;
                }
                else if (fraction < 7)
                {
                    niceFraction = 5;
                }
            }
            else
            {
                if (fraction <= 1)
                {
                    niceFraction = 1;
                }
                else if (fraction <= 2)
                {
                    niceFraction = 2;
                }
                else if (fraction <= 5)
                {
                    niceFraction = 5;
                }
            }
            return niceFraction * Math.pow(10d, exponent);
        }

        /// <summary>
        /// Derives its own exponent with floor(log10) and rounds the fraction up to 1, 2, 5 or 10,
        /// so the result is never below |value|. Example: 37 gives exponent 1, fraction 3.7, nice
        /// 5, result 50.
        /// </summary>
        private double niceNumber(double value)
        {
            if (value == 0)
            {
                return value;
            }
            if (value < 0)
            {
                value = -value;
            }
            double exponent = Math.floor(Math.log(value) / Math.LN10);
            double fraction = value / Math.pow(10d, exponent);
            double niceFraction = 10;
            if (fraction <= 1)
            {
                niceFraction = 1;
            }
            else if (fraction <= 2)
            {
                niceFraction = 2;
            }
            else if (fraction <= 5)
            {
                niceFraction = 5;
            }
            return niceFraction * Math.pow(10d, exponent);
        }

        /// <summary>
        /// Returns [min, max] for a user minimum with no user maximum. Data entirely at or below
        /// zero: a positive customMin gives [0, customMin], zero gives [-0.5, 0.5], and a customMin
        /// at or above the data max gives [customMin, 0]. Positive data with customMin at or above
        /// the data max gives [0, customMin]. In the other cases useActualMax keeps the passed-in
        /// max, and false takes actualMax.
        /// </summary>
        private List<double> adjustByCustomMin(double customMin, double actualMax, bool useActualMax, double min, double max)
        {
            double resultMin = min;
            double resultMax = max;
            if (actualMax <= 0)
            {
                if (customMin > 0)
                {
                    resultMin = 0;
                    resultMax = customMin;
                }
                else if (customMin == 0)
                {
                    resultMin = -0.5;
                    resultMax = 0.5;
                }
                else if (actualMax <= customMin)
                {
                    resultMin = customMin;
                    resultMax = 0;
                }
                else
                {
                    resultMin = customMin;
                    if (!useActualMax)
                    {
                        resultMax = actualMax;
                    }
                }
            }
            else if (customMin < actualMax)
            {
                resultMin = customMin;
                if (!useActualMax)
                {
                    resultMax = actualMax;
                }
            }
            else
            {
                resultMin = 0;
                resultMax = customMin;
            }
            return new List<double>
            {
                resultMin,
                resultMax
            };
        }

        /// <summary>
        /// Mirror of adjustByCustomMin for a lone user maximum. Data at or above zero: a negative
        /// customMax gives [customMax, 0], zero gives [-0.5, 0.5], and a customMax at or below the
        /// data min gives [0, customMax]. Mixed-sign data with customMax at or below the data min
        /// gives [customMax, 0]. Otherwise useActualMin keeps the passed-in min, and false takes
        /// actualMin.
        /// </summary>
        private List<double> adjustByCustomMax(double customMax, double actualMin, bool useActualMin, double min, double max)
        {
            double resultMin = min;
            double resultMax = max;
            if (actualMin >= 0)
            {
                if (customMax < 0)
                {
                    resultMin = customMax;
                    resultMax = 0;
                }
                else if (customMax == 0)
                {
                    resultMin = -0.5;
                    resultMax = 0.5;
                }
                else if (customMax <= actualMin)
                {
                    resultMin = 0;
                    resultMax = customMax;
                }
                else
                {
                    if (!useActualMin)
                    {
                        resultMin = actualMin;
                    }
                    resultMax = customMax;
                }
            }
            else if (customMax > actualMin)
            {
                if (!useActualMin)
                {
                    resultMin = actualMin;
                }
                resultMax = customMax;
            }
            else
            {
                resultMin = customMax;
                resultMax = 0;
            }
            return new List<double>
            {
                resultMin,
                resultMax
            };
        }

        /// <summary>
        /// Distinct bounds are returned unchanged and not reordered. Equal bounds are widened to
        /// reach zero, for example 5,5 becomes [0, 5] and -5,-5 becomes [-5, 0]. Both zero gives
        /// [-0.5, 0.5] so the range never has zero width.
        /// </summary>
        private List<double> adjustByCustomRange(double customMin, double customMax)
        {
            if (customMin != customMax)
            {
                return new List<double>
                {
                    customMin,
                    customMax
                };
            }
            if (customMax > 0)
            {
                return new List<double>
                {
                    0,
                    customMax
                };
            }
            if (customMin < 0)
            {
                return new List<double>
                {
                    customMin,
                    0
                };
            }
            return new List<double>
            {
                -0.5,
                0.5
            };
        }

        /// <summary>
        /// Overridable hook, so subclasses can supply a different data extent. This base version
        /// just wraps the inputs.
        /// </summary>
        public virtual IDataDomain calculateMinMax(double? min, double? max)
        {
            return new _DataDomain(min, max);
        }

        public IDataDomain adjustMinMaxByOrigin(double min, double max, double origin)
        {
            // A NaN origin leaves the range as is. Otherwise the nearer bound is moved out to
            // include it, for example min 2, max 9, origin 0 gives [0, 9].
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

        public IDataDomain calculateCustomMinMax(double? min, double? max, double? customMin, double? customMax, bool useActualMin, bool useActualMax)
        {
            // The domain comes through the virtual calculateMinMax, so an override decides the
            // actual extent used below. Nullable .Value throws when empty, so the single-bound and
            // no-bound branches need the relevant min, max and domain values present.
            IDataDomain domain = this.calculateMinMax(min, max);
            if (customMin.HasValue && customMax.HasValue)
            {
                List<double> range = this.adjustByCustomRange(customMin.Value, customMax.Value);
                min = ArrayExtension.get<double>(range, 0);
                max = ArrayExtension.get<double>(range, 1);
            }
            else if (customMin.HasValue)
            {
                List<double> range = this.adjustByCustomMin(customMin.Value, domain._max.Value, useActualMax, min.Value, max.Value);
                min = ArrayExtension.get<double>(range, 0);
                max = ArrayExtension.get<double>(range, 1);
            }
            else if (customMax.HasValue)
            {
                List<double> range = this.adjustByCustomMax(customMax.Value, domain._min.Value, useActualMin, min.Value, max.Value);
                min = ArrayExtension.get<double>(range, 0);
                max = ArrayExtension.get<double>(range, 1);
            }
            else
            {
                // With no user bounds, a false flag replaces that bound with the domain's value,
                // and a true flag keeps the argument.
                if (!useActualMin)
                {
                    min = domain._min.Value;
                }
                if (!useActualMax)
                {
                    max = domain._max.Value;
                }
            }
            return new _DataDomain(min, max);
        }

        public double calculateNiceMax(double max, double majorUnit)
        {
            // A zero unit is treated as 1 so the division stays finite.
            if (majorUnit == 0)
            {
                majorUnit = 1;
            }
            // Exact multiples are kept. Otherwise max is rounded up to the next multiple, for
            // example max 23 with unit 5 gives floor(4.6) = 4, 20 ≠ 23, so 25.
            if (Math.floor(max / majorUnit) * majorUnit == max)
            {
                return max;
            }
            return (Math.floor(max / majorUnit) + 1) * majorUnit;
        }

        public double calculateNiceMin(double min, double majorUnit)
        {
            if (majorUnit == 0)
            {
                majorUnit = 1;
            }
            // Rounds down to a multiple of the unit, so negative values move away from zero, for
            // example -7 with unit 5 gives floor(-1.4) * 5 = -10.
            return Math.floor(min / majorUnit) * majorUnit;
        }

        public double calculateMajorUnit(double range, double tickNumber)
        {
            // The exponent feeds the niceNumber calls negated. Example: range 100 with 5 ticks
            // gives exponent -1, rawUnit 20, and niceNumber(40, 1, true) = 40 ≥ 20, so 40 is
            // returned.
            double exponent = this.calculateExponent(range);
            double rawUnit = range / tickNumber;
            double unit = this.niceNumber(2 * rawUnit, -exponent, true);
            // Each fallback runs only when the candidate step is still below the raw unit. The
            // final overload always rounds up, so the result is at least rawUnit. For range 500
            // with 5 ticks both earlier candidates are under 100 and niceNumber(100) returns 100.
            if (unit < rawUnit)
            {
                unit = this.niceNumber(rawUnit, -exponent + 1, false);
            }
            if (unit < rawUnit)
            {
                unit = this.niceNumber(rawUnit);
            }
            return unit;
        }

        public virtual List<double> calculateTicks(double? min, double? max, double unit, double precision)
        {
            var result = new List<double>();
            // A missing or NaN bound yields an empty list.
            if (!min.HasValue || !max.HasValue || Functions.isNaN(min) || Functions.isNaN(max))
            {
                return result;
            }
            // When the range spans zero, ticks are anchored at 0 so zero is always a tick. They
            // are generated downward and then upward.
            if (min <= 0 && max >= 0)
            {
                double tick = 0;
                // Adds ticks down to min minus precision, then reverses them so the list stays
                // ascending before the upward pass appends. Example: min -3, max 7, unit 2,
                // precision 0 gives -2, 0, 2, 4, 6.
                while (min.Value - tick <= precision)
                {
                    ArrayExtension.push<double>(result, new double[]
                    {
                        tick
                    });
                    double next = tick - unit;
                    // Stops when adding the unit no longer changes the value (zero unit or a step
                    // lost to float rounding), which would otherwise loop forever.
                    if (next == tick)
                    {
                        break;
                    }
                    tick = next;
                }
                ArrayExtension.reverse<double>(result);
                tick = unit;
                while (tick - max.Value <= precision)
                {
                    ArrayExtension.push<double>(result, new double[]
                    {
                        tick
                    });
                    double next = tick + unit;
                    if (next == tick)
                    {
                        break;
                    }
                    tick = next;
                }
            }
            else
            {
                // A one-sided zero-width range gets no ticks. Otherwise ticks start exactly at min
                // and step by unit up to max plus precision.
                if (min == max)
                {
                    return result;
                }
                double tick = min.Value;
                while (tick - max.Value <= precision)
                {
                    ArrayExtension.push<double>(result, new double[]
                    {
                        tick
                    });
                    double next = tick + unit;
                    if (next == tick)
                    {
                        break;
                    }
                    tick = next;
                }
            }
            return result;
        }

        public IDataDomain calculateValueRange(double min, double max)
        {
            return new _DataDomain(min, max);
        }

        public virtual IQueryInterface queryInterface(string name)
        {
            // Only the linear-policy name resolves to this object, and all other names give null.
            // It is virtual so subclasses can answer more names.
            if (name == "ILinearAxisScalePolicy")
            {
                return this;
            }
            return null;
        }
    }
}
