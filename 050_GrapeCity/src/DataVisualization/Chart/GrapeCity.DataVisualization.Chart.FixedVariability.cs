/*
 * Turns a list of values into one error-bar variability per value, each using the same fixed
 * offset on both sides. The offset can be set but never to a negative number. Entries that cannot
 * be used get an illegal marker.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity;
namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Given error values of +x and -x.
    /// </summary>
    public class FixedVariability : IVariabilityCalculator
    {
        /// <summary>
        /// Whether point attach agent should change the position of point join side.
        /// </summary>
        public bool _replaceJoin()
        {
            {
                // Always false for this calculator, so fixed error values never ask for the join
                // side to be moved.
                return false;
            }
        }
        public double? offset
        {
            set
            {
                {
                    // A null value compares false here, so null skips the throw and leaves the
                    // previous offset unchanged; 0 is accepted.
                    if (value < 0)
                    {
                        throw new OptionError(ErrorCode.UnexpectedNegativeValue, value);
                    }
                    if (value.HasValue)
                    {
                        __offset = value.Value;
                    }
                }
            }
        }
        /// <summary>
        /// Used until offset is assigned a non-null value.
        /// </summary>
        private double __offset = 0.1;
        /// <summary>
        /// Construct a FixedVariability instance.
        /// </summary>
        public FixedVariability()
        {
        }
        /// <summary>
        /// Calculate variability based on values.
        /// </summary>
        public List<IVariability> _calculate(List<double?> values)
        {
            {
                // Null or empty input yields null rather than an empty list.
                if (values == null || values.Count <= 0)
                {
                    return null;
                }
                List<IVariability> vvs = new List<IVariability>();
                foreach (double? value in values)
                {
                    // Null or NaN entries get an illegal placeholder instead of being skipped, so
                    // the result stays index-aligned with the input: [1, null, 3] gives three
                    // entries, the middle one illegal.
                    if (value.HasValue && !Functions.isNaN(value))
                    {
                        vvs.Add(Variability._from(__offset, __offset, (double) value.Value));
                    }
                    else
                    {
                        vvs.Add(Variability._illegal());
                    }
                }
                return vvs;
            }
        }
    }
}
