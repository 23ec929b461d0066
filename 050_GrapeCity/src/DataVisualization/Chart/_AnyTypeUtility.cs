/*
 * Null-preserving wrappers around the _AnyTypeExtension conversions. Each returns null for a null
 * input and otherwise delegates to _toNumber, _toString or _toDate. This lets nullable results
 * stay null rather than passing null into the conversion.
 */
using GrapeCity.DataVisualization.TypeScript;
using System.Text.Json;

namespace GrapeCity.DataVisualization.Chart
{
    public class _AnyTypeUtility
    {
        //nullable转换器，用于从object->double?
        public static double? _toNumberOrNull(object value)
        {
            if (value == null)
            {
                return null;
            }

            return _AnyTypeExtension._toNumber(value);
        }

        //nullable转换器，用于从object->string
        public static string _toStringOrNull(object value)
        {
            if (value == null)
            {
                return null;
            }

            return _AnyTypeExtension._toString(value);
        }

        //nullable转换器，用于从object->Date
        public static global::GrapeCity.DataVisualization.TypeScript.Date _toDateOrNull(object value)
        {
            if (value == null)
            {
                return null;
            }

            return _AnyTypeExtension._toDate(value);
        }
    }
}
