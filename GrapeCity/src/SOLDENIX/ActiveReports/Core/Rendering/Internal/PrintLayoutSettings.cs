/*
 * Mutable value type that bundles the print layout mode, page sizing, integer page size, four
 * margins, and a start and end page.
 */
using GrapeCity.ActiveReports.ImageRenderers.PageControl;
using GrapeCity.ActiveReports.Rendering.Export;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal struct PrintLayoutSettings
	{
		public PrintLayoutMode PrintLayoutMode;

		public PageSizing Sizing;

		public int PageWidth;

		public int PageHeight;

		public int MarginLeft;

		public int MarginRight;

		public int MarginTop;

		public int MarginBottom;

		public int StartPage;

		public int EndPage;
	}
}
