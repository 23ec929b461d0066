/*
 * Works out page sizes for report import. GetPageSize starts from the section report's paper size
 * (letter when no paper size is set) in its orientation. It then widens or lengthens that to fit
 * the print width, summed section heights and margins. SetPageSize and RoundLength write a size
 * onto a page report, rounding each side upward to two decimal places in inches.
 */
using System;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Imports.Rpx.Internal
{
	internal static class PageSizeExtensions
	{
		// we call it letter paper
		private const float LetterPaperWidth = 8.5f;
		private const float LetterPaperHeight = 11f;
		public static void SetPageSize(this Report report, SizeF size)
		{
			report.PageWidth = RoundLength(size.Width);
			report.PageHeight = RoundLength(size.Height);
		}

		public static SizeF GetPageSize(this SectionReport report)
		{
			var pageSettings = report.PageSettings;
			// Missing settings and an orientation value of -1 both count as portrait, so the
			// letter default is 8.5 × 11 rather than 11 × 8.5.
			var portraitOrientation = pageSettings == null || pageSettings.Orientation == PageOrientation.Portrait || (int)pageSettings.Orientation == -1;
			SizeF size = portraitOrientation ? new SizeF(LetterPaperWidth, LetterPaperHeight) : new SizeF(LetterPaperHeight, LetterPaperWidth);

			// Custom paper replaces the letter default only when both dimensions are positive. For
			// landscape, width and height are swapped.
			if (pageSettings != null && pageSettings.PaperWidth > 0 && pageSettings != null && pageSettings.PaperHeight > 0)
			{
				if (portraitOrientation)
				{
					size = new SizeF(pageSettings.PaperWidth, pageSettings.PaperHeight);
				}
				else
				{
					size = new SizeF(pageSettings.PaperHeight, pageSettings.PaperWidth);
				}
			}

			float width = report.PrintWidth + (pageSettings?.Margins.Left ?? 0) + (pageSettings?.Margins.Right ?? 0);
			float height = report.Sections.Cast<Section>().Sum(k => k.Height) + (pageSettings?.Margins.Top ?? 0) + (pageSettings?.Margins.Bottom ?? 0);
			// Each axis takes the larger of paper and content. For example, 8.5 × 11 paper holding
			// 12 inches of sections plus 1 inch of margins yields a height of 13.
			return new SizeF(Math.Max(size.Width, width), Math.Max(size.Height, height));
		}

		public static Length RoundLength(this float inches, int precision = 2)
		{
			var len = new Length(inches, Length.Unit.Inches);
			var result = (float)Math.Round(len.ToInches(), precision);
			// Rounding never shrinks a length. For 8.501 with precision 2, Math.Round gives 8.50,
			// which is below 8.501, so 0.01 is added and the result is 8.51; 8.506 rounds straight
			// to 8.51.
			if (result < inches)
			{
				float spot = 1;
				for (int i = 0; i < precision; i++)
				{
					spot /= 10;
				}

				result += spot;
			}
			return new Length(result, len.OriginalUnit);
		}
	}
}
