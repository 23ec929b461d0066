/*
 * Reads and writes BandLayoutOptions as XML, mapping the child elements ColumnCount, RowCount,
 * CoverFlow, PlayAxis and TabStrip onto its properties. Reading dispatches each child on its local
 * name, and writing emits both counts followed by each nested part that is set.
 */
using System;
using System.Globalization;
using GrapeCity.ActiveReports.PageReportModel;
using System.Xml;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
	sealed class BandLayoutOptionsSerializer : ElementReader<BandLayoutOptions>
	{
		public BandLayoutOptionsSerializer(ImportManager manager) : base(manager, "BandLayoutOptions")
		{
		}

		protected override void ReadElement(RdlXmlReader reader, BandLayoutOptions value)
		{
			// The lambda returns true after it consumes a known child and false for any other
			// local name.
			Deserialize(reader, value, (item, elementReader, deserializers) =>
			{
				switch (elementReader.LocalName)
				{
					case "ColumnCount":
						// Both counts are read as required integers with the range 0 to
						// Int32.MaxValue.
						item.ColumnCount = RequiredInt(elementReader, 0, Int32.MaxValue);
						break;
					case "RowCount":
						item.RowCount = RequiredInt(elementReader, 0, Int32.MaxValue);
						break;
					case "CoverFlow":
						item.CoverFlow = deserializers.Optional<CoverFlow>("CoverFlow", elementReader);
						break;
					case "PlayAxis":
						item.PlayAxis = deserializers.Optional<PlayAxis>("PlayAxis", elementReader);
						break;
					case "TabStrip":
						item.TabStrip = deserializers.Optional<TabStrip>("TabStrip", elementReader);
						break;
					default:
						return false;
				}

				return true;
			}, null);
		}

		protected override void WriteElement(XmlWriter writer, BandLayoutOptions value)
		{
			Serialize(writer, "BandLayoutOptions", value, (w, item, serializers) =>
			{
				// The counts are written on every call using the invariant culture, so a count of
				// 3 is written as "3" in any locale.
				w.WriteElementString("ColumnCount", item.ColumnCount.ToString(NumberFormatInfo.InvariantInfo));
				w.WriteElementString("RowCount", item.RowCount.ToString(NumberFormatInfo.InvariantInfo));
				// Nested parts that are null produce no element.
				if (item.CoverFlow != null)
				{
					serializers.Optional(item.CoverFlow, "CoverFlow", w);	
				}

				if (item.PlayAxis != null)
				{
					serializers.Optional(item.PlayAxis, "PlayAxis", w);
				}

				if (item.TabStrip != null)
				{
					serializers.Optional(item.TabStrip, "TabStrip", w);
				}
			});
		}
	}	
}
