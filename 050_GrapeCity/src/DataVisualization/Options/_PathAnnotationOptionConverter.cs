/*
 * Deserializes path annotation overlays and decides whether a JSON element is one. canConvert
 * accepts an element only if the base overlay check passes, the element has no location property
 * and its type is the string "Path". fromJson then reads an object into a new
 * _PathAnnotationOption.
 */
using System;
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    public class _PathAnnotationOptionConverter : _OverlayOptionConverter
    {
        public _PathAnnotationOptionConverter(bool strictMode) : base(strictMode) { }

        public override bool canConvert(Type typeToConvert, JsonElement json, JsonSerializerSettings settings)
        {
            JsonElement type;
            switch (true)
            {
                // These are stacked case labels: a base rejection and a location property both
                // return false before the type is looked at.
                case true when !base.canConvert(typeToConvert, json, settings):
                case true when _JsonElementUtility._hasProperty(json, "location"):
                {
                    return false;
                }

                // The type element is captured inside the guard so the inner switch can read it
                // without a second lookup. A missing or non-string type falls to the final case.
                case true when _JsonElementUtility._hasProperty(json, "type") && _JsonElementUtility._isString(type = _JsonElementUtility._getProperty(json, "type")):
                {
                    switch (_JsonElementUtility._getAsString(type))
                    {
                        case "Path":
                            return true;
                        default:
                            return false;
                    }
                }

                case true:
                {
                    return false;
                }
            }
        }

        public override IOverlayOption fromJson(JsonElement json, JsonSerializerSettings settings)
        {
            switch (true)
            {
                case true when _JsonElementUtility._isNull(json):
                    return null;

                case true when _JsonElementUtility._isObject(json):
                    // The target is created with strict mode false, whatever strict mode this
                    // converter was built with.
                    return OptionSerializer.deserialize<_PathAnnotationOption>(new _PathAnnotationOption(null, false), json, settings);

                // Non-null values that are not objects, such as strings or arrays, are reported
                // and produce null.
                default:
                    _processError(json, ErrorCode.UnexpectedValue);
                    return null;
            }
        }
    }
}
