using GrapeCity.ActiveReports.Document.Section;

namespace GrapeCity.ActiveReports.Export.Html.Internal
{
	/// <summary>The CSS text-align of a text's alignment; right-to-left text swaps left and right.</summary>
	internal static class AlignmentHelper
	{
		public static string SetAlignment(TextAlignment alignment, bool rightToLeft)
		{
			switch (alignment)
			{
				case TextAlignment.Center:
					return "center";
				case TextAlignment.Right:
					return rightToLeft ? "left" : "right";
				case TextAlignment.Justify:
					return "justify";
				default:
					return rightToLeft ? "right" : "left";
			}
		}
	}
}
