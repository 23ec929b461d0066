/*
 * Parses strings such as "1, 2 in" or "5.08, 2.54 cm" into float arrays in inches, splitting on
 * the culture's list separator. The two- and four-value overloads wrap the array overload and
 * accept only that exact count; on failure their outputs stay at zero.
 */
using System;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors
{
	/// <summary>
	/// Defines helper functions for parsing strings with measurements.
	/// </summary>
	internal static class MeasurementUtils
	{
		/// <summary>
		/// Array.Find takes the first suffix the text ends with, so order matters: "cm" and "pt"
		/// are checked first, and the empty suffix matches any text and serves as the inch
		/// fallback. DivFactor converts to inches, for example 72 pt / 72 = 1.
		/// </summary>
		private static readonly UnitDescriptor[] KnownUnits =
			new UnitDescriptor[]
			{
				new UnitDescriptor("cm", 2.54f),
				new UnitDescriptor("pt", 72),
				new UnitDescriptor("in"),
				new UnitDescriptor("inches"),
				new UnitDescriptor("\""),
				new UnitDescriptor("")
			};

		private struct UnitDescriptor
		{
			public readonly string Suffix;
			private readonly float _divFactor;

			public float DivFactor
			{
				get { return _divFactor; }
			}

			public UnitDescriptor(string suffix)
				: this(suffix, 1f)
			{
			}

			public UnitDescriptor(string suffix, float divFactor)
			{
				Suffix = suffix;
				_divFactor = divFactor;
			}
		}

		/// <remarks>
		/// This reads two values from the given string.
		/// </remarks>
		internal static bool ParseMeasurement(string value, out float f1, out float f2, CultureInfo culture)
		{
			f1 = f2 = 0f;

			float[] floats;

			if (!ParseMeasurement(value, out floats, culture))
				return false;

			if (floats.Length != 2)
				return false;

			f1 = floats[0];
			f2 = floats[1];

			return true;
		}

		/// <remarks>
		/// This reads four values from the given string.
		/// </remarks>
		internal static bool ParseMeasurement(string value, out float f1, out float f2, out float f3, out float f4, CultureInfo culture)
		{
			f1 = f2 = f3 = f4 = 0f;

			float[] floats;

			if (!ParseMeasurement(value, out floats, culture))
				return false;

			if (floats.Length != 4)
				return false;

			f1 = floats[0];
			f2 = floats[1];
			f3 = floats[2];
			f4 = floats[3];

			return true;
		}

		internal static bool ParseMeasurement(string value, out float[] floats, CultureInfo culture)
		{
			string val = value;

			culture = culture ?? CultureInfo.CurrentCulture;

			floats = new float[0];

			if (string.IsNullOrEmpty(val))
				return false;

			UnitDescriptor unit = Array.Find(KnownUnits, (UnitDescriptor d) => val.EndsWith(d.Suffix));

			// Trim runs only when a suffix was removed. Spaces left around each piece are still
			// accepted, because float.Parse allows leading and trailing white space.
			if (unit.Suffix.Length > 0)
				val = val.Substring(0, val.Length - unit.Suffix.Length).Trim();

			// Example with a comma separator: "1, 2 in" becomes "1, 2", splits into "1" and " 2",
			// and yields {1, 2}, while "5.08, 2.54 cm" yields {2, 1}. An empty piece, as in
			// "1,,2", makes the parse fail.
			string[] values = val.Split(new string[] { culture.TextInfo.ListSeparator }, StringSplitOptions.None);

			floats = new float[values.Length];

			for (int i = 0; i < values.Length; i++)
			{
				try
				{
					floats[i] = unit.DivFactor == 1 ? float.Parse(values[i], culture) : float.Parse(values[i], culture) / unit.DivFactor;
				}
				catch (Exception)
				{
					return false;
				}
			}

			return true;
		}

		/// <remarks>
		/// This reads two values from the given string.
		/// </remarks>
		internal static bool ParseMeasurement(string value, out float f1, out float f2)
		{
			return ParseMeasurement(value, out f1, out f2, CultureInfo.CurrentCulture);
		}
	}
}
