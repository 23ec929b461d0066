/*
 * Holds page width, height, left and right margins, and a Wordprocessing orientation hint as a
 * plain mutable value type.
 */
namespace GrapeCity.ActiveReports.Core.Export.Word.Page.Layout
{
	using DocumentFormat.OpenXml.Wordprocessing;
	using GrapeCity.ActiveReports.PageReportModel;

	internal struct PageSetup
	{
		public Length Width;
		public Length Height;

		public PageOrientationValues OrientationHint;

		public Length LeftMargin;

		public Length RightMargin;
	}
}
