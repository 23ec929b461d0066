/*
 * Reads and writes a page header or footer band: its height, whether it prints on the first and
 * last page, its style and the report items it contains. On writing, a caller can choose the
 * element name by pushing a string onto the serialization context's shared stack; otherwise the
 * serializer's own element name is used.
 */
using System.Xml;
using GrapeCity.ActiveReports.PageReportModel;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
	internal sealed class PageHeaderFooterSerializer :
		ReportElementSerializer<PageHeaderFooter>
	{
		public PageHeaderFooterSerializer(RdlSerializationContext manager)
			: base(manager, "PageHeaderFooter")
		{
		}

		protected override void ReadProperties2(RdlXmlReader reader, PageHeaderFooter element)
		{
			ReadItemProperties(reader, element, (input, read, serializer) =>
			{
				switch (read.LocalName)
				{
					case "PrintOnFirstPage":
						// The property's current value is passed as the second argument of
						// ReaderExtensions.Read.
						input.PrintOnFirstPage = ReaderExtensions.Read(read, input.PrintOnFirstPage);
						break;

					case "PrintOnLastPage":
						input.PrintOnLastPage = ReaderExtensions.Read(read, input.PrintOnLastPage);
						break;

					case "Style":
						input.Style = serializer.ReadSurrogate<Style>(read);
						break;

					case "ReportItems":
						// Read items are appended to the existing collection instead of replacing
						// it.
						input.ReportItems.AddRange(
							serializer.ReadSurrogateNamed<ICollection<ReportItem>>(read.LocalName, read));
						break;

					case "Height":
						input.Height = ReadLength(read, 0, 160);
						break;

					default:
						return false;
				}
				return true;
			}, null);
		}

		protected override void WriteProperties2(XmlWriter writer, PageHeaderFooter element)
		{
			string elementName = string.Empty;
			// Only a string on top of the shared context stack is taken as the element name.
			// Popping it means it applies to this one write only. Any other value, or an empty
			// stack, is left untouched.
			if (Manager2.Context.Count != 0 && Manager2.Context.Peek() is string)
			{
				elementName = Manager2.Context.Pop().ToString();
			}
			else
			{
				elementName = ElementName;
			}
			writer.WriteStartElement(elementName);
			writer.WriteElementString("Height", (string)element.Height);
			// Each print flag is passed with a condition built from the context's configured
			// default for that flag.
			WriteValue(writer, "PrintOnFirstPage",
				element.PrintOnFirstPage,
				NotDefault(Manager2.Defaults.PrintOnFirstPageDefault));
			WriteValue(writer, "PrintOnLastPage",
				element.PrintOnLastPage,
				NotDefault(Manager2.Defaults.PrintOnLastPageDefault));
			WriteSurrogateNamed(element.ReportItems, "ReportItems", writer);
			WriteSurrogateNamed(element.Style, "Style", writer);
			writer.WriteEndElement();
		}
	}
}
