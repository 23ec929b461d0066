/*
 * Deserializes JSON into a reference type with lenient options: property names match regardless of
 * case, enums are read from their string names, and trailing commas are accepted.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace GrapeCity.ActiveReports.Design.AI.Core.Helpers
{
	internal static class JsonUtilities
	{
		public static T Deserialize<T>(string json) where T : class
		{
			var options = new JsonSerializerOptions
			{
				PropertyNameCaseInsensitive = true,
				Converters = {
					(JsonConverter) new JsonStringEnumConverter()
				},
				AllowTrailingCommas = true
			};
			return JsonSerializer.Deserialize<T>(json, options) ?? default(T);
		}
	} 
} 
