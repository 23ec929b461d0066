/*
 * Lets System.Text.Json read and write the expression engine's Variant by handing both directions
 * to VariantJsonCodec. The JSON shape of a Variant is therefore defined in that codec, and this
 * converter plugs it into the registered options.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class VariantConverter : JsonConverter<GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant>
	{
		public override bool CanConvert(Type objectType)
		{
			return objectType == typeof(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant);
		}

		public override GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
		{
			return VariantJsonCodec.ReadVariant(ref reader, options);
		}

		public override void Write(Utf8JsonWriter writer, GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant value, JsonSerializerOptions options)
		{
			VariantJsonCodec.WriteVariant(writer, value, options);
		}
	}
}
