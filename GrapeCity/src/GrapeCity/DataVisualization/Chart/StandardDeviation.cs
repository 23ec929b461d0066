/*
 * Computes one sample standard deviation from the valid entries of a list and multiplies it by a
 * non-negative scale, which is 1 by default. That single result is repeated for every valid input
 * position, with the mean passed as the centre value. Missing or NaN positions get an illegal
 * marker instead.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class StandardDeviation : IVariabilityCalculator
    {
        private double _scale;

        public StandardDeviation() {
            this._scale = 1;
        }

        public bool _replaceJoin() {
            return true;
        }

        public double? scale
        {
            set
            {
                if (value.HasValue && value < 0)
                    throw new AssertError(ErrorCode.UnexpectedNegativeValue, value);
                if (value.HasValue) {
                    this._scale = value.Value;
                }
            }
        }

        public List<IVariability> _calculate(List<double?> samples) {
            //remove undefined or NaN
            List<double?> arr = ArrayExtension.filter(samples, a =>
            {
                if (a.HasValue && !Functions.isNaN(a))
                {
                    return true;
                }
                return false;
            });

            // At least two valid samples are needed because the divisor below is the count minus
            // one.
            if (arr == null || arr.Count <= 1)
                return null;

            int valuesLength = arr.Count;

            System.Func<double?, double?, double?> average = (a, b) =>
            {
                if (a.HasValue && b.HasValue)
                    return a + b;
                return null;
            };

            // The reduce adds the values starting from 0, and dividing by the count gives the mean
            // x.
            double x = ArrayExtension.reduce<double?>(arr, average, 0).Value / valuesLength;
            double? sum = ArrayExtension.reduce(arr, (a, b) =>
            {
                double? m = (b - x);
                return a + m * m;
            }, 0);

            // Values 2 and 4 give a mean of 3 and squared deviations summing to 2, so sqrt(2/1) is
            // about 1.414 before scaling.
            double variability = Math.sqrt(sum.Value / (valuesLength - 1)) * this._scale;

            List<IVariability> composeds = new List<IVariability>();
            // This loops over the original samples rather than the filtered list, so each output
            // position matches an input position.
            foreach (double? a in samples) {
                if (!a.HasValue || Functions.isNaN(a))
                {
                    ArrayExtension.push(composeds, Variability._illegal());
                    continue;
                }
                ArrayExtension.push(composeds, Variability._from(variability, variability, x));
            }
            return composeds;
        }
    }
}
