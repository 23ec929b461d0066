using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal static class PageContentExtensions
	{
		/// <summary>
		/// Gets size of content area
		/// </summary>
		/// <param name="page"></param>
		/// <returns></returns>
		public static GrapeCity.ActiveReports.PageReportModel.Length GetContentWidth(this IRenderedPage page)
		{
			// The content width is what remains between the margins. For example, 8.5in wide with
			// 1in left and right margins gives 6.5in. Margins wider than the page give a negative
			// length, which is not clamped.
			return page.Width - page.LeftMargin - page.RightMargin;
		}

		/// <summary>
		/// Gets size of content area
		/// </summary>
		/// <param name="page"></param>
		/// <returns></returns>
		public static GrapeCity.ActiveReports.PageReportModel.Length GetContentHeight(this IRenderedPage page)
		{
			return page.Height - page.TopMargin - page.BottomMargin;
		}

	}
}
