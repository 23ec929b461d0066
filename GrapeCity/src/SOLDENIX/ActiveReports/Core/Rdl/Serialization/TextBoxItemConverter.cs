/*
 * Reads an RDL text box and chooses the report item that should stand for it. After the base
 * reading, it maps the writing mode and rebuilds paragraphs and text runs from the raw XML. The
 * import options then decide whether ConvertedItem is a formatted-text item or the original text
 * box. Each paragraph and run style is parsed by a nested StyleSerializer working over that XML
 * part.
 */
namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    using GrapeCity.ActiveReports.PageReportModel;
    using GrapeCity.ActiveReports.Rdl.Import;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml;
    using System.Xml.Linq;

    /// <summary>
    /// Code that uses this class reads ConvertedItem through IConvertedItemHolder after
    /// ReadProperties2 has run.
    /// </summary>
    internal class TextBoxItemConverter : TextBoxSerializer, IConvertedItemHolder
    {
        /// <summary>
        /// Set once in the constructor; it picks the conversion branch in ReadProperties2.
        /// </summary>
        private TextBoxImportOptions importOptions;
        public ReportItem ConvertedItem { get; set; }

        public TextBoxItemConverter(RdlSerializationContext manager, TextBoxImportOptions options)
            : base(manager)
        {
            this.importOptions = options;
        }

        protected override void ReadProperties2(RdlXmlReader reader, TextBox textBox)
        {
            base.ReadProperties2(reader, textBox);
            // Writing modes are mapped after base reading. "Vertical" becomes "tb-rl", "Rotate270"
            // becomes "lr-tb" with angle 90, and any other value, including one already "lr-tb",
            // becomes "lr-tb".
            switch (textBox.Style.WritingMode.ToString())
            {
                case "Vertical":
                    textBox.Style.WritingMode = "tb-rl";
                    break;
                case "Rotate270":
                    textBox.Style.WritingMode = "lr-tb";
                    textBox.Style.Angle = "90";

                    break;
                default:
                    textBox.Style.WritingMode = "lr-tb";
                    break;
            }

            var paragraphs = new List<Paragraph>();

            // If paragraphElements is null, the list stays empty, so SmartConvert sees no multiple
            // runs and keeps the text box.
            if (paragraphElements != null)
            {
                foreach (var paragraph in paragraphElements)
                {
                    var converterParagraph = ReadParagraph(paragraph);
                    paragraphs.Add(converterParagraph);

                    // Each paragraph is expected to have a TextRuns child. Run numbers restart at
                    // 0 for every paragraph.
                    var runes = paragraph.Element(defaultNamespace + "TextRuns").Elements(defaultNamespace + "TextRun");
                    int count = 0;
                    foreach (var run in runes)
                    {
                        var converterRun = ReadTextRun(run, count++);
                        converterParagraph.TextRuns.Add(converterRun);
                    }
                }
            }

            // The two option values are combined with bitwise OR, and the result must equal a case
            // exactly. Any other combination leaves the text box unchanged.
            switch (this.importOptions.CoversionType | this.importOptions.ConversionType)
            {
                case TextBoxConversionType.ConvertAll:
                    ConvertedItem = FormattedTextConverter.ConvertToFormattedText(textBox, paragraphs);
                    break;
                case TextBoxConversionType.SmartConvert:
                    // Example: two paragraphs, or one paragraph with two runs, become formatted
                    // text. One paragraph with one run stays a plain text box.
                    if (this.HasMultipleRuns(paragraphs))
                    {
                        ConvertedItem = FormattedTextConverter.ConvertToFormattedText(textBox, paragraphs);
                    }
                    else
                    {
                        ConvertedItem = textBox;
                    }
                    break;
                default:
                    ConvertedItem = textBox;
                    break;
            }
        }

        private bool HasMultipleRuns(IEnumerable<Paragraph> paragraphs)
        {
            // Count() runs the enumeration again for each call. An empty sequence gives false, and
            // when the count is 1, FirstOrDefault is not null.
            return paragraphs.Count() > 1 || (paragraphs.Count() == 1 && paragraphs.FirstOrDefault().TextRuns.Count > 1);
        }

        /// <summary>
        /// A missing style element yields a new empty Style. Otherwise the element is read through
        /// its own RdlXmlReader, and the first Read() moves onto the element before the serializer
        /// starts.
        /// </summary>
        private Style ReadStyle(XElement styllePart)
        {
            var style = new Style();
            if (styllePart != null)
            {
                var styleReadBuilder = new StyleSerializer(Manager2, style);

                using (XmlReader readerIn2 = styllePart.CreateReader())
                {
                    using (var inReader = new RdlXmlReader(readerIn2, Manager2))
                    {
                        inReader.Read();
                        // If the serializer returns something other than a Style, the result here
                        // is null.
                        style = styleReadBuilder.Read(inReader) as Style;
                    }
                }
            }

            return style;
        }

        private TextRun2 ReadTextRun(XElement run, int number)
        {
            var labelPart = run.Element(defaultNamespace + "Label")?.Value;
            var valuePart = run.Element(defaultNamespace + "Value");
            // Only the presence of an EvaluationMode attribute is checked. Any value, even an
            // empty one, marks the run as an expression.
            bool evalAsExpr = valuePart?.Attribute("EvaluationMode")?.Value != null; //expression
            return new TextRun2(valuePart?.Value, labelPart, evalAsExpr, number)
            {
                Style = this.ReadStyle(run.Element(defaultNamespace + "Style"))
            };
        }

        private Paragraph ReadParagraph(XElement lpaShPart)
        {
            var paragraph = new Paragraph();
            var stylePart = lpaShPart.Element(defaultNamespace + "Style");

            paragraph.ListStyle = lpaShPart.Element(defaultNamespace + "ListStyle")?.Value;
            // A missing ListLevel gives 0. Non-numeric text makes int.Parse throw FormatException.
            paragraph.ListLevel = int.Parse(lpaShPart.Element(defaultNamespace + "ListLevel")?.Value ?? "0");
            // LineHeight comes from inside the paragraph's Style element, while the indents and
            // spacing are direct children of the paragraph. Absent values pass null to the Length
            // constructor.
            paragraph.LineHeight = new Length(stylePart?.Element(defaultNamespace + "LineHeight")?.Value);
            paragraph.HangingIndent = new Length(lpaShPart.Element(defaultNamespace + "HangingIndent")?.Value);
            paragraph.LeftIndent = new Length(lpaShPart.Element(defaultNamespace + "LeftIndent")?.Value);
            paragraph.RightIndent = new Length(lpaShPart.Element(defaultNamespace + "RightIndent")?.Value);
            paragraph.SpaceBefore = new Length(lpaShPart.Element(defaultNamespace + "SpaceBefore")?.Value);
            paragraph.SpaceAfter = new Length(lpaShPart.Element(defaultNamespace + "SpaceAfter")?.Value);
            paragraph.Style = this.ReadStyle(stylePart);

            return paragraph;
        }
    }
}
