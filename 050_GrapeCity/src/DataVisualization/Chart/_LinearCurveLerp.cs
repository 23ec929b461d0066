/*
 * Holds two end values and interpolates along a straight line between them at t through
 * _CurveLerp._linear, making it the simplest ICurveLerp for _lerpBy to sample.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _LinearCurveLerp : ICurveLerp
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

		public _LinearCurveLerp(double p1, double p2)
		{
			this.p1 = p1;
			this.p2 = p2;
		}

		public double _lerp(double t)
		{
			return _CurveLerp._linear(this.p1, this.p2, t);
		}
	}
}
