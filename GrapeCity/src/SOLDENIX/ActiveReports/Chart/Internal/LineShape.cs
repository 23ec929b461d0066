/*
 * Holds a polyline with its Line style and tension, and renders it by passing all three to the
 * graphics state's DrawStrokeWidth. Tension starts at DEF_TENSION, 0.5.
 */
using GrapeCity.ActiveReports.Chart.Graphics;
using System.Drawing;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal sealed class LineShape : ShapeBase2
	{
		public const float DEF_TENSION = 0.5f;

		private Line line;

		private PointF[] points;

		private float tension = 0.5f;

		public LineShape()
		{
		}

		public LineShape(Line line, PointF[] points)
		{
			this.line = line;
			this.points = points;
		}

		public PointF[] Points
		{
			get
			{
				return points;
			}
			set
			{
				points = value;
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

		public float Tension
		{
			get
			{
				return tension;
			}
			set
			{
				tension = value;
			}
		}

		protected override void ProcessRender(GraphicsStateBase state)
		{
			// A null array or a single point draws nothing, because there is no segment to stroke.
			if (points != null && points.Length > 1)
			{
				state.DrawStrokeWidth(Line, Tension, points);
			}
		}
	}
}
