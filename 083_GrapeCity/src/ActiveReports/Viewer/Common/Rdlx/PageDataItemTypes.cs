/*
 * Two kinds of page data item. With no explicit values, Text is 0 and Image is 1, so Text is the
 * default.
 */
using System.ComponentModel;
using System.Drawing;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Viewer.Common.Rdlx
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal enum PageDataItemTypes
	{
		Text,
		Image
	}
}
