namespace GrapeCity.ActiveReports.Core.Export.Word.Page.Layout
{
	using System;
	using System.Globalization;
	using GrapeCity.ActiveReports.PageReportModel;

	/// <summary>
	/// Lengths in the units Word's markup takes.
	/// </summary>
	internal static class LengthConverter
	{
		/// <summary>
		/// Border widths are eighths of a point (Word takes 2 to 96).
		/// </summary>
		public static uint ToEighthsOfPoint(Length length)
		{
			var eighths = (uint)Math.Round(Math.Max(0f, length.ToPoints()) * 8f);
			return Math.Min(96u, Math.Max(2u, eighths));
		}

		/// <summary>
		/// Whole twips as Word's string values; an invalid or undefined length is 0.
		/// </summary>
		public static string ToDocxTwips(this Length length) =>
			(length.IsValid && !length.IsUndefined ? (int)Math.Round(length.ToTwips()) : 0).ToString(CultureInfo.InvariantCulture);

		/// <summary>
		/// A VML/CSS length in points ("12.5pt").
		/// </summary>
		public static string ToPointsString(this Length length) =>
			length.ToPoints().ToString("0.##", CultureInfo.InvariantCulture) + "pt";
	}
}
