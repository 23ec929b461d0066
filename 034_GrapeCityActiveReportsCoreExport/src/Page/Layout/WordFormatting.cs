namespace GrapeCity.ActiveReports.Core.Export.Word.Page.Layout
{
	using DocumentFormat.OpenXml;
	using DocumentFormat.OpenXml.Wordprocessing;

	internal static class WordFormatting
	{
		/// <summary>
		/// Marks an item's first element as written: the first one in a section carries the section's bookmark (the
		/// target of its table of contents entry).
		/// </summary>
		public static void nc(OpenXmlElement element, PageRenderContext context)
		{
			if (context.IsFirstItemRendered)
				return;
			context.IsFirstItemRendered = true;
			if (!string.IsNullOrEmpty(context.BookmarkLink) && element is Paragraph paragraph)
				BookmarkWriter.my(context.BookmarkLink, paragraph);
		}

		/// <summary>
		/// The underline of a text decoration ("Underline"; any other leaves the text plain).
		/// </summary>
		public static Underline nb(string textDecoration)
		{
			return new Underline
			{
				Val = string.Equals(textDecoration, "Underline", System.StringComparison.OrdinalIgnoreCase) ? UnderlineValues.Single : UnderlineValues.None
			};
		}
	}
}
