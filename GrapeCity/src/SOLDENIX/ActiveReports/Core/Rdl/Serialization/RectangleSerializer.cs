/*
 * Reads and writes the Rectangle report item, whose model type is Container, on top of the generic
 * report item serializer. ReadProperties2 first sets defaults that depend on the RDL version. It
 * then passes ReadRectangleElement and ReadReportItemName to ReadItemProperties. Finally, for the
 * namespace range it tests, it converts the CanGrow and Overflow values it read into newer
 * Overflow values. ReadRectangleElement hands shared report item elements to the base reader
 * before it matches Rectangle-specific names. WriteExtraElements runs inside the element the base
 * writer opened and emits the same elements, mostly behind a default or emptiness check, with
 * CanGrow and Overflow limited to the AR namespace as on reading.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
	internal class RectangleSerializer : ReportItemSerializer<Container>
	{
		public RectangleSerializer(RdlSerializationContext manager)
			: base(manager, "Rectangle")
		{
		}

		protected override void ReadProperties2(RdlXmlReader reader, Container container)
		{
			// For files newer than 2005 both flags start false before reading. KeepTogether then
			// stays false unless an element sets it, and KeepTogetherDefault, which
			// WriteExtraElements compares against, stays false.
			if (RdlVersionExtensions.RdlVersion(reader) > 2005)
			{
				container.KeepTogether = false;
				container.KeepTogetherDefault = false;
			}

			ReadItemProperties<Container>(reader, container, ReadRectangleElement, ReportElementSerializer<Container>.ReadReportItemName);
			GrapeCity.ActiveReports.Rdl.NamespaceUriIdentifier namespaceId = reader.Manager.NamespaceId;
			// This runs after all elements are read, so it sees the final CanGrow and Overflow.
			// The CanGrow conversion comes first: CanGrow true with Overflow Visible ends as Grow
			// and is not remapped to Auto. CanGrow false with Visible becomes Auto, and Hidden
			// becomes Clip.
			if (namespaceId - 11 >= 0 && namespaceId - 11 <= GrapeCity.ActiveReports.Rdl.NamespaceUriIdentifier.Rdl2006)
			{
				if (container.CanGrow)
				{
					container.Overflow = Overflow.Grow;
					container.CanGrow = false;
				}

				switch (container.Overflow)
				{
					case Overflow.Visible:
						container.Overflow = Overflow.Auto;
						break;
					case Overflow.Hidden:
						container.Overflow = Overflow.Clip;
						break;
				}
			}
		}

		private static bool ReadRectangleElement(Container container, RdlXmlReader reader, ReportElementSerializer<Container> serializer)
		{
			// Shared report item elements are tried first, and only names that don't match reach
			// the checks below.
			if (ReportItemSerializer<Container>.ReadReportItemElement(container, reader, serializer))
			{
				return true;
			}

			ReportSchemas.GetNamespaceUriIdentifier(reader.NamespaceURI);
			string localName = reader.LocalName;
			string text = localName;
			if (text != null)
			{
				if (text == "CanGrow")
				{
					GrapeCity.ActiveReports.Rdl.NamespaceUriIdentifier namespaceId = reader.Manager.NamespaceId;
					// CanGrow is accepted only under the same namespace range as the conversion in
					// ReadProperties2; otherwise it falls through to the final return false.
					if (namespaceId - 11 >= 0 && namespaceId - 11 <= GrapeCity.ActiveReports.Rdl.NamespaceUriIdentifier.Rdl2006)
					{
						container.CanGrow = reader.ReadBool();
						return true;
					}
				}
				else
				{
					if (text == "Overflow")
					{
						// Overflow is read only under the AR namespace; anywhere else, returning
						// false reports it as unhandled.
						if (reader.Manager.IsArNamespace)
						{
							container.Overflow = ReaderExtensions.ReadEnum(reader, container.Overflow, false);
							return true;
						}

						return false;
					}

					if (text == "ConsumeWhiteSpace")
					{
						container.ConsumeWhiteSpace = reader.ReadBool();
						return true;
					}

					if (text == "NewPage")
					{
						container.NewPage = ReaderExtensions.ReadEnum(reader, container.NewPage, false);
						return true;
					}

					if (text == "KeepTogether")
					{
						container.KeepTogether = ReaderExtensions.Read(reader, container.KeepTogether);
						return true;
					}

					if (text == "PageBreakAtEnd")
					{
						container.PageBreakAtEnd = ReaderExtensions.Read(reader, container.PageBreakAtEnd);
						return true;
					}

					if (text == "PageBreakAtStart")
					{
						container.PageBreakAtStart = ReaderExtensions.Read(reader, container.PageBreakAtStart);
						return true;
					}

					if (text == "PageName")
					{
						container.PageName = ExpressionInfo.Parse(reader.ReadString());
						return true;
					}

					if (text == "ReportItems")
					{
						// Items read through the ReportItems surrogate are appended, so items
						// already in the container are kept.
						container.ReportItems.AddRange(serializer.ReadSurrogateNamed<ICollection<ReportItem>>("ReportItems", reader));
						return true;
					}
				}
			}

			// False tells the caller that the element matched none of these names.
			return false;
		}

		protected override void WriteExtraElements(XmlWriter writer, Container container)
		{
			// KeepTogether is compared against the container's own KeepTogetherDefault, while the
			// two page-break flags use Manager2.Defaults.
			ReportElementSerializer<Container>.WriteValue(writer, "KeepTogether", container.KeepTogether, ReportElementSerializer<Container>.NotDefault(container.KeepTogetherDefault));
			ReportElementSerializer<Container>.WriteValue(writer, "PageBreakAtEnd", container.PageBreakAtEnd, ReportElementSerializer<Container>.NotDefault(Manager2.Defaults.PageBreakAtEndDefault));
			ReportElementSerializer<Container>.WriteValue(writer, "PageBreakAtStart", container.PageBreakAtStart, ReportElementSerializer<Container>.NotDefault(Manager2.Defaults.PageBreakAtStartDefault));
			if (container.ReportItems.Count > 0)
			{
				WriteSurrogateNamed(container.ReportItems, "ReportItems", writer);
			}

			if (container.ConsumeWhiteSpace)
			{
				WriterExtensions.WriteDDElementString(writer, "ConsumeWhiteSpace", "True", Manager2);
			}

			// NewPage is written only when it is not the zero value of StartNewPage, and
			// ConsumeWhiteSpace only when true.
			if (container.NewPage != default(StartNewPage))
			{
				WriterExtensions.WriteDDElementString(writer, "NewPage", container.NewPage.ToString(), Manager2);
			}

			// Mirrors the reader, which accepts Overflow only under the AR namespace.
			if (Manager2.IsArNamespace)
			{
				ReportElementSerializer<Container>.WriteValue(writer, "CanGrow", container.CanGrow, ReportElementSerializer<Container>.NotDefault(true));
				ReportElementSerializer<Container>.WriteValue(writer, "Overflow", container.Overflow, ReportElementSerializer<Container>.NotDefault(Overflow.Visible));
			}

			ReportElementSerializer<Container>.WriteValue(writer, "PageName", container.PageName, new Predicate<ExpressionInfo>(ReportElementSerializer<Container>.IsNotNullOrEmptyExpression));
		}
	}
}
