using GrapeCity.ActiveReports.Document.Drawing;

namespace GrapeCity.ActiveReports.Core.Document
{
	/// <summary>
	/// Provides text layout.
	/// </summary>
	public interface ITextLayoutService
	{
		/// <summary>
		/// Performs text layout.
		/// </summary>
		/// <param name="text">The text.</param>
		/// <param name="font">The font.</param>
		/// <param name="width">The width.</param>
		/// <param name="param">The layout parameters.</param>
		TextLayoutResult Layout(string text, Font font, float width, TextLayoutParams param);
		/// <summary>
		/// Performs text layout with shrink-to-fit.
		/// </summary>
		/// <param name="text">The text.</param>
		/// <param name="font">The font.</param>
		/// <param name="width">The width.</param>
		/// <param name="height">The height.</param>
		/// <param name="param">The layout parameters.</param>
		/// <param name="fontSize">The resulting font size for shrinking.</param>
		TextLayoutResult LayoutShrinkToFit(string text, Font font, float width, float height, TextLayoutParams param, out float fontSize);
		/// <summary>
		/// Trims text lines by layout width and height.
		/// </summary>
		/// <param name="text">The text.</param>
		/// <param name="font">The font.</param>
		/// <param name="width">The width.</param>
		/// <param name="height">The height.</param>
		/// <param name="param">The layout parameters.</param>
		TextLayoutResult TrimTextLines(string text, Font font, float width, float height, TextLayoutParams param);
	}
}
