/*
 * Maps source pages onto target page layouts. Page counts are converted in two ways, full and
 * required, and each target page gets a size, an orientation and layout items. Source and target
 * pages have separate indexes, which is why GetTargetPageIndex and GetTransform take a source
 * index.
 */
using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.IO;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model.PageSetup;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal interface IPageLayoutMapper
	{
		int GetFullPageCount(int pageCount);
		int GetRequiredPageCount(int pageCount);
		Size GetPageSize(int pageIndex);
		Orientation GetPageOrientation(int pageIndex);
		IEnumerable<PageLayoutItem> GetPageLayout(int pageIndex);
		int GetTargetPageIndex(int sourcePageIndex);
		IPointTransform GetTransform(int sourcePageIndex);
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	internal interface IPointTransform
	{
		/// <summary>
		/// Converts a point in source page coordinates; an instance is obtained for each source
		/// page from GetTransform.
		/// </summary>
		Point Translate(Point sourcePt);
	}
}
