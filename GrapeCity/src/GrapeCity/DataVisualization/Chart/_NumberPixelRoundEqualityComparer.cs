/*
 * Compares nullable doubles with a tolerance, so coordinates closer than a fraction of a pixel
 * count as the same. Null and NaN each match only their own kind.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _NumberPixelRoundEqualityComparer : IEqualityComparer<double?>
    {
        public static readonly IEqualityComparer<double?> _numberPixelRoundEqualityComparer;
        /// <summary>
        /// Null means 0.1 is used at comparison time.
        /// </summary>
        private readonly double? _precision;
        public _NumberPixelRoundEqualityComparer(double? precision = null)
        {
            this._precision = precision;
        }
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
            if (Functions.isNaN(a) && Functions.isNaN(b))
            {
                return true;
            }
            if (Functions.isNaN(a) || Functions.isNaN(b))
            {
                return false;
            }
            {
                var _as = a.Value;
                var bs = b.Value;
                // The test is strict: with 0.1, 10.0 and 10.05 are equal, while 10.0 and 10.2 are
                // not.
                return Math.abs(_as - bs) < _NativeExtension._toNonNullNumber(this._precision, 0.1);
            }
        }
        static _NumberPixelRoundEqualityComparer()
        {
            // The shared instance has no precision and so uses the 0.1 default.
            _numberPixelRoundEqualityComparer = new _NumberPixelRoundEqualityComparer();
        }
    }
}
