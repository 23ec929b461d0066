/*
 * Collects measured chart part areas through AddMeasure, counts the parts of a given kind, and
 * exposes twips-per-pixel scale factors for each axis.
 */
using GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Interface for chart measurements.
	/// </summary>
	internal interface IChartMeasureContext
	{
		void AddMeasure(ChartPartArea partArea);

		float TwipsPerPixelX { get; }
		float TwipsPerPixelY { get; }
		int GetCountPartsChart(ChartParts parts);

	}
}
