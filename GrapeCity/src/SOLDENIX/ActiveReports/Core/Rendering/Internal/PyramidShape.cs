/*
 * Chart shapes that each keep their geometry and pen and fill styles, and hand them to a
 * Viewport3D when RenderContent runs. PyramidShape does the real work. It builds one 3D plane per
 * face of a regular-polygon pyramid or frustum, then draws a shared 2D polygon onto each plane,
 * with back-facing planes drawn first. RectangleShape is a four-corner Polygon3D that uses a
 * direct rectangle call while it stays axis-aligned and has no visible outline. The ring sector,
 * cylinder and text label shapes pass their stored values straight to the matching viewport call.
 */
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using Vector3d = GrapeCity.ActiveReports.Chart.Internal.Vector3d;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal {
	sealed class PyramidShape: Drawable {
		public PyramidShape(Pen2 lineStyle, BackdropFill fillStyle, RectangleF bounds) {
			this.lineStyle = lineStyle;
			this.fillStyle = fillStyle;
			this.bounds = bounds;
		}

		/// <summary>
		/// Layout of the plane array: the top cap, then the bottom cap, then one side face per base
		/// vertex starting at index 2.
		/// </summary>
		const int TOP_PLANE_IDX = 0;
		const int BOTTOM_PLANE_IDX = 1;
		const int FIRSTSIDE_PLANE_IDX = 2;

		/// <summary>
		/// Defaults to a triangular base; the VertexCount setter rejects values below 3.
		/// </summary>
		int vertexCount = 3;
		/// <summary>
		/// Size of the top cap relative to the base: 0 gives a pointed pyramid, 1 a prism, and
		/// values above 1 a top wider than the base.
		/// </summary>
		float topRadiusFactor;
		float rotationAngle;
		float depth = 1;
		float offsetZ;
		RectangleF bounds;
		BackdropFill fillStyle;
		Pen2 lineStyle;

		public BackdropFill FillStyle {
			get => fillStyle;
			set => fillStyle = value;
		}

		public Pen2 LineStyle {
			get => lineStyle;
			set => lineStyle = value;
		}

		public RectangleF Bounds {
			get => bounds;
			set => bounds = value;
		}

		public float Depth {
			get => depth;
			set => depth = value;
		}

		public float OffsetZ {
			get => offsetZ;
			set => offsetZ = value;
		}

		public int VertexCount {
			get => vertexCount;
			set {
				if (value < 3) { throw new ArgumentOutOfRangeException("ShapePyramid.Planes", value, "Should be equal or more than 3"); }
				vertexCount = value;
			}
		}

		/// <summary>
		/// Accepts 0 through 10 inclusive; any other value throws.
		/// </summary>
		public float TopRadiusFactor {
			get => topRadiusFactor;
			set {
				if (value < 0 || value > 10) { throw new ArgumentOutOfRangeException("ShapePyramid.RadiusBottom", value, "Should be positive and less than 10"); }
				topRadiusFactor = value;
			}
		}

		public float RotationAngle {
			get => rotationAngle;
			set => rotationAngle = value;
		}

		protected override void RenderContent(Viewport3D output) {
			using (new Viewport3D.StateScope(output)) {
				// Local frame: ortOrigin is the base centre (horizontal middle of bounds at
				// bounds.Y, moved offsetZ along Z), ortHorz spans half the width and ortVert the
				// full height.
				GrapeCity.ActiveReports.Chart.Internal.Vector3d ortOrigin = output.PlaneOrigin + output.PlaneAxisX * (this.bounds.X + this.bounds.Width / 2) + output.PlaneAxisY * this.bounds.Y + GrapeCity.ActiveReports.Chart.Internal.Vector3d.UnitZ * this.offsetZ;
				GrapeCity.ActiveReports.Chart.Internal.Vector3d ortHorz = output.PlaneAxisX * this.bounds.Width / 2;
				GrapeCity.ActiveReports.Chart.Internal.Vector3d ortVert = output.PlaneAxisY * this.bounds.Height;
				// ortAux is derived from ortHorz and ortVert and rescaled so its length is depth
				// times half the width, e.g. width 40 and depth 0.5 give length 10. It is negated
				// on a left-handed viewport.
				GrapeCity.ActiveReports.Chart.Internal.Vector3d ortAux = -(ortHorz ^ ortVert);
				ortAux *= this.depth * this.bounds.Width / 2 / ortAux.Length;
				if (output.IsLeftHanded) { ortAux = -ortAux; }

				// Base vertices lie on the unit circle, evenly spaced from rotationAngle in
				// radians. With 4 vertices and angle 0 they are (1,0), (0,1), (-1,0) and (0,-1); X
				// maps onto ortHorz and Y onto ortAux.
				float angleDelta = (float)(2 * Math.PI / vertexCount);
				var vertices = new PointF[vertexCount];
				for (int i = 0; i < vertexCount; i++) {
					var angle = rotationAngle + angleDelta * i;
					vertices[i] = new PointF((float)Math.Cos(angle), (float)Math.Sin(angle));
				}

				PyramidPlane[] planes2dTransform = new PyramidPlane[vertexCount + 2];
				// The top cap frame sits at ortOrigin+ortVert with both axes scaled by
				// topRadiusFactor, so the same unit-circle polygon shrinks or grows there.
				planes2dTransform[TOP_PLANE_IDX] = new PyramidPlane(ortOrigin + ortVert, ortHorz * topRadiusFactor, ortAux * topRadiusFactor);
				// The bottom cap negates its X axis, and points2 mirrors X back, so the drawn base
				// lands on the same vertices as the side faces.
				planes2dTransform[BOTTOM_PLANE_IDX] = new PyramidPlane(ortOrigin, -ortHorz, ortAux);
				for (int i = 0; i < vertexCount; i++) {
					// Side i has its origin at the midpoint of the edge from vertex i to vertex
					// i+1 (the modulo wraps the last vertex to the first). Its X axis is half that
					// edge, so local x from -1 to 1 covers the whole edge.
					var basePoint = new PointF((vertices[i].X + vertices[(i + 1) % vertexCount].X) / 2, (vertices[i].Y + vertices[(i + 1) % vertexCount].Y) / 2);
					var origin3d = ortOrigin + ortHorz * basePoint.X + ortAux * basePoint.Y;
					var ortHorz3d = ortHorz * (vertices[(i + 1) % vertexCount].X - vertices[i].X) / 2 + ortAux * (vertices[(i + 1) % vertexCount].Y - vertices[i].Y) / 2;
					// At local y=1 the point is midpoint*topRadiusFactor+ortVert. The topEdge
					// corner (t,1) therefore lands on t times vertex i+1 plus ortVert, and with
					// t=0 every side meets at the apex above the centre.
					var ortVert3d = ortVert + ortHorz * basePoint.X * (topRadiusFactor - 1) + ortAux * basePoint.Y * (topRadiusFactor - 1);
					planes2dTransform[FIRSTSIDE_PLANE_IDX + i] = new PyramidPlane(origin3d, ortHorz3d, ortVert3d);
				}

				// Fits the fill to the area the side trapezoid covers in plane coordinates. For
				// t>1 the area widens: t=2 inflates it by 1 on each side, giving (-2,0,4,1).
				var planeRect = new RectangleF(-1, 0, 2, 1);
				if (topRadiusFactor > 1) {
					planeRect.Inflate(planeRect.Width * (topRadiusFactor - 1) / 2, 0);
				}
				fillStyle.FitToRectangle(planeRect);

				//create standalone planes
				Polygon3D topEdge = new Polygon3D(new PointF[] {
					new PointF(-1, 0), new PointF(1, 0),
					new PointF(topRadiusFactor * 1, 1), new PointF(-topRadiusFactor * 1, 1)
				});
				// One trapezoid serves every side face, placed by the plane set before each draw.
				// It holds fillStyle itself, fitted above.
				topEdge.FillStyle = fillStyle;
				topEdge.LineStyle = lineStyle;
				topEdge.IsClosed = true;

				var points1 = new PointF[vertexCount];
				var points2 = new PointF[vertexCount];
				for (int i = 0; i < vertexCount; i++) {
					var angle = rotationAngle + angleDelta * i;
					points1[i] = new PointF((float)Math.Cos(angle) * 1, (float)Math.Sin(angle) * 1);
					points2[i] = new PointF(-points1[i].X, points1[i].Y);
				}
				// The caps use a clone of the fill fitted to the 2x2 square around the unit
				// circle, which leaves the side fit untouched.
				Polygon3D topAndBottom = new Polygon3D(points1);
				topAndBottom.FillStyle = (BackdropFill)fillStyle.Clone();
				topAndBottom.LineStyle = lineStyle;
				topAndBottom.IsClosed = true;
				RectangleF backdropBounds = new RectangleF(-1, -1, 2, 2);
				topAndBottom.FillStyle.FitToRectangle(backdropBounds);

				//draw planes
				for (int p = 0; p < 2; p++) {
					// Pass 0 draws planes facing away from the observer and pass 1 those facing
					// it, so front faces paint over back ones. With orthogonal projection, pass 0
					// is skipped and only facing planes are drawn.
					if (p == 0 && output.Projection == ProjectionType.Orthogonal) continue;
					bool paintFront = p != 0;
					for (int i = 0; i < planes2dTransform.Length; i++) {
						var transform = planes2dTransform[i];
						if (paintFront != output.IsPlaneOrientedToObserver(transform.Origin, transform.OX, transform.OY)) continue;
						output.SetPlane(transform.Origin, transform.OX / 1, transform.OY / 1);

						if (i < 2) {
							// Index 0 is the top cap drawn with points1; index 1 is the bottom cap
							// drawn with the mirrored points2.
							topAndBottom.Points = i == 0 ? points1 : points2;
							SetBackdropDirectionForSublayers(topAndBottom, i);
							output.Draw(topAndBottom);
						} else {
							output.Draw(topEdge);
						}
					}
				}
			}
		}

		public override float GetVerticalPosition() {
			return bounds.Bottom;
		}

		/// <summary>
		/// For gradient fills, a TopBottom gradient paints the top cap flat in Color and the bottom
		/// cap in Color2, and other gradients get the shared fillStyle fitted for the sides.
		/// Non-gradient fills keep what the polygon holds, at first the clone.
		/// </summary>
		private void SetBackdropDirectionForSublayers(Polygon3D topAndBottom, int idx) {
			if (fillStyle.Style == BackdropStyle.Gradient) {
				if (idx == 0 && fillStyle.Gradient == GradientType.TopBottom) {
					topAndBottom.FillStyle = new BackdropFill(fillStyle.Color, fillStyle.Alpha);
					return;
				} else if (idx == 1 && fillStyle.Gradient == GradientType.TopBottom) {
					topAndBottom.FillStyle = new BackdropFill(fillStyle.Color2, fillStyle.Alpha);
					return;
				}
				topAndBottom.FillStyle = fillStyle;
			}
		}

		/// <summary>
		/// Origin and two axis vectors of one face, passed to output.SetPlane before that face is
		/// drawn.
		/// </summary>
		sealed class PyramidPlane {
			public readonly Vector3d Origin, OX, OY;

			public PyramidPlane(Vector3d origin, Vector3d ox, Vector3d oy) {
				this.Origin = origin;
				this.OX = ox;
				this.OY = oy;
			}
		}

	}

	sealed class RectangleShape: Polygon3D {
		
		/// <summary>
		/// Moves only one corner, which can leave the shape non-rectangular; RenderContent then
		/// takes the polygon path.
		/// </summary>
		public PointF BottomLeft {
			get => Points[0];
			set => Points[0] = value;
		}

		/// <summary>
		/// Corner layout: Points[0] is (x, y+h), [1] is (x, y), [2] is (x+w, y) and [3] is (x+w,
		/// y+h). The getter reads the size from [1] and [3].
		/// </summary>
		public RectangleF Bounds {
			get => new RectangleF(Points[1], new SizeF(Points[3].X - Points[1].X, Points[3].Y - Points[1].Y));
			set {
				Points[1] = new PointF(value.X, value.Y);
				Points[2] = new PointF(value.X+value.Width, value.Y);
				Points[3] = new PointF(value.X+value.Width, value.Y+value.Height);
				Points[0] = new PointF(value.X, value.Y+value.Height);
			}
		}

		/// <summary>
		/// Allocates the four corners that the Bounds setter fills; both public constructors chain
		/// here first.
		/// </summary>
		private RectangleShape() : base(new PointF[4]) {}

		public override bool IsClosed {
			get => true;
			// Always closed: assigning false throws, and assigning true does nothing.
			set {if (!value) throw new ArgumentException("Rectangle should be closed");}
		}

		public override float GetVerticalPosition() { return this.Points[0].Y; }

		public RectangleShape(Pen2 lineStyle, BackdropFill fillStyle, float x, float y, float width, float height) : this(lineStyle, fillStyle, new RectangleF(x, y, width, height)) {
		}

		public RectangleShape(Pen2 lineStyle, BackdropFill fillStyle, RectangleF bounds) :this() {
			this.LineStyle = lineStyle;
			this.FillStyle = fillStyle;
			this.Bounds = bounds;
		}

		protected override void RenderContent(Viewport3D output) {
			var points = this.Points;
			// Nothing is drawn when either diagonal's end points coincide, e.g. zero width and
			// zero height.
			if (points[1] == points[3] || points[0] == points[2]) return;
			// Uses the generic polygon path when the corners no longer form an axis-aligned
			// rectangle or a line style other than None is set. Otherwise it draws the rectangle
			// directly, passing the centred flag only when a pen exists.
			if (points[0].X != points[1].X || points[2].X != points[3].X || points[1].Y != points[2].Y || points[3].Y != points[0].Y ||
			    (LineStyle != null && LineStyle.Style != GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.LineStyle.None)
			) base.RenderContent(output);
			else output.DrawBackdropRectangleTranslated(this.LineStyle, this.FillStyle, this.Bounds, this.LineStyle != null && this.LineStyle.IsCentered);
		}
	}

	sealed class RingSectorShape: Drawable {
		BackdropFill fillStyle;
		Pen2 lineStyle;
		PointF center;
		float innerRX;
		float innerRY;
		float outerRX;
		float outerRY;
		float startAngle;
		float sweepAngle;

		public BackdropFill FillStyle {
			get => fillStyle;
			set => fillStyle = value;
		}

		public Pen2 LineStyle {
			get => lineStyle;
			set => lineStyle = value;
		}

		public PointF Center {
			get => center;
			set => center = value;
		}

		public float InnerRX {
			get => innerRX;
			set => innerRX = value;
		}

		public float InnerRY {
			get => innerRY;
			set => innerRY = value;
		}

		public float OuterRX {
			get => outerRX;
			set => outerRX = value;
		}

		public float OuterRY {
			get => outerRY;
			set => outerRY = value;
		}

		public float StartAngle {
			get => startAngle;
			set => startAngle = value;
		}

		public float SweepAngle {
			get => sweepAngle;
			set => sweepAngle = value;
		}

		/// <summary>
		/// Null styles, z order -1 and no id.
		/// </summary>
		RingSectorShape() : this(null, null, -1, null) { }

		public RingSectorShape(BackdropFill fillStyle, Pen2 lineStyle):this(fillStyle, lineStyle,-1, null) {
		}

		/// <summary>
		/// id is passed on only if it is an IMouseHandler2, otherwise null. The defaults give a
		/// full sweep of 2π with zero inner radii, i.e. a filled ellipse of radius 10 at the
		/// origin.
		/// </summary>
		public RingSectorShape(BackdropFill fillStyle, Pen2 lineStyle, int zOrder, object id)
			: base(zOrder, id as IMouseHandler2) {
			this.Center = new PointF(0, 0);
			this.innerRX = 0;
			this.innerRY = 0;
			this.OuterRX = 10;
			this.OuterRY = 10;
			this.StartAngle = 0;
			this.SweepAngle = (float)(2 * Math.PI);
			this.FillStyle = fillStyle;
			this.LineStyle = lineStyle;
		}

		protected override void RenderContent(Viewport3D output) {
			output.FillSectorBackdrop(this.LineStyle, this.FillStyle, this.Center, this.InnerRX, this.InnerRY, this.OuterRX, this.OuterRY, this.StartAngle, this.SweepAngle, true);
		}
	}

	sealed class CylinderShape: Drawable {
		Pen2 lineStyle;
		BackdropFill fillStyle;
		PointF center;
		float innerRX;
		float innerRY;
		float outerRX;
		float outerRY;
		float height;
		float startAngle;
		float sweepAngle;

		public Pen2 LineStyle {
			get => lineStyle;
			set => lineStyle = value;
		}

		public BackdropFill FillStyle {
			get => fillStyle;
			set => fillStyle = value;
		}

		/// <summary>
		/// Scales from the current outer radii, e.g. outer radii 10 by 5 with factor 0.4 give inner
		/// radii 4 by 2.
		/// </summary>
		public float InnerFactor {
			set {
				this.innerRX = this.outerRX * value;
				this.innerRY = this.outerRY * value;
			}
		}

		/// <summary>
		/// Derives the vertical radii from the horizontal ones: outerRX 10 with depth 0.5 gives
		/// outerRY 5, and innerRY becomes 0.5 times innerRX.
		/// </summary>
		public float Depth {
			set {
				outerRY = value * outerRX;
				innerRY = value * innerRX;
			}
		}

		public PointF Center {
			get => center;
			set => center = value;
		}

		public RectangleF OuterBounds {
			// Both bounds are centred on (0,0), not on Center.
			get => new RectangleF(-outerRX, -outerRY, 2 * outerRX, 2 * outerRY);
		}

		public RectangleF InnerBounds {
			// Empty while both inner radii are zero, as they are right after construction.
			get => innerRX != 0 || innerRY != 0 ? new RectangleF(-innerRX, -innerRY, 2 * innerRX, 2 * innerRY) : RectangleF.Empty;
		}

		public float Height {
			get => height;
		}

		public float StartAngle {
			get => startAngle;
		}

		public float SweepAngle {
			get => sweepAngle;
		}

		public CylinderShape(Pen2 lineStyle, BackdropFill fillStyle, PointF center, float radiusHorz, float radiusVert, float height, float startAngle, float sweepAngle) {
			// The inner radii start at zero until InnerFactor is set.
			var innerFactor = 0f;

			this.lineStyle = lineStyle;
			this.fillStyle = fillStyle;
			this.center = center;
			this.outerRX = radiusHorz;
			this.outerRY = radiusVert;
			this.innerRX = this.outerRX * innerFactor;
			this.innerRY = this.outerRY * innerFactor;
			this.height = height;
			this.startAngle = startAngle;
			this.sweepAngle = sweepAngle;
		}

		protected override void RenderContent(Viewport3D output) {
			// Passes this shape to the viewport's collection Draw overload as a one-element array.
			ICollection shapes = new Drawable[] { this };
			output.Draw(shapes);
		}
	}

	sealed class TextLabelShape: Drawable {
		TextFont style;
		PointF anchorPoint;
		string textValue;
		Pen2 boundLineStyle;
		BackdropFill boundFillStyle;

		public TextFont Style {
			get => style;
			set => style = value;
		}

		public PointF AnchorPoint {
			get => anchorPoint;
			set => anchorPoint = value;
		}

		public string TextValue {
			get => textValue;
			set => textValue = value;
		}

		public Pen2 BoundLineStyle {
			get => boundLineStyle;
			set => boundLineStyle = value;
		}

		public BackdropFill BoundFillStyle {
			get => boundFillStyle;
			set => boundFillStyle = value;
		}

		/// <summary>
		/// The bound line and fill styles are not set here; they stay null until assigned and are
		/// passed to DrawTextBackdrop as they are.
		/// </summary>
		public TextLabelShape(TextFont style, PointF anchorPoint, string textValue) {
			this.Style = style;
			this.AnchorPoint = anchorPoint;
			this.TextValue = textValue;
		}

		protected override void RenderContent(Viewport3D output) {
			output.DrawTextBackdrop(Style, AnchorPoint, TextValue, boundLineStyle, boundFillStyle);
		}
	}

}
