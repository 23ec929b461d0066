/*
 * Reads a JSON value as a pixel-sized option. A string goes through the shared pixel string
 * parser, and a number becomes a Pixel option directly. An object is accepted only when its type
 * is Pixel and its value is a number. Null, unparsable text and every other shape give null.
 */
using GrapeCity.DataVisualization.Chart;
using System.Text.Json;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Options
{
  public class _ValueOptionWithPixelConverter : _BaseOptionConverter<IValueOption>
  {
    public _ValueOptionWithPixelConverter(bool strictMode) : base(strictMode) { }
    public override IValueOption fromJson(JsonElement json, JsonSerializerSettings settings)
    {
      IValueOption validValue = null;
      if (_JsonElementUtility._isString(json))
      {
        // When the parser returns null, no other form is tried and the method ends at the final
        // null.
        validValue = Chart._ValueOptionExtension._parseStringPixelValueOption(_JsonElementUtility._getAsString(json));
        if (validValue != null) {
          return validValue;
        }
      }
      else if (_JsonElementUtility._isNumber(json))
      {
        if (!Functions.isNaN(_JsonElementUtility._getAsDouble(json)))
        {
          var value = _JsonElementUtility._getAsDouble(json);
          JsonElement? jsonValue = null;
          // No unit conversion is applied, so a number such as 12 becomes a Pixel option of 12.
          return new _ValueOption(jsonValue, (bool)(settings.strictMode == true)) { type = ValueOptionType.Pixel, value = value };
        }
      }
      else if (_JsonElementUtility._isNull(json))
      {
        return null;
      }
      else if (_JsonElementUtility._isObject(json))
      {
        if (_JsonElementUtility._hasProperty(json, "type"))
        {
          int? typeNumber = new _EnumConverter(_strictMode, typeof(ValueOptionType)).fromJson(_JsonElementUtility._getProperty(json, "type"), settings);
          ValueOptionType? typeValue = null;
          if (typeNumber != null) {
              typeValue = _NativeExtension._enumValueToEnum<ValueOptionType>(typeNumber.Value, typeof(ValueOptionType));
          };
          // Unlike _ValueOptionPixelStarConverter, this check does not accept Available. Only
          // Pixel objects with a non-NaN value pass.
          if (typeValue == ValueOptionType.Pixel && _JsonElementUtility._hasProperty(json, "value"))
          {
            var value = new _NumberConverter(_strictMode).fromJson(_JsonElementUtility._getProperty(json, "value"), settings);
            if (value != null)
            {
              if (!Functions.isNaN(value))
              {
                JsonElement? jsonValue = null;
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
