/*
 * Draws a smooth curve through a point array on the viewport's current plane, using the given pen
 * and tension.
 */
using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class SplineCurve : Drawable
	{
		/// <summary>
		/// Same value as each new curve's initial tension.
		/// </summary>
		public const float DEF_TENSION = 0.5f;

		private PointF[] points;
		/// <summary>
		/// Border properties
		/// </summary>
		private Pen2 lineStyle;

		private float tension = 0.5f;

		public SplineCurve()
		{ }

		public SplineCurve(Pen2 line, PointF[] curvePoints)
		{
			lineStyle = line;
			points = curvePoints;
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

		/// <summary>
		/// Paint this spline
		/// </summary>
		/// <param name="viewport">Graphics engine</param>
		protected override void RenderContent(Viewport3D viewport)
		{
			// Null arrays and arrays of fewer than two points draw nothing, so a curve built with
			// the default constructor stays invisible until Points is set.
			if (points != null)
			{
				if (points.Length > 1)
				{
					viewport.DrawCurveTranslated(LineStyle, Tension, points);
				}
			}
		}
	}
}
