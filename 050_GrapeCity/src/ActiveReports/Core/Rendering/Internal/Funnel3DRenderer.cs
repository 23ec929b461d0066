/*
 * Draws funnel segments as 3D solids rather than flat polygons. CreateSegment wraps each segment's
 * bounds and edge factors in a Segment3D, and SortSegments orders them by distance from the
 * observer so the farthest is drawn first. When rendered, each Segment3D reads the renderer's
 * NeckHeight and NeckWidth, already converted to drawing coordinates by the base layout, and picks
 * a tapered solid, a straight solid or a neck solid depending on where the neck falls in its
 * bounds. Neck3D builds the round neck from two caps, a tapered body and a tube, drawn in an order
 * that depends on which faces point toward the observer.
 */
using System;
using System.Collections;
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class Funnel3DRenderer : FunnelRenderer
	{
		// Methods
		protected override ChartDrawable CreateSegment(RectangleF bounds, float topFactor, float bottomFactor, int index, ChartSeries2 series)
		{
			// Fill and border come from the series per point, using the segment bounds for the
			// fill.
			Segment3D segment = new Segment3D(bounds, topFactor, bottomFactor, this, index, series);
			if (segment != null)
			{
				segment.FillStyle = series.GetPointFillStyle(index, bounds, false);
				segment.LineStyle = series.GetPointBorderStyle(index);
			}
			return segment;
		}

		protected override void SortSegments(ArrayList segments, Graphics3DBase graphics)
		{
			// DepthComparer captures the observer point when sorting begins, so the order matches
			// the current view.
			segments.Sort(new Segment3D.DepthComparer(graphics));
		}

		// Nested Types
		private sealed class Segment3D : ChartDrawable
		{
			// Fields
			private const int VERTEX_COUNT = 4;
			private const float DEFAULT_DEPTH = 1f;
			private PointF center;
			private RectangleF bounds;
			private float topFactor;
			private float bottomFactor;
			private Funnel3DRenderer funnel;
			private float rotationAngle;
			private Pen2 lineStyle;
			private ChartBackdrop fillStyle;
			/// <summary>
			/// Square base unless the series style says otherwise; the rotation angle is applied
			/// only to square-base pyramids.
			/// </summary>
			private BaseStyle baseStyle = BaseStyle.SquareBase;

			// Methods
			public Segment3D(RectangleF bounds, float topFactor, float bottomFactor, Funnel3DRenderer funnel, int itemIndex, ChartSeries2 sv) : base(itemIndex, sv.ControlMouseHandler)
			{
				this.bounds = bounds;
				this.topFactor = topFactor;
				this.bottomFactor = bottomFactor;
				this.funnel = funnel;
				// The center is cached for depth sorting, where only its Y is compared.
				this.center = new PointF(bounds.X + (bounds.Width / 2f), bounds.Y + (bounds.Height / 2f));
				FunnelSeriesStyle style = sv.Style as FunnelSeriesStyle;
				if (style != null)
				{
					this.baseStyle = style.BaseStyle;
					this.rotationAngle = style.RotationAngle;
				}
			}

			// Properties
			public ChartBackdrop FillStyle
			{
				get
				{
					return this.fillStyle;
				}
				set
				{
					this.fillStyle = value;
				}
			}
			public Pen2 LineStyle
			{
				get
				{
					return this.lineStyle;
				}
				set
				{
					this.lineStyle = value;
				}
			}
			public PointF Center
			{
				get
				{
					return this.center;
				}
			}

			protected override void Render(Graphics3DBase graphics)
			{
				// Factors are fractions of the bounds width; a segment under one unit wide at both
				// ends draws nothing.
				float topWidth = this.topFactor * this.bounds.Width;
				float bottomWidth = this.bottomFactor * this.bounds.Width;
				if (topWidth < 1f)
				{
					if (bottomWidth < 1f)
					{
						return;
					}
				}
				float neckY = this.funnel.NeckHeight;
				float neckWidth = this.funnel.NeckWidth;
				// Flipped when the top is at least as wide as the bottom; a zero bottom width also
				// counts, since the ratio becomes infinite.
				bool flipped = !((topWidth / bottomWidth) < 1f);
				Vector3d origin = graphics.PlaneOrigin;
				Vector3d axisX = graphics.PlaneAxisX;
				Vector3d axisY = graphics.PlaneAxisY;
				RectangleF shapeBounds;
				float radiusFactor;
				// The solid is built with its wider end on the plane origin and a radius factor of
				// at most 1: unflipped, the origin sits at bounds.Y; flipped, it moves to bounds.Y
				// + Height and the axes are negated so the shape grows back toward bounds.Y.
				if (!flipped)
				{
					shapeBounds = new RectangleF(-bottomWidth / 2f, 0f, bottomWidth, this.bounds.Height);
					radiusFactor = topWidth / bottomWidth;
					origin += (axisX * (this.bounds.X + (this.bounds.Width / 2f))) + (axisY * this.bounds.Y);
				}
				else
				{
					shapeBounds = new RectangleF(-topWidth / 2f, 0f, topWidth, this.bounds.Height);
					radiusFactor = bottomWidth / topWidth;
					origin += (axisX * (this.bounds.X + (this.bounds.Width / 2f))) + (axisY * (this.bounds.Y + this.bounds.Height));
				}
				ChartDrawable shape;
				// A neck strictly inside the segment gives a neck shape whose neck length is neckY
				// - bounds.Y; neckY at or before bounds.Y gives a tapered frustum; otherwise the
				// whole segment lies in the neck and gets a straight solid.
				if ((this.bounds.Y < neckY) && (neckY < (this.bounds.Y + this.bounds.Height)))
				{
					shape = this.CreateNeckShape(shapeBounds, neckWidth, neckY - this.bounds.Y);
				}
				else if (neckY <= this.bounds.Y)
				{
					shape = this.CreateFrustum(shapeBounds, radiusFactor);
				}
				else
				{
					shape = this.CreatePrism(shapeBounds, neckWidth);
				}
				// StateScope restores the previous plane after drawing, so the next segment starts
				// from the unmodified plane.
				using(new Graphics3DBase.StateScope(graphics))
				{
					if (!flipped)
					{
						graphics.SetPlane(origin, axisX, axisY);
					}
					else
					{
						graphics.SetPlane(origin, -axisX, -axisY);
					}
					graphics.Draw(shape);
				}
			}

			/// <summary>
			/// Square bases become four-sided pyramids with the style's rotation, other bases
			/// become cones, both with depth 1.
			/// </summary>
			private ChartDrawable CreateFrustum(RectangleF bounds, float radiusFactor)
			{
				ChartDrawable shape;
				if (this.baseStyle == BaseStyle.SquareBase)
				{
					shape = new Pyramid2(this.LineStyle, this.FillStyle, bounds)
					{
						TopRadiusFactor = radiusFactor,
						RotationAngle = this.rotationAngle,
						VertexCount = 4,
						Depth = 1f
					};
				}
				else
				{
					shape = new Cone3D(this.LineStyle, this.FillStyle, bounds)
					{
						TopRadiusFactor = radiusFactor,
						Depth = 1f
					};
				}
				return shape;
			}

			private ChartDrawable CreatePrism(RectangleF bounds, float neckWidth)
			{
				ChartDrawable shape;
				// A top radius factor of 1 keeps the cross-section constant at the full
				// shapeBounds width.
				if (this.baseStyle == BaseStyle.SquareBase)
				{
					shape = new Pyramid2(this.LineStyle, this.FillStyle, bounds)
					{
						TopRadiusFactor = 1f,
						RotationAngle = this.rotationAngle,
						VertexCount = 4,
						Depth = 1f
					};
				}
				else
				{
					shape = new Cone3D(this.LineStyle, this.FillStyle, bounds)
					{
						TopRadiusFactor = 1f,
						Depth = 1f
					};
				}
				return shape;
			}

			private ChartDrawable CreateNeckShape(RectangleF bounds, float neckWidth, float neckHeight)
			{
				ChartDrawable shape;
				// Square bases approximate the neck with one pyramid tapering to neckWidth; round
				// bases need a positive neck width and height, otherwise no shape is returned.
				if (this.baseStyle == BaseStyle.SquareBase)
				{
					shape = new Pyramid2(this.LineStyle, this.FillStyle, bounds)
					{
						TopRadiusFactor = neckWidth / bounds.Width,
						RotationAngle = this.rotationAngle,
						VertexCount = 4,
						Depth = 1f
					};
				}
				else if (neckWidth > 0 && neckHeight > 0)
				{
					shape = new Neck3D(this.LineStyle, this.FillStyle, bounds, neckWidth, neckHeight);
				}
				else
				{
					shape = null;
				}
				return shape;
			}

			// Nested Types
			internal sealed class DepthComparer : IComparer
			{
				// Fields
				private Vector3d observer;

				// Methods
				public DepthComparer(Graphics3DBase device)
				{
					this.observer = device.GetObserverPoint();
				}

				/// <summary>
				/// Puts farther segments first: the result is negative when x lies farther from the
				/// observer along Y, which gives back-to-front drawing.
				/// </summary>
				public int Compare(object x, object y)
				{
					if (x == y)
					{
						return 0;
					}
					Segment3D first = (Segment3D) x;
					Segment3D second = (Segment3D) y;
					double firstDistance = Math.Abs(this.observer.Y - first.Center.Y);
					return Math.Sign(Math.Abs(this.observer.Y - second.Center.Y) - firstDistance);
				}
			}
		}

		/// <summary>
		/// Round neck solid: a body narrowing from the base width to the neck width, then a tube of
		/// neckHeight, closed by circular caps at both ends.
		/// </summary>
		private sealed class Neck3D : ChartDrawable
		{
			// Fields
			private RectangleF bounds;
			private float neckWidth;
			private float neckHeight;
			private Pen2 lineStyle;
			private ChartBackdrop fillStyle;

			// Methods
			public Neck3D(Pen2 lineStyle, ChartBackdrop fillStyle, RectangleF bounds, float neckWidth, float neckHeight)
			{
				// The 0.001 tolerance lets a neck equal to the bounds pass despite float rounding;
				// zero or negative sizes throw.
				if (((neckWidth <= 0) || ((neckWidth - bounds.Width) > 0.001f)))
				{
					throw new System.ArgumentException("Neck.ctor: neckWidth must be in a valid range!");
				}
				if (((neckHeight <= 0) || ((neckHeight - bounds.Height) > 0.001f)))
				{
					throw new System.ArgumentException("Neck.ctor: neckHeight must be in a valid range!");
				}
				this.lineStyle = lineStyle;
				this.fillStyle = fillStyle;
				this.bounds = bounds;
				this.neckWidth = neckWidth;
				this.neckHeight = neckHeight;
			}

			protected override void Render(Graphics3DBase graphics)
			{
				using(new Graphics3DBase.StateScope(graphics))
				{
					Vector3d axisX = graphics.PlaneAxisX;
					Vector3d axisY = graphics.PlaneAxisY;
					Vector3d normal = -graphics.PlaneNormal;
					// Footprints are squares centred on the plane origin, sized by the neck width
					// and the base width.
					RectangleF neckBounds = new RectangleF(-this.neckWidth / 2f, -this.neckWidth / 2f, this.neckWidth, this.neckWidth);
					RectangleF baseBounds = new RectangleF(-this.bounds.Width / 2f, -this.bounds.Width / 2f, this.bounds.Width, this.bounds.Width);
					float neckRatio = this.neckWidth / this.bounds.Width;
					float height = this.bounds.Height;
					Vector3d origin = graphics.PlaneOrigin;
					origin += (axisX * (this.bounds.X + (this.bounds.Width / 2f)));
					origin += (axisY * this.bounds.Y);
					// Painter's order over four steps: a cap facing the observer is drawn last
					// (step 3), one facing away first (step 0). Body and neck take steps 1 and 2,
					// with the neck second when its plane faces the observer.
					int bottomCapStep = graphics.IsPlaneOrientedToObserver(origin, axisX, -normal) ? 3 : 0;
					int topCapStep = graphics.IsPlaneOrientedToObserver((origin + (axisY * height)), axisX, normal) ? 3 : 0;
					bool neckVisible = graphics.IsPlaneOrientedToObserver(origin + (axisY * (height - this.neckHeight)), axisX, normal);
					int bodyStep = neckVisible ? 1 : 2;
					int neckStep = neckVisible ? 2 : 1;
					for (int step = 0; step < 4; step++)
					{
						if (step == bottomCapStep)
						{
							graphics.SetPlane(origin, axisX, -normal);
							graphics.FillCone(this.lineStyle, this.fillStyle, new PointF(0f, 0f), 0f, 0f, baseBounds.Width / 2, baseBounds.Width / 2, 0, (float)(2 * Math.PI), false);
						}
						if (step == topCapStep)
						{
							graphics.SetPlane(origin + (axisY * height), axisX, normal);
							graphics.FillCone(this.lineStyle, this.fillStyle, new PointF(0f, 0f), 0f, 0f, this.neckWidth / 2, this.neckWidth / 2, 0, (float)(2 * Math.PI), false);
						}
						if (step == bodyStep)
						{
							graphics.SetPlane(origin, axisX, normal);
							// The body runs from the base to height - neckHeight and narrows by
							// neckRatio; it has no outline.
							graphics.FillSector(null, this.fillStyle, new PointF(0f, 0f), baseBounds, height - this.neckHeight, 0, 2f * (float) Math.PI, neckRatio);
						}
						if (step == neckStep)
						{
							graphics.SetPlane(origin + (axisY * (height - this.neckHeight)), axisX, normal);
							// The neck tube spans neckHeight with ratio 0.99, so it is almost
							// straight.
							graphics.FillSector(null, this.fillStyle, new PointF(0f, 0f), neckBounds, this.neckHeight, 0, 2f * (float) Math.PI, 0.99f);
						}
					}
				}
			}
		}
	}
}
