/*
 * Holds the three control values of a one-dimensional quadratic Bézier curve and evaluates it at t
 * through _CurveLerp._quadBezier, so _lerpBy can sample it as an ICurveLerp.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _QuadBezierCurveLerp : ICurveLerp
	{
		private double __p1;
		public double p1
		{
			get
			{
				return this.__p1;
			}
			private set
			{
				this.__p1 = value;
			}
		}
		private double __p2;
		public double p2
		{
			get
			{
				return this.__p2;
			}
			private set
			{
				this.__p2 = value;
			}
		}
		private double __p3;
		public double p3
		{
			get
			{
				return this.__p3;
			}
			private set
			{
				this.__p3 = value;
			}
		}

		public _QuadBezierCurveLerp(double p1, double p2, double p3)
		{
			this.p1 = p1;
			this.p2 = p2;
			this.p3 = p3;
		}

		/// <summary>
		/// Runs from p1 at t = 0 to p3 at t = 1 and is pulled toward p2; for example, 0, 2, 0 at t
		/// = 0.5 gives 1.
		/// </summary>
		public double _lerp(double t)
		{
			return _CurveLerp._quadBezier(this.p1, this.p2, this.p3, t);
		}
	}
}
