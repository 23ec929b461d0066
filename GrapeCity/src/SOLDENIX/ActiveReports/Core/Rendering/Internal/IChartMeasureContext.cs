/*
 * Gives chart measuring code twips-per-pixel ratios for each axis, a place to add measured part
 * areas, and counts of chart parts.
 */
using GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface IChartMeasureContext
	{
		float TwipsPerPixelX { get; }

		float TwipsPerPixelY { get; }

		void AddMeasure(ChartPartArea area);

		int GetCountPartsChart(ChartParts parts);
	}
}
