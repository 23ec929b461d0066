/*
 * Turns JSON into option objects. JSON text or elements are applied to an existing option, and
 * option types can be created by name. For a base option type, the converters in its assembly are
 * found once, cached in a static map shared by all callers under a lock, and tried in turn until
 * one yields a value. A helper flattens JSON arrays into lists of dictionaries.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace GrapeCity.DataVisualization.Options;

public class OptionSerializer
{
    /// <summary>
    /// Maps a base option type to the converter types tried for it, derived converters first and
    /// the base converter last. It is filled lazily and never cleared.
    /// </summary>
    private static Dictionary<Type, List<Type>> _converterMap;
    private static readonly object _locker;

    #region public methods

    public static T deserialize<T>(T option, string json, JsonSerializerSettings settings = null) where T : IOption
    {
        // Null or empty text leaves the given option unchanged and returns it.
        if (string.IsNullOrEmpty(json))
        {
            return option;
        }

        // Clone lets the element outlive the parsed document.
        JsonElement jsonElement = JsonDocument.Parse(json).RootElement;
        return deserialize<T>(option, jsonElement.Clone(), settings);
    }

    public static T deserialize<T>(T option, JsonElement? json, JsonSerializerSettings settings = null) where T : IOption
    {
        if (!json.HasValue)
        {
            return option;
        }

        ((_Option)(object)option)._setOption(json);
        // The option first records the raw JSON through _setOption, then the chart serializer
        // fills it from the same element. The option must be an _Option, or the cast throws.
        return GrapeCity.DataVisualization.Chart.JsonSerializer.deserialize<T>(option, json.Value, settings);
    }

    #endregion

#pragma warning disable
    #region internal methods

    public static T _deserializeToDerivedType<T>(JsonElement json, JsonSerializerSettings settings, Type baseConverterType, bool converterStrictMode, Type baseOptionType) where T : IOption
    {
        // The map is read and filled only under the lock, so no thread reads it while another
        // adds a list or is still filling one.
        List<Type> list;
        lock (_locker)
        {
            if (!_converterMap.ContainsKey(baseOptionType))
            {
                // On the first call for a base option type, each type in the base converter's
                // assembly that derives from or implements it is registered. The base converter
                // itself is skipped here and appended afterwards, so it is tried last.
                var types = baseConverterType.Assembly.GetTypes();

                for (int i = 0; i < types.Length; i++)
                {
                    var type = types[i];
                    if (baseConverterType.IsAssignableFrom(type) && !type.Equals(baseConverterType))
                    {
                        _addConverter(_converterMap, baseOptionType, type);
                    }
                }

                _addConverter(_converterMap, baseOptionType, baseConverterType);
            }
            list = _converterMap[baseOptionType];
        }

        foreach (var converterType in list)
        {
            // Each converter type needs a public constructor taking one bool for strict mode, and
            // a new instance is made per attempt.
            var converter = (JsonConverter<T>)Activator.CreateInstance(converterType, new object[] { converterStrictMode });
            // The first converter that accepts the JSON and returns a non-null option wins. One
            // that accepts but returns null lets the search go on.
            if (converter.canConvert(baseOptionType, json, settings))
            {
                T option = converter.fromJson(json, settings);
                if (option != null)
                {
                    return option;
                }
            }
        }

        // When no converter produced an option, the result is the default of T.
        return default(T);
    }

    public static bool _isOptionObject(JsonElement optionJson)
    {
        return false;
    }

    public static T _createOption<T>(string optionTypeName, JsonElement? json, JsonSerializerSettings settings) where T : IOption
    {
        // For example, "_ReferenceLineLabelOption" is looked up as
        // GrapeCity.DataVisualization.Options._ReferenceLineLabelOption in the assembly declaring
        // IOption. Strict mode is on only when settings.strictMode is true, not null or false.
        string typeName = "GrapeCity.DataVisualization.Options." + optionTypeName;
        Type type = typeof(IOption).Assembly.GetType(typeName);
        IOption option = (IOption)Activator.CreateInstance(type, new object[] { null, settings.strictMode == true });
        if (json.HasValue)
        {
            ((_Option)option)._setOption(json);
            option = deserialize<IOption>(option, json.Value, settings);
        }

        return (T)option;
    }

    /// <summary>
    /// Each element becomes one dictionary. An object's properties are kept with numbers as double,
    /// nested arrays converted recursively and nested objects as JsonElement, while any other
    /// element is stored under the key held in name. For example, [{"a":1,"b":[2]},"x"] gives
    /// [{a:1.0, b:[{name:2.0}]}, {name:"x"}].
    /// </summary>
    public static List<Dictionary<string, object>> _toObjectArray(List<JsonElement> jsonArray)
    {
        var array = new List<Dictionary<string, object>>();

        foreach (var json in jsonArray)
        {
            if (!_JsonElementUtility._isNull(json) && _JsonElementUtility._isObject(json))
            {
                var values = new Dictionary<string, object>();

                _JsonElementUtility._enumerateObject(json, (value, key) =>
                {
                    if (_JsonElementUtility._isNull(value))
                    {
                        values.set(key, null);
                        return;
                    }
                    if (_JsonElementUtility._isNumber(value))
                    {
                        values.set(key, (object)_JsonElementUtility._getAsDouble(value));
                        return;
                    }
                    if (_JsonElementUtility._isBoolean(value))
                    {
                        values.set(key, (object)_JsonElementUtility._getAsBoolean(value));
                        return;
                    }
                    if (_JsonElementUtility._isString(value))
                    {
                        values.set(key, _JsonElementUtility._getAsString(value));
                        return;
                    }
                    if (_JsonElementUtility._isArray(value))
                    {
                        values.set(key, _toObjectArray(_JsonElementUtility._getAsArray(value)));
                        return;
                    }
                    if (_JsonElementUtility._isObject(value))
                    {
                        values.set(key, (object)value);
                    }
                });

                array.push(new[] { values });
                continue;
            }

            var obj = new Dictionary<string, object>();
            var name = "";

            if (_JsonElementUtility._isNull(json))
            {
                obj.set(name, null);
            }
            else if (_JsonElementUtility._isNumber(json))
            {
                obj.set(name, (object)_JsonElementUtility._getAsDouble(json));
            }
            else if (_JsonElementUtility._isBoolean(json))
            {
                obj.set(name, (object)_JsonElementUtility._getAsBoolean(json));
            }
            else if (_JsonElementUtility._isString(json))
            {
                obj.set(name, _JsonElementUtility._getAsString(json));
            }
            else if (_JsonElementUtility._isArray(json))
            {
                obj.set(name, _toObjectArray(_JsonElementUtility._getAsArray(json)));
            }

            array.push(new[] { obj });
        }

        return array;
    }

    #endregion

#pragma warning restore

    #region private methods

    /// <summary>
    /// Appends to the list for optionType, creating it on first use, so call order sets the order
    /// converters are tried.
    /// </summary>
    private static void _addConverter(Dictionary<Type, List<Type>> map, Type optionType, Type converterType)
    {
        if (map.ContainsKey(optionType))
        {
            map[optionType].Add(converterType);
            return;
        }
        var list = new List<Type>();
        list.Add(converterType);
        map.Add(optionType, list);
    }
    #endregion

    /// <summary>
    /// Runs before any static member is used, so the map and lock exist for the first lookup.
    /// </summary>
    static OptionSerializer()
    {
        _converterMap = new Dictionary<Type, List<Type>>();
        _locker = new object();
    }
}
