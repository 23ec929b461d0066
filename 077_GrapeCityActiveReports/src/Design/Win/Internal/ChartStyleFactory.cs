/*
 * Supplies default padding styles for chart parts: 2pt on all sides for axis titles, 2pt top and
 * bottom for header and footer, and 2pt bottom, 4pt top and 10pt right for legends. Each call
 * returns a new Style, so changing one does not affect another.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using GrapeCity.ActiveReports.PageReportModel;
	internal static class ChartStyleFactory
	{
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

		private const string DefaultPadding = "2pt";
	}
}
