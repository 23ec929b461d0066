/*
 * Reads and writes the report Body as XML: its items, column count and spacing, height and style.
 * Reading checks each child against a fixed range, and writing omits values that equal their
 * defaults.
 */
using GrapeCity.Data.Core;
using System.Linq;
using GrapeCity.ActiveReports.Core.Expressions;
using GrapeCity.ActiveReports.Core.Rdl.R;
using GrapeCity.ActiveReports.PageReportModel;
using System.Xml;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
	class BodySerializer : ElementReader<Body>
	{
		/// <summary>
		/// A ColumnSpacing equal to this 0.5in value is treated as the default and is not written.
		/// </summary>
		private static readonly Length COLUMN_SPACING_LENGTH = new Length("0.5in");

		public BodySerializer(ImportManager manager) : base(manager, "Body")
		{
		}

		protected override void ReadElement(RdlXmlReader reader, Body value)
		{
			Deserialize(reader, value, (item, elementReader, deserializers) =>
			{
				switch (elementReader.LocalName)
				{
					case "ReportItems":
						// A null result from Optional is replaced with an empty sequence, so
						// AddRange always gets a sequence and an absent element adds nothing.
						item.ReportItems.AddRange(deserializers.Optional<ReportItemCollection>("ReportItems", elementReader) ?? Enumerable.Empty<ReportItem>());
						break;
					case "Columns":
						// Columns accepts 1 to 1000, while ColumnSpacing and Height below are
						// sizes limited to 0–160 and 0–340.
						item.Columns = RequiredInt(elementReader, 1, 1000);
						break;
					case "ColumnSpacing":
						item.ColumnSpacing = RequiredSize(elementReader, 0, 160);
						break;
					case "Style":
						item.Style = deserializers.Optional<Style>(elementReader);
						break;
					case "Height":
						item.Height = RequiredSize(elementReader, 0, 340);
						break;
					default:
							return false;
				}
				return true;
			}, null);
		}

		protected override void WriteElement(XmlWriter writer, Body value)
		{
			Serialize(writer, ElementName, value, (w, item, serializers) =>
			{
				// Columns is written only when it differs from the manager's ColumnDefault,
				// whereas Height is always written.
				if (item.Columns != Manager.Defaults.ColumnDefault)
				{
					writer.WriteElementString("Columns", XmlConvert.ToString(item.Columns));
				}

				if (!item.ColumnSpacing.IsUndefined && item.ColumnSpacing != COLUMN_SPACING_LENGTH)
				{
					writer.WriteElementString("ColumnSpacing", (string)item.ColumnSpacing);
				}

				writer.WriteElementString("Height", (string)item.Height);

				// An empty collection writes no ReportItems element.
				if (item.ReportItems.Count > 0)
				{
					serializers.Optional(item.ReportItems, "ReportItems", w);
				}

				serializers.Optional(item.Style, "Style", w);
			});
		}
	}
}
