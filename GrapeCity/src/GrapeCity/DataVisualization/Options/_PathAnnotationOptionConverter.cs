/*
 * Converts JSON into a path annotation overlay option. canConvert accepts only objects whose type
 * is the string "Path" and that have no location, then defers to the base checks. fromJson
 * deserializes such objects into a fresh _PathAnnotationOption.
 */
using GrapeCity.DataVisualization.Chart;
using System;
using System.Text.Json;
namespace GrapeCity.DataVisualization.Options
{
    
public class _PathAnnotationOptionConverter: _OverlayOptionConverter
{

    public _PathAnnotationOptionConverter(bool strictMode) : base(strictMode)
    {
    }
    

    public override bool canConvert(Type typeToConvert, JsonElement json, JsonSerializerSettings settings)
{

    JsonElement type = default(JsonElement);

    // An object with location is rejected even when its type is Path.
    if (_JsonElementUtility._hasProperty(json, "location"))
    {
        return false;
    }
    else if (_JsonElementUtility._hasProperty(json, "type"))
    {
        type = _JsonElementUtility._getProperty(json, "type");
        if (!(_JsonElementUtility._isString(type) && _JsonElementUtility._getAsString(type) == "Path"))
        {
            return false;
        }
    }
    else
    {
        return false;
    }
    return base.canConvert(typeToConvert, json, settings);
}
    


    public override IOverlayOption fromJson(JsonElement json, JsonSerializerSettings settings)
{
    if (_JsonElementUtility._isNull(json))
    {
        return null;
    }
    else if (_JsonElementUtility._isObject(json))
    {
        JsonElement? jsonOption = null;
        // The option is created with false for strict mode, whatever this converter's mode is, and
        // is passed to OptionSerializer together with the JSON.
        return OptionSerializer.deserialize<_PathAnnotationOption>(new _PathAnnotationOption(jsonOption, false), json, settings);
    }
    else
    {
        _processError(json, ErrorCode.UnexpectedValue);
        
        return null;
    }
}

}

}
