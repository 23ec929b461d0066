using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal static class LengthExtensions
	{
#pragma warning disable MA0051
		/// <summary>
		/// Returns <paramref name="length"/> if it is defined, <paramref name="def"/> otherwise.
		/// </summary>
		/// <param name="length">Length to make valid.</param>
		/// <param name="def">Default value which is used when <paramref name="length"/> is undefined.</param>
		/// <returns>
		/// <paramref name="length"/> if <paramref name="length"/> is defined, <paramref name="def"/> otherwise.
		/// </returns>
		public static Length MakeValid(this Length length, Length def)
		{
			return !length.IsUndefined
				? length
				: def;
		}

		/// <summary>
		/// Converts Twips value to an Int (rounded up).
		/// </summary>
		/// <param name="length">Length to convert.</param>
		/// <returns>Integer value of the given Length.</returns>
		public static int ToTwipsInt(this Length length)
		{
			// Rounds up, e.g. 14.2 twips gives 15; values beyond int range are not guarded.
			return (int)System.Math.Ceiling(length.ToTwips());
		}

		/// <summary>
		/// Converts Twips value to an int (rounded up).
		/// </summary>
		/// <param name="length">Twips length.</param>
		/// <param name="defaultValue">Length to use if <paramref name="length"/> is undefined.</param>
		/// <returns>Int value of the Twips.</returns>
		public static int ToTwipsInt(this Length length, int defaultValue)
		{
			return !length.IsUndefined
				? ToTwipsInt(length)
				: defaultValue;
		}

		/// <summary>
		/// Converts Twips value to an int (rounded up).
		/// </summary>
		/// <param name="length">Twips length.</param>
		/// <param name="defaultValue">Length to use if <paramref name="length"/> is undefined.</param>
		/// <returns>Int value of the Twips.</returns>
		public static int ToTwipsInt(this Length length, Length defaultValue)
		{
			return !length.IsUndefined
				? ToTwipsInt(length)
				: ToTwipsInt(defaultValue);
		}

		/// <summary>
		/// Converts Twips value to an int (rounded up). Replaces zero Length with <paramref name="defaultValue"/>
		/// </summary>
		/// <param name="length">Twips length.</param>
		/// <param name="defaultValue">Length to use if <paramref name="length"/> is invalid or not positive.</param>
		/// <returns>Int value of the Twips.</returns>
		public static int ReplaceZeroWith(this Length length, Length defaultValue)
		{
			// Undefined, invalid, zero or negative lengths all fall back to defaultValue.
			return length.IsValid && length > Length.Zero
				? ToTwipsInt(length)
				: ToTwipsInt(defaultValue);
		}
#pragma warning restore MA0051
	}
}
