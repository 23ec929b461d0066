namespace GrapeCity.ActiveReports.Core.Export.Word.Page.Layout
{
	using System.Globalization;
	using System.Text;
	using DocumentFormat.OpenXml.Wordprocessing;

	/// <summary>
	/// Bookmarks around a paragraph's content. Word takes names of at most 40 letters, digits and underscores; the
	/// bookmark's number is made from its key, so the same key gives the same number in every part.
	/// </summary>
	internal static class BookmarkWriter
	{
		/// <summary>
		/// A bookmark of the given name whose number comes from the key.
		/// </summary>
		public static void AssignId(string name, Paragraph paragraph, string key)
		{
			var id = Number(key).ToString(CultureInfo.InvariantCulture);
			var start = new BookmarkStart { Name = Name(name), Id = id };
			var properties = paragraph.ParagraphProperties;
			if (properties != null)
				properties.InsertAfterSelf(start);
			else
				paragraph.PrependChild(start);
			paragraph.AppendChild(new BookmarkEnd { Id = id });
		}

		/// <summary>
		/// A bookmark that a report's bookmark link (or a section's table of contents entry) points at.
		/// </summary>
		public static void my(string bookmark, Paragraph paragraph) => AssignId(bookmark, paragraph, bookmark);

		/// <summary>
		/// The bookmark name a link to the given report bookmark uses.
		/// </summary>
		public static string Name(string bookmark)
		{
			var name = new StringBuilder("_");
			foreach (var c in bookmark)
				name.Append(char.IsLetterOrDigit(c) ? c : '_');
			return name.Length > 40 ? name.ToString(0, 40) : name.ToString();
		}

		private static long Number(string key)
		{
			uint hash = 2166136261;
			foreach (var c in key)
				hash = (hash ^ c) * 16777619;
			return hash & 0x7FFFFFFF;
		}
	}
}
