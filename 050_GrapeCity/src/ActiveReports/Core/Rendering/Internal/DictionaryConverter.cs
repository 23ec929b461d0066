/*
 * Lets System.Text.Json handle dictionaries whose keys are not strings by passing them through a
 * string-keyed dictionary. Write turns each key into text with ToString. Read deserializes into
 * Dictionary<string, TValue>, creates the requested type by reflection and restores each key with
 * the key type's public static Parse(string).
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Reflection;
	using System.Text.Json;
	using System.Text.Json.Serialization;
	sealed class DictionaryConverter<T0, T1> : JsonConverter<IDictionary<T0, T1>> {
		public override IDictionary<T0, T1> Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) {
			// Built from the value type argument of typeToConvert; the cast of each entry below
			// assumes that argument equals T1.
			var dictType = typeof(Dictionary<,>).MakeGenericType(typeof(string), typeToConvert.GenericTypeArguments[1]);
			var dictTemp = JsonSerializer.Deserialize(ref reader, dictType, options);
			// The target type must have a public parameterless constructor and be castable to
			// IDictionary<T0,T1>, or this throws.
			var objDict = (IDictionary<T0,T1>)Activator.CreateInstance(typeToConvert, BindingFlags.Instance | BindingFlags.Public, null, null, CultureInfo.CurrentCulture);
			var enumerator = (IEnumerator)dictType.GetMethod("GetEnumerator").Invoke(dictTemp, null);
			// A key type without a public static Parse(string) is rejected here, after the JSON
			// has already been consumed; for int, the key "42" becomes int.Parse("42") = 42.
			var m = typeof(T0).GetMethod("Parse", BindingFlags.Static | BindingFlags.Public, null, new[] {typeof(string)}, null);
			if (m == null) {
				throw new NotSupportedException($"{typeof(T0)} as TKey in IDictionary<TKey, TValue> is not supported.");
			}
			while (enumerator.MoveNext()) {
				var enumerated = (KeyValuePair<string, T1>)enumerator.Current;
				objDict.Add(
					(T0)m.Invoke(null, new[] { enumerated.Key }),
					enumerated.Value
				);
			}
			return objDict;
		}

		public override void Write(Utf8JsonWriter writer, IDictionary<T0, T1> value, JsonSerializerOptions options) {
			var dictTemp = new Dictionary<string, T1>(value.Count);
			foreach(KeyValuePair<T0,T1> t in value) {
				// Keys with the same string form collapse into one entry, and the indexer keeps
				// the value enumerated last.
				dictTemp[t.Key?.ToString()] = t.Value;
			}
			JsonSerializer.Serialize(writer, dictTemp, options);
			dictTemp.Clear();
		}
	}
}
