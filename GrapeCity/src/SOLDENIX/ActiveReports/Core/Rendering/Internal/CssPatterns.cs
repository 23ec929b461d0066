namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css;

	/// <summary>
	/// Base of the CSS values of the HTML box layout, with the value patterns that the property
	/// registry and the boxes match declared values against (written from their callers).
	/// </summary>
	internal abstract class CssPatterns : ICssValue
	{
		/// <summary>A signed integer or decimal number.</summary>
		public const string NumberPattern = @"[+-]?([0-9]+\.?[0-9]*|\.[0-9]+)";

		/// <summary>A number with an optional length unit or percent sign.</summary>
		public const string LengthPattern = NumberPattern + @"(px|pt|pc|in|cm|mm|em|ex|%)?";

		/// <summary>A length that cannot be negative.</summary>
		public const string PositiveLengthPattern = @"\+?([0-9]+\.?[0-9]*|\.[0-9]+)(px|pt|pc|in|cm|mm|em|ex|%)?";

		/// <summary>
		/// A url() value: group 2 is the function name and group 3 the address, as
		/// LayoutBox2.ExtractBackgroundUrl reads them.
		/// </summary>
		public const string URIPattern = @"((url)\(\s*[""']?([^""'\)]*)[""']?\s*\))";

		/// <summary>A rect() value of four lengths or auto, separated by commas or spaces.</summary>
		public const string RectPattern = @"rect\(\s*((auto|" + LengthPattern + @")\s*,?\s*){4}\)";

		public abstract string CssText { get; }

		public abstract CssValueType CssValueType { get; }
	}
}
