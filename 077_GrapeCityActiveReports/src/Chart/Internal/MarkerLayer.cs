using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	/// <summary>
	/// The markers of one series layer. A renderer puts the position of each point it draws,
	/// by series row and point, and names the series views in the order it drew them; the plot
	/// area draws all marker layers after the walls and axes, so markers are never hidden by
	/// them, and then releases the positions.
	/// </summary>
	internal sealed class MarkerLayer
	{
		private readonly SeriesView layer;
		private readonly float zScale;
		private readonly bool reversed;
		private readonly List<ChartSeries2> seriesViews = new List<ChartSeries2>();
		private PointF?[][] positions;

		/// <summary>
		/// The markers go on the layer's own plane (its Z times <paramref name="zScale"/>), as the
		/// layer drew its series there; <paramref name="zPos"/>, the step from the previous layer,
		/// is not needed for that. When <paramref name="reversed"/> is set, the renderer walked the series last to first,
		/// so row 0 belongs to the last series view it names.
		/// </summary>
		public MarkerLayer(SeriesView layer, float zPos, float zScale, bool reversed)
		{
			this.layer = layer;
			this.zScale = zScale;
			this.reversed = reversed;
		}

		public void InitMarkerPositions(int seriesCount, int pointCount)
		{
			positions = new PointF?[System.Math.Max(seriesCount, 0)][];
			for (int i = 0; i < positions.Length; i++)
			{
				positions[i] = new PointF?[System.Math.Max(pointCount, 0)];
			}
		}

		/// <summary>
		/// Positions outside the rows and points given to <see cref="InitMarkerPositions"/> are dropped.
		/// </summary>
		public void PutMarkerPosition(int seriesIndex, int pointIndex, PointF position)
		{
			if (positions == null || seriesIndex < 0 || seriesIndex >= positions.Length)
			{
				return;
			}
			PointF?[] row = positions[seriesIndex];
			if (pointIndex >= 0 && pointIndex < row.Length)
			{
				row[pointIndex] = position;
			}
		}

		/// <summary>Drops a put position, so that point's marker and label are not drawn.</summary>
		public void HideMarker(int seriesIndex, int pointIndex)
		{
			if (positions == null || seriesIndex < 0 || seriesIndex >= positions.Length)
			{
				return;
			}
			PointF?[] row = positions[seriesIndex];
			if (pointIndex >= 0 && pointIndex < row.Length)
			{
				row[pointIndex] = null;
			}
		}

		public void AddSeriesView(ChartSeries2 seriesView)
		{
			seriesViews.Add(seriesView);
		}

		/// <summary>Names the visible series views, in their order.</summary>
		public void FillSeriesColl(IEnumerable seriesColl)
		{
			foreach (ChartSeries2 seriesView in seriesColl)
			{
				if (seriesView.Visible)
				{
					seriesViews.Add(seriesView);
				}
			}
		}

		/// <summary>
		/// Draws each put position with its point's marker (the series marker where the point has
		/// none) and label, on the layer's plane.
		/// </summary>
		public void Draw(ProjectionRenderer device)
		{
			if (positions == null || layer == null)
			{
				return;
			}
			using (new ProjectionRenderer.StateScope(device))
			{
				device.SetPlane(new Vector3d(0, 0, layer.Z * zScale), layer.AxisX.AxisWorldVector, layer.AxisY.AxisWorldVector);
				int rows = System.Math.Min(positions.Length, seriesViews.Count);
				for (int row = 0; row < rows; row++)
				{
					ChartSeries2 seriesView = seriesViews[reversed ? seriesViews.Count - 1 - row : row];
					PointF?[] points = positions[row];
					for (int pointIndex = 0; pointIndex < points.Length; pointIndex++)
					{
						if (!points[pointIndex].HasValue)
						{
							continue;
						}
						SeriesMarker marker = seriesView.Point[pointIndex].Marker ?? seriesView.Marker;
						if (marker == null)
						{
							continue;
						}
						string labelText = marker.Label != null ? layer.GetLabelText(seriesView, pointIndex, marker.Label.Format) : null;
						marker.Draw(device, points[pointIndex].Value, labelText);
					}
				}
			}
		}

		public void ReleaseMarkerPositions()
		{
			positions = null;
			seriesViews.Clear();
		}
	}
}
