/*
 * Creates a chart Canvas over a System.Drawing Graphics; EditorBrowsable(Never) hides it from
 * IntelliSense, and fonts defaults to null when omitted.
 */
using System.ComponentModel;
namespace GrapeCity.ActiveReports.Win.Services {
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IChartCanvasFactory {
		GrapeCity.ActiveReports.Chart.Graphics.Canvas CreateCanvas(System.Drawing.Graphics graphics, bool CrossPlatForm, IFontResolver fonts = null);
	}
}
