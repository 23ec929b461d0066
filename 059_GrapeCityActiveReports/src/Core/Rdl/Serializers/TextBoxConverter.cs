/*
 * Extends the text box serializer. After the base read, it remaps the writing mode and reads
 * paragraphs and text runs from the paragraph XML elements. It then stores in ConvertedItem either
 * the text box itself or a formatted-text item built from it, as the import options choose.
 * ConvertTextBox drives this flow: ReadParagraph and ReadTextRun build ParagraphSettings and
 * TextRun objects, and each calls ReadStyle to run a StyleSerializer over its Style element.
 * ParagraphElements, XmlNamespace and Manager come from the base class.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Import;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
	internal class TextBoxConverter : TextBoxSerializer, IReportItemConverter
	{
		private TextBoxImportOptions _options;

		private ReportItem _convertedItem;

		public ReportItem ConvertedItem
		{
			get
			{
				return this._convertedItem;
			}
			set
			{
				this._convertedItem = value;
			}
		}

		public TextBoxConverter(ImportManager manager, TextBoxImportOptions options)
			: base(manager)
		{
			this._options = options;
		}

		protected override void ConvertTextBox(RdlXmlReader xmlReader, TextBox instance)
		{
			base.ConvertTextBox(xmlReader, instance);
			// Vertical becomes tb-rl. Rotate270 becomes lr-tb with a 90 angle. Any other value
			// becomes lr-tb.
			switch (instance.Style.WritingMode.ToString())
			{
			case "Vertical":
				instance.Style.WritingMode = "tb-rl";
				break;
			case "Rotate270":
				instance.Style.WritingMode = "lr-tb";
				instance.Style.Angle = "90";
				break;
			default:
				instance.Style.WritingMode = "lr-tb";
				break;
			}
			List<ParagraphSettings> paragraphs = new List<ParagraphSettings>();
			// With no paragraph elements the list stays empty, and SmartConvert then keeps the
			// text box unchanged.
			if (this.ParagraphElements != null)
			{
				foreach (XElement paragraphElement in this.ParagraphElements)
				{
					ParagraphSettings paragraph = this.ReadParagraph(paragraphElement);
					paragraphs.Add(paragraph);
					// Each paragraph needs a TextRuns element. Element returns null when it is
					// absent, and the Elements call would then throw.
					IEnumerable<XElement> textRunElements = paragraphElement.Element(this.XmlNamespace + "TextRuns").Elements(this.XmlNamespace + "TextRun");
					// Runs are numbered from zero within each paragraph, and each TextRun receives
					// its number.
					int index = 0;
					foreach (XElement textRunElement in textRunElements)
					{
						TextRun textRun = this.ReadTextRun(textRunElement, index++);
						paragraph.TextRuns.Add(textRun);
					}
				}
			}
			switch (this._options.CoversionType | _options.ConversionType)
			{
			case TextBoxConversionType.ConvertAll:
				this.ConvertedItem = FormattedTextConverter.ConvertToFormattedText(instance, paragraphs);
				break;
			case TextBoxConversionType.SmartConvert:
				// SmartConvert builds formatted text only when the content has more than one part.
				if (this.HasMultipleParts(paragraphs))
				{
					this.ConvertedItem = FormattedTextConverter.ConvertToFormattedText(instance, paragraphs);
				}
				else
				{
					this.ConvertedItem = instance;
				}
				break;
			default:
				this.ConvertedItem = instance;
				break;
			}
		}

		/// <summary>
		/// Returns true for two or more paragraphs, or for one paragraph with two or more runs. One
		/// paragraph with one run returns false. Each Count() call enumerates the sequence again.
		/// </summary>
		private bool HasMultipleParts(IEnumerable<ParagraphSettings> paragraphs)
		{
			if (paragraphs.Count() > 1)
			{
				return true;
			}
			return paragraphs.Count() == 1 && paragraphs.FirstOrDefault().TextRuns.Count > 1;
		}

		/// <summary>
		/// Returns a new empty Style when the element is absent. Otherwise the element is wrapped
		/// in an RdlXmlReader, which Read advances once onto the element before the StyleSerializer
		/// reads it.
		/// </summary>
		private Style ReadStyle(XElement styleElement)
		{
			Style style = new Style();
			if (styleElement != null)
			{
				StyleSerializer serializer = new StyleSerializer(this.Manager, style);
				using (XmlReader xmlReader = styleElement.CreateReader())
				{
					using (RdlXmlReader rdlReader = new RdlXmlReader(xmlReader, this.Manager))
					{
						rdlReader.Read();
						style = (serializer.Read(rdlReader) as Style);
					}
				}
			}
			return style;
		}

		private TextRun ReadTextRun(XElement textRunElement, int index)
		{
			string label = textRunElement.Element(this.XmlNamespace + "Label")?.Value;
			XElement valueElement = textRunElement.Element(this.XmlNamespace + "Value");
			// Records only that the EvaluationMode attribute exists, not its value.
			bool hasEvaluationMode = valueElement?.Attribute("EvaluationMode")?.Value != null;
			string value;
			if (valueElement == null)
			{
				value = null;
			}
			else
			{
				value = valueElement.Value;
			}
			return new TextRun(value, label, hasEvaluationMode, index)
			{
				Style = this.ReadStyle(textRunElement.Element(this.XmlNamespace + "Style"))
			};
		}

		private ParagraphSettings ReadParagraph(XElement paragraphElement)
		{
			ParagraphSettings paragraph = new ParagraphSettings();
			XElement styleElement = paragraphElement.Element(this.XmlNamespace + "Style");
			paragraph.ListStyle = paragraphElement.Element(this.XmlNamespace + "ListStyle")?.Value;
			// ListLevel defaults to 0 when the element is absent. A non-numeric value makes
			// int.Parse throw.
			paragraph.ListLevel = int.Parse(paragraphElement.Element(this.XmlNamespace + "ListLevel")?.Value ?? "0");
			// LineHeight comes from the paragraph's Style element, while the indents and spacing
			// are direct children of the paragraph. A missing element passes null to Length.
			paragraph.LineHeight = new Length(styleElement?.Element(this.XmlNamespace + "LineHeight")?.Value);
			paragraph.HangingIndent = new Length(paragraphElement.Element(this.XmlNamespace + "HangingIndent")?.Value);
			paragraph.LeftIndent = new Length(paragraphElement.Element(this.XmlNamespace + "LeftIndent")?.Value);
			paragraph.RightIndent = new Length(paragraphElement.Element(this.XmlNamespace + "RightIndent")?.Value);
			paragraph.SpaceBefore = new Length(paragraphElement.Element(this.XmlNamespace + "SpaceBefore")?.Value);
			paragraph.SpaceAfter = new Length(paragraphElement.Element(this.XmlNamespace + "SpaceAfter")?.Value);
			paragraph.Style = this.ReadStyle(styleElement);
			return paragraph;
		}
	}
}
