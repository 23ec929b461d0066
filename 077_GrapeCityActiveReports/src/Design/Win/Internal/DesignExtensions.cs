/*
 * Internal helpers: a check for professional or trial license levels, and a test for expression
 * strings.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class DesignExtensions
	{
		internal static bool IsProfessionalOrTrial(this LicenseLevel source)
		{
			return source == LicenseLevel.Professional || source == LicenseLevel.ProfessionalTrial;
		}

		/// <summary>
		/// Leading whitespace is skipped, so "  =Sum(1)" counts; a null source throws.
		/// </summary>
		internal static bool IsExpression(this string source) => source.TrimStart().StartsWith("=");
	}
}
