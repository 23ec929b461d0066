using System;
using System.Collections.Specialized;
using System.Globalization;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Core.Export.Word.Settings
{
	/// <summary>
	/// The settings of the Office Open XML (.docx) export, read from the same keys that the Word export's
	/// <c>Settings</c> writes (written from the callers: DocxRenderer and the part writers).
	/// </summary>
	public sealed class WordExportSettings
	{
		public WordExportSettings()
		{
			DpiX = DpiY = 96f;
			DocumentCompatibilityVersion = DocumentCompatibilityVersion.Word2013;
			PageSettings = new WordPageSettings();
		}

		/// <summary>
		/// Missing or unreadable keys keep their defaults.
		/// </summary>
		public WordExportSettings(NameValueCollection settings) : this()
		{
			if (settings == null)
				return;
			if (float.TryParse(settings["DpiX"], NumberStyles.Float, CultureInfo.InvariantCulture, out var dpiX)) DpiX = dpiX;
			if (float.TryParse(settings["DpiY"], NumberStyles.Float, CultureInfo.InvariantCulture, out var dpiY)) DpiY = dpiY;
			if (Enum.TryParse(settings["DocumentCompatibilityVersion"], out DocumentCompatibilityVersion version)) DocumentCompatibilityVersion = version;
			if (Enum.TryParse(settings["FontEmbeddingMode"], true, out FontsEmbeddingMode embed)) EmbedFonts = embed;
			if (bool.TryParse(settings["TOCAutoUpdate"], out var toc)) TOCAutoUpdate = toc;
			if (Enum.TryParse(settings["Orientation"], out WordPageSettings.PageOrientation orientation)) PageSettings.Orientation = orientation;
			if (Enum.TryParse(settings["PaperSize"], out PaperSizesProvider.PaperSizes paper)) PageSettings.PaperSize = paper;
			Author = settings["Author"];
			Title = settings["Title"];
			Categories = settings["Categories"];
			CompanyName = settings["CompanyName"];
		}

		public float DpiX { get; set; }

		public float DpiY { get; set; }

		public DocumentCompatibilityVersion DocumentCompatibilityVersion { get; set; }

		public FontsEmbeddingMode EmbedFonts { get; set; }

		/// <summary>
		/// Word updates the table of contents when the document opens (a macro-enabled document).
		/// </summary>
		public bool TOCAutoUpdate { get; set; }

		public WordPageSettings PageSettings { get; set; }

		public string Author { get; set; }

		public string Title { get; set; }

		public string Categories { get; set; }

		public string CompanyName { get; set; }
	}
}
