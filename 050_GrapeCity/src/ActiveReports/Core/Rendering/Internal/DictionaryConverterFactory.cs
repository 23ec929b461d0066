/*
 * Chooses which types get a DictionaryConverter and builds one closed over the type's first two
 * generic arguments.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal {
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Reflection;
	using System.Text.Json;
	using System.Text.Json.Serialization;
	sealed class DictionaryConverterFactory : JsonConverterFactory {
		public override bool CanConvert(Type typeToConvert) {
			// Non-generic types and string-keyed dictionaries are left to other converters.
			if (!typeToConvert.IsGenericType || typeToConvert.GenericTypeArguments[0] == typeof(string)) {
				return false;
			}

			// The lookup uses the simple name IDictionary, which names the non-generic interface;
			// Dictionary<int, string>, for example, passes.
			return typeToConvert.GetInterface("IDictionary") != null;
		}

		public override JsonConverter CreateConverter(Type typeToConvert, JsonSerializerOptions options) => (JsonConverter)Activator.CreateInstance(typeof(DictionaryConverter<,>).MakeGenericType(typeToConvert.GenericTypeArguments[0], typeToConvert.GenericTypeArguments[1]), BindingFlags.Instance | BindingFlags.Public, null, null, CultureInfo.CurrentCulture);
	}
}
