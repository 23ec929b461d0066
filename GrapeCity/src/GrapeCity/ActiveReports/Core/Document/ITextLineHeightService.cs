using GrapeCity.ActiveReports.Document.Drawing;

namespace GrapeCity.ActiveReports.Core.Document
{
	/// <summary>
	/// Provides single text line height.
	/// </summary>
	public interface ITextLineHeightService
	{
		/// <summary>
		/// Gets the height of single text line for the specified font.
		/// </summary>
		/// <param name="font">The font.</param>
		float GetLineHeight(Font font);
	}
}
