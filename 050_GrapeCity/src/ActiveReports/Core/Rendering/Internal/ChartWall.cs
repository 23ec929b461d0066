/*
 * Draws a back wall in the plane spanned by two primary axes. In order, it draws the backdrop fill
 * (a flat rectangle or a box with depth), the ranges meant to sit under the gridlines, the
 * interlaced strips and gridlines of both axes (including secondary and child axes), and finally
 * the ranges meant to sit on top. Each later layer paints over the earlier ones, so changing this
 * order changes what stays visible.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Defines display behavior of a back wall.
	/// </summary>
	internal class ChartWall : ChartComponent
	{
		private ChartAxis axis1;
		private ChartAxis axis2;
		private ChartAxis secAxis1;
		private ChartAxis secAxis2;
		private float width;
		private Backdrop2 wallBackdrop;
		private WallBorder border;
		private AxisRangeCollection wallRanges;

		/// <summary>
		/// Bit flags. Strips and Grid choose what a pass draws, and Axis1 says that tick positions
		/// run along the plane's X direction, with lines spanning Y.
		/// </summary>
		private enum DrawGridlineOption
		{
			None = 0,
			Strips = 0x1,
			Grid = 0x2,
			All = Strips | Grid,
			Axis1 = 0x4
		}

		#region Properties

		public Backdrop2 Backdrop
		{
			get { return wallBackdrop; }
			set
			{
				wallBackdrop = value;
			}
		}

		public WallBorder Border
		{
			get { return border; }
			set
			{
				border = value;
			}
		}

		public ChartAxis Axis1
		{
			get { return axis1; }
			set
			{
				// Axis1 and Axis2 have no null check here, so a null value throws on IsPrimary.
				// SecAxis1 and SecAxis2 accept null.
				if (!value.IsPrimary)
					throw new ArgumentException("Wall.Axis should be primary axis");
				axis1 = value;
			}
		}

		public ChartAxis Axis2
		{
			get { return axis2; }
			set
			{
				if (!value.IsPrimary)
					throw new ArgumentException("Wall.Axis should be primary axis");
				axis2 = value;
			}
		}

		public ChartAxis SecAxis1
		{
			get { return secAxis1; }
			set
			{
				if (value != null)
				{
					if (!value.IsPrimary)
						throw new ArgumentException("Wall.Axis should be primary axis");
				}
				secAxis1 = value;
			}
		}

		public ChartAxis SecAxis2
		{
			get { return secAxis2; }
			set
			{
				if (value != null)
				{
					if (!value.IsPrimary)
						throw new ArgumentException("Wall.Axis should be primary axis");
				}
				secAxis2 = value;
			}
		}

		public float Width
		{
			get { return width; }
			set
			{
				width = value;
			}
		}

		public Vector3d Offset
		{
			get { return offset; }
			set
			{
				offset = value;
			}
		}

		public AxisRangeCollection WallRanges
		{
			get { return wallRanges; }
			set
			{
				wallRanges = value;
			}
		}
		#endregion Properties

		private Vector3d offset = Vector3d.Zero;

		public ChartWall(ChartAxis axis1, ChartAxis axis2)
		{
			Axis1 = axis1;
			Axis2 = axis2;
		}

		public override void Prepare(ChartMeasureDevice device)
		{
		}

		public bool IsPlaneOrientedToFace(Graphics3DBase device)
		{
			return device.IsPlaneOrientedToObserver(Vector3d.Zero, Axis1.AxisWorldVector,
					Axis2.AxisWorldVector);
		}


		public override void Draw(Graphics3DBase device, IChartMeasureContext measurementsContext)
		{
			if (!Visible)
				return;

			// The wall normal is the cross product of the two axis directions. It is flipped for
			// left-handed devices so that it points the same way in both systems.
			Vector3d normal = (axis1.AxisWorldVector ^ axis2.AxisWorldVector);
			if (device.IsLeftHanded)
				normal = -normal;
			// Only when this is true are the flat rectangle fill, the ranges and the gridlines
			// drawn. The box with depth is drawn even when it is false.
			bool isOrtho = normal.Z != 0 || device.Projection != default(ProjectionType);

			if (wallBackdrop != null)
				wallBackdrop.GraphicsBackdrop.NeedsRefresh = true;

			device.SetPlane(offset, axis1.AxisWorldVector, axis2.AxisWorldVector);

			if (wallBackdrop != null)
			{
				RectangleF wallPlane = new RectangleF(0, 0, axis1.WorldWidth,
					axis2.WorldWidth);
				// A cloned backdrop is fitted to this wall, so the shared GraphicsBackdrop keeps
				// its own FitBounds.
				ChartBackdrop backdrop = (ChartBackdrop)(wallBackdrop.GraphicsBackdrop.Clone());
				backdrop.FitToRectangle(wallPlane);

				Pen2 borderPen = (Pen2)(Border.Line.Clone());
				borderPen.IsCentered = false;

				ChartDrawable graphTools = null;
				if (width > 0 && device.Projection != default(ProjectionType))
				{
					Box3D box = new Box3D(borderPen, backdrop, wallPlane);
					float depth = width;
					bool isSlanted = (axis1.AxisWorldVector ^ axis2.AxisWorldVector) * Vector3d.OrtZ != 0;
					// Under orthogonal projection, a wall whose normal has a Z component has its
					// depth shrunk. For example, DX 0.3 and DY 0.4 give a root of 0.5, so a width
					// of 30 becomes a depth of 20.
					if (device.Projection == ProjectionType.Orthogonal && isSlanted)
						depth /= 1 + (float)Math.Sqrt(device.DX * device.DX + device.DY * device.DY);
					box.Depth = depth;
					graphTools = box;
				}
				else if (isOrtho)
				{
					graphTools = new Rectangle2(borderPen, backdrop, wallPlane);
				}

				if (graphTools != null)
				{
					graphTools.Render(device);
				}
			}

			if (isOrtho)
			{
				// Gridlines go on the face toward the viewer. When the wall is thick and faces
				// away, the plane is moved back along the normal by the width.
				if (IsPlaneOrientedToFace(device) || width <= 0)
				{
					device.SetPlane(offset, axis1.AxisWorldVector, axis2.AxisWorldVector);
				}
				else
				{
					device.SetPlane(offset - normal * width, axis1.AxisWorldVector, axis2.AxisWorldVector);
				}

				DrawWallRanges(device, false);
				if (axis1 != null && axis2 != null)
				{
					// Two passes: first the strips of all axes, then the gridlines of all axes, so
					// no strip covers a gridline drawn earlier.
					foreach (DrawGridlineOption option in new[] { DrawGridlineOption.Strips, DrawGridlineOption.Grid })
					{
						DrawAxisGridlines(device, axis1, axis2.WorldX2, DrawGridlineOption.Axis1 | option);
						DrawAxisGridlines(device, axis2, axis1.WorldX2, DrawGridlineOption.None | option);
						if (secAxis1 != null)
							DrawAxisGridlines(device, secAxis1, axis2.WorldX2, DrawGridlineOption.Axis1 | option);
						if (secAxis2 != null)
							DrawAxisGridlines(device, secAxis2, axis1.WorldX2, DrawGridlineOption.None | option);
					}
				}
				DrawWallRanges(device, true);
			}
		}

		private void DrawWallRanges(Graphics3DBase device, bool onTop)
		{
			// Each range is drawn in just one of the two calls, the one whose onTop matches
			// DrawOnTopOfGridLines. Only ranges whose resolved axis is one of this wall's two axes
			// are drawn.
			if (wallRanges == null || wallRanges.Count == 0)
				return;
			foreach (AxisRange range in wallRanges)
			{
				if (range.ResolvedAxis == axis1 || range.ResolvedAxis == axis2)
				{
					if (onTop == range.DrawOnTopOfGridLines)
					{
						ChartAxis oppositeAxis = (range.ResolvedAxis == axis1) ? axis2 : axis1;
						AxisList targetAxes = new AxisList();
						// The band crosses either the adjacent axes whose placement chain ends at
						// the opposite wall axis, or the opposite axis itself when no adjacent
						// axes are listed.
						if (range.AdjacentAxes.Count > 0)
						{
							foreach (ChartAxis axis in range.AdjacentAxes)
							{
								ChartAxis visibleAxis = axis;
								while (visibleAxis.PlacementAxis != null)
									visibleAxis = visibleAxis.PlacementAxis;
								if (visibleAxis == oppositeAxis)
									targetAxes.Add(axis);
							}
						}
						else
						{
							targetAxes.Add(oppositeAxis);
						}
						float x1 = range.PrimaryAxis.ToWorldFromValue(range.StartValue);
						float x2 = range.PrimaryAxis.ToWorldFromValue(range.EndValue);
						// The order of start and end does not matter. World positions 200 and 100
						// give xmin 100 and dx 100.
						float xmin = Math.Min(x1, x2);
						float dx = Math.Abs(x2 - x1);
						// A range whose value does not map to a world position (NaN) is skipped.
						if (!(float.IsNaN(xmin) || float.IsNaN(dx)))
						{
							foreach (ChartAxis axis in targetAxes)
							{
								RectangleF rc;
								// The band spans the range along its own axis and the full world
								// extent of each target axis across.
								if (range.ResolvedAxis == axis1)
									rc = new RectangleF(xmin, axis.WorldX1, dx, axis.WorldWidth);
								else
									rc = new RectangleF(axis.WorldX1, xmin, axis.WorldWidth, dx);
								range.SetBoundRect(null, rc);
								range.Draw(device, null);
							}
						}
					}
				}
			}
		}

		private void DrawAxisGridlines(Graphics3DBase device, ChartAxis axis, float length, DrawGridlineOption option)
		{
			// Child axes are drawn before the parent, so the parent's lines are drawn over them.
			if (axis.childAxes != null)
			{
				foreach (ChartAxis child in axis.childAxes)
				{
					DrawAxisGridlines(device, child, length, option);
				}
			}
			// The masks split the work into major strips, then minor gridlines, then major
			// gridlines, so major lines are drawn over minor ones.
			DrawTickGridlines(device, axis.MajorTick, axis, length, option & ~DrawGridlineOption.Grid);
			DrawTickGridlines(device, axis.MinorTick, axis, length, option & ~DrawGridlineOption.Strips);
			DrawTickGridlines(device, axis.MajorTick, axis, length, option & ~DrawGridlineOption.Strips);
		}

		private void DrawTickGridlines(Graphics3DBase device, AxisTickSettings tick, ChartAxis axis, float length, DrawGridlineOption option)
		{
			// A tick with a step of zero or less draws nothing.
			if (tick.Step <= 0)
				return;
			bool showGrid = tick.ShowGridlines && !GraphicsHelper.LineIsNullOrInvisible(tick.Line) && (option & DrawGridlineOption.Grid) != 0;
			bool showStrips = axis.Interlaced && (option & DrawGridlineOption.Strips) != 0;
			Polyline3D gridLine = null;
			Rectangle2 strip = null;
			if (showGrid)
			{
				gridLine = new Polyline3D(tick.Line, PointF.Empty, PointF.Empty);
				// The grid is drawn only when the polyline carries a line style.
				showGrid = (gridLine != null && gridLine.LineStyle != null);
			}
			if (showStrips)
			{
				Color interlaceColor;
				var backColor = Backdrop != null ? Backdrop.GraphicsBackdrop.Color : Color.Empty;
				if (backColor == Color.Empty || backColor == Color.Transparent)
				{
					interlaceColor = Color.DarkGray;
				}
				else
				{
					// Strips use 80% of the wall color's RGB with full opacity. For example,
					// (200,100,50) becomes (160,80,40). Without a wall color, dark gray is used.
					interlaceColor = Color.FromArgb((int)(0.8 * backColor.R), (int)(0.8 * backColor.G), (int)(0.8 * backColor.B));
				}
				ChartBackdrop backdrop = new ChartBackdrop(interlaceColor);
				strip = new Rectangle2(null, backdrop, RectangleF.Empty);
			}

			if (showGrid | showStrips)
			{
				int tickIndex;
				double value;
				// Starts at the axis's first tick and walks up to axis.Max inclusive.
				axis.GetFirstTick(tick, out value, out tickIndex);
				bool fillStrip = false;
				float previous = float.NegativeInfinity;
				bool isMajor = tick == axis.MajorTick;
				while (value <= axis.Max)
				{
					// Tick positions are rounded to whole world units so that strips and lines
					// line up.
					float position = (float)Math.Round(axis.ToWorldFromValue(value), 0);
					// fillStrip flips at every tick, so every other gap between ticks is filled,
					// starting with the gap between the first and second tick. The starting value
					// of previous, negative infinity, is never used because the first pass does
					// not fill.
					if (showStrips && fillStrip)
					{
						if ((option & DrawGridlineOption.Axis1) != 0)
						{
							strip.Bounds = new RectangleF(previous, 0, position - previous, length);
						}
						else
						{
							strip.Bounds = new RectangleF(0, previous, length, position - previous);
						}
						strip.Render(device);
						
					}
					if (showGrid && gridLine != null)
					{
						if ((option & DrawGridlineOption.Axis1) != 0)
						{
							gridLine.Points = new[] { new PointF(position, 0), new PointF(position, length) };
						}
						else
						{
							gridLine.Points = new[] { new PointF(0, position), new PointF(length, position) };
						}
						device.Draw(gridLine);
					}
					previous = position;
					fillStrip = !fillStrip;
					// Major ticks advance by tick index through NextTickValue, and minor ticks by
					// a rounded step.
					value = (isMajor ? axis.NextTickValue(value, tickIndex, tick.Step) : axis.AddRounded(value, tick.Step));
					tickIndex++;
				}
			}
		}

	}
}
