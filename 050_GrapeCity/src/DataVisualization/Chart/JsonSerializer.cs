/*
 * Fills the writable public properties of an existing object from a JSON object element, matching
 * each JSON member name exactly to a property name by reflection. For each member, deserialize
 * either builds the converter named by a JsonConverterAttribute on the property (through
 * getConverter) and calls its fromJson method, or falls back to convert, which maps primitive JSON
 * values to the property's type. Members without a matching writable property are skipped.
 * Exceptions raised through reflection calls are unwrapped to their innermost cause before they
 * are rethrown.
 */
using System;
using System.Text.Json;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using System.ComponentModel;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    ///自定义序列化类，source为Json，需要反射为目标Js。
    /// </summary>
    public class JsonSerializer
    {
        /// <summary>
        /// obj属性赋值
        /// </summary>
        /// <param name="obj">what</param>
        /// <param name="json">where</param>
        /// <param name="settings">设置</param>
        /// <returns>obj</returns>
        public static T deserialize<T>(T obj, JsonElement? json, JsonSerializerSettings settings = null)
        {
            // A null element or a null target gives obj back unchanged, so optional sub-objects
            // can be passed straight through.
            if (json == null || obj == null)
            {
                return obj;
            }

            var jsonElement = json.Value;
            // Arrays, strings, numbers and other non-object elements also leave obj untouched.
            if (jsonElement.ValueKind != System.Text.Json.JsonValueKind.Object)
            {
                return obj;
            }

            var jsonProperties = jsonElement.EnumerateObject();

            // A default settings object is created so that every converter's fromJson receives
            // non-null settings.
            if (settings == null)
            {
                settings = new JsonSerializerSettings();
            }

            foreach (var jsonProp in jsonProperties)
            {
                PropertyInfo property;
                try
                {
                    // The lookup uses the runtime type, so properties declared on a derived class
                    // are found even when T is a base type.
                    property = obj.GetType().GetProperty(jsonProp.Name);

                    if (property == null)
                    {
                        continue;
                    }

                    if (!property.CanWrite)
                    {
                        continue;
                    }

                    // getConverter returns null when the property has no JsonConverterAttribute,
                    // which selects the plain convert path below.
                    object propertyConverter = getConverter<object>(property);

                    if (propertyConverter != null)
                    {   //执行自定义序列化方法
                        // fromJson is found by name on the converter's runtime type and is called
                        // with the element and the settings, in that order.
                        object propertyValue = propertyConverter.GetType().GetMethod("fromJson").

                            Invoke(propertyConverter, new object[] {
                                jsonProp.Value,
                                settings
                            });
                        //int->double
                        propertyValue = TypeHelper.ChangeType(propertyValue, property.PropertyType);

                        property.SetValue(obj, propertyValue);
                        continue;
                    }
                    //执行反射
                    property.SetValue(obj, convert(jsonProp.Value, property.PropertyType));
                }
                catch (Exception e)
                {
                    // Exceptions thrown inside fromJson or inside a property setter arrive wrapped
                    // by reflection, so they are unwrapped so that callers see the original
                    // exception type.
                    if (e is TargetInvocationException t)
                    {
                        e = unpackInvocationException(t);
                    }
                    throw e;
                }
            }

            return obj;
        }

        /// <summary>
        /// 取真实异常
        /// </summary>
        /// <param name="tie"></param>
        /// <returns>真实异常</returns>
        private static Exception unpackInvocationException(System.Reflection.TargetInvocationException tie)
        {
            // Recurses through nested wrappers and returns the first inner exception that is not
            // itself a TargetInvocationException.
            if (tie.InnerException is TargetInvocationException t)
            {
                return unpackInvocationException(t);
            }
            return tie.InnerException;
        }

        /// <summary>
        /// Builds the converter from the attribute's ConverterType and ConverterArguments. Each
        /// supplied argument is coerced to the type of the matching constructor parameter, and any
        /// remaining parameters are filled with their declared defaults. For example, a constructor
        /// (string, int = 0) given one argument is invoked with that argument and 0.
        /// </summary>
        public static T getConverter<T>(MemberInfo propSetAccess)
        {
            var jsonConverterAttribute = propSetAccess.GetCustomAttribute(typeof(JsonConverterAttribute));

            if (jsonConverterAttribute != null)
            {
                var converter = (JsonConverterAttribute)jsonConverterAttribute;
                var constructor = TypeHelper.GetConstructor(converter.ConverterType, converter.ConverterArguments);
                var constructorParameters = constructor.GetParameters();
                var parameterValues = new List<object>(converter.ConverterArguments);
                for (var index = 0; index < parameterValues.Count; ++index)
                {
                    parameterValues[index] = TypeHelper.ChangeType(parameterValues[index], constructorParameters[index].ParameterType);
                }
                for (var index = parameterValues.Count; index < constructorParameters.Length; ++index)
                {
                    parameterValues.Add(constructorParameters[index].DefaultValue);
                }
                return (T)constructor.Invoke(parameterValues.ToArray());
            }

            return default;
        }

        /// <summary>
        /// Chooses a branch by the element's ValueKind and then by the target type, and the first
        /// match wins.
        /// </summary>
        private static object convert(JsonElement jsonElement, Type targetType)
        {
            // JSON numbers cannot express infinity or NaN, so these three exact strings are
            // accepted for a non-nullable double target. Any other string falls through to the
            // checks below.
            if (jsonElement.ValueKind == System.Text.Json.JsonValueKind.String && targetType == typeof(double))
            {
                var strValue = jsonElement.GetString();
                if (strValue == "-Infinity")
                {
                    return double.NegativeInfinity;
                }
                if (strValue == "Infinity")
                {
                    return double.PositiveInfinity;
                }
                if (strValue == "NaN")
                {
                    return double.NaN;
                }
            }

            if (jsonElement.ValueKind == System.Text.Json.JsonValueKind.Number)
            {
                // An object target receives a double for any number, so 3 becomes 3.0.
                if (targetType == typeof(double) || targetType == typeof(double?) || targetType == typeof(object))
                {
                    return jsonElement.GetDouble();
                }

                // GetInt32 throws FormatException for a fractional or out-of-range number, for
                // example 2.5 or 3000000000.
                if (targetType == typeof(int) || targetType == typeof(int?) || TypeHelper.IsEnumType(targetType))
                {
                    return jsonElement.GetInt32();
                }

                if (targetType == typeof(long) || targetType == typeof(long?))
                {
                    return jsonElement.GetInt64();
                }

                if (targetType == typeof(float) || targetType == typeof(float?))
                {
                    return jsonElement.GetSingle();
                }

                if (targetType == typeof(decimal) || targetType == typeof(decimal?))
                {
                    return jsonElement.GetDecimal();
                }
            }

            if (jsonElement.ValueKind == System.Text.Json.JsonValueKind.String)
            {
                if (TypeHelper.IsEnumType(targetType))
                {
                    // The string is parsed as an enum member name, and an unknown name throws.
                    return Enum.Parse(TypeHelper.GetEnumType(targetType), jsonElement.GetString());
                }

                if (targetType == typeof(string) || targetType == typeof(object))
                {
                    return jsonElement.GetString();
                }
            }

            if (jsonElement.ValueKind == System.Text.Json.JsonValueKind.True ||
                jsonElement.ValueKind == System.Text.Json.JsonValueKind.False)
            {
                if (targetType == typeof(bool) || targetType == typeof(bool?) || targetType == typeof(object))
                {
                    return jsonElement.GetBoolean();
                }
            }

            // A JSON null yields null for any target type.
            if (jsonElement.ValueKind == System.Text.Json.JsonValueKind.Null)
            {
                return null;
            }

            // Arrays and objects reach this point only for object targets, which receive the raw
            // JsonElement.
            if (targetType == typeof(object))
            {
                return jsonElement;
            }

            // Any other pairing, such as an array for a string property or a number for a bool
            // property, is rejected.
            throw new AssertError(ErrorCode.InvalidArgument);
        }
    }
}
