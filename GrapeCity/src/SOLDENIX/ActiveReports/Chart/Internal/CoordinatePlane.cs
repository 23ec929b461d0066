/*
 * Paints one plane of a chart's coordinate system, spanned by two root axes. It draws, in order, a
 * fitted backdrop, optional 3D side faces, back walls, grid lines and front walls. Before each
 * face DrawContent sets the graphics basis from the axis orientations, so every rectangle and tick
 * line is given in plane coordinates. Walls are matched to the plane's axes by reference, using
 * the baseAxis that each PlaneWall finds in its own Draw.
 */
using System;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal class CoordinatePlane : StyledElementBase
	{
		private Axis2 firstAxis;

		private Axis2 secondAxis;

		private Axis2 thirdAxis;

		private Axis2 fourthAxis;

		private BackdropElement backdrop;

		/// <summary>
		/// Depth of the shaded backdrop slab under a non-default projection; a value of 0 or less
		/// gives a flat backdrop.
		/// </summary>
		private float depthOffset = 10f;

		internal PlaneWallCollection walls;

		public BackdropElement Backdrop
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

		public Axis2 FirstAxis
		{
			get
			{
				return firstAxis;
			}
			set
			{
				// The first and second axes must be root axes. A null value fails at the IsRoot
				// check, so after construction both are always set.
				if (!value.IsRoot)
				{
					throw new ArgumentException(ResourceStringTable.GetResourceString(4628));
				}
				firstAxis = value;
			}
		}

		public Axis2 SecondAxis
		{
			get
			{
				return secondAxis;
			}
			set
			{
				if (!value.IsRoot)
				{
					throw new ArgumentException(ResourceStringTable.GetResourceString(4562));
				}
				secondAxis = value;
			}
		}

		public Axis2 ThirdAxis
		{
			get
			{
				return thirdAxis;
			}
			set
			{
				if (value != null && !value.IsRoot)
				{
					throw new ArgumentException(ResourceStringTable.GetResourceString(4504));
				}
				thirdAxis = value;
			}
		}

		public Axis2 FourthAxis
		{
			get
			{
				return fourthAxis;
			}
			set
			{
				if (value != null && !value.IsRoot)
				{
					throw new ArgumentException(ResourceStringTable.GetResourceString(4419));
				}
				fourthAxis = value;
			}
		}

		public float DepthOffset
		{
			get
			{
				return depthOffset;
			}
			set
			{
				depthOffset = value;
			}
		}

		public CoordinatePlane(Axis2 first, Axis2 second)
		{
			FirstAxis = first;
			SecondAxis = second;
		}

		public override void Draw(GraphicsStateBase graphics)
		{
		}

		protected override void DrawContent(GraphicsStateBase graphics)
		{
			if (!Enabled)
			{
				return;
			}
			Vector3 normal = firstAxis.Orientation ^ secondAxis.Orientation;
			if (graphics.IsReversed)
			{
				normal = -normal;
			}
			// The plane counts as visible when the bnnv component of the ^ product of the two
			// orientations (flipped when the graphics is reversed) is nonzero, or when a
			// non-default projection is set.
			bool visible = normal.bnnv != 0f || graphics.Projection != default(GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.ProjectionType);
			using (new ChartHelpers.MouseHandlerScope((InteractiveElementBase)this, graphics))
			{
				if (backdrop != null)
				{
					backdrop.BackdropSource.InvertedY = true;
				}
				graphics.SetVectors(Vector3.Zero, firstAxis.Orientation, secondAxis.Orientation);
				float depth = 0f;
				if (backdrop != null)
				{
					System.Drawing.RectangleF rectFace = new System.Drawing.RectangleF(0f, 0f, firstAxis.Length, secondAxis.Length);
					GrapeCity.ActiveReports.Chart.Graphics.Backdrop obj = (GrapeCity.ActiveReports.Chart.Graphics.Backdrop)backdrop.BackdropSource.Clone();
					obj.FitToRectangle(rectFace);
					ShapeBase2 shape = null;
					if (depthOffset > 0f && graphics.Projection != default(GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.ProjectionType))
					{
						ShadedWallRenderer renderer = new ShadedWallRenderer((GrapeCity.ActiveReports.Chart.Graphics.Backdrop)null, obj, rectFace);
						depth = depthOffset;
						bool notFlat = !((firstAxis.Orientation ^ secondAxis.Orientation) * Vector3.OrtZ == 0f);
						// Orthogonal projection of a plane whose ^ product has a component along
						// OrtZ shortens the slab. With Roll 3 and Zoom 4, sqrt(9 + 16) = 5, so a
						// depth offset of 10 becomes 10 / 6 ≈ 1.67.
						if (graphics.Projection == GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.ProjectionType.Orthogonal & notFlat)
						{
							depth /= 1f + (float)System.Math.Sqrt(graphics.Roll * graphics.Roll + graphics.Zoom * graphics.Zoom);
						}
						renderer.bnoa = depth;
						shape = renderer;
					}
					else if (visible)
					{
						shape = new RectanglePath((GrapeCity.ActiveReports.Chart.Graphics.Line)null, obj, rectFace);
					}
					if (shape != null)
					{
						shape.__n50a0f223bb57b1cd177bbcc7(graphics);
					}
				}
				// depth is nonzero only when the shaded slab was drawn. Each side face starts at
				// the far end of one axis, spans the other axis and the depth direction, and is
				// skipped when CheckInsideVisible rejects it.
				if (depth > 0f && graphics.Projection != default(GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.ProjectionType))
				{
					Vector3 depthNormal = secondAxis.Orientation ^ firstAxis.Orientation;
					if (graphics.IsReversed)
					{
						depthNormal = -depthNormal;
					}
					Vector3 origin = firstAxis.Orientation * firstAxis.Length;
					if (graphics.CheckInsideVisible(origin, secondAxis.Orientation, -depthNormal))
					{
						graphics.SetVectors(origin, secondAxis.Orientation, depthNormal);
						DrawGridLines(graphics, secondAxis, depth, vertical: true);
					}
					origin = secondAxis.Orientation * secondAxis.Length;
					if (graphics.CheckInsideVisible(origin, firstAxis.Orientation, depthNormal))
					{
						graphics.SetVectors(origin, firstAxis.Orientation, depthNormal);
						DrawGridLines(graphics, firstAxis, depth, vertical: true);
					}
				}
			}
			// Back walls come first, then each axis's grid lines across the full extent of the
			// other axis, then front walls, so front walls cover the grid and back walls lie under
			// it.
			if (visible && ChartPlotArea.IsLinkVisible(graphics, this))
			{
				graphics.SetVectors(Vector3.Zero, firstAxis.Orientation, secondAxis.Orientation);
				DrawWalls(graphics, front: false);
				if (firstAxis != null && secondAxis != null)
				{
					DrawGridLines(graphics, firstAxis, secondAxis.EndPosition, vertical: true);
					if (thirdAxis != null)
					{
						DrawGridLines(graphics, thirdAxis, secondAxis.EndPosition, vertical: true);
					}
					DrawGridLines(graphics, secondAxis, firstAxis.EndPosition, vertical: false);
					if (fourthAxis != null)
					{
						DrawGridLines(graphics, fourthAxis, firstAxis.EndPosition, vertical: false);
					}
				}
				DrawWalls(graphics, front: true);
			}
		}

		/// <summary>
		/// Paints either the back walls or the front walls. A wall is skipped when it is disabled,
		/// on the other side, lacks Axis or baseAxis, or has a base axis perpendicular to both
		/// plane axes, which means it lies along the plane's normal.
		/// </summary>
		private void DrawWalls(GraphicsStateBase graphics, bool front)
		{
			if (walls == null || walls.Count == 0)
			{
				return;
			}
			foreach (PlaneWall wall in walls)
			{
				if (!wall.Enabled || front != wall.IsFront || wall.baseAxis == null || wall.Axis == null)
				{
					continue;
				}
				if (ArePerpendicular(firstAxis, wall.baseAxis) && ArePerpendicular(secondAxis, wall.baseAxis))
				{
					continue;
				}
				AxisCollection2 crossAxes = new AxisCollection2();
				// The (object) casts make these reference comparisons. A wall based on the first
				// or third axis spans the second axis, one based on the second or fourth axis
				// spans the first, and any other wall spans both.
				if ((object)wall.baseAxis == (object)firstAxis || (object)wall.baseAxis == (object)thirdAxis)
				{
					crossAxes.Add(secondAxis);
				}
				else if ((object)wall.baseAxis == (object)secondAxis || (object)wall.baseAxis == (object)fourthAxis)
				{
					crossAxes.Add(firstAxis);
				}
				else
				{
					crossAxes.Add(firstAxis);
					crossAxes.Add(secondAxis);
				}
				AxisCollection2 targetAxes = new AxisCollection2();
				// When the wall lists its own Axes, only those whose Direction matches a cross
				// axis are used, and if none match nothing is painted. Otherwise the cross axes
				// are used as they are.
				if (wall.Axes.Count > 0)
				{
					foreach (Axis2 wallAxis in wall.Axes)
					{
						GrapeCity.ActiveReports.Rendering.Components.Chart.Items.AxisDirection direction = wallAxis.Direction;
						foreach (Axis2 crossAxis in crossAxes)
						{
							if (crossAxis.Direction == direction)
							{
								targetAxes.Add(wallAxis);
								break;
							}
						}
					}
				}
				else
				{
					targetAxes = crossAxes;
				}
				// Positions are rounded and the band includes both ends: Min and Max mapping to
				// 140 and 100 give position 100 and size 41. A NaN from ValueToPosition skips the
				// wall.
				float start = (float)System.Math.Round(wall.Axis.ValueToPosition(wall.MinValue), 0);
				float end = (float)System.Math.Round(wall.Axis.ValueToPosition(wall.MaxValue), 0);
				float position = System.Math.Min(start, end);
				float size = System.Math.Abs(end - start) + 1f;
				// When the base axis is perpendicular to the second axis, the band runs along the
				// first coordinate and spans each target axis on the second; otherwise the roles
				// swap.
				bool alongSecond = ArePerpendicular(wall.baseAxis, secondAxis);
				if (!float.IsNaN(position) && !float.IsNaN(size))
				{
					using (new ChartHelpers.MouseHandlerScope((InteractiveElementBase)wall, graphics))
					{
						foreach (Axis2 axis in targetAxes)
						{
							System.Drawing.RectangleF bounds;
							if (alongSecond)
							{
								bounds = new System.Drawing.RectangleF(position, axis.StartPosition, size, axis.Length + 1f);
							}
							else
							{
								bounds = new System.Drawing.RectangleF(axis.StartPosition, position, axis.Length + 1f, size);
							}
							wall.SetBounds(graphics, bounds);
							wall.Paint(graphics);
						}
					}
				}
			}
		}

		private void DrawGridLines(GraphicsStateBase graphics, Axis2 axis, float length, bool vertical)
		{
			// A disabled axis returns before recursing, so its ainr children are skipped too.
			// Minor ticks are drawn before major ones, so the major lines end up on top.
			if (!axis.Enabled)
			{
				return;
			}
			if (axis.ainr != null)
			{
				foreach (Axis2 child in axis.ainr)
				{
					DrawGridLines(graphics, child, length, vertical);
				}
			}
			DrawTickLines(graphics, axis.MinorTicks, axis, length, vertical);
			DrawTickLines(graphics, axis.MajorTicks, axis, length, vertical);
		}

		private void DrawTickLines(GraphicsStateBase graphics, LineSettings ticks, Axis2 axis, float length, bool vertical)
		{
			if (!ticks.IsVisible)
			{
				return;
			}
			// With a tolerance of 0 or less, value would never advance and the loop below would
			// not end.
			if (ticks.Tolerance <= 0.0)
			{
				return;
			}
			if (ticks.TickLine == null)
			{
				return;
			}
			if (ticks.TickLine.Weight <= 0 || (int)ticks.TickLine.Style == 0 || ticks.TickLine.Color == System.Drawing.Color.Transparent)
			{
				return;
			}
			LinePath path = new LinePath(ticks.TickLine, (System.Drawing.PointF[])null);
			axis.GetFirstTick(ticks, out double value, out int index);
			float lastPosition = float.MinValue;
			// Steps from the first tick by Tolerance up to ActualMaximum inclusive, skipping any
			// tick whose rounded position is under 2 units from the last drawn one. Positions 100,
			// 101 and 103 draw lines at 100 and 103.
			while (value <= axis.ActualMaximum)
			{
				float position = (float)System.Math.Round(axis.ValueToPosition(value), 0);
				if (System.Math.Abs(position - lastPosition) >= 2f)
				{
					lastPosition = position;
					path.Points = (vertical ? new System.Drawing.PointF[2]
					{
						new System.Drawing.PointF(position, 0f),
						new System.Drawing.PointF(position, length)
					} : new System.Drawing.PointF[2]
					{
						new System.Drawing.PointF(0f, position),
						new System.Drawing.PointF(length, position)
					});
					graphics.DrawObject(path);
				}
				value += ticks.Tolerance;
			}
		}

		protected override void Prepare(GraphicsStateBase graphics)
		{
			graphics.SetVectors(Vector3.Zero, firstAxis.Orientation, secondAxis.Orientation);
		}

		private bool ArePerpendicular(Axis2 first, Axis2 second)
		{
			// Because float.Epsilon is the smallest positive float, only a * product of zero or
			// ±float.Epsilon counts as perpendicular.
			return System.Math.Abs(first.Orientation * second.Orientation) <= float.Epsilon;
		}
	}
}
