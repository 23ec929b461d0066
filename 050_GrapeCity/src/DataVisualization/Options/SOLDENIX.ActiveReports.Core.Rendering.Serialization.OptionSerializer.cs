using System;
using System.Reflection;
using System.Text.Json;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Options
{
    /// <summary>Serializes and deserializes objects to/from JSON.</summary>
    public class OptionSerializer
    {
        /// <summary>Deserializes the specified JSON into an option object. The option object is updated with this JSON.</summary>
        /// <param name="option">The option object to deserialize into. The option object will be updated with the JSON.</param>
        /// <param name="json">JSON string to be deserialized.</param>
        /// <param name="settings">Controls the way JSON data is serialized and deserialized.</param>
        public static T deserialize<T>(T option, string json, JsonSerializerSettings settings = null) where T : IOption
        {
            // A null or empty string leaves the option untouched and returns the same instance, so
            // callers can pass missing settings through without a check.
            if (string.IsNullOrEmpty(json))
            {
                return option;
            }

            var root = JsonDocument.Parse(json).RootElement;

            // Clone detaches the element from the parsed document, so the JSON can still be read
            // after that document is gone.
            JsonElement optionJson = root.Clone();

            return deserialize<T>(option, optionJson, settings);
        }

        /// <summary>Deserializes the specified JSON into an option object. The option object is updated with this JSON.</summary>
        /// <param name="option">The option object to deserialize into. The option object will be updated with the JSON.</param>
        /// <param name="json">JSON string to be deserialized.</param>
        /// <param name="settings">Controls the way JSON data is serialized and deserialized.</param>
        public static T deserialize<T>(T option, JsonElement? json, JsonSerializerSettings settings = null) where T : IOption
        {
            // A null element means there is no setting to apply, so the option is returned
            // unchanged.
            if (json == null)
            {
                return option;
            }

            ((_Option)(object)option)._setOption(json);

            // The option keeps the raw JSON from the previous step before its properties are
            // filled in from that same JSON.
            return GrapeCity.DataVisualization.Chart.JsonSerializer.deserialize<T>(option, json.Value, settings);
        }

        /// <summary>Converts JSON to an option object which is a derived type of the type specified.</summary>
        /// <param name="json">The JSON to deserialize.</param>
        /// <param name="settings">Controls the way JSON data is serialized and deserialized.</param>
        /// <param name="baseConverterType">The base type of option object converter.</param>
        /// <param name="converterStrictMode">Specifies whether error reporting is in strict mode.</param>
        /// <param name="baseOptionType">The base type of option object to create.</param>
        public static T _deserializeToDerivedType<T>(JsonElement json, JsonSerializerSettings settings, Type baseConverterType, bool converterStrictMode, Type baseOptionType) where T : IOption
        {
            // A new converter is created for each candidate type, so any state one converter holds
            // never carries into the next attempt.
            JsonConverter<T> converter;
            List<Type> convTypes;

            // Find the type from cache.
            lock (syncLock)
            {
                // The assembly scan runs only once for each option base type; later calls read the
                // cached list. The lock keeps two threads from scanning and adding duplicate
                // entries at the same time.
                if (!smm.ContainsKey(baseOptionType))
                {
                    // Only the assembly that declares the base converter is searched, so
                    // converters declared in other assemblies are never found.
                    Type[] types = baseConverterType.Assembly.GetTypes();
                    for (int i = 0; i < types.Length; i += 1)
                    {
                        Type type = types[i];
                        if (type.Equals(baseConverterType))
                        {
                            continue;
                        }
                        if (!baseConverterType.IsAssignableFrom(type))
                        {
                            continue;
                        }

                        // Derived converters are added in the order the assembly lists its types,
                        // and they are tried in that order.
                        add(smm, baseOptionType, type);
                    }

                    // The base converter goes last, so it is tried only after every derived
                    // converter has declined or returned null.
                    add(smm, baseOptionType, baseConverterType);
                }
                convTypes = smm[baseOptionType];
            }

            // Examine every derived type until the conversion is successful.
            foreach (var convType in convTypes)
            {
                // Each converter type needs a constructor that takes a single bool, the
                // strict-mode flag; otherwise the instance cannot be created.
                converter = (JsonConverter<T>)Activator.CreateInstance(convType, converterStrictMode);
                if (!converter.canConvert(baseOptionType, json, settings))
                {
                    continue;
                }
                var obj = converter.fromJson(json, settings);
                if (obj != null)
                {
                    return obj;
                }
            }

            // When no converter accepts the JSON, the default of T is returned, which is null for
            // reference types.
            return default(T);
        }

        /// <summary>Reports whether JSON represents an option object; no JSON is treated as one.</summary>
        /// <param name="optionJson">The JSON to look at.</param>
        public static bool _isOptionObject(JsonElement optionJson)
        {
            return false;
        }

        public static T _createOption<T>(string optionTypeName, JsonElement? json, JsonSerializerSettings settings) where T : IOption
        {
            string fullName = "GrapeCity.DataVisualization.Options." + optionTypeName;
            // The type name is looked up only in the namespace and assembly of IOption; for
            // example, "Foo" becomes "GrapeCity.DataVisualization.Options.Foo". The constructor
            // takes a null first argument and the strict-mode flag.
            IOption option = (IOption)Activator.CreateInstance(typeof(IOption).Assembly.GetType(fullName), new object[] { null, settings.strictMode == true });
            if (json != null)
            {
                ((_Option)(object)option)._setOption(json);
                option = OptionSerializer.deserialize(option, json.Value, settings);
            }
            return (T)(object)option;
        }

        /// <summary>Converts an array of JSON to an option list.</summary>
        /// <param name="jsonArray">The array of JSON.</param>
        public static List<Dictionary<string, object>> _toObjectArray(List<JsonElement> jsonArray)
        {
            var result = new List<Dictionary<string, object>>();
            foreach (var element in jsonArray)
            {
                // Object elements become dictionaries keyed by property name; every other value
                // goes to the wrapper path below.
                if (!_JsonElementUtility._isNull(element) && _JsonElementUtility._isObject(element))
                {
                    var dict = new Dictionary<string, object>();

                    _JsonElementUtility._enumerateObject(element, (innerElement, name) =>
                    {
                        if (_JsonElementUtility._isNull(innerElement))
                        {
                            dict.set(name, null);
                        }
                        else if (_JsonElementUtility._isArray(innerElement))
                        {
                            dict.set(name, _toObjectArray(_JsonElementUtility._getAsArray(innerElement)));
                        }
                        else if (_JsonElementUtility._isObject(innerElement))
                        {
                            // Nested objects are kept as raw JsonElement values and are not
                            // converted further, while nested arrays are converted recursively.
                            dict.set(name, (object)innerElement);
                        }
                        else if (_JsonElementUtility._isBoolean(innerElement))
                        {
                            dict.set(name, (object)_JsonElementUtility._getAsBoolean(innerElement));
                        }
                        else if (_JsonElementUtility._isNumber(innerElement))
                        {
                            // All numbers are stored as double, so a JSON value of 3 is read back
                            // as 3.0.
                            dict.set(name, (object)_JsonElementUtility._getAsDouble(innerElement));
                        }
                        else if (_JsonElementUtility._isString(innerElement))
                        {
                            dict.set(name, _JsonElementUtility._getAsString(innerElement));
                        }
                    });

                    result.push(dict);
                    continue;
                }

                // Values that are not objects are wrapped in a dictionary under an empty key.
                var wrapper = new Dictionary<string, object>();
                // Every non-object entry uses the same key, so each wrapper dictionary holds
                // exactly one entry.
                string key = "";

                if (_JsonElementUtility._isNull(element))
                {
                    wrapper.set(key, null);
                }
                else if (_JsonElementUtility._isNumber(element))
                {
                    wrapper.set(key, (object)_JsonElementUtility._getAsDouble(element));
                }
                else if (_JsonElementUtility._isBoolean(element))
                {
                    wrapper.set(key, (object)_JsonElementUtility._getAsBoolean(element));
                }
                else if (_JsonElementUtility._isString(element))
                {
                    wrapper.set(key, _JsonElementUtility._getAsString(element));
                }
                else if (_JsonElementUtility._isArray(element))
                {
                    // An array inside an array becomes a nested list; for example, [[1]] gives a
                    // list containing one wrapper whose value is a list containing one wrapper
                    // holding 1.0.
                    wrapper.set(key, _toObjectArray(_JsonElementUtility._getAsArray(element)));
                }
                else if (_JsonElementUtility._isObject(element))
                {
                    wrapper.set(key, (object)element);
                }

                result.push(wrapper);
            }
            return result;
        }

        private static Dictionary<Type, List<Type>> smm = new Dictionary<Type, List<Type>>();

        private static readonly object syncLock = new object();

        private static void add(Dictionary<Type, List<Type>> map, Type key, Type value)
        {
            if (map.ContainsKey(key))
            {
                map[key].Add(value);
            }
            else
            {
                var list = new List<Type>();
                list.Add(value);
                map.Add(key, list);
            }

        }
    }
}
