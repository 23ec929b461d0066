/*
 * Substitutes a default for invalid lengths, or for invalid and zero ones, and converts a length
 * to another unit through its twips value.
 */
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class LengthExtensions
	{
		public static Length MakeValid(this Length length, Length defaultValue) => length.IsValid ? length : defaultValue;

		public static Length MakeValidAndNonZero(this Length length, Length defaultValue) => length.IsValid && !length.IsZero ? length : defaultValue;

		public static Length ConvertToUnit(this Length length, Length.Unit target)
		{
			var twips = length.ToTwips();
			return Length.FromTwips(twips, target);
		}
	}
}
