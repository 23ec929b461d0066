namespace GrapeCity.ActiveReports.Core.Export.Word.Page.Layout
{
	using System.Collections.Generic;
	using System.Globalization;
	using DocumentFormat.OpenXml.Wordprocessing;

	internal static class ParagraphFactory
	{
		/// <summary>
		/// The highest exact line height Word takes (22 inches) in twips.
		/// </summary>
		private const int MaxLine = 31680;

		/// <summary>
		/// An empty paragraph exactly the given number of twips high.
		/// </summary>
		public static Paragraph EmptyParagraph(string heightTwips)
		{
			return new Paragraph(new ParagraphProperties(
				new SpacingBetweenLines { Before = "0", After = "0", Line = heightTwips, LineRule = LineSpacingRuleValues.Exact },
				new ParagraphMarkRunProperties(new FontSize { Val = "2" })));
		}

		/// <summary>
		/// Empty paragraphs that fill a vertical gap of the given twips.
		/// </summary>
		public static IEnumerable<Paragraph> EmptyParagraphs(int gapTwips)
		{
			for (var rest = gapTwips; rest > 0; rest -= MaxLine)
				yield return EmptyParagraph((rest > MaxLine ? MaxLine : rest).ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// The evaluation notice as a paragraph of red text.
		/// </summary>
		public static Paragraph LicenseBanner(string message)
		{
			return new Paragraph(
				new ParagraphProperties(new SpacingBetweenLines { Before = "0", After = "0" }),
				new Run(
					new RunProperties(new RunFonts { Ascii = "Arial", HighAnsi = "Arial" }, new Color { Val = "FF0000" }, new FontSize { Val = "18" }),
					new Text(message) { Space = DocumentFormat.OpenXml.SpaceProcessingModeValues.Preserve }));
		}

		/// <summary>
		/// A paragraph that starts a new page.
		/// </summary>
		public static Paragraph PageBreak()
		{
			return new Paragraph(
				new ParagraphProperties(new SpacingBetweenLines { Before = "0", After = "0", Line = "1", LineRule = LineSpacingRuleValues.Exact }),
				new Run(new Break { Type = BreakValues.Page }));
		}
	}
}
