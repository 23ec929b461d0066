/*
 * Fills an existing object's writable public properties from a JSON object using reflection.
 * deserialize walks each JSON member and looks up a property of the same name. If that property
 * carries a JsonConverterAttribute, getConverter builds the converter, and the converter's
 * fromJson result is coerced to the property type. Otherwise _JsonConvert maps primitive, enum and
 * null values. Exceptions from the reflective calls are unwrapped before they are rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace GrapeCity.DataVisualization.Chart
{
    public class JsonSerializer
    {
        public static T deserialize<T>(T obj, JsonElement? json, JsonSerializerSettings settings = null)
        {
            // A missing element, a null target or non-object JSON (such as an array or a number)
            // leaves obj unchanged and returns it as is.
            if (json.HasValue == false || obj == null)
                return obj;
            var value = json.Value;
            if (value.ValueKind != JsonValueKind.Object)
                return obj;
            if (settings == null)
                settings = new JsonSerializerSettings();
            var iter = value.EnumerateObject();
            foreach (var item in iter)
            {
                try
                {
                    PropertyInfo propInfo = null;
                    // The lookup uses the exact, case-sensitive name on the runtime type, so JSON
                    // keys with no matching public property are skipped without error.
                    propInfo = obj.GetType().GetProperty(item.Name);

                    if (propInfo == null)
                        continue;
                    if (propInfo.CanWrite == false)
                        continue;

                    var converter = getConverter<object>(propInfo);

                    if (converter != null)
                    {
                        // fromJson is found by name on the converter's runtime type and receives
                        // the raw element plus the settings, so the converter decides how to read
                        // the JSON.
                        var theValue = converter.GetType()
                            .GetMethod("fromJson")
                            .Invoke(converter, new object[] { item.Value, settings });

                        theValue = ValidationRunner.ConvertValue(theValue, propInfo.PropertyType);

                        propInfo.SetValue(obj, theValue);
                    }
                    else
                    {
                        propInfo.SetValue(obj, _JsonConvert(item.Value, propInfo.PropertyType));
                    }

                }
                catch (Exception ex)
                {
                    // Reflective Invoke and SetValue wrap errors in TargetInvocationException, so
                    // the underlying exception is pulled out and thrown in its place.
                    if (ex is TargetInvocationException tie)
                    {
                        ex = gureGetError(tie);
                    }
                    throw ex;
                }
            }
            return obj;
        }

        /// <summary>
        /// Recurses through nested TargetInvocationException layers and returns the first inner
        /// exception that is not itself one, such as an error from a converter that invokes by
        /// reflection.
        /// </summary>
        static Exception gureGetError(TargetInvocationException error)
        {
            if (error.InnerException is TargetInvocationException tie == false)
                return error.InnerException;

            return gureGetError(tie);
        }

        /// <summary>
        /// Returns default(T) when the member has no JsonConverterAttribute. Otherwise it
        /// instantiates the attribute's converter type with the constructor ValidationRunner picks
        /// for the attribute arguments.
        /// </summary>
        public static T getConverter<T>(MemberInfo propSetAccess)
        {
            var customAttrib = propSetAccess.GetCustomAttribute(typeof(JsonConverterAttribute));
            if (customAttrib == null)
                return default(T);
            var jsonConverter = ((JsonConverterAttribute)customAttrib);

            var constructorInfo = ValidationRunner.FindMatchingConstructor(jsonConverter.ConverterType, jsonConverter.ConverterArguments);
            var constructorParams = constructorInfo.GetParameters();

            var argsList = new List<object>(jsonConverter.ConverterArguments);
            int index;
            // Each supplied argument is converted positionally to its parameter's type, and
            // trailing parameters take their declared defaults. For a constructor (int a, bool b =
            // true) with arguments {x}, it is invoked as (converted x, true).
            for (index = 0; index < argsList.Count; index++)
            {
                argsList[index] = ValidationRunner.ConvertValue(argsList[index], constructorParams[index].ParameterType);
            }
            for (index = argsList.Count; index < constructorParams.Length; index++)
            {
                argsList.Add(constructorParams[index].DefaultValue);
            }
            return (T)constructorInfo.Invoke(argsList.ToArray());
        }

        /// <summary>
        /// Maps one JSON element to a value for a property with no converter. Object-typed targets
        /// receive doubles, strings or booleans, and arrays and objects come back as the raw
        /// JsonElement.
        /// </summary>
        static object _JsonConvert(JsonElement element, Type t)
        {
            // JSON numbers cannot express NaN or infinities, so double targets accept these three
            // strings. Any other string for a double falls through to the switch below.
            if (element.ValueKind == JsonValueKind.String && t == typeof(double))
            {
                var str = element.GetString();
                if (str == "NaN")
                {
                    return double.NaN;
                }
                else if (str == "Infinity")
                {
                    return double.PositiveInfinity;
                }
                else if (str == "-Infinity")
                {
                    return double.NegativeInfinity;
                }
            }

            switch (element.ValueKind)
            {
                case JsonValueKind.Number:
                    {
                        // A number for an object target always becomes a double, so 3 arrives as
                        // 3.0.
                        if (t == typeof(double) || t == typeof(double?) || t == typeof(object))
                        {
                            return element.GetDouble();
                        }
                        else if (t == typeof(int) || t == typeof(int?) || ValidationRunner.HasUnderlyingType(t))
                        {
                            return element.GetInt32();
                        }
                        else if (t == typeof(long) || t == typeof(long?))
                        {
                            return element.GetInt64();
                        }
                        else if (t == typeof(float) || t == typeof(float?))
                        {
                            return element.GetSingle();
                        }
                        else if (t == typeof(decimal) || t == typeof(decimal?))
                        {
                            return element.GetDecimal();
                        }
                        break;
                    }
                case JsonValueKind.String:
                    {
                        if (ValidationRunner.HasUnderlyingType(t))
                        {
                            return Enum.Parse(ValidationRunner.GetUnderlyingValueType(t), element.GetString());
                        }
                        else if (t == typeof(string) || t == typeof(object))
                        {
                            return element.GetString();
                        }
                        break;
                    }
                case JsonValueKind.True:
                case JsonValueKind.False:
                    {
                        if (t == typeof(bool) || t == typeof(bool?) || t == typeof(object))
                        {
                            return element.GetBoolean();
                        }
                        break;
                    }
                // A JSON null yields null for every target type, without checking t.
                case JsonValueKind.Null:
                    {
                        return default(object);
                    }
            }

            if (t == typeof(object))
            {
                return element;
            }
            // Any other combination, such as an array for a string property, throws AssertError
            // with InvalidArgument, and deserialize then rethrows it.
            throw new AssertError(ErrorCode.InvalidArgument);
        }
    }
}
