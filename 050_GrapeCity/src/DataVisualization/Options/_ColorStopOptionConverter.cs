/*
 * Parses color stops from JSON, where each item is either an options object or a string of the
 * form "color", "color stop" or "color stop%". fromJson accepts null, an array or a single object
 * and sends each item through parseColorStopOption. That method picks string or object parsing by
 * the item's kind. Items that cannot be parsed are left out rather than ending the loop. The
 * public static string parser returns null instead of reporting an error, so its callers decide
 * how to handle bad text.
 */
using System;
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Handles the deserialization of an <see cref="IColorStopOption"/>.
    /// </summary>
    public class _ColorStopOptionConverter : _BaseOptionConverter<List<IColorStopOption>>
    {
        public _ColorStopOptionConverter(bool strictMode) : base(strictMode)
        {

        }

        /// <inheritdoc/>
        public override List<IColorStopOption> fromJson(JsonElement json, JsonSerializerSettings settings)
        {
            var result = new List<IColorStopOption>();
            if (_JsonElementUtility._isNull(json))
            {
                return result;
            }

            List<JsonElement> items = null;
            if (_JsonElementUtility._isArray(json))
            {
                items = _JsonElementUtility._getAsArray(json);
            }
            else if (_JsonElementUtility._isObject(json))
            {
                items = new List<JsonElement> { json };
            }

            // Only arrays and objects set items, so a top-level string, number or boolean is
            // reported and gives an empty list.
            if (items == null)
            {
                _processError(json, ErrorCode.UnexpectedValue);
                return result;
            }

            foreach (var item in items)
            {
                var cso = parseColorStopOption(item, settings);
                // A null here means the item was already reported or was unparsable text, and it
                // is skipped so later stops are still read.
                if (cso != null)
                {
                    result.push(cso);
                }
            }
            return result;
        }

        private IColorStopOption? parseColorStopOption(JsonElement json, JsonSerializerSettings settings)
        {
            switch (json.ValueKind)
            {
                case JsonValueKind.String:
                    return _toColorStopOptionFromString(_JsonElementUtility._getAsString(json), settings);
                case JsonValueKind.Object:
                    // An empty object is treated like an unexpected kind: it falls through to the
                    // error below instead of producing a stop with no fields set.
                    if (!_JsonElementUtility._isEmpty(json))
                    {
                        return OptionSerializer.deserialize<_ColorStopOption>(new _ColorStopOption(), json, settings);
                    }
                    break;
            }
            _processError(json, ErrorCode.UnexpectedValue);
            return null;
        }

        /// <summary>
        /// Splits at the last space, so the color text may hold spaces and the stop is the final
        /// token. Example: "red 50%" gives color "red" and stop 0.5, and "red 0.3" gives stop 0.3.
        /// This method never calls _processError, so bad text just yields null.
        /// </summary>
        public static IColorStopOption? _toColorStopOptionFromString(string value, JsonSerializerSettings settings)
        {
            value = value.trim();

            var lastIndexOf_s = value.lastIndexOf(" ");
            if (lastIndexOf_s != -1)
            {
                var color = _ColorUtility._toStringColor(value.slice(0, lastIndexOf_s).trim());
                if (color == null)
                {
                    return null;
                }

                var stop_v = value.slice(lastIndexOf_s + 1);
                // A bare "%" with no number is accepted and leaves the stop unset, the same as
                // giving only a color.
                if (stop_v == "%")
                {
                    return new _ColorStopOption(null, settings.strictMode == true) { color = color, stop = null };
                }
                else if (stop_v.charAt(stop_v.Length - 1) == "%")
                {
                    // A percentage is divided by 100 below, so the stop is stored as a fraction:
                    // 25% becomes 0.25.
                    var stop_vNum = Functions.parseFloat(stop_v.slice(0, stop_v.Length - 1));
                    if (Functions.isNaN(stop_vNum))
                    {
                        return null;
                    }
                    return new _ColorStopOption(null, settings.strictMode == true) { color = color, stop = stop_vNum / 100 };
                }
                else
                {
                    var valNum = Functions.parseFloat(stop_v);
                    if (Functions.isNaN(valNum))
                    {
                        return null;
                    }
                    return new _ColorStopOption(null, settings.strictMode == true) { color = color, stop = valNum };
                }
            }

            // With no space, the whole trimmed string must be a color, and the stop stays null.
            var colorOnly = _ColorUtility._toStringColor(value);
            if (colorOnly == null)
            {
                return null;
            }
            return new _ColorStopOption(null, settings.strictMode == true) { color = colorOnly, stop = null };
        }
    }
}
