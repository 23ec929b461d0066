/*
 * Reports whether a data value is a number whose value is NaN; non-numeric values always give
 * false.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _DataValueTypeUtility
    {

        static public bool _isNaN(DataValueType value)
        {
            if (!_DataValueTypeExtension._isNumber(value))
            {
                return false;
            }
            return TypeScript.Functions.isNaN(_DataValueTypeExtension._toNumber(value));
        }

    }
}
