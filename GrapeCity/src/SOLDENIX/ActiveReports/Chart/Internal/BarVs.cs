/*
 * Draws funnel slices, range bars, shaped pipe bars and two-value point series for the chart.
 * BarLayout makes one BarElement per funnel item and sorts them by Y distance from the view point.
 * Each element then picks a spike, cone or cylinder shape by comparing the layout's neck level
 * with its own bounds. BarSeriesBase holds shared helpers for labels, value clamping, legends and
 * visible series. ValueBarLayout turns two value entries per point into a low-to-high rectangle,
 * and BarStyleLayout replaces that rectangle with rounded, polygon or cone shapes.
 * PointSeriesLayout places each point from two value columns and draws it through Geometry.
 */
using System;
using System.Collections;
using System.Drawing;
using GrapeCity.ActiveReports.Chart.Core;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Draw;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Chart.Graphics.Shapes;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	#region Funnel (3D)
	/// <summary>
	/// Funnel renderer that overrides BarSeriesRoot's item factory and post-creation hook, so every
	/// item is a BarElement and the finished list is depth-sorted.
	/// </summary>
	internal sealed class BarLayout : BarSeriesRoot
	{
		/// <summary>
		/// Lower bound applied to owner.TopShrink, so a zero or tiny TopShrink still gives a neck
		/// width of 0.1.
		/// </summary>
		private const float MinNeckWidth = 0.1f;
		public BarLayout(LabelLayer model) : base(model)
		{
		}
		/// <summary>
		/// new geo obj
		/// </summary>
		protected override ShapeBase2 CreateItem(RectangleF rect, float top, float bottom, int index, SeriesDescriptor series) =>
			new BarElement(rect, top, bottom, this, index, series)
			{
				Backdrop = series.GetBackdrop(index, rect, false),
				Outline = series.GetLine(index)
			};
		/// <summary>
		/// sorting ordering (add: descending by distance)
		/// </summary>
		protected override void OnItemsCreated(ArrayList items, GraphicsStateBase g)
		{
			// Sorts elements by their distance in Y from the view point, farthest first, so nearer
			// slices are drawn over farther ones.
			items.Sort(new BarElement.YDistanceComparer(g));
		}

		#region Cilinder
		/// <summary>
		/// basic cilinder
		/// </summary>
		private class BarElement : ShapeBase2
		{
			/// <summary>
			/// Side count given to SpikeMarker, so square-base slices get four sides.
			/// </summary>
			private const int VERTEX_COUNT = 4;
			private const float DEFAULT_DEPTH = 1f;

			private PointF center;
			private RectangleF bounds;
			private float topFactor;
			private float bottomFactor;
			private BarLayout owner;

			private float rotation;
			private Line outline;
			private Backdrop backdrop;
			/// <summary>
			/// Kept when the series style is not a FunnelSeriesStyle; rotation then stays 0.
			/// </summary>
			private BaseStyle baseStyle = BaseStyle.SquareBase;

			public Backdrop Backdrop
			{
				get { return backdrop; }
				set { backdrop = value; }
			}
			public Line Outline
			{
				get { return outline; }
				set { outline = value; }
			}
			public PointF Center
			{
				get { return center; }
			}


			/// <summary>
			/// initialize
			/// </summary>
			public BarElement(RectangleF rect, float top, float bottom, BarLayout layout, int index, SeriesDescriptor series)
				: base(index, series.MouseHandler)
			{
				bounds = rect;
				topFactor = top;
				bottomFactor = bottom;
				owner = layout;
				// Midpoint of the slice rectangle; YDistanceComparer reads only its Y.
				center = new PointF(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);
				if (series.Style is FunnelSeriesStyle style)
				{
					baseStyle = style.BaseShape;
					rotation = style.Rotation;
				}
			}

			#region ShapeBase2
			/// <summary>
			/// draw
			/// </summary>
			protected override void ProcessRender(GraphicsStateBase g)
			{
				// The factors scale the slice width to edge widths, e.g. factors 0.8 and 0.4 on a
				// width of 200 give edges of 160 and 80.
				float topWidth = topFactor * bounds.Width;
				float bottomWidth = bottomFactor * bounds.Width;
				// A slice whose edges are both under one pixel wide is not drawn at all.
				if (topWidth < 1f && bottomWidth < 1f)
					return;

				#region top circle vs. the rest
				float neckLevel = owner.BottomShrink;
				float neckWidth = Math.Max(owner.TopShrink, MinNeckWidth);

				// Inverted when the top is at least as wide as the bottom (160/80 = 2 in the
				// example), so the shape is always built on the wider edge and ratio is narrower
				// over wider, at most 1.
				bool inverted = !(topWidth / bottomWidth < 1f);
				var origin = g.FirstVector;
				var right = g.SecondVector;
				var up = g.ThirdVector;
				RectangleF rect;
				float ratio;
				if (!inverted)
				{
					rect = new RectangleF(-bottomWidth / 2f, 0, bottomWidth, bounds.Height);
					ratio = topWidth / bottomWidth;
					// Moves the origin to the horizontal middle of the slice at bounds.Y; rect is
					// centred on x = 0 around that origin.
					origin += right * (bounds.X + bounds.Width / 2) + up * bounds.Y;
				}
				else
				{
					rect = new RectangleF(-topWidth / 2f, 0, topWidth, bounds.Height);
					ratio = bottomWidth / topWidth;
					// The inverted case starts from the far edge, bounds.Y + Height, and the axes
					// are negated below, so the same narrowing shape is drawn flipped.
					origin += right * (bounds.X + bounds.Width / 2) + up * (bounds.Y + bounds.Height);
				}
				ShapeBase2 shape;
				// With bounds.Y 50, Height 100 and neckLevel 120, the neck falls inside the slice
				// and the neck shape gets a height of 70. A neck at or above bounds.Y gives the
				// tapered shape; a neck at or past the slice end gives the flat shape.
				if (bounds.Y < neckLevel && neckLevel < bounds.Y + bounds.Height)
				{
					shape = CreateNeckShape(rect, neckWidth, neckLevel - bounds.Y);
				}
				else if (neckLevel <= bounds.Y)
				{
					shape = CreateDefaultShape(rect, ratio);
				}
				else
				{
					shape = CreateFlatShape(rect, neckWidth);
				}
				// The changed axes from SetVectors are applied only inside this scope, for this
				// shape's draw call.
				using (new GraphicsStateBase.RenderScope(g))
				{
					if (!inverted)
					{
						g.SetVectors(origin, right, up);
					}
					else
					{
						g.SetVectors(origin, -right, -up);
					}
					g.DrawObject(shape);
				}
				#endregion
			}

			/// <summary>
			/// draw top edge of cilinder
			/// </summary>
			protected ShapeBase2 CreateDefaultShape(RectangleF rect, float spikeLength)
			{
				ShapeBase2 shape;
				var style = baseStyle;
				switch (style)
				{
				case BaseStyle.SquareBase:
					{
						shape = new SpikeMarker(Outline, Backdrop, rect) { SpikeLength = spikeLength, StartAngle = rotation, SideCount = VERTEX_COUNT, Scale = DEFAULT_DEPTH };
						break;
					}
				default:
					{
						shape = new ConeShape(Outline, Backdrop, rect) { bnof = spikeLength, bnog = DEFAULT_DEPTH };
						break;
					}
				}
				return shape;
			}
			/// <summary>
			/// draw botom edge of cilinder
			/// </summary>
			protected ShapeBase2 CreateFlatShape(RectangleF rect, float neckWidth)
			{
				ShapeBase2 shape;
				var style = baseStyle;
				switch (style)
				{
				case BaseStyle.SquareBase:
					{
						shape = new SpikeMarker(Outline, Backdrop, rect) { SpikeLength = DEFAULT_DEPTH, StartAngle = rotation, SideCount = VERTEX_COUNT, Scale = DEFAULT_DEPTH };
						break;
					}
				default:
					{
						shape = new ConeShape(Outline, Backdrop, rect) { bnof = DEFAULT_DEPTH, bnog = DEFAULT_DEPTH };
						break;
					}
				}
				return shape;
			}
			/// <summary>
			/// draw rest of cilinder
			/// </summary>
			protected ShapeBase2 CreateNeckShape(RectangleF rect, float neckWidth, float neckHeight)
			{
				ShapeBase2 shape;
				var style = baseStyle;
				switch (style)
				{
				case BaseStyle.SquareBase:
					{
						shape = new SpikeMarker(Outline, Backdrop, rect) { SpikeLength = neckWidth / rect.Width, StartAngle = rotation, SideCount = VERTEX_COUNT, Scale = DEFAULT_DEPTH };
						break;
					}
				default:
					{
						// CylinderShape's constructor throws on a non-positive width or height, so
						// those cases return null here instead.
						if (neckWidth > 0f && neckHeight > 0f)
						{
							shape = new CylinderShape(Outline, Backdrop, rect, neckWidth, neckHeight);
						}
						else
						{
							shape = null;
						}
						break;
					}
				}
				return shape;
			}
			#endregion

			#region IComparer
			/// <summary>
			/// Orders BarElements for drawing by how far their Center.Y lies from the bnnu
			/// component of the graphics transform.
			/// </summary>
			internal sealed class YDistanceComparer : IComparer
			{
				private Vector3 viewPoint;

				public YDistanceComparer(GraphicsStateBase g)
				{
					viewPoint = g.GetTransformMatrix();
				}

				/// <summary>
				/// distance ordering
				/// </summary>
				public int Compare(object x, object y)
				{
					// Same instance short-circuits to equal without casting.
					if (x == y)
					{
						return 0;
					}
					var first = (BarElement)x;
					var second = (BarElement)y;
					double firstDistance = Math.Abs(viewPoint.bnnu - first.Center.Y);
					// Returns the sign of second's distance minus first's. With distances 30 for x
					// and 10 for y it returns -1, so the farther x sorts first.
					return Math.Sign(Math.Abs(viewPoint.bnnu - second.Center.Y) - firstDistance);
				}
			}
			#endregion
		}
		#endregion

		#region Custom funnel
		/// <summary>
		/// Custom cilinder
		/// </summary>
		private class CylinderShape : ShapeBase2
		{
			private RectangleF bounds;
			private float neckWidth;
			private float neckHeight;
			private Line outline;
			private Backdrop backdrop;
			public CylinderShape(Line line, Backdrop fill, RectangleF rect, float width, float height)
			{
				// Width must lie in (0, rect.Width] and height in (0, rect.Height], with a 0.001
				// tolerance over the rectangle size.
				if (width <= 0 || width - rect.Width > 0.001f) throw new ArgumentException(ResourceStringTable.GetResourceString(7689));
				if (height <= 0 || height - rect.Height > 0.001f) throw new ArgumentException(ResourceStringTable.GetResourceString(7728));
				outline = line;
				backdrop = fill;
				bounds = rect;
				neckWidth = width;
				neckHeight = height;
			}
			protected override void ProcessRender(GraphicsStateBase g)
			{
				// Four passes; each part is assigned a pass index from visibility tests, so parts
				// facing away are drawn in earlier passes and the visible ones paint over them.
				const int faces = 4;
				using (new GraphicsStateBase.RenderScope(g))
				{
					var right = g.SecondVector;
					var up = g.ThirdVector;
					var depth = -g.CrossVector;
					RectangleF neckRect = new RectangleF(-neckWidth / 2, -neckWidth / 2, neckWidth, neckWidth);
					RectangleF baseRect = new RectangleF(-bounds.Width / 2, -bounds.Width / 2, bounds.Width, bounds.Width);
					float ratio = neckWidth / bounds.Width;
					float height = bounds.Height;
					Vector3 origin = g.FirstVector;
					origin += right * (float)(bounds.X + bounds.Width / 2);
					origin += up * (float)bounds.Y;
					// A cap whose inside face is visible is drawn in pass 3; otherwise it is drawn
					// in pass 0, before the body.
					var bottomFace = g.CheckInsideVisible(origin, right, -depth) ? 3 : 0;
					var topFace = g.CheckInsideVisible(origin + up * height, right, depth) ? 3 : 0;
					bool neckVisible = g.CheckInsideVisible(origin + up * (height - neckHeight), right, depth);
					// If the plane at the neck's start shows its inside, the body goes in pass 1
					// and the neck in pass 2; otherwise the neck is drawn first.
					var bodyFace = neckVisible ? 1 : 2;
					var neckFace = neckVisible ? 2 : 1;
					for (int face = 0; face < faces; face++)
					{
						if (face == bottomFace)
						{
							g.SetVectors(origin, right, -depth);
							g.DrawBackdropRadialFill(outline, backdrop, PointF.Empty, 0, 0, baseRect.Width / 2f, baseRect.Width / 2f, 0, (float)(2.0f * Math.PI), false);
						}
						// The top cap uses the neck diameter and is skipped when the neck is 1
						// pixel or less wide.
						if (face == topFace && neckWidth > 1)
						{
							g.SetVectors(origin + up * height, right, depth);
							g.DrawBackdropRadialFill(outline, backdrop, PointF.Empty, 0, 0, neckWidth / 2f, neckWidth / 2f, 0, (float)(2.0f * Math.PI), false);
						}
						if (face == bodyFace)
						{
							g.SetVectors(origin, right, depth);
							// The body height excludes the neck, and ratio tapers the gradient
							// fill from the base to the neck, e.g. base 160 and neck 16 give 0.1.
							g.DrawBackdropGradientFill(null, backdrop, PointF.Empty, baseRect, (float)(height - neckHeight), 0, (float)(2.0f * Math.PI), ratio);
						}
						if (face == neckFace && neckHeight > 1 && neckRect.Width > 1 && neckRect.Height > 1)
						{
							g.SetVectors(origin + up * (height - neckHeight), right, depth);
							// A ratio of 0.99 keeps the neck's sides almost parallel.
							g.DrawBackdropGradientFill(null, backdrop, PointF.Empty, neckRect, neckHeight, 0, (float)(2.0f * Math.PI), 0.99f);
						}
					}
				}
			}
		}
		#endregion
	}

	/// <summary>
	/// Common base
	/// </summary>
	internal abstract class BarSeriesBase : SeriesRenderer
	{
		/// <summary>
		/// draw label
		/// </summary>
		protected abstract void DrawLabel(GraphicsStateBase g, LabelLayer model, PointF location, float width, float height, SeriesDescriptor series);

		/// <summary>
		/// init
		/// </summary>
		protected BarSeriesBase(LabelLayer model) : base(model)
		{
		}
		/// <summary>
		/// render
		/// </summary>
		public override void DrawSeries(GraphicsStateBase g, ref SeriesData data)
		{
            // Horizontal extent from the axis; when the projection is non-zero, SortedBarRenderer
            // and BarLayout cap it at Model.Scale.
            float width = Model.HorizontalAxis.bojn;
		    bool scaled = this is SortedBarRenderer || this is BarLayout;
		    if ((int) g.Projection != 0 && scaled)
                width = Math.Min(Model.Scale, width);
            float height = Model.VerticalAxis.bojn;
		    SeriesDescriptor series = null;
		    // Only the first enabled series is used to measure and place labels; with none enabled
		    // nothing is drawn.
		    foreach (SeriesDescriptor visible in GetVisibleSeries())
		    {
		        series = visible;
                break;
            }
            if (series == null) return;
		    MeasureLabel(g, series, out SizeF labelSize);
		    // The label area shrinks by the largest label measured across all points.
		    float labelWidth = width - labelSize.Width;
		    float labelHeight = height - labelSize.Height;
		    // Example: bojn 400 and a label width of 60 give x = 170; y is half the label height.
		    PointF location = new PointF((Model.HorizontalAxis.bojn - labelSize.Width)/2, labelSize.Height/2);
		    // LabelPlacement 0 moves the start a further full label width to the right.
		    if (series.Style is FunnelSeriesStyle style && (int) style.LabelPlacement == 0) location.X += labelSize.Width;
		    using (new GraphicsStateBase.RenderScope(g))
		    {
                Vector3 origin = g.FirstVector;
                // Sets origin.bnnv to half of Model.Scale before the label pass.
                origin.bnnv = Model.Scale*0.5f;
		        g.SetVectors(origin, g.SecondVector, g.ThirdVector);
		        DrawLabel(g, Model, location, labelWidth, labelHeight, series);
		    }
        }
		/// <summary>
		/// measure the largest label
		/// </summary>
		protected void MeasureLabel(GraphicsStateBase g, SeriesDescriptor series, out SizeF size)
		{
			// The size stays 0×0 for non-funnel styles or when no point has a label.
			float maxWidth = 0;
			float maxHeight = 0;
			if (series.Style is FunnelSeriesStyle)
			{
				int count = series.boro.Count;
				for (int i = 0; i < count; i++)
				{
					SeriesMarker marker = series.Options[i].bolr;
					if (marker == null || marker.Label == null) continue;
					IItemRenderer label = marker.Label;
					int border;
					border = 0;
					// A visible border adds its weight on both sides of the width but only once to
					// the height.
					if (label.boma != null && (int)label.boma.Style != 0)
					{
						border = label.boma.Weight;
					}
					TextLabel2 text = new TextLabel2(new TextStyle { Font = label.bomd.aivn }, PointF.Empty, Model.FormatLabel(series, i, label.bome));
					var textBounds = GeometryUtil.GetQuadBounds(g.GetPolygon(text, false));
					maxWidth = Math.Max(maxWidth, textBounds.Width + (border * 2));
					maxHeight = Math.Max(maxHeight, textBounds.Height + (border));
				}
			}
			size = new SizeF(maxWidth, maxHeight);
		}
		/// <summary>
		/// internal struct
		/// </summary>
		internal struct IndexedValue
		{
			public int Index;
			public double Value;
			/// <summary>
			/// init
			/// </summary>
			public IndexedValue(int index, double value)
			{
				Index = index;
				Value = value;
			}

			/// <summary>
			/// Zero and negative values also count as empty.
			/// </summary>
			public bool IsEmpty
			{
				get { return Value <= double.Epsilon; }
			}
		}
		/// <summary>
		/// Gathers the non-hidden rows with their original row index. Each value is raised to at
		/// least Gap percent of the positive sum, e.g. sum 200 with Gap 5 lifts a value of 3 to 10.
		/// total is the sum of these raised values.
		/// </summary>
		protected IndexedValue[] ComputeIndexedValues(SeriesDescriptor series, out double total)
		{
			var count = series.boro.Count;
            var sum = series.boro.Aggregate(AggregateFunc.PosSum);
            var values = new ArrayList(count);
			FunnelSeriesStyle style = series.Style as FunnelSeriesStyle;
            double minValue = 0;
			if (style != null)
			{
				minValue = sum * style.Gap / 100.0;
			}
			total = 0;
			for (int i = 0; i < count; i++)
			{
				if (series.boro.IsRowHidden(i))
				{
					continue;
				}
				var value = Math.Max(minValue, series.boro[i]);
				values.Add(new IndexedValue(i, value));
				total += value;
			}
			return (IndexedValue[])values.ToArray(typeof(IndexedValue));
		}

		/// <summary>
		/// get legend entries
		/// </summary>
		public override LegendMarker[] GetLegendItems(SeriesDescriptor series)
		{
			return CollectLegendItems(series, StdLegendMarkers.Bar);
		}

		/// <summary>
		/// get the visible series, in order
		/// </summary>
		public override IEnumerable GetVisibleSeries()
		{
			// Enabled series in Model.Series order; disabled ones are skipped.
			System.Collections.ArrayList visible = new System.Collections.ArrayList();
			foreach (SeriesDescriptor series in Model.Series)
			{
				if (!series.Enabled) continue;
				visible.Add(series);
			}
			return visible;
		}
		/// <summary>
		/// valuable indexes
		/// </summary>
		public override int GetSeriesIndex(SeriesIndexes index)
		{
			switch (index)
			{
				// Funnel series use a single value column at index 0.
				case SeriesIndexes.Count: return 1;
				case SeriesIndexes.Value: return 0;
			}
			return -1;
		}
	}
	#endregion

	#region Bar
	internal class ValueBarLayout : ClusteredBarRenderer
	{
		#region Lifecycle
		public ValueBarLayout(LabelLayer model) : base(model) { }
		#endregion

		#region Public
		public override int GetSeriesIndex(SeriesIndexes index)
		{
			switch (index)
			{
				// Two value entries per point, read as Entries[0] and Entries[1] in
				// ComputeBarBounds.
				case SeriesIndexes.Count: return 2;
				case SeriesIndexes.Value:
				case SeriesIndexes.YValue:
					return 0;
			}
			return -1;
		}

		/// <summary>
		/// returns an array of value indexes sorted for drawing (incremental steps). By default the order is straight (Value, Count), but the diagram type may override it.
		/// </summary>
		/// <param name="level">level of the array to be returned</param>
		/// <returns></returns>
		public override int[] GetSeriesIndexes(SeriesIndexes level)
		{
			// For the Value and YValue levels this returns [0, 1], the straight order for the two
			// entries; other levels use the base order.
			int count = GetSeriesIndex(SeriesIndexes.Count);
			switch (level)
			{
				case SeriesIndexes.Value:
				case SeriesIndexes.YValue:
				{
					int length = count;
					int[] indexes = new int[length];
					for (int i = 0; i < length; i++)
					{
						indexes[i] = i;
					}
					return indexes;
				}
				default:
					{
						return base.GetSeriesIndexes(level);
					}
			}
		}
		#endregion

		#region Protected
		protected override bool ComputeBarBounds(SeriesDescriptor series, int seriesIndex, int pointIndex, ref RectangleF rect, ref PointF center)
		{
			SeriesView firstEntry = series.Entries[0];
			var secondEntry = series.Entries[1];
			// Both entries go through the vertical axis mapping and are swapped if needed, so the
			// rectangle always spans from low to high.
			var low = Model.VerticalAxis.__ncf35563bb82f59cca8962952(firstEntry[pointIndex]);
			var high = Model.VerticalAxis.__ncf35563bb82f59cca8962952(secondEntry[pointIndex]);
			if (low > high)
			{
				float swap = low;
				low = high;
				high = swap;
			}
			Model.HorizontalAxis.__nf4fd3fc082dd12ae212f61d5(pointIndex, out float left, out float right);
			// Example: left 100, ajur 20, seriesIndex 2 and ajup 5 give a bar at X 145 with width
			// 20.
			rect = new RectangleF(left + ajur * seriesIndex + ajup, low, ajur, high - low);
			center = new PointF(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);
			// Returns false when the bar is under 4 units tall or ajur is under 4.
			return !(Math.Abs(rect.Height) < 4f || ajur < 4f);
		}
        
		protected override void GetBarShape(
			SeriesDescriptor series,
			int seriesIndex,
			int pointIndex,
			out ShapeBase2 shape,
			out PointF center,
			PointLayout layout)
		{
			var style = series.Options[pointIndex].bols as LineStyle2;
			System.Drawing.RectangleF rect = System.Drawing.RectangleF.Empty;
			System.Drawing.PointF position = System.Drawing.PointF.Empty;
			__n5f4ccc7f5a249fe3e80d6add(series, seriesIndex, pointIndex, ref rect, ref position);
			// Small bars lose their outline but can still be filled.
			bool tooSmall = Math.Abs(rect.Height) < 4f || ajur < 4f;
			bool hasOutline = style != null && style.Outline != null && style.Outline.Weight > 0;
			GrapeCity.ActiveReports.Chart.Graphics.Line line = !tooSmall & hasOutline ? style.Outline : null;
			GrapeCity.ActiveReports.Chart.Graphics.Backdrop fill = null;
			if (style != null && style.Fill != null && rect.Height > 0)
			{
				// The fill is set to InvertedY and fitted to this bar's rectangle.
				fill = style.Fill.bokl.Clone() as GrapeCity.ActiveReports.Chart.Graphics.Backdrop;
				fill.InvertedY = true;
				fill.FitToRectangle(rect);
			}
			// With neither fill nor outline no shape is returned and center is empty.
			if (fill == null && line == null)
			{
				shape = null;
				center = PointF.Empty;
			}
			else
			{
				shape = new RectanglePath(line, fill, rect);
				center = position;
			}
		}
		#endregion
	}
	#endregion

	#region Pipe
	internal sealed class BarStyleLayout : ValueBarLayout
	{
		public BarStyleLayout(LabelLayer model) : base(model) { }
		protected override void GetBarShape(
			SeriesDescriptor series,
			int seriesIndex,
			int pointIndex,
			out ShapeBase2 shape,
			out PointF center,
			PointLayout layout)
		{
			var style = series.Options[pointIndex].bols as LineStyle2;
			System.Drawing.RectangleF rect = System.Drawing.RectangleF.Empty;
			System.Drawing.PointF position = System.Drawing.PointF.Empty;
			// Uses the bounds helper's return value to decide whether the bar is too small for an
			// outline.
			bool tooSmall = !__n5f4ccc7f5a249fe3e80d6add(series, seriesIndex, pointIndex, ref rect, ref position);
			bool hasOutline = style != null && style.Outline != null && style.Outline.Weight > 0;
			GrapeCity.ActiveReports.Chart.Graphics.Line line = !tooSmall & hasOutline ? style.Outline : null;
			GrapeCity.ActiveReports.Chart.Graphics.Backdrop fill = null;
			if (style != null && style.Fill != null && rect.Height > 0)
			{
				fill = style.Fill.bokl.Clone() as GrapeCity.ActiveReports.Chart.Graphics.Backdrop;
				fill.InvertedY = true;
			}
			// When there is nothing to draw, or ajur is below float.Epsilon, the point is recorded
			// at pointIndex - ajun with an empty position.
			if (fill == null && line == null || ajur < float.Epsilon)
			{
				layout.SetPoint(seriesIndex, pointIndex - ajun, PointF.Empty);
				shape = null;
				center = PointF.Empty;
			}
			else
			{
				BarElementStyle barStyle = style as BarElementStyle;
                // Radius is a percentage of bar width, defaulting to 100; e.g. width 20 and radius
                // 50 give bnoa 10 and bnob 5.
                if (IsPlainBar(barStyle))
                {
                    float radius = 100;
                    if (barStyle != null) radius = barStyle.Radius;
                    shape = new ShadedWallRenderer(line, fill, rect)
                    {
                        bnoa = rect.Width*radius/100f,
                        bnob = rect.Width*radius/100f/2f
                    };
                }
                else if ((int)barStyle.Shape == 0 ||
                         barStyle.Shape == BarStyle.Pyramid ||
                         barStyle.Shape == BarStyle.Custom)
				{
					shape = ShapedBarSeries.CreatePolygonBar(barStyle, rect, fill, line, SpikeDirections.Up);
				}
				else
				{
					shape = ShapedBarSeries.CreateConeBar(barStyle, rect, fill, line, SpikeDirections.Up);
				}
				center = position;
			}
		}
        private static bool IsPlainBar(BarElementStyle style)
        {
            return style == null || style.Shape == BarStyle.Bar;
        }
    }
	#endregion

	#region Stair
	/// <summary>
	/// Point series placed from two value columns, akbs[0] and akbs[1], each mapped through the
	/// vertical axis.
	/// </summary>
	internal sealed class PointSeriesLayout : FinancialSeries
	{
		public PointSeriesLayout(LabelLayer model) : base(model) { }
		protected override void ComputePointPosition(GraphicsStateBase g, float x, int pointIndex, out PointF position)
		{
			// A point hidden in either column gets an empty position and nothing is drawn.
			if (akbs[0].IsColumnHidden(pointIndex) || akbs[1].IsColumnHidden(pointIndex))
			{
				position = PointF.Empty;
				return;
			}
			var startValue = Model.VerticalAxis.__ncf35563bb82f59cca8962952(akbs[0][pointIndex]);
			var endValue = Model.VerticalAxis.__ncf35563bb82f59cca8962952(akbs[1][pointIndex]);
			Geometry.ajzv(x, startValue, endValue, 0, 0);
			Geometry.bouf = CurrentSeries.Options[firstIndex + pointIndex].bols as LeaderStyle;
			// SecondLine and ThirdLine are cleared on the LeaderStyle object taken from the series
			// options before Geometry draws it.
			Geometry.bouf.SecondLine = null;
			Geometry.bouf.ThirdLine = null;
			Geometry.__n50a0f223bb57b1cd177bbcc7(g);
			// The reported position uses the start value, not the end value.
			position = new PointF(x, (float)startValue);
		}
        public override int GetSeriesIndex(SeriesIndexes index)
        {
            switch (index)
            {
                case SeriesIndexes.Count: return 2;
                case SeriesIndexes.Value:
                case SeriesIndexes.YValue:
                    return 0;
            }
            return -1;
        }
    }
	#endregion
}
