// --------------------------------------------------------------------------------------------------------
// This code is copied from the Typescript library to keep in in sync with the typescript.
// --------------------------------------------------------------------------------------------------------
using System;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.TypeScript
{
	static public class Math
	{
		public static double abs(int v)
		{
			// The int is widened to double only after System.Math.Abs(int) runs, so int.MinValue
			// makes that call throw OverflowException rather than return 2147483648.
			return System.Math.Abs(v);
		}

		/// <summary>
		/// A null argument is treated as 0, the same as in every nullable overload below, so
		/// abs(null) returns 0 rather than throwing on v.Value.
		/// </summary>
		public static double abs(double? v)
		{
			if(v == null)
				v = 0;

			return System.Math.Abs(v.Value);
		}

		public static double acos(int v)
		{
			return System.Math.Acos((double)v);
		}

		/// <summary>
		/// With the null-as-zero rule, acos(null) returns π/2, and inputs outside [-1, 1] give NaN.
		/// </summary>
		public static double acos(double? v)
		{
			if(v == null)
				v = 0;

			return System.Math.Acos(v.Value);
		}

		public static double acosh(int v)
		{
			// Computes ln(v + √(v² − 1)), so v = 1 gives ln(1) = 0 and v below 1 gives NaN; the
			// cast to double makes v * v a double product, avoiding int overflow.
			return System.Math.Log(v + System.Math.Sqrt((double)v * v - 1));
		}

		/// <summary>
		/// Because null becomes 0, acosh(null) takes √(−1), which is NaN.
		/// </summary>
		public static double acosh(double? v)
		{
			if(v == null)
				v = 0;

			return System.Math.Log(v.Value + System.Math.Sqrt(v.Value * v.Value - 1));
		}

		public static double asin(int v)
		{
			return System.Math.Asin((double)v);
		}

		public static double asin(double? v)
		{
			if(v == null)
				v = 0;

			return System.Math.Asin(v.Value);
		}

		public static double asinh(int v)
		{
			// Computes ln(v + √(v² + 1)), so v = 0 gives ln(1) = 0 and the result keeps the sign
			// of v.
			return System.Math.Log(v + System.Math.Sqrt((double)v * v + 1));
		}

		public static double asinh(double? v)
		{
			if(v == null)
				v = 0;

			return System.Math.Log(v.Value + System.Math.Sqrt(v.Value * v.Value + 1));
		}

		public static double atan(int v)
		{
			return System.Math.Atan((double)v);
		}

		public static double atan(double? v)
		{
			if(v == null)
				v = 0;

			return System.Math.Atan(v.Value);
		}

		public static double atanh(int v)
		{
			// Computes ½·ln((1 + v) / (1 − v)): v = 1 divides 2 by 0, giving +Infinity, and |v| >
			// 1 gives the log of a negative ratio, which is NaN.
			return 0.5 * System.Math.Log((1 + (double)v) / (1 - (double)v));
		}

		public static double atanh(double? v)
		{
			if(v == null)
				v = 0;

			return 0.5 * System.Math.Log((1 + v.Value) / (1 - v.Value));
		}

		public static double atan2(double? y, double? x)
		{
			if(y == null)
				y = 0;

			if(x == null)
				x = 0;

			return System.Math.Atan2(y.Value, x.Value);
		}

		public static double ceil(double? v)
		{
			if(v == null)
				v = 0;

			return System.Math.Ceiling(v.Value);
		}

		/// <summary>
		/// Integer input is already whole, so it is returned unchanged; floor(int) below does the
		/// same.
		/// </summary>
		public static int ceil(int v)
		{
			return v;
		}

		public static double cos(int v)
		{
			return System.Math.Cos((double)v);
		}

		public static double cos(double v)
		{
			return System.Math.Cos(v);
		}

		public static double cos(double? v)
		{
			if(v == null)
				v = 0;

			return System.Math.Cos(v.Value);
		}

		public static double cosh(double? v)
		{
			if(v == null)
				v = 0;

			return System.Math.Cosh(v.Value);
		}

		public static double exp(double? v)
		{
			if(v == null)
				v = 0;

			return System.Math.Exp(v.Value);
		}

		public static double floor(double? v)
		{
			if(v == null)
				v = 0;

			return System.Math.Floor(v.Value);
		}

		public static int floor(int v)
		{
			return v;
		}

		/// <summary>
		/// With null read as 0, log(null) returns −Infinity.
		/// </summary>
		public static double log(double? v)
		{
			if(v == null)
				v = 0;

			return System.Math.Log(v.Value);
		}

		public static double log10(double? v)
		{
			if(v == null)
				v = 0;

			return System.Math.Log10(v.Value);
		}

		/// <summary>
		/// Starts at −Infinity, so an empty call returns −Infinity; null entries count as 0, so
		/// max(null, −5) is 0, and the first NaN ends the scan with NaN.
		/// </summary>
		public static double max(params double?[] values)
		{
			var max = double.NegativeInfinity;
			foreach(var value in values)
			{
				var current = value ?? 0;
				if(double.IsNaN(current))
					return double.NaN;

				if(current > max)
					max = current;
			}
			return max;
		}

		public static double max(params double[] values)
		{
			var max = double.NegativeInfinity;
			foreach(var value in values)
			{
				if(double.IsNaN(value))
					return double.NaN;

				if(value > max)
					max = value;
			}
			return max;
		}

		public static double max(List<double> values)
		{
			var max = double.NegativeInfinity;
			foreach(var value in values)
			{
				if(double.IsNaN(value))
					return double.NaN;

				if(value > max)
					max = value;
			}
			return max;
		}

		internal static double Max(double a, double b)
		{
			return System.Math.Max(a, b);
		}

		/// <summary>
		/// Reduces pairwise: Max(1, 4, 2, 3) evaluates Max(4, 3) = 4.
		/// </summary>
		internal static double Max(double a, double b, double c, double d)
		{
			return Max(Max(a, b), Max(c, d));
		}

		/// <summary>
		/// Mirrors max: an empty call gives +Infinity, null counts as 0 so min(null, 5) is 0, and
		/// any NaN returns NaN at once.
		/// </summary>
		public static double min(params double?[] values)
		{
			var min = double.PositiveInfinity;
			foreach(var value in values)
			{
				var current = value ?? 0;
				if(double.IsNaN(current))
					return double.NaN;

				if(current < min)
					min = current;
			}
			return min;
		}

		public static double min(params double[] values)
		{
			var min = double.PositiveInfinity;
			foreach(var value in values)
			{
				if(double.IsNaN(value))
					return double.NaN;

				if(value < min)
					min = value;
			}
			return min;
		}

		public static double min(List<double> values)
		{
			var min = double.PositiveInfinity;
			foreach(var value in values)
			{
				if(double.IsNaN(value))
					return double.NaN;

				if(value < min)
					min = value;
			}
			return min;
		}

		/// <summary>
		/// Takes ints but returns their minimum widened to double.
		/// </summary>
		internal static double Min(int a, int b)
		{
			return System.Math.Min(a, b);
		}

		internal static double Min(double a, double b)
		{
			return System.Math.Min(a, b);
		}

		internal static double Min(double a, double b, double c, double d)
		{
			return Min(Min(a, b), Min(c, d));
		}

		public static double pow(double? x, double? y)
		{
			if(x == null)
				x = 0;

			if(y == null)
				y = 0;

			return System.Math.Pow(x.Value, y.Value);
		}

		/// <summary>
		/// One shared generator serves every call, so successive calls draw from a single seeded
		/// sequence; NextDouble yields a value in [0, 1).
		/// </summary>
		private static readonly Random randomGenerator = new Random();
		public static double random()
		{
			return randomGenerator.NextDouble();
		}

		public static double round(double? v)
		{
			if(v == null)
				v = 0;

			// Midpoint values go away from zero, so 2.5 becomes 3 and −2.5 becomes −3.
			return System.Math.Round(v.Value, MidpointRounding.AwayFromZero);
		}

		public static double sign(double? v)
		{
			// The zero test is also true for negative zero, which is then replaced by positive
			// zero; the result is 0 either way.
			if((v == null) || (v == 0))
				v = 0;

			// Sign returns -1, 0 or 1 as a double; a NaN input returns NaN, since
			// System.Math.Sign would throw on it.
			if(double.IsNaN(v.Value))
				return double.NaN;

			return System.Math.Sign(v.Value);
		}

		public static double sin(double? v)
		{
			// This null-or-zero reset is repeated through trunc; for sin it leaves the result 0
			// for both null and 0.
			if((v == null) || (v == 0))
				v = 0;

			return System.Math.Sin(v.Value);
		}

		public static double sinh(double? v)
		{
			if((v == null) || (v == 0))
				v = 0;

			return System.Math.Sinh(v.Value);
		}

		public static double sqrt(int v)
		{
			return System.Math.Sqrt((double)v);
		}

		/// <summary>
		/// Negative inputs return NaN, and null returns 0.
		/// </summary>
		public static double sqrt(double? v)
		{
			if((v == null) || (v == 0))
				v = 0;

			return System.Math.Sqrt(v.Value);
		}

		public static double tan(double? v)
		{
			if((v == null) || (v == 0))
				v = 0;

			return System.Math.Tan(v.Value);
		}

		public static double tanh(double? v)
		{
			if((v == null) || (v == 0))
				v = 0;

			return System.Math.Tanh(v.Value);
		}

		public static double trunc(double? v)
		{
			if((v == null) || (v == 0))
				v = 0;

			// Truncation drops the fraction toward zero, so −2.7 gives −2 where floor would give
			// −3.
			return System.Math.Truncate(v.Value);
		}

		// Constants.
		public static readonly double E = 2.718281828459045;
		/// <summary>
		/// These are static readonly fields rather than const, so they are read at run time instead
		/// of being copied into calling code.
		/// </summary>
		public static readonly double PI = 3.141592653589793;
		public static readonly double LN2 = 0.6931471805599453;
		public static readonly double LN10 = 2.302585092994046;
		public static readonly double LOG2E = 1.4426950408889634;
		public static readonly double LOG10E = 0.4342944819032518;
		public static readonly double SQRT1_2 = 0.7071067811865476;
		public static readonly double SQRT2 = 1.4142135623730951;
	}
}
