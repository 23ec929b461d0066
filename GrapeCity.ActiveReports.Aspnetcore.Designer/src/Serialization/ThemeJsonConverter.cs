/*
 * Writes a report Theme as one JSON object holding four sections in a fixed order: Colors, Fonts,
 * an Images array and a Constants array. Each section has its own helper, and Write only opens and
 * closes the outer object around them.
 */
using GrapeCity.ActiveReports.Rdl.Themes;
using System;
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization
{
	internal class ThemeJsonConverter : JsonConverter<Theme>
	{
		public override Theme Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
		{
			throw new NotImplementedException();
		}

		public override void Write(Utf8JsonWriter writer, Theme value, JsonSerializerOptions options)
		{
			writer.WriteStartObject();

			WriteColors(writer, value.Colors);
			WriteFonts(writer, value.Fonts);
			WriteImages(writer, value.Images);
			WriteConstants(writer, value.ConstantsDictionary);

			writer.WriteEndObject();
		}

		private void WriteColors(Utf8JsonWriter writer, Colors colors)
		{
			// Writes the twelve palette entries under fixed names, whatever their values.
			writer.WriteStartObject("Colors");

			writer.WriteString("Accent1", colors.Accent1);
			writer.WriteString("Accent2", colors.Accent2);
			writer.WriteString("Accent3", colors.Accent3);
			writer.WriteString("Accent4", colors.Accent4);
			writer.WriteString("Accent5", colors.Accent5);
			writer.WriteString("Accent6", colors.Accent6);
			writer.WriteString("Dark1", colors.Dark1);
			writer.WriteString("Dark2", colors.Dark2);
			writer.WriteString("Hyperlink", colors.Hyperlink);
			writer.WriteString("HyperlinkFollowed", colors.HyperlinkFollowed);
			writer.WriteString("Light1", colors.Light1);
			writer.WriteString("Light2", colors.Light2);

			writer.WriteEndObject();
		}

		private void WriteFonts(Utf8JsonWriter writer, Fonts fonts)
		{
			writer.WriteStartObject("Fonts");

			// The major and minor fonts use the same four fields. Size is written as a string
			// through ToString, not as a JSON number.
			writer.WriteStartObject("MajorFont");
			writer.WriteString("Family", fonts.MajorFont.Family);
			writer.WriteString("Size", fonts.MajorFont.Size.ToString());
			writer.WriteString("Style", fonts.MajorFont.Style);
			writer.WriteString("Weight", fonts.MajorFont.Weight);
			writer.WriteEndObject();
			writer.WriteStartObject("MinorFont");
			writer.WriteString("Family", fonts.MinorFont.Family);
			writer.WriteString("Size", fonts.MinorFont.Size.ToString());
			writer.WriteString("Style", fonts.MinorFont.Style);
			writer.WriteString("Weight", fonts.MinorFont.Weight);
			writer.WriteEndObject();

			writer.WriteEndObject();
		}
		private void WriteImages(Utf8JsonWriter writer, Images images)
		{
			writer.WriteStartArray("Images");

			// Each image becomes an object with its name, MIME type and Base64-encoded bytes. An
			// empty collection gives an empty array.
			foreach (var image in images)
			{
				writer.WriteStartObject();
				writer.WriteString("Name", image.Name);
				writer.WriteString("MIMEType", image.MIMEType);
				writer.WriteString("ImageData", Convert.ToBase64String(image.ImageData));
				writer.WriteEndObject();
			}

			writer.WriteEndArray();
		}
		private void WriteConstants(Utf8JsonWriter writer, Dictionary<string, ThemeConstant> consts)
		{
			writer.WriteStartArray("Constants");

			// Dictionary entries become {Key, Value} objects in an array. Each value is written as
			// the string form of its inner Value.
			foreach (var cons in consts)
			{
				writer.WriteStartObject();
				writer.WriteString("Key", cons.Key);
				writer.WriteString("Value", cons.Value.Value.ToString());
				writer.WriteEndObject();
			}

			writer.WriteEndArray();
		}
	}
}
