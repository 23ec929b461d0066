/*
 * Null-aware equality comparers for nullable numbers, strings and IEquatable objects: two nulls
 * count as equal, and a single null never matches. The number comparers also treat two NaNs as
 * equal, and the pixel-round comparer accepts values that differ by less than a tolerance. Shared
 * static instances, including list comparers built on the element comparers, let callers reuse one
 * comparer.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _NumberEqualityComparer : IEqualityComparer<double?>
	{
		public static readonly IEqualityComparer<double?> _numberEqualityComparer =
				new _NumberEqualityComparer();

		public static readonly IEqualityComparer<List<double>> _numberArrayEqualityComparer =
					new _ArrayEqualityComparer<double>(_NumberEqualityComparer._numberEqualityComparer);

		public bool _equalsWith(double? a, double? b)
		{
			if (!a.HasValue)
			{
				return !b.HasValue;
			}
			if (!b.HasValue)
			{
				return false;
			}

			// NaN is checked separately because NaN == NaN is false in IEEE arithmetic, while here
			// two NaNs must count as equal.
			if (Functions.isNaN(a))
			{
				return Functions.isNaN(b);
			}
			else if (Functions.isNaN(b))
			{
				return false;
			}
			else
			{
				return a == b;
			}
		}
	}
	public class _NumberPixelRoundEqualityComparer : IEqualityComparer<double?>
	{
		public static readonly IEqualityComparer<double?> _numberPixelRoundEqualityComparer =
				new _NumberPixelRoundEqualityComparer();

		private readonly double? _precision;

		public _NumberPixelRoundEqualityComparer(double? precision = null)
		{
			this._precision = precision;
		}

		public bool _equalsWith(double? a, double? b)
		{
			if (!a.HasValue)
			{
				return !b.HasValue;
			}
			if (!b.HasValue)
			{
				return false;
			}

			if (Functions.isNaN(a))
			{
				return Functions.isNaN(b);
			}
			else if (Functions.isNaN(b))
			{
				return false;
			}
			else
			{
				// The tolerance is the precision, or 0.1 when it is null, and the comparison is
				// strict: 3.02 and 3.1 match, but 3.0 and 3.1 do not. This is not transitive,
				// since 0 and 0.06 match, and 0.06 and 0.12 match, yet 0 and 0.12 do not.
				return TypeScript.Math.abs(a - b) < _NativeExtension._toNonNullNumber(this._precision, 0.1);
			}
		}
	}
	public class _ObjectEqualityComparer<T> : IEqualityComparer<T>
		where T : IEquatable<T>
	{
		public bool _equalsWith(T a, T b)
		{
			if (a == null)
			{
				return b == null;
			}
			else if (b == null)
			{
				return false;
			}
			else
			{
				return a.equalsWith(b);
			}
		}
	}
	public class _StringEqualityComparer : IEqualityComparer<string>
	{
		public static readonly _StringEqualityComparer _stringEqualityComparer =
				new _StringEqualityComparer();

		public static readonly _ArrayEqualityComparer<string> _stringArrayEqualityComparer =
					new _ArrayEqualityComparer<string>(_StringEqualityComparer._stringEqualityComparer);

		public bool _equalsWith(string a, string b)
		{
			if (a == null)
			{
				return b == null;
			}
			else if (b == null)
			{
				return false;
			}
			else
			{
				return a == b;
			}
		}
	}

}
