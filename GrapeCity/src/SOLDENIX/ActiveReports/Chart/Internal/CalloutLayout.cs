/*
 * Collects chart callouts and draws the visible ones. Each callout is either a leader line running
 * outward from a center point or a label-only entry built from given bounds. ArrangeCallouts first
 * has every callout build its label and leader path, shifting it back inside the area between the
 * clip bounds' top-left and ChartSize. It then draws only the callouts that layoutBase returns for
 * the clip bounds. ChartSize should be set before arranging, since it is otherwise empty and the
 * right and bottom limits become zero.
 */
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal sealed class CalloutLayout
	{
		private readonly IList<Callout> _callouts;
		private const float epsilon = 1.0E-05f;
		private readonly GraphicsStateBase _graphics;

		private SizeF _chartSize;

		public CalloutLayout(GraphicsStateBase graphics)
		{
			_callouts = new List<Callout>();
			_graphics = graphics;
		}

		/// <summary>
		/// The segment runs from radius*offset to radius*(1+offset) along the angle, so it is
		/// always one radius long. For example, radius 100 and offset 0.1 give points 10 and 110
		/// from center, which are then transformed to device coordinates.
		/// </summary>
		public Callout AddLeaderLine(PointF center, float offset, float radius, float angle, int index)
		{
			PointF start = center + ChartHelpers.PolarToSize(radius * offset, angle);
			PointF end = center + ChartHelpers.PolarToSize(radius * (1f + offset), angle);
			PointF[] points = new PointF[2] { start, end };
			PointF[] transformed = _graphics.TransformPoints(points);
			Callout callout = new Callout(transformed[0], transformed[1], index);
			_callouts.Add(callout);
			return callout;
		}

		public SizeF ChartSize
		{
			set
			{
				_chartSize = value;
			}
		}

		public void ArrangeCallouts(SeriesDescriptor descriptor, CalloutLayoutBase layoutBase)
		{
			if (_callouts.Count == 0)
			{
				return;
			}
			// Despite its name, midPoint is the clip bounds' top-left corner and serves as the
			// minimum X and Y when shifting labels.
			var midPoint = new PointF(_graphics.ClipBounds.Left, (float)_graphics.ClipBounds.Top);
			var size = new SizeF(_chartSize.Width, _chartSize.Height);
			ChartHelpers.ForEach(_callouts, (Callout callout) => callout.PlaceLabel(descriptor, _graphics, midPoint, size));
			ChartHelpers.ForEach(layoutBase.GetCallouts(_graphics.ClipBounds), (Callout callout) => callout.Draw(_graphics));
		}

		internal void AddLabelCallout(RectangleF bounds, int index)
		{
			_callouts.Add(new Callout(bounds, index));
		}

		internal IList<Callout> Callouts => _callouts;

		internal sealed class Callout
		{
			public readonly PointF StartPoint;

			public readonly PointF EndPoint;

			public readonly int Index;

			public readonly bool IsPointingLeft;

			private bool _isVisible;

			private TextLabel2 _label;

			private LinePath _linePath;

			private RectangleF _bounds;

			public Callout(PointF startPoint, PointF endPoint, int index)
			{
				IsPointingLeft = endPoint.X < startPoint.X;
				StartPoint = startPoint;
				EndPoint = endPoint;
				Index = index;
			}

			/// <summary>
			/// Label-only callouts get a ready label and a path of three empty points, so
			/// PlaceLabel returns at once for them.
			/// </summary>
			internal Callout(RectangleF bounds, int index)
			{
				Index = index;
				_label = new TextLabel2(new TextStyle(), PointF.Empty, index.ToString());
				_linePath = new LinePath(new GrapeCity.ActiveReports.Chart.Graphics.Line(), new PointF[3]);
				_bounds = bounds;
			}

			public void PlaceLabel(SeriesDescriptor descriptor, GraphicsStateBase graphics, PointF origin, SizeF chartSize)
			{
				// A label that already exists is never rebuilt, so repeated ArrangeCallouts calls
				// keep earlier moves.
				if (_label != null)
				{
					return;
				}
				var marker = descriptor.Options[Index].Marker ?? descriptor.MarkerKind;
				string labelText = descriptor.Owner.FormatLabel(descriptor, Index, marker.Label.Format);
				var sliceStyle = descriptor.Options[Index].Style as SliceStyle;
				// Labels are shifted into the chart only when the slice is not scaled above 1.
				bool canShift = sliceStyle == null || sliceStyle.Scale <= 1f;
				var points = new PointF[3];
				var delta = new SizeF(EndPoint - new SizeF(StartPoint));
				float length = (float)System.Math.Sqrt(delta.Width * delta.Width + delta.Height * delta.Height);
				float weight = marker.Weight;
				// A weight within epsilon of 1 gives factor 1; otherwise factor is half the
				// weight, so weight 3 gives 1.5.
				float factor = ((System.Math.Abs(marker.Weight - 1f) < epsilon) ? 1f : (marker.Weight * 0.5f));
				points[0] = EndPoint;
				// The elbow lies a further 20% of delta past EndPoint, with its vertical part
				// scaled by weight. The tail runs horizontally 15% of the leader length times
				// factor, toward the pointing side. With delta (30,40), length 50 and weight 1,
				// the elbow is EndPoint+(6,8) and the tail adds ±7.5 in X.
				points[1] = EndPoint + new SizeF(delta.Width * 0.2f, weight * delta.Height * 0.2f);
				points[2] = points[1] + new SizeF(factor * 0.15f * length * (IsPointingLeft ? (-1) : 1), 0f);
				var label = new TextLabel2(new TextStyle
				{
					Anchor = (IsPointingLeft ? TextAnchor.BottomRight : TextAnchor.BottomLeft),
					Color = marker.Label.TextStyle.Color,
					Font = marker.Label.TextStyle.Font,
					Angle = marker.Label.TextStyle.Angle
				}, points[2], labelText)
				{
					Backdrop = marker.Label.BackdropStyle.Backdrop,
					Line = marker.Label.Line
				};
				_label = label;
				_linePath = new LinePath(new GrapeCity.ActiveReports.Chart.Graphics.Line(marker.Label.TextStyle.Color), points);
				// The bounds are those of the label's drawn polygon, grown by 1 on every side.
				_bounds = RectangleF.Inflate(GeometryUtil.GetQuadBounds(graphics.GetPolygon(label, false)), 1f, 1f);
				if (!canShift)
				{
					return;
				}
				float width = 0f;
				// The left limit wins over the right, and the top over the bottom. A label whose X
				// is 5 left of origin moves 5 right.
				if (_bounds.X < origin.X)
				{
					width = origin.X - _bounds.X;
				}
				else if (_bounds.Right > chartSize.Width)
				{
					width = chartSize.Width - _bounds.Right;
				}
				float height = 0f;
				if (_bounds.Y < origin.Y)
				{
					height = origin.Y - _bounds.Y;
				}
				else if (_bounds.Bottom > chartSize.Height)
				{
					height = chartSize.Height - _bounds.Bottom;
				}
				Move(new SizeF(width, height));
			}

			public bool IsVisible
			{
				get
				{
					return _isVisible;
				}
				set
				{
					_isVisible = value;
				}
			}

			public void Move(SizeF offset)
			{
				Move(offset, MoveOption.None);
			}

			[System.Flags]
			public enum MoveOption
			{
				None = 0,
				KeepCalloutMidPointX = 1
			}

			/// <summary>
			/// The label and the tail end move by offset, while the first point never moves. The
			/// elbow drops its horizontal part when KeepCalloutMidPointX is set.
			/// </summary>
			public void Move(SizeF offset, MoveOption option)
			{
				SizeF midOffset = offset;
				if ((option & MoveOption.KeepCalloutMidPointX) != 0)
				{
					midOffset.Width = 0f;
				}
				_label.Location += offset;
				_linePath.Points[1] += midOffset;
				_linePath.Points[2] += offset;
				// An elbow outside the box spanned by the first and last points is collapsed onto
				// the first point.
				if (_linePath.Points[1].X > System.Math.Max(_linePath.Points[0].X, _linePath.Points[2].X) || _linePath.Points[1].X < System.Math.Min(_linePath.Points[0].X, _linePath.Points[2].X) || _linePath.Points[1].Y > System.Math.Max(_linePath.Points[0].Y, _linePath.Points[2].Y) || _linePath.Points[1].Y < System.Math.Min(_linePath.Points[0].Y, _linePath.Points[2].Y))
				{
					_linePath.Points[1] = _linePath.Points[0];
				}
				_bounds.Offset(offset.ToPointF());
			}

			public RectangleF Bounds
			{
				get
				{
					return _bounds;
				}
			}

			public void Draw(GraphicsStateBase graphics)
			{
				// IsVisible starts false, so only callouts that have been marked visible are
				// drawn.
				if (IsVisible)
				{
					graphics.DrawLineJoin(_linePath.Line, _linePath.Points, _linePath.Closed, true, _linePath.LineJoin, false);
					graphics.DrawLabel(_label.TextStyle, _label.Location, _label.Text, _label.Line, _label.Backdrop, false);
				}
			}
		}
	}
}
