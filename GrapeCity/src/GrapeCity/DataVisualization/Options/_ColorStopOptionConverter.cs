/*
 * Reads color stops from JSON, where the value may be an array or a single object, and each entry
 * may be a full object or a compact string of a color plus an optional stop. Entries are converted
 * one by one through toColorStopOption, and the string form is parsed by the static
 * _toColorStopOptionFromString.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;
using System.Text.Json;

namespace GrapeCity.DataVisualization.Options
{
    public  class _ColorStopOptionConverter : _BaseOptionConverter<List<IColorStopOption>>
    {
       
        public _ColorStopOptionConverter( bool strictMode) : base(strictMode) { }

        public override List<IColorStopOption> fromJson(System.Text.Json.JsonElement json, JsonSerializerSettings settings)
        {
            var output = new List<IColorStopOption>();
            List<System.Text.Json.JsonElement> arr = null;
            if (_JsonElementUtility._isNull(json))
                return output;
            if (json._isArray())
                arr = json._getAsArray();
            else if (json._isObject())
                arr = new List<System.Text.Json.JsonElement>() { json };
            else
            {
                _processError(json, ErrorCode.UnexpectedValue);
                return output;
            }

            // Entries that convert to null are dropped, so one bad entry does not discard the
            // others.
            foreach (var item in arr)
            {
                var curColorStopOption = this.toColorStopOption(item, settings);
                if (curColorStopOption != null)
                    output.push(curColorStopOption);
            }
            return output;
        }

        /// <summary>
        /// Strings and non-empty objects are the only accepted entry shapes; anything else reports
        /// UnexpectedValue and yields null.
        /// </summary>
        IColorStopOption toColorStopOption(System.Text.Json.JsonElement option, JsonSerializerSettings settings)
        {
            if (option._isString())
                return _toColorStopOptionFromString(option._getAsString(), settings);
            // An empty object is rejected here rather than passed to the deserializer.
            if (option._isObject() && !option._isEmpty())
                return OptionSerializer.deserialize<_ColorStopOption>(new _ColorStopOption(), option, settings);

            _processError(option, ErrorCode.UnexpectedValue);
            return null;
        }

        public static IColorStopOption _toColorStopOptionFromString(string value, JsonSerializerSettings settings)
        {
            string color;
            double stop;
            double percentIndex;
            string str;

            value = value.trim();
            // Only the last space splits the color from the stop, so color text that contains
            // spaces stays whole; with no space, the whole string is taken as the color.
            percentIndex = value.lastIndexOf(" ");
            if (percentIndex !=-1)
            {
                color = _ColorUtility._toStringColor(value.slice(0, percentIndex).trim());
                if (color == null)
                    return null;
                str = value.slice(percentIndex + 1);
                // A lone "%" after the color gives a color with no stop. Otherwise a trailing
                // percent is divided by 100, so "red 50%" gives stop 0.5, while "red 0.3" keeps
                // 0.3 as is.
                if (str != "%")
                {
                    if (str.charAt(str.Length-1) == "%")
                    {
                        stop = TypeScript.Functions.parseFloat(str.slice(0, str.Length - 1));
                        if (!double.IsNaN(stop))
                        {
                            return new _ColorStopOption(null, settings.strictMode == true) { color = color, stop = stop / 100 };
                        }
                    }
                    else
                    {
                        stop = TypeScript.Functions.parseFloat(str);
                        if (!double.IsNaN(stop))
                        {
                            return new _ColorStopOption(null, settings.strictMode == true) { color = color, stop = stop };
                        }
                    }
                }
                else
                {
                    return new _ColorStopOption(null, settings.strictMode == true) { color = color };
                }
            }
            else
            {
                color = _ColorUtility._toStringColor(value);
                if (color != null)
                {
                    return new _ColorStopOption(null, settings.strictMode == true) { color = color };
                }
            }

            // Reached when the color is not recognized or the stop text parses to NaN, as with
            // "red abc".
            return null;
        }

    }
}
