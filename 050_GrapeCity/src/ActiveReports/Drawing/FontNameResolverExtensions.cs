namespace GrapeCity.ActiveReports.Drawing
{
	/// <summary>
	///	Provides a set of extension methods to <see cref="IFontNameResolver"/>.
	/// </summary>
	public static class FontNameResolverExtensions
	{
		/// <summary>
		/// Resolves source font name.
		/// </summary>
		/// <param name="fontNameResolver">Font name resolver.</param>
		/// <param name="sourceName">Name to be resolved to.</param>
		/// <returns>
		/// Returns resolved font name.
		/// </returns>
		public static string ResolveFontName(this IFontNameResolver fontNameResolver, string sourceName)
		{
			// A null resolver or a blank name returns the input unchanged, so null and whitespace
			// pass straight through.
			if (fontNameResolver == null || string.IsNullOrWhiteSpace(sourceName)) return sourceName;

			var resolvedName = fontNameResolver.GetFontFamily(sourceName);

			// If the resolver gives back null or an empty string, the original name is kept.
			if (string.IsNullOrEmpty(resolvedName)) return sourceName;

			return resolvedName;
		}
	}
}
