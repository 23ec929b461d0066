/*
 * Serializes a page break: where it falls, whether it starts a new page, and two boolean
 * expressions for disabling it and resetting page numbers. Reading fills each field from its child
 * element. Writing emits nothing for a break with no location, and otherwise picks the start tag
 * by the target RDL version. Both boolean expressions follow one rule: false is omitted, true is
 * written as lowercase "true", and any other text is written as the expression itself.
 */
using System.Globalization;
using System.Xml;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    internal sealed class PageBreakSerializer :
        ReportElementSerializer<PageBreak>
    {
        public PageBreakSerializer(RdlSerializationContext manager)
            : base(manager, "PageBreak")
        {
        }

        protected override void ReadProperties2(RdlXmlReader reader, PageBreak element)
        {
            ReadItemProperties(reader, element,
                (pageBreak, r, _) =>
                {
                    switch (r.LocalName)
                    {
                        case "BreakLocation":
                            pageBreak.BreakLocation = ReaderExtensions.ReadEnum(r, pageBreak.BreakLocation, false);
                            break;
                        case "NewPage":
                            pageBreak.NewPage = ReaderExtensions.ReadEnum(r, pageBreak.NewPage, false);
                            break;
                        case "Disabled":
                            pageBreak.Disabled = ReadBooleanExpression(r);
                            break;
                        case "ResetPageNumber":
                            pageBreak.ResetPageNumber = ReadBooleanExpression(r);
                            break;

                        default:
                            return false;
                    }
                    return true;
                }, null);
        }
        protected override void WriteProperties2(XmlWriter writer, PageBreak element)
        {
            // With BreakLocation None the whole element is skipped, so NewPage, Disabled and
            // ResetPageNumber set on such a break are not written either.
            if (element.BreakLocation == BreakLocation.None)
                return;

            // RDL 2008 output gets a plain PageBreak start tag; otherwise WriteDDStartElement
            // builds the tag with the serialization context.
            if (IsRdl2008)
                writer.WriteStartElement("PageBreak");
            else
                WriterExtensions.WriteDDStartElement(writer, "PageBreak", Manager2);

            writer.WriteElementString("BreakLocation",
                element.BreakLocation.ToString());
            // NewPage is written only when it is not None, through the same DD helper as the start
            // tag.
            if (element.NewPage != StartNewPage.None)
                WriterExtensions.WriteDDElementString(writer, "NewPage",
                   element.NewPage.ToString(), Manager2);
            var value = element.Disabled.ToString();
            // The comparison ignores case and uses the invariant culture. For example, "False" or
            // "FALSE" writes nothing, "True" or "TRUE" writes "true", and an expression such as
            // "=Parameters!P.Value" is written as its own text.
            if (string.Compare(value, bool.FalseString, true, CultureInfo.InvariantCulture) != 0)
            {
                if (string.Compare(value, bool.TrueString, true, CultureInfo.InvariantCulture) == 0)
                    writer.WriteElementString("Disabled", bool.TrueString.ToLowerInvariant());
                else
                    writer.WriteElementString("Disabled", (string)element.Disabled);
            }
            // ResetPageNumber follows the same three-way rule as Disabled.
            value = element.ResetPageNumber.ToString();
            if (string.Compare(value, bool.FalseString, true, CultureInfo.InvariantCulture) != 0)
            {
                if (string.Compare(value, bool.TrueString, true, CultureInfo.InvariantCulture) == 0)
                    writer.WriteElementString("ResetPageNumber", bool.TrueString.ToLowerInvariant());
                else
                    writer.WriteElementString("ResetPageNumber", (string)element.ResetPageNumber);
            }
            writer.WriteEndElement();
        }
    }
}
