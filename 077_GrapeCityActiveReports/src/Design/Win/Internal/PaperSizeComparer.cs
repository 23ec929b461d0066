/*
 * Decides whether a designer paper size matches a width, a height and an optional name, comparing
 * the lengths in rounded whole units.
 */
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class PaperSizeComparer
	{
		private static readonly Func<Length, int> MmComparable = a => (int)Math.Round(a.ToMillimeters());
		private static readonly Func<Length, int> InchComparable = a => (int)Math.Round((double)(a.ToInches() * 100f));

		public static bool CompareSizes(
		  string name,
		  DesignPaperSize size,
		  Length width,
		  Length height)
		{
			// A null or empty name matches any paper.
			bool flag = string.IsNullOrEmpty(name) || size.Name == name;
			// Sizes given in centimeters compare as whole millimeters and all others as hundredths
			// of an inch, so 8.5 in and 8.504 in both become 850.
			Func<Length, int> func = size.Width.OriginalUnit == Length.Unit.Centimeters ? MmComparable : InchComparable;
			return func(size.Width) == func(width) && func(size.Height) == func(height) & flag;
		}
	}
}
