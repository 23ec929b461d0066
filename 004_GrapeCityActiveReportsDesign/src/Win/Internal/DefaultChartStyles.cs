/*
 * Builds a new padding-only Style on each call, so callers can change a returned style without
 * affecting others. Axis titles get 2pt on all sides, legends get 2pt bottom, 4pt top and 10pt
 * right, and headers and footers get 2pt top and bottom.
 */
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal;

internal static class DefaultChartStyles
{
	private const string DefaultPadding = "2pt";

	internal static Style CreateDefaultAxisTitleStyle()
	{
		return new Style
		{
			PaddingBottom = "2pt",
			PaddingTop = "2pt",
			PaddingRight = "2pt",
			PaddingLeft = "2pt"
		};
	}

	internal static Style CreateDefaultLegendStyle()
	{
		return new Style
		{
			PaddingBottom = "2pt",
			PaddingTop = "4pt",
			PaddingRight = "10pt"
		};
	}

	internal static Style CreateDefaultHeaderStyle()
	{
		return new Style
		{
			PaddingBottom = "2pt",
			PaddingTop = "2pt"
		};
	}

	internal static Style CreateDefaultFooterStyle()
	{
		return new Style
		{
			PaddingBottom = "2pt",
			PaddingTop = "2pt"
		};
	}
}
