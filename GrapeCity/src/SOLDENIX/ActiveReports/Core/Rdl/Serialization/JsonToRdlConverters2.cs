/*
 * Converts model types to and from design-time JSON shapes. A DataSet is passed through
 * DataSetConverter.ConvertDataSet in both directions, and a Page through FixedPageItem, whose
 * nullable members are mapped to and from model defaults. An ExpressionInfo is read either from a
 * plain string or from an object holding a length value and unit, and is always written as a
 * string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
	class DataSetConverter2 : JsonConverter<DataSet>
	{
		public override DataSet Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
		{
			var input = JsonSerializer.Deserialize<GrapeCity.ActiveReports.Rdl.Json.Design.DataSet>(ref reader, options);
			return DataSetConverter.ConvertDataSet(input);
		}

		public override void Write(Utf8JsonWriter writer, DataSet value, JsonSerializerOptions options)
		{
			var input = DataSetConverter.ConvertDataSet(value);
			JsonSerializer.Serialize(writer, input, input.GetType(), options);
		}
	}


	class ExpressionInfoConverter : JsonConverter<ExpressionInfo>
	{
		public override bool CanConvert(Type typeToConvert)
		{
			return typeof(ExpressionInfo).IsAssignableFrom(typeToConvert);
		}
		public override ExpressionInfo Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
		{
			// Used only by the object form; when an object has no "_value" member, the length
			// stays 0.
			double length = 0;
			var unit = string.Empty;
			//length given as value and unit
			if (reader.TokenType == JsonTokenType.StartObject)
			{
				while (reader.Read())
				{
					if (reader.TokenType == JsonTokenType.EndObject)
						break;
					if (reader.TokenType == JsonTokenType.PropertyName)
					{
						var memberName = reader.GetString();
						// Advances to the member's value, so the switch reads the value and not
						// the name.
						reader.Read();
						switch (memberName)
						{
							case "_value":
								length = reader.GetDouble();
								break;
							case "_unit":
								unit = reader.GetString();
								break;
						}
					}
				}
				// Without a unit listed in ColorJsonConverter.Units, including a missing one, the
				// result is null.
				if (!ColorJsonConverter.Units.TryGetValue(unit, out var enumUnit))
					return null;

				var len = new Length(length, enumUnit);
				return (ExpressionInfo)len.ToString();
			}
			else
			{
				// GetString returns null for a JSON null token and throws for numbers or booleans.
				return ExpressionInfo.FromString(reader.GetString());
			}
		}
		public override void Write(Utf8JsonWriter writer, ExpressionInfo value, JsonSerializerOptions options)
		{
			if (value == null)
			{
				writer.WriteNullValue();
				return;
			}

			// The explicit string conversion gives the expression text, which Read accepts back
			// through FromString.
			writer.WriteStringValue((string)value);
		}
	}

	class PageConverter : JsonConverter<Page>
	{
		public override Page Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
		{
			var target = JsonSerializer.Deserialize<GrapeCity.ActiveReports.Rdl.Json.Design.FixedPageItem>(ref reader, options);
			// Members missing from the JSON fall back to new objects, false or Length.Empty.
			var page = new Page
			{
				Style = target.Style ?? new Style(),
				ThrowIfPlaceHoldersEmpty = target.ThrowIfPlaceHoldersEmpty ?? false,
				Visibility = target.Visibility ?? new Visibility(),
				Width = target.Width ?? Length.Empty,
				Height = target.Height ?? Length.Empty,
				LeftMargin = target.LeftMargin ?? Length.Empty,
				RightMargin = target.RightMargin ?? Length.Empty,
				TopMargin = target.TopMargin ?? Length.Empty,
				BottomMargin = target.BottomMargin ?? Length.Empty,

			};
			if (target.PaperOrientation.HasValue)
			{
				page.PaperOrientation = target.PaperOrientation.Value;
			}
			else
			{
				// Without an explicit orientation, a page wider than it is tall is Landscape; for
				// example 11in by 8.5in gives Landscape, and equal sides give Portrait.
				page.PaperOrientation = page.Width > page.Height ? PaperOrientation.Landscape : PaperOrientation.Portrait;
			}
			// A missing item list leaves the page's items empty.
			page.ReportItems.AddRange(target.ReportItems ?? Enumerable.Empty<ReportItem>());
			return page;
		}

		public override void Write(Utf8JsonWriter writer, Page value, JsonSerializerOptions options)
		{
			var target = new GrapeCity.ActiveReports.Rdl.Json.Design.FixedPageItem() {
				Style = value.Style,
				ReportItems = value.ReportItems.ToArray(),
				ThrowIfPlaceHoldersEmpty = value.ThrowIfPlaceHoldersEmpty,
				Visibility = value.Visibility,
				PaperOrientation = value.PaperOrientation,
			};

			// Invalid lengths are written as null, which Read maps back to Length.Empty.
			target.Width = value.Width.IsValid ? value.Width : null;
			target.Height = value.Height.IsValid ? value.Height : null;
			target.LeftMargin = value.LeftMargin.IsValid ? value.LeftMargin : null;
			target.TopMargin = value.TopMargin.IsValid ? value.TopMargin : null;
			target.RightMargin = value.RightMargin.IsValid ? value.RightMargin : null;
			target.BottomMargin = value.BottomMargin.IsValid ? value.BottomMargin : null;

			JsonSerializer.Serialize(writer, target, target.GetType(), options);
		}
	}
}
