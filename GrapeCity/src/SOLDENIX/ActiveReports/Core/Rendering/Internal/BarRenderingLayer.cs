/*
 * Draws bar and bubble series onto a Viewport3D. For bars, Draw first runs ComputeBarLayout, which
 * fills the shared fields FirstItemIndex, VisibleItemCount, VisibleSeriesCount, BarWidth and
 * BarSkip. It then asks the subclass CreateBarShape for one shape per non-null point, and that
 * method reads those fields through ComputeBarBounds. The shapes are collected as PlacedShape
 * values, sorted by distance from the observer and drawn, and the markers come last.
 * BubbleRenderer.Draw reserves marker slots, sets per-series scaling fields that GetBubbleSize
 * reads, and has DrawBubbles draw each series' bubbles from largest to smallest.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Draw;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using Vector3d = GrapeCity.ActiveReports.Chart.Internal.Vector3d;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Serves as the base class for Bar chart rendering.
	/// </summary>
	internal abstract class BarSeriesRenderer : SeriesRenderer2, IPointWidthSettable
	{
		#region Members

		/// <summary>
		/// Index of the first category inside the X axis range, set by ComputeBarLayout; it keeps
		/// its previous value when ComputeBarLayout returns early.
		/// </summary>
		protected int FirstItemIndex;
		protected int VisibleItemCount;
		protected int VisibleSeriesCount;
		/// <summary>
		/// World width of one bar: the category cell width times PointWidth, shared out among the
		/// visible and additional series slots.
		/// </summary>
		protected float BarWidth;
		protected float BarSpacing;
		private float pointWidth;
		/// <summary>
		/// Gap left on each side of a category's group of bars, half of the cell width not covered
		/// by PointWidth.
		/// </summary>
		protected float BarSkip;
		/// <summary>
		/// Slot number given to this renderer's first series; it shifts every bar right by that
		/// many BarWidths.
		/// </summary>
		private int initSeriesNo;
		/// <summary>
		/// Extra slots added to the divisor of BarWidth, so bars leave room for series drawn by
		/// other renderers.
		/// </summary>
		private int additionalSeriesCount;
		public double HoleValue = double.NaN;

		#endregion Members

		#region Constructors

		/// <summary>
		/// By default the bars of one category cover 55% of its cell width.
		/// </summary>
		protected BarSeriesRenderer()
			: this(0.55f)
		{
		}

		protected BarSeriesRenderer(float pointWidth)
		{
			// Stored as given; only the PointWidth setter clamps.
			this.pointWidth = pointWidth;
		}

		#endregion Constructors

		#region Properties

		public int InitSeriesNo
		{
			get { return initSeriesNo; }
			set { initSeriesNo = value; }
		}

		public int AdditionalSeriesCount
		{
			get { return additionalSeriesCount; }
			set { additionalSeriesCount = value; }
		}

		public float PointWidth
		{
			get { return pointWidth; }
			// Clamped to [0, 20], so -1 becomes 0 and 25 becomes 20; a value above 1 makes BarSkip
			// negative.
			set { pointWidth = Math.Min(Math.Max(0f, value), 20f); }
		}

		#endregion Properties

		#region Methods

		/// <summary>
		/// Creates the shape of one bar.
		/// </summary>
		protected abstract void CreateBarShape(SeriesView sview, int initSeriesNo, int dataIndex, out Drawable fig, out PointF center);

		/// <summary>
		/// Draws a bar chart.
		/// </summary>
		/// <param name="gr">The <see cref="Viewport3D" /> object.</param>
		public override void Draw(Viewport3D gr)
		{
			// Must run first, because CreateBarShape and ComputeBarBounds read the layout fields
			// it sets.
			ComputeBarLayout(gr);

			if (VisibleItemCount == 0 || VisibleSeriesCount == 0)
				return;

			var drawItems = new List<PlacedShape>();
			// The slot number rises once per series that has points; series skipped by the
			// continue below take no slot.
			int seriesNo = InitSeriesNo;
			foreach (SeriesView sview in GetFilteredSeriesColl())
			{
				if (sview.Series == null || sview.Series.Count == 0)
					continue;

				// Keeps j inside the series: with 10 points, FirstItemIndex 8 and VisibleItemCount
				// 5, only indices 8 and 9 are drawn; a negative count runs no iterations.
				int count = Math.Min(sview.Series.Count - FirstItemIndex, VisibleItemCount);

				for (int i = 0; i < count; i++)
				{
					int j = FirstItemIndex + i;
					if (!sview.Series.IsNull(j))
					{
						PointF center;
						Drawable fig;
						CreateBarShape(sview, seriesNo, j, out fig, out center);
						// Marker slots are relative to InitSeriesNo and FirstItemIndex, and are
						// set even when no shape is produced.
						SetMarkerPosition(seriesNo - InitSeriesNo, i, center);

						if (fig != null)
							drawItems.Add(new PlacedShape(fig, sview, j, center));
					}
				}

				seriesNo++;
			}
			// When the X axis runs along Y, the comparer swaps the observer's X and Y so it
			// compares in the same coordinates as the bar centers.
			var axisXDirectionIsY = Layer.AxisX.AxisDirection == AxisDirection.Y; // swap back for swapped axes
			// Sorted farthest first, so nearer bars are painted over farther ones.
			drawItems.Sort(new PlacedShape.Comparer(gr.GetObserverPoint(), axisXDirectionIsY));

			foreach (var data in drawItems)
			{
				// The scope links the drawn shape to its series' mouse handler and item index
				// while it is drawn.
				using (new ControlMouseScope(data.SeriesView.ControlMouseHandler, gr, data.ItemIndex))
				{
					gr.Draw(data.Shape);
				}
			}

			// Markers are drawn after every bar so that they stay on top.
			DrawMarkers(gr, this.Layer);
		}

		/// <summary>
		/// Overrides the base class method.
		/// </summary>
		/// <param name="sview">A <see cref="SeriesView" /> object.</param>
		public override LegendItemBase[] CreateLegendItems(SeriesView sview)
		{
			return CreateLegendMarkers(sview, StdLegendMarkers.Bar);
		}

		/// <summary>
		/// Overrides the base class method.
		/// </summary>
		public override int SeriesIndex(SeriesIndexes forWhom)
		{
			// Count maps to 1, Value and YValue map to slot 0, and any other request yields -1.
			int recievedSeriesIndex = -1;
			switch (forWhom)
			{
				case SeriesIndexes.Count:
					recievedSeriesIndex = 1;
					break;
				case SeriesIndexes.Value:
				case SeriesIndexes.YValue:
					recievedSeriesIndex = 0;
					break;
			}

			return recievedSeriesIndex;
		}

		/// <summary>
		/// Determines the first displayed item and the number of displayed items and visible series,
		/// and calculates the bar width and skip, which are necessary for drawing.
		/// </summary>
		/// <param name="gr">The <see cref="Viewport3D" /> object.</param>
		protected virtual void ComputeBarLayout(Viewport3D gr)
		{
			int minDispCategory = 0;
			int dispCategoryCount = 0;
			VisibleSeriesCount = 0;

			// dispCategoryCount becomes the length of the longest visible series; ClipRange then
			// narrows the start and count to the X axis range.
			foreach (SeriesView sview in Layer.SeriesViews)
			{
				if (sview.Visible)
				{
					// Every visible view counts, including one with no points, so it still takes a
					// share of the category width.
					VisibleSeriesCount++;
					dispCategoryCount = Math.Max(dispCategoryCount, sview.Series == null ? 0 : sview.Series.Count);
				}
			}

			if (VisibleSeriesCount == 0)
				return;

			SeriesLayerBase.ClipRange(ref minDispCategory, ref dispCategoryCount, Layer.AxisX);

			if (dispCategoryCount <= 0)
				return;
			FirstItemIndex = minDispCategory;
			VisibleItemCount = dispCategoryCount;

			var oneCategoryWidth = Layer.AxisX.CellWidth;
			// Example: a cell width of 100, PointWidth 0.55 and two series give BarWidth 27.5 and
			// BarSkip 22.5, so the bars span 22.5 to 77.5 within the cell.
			BarWidth = oneCategoryWidth * PointWidth / (VisibleSeriesCount + AdditionalSeriesCount);
			BarSkip = oneCategoryWidth * (1 - PointWidth) / 2;
		}

		/// <summary>
		/// Gets a count of visible series of a chart.
		/// </summary>
		public int SeriesCount
		{
			get
			{
				// Recounted on every access, unlike VisibleSeriesCount, which ComputeBarLayout
				// caches.
				return Layer.SeriesViews.Cast<SeriesView>().Count<SeriesView>(sview => sview.Visible);
			}
		}


		public static double getHoleValue(double holeValue, Axis2 axisX, Axis2 axisY)
		{
			// A NaN hole value falls back to the Y axis minimum; any other value is returned
			// unchanged.
			return (double.IsNaN(holeValue)) ? axisY.Min : holeValue;
		}

		protected virtual bool ComputeBarBounds(SeriesView sview, int initSeriesNo, int dataIndex, ref RectangleF rect, ref PointF center)
		{
			var series = sview.Series;
			// The bar runs from the Y axis hole value to the point's value, both converted to
			// world coordinates.
			float holeValue = Layer.AxisY.ToWorldFromValue(Layer.AxisY.HoleValue);
			float val2 = Layer.AxisY.ToWorldFromValue(series[dataIndex]);
			// When the base lies above the value, the two are swapped so the rectangle height is
			// never negative; inverted records which end holds the value.
			bool inverted = holeValue > val2;
			if (inverted) // swap values
			{
				float tmp = holeValue;
				holeValue = val2;
				val2 = tmp;
			}
			float xPos1, xPos2;
			Layer.AxisX.GetPointBounds(dataIndex, out xPos1, out xPos2);
			// Example: with xPos1 200, BarWidth 27.5, slot 1 and BarSkip 22.5, the bar starts at
			// 250.
			rect = new RectangleF(xPos1 + BarWidth * initSeriesNo + BarSkip, holeValue, BarWidth, val2 - holeValue);
			// A bar that starts left of WorldX1 is moved right and narrowed by the overhang, but
			// its width never drops below 0.
			float barleft = Layer.AxisX.WorldX1 - rect.Left;
			if (barleft > 0f)
			{
				rect.X += barleft;
				rect.Width = Math.Max(0, rect.Width - barleft);
			}
			// A bar that ends past WorldX2 is narrowed by the overhang, again not below 0.
			barleft = rect.Right - Layer.AxisX.WorldX2;
			if (barleft > 0f)
			{
				rect.Width = Math.Max(0, rect.Width - barleft);
			}
			// The anchor is the horizontal middle at the value end of the bar: Top when inverted,
			// otherwise Bottom.
			center = new PointF(rect.X + rect.Width / 2.0f, inverted ? rect.Top : rect.Bottom);
			// True only when both the bar height and BarWidth are at least 80; CreateBarShape uses
			// this only to decide whether to draw the border.
			return !(Math.Abs(rect.Height) < 80f || BarWidth < 80f);
		}

		#endregion Methods
	}

	/// <summary>
	/// Holds a bar shape with its series view, item index and anchor, for the depth sort and for
	/// mouse mapping during drawing.
	/// </summary>
	internal struct PlacedShape
	{
		public readonly Drawable Shape;
		public readonly SeriesView SeriesView;
		public readonly int ItemIndex;
		public readonly PointF Center;

		public PlacedShape(Drawable shape, SeriesView seriesView, int itemIndex, PointF center)
		{
			Shape = shape;
			SeriesView = seriesView;
			ItemIndex = itemIndex;
			Center = center;
		}

		public class Comparer : IComparer<PlacedShape>
		{
			/// <summary>
			/// a is the observer point and b is the swapped-axes flag from Draw.
			/// </summary>
			public Comparer(Vector3d a, bool b)
			{
				centerPoint = a;
				if (b == true)
				{
					var temp = centerPoint.X;
					centerPoint.X = centerPoint.Y;
					centerPoint.Y = temp;

				}
			}

			public int Compare(PlacedShape a, PlacedShape b)
			{
				// The same shape instance, including two nulls, compares equal; a null shape sorts
				// first.
				if ((object)a.Shape == (object)b.Shape) return 0;
				if (a.Shape == null) return -1;
				if (b.Shape == null) return 1;

				// A larger X distance from the observer sorts first. With the observer at X 0, a
				// center at -30 comes before one at 10; ties are settled by Y distance, and Z is
				// not compared.
				int ret = Math.Abs(b.Center.X - centerPoint.X).CompareTo(Math.Abs(a.Center.X - centerPoint.X));

				if (ret == 0)
				{
					ret = Math.Abs(b.Center.Y - centerPoint.Y).CompareTo(Math.Abs(a.Center.Y - centerPoint.Y));

				}
				return ret;
			}

			private readonly Vector3d centerPoint;
		}
	}

	/// <summary>
	/// Represents a rendering layer for the Bar chart.
	/// </summary>
	internal class RectangleBarRenderer : BarSeriesRenderer
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="RectangleBarRenderer" /> class.
		/// </summary>
		public RectangleBarRenderer()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RectangleBarRenderer" /> class.
		/// </summary>
		/// <param name="pointWidth">The <see cref="System.Single" /> object, which represents the point width.</param>
		public RectangleBarRenderer(float pointWidth)
			: base(pointWidth)
		{
		}

		#endregion Constructors

		#region Methods

		public override bool ClippingRequired
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Overrides the base class method.
		/// </summary>
		protected override void CreateBarShape(SeriesView sview, int initSeriesNo, int dataIndex, out Drawable fig, out PointF center)
		{
			// A point whose style is not a BorderedSeriesStyle gets no fill and no border, so it
			// yields no shape.
			BorderedSeriesStyle sheet = sview.Point[dataIndex].SeriesStyle as BorderedSeriesStyle;
			RectangleF rect = RectangleF.Empty;
			PointF barCenter = PointF.Empty;
			bool drawBar = ComputeBarBounds(sview, initSeriesNo, dataIndex, ref rect, ref barCenter);
			bool drawBorder = sheet != null && !GeometryHelper.LineIsNullOrInvisible(sheet.BorderLine);
			// The border is drawn only when the line is visible and ComputeBarBounds reports a
			// large enough bar.
			Pen2 borderLine = (drawBar && drawBorder) ? sheet.BorderLine : null;

			BackdropFill fillParameters = null;
			// The fill is fitted to this bar's rectangle, and only when the bar has a positive
			// height.
			if (sheet != null && sheet.Backdrop != null && rect.Height > 0)
			{
				fillParameters = sheet.Backdrop.GraphicsBackdrop;
				fillParameters.IsFitRequested = true;
				fillParameters.FitToRectangle(rect);
			}

			// A shape is created when there is a fill, a border or both.
			if (fillParameters != null || borderLine != null)
			{
				fig = new RectangleShape(borderLine, fillParameters, rect);
				center = barCenter;
				return;
			}

			// With no shape, Draw adds nothing for this point and gets an empty anchor.
			fig = null;
			center = PointF.Empty;
		}

		#endregion Methods
	}

	internal sealed class BarShapeRenderer : BarSeriesRenderer
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="BarShapeRenderer" /> class with a default size of point.
		/// </summary>
		public BarShapeRenderer()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="BarShapeRenderer" /> class.
		/// </summary>
		/// <param name="pointWidth">The <see cref="System.Single" /> object, which represents the point width.</param>
		public BarShapeRenderer(float pointWidth) : base(pointWidth)
		{
		}

		#endregion Constructors

		#region Overridden methods

		/// <summary>
		/// Overrides the base class method.
		/// </summary>
		/// <param name="sview">A <see cref="SeriesView" /> object.</param>
		/// <param name="initSeriesNo">The number of a current series.</param>
		/// <param name="dataIndex">The chart point index.</param>
		/// <param name="fig">The created shape.</param>
		/// <param name="center">The anchor point of the bar.</param>
		protected override void CreateBarShape(SeriesView sview, int initSeriesNo, int dataIndex, out Drawable fig, out PointF center)
		{
			BorderedSeriesStyle sheet = sview.Point[dataIndex].SeriesStyle as BorderedSeriesStyle;
			RectangleF rect = RectangleF.Empty;
			PointF barCenter = PointF.Empty;
			bool drawBar = ComputeBarBounds(sview, initSeriesNo, dataIndex, ref rect, ref barCenter);
			bool drawBorder = sheet != null && !GeometryHelper.LineIsNullOrInvisible(sheet.BorderLine);
			Pen2 borderLine = (drawBar && drawBorder) ? sheet.BorderLine : null;

			BackdropFill fillParameters = null;
			// Unlike RectangleBarRenderer, this only requests fitting and does not call
			// FitToRectangle here.
			if (sheet != null)
			{
				if (sheet.Backdrop != null && rect.Height > 0)
				{
					fillParameters = sheet.Backdrop.GraphicsBackdrop;
					fillParameters.IsFitRequested = true;
				}
			}

			// && binds before ||, so the point is skipped when it has neither fill nor border, or
			// when the bars have no width.
			if (fillParameters == null && borderLine == null || BarWidth < float.Epsilon)
			{
				// The slot indices match the ones Draw uses for this point, and the marker is
				// placed at an empty point.
				SetMarkerPosition(initSeriesNo - InitSeriesNo, dataIndex - FirstItemIndex, PointF.Empty);
				fig = null;
				center = PointF.Empty;
				return;
			}

			var pStyle = sheet as BarSeriesStyle;
			// A plain box is used when there is no BarSeriesStyle or when its BarType is Bar.
			if (UseSimpleBarShape(pStyle))
			{
				float depthPct = 100;
				if (pStyle != null)
				{
					depthPct = pStyle.DepthPct;
				}

				// The depth is in world units: a bar 20 wide with DepthPct 50 is 10 deep, and
				// OffsetZ 5 centers it on the drawing plane.
				var prismRect = new Box3D(borderLine, fillParameters, rect);
				prismRect.Depth = rect.Width * depthPct / 100;
				prismRect.OffsetZ = prismRect.Depth / 2;
				fig = prismRect;
			}
			else if (pStyle.BarType == default(BarStyle) || pStyle.BarType == BarStyle.Pyramid || pStyle.BarType == BarStyle.Custom)
			{
				// pStyle is non-null here; the default style, Pyramid and Custom become a
				// PyramidShape, and any other type becomes a Cone3D.
				fig = CreateComplexFigureDefine(pStyle, rect, fillParameters, borderLine);
			}
			else
			{
				fig = CreateComplexFigure(pStyle, rect, fillParameters, borderLine);
			}

			center = barCenter;
		}

		private Drawable CreateComplexFigureDefine(BarSeriesStyle sheet, RectangleF rect, BackdropFill fillParameters, Pen2 borderLine)
		{
			var cylinder = new PyramidShape(borderLine, fillParameters, rect);
			int sideCount;
			float customAngleDegrees;
			// Custom takes its side count and rotation from the style; every other type uses 4
			// sides turned 45 degrees.
			if (sheet.BarType == BarStyle.Custom)
			{
				sideCount = sheet.VertexNumber;
				customAngleDegrees = sheet.RotationAngle;
			}
			else
			{
				sideCount = 4;
				customAngleDegrees = 45.0f;
			}

			cylinder.TopRadiusFactor = GetSpreadingFactor(sheet);
			// Depth is a fraction here (50 becomes 0.5), while the box depth above is in world
			// units.
			cylinder.Depth = sheet.DepthPct / 100f;
			cylinder.VertexCount = sideCount;
			// Converts degrees to radians, so 45 becomes about 0.785.
			cylinder.RotationAngle = (float)Math.PI * customAngleDegrees / 180;
			return cylinder;
		}

		private Drawable CreateComplexFigure(BarSeriesStyle sheet, RectangleF rect, BackdropFill fillParameters, Pen2 borderLine)
		{
			var cone = new Cone3D(borderLine, fillParameters, rect);
			cone.TopRadiusFactor = GetSpreadingFactor(sheet);
			cone.Depth = sheet.DepthPct / 100f;
			return cone;
		}
		/// <summary>
		/// Pyramid gives 0, Cone and Custom give BarTopPer / 100 (40 becomes 0.4), and every other
		/// type gives 1.
		/// </summary>
		private static float GetSpreadingFactor(BarSeriesStyle sheet)
		{
			int factor;
			switch (sheet.BarType)
			{
				case BarStyle.Pyramid:
					factor = 0;
					break;
				case BarStyle.Cone:
				case BarStyle.Custom:
					factor = sheet.BarTopPer;
					break;
				default:
					factor = 100;
					break;
			}
			return factor / 100.0f;
		}

		private static bool UseSimpleBarShape(BarSeriesStyle sheet)
		{
			return (sheet == null || sheet.BarType == BarStyle.Bar);
		}
		#endregion Overridden methods
	}

	/// <summary>
	/// Represents a Layer object for the bubble chart.
	/// </summary>
	internal class BubbleRenderer : SeriesRenderer2
	{
		#region Nested types

		private sealed class BubbleList : IEnumerable
		{
			private readonly List<BubbleItem> items = new List<BubbleItem>();

			/// <summary>
			/// Walks firstIndex to lastIndex inclusive and keeps a point only when its Y is not
			/// empty and none of X, Y or size is null; a null Y series yields an empty list.
			/// </summary>
			internal static BubbleList CreateSorted(WrappedSeries allX, WrappedSeries allY, WrappedSeries allSize, int firstIndex, int lastIndex)
			{
				var list = new BubbleList();
				for (int i = firstIndex; i <= lastIndex; i++)
				{
					if (allY != null && !allY.IsEmpty(i))
					{
						if (!allX.IsNull(i) && !allY.IsNull(i) && !allSize.IsNull(i))
							list.items.Add(new BubbleItem(allX[i], allY[i], allSize[i], i));
					}
				}
				// Largest bubbles come first so smaller ones are drawn over them; equal sizes keep
				// index order.
				list.items.Sort(new BubbleSizeComparer());
				return list;
			}

			public IEnumerator GetEnumerator()
			{
				return items.GetEnumerator();
			}

			internal sealed class BubbleSizeComparer : IComparer<BubbleItem>
			{
				public int Compare(BubbleItem a, BubbleItem b)
				{
					// Sorts by size, largest first.
					int result = b.Size.CompareTo(a.Size);
					if (result != 0)
						return result;
					return a.ItemIndex.CompareTo(b.ItemIndex);
				}
			}
		}

		private struct BubbleItem
		{
			internal readonly double X;
			internal readonly double Y;
			internal readonly double Size;
			internal readonly int ItemIndex;

			internal BubbleItem(double x, double y, double size, int itemIndex)
			{
				this.X = x;
				this.Y = y;
				this.Size = size;
				this.ItemIndex = itemIndex;
			}
		}
		#endregion

		#region Constants

		private const double MIN_BUBBLE_SIZE = 1.0;

		#endregion Constants

		#region Members

		protected Axis2 XAxis;
		protected Axis2 YAxis;

		/// <summary>
		/// Set for each series in Draw and read by GetBubbleSize, so these fields are valid only
		/// while that series is drawn.
		/// </summary>
		private double multiplier = 1.0;
		private float maxBubbleSize;
		private double minBubbleSize;

		#endregion Members

		public override void Draw(Viewport3D gr)
		{
			XAxis = Layer.AxisX;
			YAxis = Layer.AxisY;

			IEnumerable seriesColl = GetFilteredSeriesColl();
			int visibleSeriesCount = 0, maxSeriesLength = 0;

			// The first pass only counts series and finds the longest item range, so
			// ReserveMarkers can size the marker table.
			foreach (SeriesView sViewX in seriesColl)
			{
				int seriesFrom, seriesTo;
				GetItemRange(sViewX, out seriesFrom, out seriesTo);
				maxSeriesLength = Math.Max(maxSeriesLength, seriesTo - seriesFrom + 1);
				++visibleSeriesCount;
			}
			ReserveMarkers(visibleSeriesCount, maxSeriesLength);

			int seriesNo = 0;

			foreach (SeriesView sViewX in seriesColl)
			{
				BubbleStyle style = sViewX.Style as BubbleStyle;
				if (style == null)
					style = new BubbleStyle((BorderedSeriesStyle)null, ChartMarker.MarkerType.Circle);
				// Example: world widths of 400 and 300 with a factor of 0.25 give a maximum bubble
				// size of 75.
				maxBubbleSize = Math.Min(XAxis.WorldWidth, YAxis.WorldWidth) * style.MaxBubbleSizeFactor;
				double maxPossibleBubbleValue = style.MaxValue;
				double minPossibleBubbleValue = style.MinValue;
				// A NaN style bound is replaced by the matching minimum or maximum of the value
				// series, slot 2.
				if (double.IsNaN(maxPossibleBubbleValue) || double.IsNaN(minPossibleBubbleValue))
				{
					WrappedSeries bubbleSeries = sViewX.SeriesSet[SeriesIndex(SeriesIndexes.Value)];
					double allmin, allmax;
					bubbleSeries.GetMinMax(out allmin, out allmax);
					if (double.IsNaN(maxPossibleBubbleValue))
						maxPossibleBubbleValue = allmax;
					if (double.IsNaN(minPossibleBubbleValue))
						minPossibleBubbleValue = allmin;
				}
				minBubbleSize = minPossibleBubbleValue;
				// Chosen so the largest value maps to maxBubbleSize: with 75 and a maximum value
				// of 37, the multiplier is 2 and the size is 2 × 37 + 1 = 75. Otherwise every
				// bubble is size 1.
				if (maxPossibleBubbleValue != 0.0 && maxBubbleSize > MIN_BUBBLE_SIZE)
				{
					multiplier = Math.Abs((maxBubbleSize - 1) / maxPossibleBubbleValue);
				}
				else
				{
					multiplier = 0.0;
				}
				DrawBubbles(gr, sViewX, seriesNo++);
			}

			DrawMarkers(gr, Layer);

			//clear memory handles
			XAxis = null;
			// The axes are set only for the length of Draw; DrawBubbles and GetBubbleSize rely on
			// them being set.
			YAxis = null;
		}

		/// <summary>
		/// Draws a bubble chart.
		/// </summary>
		/// <param name="gr">The <see cref="Viewport3D" /> object.</param>
		/// <param name="sview">A <see cref="SeriesView" /> object.</param>
		/// <param name="seriesNum">The number of a current series.</param>
		protected void DrawBubbles(Viewport3D gr, SeriesView sview, int seriesNum)
		{
			int firstIndex, lastIndex;

			GetItemRange(sview, out firstIndex, out lastIndex);
			if (lastIndex < firstIndex)
				return;

			WrappedSeries allX, allY, allSize;
			GetBubbleSeries(sview, out allX, out allY, out allSize);

			// One marker object is reused for every bubble, with its properties overwritten for
			// each item.
			ChartMarker g = new ChartMarker();
			g.Visible = true;
			// The marker draws in 3D whenever the plot area uses a non-default projection.
			g.Is3D = (Layer.PlotArea.Projection != default(ProjectionType));

			var ordered = BubbleList.CreateSorted(allX, allY, allSize, firstIndex, lastIndex);
			foreach (BubbleItem exactData in ordered)
			{
				BorderedSeriesStyle pointStyle = sview.Point[exactData.ItemIndex].SeriesStyle as BorderedSeriesStyle;
				BubbleStyle style = pointStyle as BubbleStyle;

				if (style == null)
					style = new BubbleStyle(pointStyle, ChartMarker.MarkerType.Circle);
				PointF loc = new PointF(XAxis.ToWorldFromValue(exactData.X), YAxis.ToWorldFromValue(exactData.Y));
				g.Type = style.BubbleShape;
				g.Line = style.BorderLine;
				g.Size = GetBubbleSize(exactData.Size);
				if (style.Backdrop != null)
					g.Backdrop = style.Backdrop.GraphicsBackdrop;
				// The marker sits half the bubble size away from the bubble center along Y, in a
				// slot relative to firstIndex.
				SetMarkerPosition(seriesNum, exactData.ItemIndex - firstIndex, new PointF(loc.X, loc.Y + g.Size / 2));
				using (new ControlMouseScope((IMouseHandler2)sview, gr, exactData.ItemIndex))
				{
					g.Draw(gr, loc, string.Empty, null);
				}
			}
		}

		protected float GetBubbleSize(double rawSize)
		{
			// The size is value * multiplier plus the minimal bubble size, then clamped to [1,
			// maxBubbleSize]. With a multiplier of 5 and a value of 4, the size is 21.
			double sizeValue = (float)rawSize * multiplier + MIN_BUBBLE_SIZE;
			sizeValue = Math.Min(maxBubbleSize, sizeValue);
			sizeValue = Math.Max(MIN_BUBBLE_SIZE, sizeValue);
			return (float)sizeValue;
		}
		/// <summary>
		/// Determines the index in the SeriesCollection of an SeriesSet corresponding to the SeriesIndex enum.
		/// </summary>
		/// <param name="forWhom">The <see cref="SeriesIndexes" /> object, which represents a series which is counting.</param>
		/// <returns>The <see cref="System.Int32" /> object, which represents a series index.</returns>
		public override int SeriesIndex(SeriesIndexes forWhom)
		{
			// X maps to 0, Y to 1, size (Value) to 2 and Count to 3, matching the order
			// GetBubbleSeries reads.
			int recievedSeriesIndex = -1;
			switch (forWhom)
			{
				case SeriesIndexes.Count:
					recievedSeriesIndex = 3;
					break;
				case SeriesIndexes.Value:
					recievedSeriesIndex = 2;
					break;
				case SeriesIndexes.XValue:
					recievedSeriesIndex = 0;
					break;
				case SeriesIndexes.YValue:
					recievedSeriesIndex = 1;
					break;
			}
			return recievedSeriesIndex;
		}

		public override bool IsAxisRanged
		{
			get
			{
				return false;
			}
		}

		protected virtual void GetBubbleSeries(SeriesView sview, out WrappedSeries allX, out WrappedSeries allY, out WrappedSeries allSize)
		{
			// Fewer than three series in the set throws before anything is read.
			if (sview.SeriesSet.Count < 3)
			{
				throw new InvalidOperationException(string.Format(
					System.Globalization.CultureInfo.CurrentCulture,
					"You should specify at least {0} series in the series view for this chart type",
					3)
				);
			}

			allX = sview.SeriesSet[0];
			allY = sview.SeriesSet[1];
			allSize = sview.SeriesSet[2];
		}

		protected virtual void GetItemRange(SeriesView sview, out int firstIndex, out int lastIndex)
		{
			// The whole series is used; an empty series gives lastIndex -1, so DrawBubbles returns
			// at once.
			firstIndex = 0;
			lastIndex = sview.Series.Count - 1;
		}

		public override LegendItemBase[] CreateLegendItems(SeriesView sview)
		{
			return CreateLegendMarkers(sview, StdLegendMarkers.Bar);
		}
		public override bool ClippingRequired
		{
			get
			{
				return true;
			}
		}
	}
}
