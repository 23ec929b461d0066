/*
 * Draws a wall as a box slab. The Bounds rectangle lies in the plane of the state's second and
 * third vectors and is shifted by Depth along Z. It is then extruded by FaceSize along its normal
 * into six faces. Each face is drawn as a RectanglePath laid out on a 1000-by-1000 rectangle and
 * scaled onto the face's edges. With a transparent backdrop in a projected view, hidden faces are
 * drawn first so they show through; visible faces always come last.
 */
using GrapeCity.ActiveReports.Chart.Graphics;
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal sealed class ShadedWallRenderer : ShapeBase2
	{
		/// <summary>
		/// Indices into the faces array below; index 2 is the wall plane itself and index 4 is its
		/// extruded copy.
		/// </summary>
		private const int TOP_PLANE_IDX = 0;
		private const int BOTTOM_PLANE_IDX = 1;
		private const int RIGHT_PLANE_IDX = 3;
		private const int LEFT_PLANE_IDX = 5;
		private RectangleF bounds;
		private Line line;
		private Backdrop backdrop;
		private float faceSize;
		private float depth;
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
		public float FaceSize
		{
			get
			{
				return faceSize;
			}
			set
			{
				faceSize = value;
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
		public ShadedWallRenderer(Line line, Backdrop backdrop, RectangleF bounds)
			: base()
		{
			this.line = line;
			this.backdrop = backdrop;
			this.bounds = bounds;
		}
		protected override void ProcessRender(GraphicsStateBase state)
		{
			if (backdrop != null)
			{
				using (new GraphicsStateBase.RenderScope(state))
				{
					Vector3 origin = state.FirstVector + state.SecondVector * bounds.X + state.ThirdVector * bounds.Y + Vector3.UnitZ * depth;
					Vector3 width = state.SecondVector * bounds.Width;
					Vector3 height = state.ThirdVector * bounds.Height;
					// If width runs along X and height along Y, the cross product points along +Z,
					// so the negated normal is (0, 0, -faceSize) once scaled.
					Vector3 normal = -(width ^ height);
					normal *= faceSize / normal.Length;
					// A reversed state puts the extrusion on the other side of the wall.
					if (state.IsReversed)
					{
						normal = -normal;
					}
					// Each face is a corner plus two edge vectors spanning a parallelogram; the
					// order fixes the *_PLANE_IDX values.
					Face[] faces = new Face[6]
					{
						new Face(origin + height, width, normal),
						new Face(origin + normal, width, -normal),
						new Face(origin, width, height),
						new Face(origin + width, normal, height),
						new Face(origin + width + normal, -width, height),
						new Face(origin + normal, -normal, height)
					};
					bool hasTransparency = backdrop.HasTransparency;
					// Every face shares this 1000-unit rectangle; dividing each edge by 1000 in
					// SetVectors maps it onto the full face.
					RectangleF chartRect = new RectangleF(0f, 0f, 1000f, 1000f);
					RectanglePath renderer = new RectanglePath(line, backdrop, chartRect);
					// The gradient is fitted once to the shared rectangle, so all faces use the
					// same gradient geometry.
					backdrop.FitToRectangle(chartRect);
					// Hidden faces are drawn only here; an opaque backdrop, or a Projection of 0,
					// skips them entirely.
					if (hasTransparency && state.Projection != 0)
					{
						for (int i = 0; i < faces.Length; i++)
						{
							Face face = faces[i];
							if (!state.CheckInsideVisible(face.Origin, face.EdgeA, face.EdgeB))
							{
								state.SetVectors(face.Origin, face.EdgeA / 1000f, face.EdgeB / 1000f);
								ApplyFaceBackdrop(renderer, i);
								state.DrawObject(renderer);
							}
						}
					}
					// Visible faces are drawn after the hidden ones so they paint over them.
					for (int j = 0; j < faces.Length; j++)
					{
						Face face = faces[j];
						if (state.CheckInsideVisible(face.Origin, face.EdgeA, face.EdgeB))
						{
							state.SetVectors(face.Origin, face.EdgeA / 1000f, face.EdgeB / 1000f);
							ApplyFaceBackdrop(renderer, j);
							state.DrawObject(renderer);
						}
					}
				}
			}
		}
		/// <summary>
		/// Under a vertical gradient, the top face gets a solid Color and the bottom face a solid
		/// Color2; under a horizontal gradient, the left face gets Color and the right face Color2.
		/// Other faces get the shared backdrop back. Non-gradient styles leave the path's backdrop
		/// unchanged.
		/// </summary>
		private void ApplyFaceBackdrop(RectanglePath path, int faceIndex)
		{
			if (backdrop.Style != BackdropStyle.Gradient)
			{
				return;
			}
			if ((faceIndex == TOP_PLANE_IDX && backdrop.Gradient == GradientType.Vertical) || (faceIndex == LEFT_PLANE_IDX && backdrop.Gradient == GradientType.Horizontal))
			{
				path.Backdrop = new Backdrop(backdrop.Color, backdrop.Alpha);
			}
			else if ((faceIndex == BOTTOM_PLANE_IDX && backdrop.Gradient == GradientType.Vertical) || (faceIndex == RIGHT_PLANE_IDX && backdrop.Gradient == GradientType.Horizontal))
			{
				path.Backdrop = new Backdrop(backdrop.Color2, backdrop.Alpha);
			}
			else
			{
				path.Backdrop = backdrop;
			}
		}
		/// <summary>
		/// Immutable record of a face corner and its two spanning edges, used for both the
		/// visibility test and drawing.
		/// </summary>
		private sealed class Face
		{
			public readonly Vector3 Origin;
			public readonly Vector3 EdgeA;
			public readonly Vector3 EdgeB;
			public Face(Vector3 origin, Vector3 edgeA, Vector3 edgeB)
			{
				Origin = origin;
				EdgeA = edgeA;
				EdgeB = edgeB;
			}
		}
	}
}
