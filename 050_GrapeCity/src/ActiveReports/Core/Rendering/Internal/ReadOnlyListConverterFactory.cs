/*
 * Sends generic read-only list types to ReadOnlyListConverter, closed over the type's generic
 * arguments.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal {
	using System;
	using System.Collections.Generic;
	using System.Reflection;
	using System.Text.Json;
	using System.Text.Json.Serialization;
	class ReadOnlyListConverterFactory: JsonConverterFactory {
		public override bool CanConvert(Type typeToConvert) {
			if (!typeToConvert.IsGenericType) {
				return false;
			}

			// The test runs on the open definition: IReadOnlyList<int> is reduced to
			// IReadOnlyList<> before the comparison.
			return typeof(IReadOnlyList<>).IsAssignableFrom(typeToConvert.GetGenericTypeDefinition());
		}

		public override JsonConverter CreateConverter(
			Type typeToConvert, JsonSerializerOptions options) {
			var types = typeToConvert.GetGenericArguments();
			// Every generic argument is passed, so MakeGenericType throws for types with more than
			// one.
			return (JsonConverter)Activator.CreateInstance(typeof(ReadOnlyListConverter<>).MakeGenericType(types));
		}
	}
}
