/*
 * Reads and writes the page settings of a report section. On read, each child element goes through
 * ReadPageProperty, which parses bounded lengths, the header and footer surrogates, the column
 * count and the orientation. If no orientation element was read successfully, the orientation is
 * worked out afterwards from the page width and height. On write, everything is emitted inside a
 * "Page" element: the header and footer, columns and spacing only when they differ from their
 * defaults, then orientation and lengths.
 */
namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    using System.Xml;
    using GrapeCity.ActiveReports.PageReportModel;
    using GrapeCity.Enterprise.Data.Expressions.Evaluation;

    internal class ReportSectionPageSerializer : ReportElementSerializer<ReportSectionPage>
    {
        /// <summary>
        /// Spacing treated as the default on write, so a page whose spacing equals 0.5in gets no
        /// ColumnSpacing element.
        /// </summary>
        static readonly Length COLUMN_SPACING_LENGTH = new Length("0.5in");

        public ReportSectionPageSerializer(RdlSerializationContext manager)
            : base(manager, "ReportSectionPage")
        {
        }

        protected override void ReadProperties2(RdlXmlReader reader, ReportSectionPage page)
        {
            // Stays true unless a PaperOrientation element parsed to a valid value, so an
            // unparsable orientation still lets the size-based inference run.
            bool postFixOrientation = true;
            ReadItemProperties(reader, page, (target, elementReader, serializer) =>
            {
                string name = elementReader.LocalName;
                bool read = ReadPageProperty(target, elementReader, serializer);
                if (name == "PaperOrientation" && read)
                    postFixOrientation = false;
                return read;
            }, null);
            if (postFixOrientation)
            {
                // The inference needs both dimensions positive; with width 11in and height 8.5in
                // the page becomes Landscape, while equal sizes give Portrait because the
                // comparison is strict.
                if (page.PageWidth.ToTwips() > 0)
                {
                    if (page.PageHeight.ToTwips() > 0)
                    {
                        page.PaperOrientation = page.PageWidth > page.PageHeight ? PaperOrientation.Landscape : PaperOrientation.Portrait;
                    }
                }
            }
        }

        static bool ReadPageProperty(ReportSectionPage page, RdlXmlReader reader, ReportElementSerializer<ReportSectionPage> serializer)
        {
            PaperOrientation orientation;
            string name = reader.LocalName;
            switch (name)
            {
                case "PageWidth":
                    // Width and margins accept lengths between 0 and 160, while height below has a
                    // larger upper bound of 1000.
                    page.PageWidth = ReadLength(reader, 0, 160);
                    return true;
                case "TopMargin":
                    page.TopMargin = ReadLength(reader, 0, 160);
                    return true;
                case "PageHeight":
                    page.PageHeight = ReadLength(reader, 0, 1000);
                    return true;
                case "LeftMargin":
                    page.LeftMargin = ReadLength(reader, 0, 160);
                    return true;
                case "PageHeader":
                    page.PageHeader = serializer.ReadSurrogate<PageHeaderFooter>(reader);
                    return true;
                case "PageFooter":
                    page.PageFooter = serializer.ReadSurrogate<PageHeaderFooter>(reader);
                    return true;
                case "PaperOrientation":
                    var expression = ReadExpression(reader);
                    // The orientation is evaluated as a constant expression; a missing expression
                    // or null result yields null text, which TryParse rejects, so the method
                    // returns false and the element counts as unread.
                    string text = expression?.EvalConst(false)?.ToString();
                    // Parsing ignores case, so "landscape" and "Landscape" both match.
                    if (System.Enum.TryParse(text, true, out orientation))
                    {
                        page.PaperOrientation = orientation;
                        return true;
                    }
                    else
                        return false;
                case "RightMargin":
                    page.RightMargin = ReadLength(reader, 0, 160);
                    return true;
                case "BottomMargin":
                    page.BottomMargin = ReadLength(reader, 0, 160);
                    return true;
                case "Columns":
                    // Columns uses the ReadZIndex helper with an allowed range of 1 to 1000.
                    page.Columns = ReadZIndex(reader, 1, 1000);
                    return true;
                case "ColumnSpacing":
                    page.ColumnSpacing = ReadLength(reader, 0, 160);
                    return true;
                default:
                    // Unrecognized element names return false, reporting the element as not
                    // handled here.
                    return false;
            }
        }

        protected override void WriteProperties2(XmlWriter writer, ReportSectionPage page)
        {
            writer.WriteStartElement("Page");
            if (page.PageHeader != null)
            {
                // Header and footer are both written through the PageHeaderFooter surrogate; the
                // name pushed onto the context is what tells them apart.
                Manager2.Context.Push("PageHeader");
                WriteSurrogateNamed(page.PageHeader, "PageHeaderFooter", writer);
            }
            if (page.PageFooter != null)
            {
                Manager2.Context.Push("PageFooter");
                WriteSurrogateNamed(page.PageFooter, "PageHeaderFooter", writer);
            }
            // The column count is omitted when it equals the manager's default.
            if (page.Columns != Manager2.Defaults.ColumnDefault)
                writer.WriteElementString("Columns", XmlConvert.ToString(page.Columns));
            if (!page.ColumnSpacing.IsUndefined && page.ColumnSpacing != COLUMN_SPACING_LENGTH)
                writer.WriteElementString("ColumnSpacing", (string)page.ColumnSpacing);

            // Orientation is always written, including a value that was inferred from the page
            // size on read.
            writer.WriteElementString("PaperOrientation", page.PaperOrientation.ToString());
            // Height and width are written with SkipInvalid, whereas the margins use the default
            // write condition.
            WriteLengthAttribute(writer, page.PageHeight, "PageHeight", Condition.SkipInvalid);
            WriteLengthAttribute(writer, page.PageWidth, "PageWidth", Condition.SkipInvalid);
            WriteLengthAttribute(writer, page.TopMargin, "TopMargin");
            WriteLengthAttribute(writer, page.BottomMargin, "BottomMargin");
            WriteLengthAttribute(writer, page.LeftMargin, "LeftMargin");
            WriteLengthAttribute(writer, page.RightMargin, "RightMargin");
            writer.WriteEndElement();
        }
    }
}
