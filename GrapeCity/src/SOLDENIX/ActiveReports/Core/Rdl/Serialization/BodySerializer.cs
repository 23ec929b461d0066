/*
 * Maps an RDL Body element to and from a Body object. Reading hands ReadBodyElement to
 * ReadItemProperties as the handler for each child element. Writing emits children in the order
 * Columns, ColumnSpacing, Height, ReportItems, Style, and leaves out some values when they equal
 * defaults.
 */
using System.Linq;
using System.Xml;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
	internal class BodySerializer : ReportElementSerializer<Body>
	{
		protected override void ReadProperties2(RdlXmlReader reader, Body body)
		{
			ReadItemProperties(reader, body, ReadBodyElement, null);
		}
		/// <summary>
		/// Returns true when it consumed the current child and false for any other name, such as
		/// "Width".
		/// </summary>
		private static bool ReadBodyElement(Body body, RdlXmlReader reader, ReportElementSerializer<Body> serializer)
		{
			string localName;
			switch (localName = reader.LocalName)
			{
			case "ReportItems":
				var items = serializer.ReadSurrogateNamed<ReportItemCollection>("ReportItems", reader);
				// A null collection from the surrogate adds nothing.
				body.ReportItems.AddRange(items ?? Enumerable.Empty<ReportItem>());
				break;
			default:
				switch (localName)
				{
				case "Columns":
					// The column count is read through ReadZIndex with bounds 1 and 1000.
					body.Columns = ReadZIndex(reader, 1, 1000);
					break;
				default:
					switch (localName)
					{
					case "ColumnSpacing":
						body.ColumnSpacing = ReadLength(reader, 0, 160);
						break;
					case "Style":
						body.Style = serializer.ReadSurrogate<Style>(reader);
						break;
					case "Height":
						body.Height = ReadLength(reader, 0, 340);
						break;
					default:
						return false;
					}
					break;
				}
				break;
			}
			return true;
		}

		public BodySerializer(RdlSerializationContext manager) : base(manager, "Body")
		{
		}

		protected override void WriteProperties2(XmlWriter writer, Body body)
		{
			WriteObjectElement(writer, ElementName, body, delegate (XmlWriter elementWriter, Body item, ReportElementSerializer<Body> serializer)
			{
				// Columns equal to the manager's default is not written.
				if (item.Columns != Manager2.Defaults.ColumnDefault)
				{
					writer.WriteElementString("Columns", XmlConvert.ToString(item.Columns));
				}

				// Spacing is written only when defined and different from COLUMN_SPACING_LENGTH.
				if (!item.ColumnSpacing.IsUndefined && item.ColumnSpacing != COLUMN_SPACING_LENGTH)
				{
					writer.WriteElementString("ColumnSpacing", (string)item.ColumnSpacing);
				}

				// Height is written unconditionally.
				writer.WriteElementString("Height", (string)item.Height);

				if (item.ReportItems.Count > 0)
				{
					serializer.WriteSurrogateNamed(item.ReportItems, "ReportItems", elementWriter);
				}

				serializer.WriteSurrogateNamed(item.Style, "Style", elementWriter);
			});
		}

		private static readonly Length COLUMN_SPACING_LENGTH = new Length("0.5in");
	}
}
