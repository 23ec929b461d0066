/*
 * Captures the region, inverted transform, axis, bounds and series index of a series-level shape
 * area, so that point areas can later be cut from it.
 */
using System.Drawing;
using System.Numerics;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Chart.Graphics;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class SeriesRegion
	{
		public readonly RegionEx Region;
		public readonly Matrix3x2 InvertedMatrix;
		public readonly ChartAxis Axis;
		public readonly int SeriesIndex;
		public readonly RectangleF Bounds;
		public SeriesRegion(ShapeArea shapeArea, int seriesIndex)
		{
			this.Region = shapeArea.Region;
			// The shape area must carry an inverted transform, because Value is read without a
			// check. Axis is null when the coordinate reverser is not a ChartAxis.
			this.InvertedMatrix = shapeArea.InvertedTransform.Value;
			this.Axis = shapeArea.DrawParams.CoordReverser as ChartAxis;
			this.Bounds = shapeArea.Bounds;
			this.SeriesIndex = seriesIndex;
		}
	}
}
