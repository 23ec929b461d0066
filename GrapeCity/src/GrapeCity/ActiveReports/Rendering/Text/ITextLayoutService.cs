using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using System.Globalization;

namespace GrapeCity.ActiveReports.Rendering.Text
{
	/// <summary>
	/// Used in HTML rendering for splitting text boxes content into parts that fit the size of text box.
	/// </summary>
	public interface ITextLayoutService : IFormattingService
	{
		/// <summary>
		/// Gets text layout service for specific language.
		/// </summary>
		/// <param name="language">Language to prepare text layout service for.</param>
		ITextLayoutService GetTextLayoutService(string language);

		/// <summary>
		/// Gets text layout service for element that allows to determine style for correct text layout service instance creation.
		/// </summary>
		/// <param name="reportItem">Element to get text layout service for.</param>
		ITextLayoutService GetTextLayoutService(IReportItem reportItem);

		/// <summary>
		/// Returns digit substituion settings for style element given.
		/// </summary>
		/// <param name="style">High-level report style element to retrieve settings from.</param>
		/// <param name="language">Language identifier to apply substitution for.</param>
		/// <param name="substitute">Type of digit substitution.</param>
		/// <returns>Returns true if digit substitution is required.</returns>
		bool GetDigitSubstitution(IStyle style, out int language, out StringDigitSubstituteEx substitute);

		/// <summary>
		/// Gets current <see cref="CultureInfo"/> used for culture-dependent measuring.
		/// </summary>
		CultureInfo CurrentCulture { get; }
	}
}
