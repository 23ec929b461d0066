/*
 * Small helpers: a license check that is true for the Professional or Trial levels, and a string
 * test for expression syntax.
 */
using System;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class LicenseLevelExtensions
	{
		internal static bool IsProfessionalOrTrial(this LicenseLevel licenseLevel) => licenseLevel == LicenseLevel.Professional || licenseLevel == LicenseLevel.Trial;

		/// <summary>
		/// A value counts as an expression when its first non-whitespace character is '=', so "
		/// =Fields!A" returns true. A null string throws.
		/// </summary>
		internal static bool IsExpression(this string value) => value.TrimStart().StartsWith("=");
	}
}
