/*
 * Computes one sample standard deviation over the valid values of a series and multiplies it by a
 * weighting factor, which defaults to 1 and can be set through scale. Every valid point then gets
 * that same deviation together with the series mean. Null and NaN entries are left out of the
 * statistics but still get illegal placeholders. _replaceJoin reports true.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using GrapeCity.DataVisualization.TypeScript;

    public class StandardDeviation : IVariabilityCalculator
    {
        private double _scalarWeightingFactor/*ts:number = 1*/;

        public StandardDeviation()
        {
            this._scalarWeightingFactor = 1;
        }

        public bool _replaceJoin()
        {
            return true;
        }

        public double? scale
        {
            set
            {
                if (value == null)
                    return;

                if (value < 0)
                    /*ts*/throw new AssertError(ErrorCode.UnexpectedNegativeValue, value)/*te*/;

                this._scalarWeightingFactor = (double)value;
            }
        }

        public List<IVariability> _calculate(List<double?> samples)
        {
            var mean/*ts:double?*/ = 0d;

            var _samples/*tsType:List<number>*/ = samples.filter((/*ts*/value => value.HasValue && !Functions.isNaN(value)/*te*/));
            // With fewer than two valid samples, the n-1 denominator would be zero or the spread
            // meaningless, so null is returned.
            if (_samples == null || _samples.Count <= 1) return null;
            /*ts*/var/*te*/ sampleSize = _samples.Count;

            mean = _samples.reduce((/*ts*/(a, b) => a + b/*te*/), 0d).Value;
            mean = (double)mean / sampleSize;
            // For samples 2, 4 and 6, the mean is 4 and the squared deviations sum to 8. Dividing
            // by 2 gives 4, whose square root is 2, and at factor 1 the result is 2.
            var stdev = TypeScript.Math.sqrt(_samples.reduce((/*ts*/(a, b) => a + (b - mean) * (b - mean)/*te*/), 0d) / (sampleSize - 1)) * this._scalarWeightingFactor;

            var variabilities/*tsType:List<IVariability>*/ = new List<IVariability>();
            // This loop walks the unfiltered list, so each output entry lines up with its input
            // sample.
            foreach (var sample in samples)
            {
                if ((/*ts*/Functions.isNaN(sample)) || (sample == null))
                {
                    variabilities.push(Variability._illegal());
                    continue;
                }

                variabilities.push(Variability._from(stdev, stdev, mean));
            }

            return variabilities;
        }
    }
}
