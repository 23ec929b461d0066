/*
 * Parses length strings and picks a default paper name, preferring the paper that matches the
 * designer's locale paper kind.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Printing;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class PaperSizeHelper
	{
		public static bool IsEqualLength(string stringLength, Length length)
		{
			var result = new Length(stringLength);
			// Two lengths are equal only when the string parses to a valid length whose text form
			// matches the given length's.
			return result.IsValid && result.ToString() == length.ToString();
		}

		public static (Length value, bool isPositive) GetValidLength(string value) => (new Length(value), false);

		public static string GetDefaultPaperName(PaperSizeProvider2 paperSizeResolver)
		{
			// If the provider has no paper for the locale kind, the catalog's default size is used
			// instead.
			return paperSizeResolver.GetPaperSize(
					(PaperKind)Design.DdrDesigner.Services.Infrastructure.DesignerCultureService.LocalePaperSize)?.Name ??
				GetDefaultPaperNameByDesignPaperSize(PaperSizeCatalog.DefaultPaperSize, paperSizeResolver);
		}

		public static string GetDefaultPaperNameByDesignPaperSize(DdrDesigner.Designers.DesignPaperSize designPaperSize, PaperSizeProvider2 paperSizeResolver)
		{
			if (designPaperSize != null)
				return designPaperSize.Name;
			// Used when no catalog size is given; an empty name list would throw here.
			return paperSizeResolver.PaperNames[0];
		}
	}
}
