namespace GrapeCity.ActiveReports.Core.Export.Word.Page.Layout
{
	using DocumentFormat.OpenXml.Packaging;
	using DocumentFormat.OpenXml.Wordprocessing;
	using GrapeCity.ActiveReports.Core.Export.Word.Settings;

	internal static class StylesWriter
	{
		/// <summary>
		/// The document defaults (no spacing between paragraphs, 10pt text) and the Normal style that the table of
		/// contents styles are based on, beside the report's styles.
		/// </summary>
		public static void Write(WordprocessingDocument document, WordExportSettings settings)
		{
			var part = PartEnsurer.EnsurePart(document.MainDocumentPart, m => m.StyleDefinitionsPart);
			var styles = part.Styles ?? (part.Styles = new Styles());
			styles.PrependChild(new DocDefaults(
				new RunPropertiesDefault(new RunPropertiesBaseStyle(new FontSize { Val = "20" })),
				new ParagraphPropertiesDefault(new ParagraphPropertiesBaseStyle(new SpacingBetweenLines { Before = "0", After = "0" }))));
			styles.AppendChild(new Style(new StyleName { Val = "Normal" }, new PrimaryStyle())
			{
				Type = StyleValues.Paragraph,
				StyleId = "Normal",
				Default = true,
			});
		}
	}
}
