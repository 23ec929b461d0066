/*
 * Reports whether a data value is NaN: a value that is not a number counts as not NaN, and a
 * number is converted and tested.
 */
using System.Text.Json;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _DataValueTypeUtility
    {
        public static bool _isNaN(DataValueType value)
        {
            if (!_DataValueTypeExtension._isNumber(value))
            {
                return false;
            }

            return Functions.isNaN(_DataValueTypeExtension._toNumber(value));
        }
    }
}
