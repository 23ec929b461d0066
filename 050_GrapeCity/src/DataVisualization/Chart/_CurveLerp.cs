/*
 * Computes linear, quadratic and cubic Bézier values by nesting linear interpolation, with each
 * higher order built from _linear. Also splits a whole total into integer parts by weight, and
 * samples an ICurveLerp at evenly spaced t values whose spacing comes from getStep.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _CurveLerp
	{
		/// <summary>
		/// At t = 0 this gives p1 and at t = 1 it gives p2; t outside 0 to 1 extrapolates along the
		/// line.
		/// </summary>
		public static double _linear(double p1, double p2, double t)
		{
			return p1 + (p2 - p1) * t;
		}

		public static double _quadBezier(double p1, double p2, double p3, double t)
		{
			return _CurveLerp._linear(_CurveLerp._linear(p1, p2, t), _CurveLerp._linear(p2, p3, t), t);
		}

		public static double _cubicBezier(double p1, double p2, double p3, double p4, double t)
		{
			return _CurveLerp._quadBezier(_CurveLerp._linear(p1, p2, t), _CurveLerp._linear(p2, p3, t), _CurveLerp._linear(p3, p4, t), t);
		}

		/// <summary>
		/// Floors each weight's share of total, then adds the leftover units one at a time to
		/// random slots, so results can differ between calls; for example, total 10 with weights 1,
		/// 1, 1 gives 3, 3, 3, then one random slot becomes 4.
		/// </summary>
		public static System.Collections.Generic.List<double> _getAppropriateLerpSizes(double total, System.Collections.Generic.List<double> weights)
		{
			var weightsTotal = weights.reduce((a, b) =>
			{
				return a + b;
			}, 0);
			var sizes = weights.map(w => w / weightsTotal);
			var lerpSizes = new System.Collections.Generic.List<double>();
			foreach (var size in sizes)
			{
				lerpSizes.push(Math.floor(new System.Nullable<double>(size * total)));
			}

			var rest = total - lerpSizes.reduce((a, b) =>
			{
				return a + b;
			}, 0);
			var len = lerpSizes.Count;
			while (rest > 0)
			{
				var index = Math.floor(new System.Nullable<double>(Math.random() * len));
				lerpSizes[(int)index] = (lerpSizes[(int)index] + 1);
				rest--;
			}

			return lerpSizes;
		}

		/// <summary>
		/// A size of 5 gives a step of 0.25 and samples at t = 0, 0.25, 0.5, 0.75, 1. A size below
		/// 3 uses a step of 1, giving two samples, at t = 0 and t = 1.
		/// </summary>
		public static System.Collections.Generic.List<double> _lerpBy(ICurveLerp lerp, double size)
		{
			double step = _CurveLerp.getStep(size);
			var resultT = new System.Collections.Generic.List<double>();
			double t = 0;
			while (t <= 1)
			{
				resultT.push(lerp._lerp(t));
				t += step;
			}

			// Rounding in the repeated t += step can stop the loop before t reaches 1, so the end
			// point is appended when too few samples were taken.
			if (resultT.Count < size)
			{
				resultT.push(lerp._lerp(1));
			}

			return resultT;
		}

		private static double getStep(double size)
		{
			if (size < 3)
			{
				return 1;
			}

			return 1 / (size - 1);
		}
	}
}
