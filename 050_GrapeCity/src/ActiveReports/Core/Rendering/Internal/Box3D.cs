/*
 * Draws a rectangular box in the current 3D plane of a Graphics3DBase: the front face is Bounds in
 * plane units, pushed back by Depth and moved along world Z by OffsetZ. Render describes the six
 * faces as Face records, each an origin plus two edge vectors. It then draws one reused Rectangle2
 * onto each face by pointing the device plane at that face. Faces turned away from the observer
 * are drawn first, and only in non-orthogonal projection; faces turned toward the observer follow
 * and paint over them. ApplyFaceFill gives the end faces of a gradient solid end colours.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class Box3D : ChartDrawable
	{
		/// <summary>
		/// Render calls FitToRectangle on this same object with a 1000 by 1000 rectangle, so the
		/// instance assigned here is the one that gets fitted.
		/// </summary>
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

		public System.Drawing.RectangleF Bounds
		{
			get
			{
				return this.bounds;
			}
			set
			{
				this.bounds = value;
			}
		}

		/// <summary>
		/// Length of the box edge perpendicular to the Bounds plane; it starts at zero, which gives
		/// a flat box.
		/// </summary>
		public float Depth
		{
			get
			{
				return this.depth;
			}
			set
			{
				this.depth = value;
			}
		}

		public float OffsetZ
		{
			get
			{
				return this.offsetZ;
			}
			set
			{
				this.offsetZ = value;
			}
		}

		public Box3D(Pen2 lineStyle, ChartBackdrop fillStyle, System.Drawing.RectangleF bounds)
		{
			this.lineStyle = lineStyle;
			this.fillStyle = fillStyle;
			this.bounds = bounds;
		}

		protected override void Render(Graphics3DBase graphics)
		{
			using (new Graphics3DBase.StateScope(graphics))
			{
				// Corner all face vectors start from: the plane origin moved by Bounds.X and
				// Bounds.Y along the plane axes, then by OffsetZ along world Z.
				GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d corner = graphics.PlaneOrigin + graphics.PlaneAxisX * this.bounds.X + graphics.PlaneAxisY * this.bounds.Y + GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d.OrtZ * this.offsetZ;
				GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d widthVector = graphics.PlaneAxisX * this.bounds.Width;
				GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d heightVector = graphics.PlaneAxisY * this.bounds.Height;
				// The depth edge is the negated ^ product of the width and height vectors,
				// rescaled to length Depth; for example Depth 20 with a ^ product of length 500
				// multiplies it by 0.04. If width or height is zero, the vector stays zero.
				GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d depthVector = -(widthVector ^ heightVector);
				if (depthVector.Length > 0f)
				{
					depthVector *= this.depth / depthVector.Length;
				}
				if (graphics.IsLeftHanded)
				{
					depthVector = -depthVector;
				}
				// Indices match the constants below (0 top starting at corner+height, 1 bottom, 2
				// front, 3 right, 4 back, 5 left), and ApplyFaceFill relies on this order.
				// Opposite faces get edge pairs of opposite orientation, which the facing test
				// below depends on.
				Box3D.Face[] faces = new Box3D.Face[]
				{
					new Box3D.Face(corner + heightVector, widthVector, depthVector),
					new Box3D.Face(corner, depthVector, widthVector),
					new Box3D.Face(corner, widthVector, heightVector),
					new Box3D.Face(corner + widthVector, depthVector, heightVector),
					new Box3D.Face(corner + widthVector + depthVector, -widthVector, heightVector),
					new Box3D.Face(corner + depthVector, -depthVector, heightVector)
				};
				// Every face is drawn as this fixed 1000 by 1000 rectangle. SetPlane divides the
				// face edges by 1000 so the rectangle lands exactly on the face; a 50-unit edge
				// becomes an axis of 0.05 per unit. The fill is fitted once to the same rectangle
				// so a gradient spans each whole face.
				System.Drawing.RectangleF rectangle = new System.Drawing.RectangleF(0f, 0f, 1000f, 1000f);
				Rectangle2 faceShape = new Rectangle2(this.lineStyle, this.fillStyle, rectangle);
				this.fillStyle.FitToRectangle(rectangle);
				// With orthogonal projection, faces turned away from the observer are not drawn at
				// all; otherwise they go first so the facing faces drawn below cover them.
				if (graphics.Projection != GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.ProjectionType.Orthogonal)
				{
					for (int i = 0; i < faces.Length; i++)
					{
						Box3D.Face face = faces[i];
						if (!graphics.IsPlaneOrientedToObserver(face.Origin, face.OX, face.OY))
						{
							graphics.SetPlane(face.Origin, face.OX / 1000f, face.OY / 1000f);
							this.ApplyFaceFill(faceShape, i);
							graphics.Draw(faceShape);
						}
					}
				}
				for (int j = 0; j < faces.Length; j++)
				{
					Box3D.Face face2 = faces[j];
					if (graphics.IsPlaneOrientedToObserver(face2.Origin, face2.OX, face2.OY))
					{
						graphics.SetPlane(face2.Origin, face2.OX / 1000f, face2.OY / 1000f);
						this.ApplyFaceFill(faceShape, j);
						graphics.Draw(faceShape);
					}
				}
			}
		}

		/// <summary>
		/// Sets the fill of the shared faceShape for face faceIndex. A TopBottom gradient gives the
		/// top face solid Color and the bottom solid Color2; a LeftRight gradient gives the left
		/// face Color and the right Color2. Every other gradient face gets the full gradient back,
		/// undoing an earlier face's override. Non-gradient fills leave faceShape untouched, so it
		/// keeps the fill given to its constructor.
		/// </summary>
		private void ApplyFaceFill(Rectangle2 faceShape, int faceIndex)
		{
			if (this.fillStyle.Style == GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.BackdropStyle.Gradient)
			{
				if ((faceIndex == 0 && this.fillStyle.Gradient == GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.GradientType.TopBottom) || (faceIndex == 5 && this.fillStyle.Gradient == GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.GradientType.LeftRight))
				{
					faceShape.FillStyle = new ChartBackdrop(this.fillStyle.Color, this.fillStyle.Alpha);
					return;
				}
				if ((faceIndex == 1 && this.fillStyle.Gradient == GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.GradientType.TopBottom) || (faceIndex == 3 && this.fillStyle.Gradient == GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.GradientType.LeftRight))
				{
					faceShape.FillStyle = new ChartBackdrop(this.fillStyle.Color2, this.fillStyle.Alpha);
					return;
				}
				faceShape.FillStyle = this.fillStyle;
			}
		}

		private const int TOP_PLANE_IDX = 0;

		private const int BOTTOM_PLANE_IDX = 1;

		private const int RIGHT_PLANE_IDX = 3;

		private const int LEFT_PLANE_IDX = 5;

		private System.Drawing.RectangleF bounds;

		private Pen2 lineStyle;

		private ChartBackdrop fillStyle;

		private float depth;

		private float offsetZ;

		/// <summary>
		/// One face of the box: Origin is a vertex, and OX and OY are the edge vectors spanning it,
		/// used both for the facing test and, divided by 1000, as plane axes.
		/// </summary>
		private sealed class Face
		{
			public readonly GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d Origin;

			public readonly GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d OX;

			public readonly GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d OY;

			public Face(GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d origin, GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d ox, GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d oy)
			{
				this.Origin = origin;
				this.OX = ox;
				this.OY = oy;
			}
		}
	}
}
