/*
 * Lays out and draws clustered bars for every filtered series of a layer; subclasses supply only
 * BuildShape. Draw calls PrepareLayout first, because it sets the shared StartIndex, VisibleCount,
 * SeriesCount, BarWidth, GroupOffset and BaseLine that GetBarBounds and BuildShape read. Shapes
 * are collected, sorted with the farthest from the observer first, and then added to the device.
 * Marker positions go into a MarkerLayer that is handed back through the render context.
 */
using System;
using System.Collections;
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Draw;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal abstract class BarSeriesViewBase : SeriesRenderer, IBarGapSettings
	{
		protected abstract void BuildShape(ChartSeries2 seriesView, int grIndex, int i, out SceneItem shape, out PointF point, MarkerLayer markerLayer);
		protected BarSeriesViewBase(SeriesView layer)
			: base(layer)
		{
		}
		/// <summary>
		/// First visible category index and the number of categories that fit the X axis range;
		/// both are set by PrepareLayout.
		/// </summary>
		protected int StartIndex, VisibleCount;
		protected float GroupOffset;
		protected int SeriesCount;
		/// <summary>
		/// World width of one bar and world Y of the bars' base, both from PrepareLayout.
		/// </summary>
		protected float BarWidth, BaseLine;
		/// <summary>
		/// Gap between clusters as a percent of one bar width; 100 leaves one bar width of gap,
		/// split across both sides.
		/// </summary>
		private float barGapRatio = 100;
		/// <summary>
		/// NaN lets getHoleValue choose the base value.
		/// </summary>
		public double HoleValue = double.NaN;
		public override void Draw(ProjectionRenderer device, ref RenderContext layerDrawContext)
		{
			this.PrepareLayout(device);
			// An early exit still reaches FinishDraw, so subclasses see the end of every Draw.
			if (VisibleCount <= 0 || Layer.AxisX.Max <= Layer.AxisX.Min || SeriesCount == 0)
			{
				this.FinishDraw();
				return;
			}
			ArrayList beams = new ArrayList();
			MarkerLayer markerLayout = new MarkerLayer(Layer, layerDrawContext.zPos, layerDrawContext.zScale, false);
			// Sized for all counted series, although grIndex below advances only for series that
			// have points.
			markerLayout.InitMarkerPositions(SeriesCount, VisibleCount);
			IEnumerable selSeries = this.GetFilteredSeriesColl();
			int grIndex = 0;
			foreach (ChartSeries2 s in selSeries)
			{
				if (s.Series != null && s.Series.Count != 0)
				{
					// Stops at the end of a series that is shorter than the visible window.
					int count = Math.Min(s.Series.Count - StartIndex, VisibleCount);
					for (int onPage = 0; onPage < count; onPage++)
					{
						int i = StartIndex + onPage;
						// Null values get no shape and no marker position.
						if (s.Series.IsNull(i))
						{
							continue;
						}
						SceneItem item; PointF point;
						this.BuildShape(s, grIndex, i, out item, out point, markerLayout);
						// Markers are indexed by position on the page, not by data index.
						markerLayout.PutMarkerPosition(grIndex, onPage, point);
						if (item != null)
						{
							beams.Add(
								new ShapeItem(item, s, i, point));
						}
					}
					grIndex++;
				}
			}
			bool swapXY = Layer.AxisX.AxisDirection == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.AxisDirection.Y;
			// The comparer sorts by descending distance, so nearer bars are added later. When X
			// runs along the vertical direction, the observer's X and Y are swapped to match.
			beams.Sort(new ShapeItem.ObserverDistanceComparer(device.GetObserverPoint(), swapXY));
			foreach (ShapeItem details in beams)
			{
				using (new ChartUtilities.MouseHandlerScope(details.SeriesView.ControlMouseHandler, device, details.ItemIndex))
				{
					device.AddItem(details.Shape);
				}
			}
			markerLayout.FillSeriesColl(this.GetFilteredSeriesColl());
			layerDrawContext.MarkerLayers.Add(markerLayout);
			this.FinishDraw();
		}
		public override LegendItemBase[] CreateLegendItems(ChartSeries2 seriesView)
		{
			return this.CreateLegendItemsWithMarker(seriesView, GrapeCity.ActiveReports.Rendering.Components.Chart.Items.StdLegendMarkers.Bar);
		}
		public override int SeriesIndex(SeriesIndexes idx)
		{
			int rc = -1;
			switch (idx)
			{
				case SeriesIndexes.Count:
					rc = 1;
					break;
				case SeriesIndexes.Value:
				case SeriesIndexes.YValue:
					rc = 0;
					break;
			}
			return rc;
		}
		protected virtual void PrepareLayout(ProjectionRenderer device)
		{
			int maxSeries = 0;

			SeriesCount = 0;
			foreach (ChartSeries2 s in GetFilteredSeriesColl())
			{
				++SeriesCount;
				maxSeries = Math.Max(maxSeries, s.Series.Count);
			}
			if (SeriesCount == 0)
			{
				return;
			}
			// Half a bar slot in category units, used to include categories that lie partly inside
			// the axis range. With gap 100 and 2 series it is 1/6, so Min 0 and Max 5 give
			// StartIndex 0 and VisibleCount 5 when a series has at least 5 points.
			double onePoint = 1.0 / (2 * ((barGapRatio / 100) + SeriesCount));
			StartIndex = (int)Math.Max(0.0, Math.Ceiling(Layer.AxisX.Min - onePoint));
			VisibleCount = Math.Min((int)Math.Floor(Layer.AxisX.Max + onePoint), maxSeries) - StartIndex;
			if (VisibleCount <= 0)
			{
				return;
			}
			// Twice the world distance between values StartIndex+0.5 and StartIndex+1, which is
			// one category's width. Width 60, gap 100 and 2 series give BarWidth 20 and
			// GroupOffset 10, centring the 40-unit cluster.
			float wWeight = 2 * (Layer.AxisX.ToWorldFromValue((StartIndex + 1)) - Layer.AxisX.ToWorldFromValue(StartIndex + 0.5));
			BarWidth = wWeight / ((barGapRatio / 100) + SeriesCount);
			GroupOffset = (wWeight - BarWidth * SeriesCount) / 2;
			BaseLine = Layer.AxisY.ToWorldFromValue(getHoleValue(HoleValue, Layer.AxisX, Layer.AxisY));
		}
		/// <summary>
		/// An explicit HoleValue wins over the axis-based defaults below.
		/// </summary>
		public static double getHoleValue(double propHoleValue, ChartAxis axisX, ChartAxis axisY)
		{
			if (double.IsNaN(propHoleValue))
			{
				if (!axisX.hasOuterLabels)
				{
					// hole value relates to yAxis
					return axisY.Min;
				}
				return axisX.Position; // hole value relates to xAxis
			}
			return propHoleValue;
		}
		protected virtual void FinishDraw()
		{
		}
		/// <summary>
		/// Places point at the value's end of the bar, whichever side of the base line that is.
		/// Returns false when the bar is under 4 units tall or the bar width is under 4.
		/// </summary>
		protected virtual bool GetBarBounds(ChartSeries2 p, int grIndex, int index, ref RectangleF axisBounds, ref PointF point)
		{
			AggregatableSeriesData dataProvider = p.Series;
			float bottom = BaseLine;
			float top = Layer.AxisY.ToWorldFromValue(dataProvider[index]);
			// The swap keeps bottom at or below top so the height is non-negative; upDirection
			// records that the value's world Y lies below the base line.
			bool upDirection = bottom > top;
			if (upDirection)
			{
				float temp = bottom;
				bottom = top;
				top = temp;
			}
			float left, right;
			Layer.AxisX.GetPointBounds(index, out left, out right);
			// Each series in the cluster shifts right by one bar width: left 0, grIndex 1,
			// BarWidth 20 and GroupOffset 10 give X 30.
			axisBounds = new RectangleF(
				left + BarWidth * grIndex + GroupOffset, bottom,
				BarWidth, top - bottom);
			// Bars are clipped to the axis world extent, and width never goes below 0. With
			// WorldX1 at 35, the bar above becomes X 35 with width 15.
			float extLeft = Layer.AxisX.WorldX1 - axisBounds.Left;
			if (extLeft > 0)
			{
				axisBounds.X += extLeft;
				axisBounds.Width = Math.Max(0.0f, axisBounds.Width - extLeft);
			}
			float extRight = axisBounds.Right - Layer.AxisX.WorldX2;
			if (extRight > 0)
			{
				axisBounds.Width = Math.Max(0.0f, axisBounds.Width - extRight);
			}
			point = new PointF(
				axisBounds.X + axisBounds.Width / 2, upDirection ? axisBounds.Top : axisBounds.Bottom);
			return !(Math.Abs(axisBounds.Height) < 4 || BarWidth < 4);
		}
		public float BarGapRatio
		{
			get { return this.barGapRatio; }
			// A negative ratio clamps to 0, which means no gap.
			set { this.barGapRatio = Math.Max(0, value); }
		}
	}

	/// <summary>
	/// Pairs a built shape with its series and point index, used for the mouse handler scope, and
	/// with the anchor point used for depth sorting.
	/// </summary>
	internal sealed class ShapeItem
	{
		public readonly SceneItem Shape;
		public readonly ChartSeries2 SeriesView;
		public readonly int ItemIndex;
		public readonly PointF Center;
		public ShapeItem(SceneItem shape, ChartSeries2 seriesView, int itemIndex, PointF center)
		{
			this.Shape = shape;
			this.SeriesView = seriesView;
			this.ItemIndex = itemIndex;
			this.Center = center;
		}
		internal sealed class ObserverDistanceComparer : IComparer
		{
			private readonly Vector3d observerPosition;
			public ObserverDistanceComparer(Vector3d observerPosition, bool swapXY)
			{
				this.observerPosition = observerPosition;
				if (swapXY)
				{
					float temp = this.observerPosition.X;
					this.observerPosition.X = this.observerPosition.Y;
					this.observerPosition.Y = temp;
				}
			}

			/// <summary>
			/// The same object gives 0, and a non-ShapeItem sorts before anything. Otherwise the
			/// item farther from the observer along X comes first, and Y distance breaks ties.
			/// </summary>
			public int Compare(object obj1, object obj2)
			{
				ShapeItem details1 = obj1 as ShapeItem;
				ShapeItem details2 = obj2 as ShapeItem;
				if (obj1 == obj2)
				{
					return 0;
				}
				else if (details1 == null)
				{
					return -1;
				}
				else if (details2 == null)
				{
					return 1;
				}
				int rc = Math.Abs(details2.Center.X - this.observerPosition.X).CompareTo(Math.Abs(details1.Center.X - this.observerPosition.X));
				if (rc == 0)
				{
					rc = Math.Abs(details2.Center.Y - this.observerPosition.Y).CompareTo(Math.Abs(details1.Center.Y - this.observerPosition.Y));
				}
				return rc;
			}
		}
	}
}
