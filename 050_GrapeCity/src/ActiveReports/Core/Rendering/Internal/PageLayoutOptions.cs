/*
 * Mutable value type that groups the print layout mode, page sizing, page width and height, four
 * margins and a start and end page range; as a struct it is copied on each assignment.
 */
using GrapeCity.ActiveReports.ImageRenderers.PageControl;
using GrapeCity.ActiveReports.Rendering.Export;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal struct PageLayoutOptions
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
