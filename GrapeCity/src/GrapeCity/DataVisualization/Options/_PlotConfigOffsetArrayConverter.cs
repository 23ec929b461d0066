/*
 * Reads a plot offset from JSON into a list of at most two value options: the first is an x
 * percentage and the second a y pixel amount. fromJson picks a path by JSON kind. A comma string
 * is split and parsed by _fromStringX and _fromStringY. A number becomes one percentage. An array
 * or object goes through _fromValueOption, whose position argument decides which option type it
 * accepts. Null input and unexpected kinds give an empty list.
 */
using System.Collections.Generic;
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Options
{
    public class _PlotConfigOffsetArrayConverter : _BaseOptionConverter<List<IValueOption>>
    {
        public _PlotConfigOffsetArrayConverter(bool strictMode) : base(strictMode)
        {
        }

        public override List<IValueOption> fromJson(JsonElement json, JsonSerializerSettings settings)
        {
            var by = new List<IValueOption>();
            if (_JsonElementUtility._isNull(json))
            {
                return by;
            }

            if (json._isString())
            {
                // Only the first two comma-separated parts are read, and a missing part stays an
                // empty string, so "50%" alone still produces a y entry parsed from "".
                var bz = json._getAsString().split(",");
                string ca = "", cb = "";
                if (bz.Count >= 1)
                {
                    ca = bz[0];
                }
                if (bz.Count >= 2)
                {
                    cb = bz[1];
                }
                var cc = this._fromStringX(ca);
                var cd = this._fromStringY(cb);
                by.push(cc, cd);
                return by;
            }

            if (json._isNumber())
            {
                // A bare number is taken as the x percentage only, and no y entry is added.
                var ce = _ValueOptionExtension._percentageValueOption(json._getAsDouble());
                if (ce == null)
                {
                    return by;
                }
                by.push(ce);
                return by;
            }
            if (json._isArray())
            {
                var cg = json._getAsArray();
                // Elements after the second are ignored. The index doubles as the position, so
                // element 0 must be a percentage and element 1 a pixel option, or that slot holds
                // null.
                for (int ch = 0; ch < cg.Count && ch <= 1; ch++)
                {
                    var ci = this._fromValueOption(cg[ch], settings, ch);
                    by.push(ci);
                }
                return by;
            }
            if (json._isObject())
            {
                // A lone object is treated as the x slot, so only a Percentage type is accepted
                // here.
                var cp = this._fromValueOption(json, settings, 0);
                by.push(cp);
                return by;
            }
            // Any kind not handled above, such as a boolean, is reported through _processError and
            // yields an empty list.
            _processError(json, ErrorCode.UnexpectedValue);
            return by;
        }

        private IValueOption _fromStringX(string a)
        {
            // The "%" parse is divided by 100, so if "50%" parses to 50 the x value is 0.5. When
            // that parse gives NaN, the string is reparsed with no unit and that value is stored
            // undivided.
            var by = a._parseValueWithUnit("%") / 100;
            if (Functions.isNaN(by))
            {
                by = a._parseValueWithUnit("");
                if (Functions.isNaN(by))
                {
                    return null;
                }
                return _ValueOptionExtension._percentageValueOption(by);
            }
            return _ValueOptionExtension._percentageValueOption(by);
        }

        private IValueOption _fromStringY(string a)
        {
            // Unlike x, pixel values are not scaled: the "px" parse and the unitless fallback both
            // store the parsed number as is, and a string neither parse accepts gives null.
            var by = a._parseValueWithUnit("px");
            if (Functions.isNaN(by))
            {
                by = a._parseValueWithUnit("");
                if (Functions.isNaN(by))
                {
                    return null;
                }
                return _ValueOptionExtension._pixelValueOption(by);
            }
            return _ValueOptionExtension._pixelValueOption(by);
        }

        private IValueOption _fromValueOption(JsonElement json, JsonSerializerSettings settings, double position)
        {
            // An object lacking either "type" or "value" gives null rather than an error.
            if (json._hasProperty("type"))
            {
                if (!json._hasProperty("value"))
                {
                    return null;
                }
                var by = new _EnumConverter(this._strictMode, typeof(ValueOptionType)).fromJson(
                    json._getProperty("type"), settings);
                var cb = new _NumberConverter(this._strictMode, null, false,
                    ErrorCode.LegalNumberValueRequired).fromJson(json._getProperty("value"), settings);
                // Either converter may return null for input it rejects; a null from either, or a
                // NaN value, drops the option.
                if (by == null || cb == null)
                {
                    return null;
                }
                if (Functions.isNaN(cb))
                {
                    return null;
                }
                var cc = _NativeExtension._enumValueToEnum<ValueOptionType>(by.Value, typeof(ValueOptionType));
                // The type must match the slot: Percentage only at position 0 and Pixel only at
                // position 1. Any other pairing, such as a Pixel object given alone, returns null.
                if (position == 0 && cc == ValueOptionType.Percentage)
                {
                    // The new option's strict flag is on only when settings.strictMode is set and
                    // not false.
                    return new _ValueOption(null, settings.strictMode != null && settings.strictMode != false)
                        {type = cc, value = (double) cb};
                }
                if (position == 1 && cc == ValueOptionType.Pixel)
                {
                    return new _ValueOption(null, settings.strictMode != null && settings.strictMode != false)
                        {type = cc, value = (double) cb};
                }
                return null;
            }
            return null;
        }
    }
}
