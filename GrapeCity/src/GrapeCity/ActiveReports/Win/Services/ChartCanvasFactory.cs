/*
 * Picks the canvas that chart rendering draws on for a given GDI+ graphics surface, through one
 * shared instance that holds no state.
 */
using GrapeCity.ActiveReports.Chart.Graphics;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Win.Services
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class ChartCanvasFactory : IChartCanvasFactory
	{
		public static readonly ChartCanvasFactory Instance = new ChartCanvasFactory();

		public Canvas CreateCanvas(System.Drawing.Graphics graphics, bool crossPlatForm, IFontResolver fonts = null)
		{
			// Without the cross-platform flag, GDI drawing is used directly and the font resolver
			// is ignored.
			if (!crossPlatForm)
				return new GrapeCity.ActiveReports.Chart.Graphics.Devices.CanvasGdi(graphics);
			return new GrapeCity.ActiveReports.Win.Internal.RegionTrackingCanvas(graphics, fonts);
		}
	}
}
