using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Draw;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using Vector3d = GrapeCity.ActiveReports.Chart.Internal.Vector3d;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using static GrapeCity.ActiveReports.Core.Rendering.Internal.GeometryHelper;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Reversal chart: consecutive values are joined, and a new segment starts whenever a value
	/// leaves the range of the previous two.
	/// </summary>
	internal class CandlestickRenderer : TrendRendererBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CandlestickRenderer"/> class with the specified parameters.
		/// </summary>
		/// <param name="fillInFirstCandlestick">
		/// If set to <c>true</c>, no closing line is drawn for the first point of the series; 
		/// otherwise <c>false</c>.
		/// </param>
		protected CandlestickRenderer(bool fillInFirstCandlestick) : base(fillInFirstCandlestick)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CandlestickRenderer"/> class.
		/// </summary>
		public CandlestickRenderer() : this(false)
		{
		}

		/// <summary>
		/// Draws the elements.
		/// </summary>
		/// <param name="graphics">The graphics interface to draw.</param>
		/// <param name="view">The view to process.</param>
		/// <param name="index">The index of the view being drawn.</param>
		protected override void DrawSegments(Viewport3D graphics, SeriesView view, int index)
		{
			Vector3d vec = graphics.PlaneOrigin;
			// Moves the plane to the middle of the layer depth.
			vec.Z += Layer.drawWidth * Layer.drawHeight / 2.0F;
			graphics.SetPlane(vec, graphics.PlaneAxisX, graphics.PlaneAxisY);

			IChartValueSeries set = view.Series;
			ArrayList res = new ArrayList();
			List<PointF> points = new List<PointF>();

			// Reads set[0] and set[1] with no count check, so the series must hold at least two
			// values.
			double cval = set[0];
			PointF p = new PointF(Layer.AxisX.ToWorldFromValue(startIndex), Layer.AxisY.ToWorldFromValue(cval));
			points.Add(p);
			SetMarkerPosition(index, 0, p);

			float prevValue = (float) cval;
			float nextValue = (float) set[1];
			Direction direction = Math.Sign(nextValue - cval) >= 0 ? Direction.Uptrend : Direction.Downtrend;
			float prevMinValue = Math.Min(prevValue, nextValue);
			float prevMaxValue = Math.Max(prevValue, nextValue);
			for (int i = 1; i < set.Count; ++i)
			{
				nextValue = (float) set[i];
				float left = Layer.AxisX.ToWorldFromValue(startIndex + i);
				points.Add(new PointF(left, Layer.AxisY.ToWorldFromValue(prevValue)));

				// A breakout past the previous min or max ends the current segment at that edge
				// and starts the next one there, with the new direction.
				if (nextValue > prevMaxValue || nextValue < prevMinValue)
				{
					PointF p1;
					Direction d;
					if (nextValue > prevMaxValue) //(box = up-box, close point is higher than open point)
					{
						p1 = new PointF(left, Layer.AxisY.ToWorldFromValue(prevMaxValue));
						d = Direction.Uptrend;
					}
					else //(box = down-box, close point is lower than open point)
					{
						p1 = new PointF(left, Layer.AxisY.ToWorldFromValue(prevMinValue));
						d = Direction.Downtrend;
					}

					points.Add(p1);
					Drawable draw3DElement = CreateTrendShape(points.ToArray(), direction, view);
					res.Add(draw3DElement);
					points.Clear();
					points.Add(p1);
					direction = d;
				}

				p = new PointF(left, Layer.AxisY.ToWorldFromValue(nextValue));
				points.Add(p);
				SetMarkerPosition(index, i, p);

				// The range compared against is only the last two values, not the whole segment.
				prevMinValue = Math.Min(prevValue, nextValue);
				prevMaxValue = Math.Max(prevValue, nextValue);
				prevValue = nextValue;
			}

			// points is never null, so the last segment is always added.
			if (points != null)
			{
				res.Add(CreateTrendShape(points.ToArray(), direction, view));
			}

			// The segments are sorted against the viewport before drawing so the depth order is
			// right.
			SortSegments(res, graphics);
			graphics.Draw(res);
		}

		/// <summary>
		/// Creates graphics for the box.
		/// </summary>
		/// <param name="points">Points that form the box.</param>
		/// <param name="direction">The direction of the box - up or down.</param>
		/// <param name="view">The view of the series that is drawn.</param>
		/// <returns>An object that actually draws the box.</returns>
		protected virtual Drawable CreateTrendShape(PointF[] points, Direction direction, SeriesView view)
		{
			ReversalStyle style = view.Style as ReversalStyle;
			// With no pen set in the style, downtrends fall back to blue and uptrends to coral.
			Pen2 line = direction == Direction.Downtrend ? style.DownswingLine : style.UpswingLine;
			if (line == null)
			{
				line = direction == Direction.Downtrend ?
					new Pen2(Color.Blue) :
					new Pen2(Color.Coral);
			}
			return new Polygon3D(line, points);
		}
	}
}
