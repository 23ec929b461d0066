/*
 * Interpolates linearly between numbers, and between strings by interpolating each number in the
 * target string against the number at the same position in the source string. getNumbersFromString
 * pulls numbers out with a global regex and ParseNumber, and missing or null values count as zero.
 * lerpString keeps the target's surrounding text and formats each result with toFixed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _LerpUtil
	{
		/// <summary>
		/// Null ends are treated as 0, so lerp(null, 10, 0.25) returns 2.5.
		/// </summary>
		public static double lerp(Nullable<double> x1, Nullable<double> x2, double t)
		{
			if (x1 == null)
			{
				x1 = 0;
			}

			if (x2 == null)
			{
				x2 = 0;
			}

			var to = x2.Value - x1.Value;

			double result = x1.Value + to * t;

			return result;
		}

		public static string lerpString(string from, string to, double t)
		{
			var numbers = new RegExp(@"-?\d+(\.\d+)?", "g");
			var temp = getNumbersFromString(from);
			int currentIndex = 0;

			// Target matches pair with source numbers by order; extra target numbers start from 0.
			return to.replace(numbers, (s, ss) =>
			{
				var fromNumber = currentIndex < temp.Count ? temp[currentIndex] : null;
				currentIndex++;

				if (fromNumber == null)
				{
					fromNumber = 0;
				}

				var toDigit = ss == null ? 0 : ss.Length - 1;

				double digit = 0;
				// Below t = 1 the wider precision is kept; at t = 1 only the target's applies.
				// From 10 to 20.5 at t = 0.4 gives 14.2 with one decimal.
				if (t != 1)
				{
					digit = System.Math.Max(GetDecimalPlaces(fromNumber.Value), toDigit);
				}
				else
				{
					digit = toDigit;
				}

				var result = lerpNumber(fromNumber, ParseNumber(s), t).toFixed(digit);

				return result;
			});
		}

		public static List<double?> getNumbersFromString(string s)
		{
			var numbers = new RegExp(@"(-?\d+(?:\.\d+)?)", "g");
			//match
			RegExpArray regResult = null;
			var result = new List<double?>();
			// exec on a global regex resumes after the previous match, so the loop ends when it
			// returns null.
			while ((regResult = numbers.exec(s)) != null)
			{
				result.push(ParseNumber(regResult[1]));
			}
			return result;
		}

		private static double GetDecimalPlaces(double value)
		{
			var aStr = value.toString();
			var digitIndex = aStr.indexOf(".");
			if (digitIndex == -1)
			{
				return 0;
			}

			// Counts characters after the dot, so 3.25 gives 2.
			return aStr.Length - digitIndex - 1;
		}

		public static double lerpNumber(Nullable<double> from, Nullable<double> to, double t)
		{
			if (from == null)
			{
				from = 0;
			}

			if (to == null)
			{
				to = 0;
			}
			return from.Value + ((to.Value - from.Value) * t);
		}

		private static Nullable<double> ParseNumber(string value)
		{
			double num = default(double);

			if (value == null)
			{
				return default(Nullable<double>);
			}
			else
			{
				num = Functions.ToNumber(value);
			}


			// Unparseable text yields null, which callers then read as 0.
			if (Functions.isNaN(num))
			{
				return default(Nullable<double>);
			}

			return new Nullable<double>(num);
		}
	}
}
