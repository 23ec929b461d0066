/*
 * Converts Image report items between RDL XML and Image objects. On read, each child element is
 * first offered to the shared report-item attribute reader and only then matched against the
 * image-specific names. On write, Sizing, Source and Value are always emitted, while other
 * properties are written only when they are set or differ from their defaults.
 */
using System.Xml;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
	internal sealed class ImageSerializer
		: ReportItemSerializerBase<Image>
	{
		public ImageSerializer(RdlSerializationContext manager)
			: base(manager, nameof(Image))
		{
		}

		protected override void ReadProperties2(RdlXmlReader reader, Image obj)
		{
			this.ReadItemProperties<Image>(reader, obj, ReadElement, (c, r) => c.Name = r.GetAttribute(nameof(Image.Name)));
		}

		private static bool ReadElement(Image obj, RdlXmlReader reader, ReportElementSerializer<Image> rootReader)
		{
			// Common report-item elements are handled before the image-specific switch, so a name
			// that both could match is consumed by the shared reader.
			if (ReadReportItemAttribute(reader, obj, rootReader))
			{
				return true;
			}

			switch (reader.LocalName)
			{
				case "Action":
					obj.Action = rootReader.ReadSurrogate<Action>(reader);
					return true;
				case "Source":
					obj.Source = ReaderExtensions.ReadEnum(reader, obj.Source, false);
					return true;
				case "Sizing":
					obj.Sizing = ReaderExtensions.ReadEnum(reader, obj.Sizing, false);
					return true;
				case "VerticalAlignment":
					obj.VerticalAlignment = ExpressionInfo.Parse(reader.ReadString());
					return true;
				case "HorizontalAlignment":
					obj.HorizontalAlignment = ExpressionInfo.Parse(reader.ReadString());
					return true;
				case "LayerName":
					obj.LayerName = reader.ReadString();
					return true;
				case "LinkToChild":
					obj.LinkToChild = reader.ReadString();
					return true;
				case "MIMEType":
					obj.MIMEType = ExpressionInfo.Parse(reader.ReadString());
					return true;
				case "Value":
					obj.Value = ExpressionInfo.Parse(reader.ReadString());
					return true;
				case "AccessibleDescription":
					obj.AccessibleDescription = ReadExpression(reader);
					return true;
				default:
					return false;
			}
		}

		protected override void WriteProperties2(XmlWriter writer, Image obj)
		{
			writer.WriteStartElement("Image");
			writer.WriteAttributeString(nameof(Image.Name), obj.Name);

			WriteSurrogateNamed(obj.Action, nameof(Image.Action), writer);

			// Custom is written only when its inner XML is non-empty.
			if (obj.Custom.InnerXML.Length > 0)
			{
				WriteSurrogateNamed(obj.Custom, nameof(Image.Custom), writer);
			}

			WriteValue<string>(writer, nameof(Image.DataElementName), obj.DataElementName, new System.Predicate<string>[] { HasText });

			if (obj.DataElementOutput != Manager2.Defaults.DataElementOutputDefault)
				writer.WriteElementString(nameof(Image.DataElementOutput), obj.DataElementOutput.ToString());

			WriteReportItemAttributes(writer, obj);

			if (obj.Label != null && obj.Label != ExpressionInfo.EmptyString)
				writer.WriteElementString(nameof(Image.Label), (string)obj.Label);

			WriteValue<string>(writer, nameof(Image.LinkToChild), obj.LinkToChild, new System.Predicate<string>[] { HasText });
			WriteValue<ExpressionInfo>(writer, nameof(Image.MIMEType), obj.MIMEType, new System.Predicate<ExpressionInfo>[] { IsNotNullOrEmptyExpression });

			// Sizing and Source are written every time, even when they hold default values.
			writer.WriteElementString(nameof(Image.Sizing), obj.Sizing.ToString());
			writer.WriteElementString(nameof(Image.Source), obj.Source.ToString());

			WriteValue<ExpressionInfo>(writer, nameof(Image.ToolTip), obj.ToolTip, new System.Predicate<ExpressionInfo>[] { IsNotNullOrEmptyExpression });

			// Value is always emitted; an empty expression yields an empty Value element.
			if (obj.Value != ExpressionInfo.EmptyString)
				writer.WriteElementString(nameof(Image.Value), (string)obj.Value);
			else
				writer.WriteElementString(nameof(Image.Value), "");

			// The alignment defaults are checked by text, so "Top" and "Left" are omitted while
			// any other value or expression is written.
			if (obj.VerticalAlignment.ToString() != "Top")
				WriterExtensions.WriteDDElementString(writer, nameof(Image.VerticalAlignment), (string)obj.VerticalAlignment, Manager2);

			if (obj.HorizontalAlignment.ToString() != "Left")
				WriterExtensions.WriteDDElementString(writer, nameof(Image.HorizontalAlignment), (string)obj.HorizontalAlignment, Manager2);

			WriteValue<ExpressionInfo>(writer, "AccessibleDescription", obj.AccessibleDescription, new System.Predicate<ExpressionInfo>[] { IsNotNullOrEmptyExpression });

			writer.WriteEndElement();
		}
	}
}
