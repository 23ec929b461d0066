/*
 * Routes generic types matched against the IReadOnlyList<> definition, resolved through the
 * imported data-engine collections namespace, to an EnumerableConverter. Those types are then
 * written and read as plain JSON arrays.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using GrapeCity.Enterprise.Data.DataEngine.Collections;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class ReadOnlyListConverterFactory : JsonConverterFactory
    {
        public override bool CanConvert(Type type)
        {
            if (!type.IsGenericType)
                return false;
            return typeof(IReadOnlyList<>).IsAssignableFrom(type.GetGenericTypeDefinition());
        }

        public override JsonConverter CreateConverter(Type type, JsonSerializerOptions options)
        {
            var typeArguments = type.GetGenericArguments();
            // EnumerableConverter takes one type argument, so MakeGenericType needs the type to
            // have exactly one generic argument.
            return (JsonConverter)Activator.CreateInstance(typeof(EnumerableConverter<>).MakeGenericType(typeArguments));
        }
    }
}
