namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css;

	/// <summary>
	/// The declaration that won the cascade for one property of one element (written from its
	/// callers: CssPropertyResolverBase.DeclaredStyles holds them, HtmlCssPropertyResolver reads
	/// their CssValue, StyleResolver their Origin).
	/// </summary>
	internal sealed class CssDeclaration : ICssProperty
	{
		public CssDeclaration(string name, CssValueItem value, int specificity, CssStyleSheetType origin, PropertyPriority priority)
		{
			Name = name;
			CssValue = value;
			Specificity = specificity;
			Origin = origin;
			Priority = priority;
		}

		public string Name { get; }

		public CssValueItem CssValue { get; }

		CssPatterns ICssProperty.CssValue => CssValue;

		public string Value => CssValue.CssText;

		public int Specificity { get; }

		public CssStyleSheetType Origin { get; }

		public PropertyPriority Priority { get; }

		/// <summary>
		/// The cascade's order of the origins: the user agent's sheet, then the user's, then the
		/// author's sheets, then the style attribute; an important declaration beats any other.
		/// </summary>
		internal int Rank
		{
			get
			{
				int origin;
				switch (Origin)
				{
					case CssStyleSheetType.UserAgent: origin = 0; break;
					case CssStyleSheetType.User:
					case CssStyleSheetType.NonCssPresentationalHints: origin = 1; break;
					case CssStyleSheetType.Inline: origin = 3; break;
					default: origin = 2; break;
				}
				return (Priority == PropertyPriority.Important ? 4 : 0) + origin;
			}
		}
	}
}
