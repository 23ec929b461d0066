/*
 * Converts an overflow placeholder to and from XML: a named rectangle with a position, a size, an
 * optional overflow name, a layer and custom properties. The Name travels as an attribute, which
 * the attribute callback reads and the writer emits first; every other property is a child
 * element. On writing, empty strings, the default layer and an empty property collection are left
 * out, and Left and Top may be dropped when they hold their default.
 */
using System;
using System.Xml;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
	internal sealed class OverflowPlaceHolderSerializer :
		ReportElementSerializer<OverflowPlaceHolder>
	{
		public OverflowPlaceHolderSerializer(RdlSerializationContext manager)
			: base(manager, "OverflowPlaceHolder")
		{
		}

		protected override void ReadProperties2(RdlXmlReader reader, OverflowPlaceHolder element)
		{
			ReadItemProperties(reader, element,
				(place, r, serializer) =>
				{
					switch (r.LocalName)
					{
						case "LayerName":
							place.LayerName = r.ReadString();
							break;

						case "Height":
							// All four lengths share the same ReadLength bounds, so a change to
							// the accepted range has to be made in each case.
							place.Height = ReadLength(r, 0, 160);
							break;

						case "Left":
							place.Left = ReadLength(r, 0, 160);
							break;

						case "Top":
							place.Top = ReadLength(r, 0, 160);
							break;

						case "Width":
							place.Width = ReadLength(r, 0, 160);
							break;

						case "OverflowName":
							place.OverflowName = r.ReadString();
							break;

						case "CustomProperties":
							// Read properties are appended, so entries already in the collection
							// are kept alongside them.
							place.CustomProperties.AddRange(
								serializer.ReadSurrogateNamed<CustomPropertyDefinitionCollection>(
									"CustomProperties", r));
							break;

						default:
							return false;
					}
					return true;
				},
				(place, input) => place.Name = input.GetAttribute("Name"));
		}

		protected override void WriteProperties2(XmlWriter writer, OverflowPlaceHolder element)
		{
			writer.WriteStartElement(ElementName);
			writer.WriteAttributeString("Name", element.Name);
			// Height and Width are passed without a condition, while Left and Top pass SkipDefault
			// and may be dropped when they hold the default length.
			WriteLengthAttribute(writer, element.Height, "Height");
			WriteLengthAttribute(writer, element.Left, "Left",
				Condition.SkipDefault);
			WriteLengthAttribute(writer, element.Top, "Top",
				Condition.SkipDefault);
			WriteLengthAttribute(writer, element.Width, "Width");
			// Serialize string properties if they are not null or empty string
			if (!string.IsNullOrEmpty(element.OverflowName))
				writer.WriteElementString("OverflowName", element.OverflowName);
			// A layer named "default", in any letter case, is not written, and neither is an empty
			// one, so placeholders on the default layer carry no LayerName element.
			if (!string.IsNullOrEmpty(element.LayerName) &&
				!string.Equals(element.LayerName, "default", StringComparison.InvariantCultureIgnoreCase))
				WriterExtensions.WriteDDElementString(writer, "LayerName", element.LayerName, Manager2);
			if (element.CustomProperties.Count > 0)
				WriteSurrogateNamed(element.CustomProperties, "CustomProperties", writer);
			writer.WriteEndElement();
		}
	}
}
