namespace GrapeCity.ActiveReports.Core.Export.Word.Page.Layout
{
	using DocumentFormat.OpenXml.Wordprocessing;
	using GrapeCity.ActiveReports.Drawing;

	internal static class RunFontsFactory
	{
		/// <summary>
		/// The run's fonts for every script, the family first passed through the resolver (which may name a font that
		/// stands for it here).
		/// </summary>
		public static RunFonts gn(string family, FontTypeHintValues hint, IFontNameResolver fontNameResolver)
		{
			if (string.IsNullOrEmpty(family))
				return null;
			var name = fontNameResolver?.GetFontFamily(family) ?? family;
			return new RunFonts { Ascii = name, HighAnsi = name, ComplexScript = name, EastAsia = name, Hint = hint };
		}
	}
}
