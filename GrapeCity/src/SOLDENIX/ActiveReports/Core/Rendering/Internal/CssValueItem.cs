namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css;

	/// <summary>
	/// A CSS value held as its text and kind (written from its callers: HtmlCssPropertyResolver keeps
	/// keyword values such as "left" or "nowrap" as Custom values, and reads legacy HTML attribute
	/// values through GetCssValue).
	/// </summary>
	internal class CssValueItem : CssPatterns
	{
		private readonly CssValueType _type;
		private readonly string _cssText;

		public CssValueItem(CssValueType type, string cssText)
		{
			_type = type;
			_cssText = cssText;
		}

		public override string CssText => _cssText;

		public override CssValueType CssValueType => _type;

		/// <summary>
		/// Reads a value written as text: "inherit", a single primitive value (a number or length, a
		/// color, a quoted string or a keyword), or any other text, which is kept as a Custom value.
		/// </summary>
		public static CssValueItem GetCssValue(string text)
		{
			text = (text ?? string.Empty).Trim();
			if (text == "inherit")
			{
				return new CssValueItem(CssValueType.Inherit, text);
			}
			return CssNumericValue.TryParse(text) ?? new CssValueItem(CssValueType.Custom, text);
		}
	}
}
