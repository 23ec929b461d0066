/*
 * Computes the domain and the tick and label positions for an ordinal axis. The bound methods wrap
 * min and max in a _DataDomain, optionally replacing them with custom bounds or stretching them to
 * take in an origin. Each tick and label method first passes the requested unit through a step
 * limiter, which widens the step when the range would need too many of them. It then walks from a
 * start value up to max by that step. The major unit is a fixed 1 that subclasses may override,
 * and queryInterface finds the object by interface name.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BaseOrdinalAxisScalePolicy : IOrdinalAxisScalePolicy
    {
        /// <summary>
        /// A unit of zero or less is returned unchanged. Otherwise at most 999 steps are allowed:
        /// with min 0, max 5000 and unit 1, 5000/1 exceeds 999, so the step becomes ceil(5000/999)
        /// = 6.
        /// </summary>
        private double getMajorStep(double min, double max, double unit)
        {
            double range;
            range = max - min;
            if (unit <= 0)
            {
                return unit;
            }
            if (!(range / unit > 999))
            {
                return unit;
            }
            return TypeScript.Math.ceil(range / 999);
        }
        /// <summary>
        /// The minor unit is kept if the range holds at most 1999 of them. Otherwise the result is
        /// half of the major step, limited as in getMajorStep: with range 5000, minor 0.5 and major
        /// 1, 10000 exceeds 1999 and 5000 exceeds 999, so the result is ceil(5000/999) * 0.5 = 3.
        /// </summary>
        private double getMinorStep(double min, double max, double majorUnit, double minorUnit)
        {
            double range;
            range = max - min;
            if (minorUnit <= 0)
            {
                return minorUnit;
            }
            if (!(range / minorUnit > 1999))
            {
                return minorUnit;
            }
            if (majorUnit <= 0)
            {
                return majorUnit * 0.5;
            }
            if (!(range / majorUnit > 999))
            {
                return majorUnit * 0.5;
            }
            return TypeScript.Math.ceil(range / 999) * 0.5;
        }
        private List<double> generateLabelValues(double min, double max, double step)
        {
            List<double> values;
            double current;
            // Labels never come closer than one unit apart, even if the limiter returned a smaller
            // or non-positive step.
            if (step < 1)
            {
                step = 1;
            }
            values = new List<double>();
            // Labels start at min rounded and stop at floor(max). For example, min 0.4, max 3.7
            // and step 1 give 0, 1, 2, 3.
            current = TypeScript.Math.round(min);
            for (; ; )
            {
                if (current <= TypeScript.Math.floor(max))
                {
                    // The digit count passed to toFixed is 1/step, so it shrinks as the step
                    // grows.
                    values.push(TypeScript.Functions.parseFloat(current.toFixed(1 / step)));
                    current += step;
                    continue;
                }
                break;
            }
            return values;
        }
        private List<double> generateMajorValues(double min, double max, double step)
        {
            List<double> values;
            double current;
            values = new List<double>();
            current = min;
            for (; ; )
            {
                if (current <= max)
                {
                    values.push(TypeScript.Functions.parseFloat(current.toFixed(1 / step)));
                    current += step;
                    continue;
                }
                break;
            }
            return values;
        }
        private List<double> generateMinorValues(double min, double max, double step)
        {
            List<double> values;
            double current;
            values = new List<double>();
            current = min;
            for (; ; )
            {
                if (current <= max)
                {
                    // Unlike major and label values, minor values are stored as computed without
                    // toFixed formatting.
                    values.push(current);
                    current += step;
                    continue;
                }
                break;
            }
            return values;
        }
        public IDataDomain calculateMinMax(double? min, double? max)
        {
            return new _DataDomain(min, max);
        }
        public IDataDomain calculateCustomMinMax(double? min, double? max, double? customMin, double? customMax)
        {
            var domain = calculateMinMax(min, max);
            // The checks compare against null rather than falsiness, so a custom bound of 0 still
            // replaces the computed one.
            if (customMin != null)
            {
                domain._min = customMin;
            }
            if (customMax != null)
            {
                domain._max = customMax;
            }
            return domain;
        }
        public IDataDomain adjustMinMaxByOrigin(double min, double max, double origin)
        {
            // A NaN origin leaves the bounds untouched. Otherwise the range is extended on one
            // side to include it: min 2, max 10 and origin 0 give a domain from 0 to 10.
            if (!TypeScript.Functions.isNaN(origin))
            {
                if (origin < min)
                {
                    min = origin;
                }
                else
                {
                    if (origin > max)
                    {
                        max = origin;
                    }
                }
            }
            return new _DataDomain(min, max);
        }
        public virtual double calculateMajorUnit(double min, double max)
        {
            // Returns 1 for any range, so major ticks fall one ordinal position apart until the
            // limiter widens them.
            return 1;
        }
        public List<double> generateMajorTicks(double min, double max, double majorUnit)
        {
            return this.generateMajorValues(min, max, this.getMajorStep(min, max, majorUnit));
        }
        public List<double> generateMinorTicks(double min, double max, double majorUnit, double minorUnit)
        {
            return this.generateMinorValues(min, max, this.getMinorStep(min, max, majorUnit, minorUnit));
        }
        public List<double> generateLabels(double min, double max, double labelUnit)
        {
            return this.generateLabelValues(min, max, this.getMajorStep(min, max, labelUnit));
        }
        public IDataDomain calculateValueRange(double min, double max)
        {
            return new _DataDomain(min, max);
        }
        public virtual IQueryInterface queryInterface(string name)
        {
            // Matching is by exact interface name; any other name yields null.
            switch (name)
            {
                case "IOrdinalAxisScalePolicy":
                    return this;
            }
            return null;
        }
    }
}
