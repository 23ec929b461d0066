/*
 * Inclusive integer span made of a start and a length, where a length of int.MaxValue marks an
 * open end. It can be parsed from text such as "3-7" and shifted. Empty is the default value
 * (start 0, length 0), which the constructor cannot produce because it rejects non-positive
 * lengths.
 */
namespace GrapeCity.Viewer.Common.Model
{
	public struct Range
	{
		public readonly int Start;

		public readonly int Length;

		public static readonly global::GrapeCity.Viewer.Common.Model.Range Empty;

		private const char SplitCharacter = '-';

		/// <summary>
		/// Inclusive last index: start 3 with length 5 gives 7. Empty gives -1, so Contains is
		/// false for every value.
		/// </summary>
		public int End
		{
			get
			{
				if (Length != int.MaxValue)
				{
					return Start + Length - 1;
				}
				return int.MaxValue;
			}
		}

		public Range(int value)
			: this(value, 1)
		{
		}

		/// <summary>
		/// A null length runs to the end; start 0 gives a length of int.MaxValue.
		/// </summary>
		public Range(int start, global::System.Nullable<int> length)
		{
			if (start < 0)
			{
				throw new global::System.ArgumentException("Positive value or 0 is expected");
			}
			if (length.HasValue && length.Value <= 0)
			{
				throw new global::System.ArgumentException("Positive length is expected");
			}
			Start = start;
			Length = length ?? int.MaxValue - start;
		}

		public bool Contains(int value)
		{
			return value >= Start && value <= End;
		}

		public bool IsEmpty
		{
			get
			{
				return Equals(Empty);
			}
		}

		public bool IsEndOpen
		{
			get
			{
				return End == int.MaxValue;
			}
		}

		public override bool Equals(object o)
		{
			if (o == null)
			{
				return false;
			}
			if (!(o is global::GrapeCity.Viewer.Common.Model.Range))
			{
				return false;
			}
			return Equals((global::GrapeCity.Viewer.Common.Model.Range)o);
		}

		public bool Equals(global::GrapeCity.Viewer.Common.Model.Range other)
		{
			return other.Start == Start && other.Length == Length;
		}

		public override int GetHashCode()
		{
			// This binds as (Start * 397) ^ (Length + 1).
			return Start * 397 ^ Length + 1;
		}

		public override string ToString()
		{
			if (!IsEmpty)
			{
				return string.Format("{0} - {1}", Start, End);
			}
			return "(empty)";
		}

		/// <summary>
		/// Both ends are inclusive and may come in either order, so "7-3" gives start 3, length 5.
		/// A missing start becomes 0 or 1 according to isZeroBased, so one-based "-5" covers 1 to
		/// 5. A missing end runs to int.MaxValue. One number gives a one-item range, and a second
		/// dash throws.
		/// </summary>
		public static global::GrapeCity.Viewer.Common.Model.Range Parse(string input, bool isZeroBased)
		{
			if (string.IsNullOrEmpty(input))
			{
				return Empty;
			}
			global::System.Nullable<int>[] parts = global::System.Linq.Enumerable.ToArray(global::System.Linq.Enumerable.Select(input.Trim().Split(SplitCharacter), (string i) => string.IsNullOrEmpty(i) ? (global::System.Nullable<int>)null : int.Parse(i.Trim())));
			if (parts.Length > 2 || parts.Length == 0)
			{
				throw new global::System.ArgumentException("Incorrect range");
			}
			if (parts.Length == 1)
			{
				return new global::GrapeCity.Viewer.Common.Model.Range(parts[0].Value);
			}
			if (!parts[0].HasValue && !parts[1].HasValue)
			{
				throw new global::System.ArgumentException("Incorrect range");
			}
			int start = parts[0] ?? (isZeroBased ? 0 : 1);
			int end = parts[1].GetValueOrDefault(int.MaxValue);
			// With the end missing and start 0, length would be int.MaxValue + 1, so it is capped
			// at int.MaxValue, which marks an open end.
			int length = (int)global::System.Math.Min((long)global::System.Math.Abs(start - end) + 1, int.MaxValue);
			return new global::GrapeCity.Viewer.Common.Model.Range(global::System.Math.Min(start, end), length);
		}

		/// <summary>
		/// Moves the start by shift and clips it at 0. Start 2, length 5 shifted by -4 gives start
		/// 0, length 3. An open range is rebuilt with a null length, and a range moved wholly below
		/// 0 becomes Empty.
		/// </summary>
		public static global::GrapeCity.Viewer.Common.Model.Range Translate(global::GrapeCity.Viewer.Common.Model.Range original, int shift)
		{
			int start = original.Start + shift;
			int length = original.Length;
			if (start < 0)
			{
				length += start;
				start = 0;
			}
			if (original.IsEndOpen)
			{
				return new global::GrapeCity.Viewer.Common.Model.Range(start, null);
			}
			if (length <= 0)
			{
				return Empty;
			}
			return new global::GrapeCity.Viewer.Common.Model.Range(start, length);
		}

		/// <summary>
		/// For(3,3) gives one item; a start past the end gives Empty.
		/// </summary>
		public static global::GrapeCity.Viewer.Common.Model.Range For(int start, int end)
		{
			if (start >= end + 1)
			{
				return Empty;
			}
			return new global::GrapeCity.Viewer.Common.Model.Range(start, end - start + 1);
		}
	}
}
