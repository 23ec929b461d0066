/*
 * Fits and evaluates a Fourier series. matrixX turns x values into design rows (a row of ones,
 * then one cosine and one sine row per harmonic up to order), and matrixY wraps the y values as a
 * single row. setCoefficients stores a copy of the fitted coefficients, laid out as [constant,
 * cos1, sin1, cos2, sin2, ...]. Evaluate and expression read that list, so setCoefficients must
 * succeed before either is called.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using Math = GrapeCity.DataVisualization.TypeScript.Math;

namespace GrapeCity.DataVisualization.Chart
{
	public class _Fourier : IEquation, IFunction
	{
		private List<double> coefficients;
		private double? orderValue;
		private double? periodValue;
		private double angularFrequency;

		public double? order
		{
			get
			{
				return this.orderValue;
			}

			set
			{
				// An invalid value is ignored, so the previous value is kept, which is null at
				// construction.
				if (Functions.TypeOf(value) == "number" && value > 0)
				{
					this.orderValue = value;
				}
			}
		}

		public double? period
		{
			get
			{
				if (this.periodValue.HasValue)
				{
					return this.periodValue;
				}
				// When no valid period was set, the getter falls back to _PI2 * 2, so the division
				// at construction always has a value.
				return _Utility._PI2 * 2;
			}

			set
			{
				if (value.HasValue && value > 0)
				{
					this.periodValue = value;
				}
			}
		}

		public _Fourier(double? order = null, double? period = null)
		{
			this.order = order;
			this.period = period;
			// Computed once, from the period in effect at construction. It equals the omega that
			// matrixX uses, so fitted coefficients line up with evaluation.
			this.angularFrequency = (2 * _Utility._PI2) / this.period.Value;
		}

		public string TypeName()
		{
			return "Fourier";
		}

		public double? Evaluate(double? x)
		{
			if (Functions.TypeOf(x) != "number" || Functions.isNaN(x))
			{
				return null;
			}

			double sum = ArrayExtension.get(this.coefficients, 0);
			for (int i = 1; i < this.coefficients.Count; i += 2)
			{
				// Maps the coefficient index to its harmonic: i=1 gives 1, and i=3 gives 2.
				double harmonic = (i - 1) / 2d + 1;
				sum = sum + (ArrayExtension.get(this.coefficients, i) * Math.cos(this.angularFrequency * harmonic * x) + ArrayExtension.get(this.coefficients, i + 1) * Math.sin(this.angularFrequency * harmonic * x));
			}
			return sum;
		}

		public bool setCoefficients(List<double> coef)
		{
			// At least two coefficients are required. On failure the stored coefficients stay as
			// they were.
			if (coef == null || coef.Count <= 1 || Functions.isNaN(this.angularFrequency))
			{
				return false;
			}
			this.coefficients = ArrayExtension.slice(coef);
			return true;
		}

		public List<List<double>> matrixX(List<double?> xs)
		{
			double? order = this.order;
			// A missing or sub-1 order still yields one harmonic, giving three rows.
			if (!order.HasValue || order < 1)
			{
				order = 1;
			}

			var kk = new List<List<double>>();
			ArrayExtension.push(kk, ArrayExtension.map(xs, x => 1d));
			double omega = _Utility._PI2 * 2 / this.period.Value;
			for (double j = 1; j <= order; j += 1)
			{
				var c = new List<double>();
				var s = new List<double>();
				foreach (var x in xs)
				{
					// A null x is treated as 0.
					double k = x.HasValue ? x.Value : 0;
					ArrayExtension.push(c, Math.cos(omega * j * k));
					ArrayExtension.push(s, Math.sin(omega * j * k));
				}

				ArrayExtension.push(kk, c);
				ArrayExtension.push(kk, s);
			}
			return kk;
		}

		public List<List<double>> matrixY(List<double?> ys)
		{
			var kk = new List<List<double>>();
			ArrayExtension.push(kk, ArrayExtension.map(ys, k => k.HasValue ? k.Value : 0d));
			return kk;
		}

		public Expression expression()
		{
			var y = Expression.Y();
			var cb = y.append(Expression.Equal());
			for (int i = 1; i < this.coefficients.Count; i += 2)
			{
				double harmonic = (i - 1) / 2d + 1;
				double frequency = harmonic * this.angularFrequency;
				// Precision grows with the harmonic and is capped at 4: harmonic 1 gives 2, and
				// harmonic 3 gives 4.
				double precision = Math.Min(harmonic + 1, 4);
				if (i != 1)
				{
					cb = cb.append(Expression._addNum(ArrayExtension.get(this.coefficients, i), precision, true));
				}
				else
				{
					cb = cb.append(Expression._multiplyNum(ArrayExtension.get(this.coefficients, i), precision, true));
				}

				cb = cb.Join(Expression.Cosine()).Join(Expression._multiplyNum(frequency, precision, true)).Join(Expression.Variable("x"))
					.append(Expression._addNum(ArrayExtension.get(this.coefficients, i + 1), precision, true))
					.Join(Expression.Sine()).Join(Expression._multiplyNum(frequency, precision, true)).Join(Expression.Variable("x"));
			}

			// The constant term is appended last, after all harmonic terms.
			cb.append(Expression._addNum(ArrayExtension.get(this.coefficients, 0), 1, false));
			return y;
		}
	}
}
