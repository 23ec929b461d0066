using System.Drawing;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode
{
	/// <summary>
	/// Describes a text measurer.
	/// </summary>
	public interface ITextMeasurer
	{
		/// <summary>
		/// Measures the string.
		/// </summary>
		/// <param name="text">The text.</param>
		/// <returns>Size of the string.</returns>
		SizeF MeasureString(string text);
	}
}
