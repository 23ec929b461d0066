/*
 * Reads a JSON value as a single number option or date option, and returns null when it fits
 * neither. A plain number becomes a Number option. A date element becomes a Date option holding
 * its getTime timestamp. An object whose type is Number or Date and whose value is numeric keeps
 * that type. Any other shape, a NaN value, or an object with another type yields null.
 */
using GrapeCity.DataVisualization.Chart;
using System.Text.Json;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Options
{
  public class _ValueOptionWithNumberDateConverter : _BaseOptionConverter<IValueOption>
  {
    public _ValueOptionWithNumberDateConverter(bool strictMode) : base(strictMode) { }
    public override IValueOption fromJson(JsonElement json, JsonSerializerSettings settings)
    {
      JsonElement? jsonValue = null;
      if (_JsonElementUtility._isNull(json))
      {
        return null;
      }
      else if (_JsonElementUtility._isNumber(json) && !Functions.isNaN(_JsonElementUtility._getAsDouble(json)))
      {
        return new _ValueOption(jsonValue, (bool)(settings.strictMode == true)) { type = ValueOptionType.Number, value = (double)_JsonElementUtility._getAsDouble(json) };
      }
      else if (_JsonElementUtility._isDate(json))
      {
        // When the timestamp is NaN, the return is skipped and the method ends at the final null.
        var timestamp = _JsonElementUtility._getAsDate(json).getTime();
        if (!Functions.isNaN(timestamp))
        {
          return new _ValueOption(jsonValue, (bool)(settings.strictMode == true)) { type = ValueOptionType.Date, value = timestamp };
        }
      }
      else if (_JsonElementUtility._isObject(json))
      {
        if (_JsonElementUtility._hasProperty(json, "type"))
        {
          int? typeNumber = new _EnumConverter(_strictMode, typeof(ValueOptionType)).fromJson(_JsonElementUtility._getProperty(json, "type"), settings);
          // typeValue stays null when the type property cannot be converted, so neither typed
          // branch below matches.
          ValueOptionType? typeValue = null;
          if (typeNumber != null) {
              typeValue = _NativeExtension._enumValueToEnum<ValueOptionType>(typeNumber.Value, typeof(ValueOptionType));
          };
          if (typeValue == ValueOptionType.Number && _JsonElementUtility._hasProperty(json, "value"))
          {
            var value = new _NumberConverter(_strictMode).fromJson(_JsonElementUtility._getProperty(json, "value"), settings);
            if (value != null)
            {
              if (!Functions.isNaN(value))
              {
                return new _ValueOption(jsonValue, (bool)(settings.strictMode == true)) { type = typeValue.Value, value = (double)value.Value };
              }
            }
          }
          // A Date object must already hold a numeric value, in the same form getTime produces. It
          // is stored unchanged, just as in the Number branch.
          if (typeValue == ValueOptionType.Date && _JsonElementUtility._hasProperty(json, "value"))
          {
            var value = new _NumberConverter(_strictMode).fromJson(_JsonElementUtility._getProperty(json, "value"), settings);
            if (value != null)
            {
              if (!Functions.isNaN(value))
              {
                return new _ValueOption(jsonValue, (bool)(settings.strictMode == true)) { type = typeValue.Value, value = (double)value.Value };
              }
            }
          }
        }
      }
      return null;
    }
  }
}
