/*
 * Builds a list of symbol items from JSON, where each item pairs a shape with either index
 * matching or data matching. fromJson walks the array and passes each element to
 * _ISymbolShapesConverter, which picks the item type and hands the shape part to
 * _ISymbolShapeOption. Elements that come back null are skipped, so bad entries shrink the list
 * instead of failing it. Problems are reported through _processError.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;
using System;
using System.Collections.Generic;
using System.Linq;
using static GrapeCity.DataVisualization.Chart._NativeExtension;
using static GrapeCity.DataVisualization.Chart._JsonElementUtility;
using static GrapeCity.DataVisualization.Chart._Debug;
using static GrapeCity.DataVisualization.TypeScript.ArrayExtension;

namespace GrapeCity.DataVisualization.Options
{
    public class _SymbolShapesConverter : JsonConverter<List<ISymbolItemOption>>
    {
        public _SymbolShapesConverter(bool strictMode)
            : base(strictMode)
        {
        }

        public override List<ISymbolItemOption> fromJson(System.Text.Json.JsonElement json, JsonSerializerSettings settings)
        {
            List<ISymbolItemOption> arr;
            // A JSON null gives an empty list rather than null, so callers can iterate the result
            // without a null check.
            if (_isNull(json))
            {
                return new List<ISymbolItemOption>();
            }
            arr = new List<ISymbolItemOption>();
            // Input that is neither null nor an array also gives an empty list, and no error is
            // reported for it.
            if (_isArray(json))
            {
                _enumerateArray(json, (item, i) =>
                {
                    var _item = _ISymbolShapesConverter(item, settings);
                    // Rejected elements are dropped, so the result can be shorter than the input
                    // array.
                    if (_item != null)
                    {
                        arr.push(_item);
                    }
                });
            }
            return arr;
        }

        /// <summary>
        /// Accepts a bare string such as "circle", which becomes the name with content "", or an
        /// object with a string name and a content that is null or a string. Any other shape is
        /// reported and null is returned.
        /// </summary>
        private ISymbolShapeOption _ISymbolShapeOption(System.Text.Json.JsonElement _obj, JsonSerializerSettings settings)
        {
            var o = _obj;
            string o_name = default;
            string o_content = default;
            System.Text.Json.JsonElement? nameProperty = null;
            System.Text.Json.JsonElement? contentProperty = null;
            if (_isString(o))
            {
                o_name = _getAsString(o);
                return new _SymbolShapeOption(null, settings.strictMode == true)
                {
                    name = o_name,
                    content = "",
                };
            }
            else if (_isObject(o))
            {
                if (_hasProperty(o, "name"))
                {
                    nameProperty = _getProperty(o, "name");
                }
                if (_hasProperty(o, "content"))
                {
                    contentProperty = _getProperty(o, "content");
                }
                if (!_isNull(nameProperty) && _isString(nameProperty.Value))
                {
                    // When _isNull accepts the content, the shape keeps content null, unlike the
                    // bare string form.
                    if (_isNull(contentProperty))
                    {
                        return new _SymbolShapeOption(null, settings.strictMode == true)
                        {
                            name = _getAsString(nameProperty.Value),
                            content = null,
                        };
                    }
                    else if (_isString(contentProperty.Value))
                    {
                        o_content = _getAsString(contentProperty.Value);
                        return new _SymbolShapeOption(null, settings.strictMode == true)
                        {
                            name = _getAsString(nameProperty.Value),
                            content = o_content,
                        };
                    }
                }
                // Execution reaches this point when the name is not a string, or the content is
                // neither null nor a string. Each bad property is reported on its own, and then
                // the whole object is reported.
                if (!_isNull(nameProperty) && !_isString(nameProperty.Value))
                {
                    _processError(nameProperty.Value, ErrorCode.UnexpectedValue);
                }
                if (!_isNull(contentProperty) && !_isString(contentProperty.Value))
                {
                    _processError(contentProperty.Value, ErrorCode.UnexpectedValue);
                }
                _processError(o, ErrorCode.UnexpectedValue);
                return null;
            }
            else
            {
                _processError(o, ErrorCode.UnexpectedValue);
                return null;
            }
        }

        private ISymbolItemOption _ISymbolShapesConverter(System.Text.Json.JsonElement _obj, JsonSerializerSettings settings)
        {
            var o = _obj;
            int? typeValue = default;
            SymbolItemType? symbolItemType = default;
            ISymbolShapeOption shape = default;
            ISymbolItemOption symbolItemOption = default;
            if (_isObject(o))
            {
                if (_hasProperty(o, "shape"))
                {
                    if (_hasProperty(o, "type"))
                    {
                        // The type is read as an integer through the enum converter and mapped
                        // back to SymbolItemType below. A missing "type" leaves symbolItemType
                        // null.
                        typeValue = new _EnumConverter(_strictMode, typeof(SymbolItemType), null).fromJson(_getProperty(o, "type"), settings);
                    }
                    shape = _ISymbolShapeOption(_getProperty(o, "shape"), settings);
                    if (typeValue != null)
                    {
                        symbolItemType = _enumValueToEnum<SymbolItemType>(typeValue.Value, typeof(SymbolItemType));
                    }
                    // An explicit Index type wins even when a "data" property is present.
                    if (symbolItemType == SymbolItemType.Index)
                    {
                        symbolItemOption = new _SymbolItemOption(null, settings.strictMode == true)
                        {
                            data = null,
                            shape = shape,
                            type = SymbolItemType.Index,
                        };
                    }
                    else if (_hasProperty(o, "data") && (symbolItemType == null || symbolItemType == SymbolItemType.Data))
                    {
                        // A data item needs shape content, or a shape given as a bare string. For
                        // example, {shape:{name:"x"}, data:5} has null content, so
                        // symbolItemOption stays null and the element is dropped.
                        if (shape?.content != null || _isString(_getProperty(o, "shape")))
                        {
                            symbolItemOption = new _SymbolItemOption(null, settings.strictMode == true)
                            {
                                data = new _DataValueTypeConverter(false).fromJson(_getProperty(o, "data"), settings),
                                shape = shape,
                                type = SymbolItemType.Data,
                            };
                        }
                    }
                    else
                    {
                        // This branch covers a missing "data" property and any type other than
                        // Index or Data. For example, {type:"data", shape:"x"} becomes an Index
                        // item.
                        symbolItemOption = new _SymbolItemOption(null, settings.strictMode == true)
                        {
                            data = null,
                            shape = shape,
                            type = SymbolItemType.Index,
                        };
                    }
                }
                else if (_hasProperty(o, "name"))
                {
                    // An object with no "shape" but with a "name" is read as the shape itself. An
                    // object with neither property returns null without an error.
                    symbolItemOption = new _SymbolItemOption(null, settings.strictMode == true)
                    {
                        data = null,
                        shape = _ISymbolShapeOption(o, settings),
                        type = SymbolItemType.Index,
                    };
                }
            }
            else if (_isString(o))
            {
                symbolItemOption = new _SymbolItemOption(null, settings.strictMode == true)
                {
                    data = null,
                    shape = _ISymbolShapeOption(o, settings),
                    type = SymbolItemType.Index,
                };
            }
            else
            {
                // Only values that are neither objects nor strings are reported here.
                _processError(o, ErrorCode.UnexpectedValue);
            }
            // Null is returned for every rejected case, and fromJson then skips it.
            return symbolItemOption;
        }
    }
}
