/*
 * Turns a JSON array of symbol entries into a list of ISymbolItemOption, each pairing a shape with
 * either an index slot or a data value. fromJson classifies every array element and passes each
 * shape description to _deserializeShape. Values it cannot read go to _processError and are
 * dropped, so a partly valid array still yields the entries that could be read.
 */
using System.Collections.Generic;
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Options {
public class _SymbolShapesConverter : JsonConverter<List<ISymbolItemOption>> {
    public _SymbolShapesConverter(bool strictMode) : base(strictMode) {
    }

    /// <summary>
    /// A null or non-array input returns an empty list rather than null.
    /// </summary>
    public override List<ISymbolItemOption> fromJson(JsonElement json, JsonSerializerSettings settings) {
        if (_JsonElementUtility._isNull(json)) {
            return new List<ISymbolItemOption>();
        }

        List<ISymbolItemOption> value = new List<ISymbolItemOption>();

        if (!_JsonElementUtility._isArray(json)) {
            return value;
        }

        // An object with "shape" is a wrapper, an object with only "name" is itself a shape, and a
        // string is a shape name. For example, ["circle", {"name":"star","content":"M0 0"}] yields
        // two Index items. An object with neither key is skipped without an error.
        _JsonElementUtility._enumerateArray(json, (element, index) => {
            ISymbolItemOption option = null;

            if (_JsonElementUtility._isObject(element)) {
                if (_JsonElementUtility._hasProperty(element, "shape")) {
                    int? typeValue = null;

                    if (_JsonElementUtility._hasProperty(element, "type")) {
                        typeValue = new _EnumConverter(this._strictMode, typeof(SymbolItemType), null).fromJson(_JsonElementUtility._getProperty(element, "type"), settings);
                    }

                    ISymbolShapeOption item = this._deserializeShape(_JsonElementUtility._getProperty(element, "shape"), settings);

                    SymbolItemType? type = typeValue.HasValue
                        ? (SymbolItemType?)_NativeExtension._enumValueToEnum<SymbolItemType>(typeValue.Value, typeof(SymbolItemType))
                        : null;

                    // An explicit Index type wins, and any "data" property is then ignored.
                    if (type == SymbolItemType.Index) {
                        option = new _SymbolItemOption(null, settings.strictMode == true) {
                            data = null,
                            shape = item,
                            type = SymbolItemType.Index
                        };
                    } else if (_JsonElementUtility._hasProperty(element, "data") && (!type.HasValue || type == SymbolItemType.Data)) {
                        // A Data entry is kept only when its shape is non-null and either has
                        // content or was written as a plain string. For example,
                        // {"shape":{"name":"a"},"data":5} has null content and is dropped
                        // silently, while {"shape":"a","data":5} is kept.
                        if (item != null && (item.content != null || _JsonElementUtility._isString(_JsonElementUtility._getProperty(element, "shape")))) {
                            option = new _SymbolItemOption(null, settings.strictMode == true) {
                                data = new _DataValueTypeConverter(false).fromJson(_JsonElementUtility._getProperty(element, "data"), settings),
                                shape = item,
                                type = SymbolItemType.Data
                            };
                        }
                    } else {
                        // Reached when "data" is missing or "type" is neither Index nor Data, so
                        // an entry typed Data without "data" still becomes an Index item.
                        option = new _SymbolItemOption(null, settings.strictMode == true) {
                            data = null,
                            shape = item,
                            type = SymbolItemType.Index
                        };
                    }
                } else if (_JsonElementUtility._hasProperty(element, "name")) {
                    // The shape here may be null if name or content failed validation, and the
                    // item is still added.
                    option = new _SymbolItemOption(null, settings.strictMode == true) {
                        data = null,
                        shape = this._deserializeShape(element, settings),
                        type = SymbolItemType.Index
                    };
                }
            } else if (_JsonElementUtility._isString(element)) {
                option = new _SymbolItemOption(null, settings.strictMode == true) {
                    data = null,
                    shape = this._deserializeShape(element, settings),
                    type = SymbolItemType.Index
                };
            } else {
                // Any element that is neither an object nor a string, including null, is reported
                // and adds no entry.
                this._processError(element, ErrorCode.UnexpectedValue);
            }

            // Skipped elements leave no gap, so later items move up instead of keeping their array
            // position.
            if (option != null) {
                ArrayExtension.push(value, new ISymbolItemOption[] { option });
            }
        });

        return value;
    }

    private ISymbolShapeOption _deserializeShape(JsonElement json, JsonSerializerSettings settings) {
        // A bare string gets empty rather than null content, which lets it pass the content check
        // in fromJson's Data branch.
        if (_JsonElementUtility._isString(json)) {
            string name = _JsonElementUtility._getAsString(json);
            return new _SymbolShapeOption(null, settings.strictMode == true) {
                name = name,
                content = ""
            };
        }

        if (_JsonElementUtility._isObject(json)) {
            JsonElement? nameElement = _JsonElementUtility._hasProperty(json, "name")
                ? (JsonElement?)_JsonElementUtility._getProperty(json, "name")
                : null;
            JsonElement? contentElement = _JsonElementUtility._hasProperty(json, "content")
                ? (JsonElement?)_JsonElementUtility._getProperty(json, "content")
                : null;

            // The name must be present and a string, while content may be absent, null or a
            // string.
            bool nameValid = !_JsonElementUtility._isNull(nameElement) && _JsonElementUtility._isString(nameElement.Value);
            bool contentValid = _JsonElementUtility._isNull(contentElement) || _JsonElementUtility._isString(contentElement.Value);

            if (nameValid && contentValid) {
                // Absent or null content stays null, unlike the empty content of the string form.
                if (_JsonElementUtility._isNull(contentElement)) {
                    return new _SymbolShapeOption(null, settings.strictMode == true) {
                        name = _JsonElementUtility._getAsString(nameElement.Value),
                        content = null
                    };
                }

                string content = _JsonElementUtility._getAsString(contentElement.Value);
                return new _SymbolShapeOption(null, settings.strictMode == true) {
                    name = _JsonElementUtility._getAsString(nameElement.Value),
                    content = content
                };
            }

            // A non-string property is reported on itself, and then the whole object is reported
            // again below.
            if (!_JsonElementUtility._isNull(nameElement) && !_JsonElementUtility._isString(nameElement.Value)) {
                this._processError(nameElement.Value, ErrorCode.UnexpectedValue);
            }

            if (!_JsonElementUtility._isNull(contentElement) && !_JsonElementUtility._isString(contentElement.Value)) {
                this._processError(contentElement.Value, ErrorCode.UnexpectedValue);
            }
        }

        // Reached for invalid objects and for every JSON kind other than a string or an object.
        this._processError(json, ErrorCode.UnexpectedValue);
        return null;
    }
}
}
