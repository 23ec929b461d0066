/*
 * Fills the document settings part with a compatibility-mode entry for versions other than Word
 * 2007, the background-shape display flag, and font embedding flags.
 */
using System.Globalization;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DOW = DocumentFormat.OpenXml.Wordprocessing;
using GrapeCity.ActiveReports.Core.Export.Word.Settings;
using System;
using DOV = DocumentFormat.OpenXml.Vml;

namespace GrapeCity.ActiveReports.Core.Export.Word.Page.Layout
{
	static class SettingsWriter2
	{
		public static void Write(WordprocessingDocument wordDocument, WordExportSettings wordSettings)
		{

			DOW.Compatibility compatibility = null;

			// For Word 2007, compatibility stays null; otherwise the enum's integer value, in
			// invariant culture, is written as the CompatibilityMode setting.
			if (wordSettings.DocumentCompatibilityVersion != DocumentCompatibilityVersion.Word2007)
			{
				var compatVersionStr = ((int)wordSettings.DocumentCompatibilityVersion).ToString(CultureInfo.InvariantCulture);
				compatibility = new DOW.Compatibility(new DOW.CompatibilitySetting()
				{
					Name = new EnumValue<DOW.CompatSettingNameValues>(DOW.CompatSettingNameValues.CompatibilityMode),
					Val = new StringValue(compatVersionStr),
					Uri = new StringValue("http://schemas.microsoft.com/office/word"),
				});
			}

			DocumentSettingsPart s = PartEnsurer.EnsurePart(wordDocument.MainDocumentPart, i => i.DocumentSettingsPart);

			if (s.Settings == null) s.Settings = new DOW.Settings(compatibility);
			else s.Settings.Append(compatibility);
			// Word shows the document background that DocumentWriter sets only when this flag is
			// present.
			s.Settings.DisplayBackgroundShape = new DOW.DisplayBackgroundShape();

			// Only FontsEmbeddingMode.All turns on embedding of both system and TrueType fonts;
			// any other mode leaves both unset here.
			if (wordSettings.EmbedFonts == FontsEmbeddingMode.All)
			{
				s.Settings.EmbedSystemFonts = new DOW.EmbedSystemFonts();
				s.Settings.EmbedTrueTypeFonts = new DOW.EmbedTrueTypeFonts();
			}
		}
	}
}
