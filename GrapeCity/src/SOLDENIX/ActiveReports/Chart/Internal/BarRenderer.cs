using System;
using System.Collections;
using System.Drawing;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
namespace GrapeCity.ActiveReports.Chart.Internal
{
	#region Bar

	/// <summary>
	/// Represents the object that draws the bar chart.
	/// </summary>
	internal class BarRenderer : UpDownRendererBase, IScalable
	{
		#region Initializing

		private float widthRatio = 0.9f;

		/// <summary>
		/// Initializes a new object for internal use.
		/// </summary>
		protected BarRenderer(LabelLayer map, bool sqrt) : base(map, sqrt)
		{
		}
		
		/// <summary>
		/// Creates a new instance of the <see cref="BarRenderer"/> class.
		/// </summary>
		/// 
		/// <param name="map">
		/// The <see cref="LabelLayer"/> object that defines the coordinate axes system and controls
		/// conversion of coordinate tuples from chart space to device space.
		/// </param>
		public BarRenderer(LabelLayer map) : base(map, false)
		{
		}

		#endregion

		#region Drawing

		/// <summary>
		/// See the base class for more details.
		/// </summary>
		protected override void DrawSeries(GraphicsStateBase g, SeriesDescriptor series, int seriesIndex, ref PointLayout markerLocations)
		{
			int xCount = series.Data.Count;
			ArrayList items = new ArrayList();
			int i1;
			int i2;
			// GetPadding yields the first visible category (i1) and a span (i2). A negative start
			// is folded into the span, so drawing begins at category 0 and the span shrinks by the
			// part that lay before it.
			Model.HorizontalAxis.GetPadding(out i1, out i2);
			if (i1 < 0)
			{
				i2 += i1;
				i1 = 0;
			}
			// This is the number of segments. Each segment reads dp[index + 1], so index + 1 is
			// capped at xCount - 1. For example, xCount 10, i1 2 and i2 20 give min(20, 7) = 7
			// segments, reading values 2 through 9.
			int x = Math.Min(i2, xCount - 1 - i1);
			// With no segment to draw, the series gets no shapes and no marker locations.
			if (x < 1)
			{
				return;
			}

			IGridSource dp = series.Data;
			float currentY = (float)dp[i1];
			
			// Slot 0 of the marker row is marked empty because the first value starts the first
			// segment and has no bar of its own. DrawItem skips empty locations.
			markerLocations.SetPoint(seriesIndex, 0, Point.Empty);

			// dt and du carry the lower and upper ends of the previous segment. Each step compares
			// the next value against du to pick the direction, then moves the ends.
			float dt = currentY;
			float du = currentY;

			// Draw the bar chart with swing direction
			for (int x2 = 0; x2 < x; x2++)
			{
				int index = i1 + x2;
				float nextY = (float)dp[index + 1];
				Direction direction;
				// Only a strict rise above du counts as an upswing. An equal value is treated as a
				// downswing.
				if (nextY > du)
				{
					direction = Direction.Upswing;
					dt = du;
					du = nextY;
				}
				else
				{
					direction = Direction.Downswing;
					du = dt;
					dt = nextY;
				}

				// Get coordinates
				float x4, x5;
				Model.HorizontalAxis.GetOffsets(index, out x4, out x5);
				// The bar is centred in its category slot. For offsets 100 and 140 with a ratio of
				// 0.9, rx = 100 + 40 * 0.1 / 2 = 102 and the width is 36.
				float rx = x4 + (x5 - x4) * (1 - widthRatio) / 2;
				float ry = (x5 - x4) * widthRatio;

				// Convert data values to device coordinates
				float y1 = Model.VerticalAxis.ValueToPosition(dt);
				// The height is the device distance between the two ends. Its sign follows the
				// vertical axis direction, so it can be negative.
				float y3 = Model.VerticalAxis.ValueToPosition(du) - y1;
				RectangleF r = new RectangleF(rx, y1, ry, y3);

				// Draw the part of a bar as a rectangle
				ShapeBase2 rInfo = CreateBarElement(r, direction, series.Style);

				if (rInfo != null)
				{
					rInfo.MouseHandler = series.MouseHandler;
					// The shape is tied to the value at the end of the segment, which matches
					// marker slot x2 + 1.
					rInfo.PointIndex = index + 1;
					items.Add(rInfo);
				}

				// The marker sits at the centre of the segment's rectangle, one slot after the
				// segment's start.
				markerLocations.SetPoint(seriesIndex, x2 + 1, new PointF(rx + ry / 2, y1 + y3 / 2));
			}

			// Items are sorted for this graphics state before they are drawn as one collection.
			SortItems(items, g);
			g.DrawCollection(items);

			Model.HorizontalAxis.GetOffsets(firstIndex, out float xa, out float xb);
			float gapSize = (xb - xa) * widthRatio;
			Vector3 gap = g.FirstVector + g.CrossVector * gapSize / 2;
			g.SetVectors(gap, g.SecondVector, g.ThirdVector);
		}

		/// <summary>
		/// Makes the data point drawer object depends on whether the chart elements are chopped.
		/// </summary>
		protected virtual ShapeBase2 CreateBarElement(RectangleF g, Direction dir, ElementStyle style)
		{
			GridStyle fl = style as GridStyle;
			// Falling segments use MinorBackdrop and rising ones use MajorBackdrop. GetLegendItems
			// lists them in the same pairing.
			return new RectanglePath(fl.Axis, dir == Direction.Downswing ? fl.MinorBackdrop : fl.MajorBackdrop, g);
		}
		
		/// <summary>
		/// See the base class for more details.
		/// </summary>
		public override LegendMarker[] GetLegendItems(SeriesDescriptor series)
		{
			GridStyle fq = series.Style as GridStyle;
			// The first legend entry uses the rising fill and the second the falling fill.
			return CreateLegendEntries(StdLegendMarkers.Bar, fq.Axis, new BackdropElement(fq.MajorBackdrop),
			StdLegendMarkers.Bar, fq.Axis, new BackdropElement(fq.MinorBackdrop), SeriesRenderer.GetSeriesName(series));
		}

		#endregion

		#region Features

		/// <summary>
		/// Gets or sets the width of the bars relative to the interval on the category axis, as a percentage.
		/// </summary>
		/// 
		/// <returns>
		/// The actual value of the bar width. The default value is 90%.
		/// The minimum value is 0%, and the maximum value is 100%.
		/// Any value outside this range is set to the closest limit.
		/// </returns>
		public float GapWidthPercent
		{
			get
			{
				return widthRatio * 100;
			}
			set
			{
				// Percent is stored as a 0..1 ratio and clamped. For example, 150 is stored as 1
				// and -5 is stored as 0.
				widthRatio = Math.Min(Math.Max(0, value / 100), 1);
			}
		}

		#endregion
	}

	#endregion

	#region BarChopped

	/// <summary>
	/// Represents the object that draws the chopped bar chart.
	/// </summary>
	internal sealed class BackdropBarRenderer : BarRenderer
	{
		#region Initializing

		/// <summary>
		/// Creates a new instance of the <see cref="BackdropBarRenderer"/> class.
		/// </summary>
		/// 
		/// <param name="map">
		/// The <see cref="LabelLayer"/> object that defines the coordinate axes system and controls
		/// conversion of coordinate tuples from chart space to device space.
		/// </param>
		public BackdropBarRenderer(LabelLayer map) : base(map, true)
		{
		}

		#endregion

		#region Drawing

		/// <summary>
		/// See the base class for more details.
		/// </summary>
		protected override ShapeBase2 CreateBarElement(RectangleF g, Direction dir, ElementStyle style)
		{
			GridStyle fl = style as GridStyle;
			return new BarElement(g)
			{
				Backdrop = dir == Direction.Downswing ? fl.MinorBackdrop : fl.MajorBackdrop,
				Line = fl.Axis
			};
		}

		#endregion

		#region Drawing utilities

		/// <summary>
		/// Represents the object that draws the cropped rectangle data marker located on a plot.
		/// </summary>
		private sealed class BarElement : ShapeBase2, UpDownRendererBase.IPointSource
		{
			#region Features

			private RectangleF bounds;
			private PointF center;
			private Line line;
			private Backdrop backdrop;

			/// <summary>
			/// Gets or sets the backdrop used to fill the bar.
			/// </summary>
			public Backdrop Backdrop
			{
				get
				{
					return backdrop;
				}
				set
				{
					backdrop = value;
				}
			}
			
			/// <summary>
			/// Gets or sets the line used to outline the bar.
			/// </summary>
			public Line Line
			{
				get
				{
					return line;
				}
				set
				{
					line = value;
				}
			}

			/// <summary>
			/// Gets the center of the bar.
			/// </summary>
			public PointF Center
			{
				get
				{
					return center;
				}
			}

			#endregion

			#region Initializing

			/// <summary>
			/// Initializes a new instance of the <see cref="BarElement"/> class.
			/// </summary>
			public BarElement(RectangleF rc)
			{
				bounds = rc;
				// The centre is fixed at construction from the given rectangle, so it does not
				// follow later changes.
				center = new PointF(rc.X + rc.Width / 2, rc.Y + rc.Height / 2);
			}
			
			#endregion

			#region Drawing utilities

			/// <summary>
			/// See the base class for more details.
			/// </summary>
			protected override void ProcessRender(GraphicsStateBase by)
			{
				ShadedWallRenderer pa = new ShadedWallRenderer(Line, Backdrop, bounds)
				{
					Width = bounds.Width
				};
				// HalfWidth is set from the bounds width after the initializer.
				pa.HalfWidth = bounds.Width / 2;
				by.DrawObject(pa);
			}

			#endregion
		}

		#endregion
	}

	#endregion

	#region SeriesData

	/// <summary>
	/// Represents the object that cache the attributes of the current chart being drawn.
	/// </summary>
	internal class SeriesData : IDisposable
	{
		#region Features

		/// <summary>
		/// Gets points displayed in line and scatter charts.
		/// </summary>
		public ArrayList Items;
		
		/// <summary>
		/// Gets the graphics device object.
		/// </summary>
		public GraphicsStateBase context;
		
		/// <summary>
		/// The position of the segment lines of the stacked chart, as a percentage from 0 to 1.
		/// </summary>
        public float offset;
		
		/// <summary>
		/// Gets the zero-base number of a series.
		/// </summary>
		public int index;
		
		#endregion

		#region Initializing

		/// <summary>
		/// Creates a new instance of the <see cref="SeriesData"/> class.
		/// </summary>
		public SeriesData() : base()
		{
			Items = new ArrayList();
		}

		#endregion

		#region Destructing

		/// <summary>
		/// Releases resources.
		/// </summary>
		public void Dispose()
		{
			// After Dispose, Items is null, so any further use of Items throws.
			Items.Clear();
			Items = null;
		}
		
		#endregion
	}

	#endregion

	#region MarkerLocations

	/// <summary>
	/// Represents entries in the <see cref="SeriesData.Items"/> collection as objects.
	/// </summary>
	internal class PointLayout
	{
		#region Features
		
		/// <summary>
		/// Represents a data marker location. Dimensionality = [seriesLength][numOfPointsInSeries].
		/// </summary>
		protected PointF[][] points;

		private readonly LabelLayer layer;
		private float distance;
		private int barCount;

		private ArrayList seriesList;
		private bool reversed;

		#endregion

		#region Initializing

		/// <summary>
		/// Creates a new instance of the <see cref="PointLayout"/> class.
		/// </summary>
		/// <param name="map">Chart space to device space conversion object.</param>
		/// <param name="distance">Marker size.</param>
		/// <param name="barPointNums">Chart count.</param>
		/// <param name="revese">Indicates whether a falling series.</param>
		public PointLayout(LabelLayer map, float distance, int barPointNums, bool revese)
		{
			layer = map;
			this.distance = distance;
			barCount = barPointNums;
			reversed = revese;
		}
		
		#endregion

		#region Drawing
		
		/// <summary>
		/// Sets the series to draw.
		/// </summary>
		/// 
		/// <param name="series">
		/// The series to draw.
		/// </param>
		public void SetItems(IEnumerable series)
		{
			seriesList = new ArrayList();
			foreach (SeriesDescriptor item in series)
			{
				seriesList.Add(item);
			}
		}

		/// <summary>
		/// Makes the next series become to draw.
		/// </summary>
		public void AddItem(SeriesDescriptor series)
		{
			// The list is created lazily, so AddItem works even if SetItems was never called.
			if (seriesList == null)
			{
				seriesList = new ArrayList();
			}
			seriesList.Add(series);
		}

		/// <summary>
		/// Allocates memory for data related to a data marker.
		/// </summary>
		public void AllocatePoints(int seriesCount, int pointCount)
		{
			// SetPoint and DrawItems index into this array, so it must be allocated before
			// drawing. Every series gets a row of pointCount slots, all starting as PointF.Empty.
			points = new PointF[seriesCount][];
			int exponent = 0;
			
			while (exponent < seriesCount)
			{
				points[exponent] = new PointF[pointCount];
				exponent++;
			}
		}

		/// <summary>
		/// Releases information the data marker was using.
		/// </summary>
		public void ClearPoints()
		{
			points = null;
		}

		/// <summary>
		/// Sets the location of a data marker.
		/// </summary>
		public void SetPoint(int si, int pi, PointF pt)
		{
			points[si][pi] = pt;
		}

		/// <summary>
		/// Resets the location of a data marker.
		/// </summary>
		public void ResetPoint(int si, int pi)
		{
			SetPoint(si, pi, PointF.Empty);
		}

		/// <summary>
		/// Draws the series.
		/// </summary>
		protected void DrawItems(GraphicsStateBase g)
		{
			int i;
			int last;

			// When reversed, series are drawn from last to first. points[i] still pairs with
			// seriesList[i], so both must be filled in the same order.
			if (reversed)
			{
				i = seriesList.Count - 1;
				last = -1;
			}
			else
			{
				i = 0;
				last = seriesList.Count;
			}
			
			while (i != last)
			{
				SeriesDescriptor series = (SeriesDescriptor)seriesList[i];
				DrawItem(g, series, points[i]);

				if (reversed)
				{
					i--;
				}
				else
				{
					i++;
				}
			}
		}

		/// <summary>
		/// Draws a data marker.
		/// </summary>
		protected void DrawItem(GraphicsStateBase g, SeriesDescriptor series, PointF[] markerPoints)
		{
			// On a non-numeric axis, marker slot i maps to data point start + i, where start is
			// the axis minimum truncated to an integer. A negative minimum is treated as 0.
			int start = layer.HorizontalAxis is NumericAxis ? 0 : (int)layer.HorizontalAxis.ActualMinimum;
			if (start < 0)
			{
				start = 0;
			}
			
			// This stops at whichever runs out first, the slots or the remaining points. For
			// example, 8 slots, 10 points and start 4 give 6 markers.
			int count = Math.Min(markerPoints.Length, series.Data.Count - start);
			
			for (int i = 0; i < count; ++i)
			{
				int index = start + i;
				
				// Get a sample marker
				SeriesMarker cq = series.Options[index].Marker;
				if (cq == null)
				{
					cq = series.MarkerKind;
				}

				// Empty locations are skipped, so unset or reset slots draw nothing.
				if (cq != null && markerPoints[i] != Point.Empty)
				{
					// The label bounds cover the whole plot area in device units.
					cq.Label.Bounds = new RectangleF(0, 0, layer.HorizontalAxis.Length, layer.VerticalAxis.Length);
					using (new ChartHelpers.MouseHandlerScope(series.MouseHandler, g, index))
					{
						// InvertedY is set on the shared marker fill before every draw.
						cq.Fill.BackdropSource.InvertedY = true;
						cq.Draw(g, markerPoints[i], layer.FormatLabel(series, index, cq.Label.Format));
					}
				}
			}
		}

		/// <summary>
		/// Draws data markers.
		/// </summary>
		public void Draw(GraphicsStateBase g)
		{
			// The origin depth is layer.Position scaled by barCount, and the axes supply the
			// drawing directions. UseMapper must be on before markers are drawn.
			g.SetVectors(new Vector3(0, 0, layer.Position * barCount),
			layer.HorizontalAxis.Orientation, layer.VerticalAxis.Orientation);
			g.UseMapper = true;
			DrawItems(g);
		}

		#endregion
	}

	#endregion
}
