/*
 * Abstract base for stroke shapes: the constructor stores the points, thickness, Line and Backdrop
 * together, and each stays settable through its property. No render logic is defined here, so
 * drawing comes from the deriving classes.
 */
using GrapeCity.ActiveReports.Chart.Graphics;
using System.Drawing;
namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal abstract class StrokeBase : ShapeBase2
	{
		private PointF[] points;
		/// <summary>
		/// No range check is applied; any float set here is kept as given.
		/// </summary>
		private float thickness;
		private Line line;
		private Backdrop backdrop;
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
		public float Thickness
		{
			get
			{
				return thickness;
			}
			set
			{
				thickness = value;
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
		public StrokeBase(Line line, Backdrop backdrop, float thickness, PointF[] points)
			: base()
		{
			this.line = line;
			this.backdrop = backdrop;
			this.thickness = thickness;
			this.points = points;
		}
	}
}
