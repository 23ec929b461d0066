/*
 * Renders two kinds of chart series from one series' data. UpDownRendererBase picks only the first
 * enabled series and hands it to a subclass's DrawSeries together with a PointLayout, which is
 * then stored in the output items. UpDownBarRenderer reads two entries per point and orders each
 * pair into bottom and top. It draws a column of cells for each point, alternating between crosses
 * and markers. BarSeriesRenderer stacks every value top to bottom as trapezoids that narrow with
 * the remaining total, then adds labels over them. SortedBarRenderer draws those segments as spike
 * or cone shapes and sorts them before rendering.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Draw;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Chart.Globalization;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using StdLegendMarkers = GrapeCity.ActiveReports.Rendering.Components.Chart.Items.StdLegendMarkers;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal sealed class UpDownBarRenderer : UpDownRendererBase
	{
		/// <summary>
		/// Passes sortByDistance false, so SortItems leaves the bars in point order.
		/// </summary>
		public UpDownBarRenderer(LabelLayer model)
			: base(model, false)
		{
		}

		/// <summary>
		/// Two entries per point, a lower and an upper value, both at value index 0; DataPointIndex
		/// also reports 2.
		/// </summary>
		public override int GetSeriesIndex(SeriesIndexes index)
		{
			return index switch
			{
				SeriesIndexes.Count => 2,
				SeriesIndexes.Value or SeriesIndexes.YValue => 0,
				SeriesIndexes.DataPointIndex => 2,
				_ => -1,
			};
		}

		public override int[] GetSeriesIndexes(SeriesIndexes index)
		{
			switch (index)
			{
			case SeriesIndexes.Value:
			case SeriesIndexes.YValue:
			{
				// With Count 2 this yields [0, 1], matching the Entries[0] and Entries[1] that
				// DrawSeries reads.
				int num = GetSeriesIndex(SeriesIndexes.Count);
				int[] array = new int[num];
				for (int i = 0; i < num; i++)
				{
					array[i] = i;
				}
				return array;
			}
			}
			return base.GetSeriesIndexes(index);
		}

		protected override void DrawSeries(GraphicsStateBase graphics, SeriesDescriptor series, int seriesIndex, ref PointLayout layout)
		{
			SeriesView firstView = series.Entries[0];
			SeriesView secondView = series.Entries[1];
			IGridSource first = firstView;
			IGridSource second = secondView;
			// The direct cast requires an ErrorBarStyle; Spread is the value span that one drawn
			// cell covers.
			float spread = ((ErrorBarStyle)series.Style).Spread;
			ArrayList shapes = new ArrayList();
			bool startUpswing = true;
			bool upswing = startUpswing;
			Model.HorizontalAxis.__ne26e8be10bed0b13f0e906aa(out var start, out var count);
			// A negative start is clipped to zero and count shrinks by the same amount, e.g. start
			// -3, count 10 becomes start 0, count 7; count is then capped so no index passes the
			// shorter of the two entries.
			if (start < 0)
			{
				count += start;
				start = 0;
			}
			count = Math.Min(count, Math.Min(first.Count, second.Count) - start);
			if (count < 1)
			{
				return;
			}
			for (int i = 0; i < count; i++)
			{
				int pointIndex = start + i;
				double bottom = second[pointIndex];
				double top = first[pointIndex];
				// Every point is normalised so that bottom is the lower value. If the first point's
				// series order is reversed, the whole run starts as a downswing instead.
				if (bottom > top)
				{
					double swap = top;
					top = bottom;
					bottom = swap;
					if (i == 0)
					{
						upswing = !startUpswing;
					}
				}
				Model.HorizontalAxis.__nf4fd3fc082dd12ae212f61d5(pointIndex, out var left, out var right);
				float y = Model.VerticalAxis.__ncf35563bb82f59cca8962952(bottom);
				float height = Model.VerticalAxis.__ncf35563bb82f59cca8962952(top) - y;
				RectangleF bounds = new RectangleF(left, y, right - left, height);
				// Cell count is the span over Spread, rounded: top 10, bottom 4, Spread 2 gives 3
				// cells; a span of at most half a Spread rounds to 0 and that bar draws nothing.
				int stepCount = Convert.ToInt32(Math.Round((top - bottom) / (double)spread));
				ShapeBase2 shape = CreateBar(bounds, upswing ? Direction.Upswing : Direction.Downswing, stepCount, series);
				if (shape != null)
				{
					shape.bnnp = series.MouseHandler;
					shape.bnno = pointIndex;
					shapes.Add(shape);
				}
				// The direction flips after every point whatever the values, so bars alternate
				// from the direction fixed by the first point.
				upswing = !upswing;
				// The layout stores each bar's centre by position i within the drawn range, not by
				// pointIndex.
				PointF center = new PointF((left + right) / 2f, y + height / 2f);
				layout.SetPoint(seriesIndex, i, center);
			}
			// All bars are built before any is drawn so the list can be reordered first.
			SortItems(shapes, graphics);
			foreach (ShapeBase2 item in shapes)
			{
				item.__n50a0f223bb57b1cd177bbcc7(graphics);
			}
		}

		/// <summary>
		/// Downswing takes LowerLine and every other direction UpperLine; a null style line falls
		/// back to GetDefaultLine.
		/// </summary>
		private ShapeBase2 CreateBar(RectangleF bounds, Direction direction, int stepCount, SeriesDescriptor series)
		{
			ErrorBarStyle style = series.Style as ErrorBarStyle;
			GrapeCity.ActiveReports.Chart.Graphics.Line styleLine;
			switch (direction)
			{
			default:
				styleLine = style.UpperLine;
				break;
			case Direction.Downswing:
				styleLine = style.LowerLine;
				break;
			}
			GrapeCity.ActiveReports.Chart.Graphics.Line line = styleLine ?? GetDefaultLine(direction);
			return new UpDownBar(line, bounds, direction, stepCount);
		}

		/// <summary>
		/// Returns a new Line on each call, coral for downswing and blue otherwise, the same
		/// colours GetDirectionColor gives.
		/// </summary>
		private static GrapeCity.ActiveReports.Chart.Graphics.Line GetDefaultLine(Direction direction)
		{
			return direction switch
			{
				Direction.Downswing => new GrapeCity.ActiveReports.Chart.Graphics.Line(Color.Coral), 
				_ => new GrapeCity.ActiveReports.Chart.Graphics.Line(Color.Blue), 
			};
		}

		/// <summary>
		/// Builds two entries, up then down: a cross outlined with the upswing line and a circle
		/// outlined with the downswing line, sharing one transparent fill. With an empty series
		/// name the text is the direction string alone; otherwise it is the name, resource string
		/// 7545 and the direction string joined.
		/// </summary>
		public override LegendMarker[] GetLegendItems(SeriesDescriptor series)
		{
			ArrayList arrayList = new ArrayList();
			ErrorBarStyle style = series.Style as ErrorBarStyle;
			string text = SeriesRenderer.GetSeriesName(series);
			string text2 = strings.bnxt;
			string text3 = strings.bnud;
			BackdropElement fill = new BackdropElement(new Backdrop());
			fill.BackdropSource.Style = BackdropStyle.Transparent;
			SeriesMarker upMarker = new SeriesMarker();
			upMarker.Outline = ((style.UpperLine == null) ? GetDefaultLine(Direction.Upswing) : style.UpperLine);
			upMarker.Fill = fill;
			upMarker.Shape = SeriesMarker.MarkerType.Cross;
			upMarker.Visible = true;
			LegendMarker upItem = new LegendMarker2(StdLegendMarkers.None, null, (text == string.Empty) ? text2 : (text + ResourceStringTable.GetResourceString(7545) + text2), upMarker);
			arrayList.Add(upItem);
			SeriesMarker downMarker = new SeriesMarker();
			downMarker.Outline = ((style.LowerLine == null) ? GetDefaultLine(Direction.Downswing) : style.LowerLine);
			downMarker.Fill = fill;
			downMarker.Shape = SeriesMarker.MarkerType.Circle;
			downMarker.Visible = true;
			LegendMarker downItem = new LegendMarker2(StdLegendMarkers.None, null, (text == string.Empty) ? text3 : (text + ResourceStringTable.GetResourceString(7545) + text3), downMarker);
			arrayList.Add(downItem);
			return arrayList.ToArray(typeof(LegendMarker)) as LegendMarker[];
		}

		/// <summary>
		/// Holds one bar's rectangle, line, direction and cell count; ProcessRender draws its
		/// cells.
		/// </summary>
		private class UpDownBar : ShapeBase2
		{
			private const float GAP = 0.05f;

			private GrapeCity.ActiveReports.Chart.Graphics.Line line;

			private RectangleF bounds;

			private Direction direction;

			private int stepCount;

			public UpDownBar(GrapeCity.ActiveReports.Chart.Graphics.Line line, RectangleF bounds, Direction direction, int stepCount)
			{
				this.line = line;
				this.bounds = bounds;
				this.direction = direction;
				this.stepCount = stepCount;
			}

			protected override void ProcessRender(GraphicsStateBase graphics)
			{
				float x = bounds.X;
				float y = bounds.Y;
				float width = bounds.Width;
				// Each cell is Height / stepCount tall and is drawn from 5% into the cell over 90%
				// of it. For example, height 30 with 3 cells gives step 10, so cell i spans y +
				// 10i + 0.5 to y + 10i + 9.5.
				float step = bounds.Height / (float)stepCount;
				float height = step * 0.9f;
				for (int i = 0; i < stepCount; i++)
				{
					float top = y + ((float)i + GAP) * step;
					// Upswing draws an X from the cell's two diagonals; any other direction draws
					// a marker centred in the cell with half its width and height as sizes.
					if (direction == Direction.Upswing)
					{
						PointF[] points = new PointF[2]
						{
							new PointF(x, top),
							new PointF(x + width, top + height)
						};
						PointF[] points2 = new PointF[2]
						{
							new PointF(x + width, top),
							new PointF(x, top + height)
						};
						graphics.DrawRoundedLine(line, points, false, false);
						graphics.DrawRoundedLine(line, points2, false, false);
					}
					else
					{
						graphics.DrawMarkerAt(line, new PointF(x + width / 2f, top + height / 2f), width / 2f, height / 2f);
					}
				}
			}
		}
	}
	/// <summary>
	/// Draws only the first enabled series and lets each subclass decide whether shapes are sorted
	/// before drawing.
	/// </summary>
	internal abstract class UpDownRendererBase : BoundedLegendRenderer
	{
		internal interface IPointSource
		{
			PointF Location { get; }
		}

		/// <summary>
		/// Orders items farthest-first by the distance between each Location.X and the transform's
		/// bnnt, so nearer items, drawn later, paint over farther ones. Example: bnnt 100, x at 40,
		/// y at 90 give distances 60 and 10, and Sign(10 - 60) = -1 sorts x first. Items must
		/// implement IPointSource or the cast throws.
		/// </summary>
		private sealed class DistanceComparer : IComparer
		{
			private Vector3 transform;

			public DistanceComparer(GraphicsStateBase graphics)
			{
				transform = graphics.GetTransformMatrix();
			}

			public int Compare(object x, object y)
			{
				// The same reference returns 0 without casting; equal distances also give 0.
				if (x == y)
				{
					return 0;
				}
				double distance = Math.Abs(transform.bnnt - ((IPointSource)x).Location.X);
				return Math.Sign(Math.Abs(transform.bnnt - ((IPointSource)y).Location.X) - distance);
			}
		}

		protected enum Direction
		{
			Upswing = 1,
			Downswing = 2
		}

		private readonly bool sortByDistance;

		protected abstract void DrawSeries(GraphicsStateBase graphics, SeriesDescriptor series, int seriesIndex, ref PointLayout layout);

		protected UpDownRendererBase(LabelLayer model, bool sortByDistance)
			: base(model)
		{
			this.sortByDistance = sortByDistance;
		}

		/// <summary>
		/// GetVisibleSeries holds at most one series, so this loop just takes it. Nothing is drawn
		/// if no series is enabled or series.boro has fewer than two entries. The subclass draws at
		/// series index 0, and the layout is stored only after the series is attached.
		/// </summary>
		protected sealed override void DrawSeriesCore(GraphicsStateBase graphics, ref SeriesData data)
		{
			SeriesDescriptor series = null;
			foreach (SeriesDescriptor item in GetVisibleSeries())
			{
				series = item;
				break;
			}
			if (series == null)
			{
				return;
			}
			int num = series.boro.Count;
			if (num >= 2)
			{
				PointLayout layout = new PointLayout(Model, data.offset, data.index, false);
				layout.AllocatePoints(seriesCount, pointCount + 1);
				DrawSeries(graphics, series, 0, ref layout);
				layout.AddItem(series);
				data.Items.Add(layout);
			}
		}

		/// <summary>
		/// One entry per point at value index 0; UpDownBarRenderer overrides this for two.
		/// </summary>
		public override int GetSeriesIndex(SeriesIndexes index)
		{
			return index switch
			{
				SeriesIndexes.Count => 1,
				SeriesIndexes.Value or SeriesIndexes.YValue => 0,
				SeriesIndexes.DataPointIndex => 1,
				_ => -1,
			};
		}

		/// <summary>
		/// Breaks at the first enabled series, so the result has zero or one element even when
		/// several are enabled.
		/// </summary>
		public override IEnumerable GetVisibleSeries()
		{
			ArrayList arrayList = new ArrayList();
			foreach (SeriesDescriptor item in Model.Series)
			{
				if (item.Enabled)
				{
					arrayList.Add(item);
					break;
				}
			}
			return arrayList;
		}

		protected void SortItems(ArrayList items, GraphicsStateBase graphics)
		{
			if (sortByDistance)
			{
				items.Sort(new DistanceComparer(graphics));
			}
		}

		protected virtual Color GetDirectionColor(Direction direction)
		{
			return direction switch
			{
				Direction.Downswing => Color.Coral, 
				_ => Color.Blue, 
			};
		}

		/// <summary>
		/// Builds the up entry, then the down entry, each with a LineStyle2 of the given stroke and
		/// fill and no series marker. The text follows GetLegendItems but joins with resource
		/// string 7548.
		/// </summary>
		public LegendMarker[] CreateLegendEntries(StdLegendMarkers upMarker, GrapeCity.ActiveReports.Chart.Graphics.Line upLine, BackdropElement upFill, StdLegendMarkers downMarker, GrapeCity.ActiveReports.Chart.Graphics.Line downLine, BackdropElement downFill, string name)
		{
			ArrayList arrayList = new ArrayList();
			string text = strings.bnxt;
			string text2 = strings.bnud;
			LineStyle2 upStyle = new LineStyle2();
			upStyle.Stroke = upLine;
			upStyle.Fill = upFill;
			LegendMarker upItem = new LegendMarker2(upMarker, upStyle, (name == string.Empty) ? text : (name + ResourceStringTable.GetResourceString(7548) + text), null);
			arrayList.Add(upItem);
			LineStyle2 downStyle = new LineStyle2();
			downStyle.Stroke = downLine;
			downStyle.Fill = downFill;
			LegendMarker downItem = new LegendMarker2(downMarker, downStyle, (name == string.Empty) ? text2 : (name + ResourceStringTable.GetResourceString(7548) + text2), null);
			arrayList.Add(downItem);
			return arrayList.ToArray(typeof(LegendMarker)) as LegendMarker[];
		}
	}
	/// <summary>
	/// Stacks each value of one series vertically as trapezoids whose widths follow the running
	/// total.
	/// </summary>
	internal class BarSeriesRenderer : BarSeriesBase
	{
		private class BarShape : ShapeBase2
		{
			private RectangleF bounds;
			private float bottomRatio;

			private GrapeCity.ActiveReports.Chart.Graphics.Backdrop backdrop;
			public GrapeCity.ActiveReports.Chart.Graphics.Backdrop Backdrop
			{
				get { return backdrop; }
				set { backdrop = value; }
			}

			private GrapeCity.ActiveReports.Chart.Graphics.Line borderLine;
			public GrapeCity.ActiveReports.Chart.Graphics.Line BorderLine
			{
				get { return borderLine; }
				set { borderLine = value; }
			}

			public BarShape(RectangleF bounds, float bottomRatio, int index, IMouseHandler mouseHandler)
				: base(index, mouseHandler)
			{
				this.bounds = bounds;
				this.bottomRatio = bottomRatio;
			}

			/// <summary>
			/// The corners run top-left, bottom-left, bottom-right, top-right. The top edge spans
			/// the full width and the bottom edge is width × bottomRatio, centred, so width 100 and
			/// bottomRatio 0.6 put the bottom corners at x + 20 and x + 80. The fill is drawn
			/// before the border so the border stays on top.
			/// </summary>
			protected override void ProcessRender(GraphicsStateBase graphics)
			{
				float x = bounds.X;
				float y = bounds.Y;
				float width = bounds.Width;
				float height = bounds.Height;
				PointF[] points = new PointF[4]
				{
					new PointF(x, y),
					new PointF(x + width * (1f - bottomRatio) / 2f, y + height),
					new PointF(x + width * (1f + bottomRatio) / 2f, y + height),
					new PointF(x + width, y)
				};
				if (Backdrop != null && !Backdrop.IsEffectivelyTransparent)
				{
					graphics.DrawBackdropOutline(Backdrop, points);
				}
				if (BorderLine != null)
				{
					graphics.DrawLine(BorderLine, points, true);
				}
			}
		}

		public BarSeriesRenderer(LabelLayer model)
			: base(model)
		{
		}

		protected override void DrawLabel(GraphicsStateBase graphics, LabelLayer layer, PointF center, float width, float height, SeriesDescriptor series)
		{
			double total;
			IndexedValue[] values = ComputeIndexedValues(series, out total);
			int count = values.Length;
			// Nothing is drawn for an empty series or a non-positive total, or when there is no
			// style and bolz is off.
			if (count <= 0)
			{
				return;
			}
			if (total <= 0.0)
			{
				return;
			}
			if (series.Style == null && !series.Options.bolz)
			{
				return;
			}
			FunnelSeriesStyle style = series.Style as FunnelSeriesStyle;
			float gap = 0f;
			if (style != null && count > 1)
			{
				// Offset is a percentage, clamped by (100 - count) / (count - 1) in integer
				// division. For example, 5 values with Offset 10 give 95 / 4 = 23, min(10, 23) =
				// 10, so gap is 0.1. A single value has no gap.
				gap = Math.Min(style.Offset, (float)((100 - count) / (count - 1))) / 100f;
			}
			ArrayList shapes = new ArrayList(count);
			ArrayList labels = new ArrayList();
			float scaleX = 1f;
			float sum = (float)total;
			float unitX = width / scaleX;
			float unitY = height / sum;
			float offset = 0f;
			for (int j = 0; j < count; j++)
			{
				int index = values[j].akbo;
				// Each value shrinks by (count - 1) × gap so that the gaps fit. With gap 0.1 and 5
				// values, each value is scaled by 0.6, and four gaps of total × 0.1 fill the other
				// 0.4 of the height.
				float value = (float)(values[j].IsEmpty ? double.Epsilon : values[j].Value) * (1f - (float)(count - 1) * gap);
				// widthRatio is the share of the total below this segment's top; bottomRatio is
				// what remains after this value. For example, total 100, offset 0, value 40 give
				// widthRatio 1 and bottomRatio 0.6, so with no gap the next segment starts at
				// width 0.6. The Max keeps the last bottom from going negative.
				float widthRatio = (sum - offset) * scaleX / sum;
				float bottomRatio = Math.Max(0f, (sum - offset - value) / (sum - offset));
				// Centred on center.X; it moves down by offset × unitY and is value × unitY tall.
				RectangleF rectangleF = new RectangleF(center.X + unitX * (scaleX - widthRatio) / 2f - width / 2f, center.Y + unitY * offset, unitX * widthRatio, unitY * value);
				ShapeBase2 shape = CreateBarShape(rectangleF, bottomRatio, index, series);
				shapes.Add(shape);
				if (series.MarkerKind != null && series.MarkerKind.Label != null && series.MarkerKind.Label.bome.Length > 0)
				{
					labels.AddRange(CreateLabels(center, rectangleF, bottomRatio, width, series, style, index, layer));
				}
				// Adds the scaled value plus one gap of total × gap before the next segment.
				offset += value + (float)total * gap;
			}
			// Shapes are drawn before labels, and all labels go in one call, so labels lie over
			// the segments.
			SortShapes(shapes, graphics);
			foreach (ShapeBase2 item in shapes)
			{
				item.__n50a0f223bb57b1cd177bbcc7(graphics);
			}
			if (labels.Count > 0)
			{
				graphics.DrawCollection(labels);
			}
		}

		/// <summary>
		/// A per-point marker takes priority over the series MarkerKind. With an outlined style, a
		/// leader line runs from beside the segment's slanted side out to the edge of the centred
		/// width, and the text anchors at that outer end. Otherwise the text is centred on the
		/// segment.
		/// </summary>
		protected ArrayList CreateLabels(PointF center, RectangleF bounds, float bottomRatio, float width, SeriesDescriptor series, FunnelSeriesStyle style, int index, LabelLayer layer)
		{
			ArrayList arrayList = new ArrayList();
			SeriesMarker marker = series.Options[index].bolr;
			if (marker == null)
			{
				marker = series.MarkerKind;
			}
			TextAnchor textAnchor;
			PointF location;
			if (style != null && style.Outlined)
			{
				PointF[] array = new PointF[2];
				if (style.LabelPlacement == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.LabelsPlacement.Right)
				{
					// X + W(3 + r)/4 is the midpoint of the right side, between X + W and X + W(1
					// + r)/2; X 0, W 100, r 0.6 gives 90, moved 3 outward to 93.
					array[0] = new PointF(bounds.X + bounds.Width * (3f + bottomRatio) / 4f + 3f, bounds.Y + bounds.Height / 2f);
					array[1] = new PointF(center.X + width / 2f, array[0].Y);
					textAnchor = TextAnchor.MiddleLeft;
					location = array[1];
				}
				else
				{
					// Mirrors the right case: X + W(1 - r)/4 is the midpoint of the left side, so
					// W 100, r 0.6 gives 10, moved 3 outward to 7.
					array[1] = new PointF(bounds.X + bounds.Width * (1f - bottomRatio) / 4f - 3f, bounds.Y + bounds.Height / 2f);
					array[0] = new PointF(center.X - width / 2f, array[1].Y);
					textAnchor = TextAnchor.MiddleRight;
					location = array[0];
				}
				LinePath path = new LinePath(array);
				// Without a style border, the leader line takes the same colour as the label text.
				if (style.Border == null)
				{
					path.Line = new GrapeCity.ActiveReports.Chart.Graphics.Line(marker.Label.bomd.bolb);
				}
				else
				{
					path.Line = style.Border;
				}
				arrayList.Add(path);
			}
			else
			{
				location = new PointF(center.X, bounds.Y + bounds.Height / 2f);
				textAnchor = TextAnchor.Center;
			}
			TextStyle textStyle = new TextStyle();
			textStyle.Anchor = textAnchor;
			textStyle.Color = marker.Label.bomd.bolb;
			textStyle.Font = marker.Label.bomd.aivn;
			textStyle.Angle = marker.Label.bomd.bola;
			string text = layer.FormatLabel(series, index, marker.Label.bome);
			TextLabel2 label = new TextLabel2(textStyle, location, text);
			label.Backdrop = marker.Label.bomb.BackdropSource;
			label.Line = marker.Label.boma;
			arrayList.Add(label);
			return arrayList;
		}

		/// <summary>
		/// Takes the backdrop and line for this point's index; SortedBarRenderer overrides this to
		/// return its own shape.
		/// </summary>
		protected virtual ShapeBase2 CreateBarShape(RectangleF bounds, float bottomRatio, int index, SeriesDescriptor series)
		{
			return new BarShape(bounds, bottomRatio, index, series.MouseHandler)
			{
				Backdrop = series.GetBackdrop(index, bounds, false),
				BorderLine = series.GetLine(index)
			};
		}

		/// <summary>
		/// Keeps creation order, top segment first; SortedBarRenderer replaces it.
		/// </summary>
		protected virtual void SortShapes(ArrayList shapes, GraphicsStateBase graphics)
		{
		}
	}
	internal sealed class SortedBarRenderer : BarSeriesRenderer
	{
		private class SortedBarShape : ShapeBase2
		{
			/// <summary>
			/// Orders shapes farthest-first by the distance between Center.Y and the transform's
			/// bnnu, so nearer shapes are drawn last.
			/// </summary>
			internal sealed class YDistanceComparer : IComparer
			{
				private Vector3 transform;

				public YDistanceComparer(GraphicsStateBase graphics)
				{
					transform = graphics.GetTransformMatrix();
				}

				public int Compare(object x, object y)
				{
					if (x == y)
					{
						return 0;
					}
					double distance = Math.Abs(transform.bnnu - ((SortedBarShape)x).Center.Y);
					return Math.Sign(Math.Abs(transform.bnnu - ((SortedBarShape)y).Center.Y) - distance);
				}
			}

			private RectangleF bounds;
			private float bottomRatio;

			private PointF center;
			public PointF Center
			{
				get { return center; }
			}

			private float rotation;

			private GrapeCity.ActiveReports.Chart.Graphics.Line borderLine;
			public GrapeCity.ActiveReports.Chart.Graphics.Line BorderLine
			{
				get { return borderLine; }
				set { borderLine = value; }
			}

			private GrapeCity.ActiveReports.Chart.Graphics.Backdrop backdrop;
			public GrapeCity.ActiveReports.Chart.Graphics.Backdrop Backdrop
			{
				get { return backdrop; }
				set { backdrop = value; }
			}

			/// <summary>
			/// A square base is kept when the style is not a FunnelSeriesStyle, and rotation then
			/// stays 0.
			/// </summary>
			private GrapeCity.ActiveReports.Rendering.Components.Chart.Items.BaseStyle baseStyle = GrapeCity.ActiveReports.Rendering.Components.Chart.Items.BaseStyle.SquareBase;

			public SortedBarShape(RectangleF bounds, float bottomRatio, int index, SeriesDescriptor series)
				: base(index, series.MouseHandler)
			{
				this.bounds = bounds;
				this.bottomRatio = bottomRatio;
				center = new PointF(bounds.X + bounds.Width / 2f, bounds.Y + bounds.Height / 2f);
				if (series.Style is FunnelSeriesStyle style)
				{
					baseStyle = style.BaseShape;
					rotation = style.Rotation;
				}
			}

			/// <summary>
			/// The shape is rebuilt on every render. A square base becomes a four-sided SpikeMarker
			/// with bottomRatio as SpikeLength and rotation as StartAngle. Any other base becomes a
			/// ConeShape with bottomRatio in bnof.
			/// </summary>
			protected override void ProcessRender(GraphicsStateBase graphics)
			{
				ShapeBase2 shape;
				switch (baseStyle)
				{
				case GrapeCity.ActiveReports.Rendering.Components.Chart.Items.BaseStyle.SquareBase:
					shape = new SpikeMarker(BorderLine, Backdrop, bounds)
					{
						SpikeLength = bottomRatio,
						StartAngle = rotation,
						SideCount = 4,
						Scale = 1f
					};
					break;
				default:
					shape = new ConeShape(BorderLine, Backdrop, bounds)
					{
						bnof = bottomRatio,
						bnog = 1f
					};
					break;
				}
				graphics.DrawObject(shape);
			}
		}

		public SortedBarRenderer(LabelLayer model)
			: base(model)
		{
		}

		protected override ShapeBase2 CreateBarShape(RectangleF bounds, float bottomRatio, int index, SeriesDescriptor series)
		{
			return new SortedBarShape(bounds, bottomRatio, index, series)
			{
				Backdrop = series.GetBackdrop(index, bounds, false),
				BorderLine = series.GetLine(index)
			};
		}

		protected override void SortShapes(ArrayList shapes, GraphicsStateBase graphics)
		{
			// Segments farther in Y from the transform's bnnu are drawn first.
			shapes.Sort(new SortedBarShape.YDistanceComparer(graphics));
		}
	}
}
