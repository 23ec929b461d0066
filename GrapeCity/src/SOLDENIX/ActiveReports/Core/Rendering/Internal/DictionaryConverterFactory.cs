/*
 * Decides which dictionary types get the custom key handling, and builds a DictionaryConverter
 * closed over the type's key and value arguments.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class DictionaryConverterFactory : JsonConverterFactory
    {
        public override bool CanConvert(Type type)
        {
            if (!type.IsGenericType)
                return false;

            // Dictionaries whose first generic argument is string are declined here, so this
            // factory does not handle them.
            if (type.GenericTypeArguments[0] == typeof(string))
                return false;

            // GetInterface matches by simple name, so this finds the non-generic IDictionary that
            // Dictionary<,> implements. The generic interface is named IDictionary`2 and does not
            // match.
            return type.GetInterface("IDictionary") != null;
        }

        public override JsonConverter CreateConverter(Type type, JsonSerializerOptions options)
        {
            var converterType = typeof(DictionaryConverter<,>).MakeGenericType(
                type.GenericTypeArguments[0],
                type.GenericTypeArguments[1]
            );

            return (JsonConverter)Activator.CreateInstance(
                converterType,
                BindingFlags.Instance | BindingFlags.Public,
                binder: null,
                args: null,
                culture: CultureInfo.CurrentCulture
            );
        }
    }
}
