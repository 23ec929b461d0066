/*
 * Draws a chart onto a canvas and can turn the drawn shapes into interactive areas (actions and
 * tooltips) for the cell being laid out. RenderInteractiveChart lays out the chart once if it has
 * no bounds yet, then draws it while holding a lock on the chart. When areas are collected,
 * CollectAreas walks the recorded shapes from last to first. Series-level shapes are merged into a
 * SeriesRegion, and AddSeriesRegionAreas splits that region into one area per data point; point
 * shapes become one area each. A final pass cuts the regions of areas that were not kept out of
 * later kept areas.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Numerics;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.Rendering.Tools;
using D = System.Drawing;
using GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Chart.Graphics;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.DV;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal static class ChartInteractivityHelper
	{
		internal static void RenderInteractiveChart(ChartModel chart, ITextMetricsProvider metricsProvider, IDrawingCanvas canvas, ILayoutArea layoutArea, D::RectangleF bounds, bool collectAreas, bool allowApplyParameters)
		{
			// The caller's smoothing mode is saved here and restored in the finally block, even if
			// drawing throws.
			var smoothingMode = canvas.SmoothingMode;
			try
			{
				canvas.SmoothingMode = SmoothingModeEx.HighQuality;
				// Areas are collected only when the caller asks for them and there is a layout
				// area to receive them.
				bool collect = collectAreas && layoutArea != null;
				var renderer = new ChartRenderer(new CanvasRenderer(canvas, metricsProvider));
				// The input region truncates the bounds to whole units, while the output rectangle
				// rounds up. For a width of 100.6, the input is 100 wide and the output is 101
				// wide.
				renderer.InputRegion = new Size3D((int)bounds.Width, (int)bounds.Height, 100);
				renderer.OutputRegion = D::Rectangle.Ceiling(bounds);
				renderer.Projection = ProjectionType.Identical;
				if (collect)
				{
					renderer.AreaCollector = new ShapeCollection();
				}

				// Puts the origin at the bottom-left of the bounds, with Y running opposite to the
				// canvas Y.
				renderer.SetPlane(new Vector3d(0, bounds.Height, 0), Vector3d.OrtX, (-Vector3d.OrtY));
				// Measuring, drawing and collecting all happen under a lock on the underlying
				// chart object, so only one render at a time can run them on it.
				lock (chart.Chart)
				{
					// The layout is computed only while the bound rect is empty. Later renders
					// reuse the first layout.
					if (chart.BoundRect.IsEmpty)
					{
						var measurer = new ChartMeasureDevice(metricsProvider, chart.Chart);
						measurer.InputRegion = renderer.InputRegion;
						measurer.OutputRegion = renderer.OutputRegion;
						measurer.Projection = renderer.Projection;
						measurer.SetPlane(new Vector3d(0, bounds.Height, 0), Vector3d.OrtX, (-Vector3d.OrtY));
						chart.Prepare(measurer);
						chart.SetBoundRect(measurer, new D::RectangleF(0, 0, bounds.Width, bounds.Height));
					}

					chart.Draw(renderer, null);
					if (collect)
					{
						CollectAreas(chart.Chart, renderer.AreaCollector, layoutArea as ICellArea, allowApplyParameters);
					}
				}
			}
			finally
			{
				canvas.SmoothingMode = smoothingMode;
			}
		}

		/// <summary>
		/// Fills the cell's interactivity areas from the shapes recorded during drawing. It returns
		/// early when there are no shapes, no cell area, no data points, or when the cell already
		/// has areas, so a cell is filled only once.
		/// </summary>
		private static void CollectAreas(IChart chart, ShapeCollection shapes, ICellArea cellArea, bool allowApplyParameters)
		{
			var cache = new AreaCacheHolder();
			if ((shapes == null) || (cellArea == null))
			{
				return;
			}

			if ((chart.DataPointCollection == null) || (chart.DataPointCollection.Count == 0))
			{
				return;
			}

			var areas = cellArea.InteractivityAreas;
			if ((areas == null) || (areas.Count > 0))
			{
				return;
			}

			var allAreas = new List<InteractiveArea>();
			SeriesRegion seriesRegion = null;
			// A fresh GUID makes tooltip ids unique for each call, even for charts that share a
			// name.
			string tooltipPrefix = $"{chart.Name}_{Guid.NewGuid().ToString("N")}";
			int index = shapes.Shapes.Count;
            // Shapes are visited from the last recorded to the first, so allAreas lists them in
            // reverse drawing order.
            while (--index >= 0)
			{
				var shape = shapes.Shapes[index];
				if ((shape.Region != null) && (shape.DrawParams != null) && (shape.Handler is ChartSeries2))
				{
					int seriesIndex = (shape.Handler as ChartSeries2).DataSeriesIndex;
					// A shape with no item index but with an inverted transform and a coordinate
					// reverser covers a whole series. Consecutive shapes from the same series are
					// unioned, and a change of series flushes the pending region before a new one
					// starts.
					if (shape.DrawParams.ItemIndex < 0 && shape.InvertedTransform.HasValue && (shape.DrawParams.CoordReverser != null))
					{
						if (seriesRegion != null)
						{
							if (seriesRegion.SeriesIndex == seriesIndex)
							{
								seriesRegion.Region.Union(shape.Region);
							}
							else
							{
								AddSeriesRegionAreas(chart, seriesRegion, cellArea, areas, allAreas, allowApplyParameters);
								seriesRegion = null;
							}
						}

						if (seriesRegion == null)
						{
							seriesRegion = new SeriesRegion(shape, seriesIndex);
						}
					}
					else if (shape.DrawParams.ItemIndex >= 0)
					{
						var pointIndex = shape.DrawParams.ItemIndex;
						var dataPoint = chart.DataPointCollection[seriesIndex, pointIndex];
						if (seriesRegion != null)
						{
							// This flush passes null for allAreas, so these point areas take no
							// part in the exclusion pass below.
							AddSeriesRegionAreas(chart, seriesRegion, cellArea, areas, null, allowApplyParameters);
							seriesRegion = null;
						}

						int areaIndex = GetDataPointIndex(chart, seriesIndex, pointIndex);
						string id = areaIndex.ToString(CultureInfo.InvariantCulture);
						GrapeCity.ActiveReports.Rendering.Components.Tooltip tooltip = null;
						if (!string.IsNullOrEmpty(dataPoint.ToolTip))
						{
							var members = chart.PlainCategoryMembers;
							// The title comes from the category member at the point's index, but
							// only when members exist and that entry is not null.
							string title = ((members.Length != 0) && (members[pointIndex] != null)) ? GetCategoryLabel(members[pointIndex], chart) : null;
							tooltip = new GrapeCity.ActiveReports.Rendering.Components.Tooltip($"{tooltipPrefix}-{pointIndex}-{seriesIndex}", title, dataPoint.ToolTip);
						}

						var area = new InteractiveArea(id, shape.Region.Clone(), dataPoint.Action, tooltip);
						// An area is kept when it has a non-empty action (an ApplyParameters
						// action only if allowed) or a tooltip. Every area, kept or not, goes into
						// allAreas.
						if ((!dataPoint.Action.IsActionEmpty() && ((dataPoint.Action.ActionType != Extensibility.Rendering.Components.ActionType.ApplyParameters) || allowApplyParameters)) || !string.IsNullOrEmpty(dataPoint.ToolTip))
						{
							areas.Add(area);
						}

						allAreas.Add(area);
					}
				}
			}

			if (seriesRegion != null)
			{
				AddSeriesRegionAreas(chart, seriesRegion, cellArea, areas, allAreas, allowApplyParameters);
			}

			if (areas.Count == 0)
			{
				return;
			}

			// This holds the ids of kept areas. The id selector is created once and stored in a
			// static field.
			cache.areasCache = new HashSet<string>(areas.Select(DelegateCache.AreaIdSelector ?? (DelegateCache.AreaIdSelector = (item => item.Id))));
			int position = 0;
			// Each area that was not kept carves its compiled rectangles and polygons out of every
			// later kept area. Later here means drawn earlier, so a kept area stops responding
			// where a non-kept shape was drawn over it.
			while (position < allAreas.Count)
			{
				var current = allAreas[position];
				if (!cache.areasCache.Contains(current.Id))
				{
					var entities = current.Region.Compile().Entities;
					foreach (var other in allAreas.Skip(position + 1).Where(cache.AreaCachePredicate ?? (cache.AreaCachePredicate = (candidate => cache.areasCache.Contains(candidate.Id)))))
					{
						if ((other.Region != null) && (current.Region != null))
						{
							foreach (var entity in entities)
							{
								if (entity.IsRect)
								{
									other.Region.Exclude(entity.Rectangle);
								}
								else
                                {
									PathEx path = new PathEx();
									path.AddPolygon(entity.Points);
									other.Region.Exclude(path);
								}
							}
						}
					}
				}

				position++;
			}
		}

		/// <summary>
		/// Splits a merged series region into one area per data point. Each point's strip along the
		/// axis is built in the region's inverted space at the full layout height, mapped back to
		/// drawing space, then clipped to the series region's shapes.
		/// </summary>
		private static void AddSeriesRegionAreas(IChart chart, SeriesRegion seriesRegion, ILayoutArea layoutArea, IList<InteractiveArea> areas, IList<InteractiveArea> allAreas, bool allowApplyParameters)
		{
			var transformer = new RegionTransformer();
			transformer.region = seriesRegion;
			if (transformer.region == null)
			{
				return;
			}

			Matrix3x2 transform;
			// The inverse of InvertedMatrix maps axis space back into drawing space.
			Matrix3x2.Invert(transformer.region.InvertedMatrix, out transform);
			transformer.region.Axis.GetPointsRange(out int start, out int count);
			// The four corners of the bounds are mapped into inverted space, and their minimum and
			// maximum X give the region's extent along the axis.
			var corners = new Vector2[]
            {
                new Vector2(transformer.region.Bounds.Left, transformer.region.Bounds.Top),
                new Vector2(transformer.region.Bounds.Left, transformer.region.Bounds.Bottom),
                new Vector2(transformer.region.Bounds.Right, transformer.region.Bounds.Bottom),
                new Vector2(transformer.region.Bounds.Right, transformer.region.Bounds.Top)
            }.Select(transformer.TransformToInverted).ToArray();
			float minX = corners[0].X, maxX = corners[0].X;
			foreach (var corner in corners)
			{
				minX = Math.Min(minX, corner.X);
				maxX = Math.Max(maxX, corner.X);
			}

			string tooltipPrefix = $"{chart.Name}_{Guid.NewGuid().ToString("N")}";
			var clipShapes = transformer.region.Region.Compile().Entities.Select(DelegateCache.EntityShapeSelector ?? (DelegateCache.EntityShapeSelector = DelegateCache.Instance.ToEntityShape)).ToList();
			for (int offset = 0; offset < count; offset++)
			{
				int seriesIndex = transformer.region.SeriesIndex;
				int pointIndex = start + offset;
				var dataPoint = chart.DataPointCollection[seriesIndex, pointIndex];
				transformer.region.Axis.GetPointBounds(start + offset, out float left, out float right);
				// Points whose strip lies wholly outside that extent are skipped. With minX 10 and
				// maxX 50, a point spanning 50 to 60 is skipped, but one spanning 45 to 60 is
				// kept.
				if ((left >= maxX) || (right <= minX))
				{
					continue;
				}

				var pointRegion = RegionEx.CreateRegion(new D::RectangleF(left, 0, right - left, layoutArea.Height));
				pointRegion.Transform(transform);
				foreach (object clipShape in clipShapes)
				{
					if (clipShape is D::RectangleF)
					{
						var rectangle = (D::RectangleF)clipShape;
						pointRegion.Intersect(rectangle);
					}
					else
					{
						pointRegion.Intersect((PathEx)clipShape);
					}
				}

				int areaIndex = GetDataPointIndex(chart, seriesIndex, pointIndex);
				string id = areaIndex.ToString(CultureInfo.InvariantCulture);
				GrapeCity.ActiveReports.Rendering.Components.Tooltip tooltip = null;
				if (!string.IsNullOrEmpty(dataPoint.ToolTip))
				{
					var members = chart.PlainCategoryMembers;
					string title = ((members.Length != 0) && (members[pointIndex] != null)) ? GetCategoryLabel(members[pointIndex], chart) : null;
					tooltip = new GrapeCity.ActiveReports.Rendering.Components.Tooltip($"{tooltipPrefix}-{pointIndex}-{seriesIndex}", title, dataPoint.ToolTip);
				}

				var area = new InteractiveArea(id, pointRegion, dataPoint.Action, tooltip);
				if ((!dataPoint.Action.IsActionEmpty() && ((dataPoint.Action.ActionType != Extensibility.Rendering.Components.ActionType.ApplyParameters) || allowApplyParameters)) || !string.IsNullOrEmpty(dataPoint.ToolTip))
				{
					areas.Add(area);
				}

				// allAreas may be null, in which case the area goes only to areas if it is kept.
				allAreas?.Add(area);
			}
		}

		/// <summary>
		/// Holds static delegates that are created on first use and then reused.
		/// </summary>
		[Serializable]
		private sealed class DelegateCache
		{
			public static readonly DelegateCache Instance = new DelegateCache();
			public static Func<InteractiveArea, string> AreaIdSelector;
			public static Func<CompiledRegion.Entity, object> EntityShapeSelector;
			public DelegateCache()
			{
			}
			internal string GetAreaId(InteractiveArea area)
			{
				return area.Id;
			}

			/// <summary>
			/// Returns a boxed RectangleF for rectangle entities and a polygon PathEx otherwise.
			/// Callers tell them apart with a type test.
			/// </summary>
			internal object ToEntityShape(CompiledRegion.Entity entity)
			{
				if (entity.IsRect)
				{
					return entity.Rectangle;
				}

				PathEx path = new PathEx();
				path.AddPolygon(entity.Points);
				return path;
			}
		}

		/// <summary>
		/// Per-call holder for the set of kept ids and for the predicate that closes over it.
		/// </summary>
		private sealed class AreaCacheHolder
		{
			public HashSet<string> areasCache;
			public Func<InteractiveArea, bool> AreaCachePredicate;
			public AreaCacheHolder()
			{
			}
			internal bool IsCached(InteractiveArea area)
			{
				return areasCache.Contains(area.Id);
			}
		}

		private sealed class RegionTransformer
		{
			public SeriesRegion region;
			internal Vector2 TransformToInverted(Vector2 point)
			{
				return Vector2.Transform(point, region.InvertedMatrix);
			}
		}
		
		/// <summary>
		/// Flattens a series and point pair into row-major order. With 5 categories, series 2 point
		/// 3 gives 2*5+3 = 13.
		/// </summary>
		internal static int GetDataPointIndex(IChart chart, int seriesIndex, int pointIndex)
		{
			int categoryCount = chart.DataPointCollection.CategoryCount;
			return (seriesIndex * categoryCount) + pointIndex;
		}

		internal static bool HasTooltip(IChartDataPoint dataPoint)
		{
			return !string.IsNullOrEmpty(dataPoint.ToolTip);
		}
		/// <summary>
		/// For pie, doughnut, funnel and pyramid charts with nested categories, walks up to the
		/// root and reverses the path. It then returns the label at level CategoryGroupingsCount-1:
		/// for the path A&gt;B&gt;C with a count of 2, it returns B. In every other case it returns
		/// the member's own label.
		/// </summary>
		static string GetCategoryLabel(IChartMember member, IChart chart)
		{
			string label = member.Label;
			if (((chart.Type == ChartType.Pie) || (chart.Type == ChartType.Doughnut) || (chart.Type == ChartType.Funnel) || (chart.Type == ChartType.Pyramid)) && (chart.CategoryGroupingsCount >= 1) && (member.Parent != null))
			{
				var labels = new List<string>();
				while (member != null)
				{
					labels.Add(member.Label);
					member = member.Parent;
				}

				labels.Reverse();
				return labels[chart.CategoryGroupingsCount - 1];
			}

			return label;
		}
	}
}
