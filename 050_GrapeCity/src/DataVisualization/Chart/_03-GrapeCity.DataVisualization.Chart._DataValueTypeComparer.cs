/*
 * Orders chart data values, returning a negative, zero or positive double. Only the sign matters.
 * Null comes first, then values are compared by type: numbers by difference with NaN first,
 * strings by locale, booleans with false before true, and dates by their numeric value. Mixed
 * types log a warning and fall back to coarse rules. A shared instance is kept in
 * _defaultDataValueTypeComparer.
 */
namespace GrapeCity.DataVisualization.Chart
{
	using System.Collections.Generic;
    using GrapeCity.DataVisualization.TypeScript;
	
	
    using Options = GrapeCity.DataVisualization.Options;
    public class _DataValueTypeComparer : IComparer<Options.DataValueType>
    {
        /// <summary> Defines the default _DataValueTypeComparer. </summary>
        public static readonly _DataValueTypeComparer _defaultDataValueTypeComparer;
        static _DataValueTypeComparer()
        {
            _defaultDataValueTypeComparer = new _DataValueTypeComparer();
        }
        public double _compare(Options.DataValueType a, Options.DataValueType b)
        {
            if (a == (Options.DataValueType)null)
            {
                if (b == (Options.DataValueType)null)
                {
                    return 0;
                }
                return -1;
            }

            if (b == (Options.DataValueType)null)
            {
                return 1;
            }

            if (Functions.TypeOf(a) == "number" && Functions.TypeOf(b) == "number")
            {
                // NaN is placed before every real number so that subtraction, which would yield
                // NaN, is never used for it.
                var nana = Functions.isNaN((double)(double)a);
                var nanb = Functions.isNaN((double)(double)b);
                if (nana && nanb)
                {
                    return 0;
                }
                else if (nana)
                {
                    return -1;
                }
                else if (nanb)
                {
                    return 1;
                }
                else
                {
                    // For example, 3 and 5 give -2, so 3 sorts first.
                    return ((double)(double)a) - ((double)(double)b);
                }
            }

            if (Functions.TypeOf(a) == "string" && Functions.TypeOf(b) == "string")
            {
                return StringExtension.localeCompare((string)a, (string)b);
            }

            if (Functions.TypeOf(a) == "boolean" && Functions.TypeOf(b) == "boolean")
            {
                if (a == b)
                {
                    return 0;
                }
                // After the equality check, true against false gives 1, so false sorts before
                // true.
                return a == (Options.DataValueType)true ? 1 : -1;
            }

            if (a.Value is Date && b.Value is Date)
            {
                return a.valueOf() - b.valueOf();
            }

            _NativeExtension._ConsoleWarning("Compare data between different data type.");

            if (Functions.TypeOf(a) == "number" && Functions.isNaN(a))
            {
                return -1;
            }

            if (Functions.TypeOf(b) == "number" && Functions.isNaN(b))
            {
                return 1;
            }

            // Values of different types give -1 whichever side each one is on.
            if (Functions.TypeOf(a) != Functions.TypeOf(b))
            {
                return -1;
            }

            // This is reached only when both values share a type that no earlier branch handled.
            // _toNumericValue then either maps them to numbers or throws.
            var ma = this._toNumericValue(a);
            var mb = this._toNumericValue(b);
            return ma - mb;
        }
        /// <summary>
        /// Numbers map to themselves, strings to 0, true to 1 and false to 0, and dates to
        /// valueOf(). Any other value throws RuntimeError with ErrorCode.Unknown.
        /// </summary>
        private double _toNumericValue(Options.DataValueType a)
        {
            if (Functions.TypeOf(a) == "number")
            {
                return (double)(double)a;
            }

            if (Functions.TypeOf(a) == "string")
            {
                return 0;
            }

            if (Functions.TypeOf(a) == "boolean")
            {
                return a == (Options.DataValueType)true ? 1 : 0;
            }

            if (a.Value is Date)
            {
                return a.valueOf();
            }
            else
            {
                throw new RuntimeError(ErrorCode.Unknown, a);
            }
        }
    }
}
