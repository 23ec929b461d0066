using System.Drawing;
using GrapeCity.ActiveReports.Chart;
using Image = GrapeCity.ActiveReports.Document.Drawing.Image;

namespace GrapeCity.ActiveReports
{
	/// <summary>
	/// Draws a chart control of a section report through GDI (written from its caller, ChartControl,
	/// and its implementation, Win.Services.GdiChartRenderer).
	/// </summary>
	public interface IGdiChartRenderer
	{
		Image RenderToMetafile(SharpGraphCore chart, Rectangle boundsRect, IFontResolver fonts);

		Image RenderToPng(SharpGraphCore chart, float w, float h, Rectangle boundsRect, Rectangle clipRect, IFontResolver fonts);
	}
}
