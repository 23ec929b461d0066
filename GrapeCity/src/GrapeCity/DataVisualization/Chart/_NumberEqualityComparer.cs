/*
 * Compares nullable doubles so that two nulls are equal and two NaNs are equal, unlike the ==
 * operator, for which NaN never equals NaN. Shared instances for single numbers and for lists are
 * created once in the static constructor.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _NumberEqualityComparer : IEqualityComparer<double?>
    {
        public static readonly IEqualityComparer<double?> _numberEqualityComparer;
        public static readonly IEqualityComparer<List<double>> _numberArrayEqualityComparer;
        public bool _equalsWith(double? a, double? b)
        {
            if ((a == null) && (b == null))
            {
                return true;
            }
            if ((a == null) || (b == null))
            {
                return false;
            }
            // NaN pairs must be matched here, because the final == would report them unequal.
            if (Functions.isNaN(a) && Functions.isNaN(b))
            {
                return true;
            }
            if (Functions.isNaN(a) || Functions.isNaN(b))
            {
                return false;
            }
            return a == b;
        }
        static _NumberEqualityComparer()
        {
            _numberEqualityComparer = new _NumberEqualityComparer();
            _numberArrayEqualityComparer = new ListEqualityComparer();
        }
    }
}
