using System.ComponentModel;
using System.Drawing;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Chart.Graphics.Devices;
using GrapeCity.ActiveReports.Win.Internal;

namespace GrapeCity.ActiveReports.Win.Services
{
	/// <summary>
	/// This class is used by <see cref="IGdiChartRenderer"/> implementation to instantiate canvasses.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class ChartCanvasFactory : IChartCanvasFactory
	{
		/// <inheritdoc/>
		public Canvas CreateCanvas(Graphics graphics, bool crossPlatForm, IFontResolver fonts = null)
		{
			// Cross-platform mode gets a region-tracking canvas, which the caller must dispose to
			// free its cached images; otherwise a plain GDI canvas is returned.
			if (crossPlatForm)
				return new RegionTrackingCanvas(graphics, fonts);
			else
				return new CanvasGdi(graphics);
		}

		/// <summary>The singleton instance of the <see cref="ChartCanvasFactory"/>.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static readonly ChartCanvasFactory Instance = new ChartCanvasFactory();
	}
}
