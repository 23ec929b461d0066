namespace GrapeCity.ActiveReports
{
	/// <summary>
	/// Draws a chart control of a section report through GDI (written from its caller, ChartControl,
	/// and its implementation, Win.Services.GdiChartRenderer). Its two members,
	/// RenderToMetafile(SharpGraphCore chart, Rectangle boundsRect, IFontResolver fonts) and
	/// RenderToPng(SharpGraphCore chart, float w, float h, Rectangle boundsRect, Rectangle clipRect, IFontResolver fonts),
	/// take the chart engine's SharpGraphCore, which is left out for good (Copies.props: it reads its
	/// strings through the hidden resolvers); they come back with it.
	/// </summary>
	public interface IGdiChartRenderer
	{
	}
}
