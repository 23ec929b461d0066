/*
 * Lets translated code read and write members by name at runtime, and adds small helpers for
 * nulls, enums, dates and formatting. getPropertyValue and setPropertyValue go through _get and
 * _set, which handle dictionaries, public static fields on a Type, public properties and fields,
 * and a trailing "[index]" suffix resolved through the Item indexer. Before a value is assigned,
 * _changeType coerces it to the target member's type. It first tries a converter found for the
 * member, then enum parsing or ObjectUtil conversions. _format renders each argument through
 * _formatObj, quoting strings and bracketing lists, before calling string.Format.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Text.Json;
using System;
using System.Globalization;

namespace GrapeCity.DataVisualization.Chart
{
    public static class _NativeExtension
    {
        /// <summary>
        /// Undefined is always null, so it cannot be told apart from an ordinary null value.
        /// </summary>
        public static readonly object? Undefined = null;

        public static bool _isMacOS()
        {
            // PlatformID.Unix is also reported on Linux, so this is true on any Unix-like system,
            // not only macOS.
            return System.Environment.OSVersion.Platform == System.PlatformID.Unix;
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
            // Strings without zone information are read as local time, and unparseable input
            // yields null instead of throwing.
            if (System.DateTime.TryParse(value, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeLocal, out var result))
            {
                return new Date(result).valueOf();
            }

            return null;
        }

        public static string _enumValueToString(int value, System.Type enumType)
        {
            // A value with no matching member still converts, and ToString then returns the number
            // as text, e.g. 7 gives "7".
            return System.Enum.ToObject(enumType, value).ToString();
        }

        public static T _enumValueToEnum<T>(int value, System.Type enumType) where T : System.Enum
        {
            // The value is boxed as enumType, not typeof(T), so the cast throws
            // InvalidCastException when the two types differ.
            return (T)System.Enum.ToObject(enumType, value);
        }

        public static bool _equalWithEnum<TEnum>(double value, TEnum enumValue) where TEnum : System.Enum
        {
            // Unboxing through object only works when the enum's underlying type is int. The test
            // is exact double equality, so 2.0 matches a member with value 2 but 2.5 matches none.
            return value == (int)(object)enumValue;
        }

        public static int _findIndex<T>(List<T> array, Predicate<T> match)
        {
            if (array != null)
            {
                // A null list gives -1, the same result as finding no match.
                return array.findIndex(match);
            }

            return -1;
        }

        public static bool _toNonNullBoolean(bool? value, bool defaultValue)
        {
            if (value == null)
            {
                return defaultValue;
            }

            return (bool)value;
        }

        public static double _toNonNullNumber(double? value, double defaultValue = 0)
        {
            if (value == null)
            {
                return defaultValue;
            }

            return (double)value;
        }

        public static T _toNonNullEnum<T>(this T? value, T defaultValue) where T : struct, System.IConvertible
        {
            if (value == null)
            {
                return defaultValue;
            }

            // The conversion goes through the member name, using ToString and then Enum.Parse, so
            // T must be an enum type or Parse throws.
            return (T)System.Enum.Parse(typeof(T), value.ToString());
        }

        public static List<string> properties(object obj, bool inherit)
        {
            // Dictionaries report their keys converted to strings. Other objects report public
            // property names found by reflection, and fields are not included.
            if (obj is IDictionary dic)
            {
                List<string> ret = new List<string>();
                // The non-generic enumerator may implement IDisposable, so it is disposed by hand
                // in the finally block.
                var enumerator = dic.Keys.GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        object key = enumerator.Current;
                        ret.Add(Convert.ToString(key));
                    }
                }
                finally
                {
                    (enumerator as System.IDisposable)?.Dispose();
                }

                return ret;
            }
            else
            {
                // A null obj that is not a dictionary throws on GetType.
                BindingFlags flags = BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public;
                PropertyInfo[] nameInfos;
                if (inherit)
                {
                    
                    nameInfos = obj.GetType().GetProperties(flags);
                }
                else {
                    // DeclaredOnly keeps only properties declared on the runtime type itself,
                    // dropping those inherited from base classes.
                    nameInfos = obj.GetType().GetProperties(flags | BindingFlags.DeclaredOnly);
                }
                List<string> ret = new List<string>();
                for(int i = 0; i < nameInfos.Length; ++i)
                {
                    var prop = nameInfos[i];
                    ret.Add(prop.Name);
                }
                return ret;
            }            
        }

        public static bool hasProperty(object obj, string name, bool inherit)
        {
            if (obj is IDictionary dic)
            {
                // This checks the key only, so a key mapped to null still counts as present.
                return dic.Contains(name);
            }
            else if (obj is JsonElement element)
            {
                // TryGetProperty throws InvalidOperationException if the element is not a JSON
                // object.
                return element.TryGetProperty(name, out JsonElement jsonElement);
            }
            else
            {
                BindingFlags flags = BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public;
                if (inherit)
                {
                    return obj.GetType().GetProperty(name, flags) != null;
                }
                else {
                    return obj.GetType().GetProperty(name , flags | BindingFlags.DeclaredOnly) != null;
                }
            }
        }

        public static object? getPropertyValue(object? obj, string name)
        {
            object? ret = _get(obj, name);
            // For lists, "length" falls back to Count. For example, a List with three items has no
            // "length" member, so _get returns null, and then Count supplies 3.
            if (ret == null && obj is IList && name == "length")
            {
                ret = _get(obj, "Count");
            }
            // Decimal results are returned as double, e.g. 1.5m becomes 1.5.
            if (ret != null && ret.GetType() == typeof(decimal))
            {
                ret = Convert.ToDouble(ret);
            }
            return ret;
        }

        public static void setPropertyValue(object obj, string name, object value)
        {

            // Dictionaries are written by key as given, brackets included. This check runs before
            // the null test, so a null obj reaches the return below.
            if (obj is IDictionary dic)
            {
                dic[name] = value;
                return;
            }

            if (obj == null)
            {
                return;
            }

            string index = null;
            // An empty name throws IndexOutOfRangeException here. A name like "items[2]" splits
            // into member "items" and index "2". The member's current value is then updated
            // through its indexer, not replaced.
            if (name[name.Length - 1] == ']')
            {
                int position = name.LastIndexOf("[");
                if (position >= 0)
                {
                    index = name.Substring(position + 1, name.Length - position - 2);
                    name = name.Substring(0, position);
                }
            }

            Type type = obj.GetType();
            PropertyInfo propInfo;
            FieldInfo fieldInfo;

            // Properties are looked up before fields, and if neither matches, nothing happens.
            if ((propInfo = type.GetProperty(name)) != null)
            {
                if (string.IsNullOrEmpty(index))
                {
                    value = _changeType(propInfo, value);
                    propInfo.SetValue(obj, value);
                    return;
                }
                else
                {
                    // In the indexed case the member's current value must be non-null, because
                    // _set calls GetType on it.
                    _set(propInfo.GetValue(obj, null), index, value);
                    return;
                }
            }
            else if ((fieldInfo = type.GetField(name)) != null)
            {
                if (string.IsNullOrEmpty(index))
                {
                    value = _changeType(fieldInfo, value);
                    fieldInfo.SetValue(obj, value);
                    return;
                }
                else
                {
                    _set(fieldInfo.GetValue(obj), index, value);
                    return;
                }
            }
        }

        public static void _ConsoleWarning(string message)
        {
            Console.WriteLine("WARNING: " + message);
        }

        public static string _format(string format, params object[] args)
        {
            // With no arguments the format string is returned unchanged, so braces in it are not
            // interpreted.
            if (args != null && args.Length != 0)
            {
                List<object> newObjs = new List<object>();

                for (int i = 0; i < args.Length; i++)
                {
                    object obj = args[i];

                    // For example, _format("{0} and {1}", "a", a list of 1 and "b") gives "\"a\"
                    // and [1, \"b\"]".
                    newObjs.Add(_formatObj(obj));
                }

                return string.Format(format, newObjs.ToArray());
            }

            return format;
        }

        private static string _formatObj(object a)
        {
            if (a == null) return "null";

            // A JSON null is rendered the same way as a CLR null.
            if (a is JsonElement && ((JsonElement)a).ValueKind == JsonValueKind.Null) return "null";

            if(a is string) return "\"" + a.ToString() + "\"";

            if(a is JsonElement)
            {
                JsonElement element = (JsonElement)a;
                if (element.ValueKind == System.Text.Json.JsonValueKind.String)
                {
                    return "\"" + element.ToString() + "\"";
                }

                // For numbers, objects and arrays, JsonElement.ToString gives the raw JSON text.
                return a.ToString();
            }

            if(a is IList)
            {
                IList list = a as IList;
                string ret = "[";
                for (int i = 0; i < list.Count; i++)
                {
                    // The recursive call quotes strings and brackets lists at any nesting depth.
                    var sv = _formatObj(list[i]);
                    if (i != 0)
                    {
                        ret = ret + ", " + sv;
                    }
                    else
                    {
                        ret += sv;
                    }
                }
                ret += "]";
                return ret;
            }

            return a.ToString();
        }

        private static object? _get(object a, string b)
        {
            // Dictionaries are checked before the null test, and a missing key gives null instead
            // of throwing.
            if (a is IDictionary dic)
            {
                if (dic.Contains(b)) return dic[b];
                else return null;
            }

            if (a == null || string.IsNullOrEmpty(b))
            {
                return null;
            }

            // For a Type, only public static fields are searched. If no field matches, f1 is null
            // and GetValue throws NullReferenceException.
            if (a is System.Type)
            {
                Type p1 = (System.Type)a;
                FieldInfo f1 = p1.GetField(b, BindingFlags.Static | BindingFlags.Public);
                return f1.GetValue(null);
            }

            string index = null;
            int position = b.LastIndexOf("[");
            // A name splits only if it has a "[" and ends in "]". For example, "values[0]" gives
            // member "values" and index "0", while "a[b" stays whole.
            if (position >= 0 && b[b.Length - 1] == ']')
            {
                index = b.Substring(position + 1, b.Length - position -2);
                b = b.Substring(0, position);
            }

            Type ta = a.GetType();
            PropertyInfo p;
            FieldInfo f;
            object member;
            if ((p = ta.GetProperty(b)) != null)
            {
                member = p.GetValue(a, null);
            }
            else if ((f = ta.GetField(b)) != null)
            {
                member = f.GetValue(a);
            }
            else return null;

            if (string.IsNullOrEmpty(index))
                return member;
            else
                return _getProp(member, index);
        }

        /// <summary>
        /// The Item indexer is looked up by the type of the key: a numeric index is passed as an int,
        /// any other index as a string.
        /// </summary>
        private static object _getProp(object a, string index)
        {
            object[] args = null;
            if (int.TryParse(index, out int i))
            {
                args = new object[] { i };
            }
            else
            {
                args = new object[] { index };
            }

            // If the collection has no indexer taking that key type, GetProperty returns null and
            // GetValue throws.
            return a.GetType().GetProperty("Item", new System.Type[] { args[0].GetType() })
                    .GetValue(a, args);
        }

        private static void _set(object a, string index, object value)
        {
            object[] args = null;

            Type type = a.GetType();
            // Any type whose simple name is "Array`1" gets a double index, e.g. "3" becomes 3.0,
            // while other types get an int. A non-numeric index is passed as a string in both
            // cases.
            if (type.Name == "Array`1")
            {
                if (int.TryParse(index, out int i))
                {
                    args = new object[] { (double)i };
                }
                else
                {
                    args = new object[] { index };
                }
            }
            else
            {
                if (int.TryParse(index, out int i))
                {
                    args = new object[] { i };
                }
                else
                {
                    args = new object[] { index };
                }
            }

            // Looking up Item without parameter types throws AmbiguousMatchException if the type
            // has more than one indexer. The value is coerced to the indexer's type before it is
            // set.
            var property = a.GetType().GetProperty("Item");
            value = _changeType(property, value);
            property.SetValue(a, value, args);
        }


        private static object? _changeType(MemberInfo memberInfo, object value)
        {
            // Null passes through unconverted.
            if (value == null) return null;
            
            Type memberType = null;
            if (memberInfo is PropertyInfo)
            {
                memberType = ((PropertyInfo)memberInfo).PropertyType;
            }
            else if (memberInfo is FieldInfo)
            {
                memberType = ((FieldInfo)memberInfo).FieldType;
            }

            // Values already assignable to the member's type are returned as they are. A
            // memberInfo that is neither a property nor a field also skips conversion.
            if (memberType == null || memberType.IsAssignableFrom(value.GetType()))
            {
                return value;
            }

            // A converter found for the member takes priority. Only JSON elements, numbers,
            // strings and booleans reach it, and other values skip this step.
            object converter = JsonSerializer.getConverter<object>(memberInfo);
            if (converter != null)
            {
                JsonElement? jsonValue = null;
                if (value is JsonElement element)
                {
                    jsonValue = element;
                }
                else if (_AnyTypeExtension._isNumber(value) || _AnyTypeExtension._isString(value) || _AnyTypeExtension._isBoolean(value))
                {
                    if (value is GrapeCity.DataVisualization.Options.DataValueType valueType)
                    {
                        // A DataValueType wrapper is replaced by its Value, so the serialized JSON
                        // holds the inner value.
                        value = valueType.Value;
                    }

                    byte[] bytes = System.Text.Json.JsonSerializer.SerializeToUtf8Bytes<object>(value);
                    // Clone detaches the element from the parsed document so it stays usable on
                    // its own.
                    jsonValue = JsonDocument.Parse(new ReadOnlyMemory<byte>(bytes)).RootElement.Clone();
                }

                if (jsonValue.HasValue)
                {
                    var t = converter.GetType();

                    var js = new JsonSerializerSettings();

                    var m = t.GetMethod("canConvert");

                    // Without a canConvert method the converter is assumed to accept the value.
                    // Otherwise canConvert is called with the member type, the JSON value and
                    // fresh settings.
                    bool canConvert = m == null || (bool)m.Invoke(converter, new object[] { memberType, jsonValue.Value, js });
                    if (canConvert)
                    {
                        // The result of fromJson replaces value, but it still passes through the
                        // type checks below.
                        value = t.GetMethod("fromJson").Invoke(converter, new object[] { jsonValue.Value, js });
                    }
                }
            }

            var underLyingType = Nullable.GetUnderlyingType(memberType);
            if (memberType.IsEnum)
            {
                // Parsing goes through ToString, so both a name and numeric text such as "1" are
                // accepted.
                value = System.Enum.Parse(memberType, value.ToString());
                return value;
            }
            else if (underLyingType != null && underLyingType.IsEnum)
            {
                // A nullable enum member is parsed into its underlying enum type.
                value = System.Enum.Parse(underLyingType, value.ToString());
                return value;
            }
            else if (memberType == typeof(double) || underLyingType == typeof(double))
            {
                value = GrapeCity.DataVisualization.TypeScript.ObjectUtil.ToDouble(value);
                return value;
            }
            else if (memberType == typeof(string))
            {
                // Only exact string and bool members are coerced. Other types, including bool?,
                // keep the value unchanged.
                value = GrapeCity.DataVisualization.TypeScript.ObjectUtil.ToString(value);
                return value;
            }
            else if (memberType == typeof(bool))
            {
                value = GrapeCity.DataVisualization.TypeScript.ObjectUtil.ToBoolean(value);
                return value;
            }

            return value;
        }
    }
}
