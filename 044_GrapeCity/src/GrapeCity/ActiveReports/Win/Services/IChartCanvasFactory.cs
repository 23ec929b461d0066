using System;
using System.Drawing;
using System.ComponentModel;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Chart.Win.Graphics;

namespace GrapeCity.ActiveReports.Win.Services
{
    /// <summary>
    /// Encapsulates the method that is used to create the canvas on which a chart is displayed.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [CLSCompliant(false)]
    public interface IChartCanvasFactory
    {
        /// <summary>
        /// Create the canvas on which the chart is drawn.
        /// </summary>
        /// <param name="graphics">The graphics object used for drawing the chart.</param>
        /// <param name="CrossPlatForm">Defines if chart can be rendered without using System.Drawing </param>
        /// <param name="fonts">The substitute font resolving mechanism.</param>
        Canvas CreateCanvas(Graphics graphics, bool CrossPlatForm, IFontResolver? fonts = null);
    }
}
