/*
 * Holds the four control values of a one-dimensional cubic Bézier curve and evaluates it at a
 * parameter t through _CurveLerp._cubicBezier, so _CurveLerp._lerpBy can sample it as an
 * ICurveLerp.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _CubicBezierCurveLerp : ICurveLerp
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
		private double __p4;
		public double p4
		{
			get
			{
				return this.__p4;
			}
			private set
			{
				this.__p4 = value;
			}
		}

		public _CubicBezierCurveLerp(double p1, double p2, double p3, double p4)
		{
			this.p1 = p1;
			this.p2 = p2;
			this.p3 = p3;
			this.p4 = p4;
		}

		/// <summary>
		/// Returns p1 at t = 0 and p4 at t = 1; for example, controls 0, 0, 1, 1 at t = 0.5 give
		/// 0.5.
		/// </summary>
		public double _lerp(double t)
		{
			return _CurveLerp._cubicBezier(this.p1, this.p2, this.p3, this.p4, t);
		}
	}
}
