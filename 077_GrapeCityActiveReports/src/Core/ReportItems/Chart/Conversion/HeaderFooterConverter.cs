/*
 * Builds a chart header or footer from a title block; a null block yields a default HeaderFooter.
 */
namespace GrapeCity.ActiveReports.Core.ReportItems.Chart.Conversion
{
	using Definition;

	internal static class HeaderFooterConverter
	{
		public static HeaderFooter Convert(ChartTitleBlock source)
		{
			HeaderFooter result = new HeaderFooter();

			if (source != null)
			{
				result.HAlign = PaletteConverter.ConvertHAlign(source.HAlign);
				result.Height = source.Height;
				result.Style = source.Style;
				result.Title = source.Title;
				result.VAlign = PaletteConverter.ConvertVAlign(source.VAlign);

				// Runs after Style is set so the text settings land on the style the result keeps.
				ChartTextHelpers.CopyTextStyle(result.Style, source.TextStyle);
			}

			return result;
		}
	}
}
