using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using GrapeCity.ActiveReports.Chart.Drawing;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Chart.Graphics.Devices;
using GrapeCity.ActiveReports.Chart.Graphics.Processors;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.FontResolver;
using GrapeCity.ActiveReports.Win.Internal;

namespace GrapeCity.ActiveReports.Win.Services
{
	/// <summary>
	/// A factory which creates a gdi+ canvas.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[System.CLSCompliant(false)]
	public sealed class ChartCanvasFactory : IChartCanvasFactory
	{
		/// <summary>
		/// An instance of <see cref="ChartCanvasFactory"/>.
		/// </summary>
		public static readonly ChartCanvasFactory Instance = new ChartCanvasFactory();

		/// <summary>
		/// Creates a chart canvas.
		/// </summary>
		/// <param name="graphics">The graphics.</param>
		/// <returns></returns>
		public Canvas CreateCanvas(System.Drawing.Graphics graphics, bool crossPlatForm, IFontResolver fonts = null)
		{
			// The default is a GDI+ canvas that ignores fonts. Cross-platform returns a
			// ChartCanvasWrapper that uses the resolver, or global fonts when it is null. That
			// wrapper is disposable, and the caller should dispose it after drawing.
			if(!crossPlatForm)
				return new CanvasGdi(graphics);
			return new ChartCanvasWrapper(graphics, fonts);
		}
	}
}
