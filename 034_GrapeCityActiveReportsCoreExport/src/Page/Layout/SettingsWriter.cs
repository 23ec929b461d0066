namespace GrapeCity.ActiveReports.Core.Export.Word.Page.Layout
{
	using DocumentFormat.OpenXml.Packaging;
	using GrapeCity.ActiveReports.Core.Export.Word.Settings;
	using DOW = DocumentFormat.OpenXml.Wordprocessing;

	internal static class SettingsWriter
	{
		/// <summary>
		/// The document settings part; with the table of contents updated automatically Word updates the fields when it
		/// opens the document.
		/// </summary>
		public static void Write(WordprocessingDocument document, WordExportSettings settings)
		{
			var part = PartEnsurer.EnsurePart(document.MainDocumentPart, m => m.DocumentSettingsPart);
			var s = part.Settings ?? (part.Settings = new DOW.Settings());
			if (settings.TOCAutoUpdate)
				s.AppendChild(new DOW.UpdateFieldsOnOpen { Val = true });
		}
	}
}
