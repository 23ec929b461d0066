using System;

namespace GrapeCity.ActiveReports.Drawing
{
	/// <summary>
	/// A extensions-class for <see cref="IFontNameResolver"/>.
	/// </summary>
	public static class FontNameResolverExtensions
	{
		/// <summary>
		/// Resolves font family name using <see cref="IFontNameResolver.GetFontFamily(string)"/> method.
		/// </summary>
		/// <param name="fontNameResolver">The font name resolver interface to translate family to another one.</param>
		/// <param name="sourceName">The source font family name.</param>
		/// <returns><paramref name="sourceName"/> by default; or a resolved family name, if font name resolver is assigned and returns non-empty family name.</returns>
		public static string ResolveFontName(this IFontNameResolver fontNameResolver, string sourceName)
		{
			// A null resolver, or a null, empty or whitespace name, is returned as it is without
			// asking the resolver.
			if(fontNameResolver == null || String.IsNullOrWhiteSpace(sourceName))
				return sourceName;

			var resolverName = fontNameResolver.GetFontFamily(sourceName);
			// An empty or null answer falls back to the source name. A whitespace answer is
			// returned as it is.
			if(String.IsNullOrEmpty(resolverName))
				return sourceName;

			return resolverName;
		}
	}
}
