/*
 * Static helpers that let script-style code work on .NET objects: null and empty checks, nullable
 * defaults, enum conversions, date parsing, message formatting and reflection-based property
 * access. getPropertyValue and setPropertyValue send dictionaries to key access and other objects
 * to a public property, then a public field. A trailing "[...]" in the name splits off an index,
 * which _getIndexedValue or _setPropertyValue applies through an Item indexer. Before a write,
 * _convertValueType reshapes the value to the member's type, first through a converter found for
 * the member and then through enum, double, string and bool coercions. _format renders its
 * arguments script-style before calling string.Format.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.TypeScript;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Dynamic;
    using System.Linq;
    using System.Reflection;
    using System.Text.Json;


    public class _NativeExtension
    {
        /// <summary>
        /// Undefined is plain null, so a comparison against it cannot tell an absent value from a
        /// null one.
        /// </summary>
        public static readonly object Undefined = null;

        /// <summary>
        /// The only check is for PlatformID.Unix, the value reported by Unix-like systems.
        /// </summary>
        public static bool _isMacOS()
        {
            var platform = System.Environment.OSVersion.Platform;
            return platform == PlatformID.Unix;
        }
        public static bool _isNullOrEmptyString(string value)
        {
            return string.IsNullOrEmpty(value);
        }
        public static bool _isNullOrWhiteSpace(string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }

        public static double? _parseDateByPlatform(string value)
        {
            // Parsing uses the invariant culture, and a string with no zone information is read as
            // local time. A string that does not parse yields null rather than a number.
            var parseResult = DateTime.TryParse(value, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeLocal, out DateTime dateTimeVal);
            if (parseResult)
            {
                return new Date(dateTimeVal, (TimeZoneInfo)null).valueOf();
            }

            return null;
        }

        /// <summary>
        /// Cached so getPropertyValue can spot boxed decimals with an exact type comparison.
        /// </summary>
        private static readonly Type decimalType = typeof(decimal);
        public static string _enumValueToString(int value, Type enumType)
        {
            // An integer with no named member comes back as its digits, so 7 on an enum without a
            // 7 member gives "7".
            return Enum.ToObject(enumType, value).ToString();
        }

        public static T _enumValueToEnum<T>(int value, Type enumType) where T: Enum
        {
            // The cast throws if enumType is not T itself.
            return (T)Enum.ToObject(enumType, value);
        }

        public static bool _equalWithEnum<TEnum>(double value, TEnum enumValue) where TEnum : Enum
        {
            // The unboxing cast needs an enum with an int underlying type. The double is compared
            // exactly, so 2.0 matches a member valued 2 but 2.5 matches nothing.
            return value == (int)(object)enumValue;
        }

        public static int _findIndex<T>(List<T> array, System.Predicate<T> match)
        {
            // A null list gives -1, the same result as no match.
            return array?.findIndex(match) ?? -1;
        }
        public static bool _toNonNullBoolean(bool? value, bool defaultValue)
        {
            return value.HasValue ? value.Value : defaultValue;
        }
        public static double _toNonNullNumber(double? value, double defaultValue)
        {
            return value.HasValue ? value.Value : defaultValue;
        }
        public static T _toNonNullEnum<T>(T? value, T defaultValue) where T : struct, IConvertible
        {
            // Round-trips through the member's text with Enum.Parse, so T must be an enum type or
            // Parse throws.
            return value.HasValue ? (T)Enum.Parse(typeof(T), value.ToString()) : defaultValue;
        }

        public static List<string> properties(object obj, bool inherit)
        {
            // For a dictionary, the keys are the names, turned to text with Convert.ToString, and
            // inherit plays no part.
            if (obj is IDictionary objd)
            {
                var names = new List<string>();
                foreach (var key in objd.Keys)
                {
                    names.Add(Convert.ToString(key));
                }

                return names;
            }

            // Static is included, so static properties are listed alongside instance ones.
            // DeclaredOnly leaves out those declared on base types. Past this point obj must not
            // be null.
            var bindingFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.Static;
            if (!inherit)
            {
                bindingFlags |= BindingFlags.DeclaredOnly;
            }

            var properties = obj.GetType().GetProperties(bindingFlags);

            var list = new List<string>();
            foreach (var prop in properties)
            {
                list.Add(prop.Name);

            }
            return list;
        }
        public static bool hasProperty(object obj, string name, bool inherit)
        {
            // A dictionary only answers whether the exact key is present, and inherit is ignored.
            if (obj is IDictionary objd)
            {
                return objd.Contains(name);
            }

            if (obj is JsonElement objElement)
            {
                return objElement.TryGetProperty(name, out var prop);
            }

            var bindingFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.Static;

            if (!inherit)
            {
                bindingFlags = bindingFlags | BindingFlags.DeclaredOnly;
            }

            var property = obj.GetType().GetProperty(name, bindingFlags);
            return (property != null);
        }
        public static object getPropertyValue(object obj, string name)
        {
            object value = _NativeExtension.getProperty(obj, name);
            // Lets script code read "length" on a list by falling back to its Count property when
            // nothing is found under that name.
            if (value == null && obj is System.Collections.IList && name == "length")
            {
                value = _NativeExtension.getProperty(obj, "Count");
            }
            // Decimals become doubles so callers get one numeric type for all numbers.
            if (value != null && value.GetType() == decimalType)
            {
                value = Convert.ToDouble(value);
            }
            return value;
        }
        public static void setPropertyValue(object obj, string name, object value)
        {
            // Dictionaries take the value under the key as given. Brackets in the name are not
            // parsed on this path.
            var dict = obj as IDictionary;
            if (dict != null)
            {
                dict[name] = value;
                return;
            }

            if (obj == null)
            {
                return;
            }

            string propPath = null;
            // Only the last bracket pair is split off. For "values[3]", the "[" is at 6 in a name
            // of length 9, so propPath is Substring(7, 1), which is "3", and name becomes
            // "values".
            if (name[name.Length - 1] == ']' && name.LastIndexOf("[") >= 0)
            {
                var propArrayPath = name.LastIndexOf("[");
                propPath = name.Substring(propArrayPath + 1, name.Length - propArrayPath - 2);
                name = name.Substring(0, propArrayPath);
            }

            Type targetObject = obj.GetType();
            PropertyInfo prop = null;

            // A public property is tried before a public field. If neither exists, the call
            // silently does nothing.
            if ((prop = targetObject.GetProperty(name)) != null)
            {
                if (string.IsNullOrEmpty(propPath))
                {
                    value = _convertValueType(prop, value);
                    prop.SetValue(obj, value);
                    return;
                }

                // With an index, the collection is read from the member and written into in place.
                // The member itself keeps the same object.
                var propValue = prop.GetValue(obj);
                _setPropertyValue(propValue, value, propPath);
            }
            else if (targetObject.GetField(name) is FieldInfo field)
            {
                if (string.IsNullOrEmpty(propPath))
                {
                    value = _convertValueType(field, value);

                    field.SetValue(obj, value);
                    return;
                }

                var fieldValue = field.GetValue(obj);
                _setPropertyValue(fieldValue, value, propPath);
            }
        }


        public static void _ConsoleWarning(string message)
        {
            System.Console.WriteLine("WARNING: " + message);
        }

        public static string _format(string format, params object[] args)
        {
            // Without arguments the format comes back untouched, so braces in it are not
            // processed.
            if (args == null || args.Length == 0)
            {
                return format;
            }
            var list = new List<object>();
            for (var i = 0; i < args.Length; ++i)
            {
                var a = args[i];
                list.Add(_formatHelper(a));
            }
            return string.Format(format, list.ToArray());
        }

        private static string _formatHelper(object value)
        {
            if (value == null)
            {
                return "null";
            }
            // A JSON null is checked before strings so it prints as null, not as quoted text.
            if (value is JsonElement nullElement && nullElement.ValueKind == JsonValueKind.Null)
            {
                return "null";
            }
            if (value is string)
            {
                return "\"" + value.ToString() + "\"";
            }
            if (value is JsonElement element)
            {
                if (element.ValueKind == JsonValueKind.String)
                {
                    return "\"" + element.ToString() + "\"";
                }
                return value.ToString();
            }

            // Anything that is not a list falls back to its own ToString.
            var list = value as IList;
            if (list == null)
            {
                return value.ToString();
            }

            // Items are formatted recursively, so a list holding "a", 1 and null renders as ["a",
            // 1, null].
            var text = "[";
            for (var i = 0; i < list.Count; i++)
            {
                var item = _formatHelper(list[i]);
                if (i != 0)
                {
                    text = text + ", " + item;
                }
                else
                {
                    text += item;
                }
            }
            text += "]";
            return text;
        }

        private static object getProperty(object obj, string name)
        {
            var dict = obj as IDictionary;
            if (dict != null)
            {
                // A missing key and a key holding null both give null.
                if (!dict.Contains(name))
                {
                    return null;
                }
                return dict[name];
            }

            if (obj == null || string.IsNullOrEmpty(name))
            {
                return null;
            }

            // Passing a Type reads a public static field of that type, which must exist under this
            // name.
            if (obj is Type staticType)
            {
                return staticType.GetField(name, BindingFlags.Public | BindingFlags.Static).GetValue(null);
            }

            string propPath = null;
            // The same split as in setPropertyValue. For "a[1][2]" the name left is "a[1]", which
            // matches no member, so the result is null.
            if (name[name.Length - 1] == ']' && name.LastIndexOf("[") >= 0)
            {
                var propArrayPath = name.LastIndexOf("[");
                propPath = name.Substring(propArrayPath + 1, name.Length - propArrayPath - 2);
                name = name.Substring(0, propArrayPath);
            }

            Type targetObject = obj.GetType();
            PropertyInfo prop = null;

            if ((prop = targetObject.GetProperty(name)) != null)
            {
                var propValue = prop.GetValue(obj);
                if (string.IsNullOrEmpty(propPath))
                {
                    return propValue;
                }
                return _getIndexedValue(propValue, propPath);
            }

            if (targetObject.GetField(name) is FieldInfo field)
            {
                var fieldValue = field.GetValue(obj);
                if (string.IsNullOrEmpty(propPath))
                {
                    return fieldValue;
                }
                return _getIndexedValue(fieldValue, propPath);
            }

            // A name that matches neither a property nor a field yields null.
            return null;
        }

        private static object _getIndexedValue(object obj, string propPath)
        {
            object[] index = null;
            if (int.TryParse(propPath, out int intIndex))
            {
                // A generic type named Array`1 takes the index as a double. Every other type takes
                // it as an int.
                index = obj.GetType().Name == "Array`1" ? new object[] { (double)intIndex } : new object[] { intIndex };
            }
            else
            {
                index = new object[] { propPath };
            }

            // Integer-looking keys go to an int indexer, and any other text goes in as a string.
            // The lookup asks for an Item indexer taking the type of the key passed. "items[2]"
            // passes 2, and "map[key]" passes "key".
            return obj.GetType().GetProperty("Item", new Type[] { index[0].GetType() }).GetValue(obj, index);
        }

        private static void _setPropertyValue(object obj, object value, string propPath)
        {
            object[] index = null;
            if (int.TryParse(propPath, out int intIndex))
            {
                if (obj.GetType().Name == "Array`1")
                {
                    index = new object[] { (double)intIndex };
                }
                else
                {
                    index = new object[] { intIndex };
                }
            }
            else
            {
                index = new object[] { propPath };
            }

            // Unlike the read path, the Item indexer is found by name alone, so the target must
            // declare a single indexer.
            var propObj = obj.GetType().GetProperty("Item");
            // The value is shaped to the indexer's element type before it is stored.
            value = _convertValueType(propObj, value);
            propObj.SetValue(obj, value, index);
        }

        private static object _convertValueType(MemberInfo member, object value)
        {
            if (value == null)
            {
                return null;
            }

            Type valueType = null;
            if (member is PropertyInfo property)
            {
                valueType = property.PropertyType;
            }
            else if (member is FieldInfo field)
            {
                valueType = field.FieldType;
            }

            // A value that already fits, or a member that is neither a property nor a field,
            // passes through unchanged.
            if (valueType == null || valueType.IsAssignableFrom(value.GetType()))
            {
                return value;
            }

            // A converter found for the member gets the first chance to turn the value into the
            // member's type.
            object converter = JsonSerializer.getConverter<object>(member);
            if (converter != null)
            {
                JsonElement? jsonValue = null;
                if (value is JsonElement jsonElement)
                {
                    jsonValue = jsonElement;
                }
                else if (_AnyTypeExtension._isNumber(value) || _AnyTypeExtension._isString(value) || _AnyTypeExtension._isBoolean(value))
                {
                    if (value is GrapeCity.DataVisualization.Options.DataValueType dataValue)
                    {
                        value = dataValue.Value;
                    }
                    var bytes = System.Text.Json.JsonSerializer.SerializeToUtf8Bytes<object>(value, (JsonSerializerOptions)null);
                    var root = JsonDocument.Parse(bytes).RootElement;
                    jsonValue = root.Clone();
                }

                if (jsonValue.HasValue)
                {
                    var converterType = converter.GetType();
                    var settings = new JsonSerializerSettings();
                    // Both methods are called by reflection. A converter with no canConvert method
                    // is always given the value through fromJson.
                    var canConvertMethod = converterType.GetMethod("canConvert");
                    bool canConvert = true;
                    if (canConvertMethod != null)
                    {
                        canConvert = (bool)canConvertMethod.Invoke(converter, new object[] { valueType, jsonValue.Value, settings });
                    }
                    if (canConvert)
                    {
                        value = converterType.GetMethod("fromJson").Invoke(converter, new object[] { jsonValue.Value, settings });
                    }
                }
            }

            // The converter's result still goes through the coercions below. An enum is parsed
            // from the value's text, so a double 2 becomes "2" and yields the member valued 2,
            // while "Left" is matched by name.
            var underlyingType = Nullable.GetUnderlyingType(valueType);
            if (valueType.IsEnum)
            {
                return Enum.Parse(valueType, value.ToString());
            }
            if (underlyingType != null && underlyingType.IsEnum)
            {
                return Enum.Parse(underlyingType, value.ToString());
            }
            if (valueType == typeof(double) || (underlyingType != null && underlyingType == typeof(double)))
            {
                return ObjectUtil.ToDouble(value);
            }
            if (valueType == typeof(string))
            {
                return ObjectUtil.ToString(value);
            }
            // Only plain bool is coerced. bool? and any other type return the value as it now
            // stands.
            if (valueType == typeof(bool))
            {
                return ObjectUtil.ToBoolean(value);
            }
            return value;
        }
    }
}
