/*
 * Formatting service that also returns layout services for a language or a report item, reports
 * digit substitution for a style and exposes the current culture.
 */
using System.Globalization;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;

namespace GrapeCity.ActiveReports.Rendering.Text
{
	public interface ITextLayoutService : IFormattingService
	{
		ITextLayoutService GetTextLayoutService(string language);

		ITextLayoutService GetTextLayoutService(IReportItem reportItem);

		bool GetDigitSubstitution(IStyle style, out int language, out StringDigitSubstituteEx substitute);

		CultureInfo CurrentCulture { get; }
	}
}
