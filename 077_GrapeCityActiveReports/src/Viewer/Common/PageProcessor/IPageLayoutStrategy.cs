using GrapeCity.Viewer.Common.Model.PageSetup;
using System.Collections.Generic;
using GrapeCity.Viewer.Common;

namespace GrapeCity.ActiveReports.Viewer.Common.PageProcessor
{
	internal interface IPageLayoutStrategy
	{
		int GetFullPageCount(int pageCount);
		int GetRequiredPageCount(int pageCount);
		Size GetPageSize(int pageIndex);
		Orientation GetPageOrientation(int pageIndex);
		IEnumerable<PageLayoutItem> GetPageLayout(int pageIndex);

		/// <summary>
		/// Maps a source page to its output page index, and GetTransform to its point transform.
		/// </summary>
		int GetTargetPageIndex(int sourcePageIndex);
		ITransform GetTransform(int sourcePageIndex);
	}

	internal interface ITransform
	{
		Point Translate(Point sourcePt);
	}
}
