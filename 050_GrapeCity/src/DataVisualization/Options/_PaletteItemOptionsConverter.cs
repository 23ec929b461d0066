/*
 * Turns a palette setting from JSON into a list of palette item options. fromJson handles the top
 * level: null gives null, and a value naming a Palette expands into that palette's colors. Any
 * other value is read as an array of items, or as a single item wrapped in a one-element list.
 * Each item goes through _itemFromJson, which accepts a color string or an object with a color and
 * an optional type and data, and builds an Index or Data _PaletteItemOption. Invalid items are
 * reported through _processError and come back as null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Options
{
    public class _PaletteItemOptionsConverter : JsonConverter<List<IPaletteItemOption>>
    {
        public _PaletteItemOptionsConverter(bool strictMode) : base(strictMode) { }

        /// <summary>
        /// Items that fail to parse are still pushed as null entries, so the returned list keeps
        /// one slot per input element.
        /// </summary>
        public override List<IPaletteItemOption> fromJson(JsonElement json, JsonSerializerSettings settings)
        {
            if (_JsonElementUtility._isNull(json))
                return null;

            // This is checked before the array test, so a value matching a Palette name is
            // expanded rather than read as a single color item.
            var paletteType = _AnyTypeExtension._toEnumValueOrNull(json, typeof(Palette));
            if (paletteType != null)
            {
                // Each color of the named palette becomes an Index item in the palette's order,
                // and no type or data is read from the JSON on this path.
                return PaletteColorUtility.getPaletteColors(paletteType.Value._enumValueToString(typeof(Palette)))
                    .map(c => (IPaletteItemOption) new _PaletteItemOption(null, settings.strictMode == true)
                    {
                        type = PaletteItemType.Index,
                        color = _CssColorOption._buildColorOption(c)
                    });
            }

            List<JsonElement> items;
            // A lone item, such as one string or one object, is wrapped so that both shapes share
            // the loop below. For example, ["red", {"data": 5, "color": "blue"}] yields an Index
            // item and then a Data item.
            if (_JsonElementUtility._isArray(json))
                items = _JsonElementUtility._getAsArray(json);
            else
                items = new List<JsonElement> { json };

            var list = new List<IPaletteItemOption>();
            foreach (var item in items)
            {
                list.push(_itemFromJson(item, settings));
            }

            return list;
        }

        /// <summary>
        /// Returns one item or null. A null input yields null with no error, and most other
        /// rejected shapes are reported through _processError before null is returned.
        /// </summary>
        private IPaletteItemOption _itemFromJson(JsonElement a, JsonSerializerSettings settings)
        {
            if (_JsonElementUtility._isNull(a))
                return null;

            // A non-object item must be a string that parses as a color, which gives an Index
            // item; numbers, booleans and arrays are rejected.
            if (!_JsonElementUtility._isObject(a))
            {
                if (!_JsonElementUtility._isString(a))
                {
                    _processError(a, ErrorCode.UnexpectedValue);
                    return null;
                }

                var color = new _ColorOptionConverter(_strictMode).fromJson(a, settings);
                if (color == null)
                {
                    _processError(a, ErrorCode.UnexpectedValue);
                    return null;
                }
                return new _PaletteItemOption(null, settings.strictMode == true) {type = PaletteItemType.Index, color = color};
            }

            // An explicit, non-null type decides the item kind. A type of null counts as absent,
            // so the property checks further down handle that object.
            if (_JsonElementUtility._hasProperty(a, "type") && !_JsonElementUtility._isNull(_JsonElementUtility._getProperty(a, "type")))
            {
                var type = _AnyTypeExtension._toEnumValueOrNull(_JsonElementUtility._getProperty(a, "type"), typeof(PaletteItemType));
                // An unrecognised type string leaves pType null, so neither branch below matches
                // and the whole object is read as a color.
                var pType = type != null ? (PaletteItemType?)type.Value._enumValueToEnum<PaletteItemType>(typeof(PaletteItemType)) : null;

                // A Data item needs both color and data. If either is missing, control falls to
                // the Index check and then to the whole-object fallback.
                if (pType == PaletteItemType.Data && _JsonElementUtility._hasProperty(a, "color") && _JsonElementUtility._hasProperty(a, "data"))
                {
                    var color = new _ColorOptionConverter(_strictMode).fromJson(_JsonElementUtility._getProperty(a, "color"), settings);
                    if (color == null)
                    {
                        _processError(a, ErrorCode.UnexpectedValue);
                        return null;
                    }
                    return new _PaletteItemOption(null, settings.strictMode == true)
                    {
                        type = PaletteItemType.Data,
                        data = new _DataValueTypeConverter(false).fromJson(_JsonElementUtility._getProperty(a, "data"), settings),
                        color = color
                    };
                }

                if (pType == PaletteItemType.Index && _JsonElementUtility._hasProperty(a, "color"))
                {
                    var color = new _ColorOptionConverter(_strictMode).fromJson(_JsonElementUtility._getProperty(a, "color"), settings);
                    if (color == null)
                    {
                        _processError(a, ErrorCode.UnexpectedValue);
                        return null;
                    }
                    return new _PaletteItemOption(null, settings.strictMode == true)
                    {
                        type = PaletteItemType.Index,
                        color = color
                    };
                }

                // This fallback covers typed objects that match neither shape: the object itself
                // goes to the color converter, and a null result returns null without calling
                // _processError.
                var icolor = new _ColorOptionConverter(_strictMode).fromJson(a, settings);
                if (icolor == null)
                    return null;
                return new _PaletteItemOption(null, settings.strictMode == true) {type = PaletteItemType.Index, color = icolor};
            }

            // Without a type, the presence of data selects a Data item, which then also requires
            // color.
            if (_JsonElementUtility._hasProperty(a, "data"))
            {
                if (!_JsonElementUtility._hasProperty(a, "color"))
                {
                    _processError(a, ErrorCode.UnexpectedValue);
                    return null;
                }
                var color = new _ColorOptionConverter(_strictMode).fromJson(_JsonElementUtility._getProperty(a, "color"), settings);
                if (color == null)
                {
                    _processError(a, ErrorCode.UnexpectedValue);
                    return null;
                }
                return new _PaletteItemOption(null, settings.strictMode == true)
                {
                    type = PaletteItemType.Data,
                    data = new _DataValueTypeConverter(false).fromJson(_JsonElementUtility._getProperty(a, "data"), settings),
                    color = color
                };
            }

            // Anything else must carry color and becomes an Index item, so an object with neither
            // data nor color is rejected.
            if (!_JsonElementUtility._hasProperty(a, "color"))
            {
                _processError(a, ErrorCode.UnexpectedValue);
                return null;
            }
            var ccolor = new _ColorOptionConverter(_strictMode).fromJson(_JsonElementUtility._getProperty(a, "color"), settings);
            if (ccolor == null)
            {
                _processError(a, ErrorCode.UnexpectedValue);
                return null;
            }
            return new _PaletteItemOption(null, settings.strictMode == true) {type = PaletteItemType.Index, color = ccolor};
        }
    }
}
