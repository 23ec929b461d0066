/*
 * Converts palette JSON into a list of palette item options. A value that reads as a Palette enum
 * expands into that palette's colors, each becoming an Index item. Otherwise an array, or a lone
 * value wrapped as a one-element list, is read element by element through _getPaletteItem. Each
 * element becomes a Data item (a data value paired with a color) or an Index item (a color only).
 * Malformed elements are reported through _processError and yield null.
 */
using GrapeCity.DataVisualization.Chart;
using System;
using System.Text.Json;
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Options
{
    
public class _PaletteItemOptionsConverter: JsonConverter<List<IPaletteItemOption>>{

    public _PaletteItemOptionsConverter(bool strictMode) : base(strictMode)
    {
    }
    
    public override List<IPaletteItemOption> fromJson(JsonElement json, JsonSerializerSettings settings)
{
    
    if (_JsonElementUtility._isNull(json))
    {
        return null;
    }
    
    // The palette check comes first, so any input that maps to a Palette value takes this path and
    // is never read as individual colors.
    int? jsonPalette = json._toEnumValueOrNull(typeof(Palette));
    if (jsonPalette != null)
    {
        // The enum value is turned back into its name to look up the palette's colors, and each
        // color string becomes an Index item with no data.
        return PaletteColorUtility.getPaletteColors(_NativeExtension._enumValueToString(jsonPalette.Value, typeof(Palette))).map<IPaletteItemOption, string>(item =>
        {
            JsonElement? jsonOption = null;
            return new _PaletteItemOption(jsonOption, settings.strictMode == true){type = PaletteItemType.Index, color = _CssColorOption._buildColorOption(item)};
        });
    }
    else
    {
        List<JsonElement> jsonValues;
        if (_JsonElementUtility._isArray(json))
        {
            jsonValues = _JsonElementUtility._getAsArray(json);
        }
        else
        {
            // A single non-array value is wrapped so that one item yields a one-element list and
            // goes through the same per-element path.
            jsonValues = new List<JsonElement>() { json };
        }
        List<IPaletteItemOption> paletteItems = new List<IPaletteItemOption>();
        foreach (var value in jsonValues)
        {
            // A null result from _getPaletteItem is added as it is, so the list keeps one entry
            // per input element.
            paletteItems.push(_getPaletteItem(value, settings));
        }
        return paletteItems;
    }
}
	
    /// <summary>
    /// Reads one palette entry. An object's kind is chosen by an explicit type first, then by the
    /// presence of data, then by color alone; a plain string is read as a color.
    /// </summary>
    private	IPaletteItemOption _getPaletteItem (JsonElement json, JsonSerializerSettings settings)
{
    if (_JsonElementUtility._isNull(json))
    {
        return null;
    }


    if (_JsonElementUtility._isObject(json))
    {
        // A type that is present but null counts as absent, so the object falls to the data and
        // color checks further down.
        if (_JsonElementUtility._hasProperty (json, "type") && !_JsonElementUtility._isNull(_JsonElementUtility._getProperty(json, "type")))
        {
            PaletteItemType? jsonType;
            var jsonTypeRaw = _JsonElementUtility._getProperty(json, "type");
            var jsonTypeAsEnumValue = jsonTypeRaw._toEnumValueOrNull(typeof(PaletteItemType));
                
            if (jsonTypeAsEnumValue != null)
            {
                jsonType = _NativeExtension._enumValueToEnum<PaletteItemType>(jsonTypeAsEnumValue.Value, typeof(PaletteItemType));
            }
            else
            {
                // An unrecognized type leaves jsonType null, so neither typed branch matches and
                // the whole object goes to the last branch below.
                jsonType = null;
            }

            // Data needs both color and data. A Data type missing either one falls past the Index
            // check into the last branch.
            if (jsonType == PaletteItemType.Data && _JsonElementUtility._hasProperty (json, "color") && _JsonElementUtility._hasProperty (json, "data"))
            {
                var jsonData = _JsonElementUtility._getProperty(json, "data");
                var jsonColor = _JsonElementUtility._getProperty(json, "color");

                // The color is checked before building, so an unparsable color is reported and
                // yields null rather than an item with a null color.
                if (new _ColorOptionConverter(_strictMode).fromJson(jsonColor, settings) == null)
                {
                    _processError(json, ErrorCode.UnexpectedValue);
                    
                    return null;
                }
                
                JsonElement? jsonOption = null;
                // The data value is parsed with a non-strict converter, whatever this converter's
                // own mode is.
                return new _PaletteItemOption(jsonOption, settings.strictMode == true)
                {
                	type = PaletteItemType.Data, 
                	data = new _DataValueTypeConverter(false).fromJson(jsonData, settings), 
                	color = new _ColorOptionConverter(_strictMode).fromJson(jsonColor, settings)
                };
            }
            else if (jsonType == PaletteItemType.Index && _JsonElementUtility._hasProperty (json, "color"))
            {
                var color = new _ColorOptionConverter(_strictMode).fromJson(_JsonElementUtility._getProperty(json, "color"), settings);

                if (color == null)
                {
                    _processError(json, ErrorCode.UnexpectedValue);
                    
                    return null;
                }
                
                JsonElement? jsonOption1 = null;

                return new _PaletteItemOption(jsonOption1, settings.strictMode == true)
                {
                	type = PaletteItemType.Index, 
                	color = new _ColorOptionConverter(_strictMode).fromJson(_JsonElementUtility._getProperty(json, "color"), settings)
                };
            }
            else
            {
                // Here the whole object, type included, is handed to the color converter. A null
                // result returns null without calling _processError, unlike the other branches.
                var color = new _ColorOptionConverter(_strictMode).fromJson(json, settings);

                if (color == null)
                {
                    return null;
                }

                JsonElement? jsonOption2 = null;

                return new _PaletteItemOption(jsonOption2, settings.strictMode == true)
                {
                	type = PaletteItemType.Index, 
                	color = color
                };
            }
        }
        else if (_JsonElementUtility._hasProperty (json, "data"))
        {
            // An untyped object with data is read as a Data item, so it must also carry color.
            if (!_JsonElementUtility._hasProperty (json, "color"))
            {
                _processError(json, ErrorCode.UnexpectedValue);
                
                return null;
            }

            var jsonData = _JsonElementUtility._getProperty(json, "data");
            var jsonColor = _JsonElementUtility._getProperty(json, "color");

            if (new _ColorOptionConverter(_strictMode).fromJson(jsonColor, settings) == null)
            {
                _processError(json, ErrorCode.UnexpectedValue);
                
                return null;
            }
            
            JsonElement? jsonOption = null;
            return new _PaletteItemOption(jsonOption, settings.strictMode == true)
            {
            	type = PaletteItemType.Data, 
            	data = new _DataValueTypeConverter(false).fromJson(jsonData, settings), 
            	color = new _ColorOptionConverter(_strictMode).fromJson(jsonColor, settings)
            };
        }
        else
        {
            // With neither type nor data, the object must carry a color and becomes an Index item.
            if (_JsonElementUtility._hasProperty (json, "color"))
            {
                var color = new _ColorOptionConverter(_strictMode).fromJson(_JsonElementUtility._getProperty(json, "color"), settings);

                if (color == null)
                {
                    _processError(json, ErrorCode.UnexpectedValue);
                    
                    return null;
                }
                
                JsonElement? jsonOption1 = null;

                return new _PaletteItemOption(jsonOption1, settings.strictMode == true)
                {
                	type = PaletteItemType.Index, 
                	color = new _ColorOptionConverter(_strictMode).fromJson(_JsonElementUtility._getProperty(json, "color"), settings)
                };
            }
            else
            {
                _processError(json, ErrorCode.UnexpectedValue);
                
                return null;
            }
        }
    }
    else
    {
	// A non-object must be a string; numbers, booleans and nested arrays are reported as
	// unexpected values.
	if (!_JsonElementUtility._isString(json))
	{
	    _processError(json, ErrorCode.UnexpectedValue);
	    
	    return null;
	}

	var color = new _ColorOptionConverter(_strictMode).fromJson(json, settings);

	if (color == null)
	{
	    _processError(json, ErrorCode.UnexpectedValue);
	    
	    return null;
	}

	JsonElement? jsonOption2 = null;

	return new _PaletteItemOption(jsonOption2, settings.strictMode == true)
	{
		type = PaletteItemType.Index, 
		color = color
	};
    }
}
}

}
