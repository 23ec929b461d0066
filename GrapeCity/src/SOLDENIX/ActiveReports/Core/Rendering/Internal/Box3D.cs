/*
 * Draws a rectangular box in 3D: the bounds rectangle on the viewport's current plane, shifted by
 * OffsetZ along world Z, is extruded by Depth along a normal derived from its two edge vectors.
 * RenderContent describes the six faces as a corner plus two edge vectors. It draws one shared
 * 1000-unit rectangle shape on each face by pointing the viewport's plane at that face, with faces
 * turned away from the observer drawn before those facing it. ApplyFaceFill swaps the shape's fill
 * per face, so a gradient shows as solid end colors on the matching pair of faces.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using Vector3d = GrapeCity.ActiveReports.Chart.Internal.Vector3d;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class Box3D : Drawable
	{
		/// <summary>
		/// Indices into the faces array built by RenderContent, used by ApplyFaceFill; index 2 is
		/// the front face and 4 the back face, and both keep the gradient.
		/// </summary>
		private const int TOP_PLANE_IDX = 0;
		private const int BOTTOM_PLANE_IDX = 1;
		private const int RIGHT_PLANE_IDX = 3;
		private const int LEFT_PLANE_IDX = 5;

		private RectangleF bounds;

		/// <summary>
		/// Border properties
		/// </summary>
		private Pen2 lineStyle;

		/// <summary>
		/// Fill properties
		/// </summary>
		private BackdropFill fillStyle;

		private float depth;

		private float offsetZ;

		public BackdropFill FillStyle
		{
			get
			{
				return fillStyle;
			}
			set
			{
				fillStyle = value;
			}
		}

		public Pen2 LineStyle
		{
			get
			{
				return lineStyle;
			}
			set
			{
				lineStyle = value;
			}
		}

		public RectangleF Bounds
		{
			get
			{
				return bounds;
			}
			set
			{
				bounds = value;
			}
		}

		public float Depth
		{
			get
			{
				return depth;
			}
			set
			{
				depth = value;
			}
		}

		public float OffsetZ
		{
			get
			{
				return offsetZ;
			}
			set
			{
				offsetZ = value;
			}
		}

		public Box3D(Pen2 line, BackdropFill fill, RectangleF rect)
		{
			lineStyle = line;
			fillStyle = fill;
			bounds = rect;
		}


		/// <summary>
		/// The main Paint function
		/// </summary>
		/// <param name="viewport">Given graphic surface</param>
		protected override void RenderContent(Viewport3D viewport)
		{
			using (new Viewport3D.StateScope(viewport))
			{
				Vector3d origin = viewport.PlaneOrigin + viewport.PlaneAxisX * bounds.X + viewport.PlaneAxisY * bounds.Y + Vector3d.UnitZ * offsetZ;
				Vector3d axisX = viewport.PlaneAxisX * bounds.Width;
				Vector3d axisY = viewport.PlaneAxisY * bounds.Height;
				Vector3d normal = -(axisX ^ axisY);

				// Rescales the normal to exactly Depth long; a zero-length normal, as when Width
				// or Height is 0, is left alone so there is no division by zero.
				if (normal.Length > 0)
				{
					normal *= depth / normal.Length;
				}

				if (viewport.IsLeftHanded)
				{
					normal = -normal;
				}

				// Opposite faces use the same spanning vectors swapped or negated (top
				// axisX,normal against bottom normal,axisX; front axisX,axisY against back
				// -axisX,axisY; right normal,axisY against left -normal,axisY), so each pair has
				// opposite orientation.
				Face[] faces = new Face[6];
				faces[0] = new Face(origin + axisY, axisX, normal); faces[1] = new Face(origin, normal, axisX); faces[2] = new Face(origin, axisX, axisY);
				faces[3] = new Face(origin + axisX, normal, axisY); faces[4] = new Face(origin + axisX + normal, -axisX, axisY); faces[5] = new Face(origin + normal, -normal, axisY);

				// Each face draws this same 1000 by 1000 shape, and SetPlane divides the face
				// vectors by 1000 so that 1000 units reach the far corner; an edge 50 long gets
				// 0.05 per unit.
				RectangleF unitRect = new RectangleF(0, 0, 1000, 1000);
				RectangleShape shape = new RectangleShape(lineStyle, fillStyle, unitRect);
				fillStyle.FitToRectangle(unitRect);

				// Faces turned away from the observer are painted first so the facing ones cover
				// them; under Orthogonal projection the back faces are skipped entirely.
				if (viewport.Projection != ProjectionType.Orthogonal)
				{
					for (int i = 0; i < faces.Length; i++)
					{
						Face face = faces[i];

						if (!viewport.IsPlaneOrientedToObserver(face.Origin, face.OX, face.OY))
						{
							viewport.SetPlane(face.Origin, face.OX / 1000, face.OY / 1000);

							ApplyFaceFill(shape, i);

							viewport.Draw(shape);
						}
					}
				}

				for (int i = 0; i < faces.Length; i++)
				{
					Face face = faces[i];

					if (viewport.IsPlaneOrientedToObserver(face.Origin, face.OX, face.OY))
					{
						viewport.SetPlane(face.Origin, face.OX / 1000, face.OY / 1000);

						ApplyFaceFill(shape, i);

						viewport.Draw(shape);
					}
				}
			}
		}


		/// <summary>
		/// Applies to gradient fills only. With TopBottom the top face is solid Color and the
		/// bottom solid Color2, and with LeftRight the left face is solid Color and the right solid
		/// Color2. Every other face gets the gradient back; without that else branch a solid color
		/// would carry over on the reused shape.
		/// </summary>
		private void ApplyFaceFill(RectangleShape shape, int faceIndex)
		{
			if (fillStyle.Style == BackdropStyle.Gradient)
			{
				if ((faceIndex == TOP_PLANE_IDX && fillStyle.Gradient == GradientType.TopBottom)
					|| (faceIndex == LEFT_PLANE_IDX && fillStyle.Gradient == GradientType.LeftRight))
				{
					shape.FillStyle = new BackdropFill(fillStyle.Color, fillStyle.Alpha);
				}
				else if ((faceIndex == BOTTOM_PLANE_IDX && fillStyle.Gradient == GradientType.TopBottom)
					|| (faceIndex == RIGHT_PLANE_IDX && fillStyle.Gradient == GradientType.LeftRight))
				{
					shape.FillStyle = new BackdropFill(fillStyle.Color2, fillStyle.Alpha);
				}
				else
				{
					shape.FillStyle = fillStyle;
				}
			}
		}
		/// <summary>
		/// Corner and two edge vectors of one face, so the face covers Origin + s*OX + t*OY for s
		/// and t from 0 to 1.
		/// </summary>
		private sealed class Face
		{
			public readonly Vector3d Origin;

			public readonly Vector3d OX;

			public readonly Vector3d OY;

			public Face(Vector3d origin, Vector3d ox, Vector3d oy)
			{
				Origin = origin;
				OX = ox;
				OY = oy;
			}
		}
	}
}
