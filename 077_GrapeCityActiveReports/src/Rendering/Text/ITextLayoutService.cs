using System.Globalization;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Drawing;

namespace GrapeCity.ActiveReports.Rendering.Text
{
	/// <summary>
	/// Provides the interface for working with strings.
	/// </summary>
	public interface ITextLayoutService : IFormattingService
	{
		/// <summary>
		/// Creates an instance of ITextLayoutService for a certain language.
		/// </summary>
		/// <param name="language">Lanuage tag of reqired language.</param>
		/// <returns>Interface for working with strings for the selected language.</returns>
		ITextLayoutService GetTextLayoutService(string language);

		/// <summary>
		/// Overload that picks the service from a report item instead of a language tag.
		/// </summary>
		ITextLayoutService GetTextLayoutService( IReportItem reportItem );

		/// <summary>
		/// C# requires both out values to be assigned on every return, whatever the bool result is.
		/// </summary>
		bool GetDigitSubstitution( IStyle style, out int language, out StringDigitSubstituteEx substitute );

	  CultureInfo CurrentCulture { get; }
	}
}
