/*
 * Provides null-guarding wrappers around the _AnyTypeExtension conversions. Each method returns
 * null for a null input and otherwise hands the value to _toNumber, _toString or _toDate. Callers
 * therefore get nullable results without checking for null first.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _AnyTypeUtility
    {
        public static double? _toNumberOrNull(object value)
        {
            if (value != null)
                return _AnyTypeExtension._toNumber(value);
            else
                return null;
        }
        
        public static string _toStringOrNull(object value)
        {
            if (value != null)
                return _AnyTypeExtension._toString(value);
            else
                return null;
        }

        public static GrapeCity.DataVisualization.TypeScript.Date _toDateOrNull(object value)
        {
            if (value != null)
                return _AnyTypeExtension._toDate(value);
            else
                return null;
        }
    }
}
