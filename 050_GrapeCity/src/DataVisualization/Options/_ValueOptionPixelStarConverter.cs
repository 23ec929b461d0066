/*
 * Turns a JSON value that is null, a single string or an array into a list of value options, each
 * item read as a star size, a pixel size or a typed object. fromJson gathers the candidate
 * elements and hands each to _convert, which tries the accepted forms in a fixed order and returns
 * null for anything it cannot read. Failed items stay in the result as null entries, so the output
 * has one entry per gathered element.
 */
using GrapeCity.DataVisualization;
using GrapeCity.DataVisualization.Chart;
using System.Collections.Generic;
using System.Text.Json;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Options
{
public class _ValueOptionPixelStarConverter : JsonConverter<List<IValueOption>>
{
  public _ValueOptionPixelStarConverter(bool strictMode) : base(strictMode){}
  public override List<IValueOption> fromJson(JsonElement json, JsonSerializerSettings settings)
  {
    var propertyList = new List<JsonElement>();
    // Null input gives an empty list rather than null.
    if (_JsonElementUtility._isNull(json))
    {
      return new List<IValueOption>();
    }
    else if (_JsonElementUtility._isString(json))
    {
      // A lone string is treated as a one-item array. A top-level number or object matches no
      // branch, so propertyList stays empty and the method returns an empty list.
      propertyList.push(json);
    }
    else if(_JsonElementUtility._isArray(json))
    {
      foreach (var item in _JsonElementUtility._getAsArray(json)) {
        propertyList.push(item);
      }
    }
    return propertyList.map(obj=>{
      return this._convert(obj, settings);
    });
  }
  private IValueOption _convert(JsonElement json, JsonSerializerSettings settings) {
    if (_JsonElementUtility._isNull(json))
    {
        return null;
    }
    else if (_JsonElementUtility._isString(json))
    {
        string stringValue = _JsonElementUtility._getAsString(json);
        // Null or empty text maps to null, not to a zero-sized option.
        if (_NativeExtension._isNullOrEmptyString(stringValue))
        {
            return null;
        }
        // Suffixes are tried in the order "*", "px", then none. The first parse that gives a
        // non-NaN number decides the kind, so a bare numeric string ends up as pixels.
        double numberValue = _ValueOptionExtension._parseValueWithUnit(stringValue, "*");
        if (!Functions.isNaN(numberValue))
        {
            return _ValueOptionExtension._starValueOption(numberValue);
        }
        numberValue = _ValueOptionExtension._parseValueWithUnit(stringValue, "px");
        if (!Functions.isNaN(numberValue))
        {
            return _ValueOptionExtension._pixelValueOption(numberValue);
        }
        numberValue = _ValueOptionExtension._parseValueWithUnit(stringValue, "");
        if (!Functions.isNaN(numberValue))
        {
            return _ValueOptionExtension._pixelValueOption(numberValue);
        }
    }
    else if (_JsonElementUtility._isNumber(json))
    {
        double numberValue = _JsonElementUtility._getAsDouble(json);
        if (!Functions.isNaN(numberValue))
        {
            return _ValueOptionExtension._pixelValueOption(numberValue);
        }
    }
    else if (_JsonElementUtility._isObject(json))
    {
        if (_JsonElementUtility._hasProperty(json, "type"))
        {
            int? typeNumber = new _EnumConverter(_strictMode, typeof(ValueOptionType)).fromJson(_JsonElementUtility._getProperty(json, "type"), settings);
            if (typeNumber != null) {
                ValueOptionType typeValue = _NativeExtension._enumValueToEnum<ValueOptionType>(typeNumber.Value, typeof(ValueOptionType));
                // Only Available and Pixel objects are accepted. Any other type, or a missing or
                // NaN value, falls through to the final null.
                if ((typeValue == ValueOptionType.Available || typeValue == ValueOptionType.Pixel) && _JsonElementUtility._hasProperty(json, "value"))
                {
                    var value = new _NumberConverter(_strictMode).fromJson(_JsonElementUtility._getProperty(json, "value"), settings);
                    if (value != null)
                    {
                        if (!Functions.isNaN(value))
                        {
                            JsonElement? jsonValue = null;
                            // The built option carries no source element, and its strict flag is
                            // true only when settings.strictMode is exactly true.
                            return new _ValueOption(jsonValue, (bool)(settings.strictMode == true)) { type = typeValue, value = value.Value };
                        }
                    }
                }
            }
        }
    }
    return null;
}
}
}
