using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Draw;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Scatter that draws no lines, only markers, with an empty legend glyph.
	/// </summary>
	internal sealed class InvisibleScatterRenderer : ScatterRenderer
	{
		/// <summary>
		/// Draws the specified element with the specified points,
		/// </summary>
		/// <param name="graphics">The output graphics interface.</param>
		/// <param name="element">The element to draw.</param>
		/// <param name="points">Points to use.</param>
		protected override void AddSeriesViewGraphics(Viewport3D graphics, Drawable element, PointF[] points)
		{
		}

		/// <summary>
		/// Creates the legend items to be displayed in the legend for the specified series view. 
		/// </summary>
		/// <param name="view">Series view.</param>
		/// <returns>An array of legend items.</returns>
		public override LegendItemBase[] CreateLegendItems(SeriesView view)
		{
			LegendItem2 item = new LegendItem2(StdLegendMarkers.None, view, view.LegendText);

			return new LegendItemBase[] { item };
		}
	}
}
