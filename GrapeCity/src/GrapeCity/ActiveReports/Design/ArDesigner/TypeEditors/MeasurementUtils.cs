using System;
using System.Globalization;

namespace GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors
{
	/// <summary>
	/// Shared parsing for measurement strings. Every result is in inches.
	/// </summary>
	internal static class MeasurementUtils
	{
		// Parses a pair of measurement numbers from a string using the culture's list separator.
		internal static bool ParseMeasurement(string text, out float first, out float second, CultureInfo culture)
		{
			first = second = 0f;
			float[] values;
			if (ParseMeasurement(text, out values, culture))
			{
				// Any count other than two, including a single number, is rejected.
				if (values.Length != 2)
				{
					return false;
				}
				first = values[0];
				second = values[1];
				return true;
			}
			return false;
		}

		// Parses a set of 4 measurement numbers from a string using the culture's list separator.
		internal static bool ParseMeasurement(string text, out float first, out float second, out float third, out float fourth, CultureInfo culture)
		{
			first = second = third = fourth = 0f;
			float[] values;
			if (ParseMeasurement(text, out values, culture))
			{
				// Exactly four numbers are required, for example for a rectangle or padding.
				if (values.Length != 4)
				{
					return false;
				}
				first = values[0];
				second = values[1];
				third = values[2];
				fourth = values[3];
				return true;
			}
			return false;
		}

		// Strips a trailing "cm", "pt", "in", "inches" or "\"" suffix and returns the measurement numbers converted to inches, split by the culture's list separator
		internal static bool ParseMeasurement(string text, out float[] values, CultureInfo culture)
		{
			string s = text;
			culture = (culture ?? CultureInfo.CurrentCulture);
			values = new float[0];
			if (string.IsNullOrEmpty(s))
			{
				return false;
			}
			// The table order matters. "cm" and "pt" are checked first, and the final empty suffix
			// matches any string, so unitDescriptor is never the default struct and Suffix is
			// never null. A string ending in "inches" matches no earlier entry, because "in" is
			// not its ending.
			MeasurementUtils.UnitDescriptor unitDescriptor = Array.Find<MeasurementUtils.UnitDescriptor>(KnownUnits, (MeasurementUtils.UnitDescriptor u) => s.EndsWith(u.Suffix));
			if (unitDescriptor.Suffix.Length > 0)
			{
				s = s.Substring(0, s.Length - unitDescriptor.Suffix.Length).Trim();
			}
			string[] parts = s.Split(new string[]
			{
				culture.TextInfo.ListSeparator
			}, StringSplitOptions.None);
			values = new float[parts.Length];
			for (int i = 0; i < parts.Length; i++)
			{
				try
				{
					// Values without a unit, or in inches, are taken as inches. "72pt" gives 1 and
					// "2.54cm" gives 1.
					values[i] = ((unitDescriptor.DivFactor == 1f) ? float.Parse(parts[i], culture) : (float.Parse(parts[i], culture) / unitDescriptor.DivFactor));
				}
				catch (Exception)
				{
					return false;
				}
			}
			return true;
		}

		//Parses a pair of measurements from a string using CurrentCulture's list separator.
		internal static bool ParseMeasurement(string text, out float first, out float second)
		{
			return MeasurementUtils.ParseMeasurement(text, out first, out second, CultureInfo.CurrentCulture);
		}

		// Descriptor struct for known units with suffices we could expect in strings like "3.14cm;0.25in" etc
		private struct UnitDescriptor
		{
			/// <summary>
			/// A factor of 1 means the unit is inches.
			/// </summary>
			public UnitDescriptor(string suffix)
				: this(suffix, 1f)
			{
			}

			// Divisor factor converts values in this unit to inches
			public UnitDescriptor(string suffix, float divFactor)
			{
				Suffix = suffix;
				this._divFactor = divFactor;
			}

			public float DivFactor
			{
				get
				{
					return this._divFactor;
				}
			}

			public readonly string Suffix;

			private readonly float _divFactor;
		}

		// Units supported in measurement strings parsed above
		private static readonly MeasurementUtils.UnitDescriptor[] KnownUnits = new MeasurementUtils.UnitDescriptor[]
		{
		new MeasurementUtils.UnitDescriptor("cm", 2.54f),
		new MeasurementUtils.UnitDescriptor("pt", 72f),
		new MeasurementUtils.UnitDescriptor("in"),
		new MeasurementUtils.UnitDescriptor("inches"),
		new MeasurementUtils.UnitDescriptor("\""),
		new MeasurementUtils.UnitDescriptor("")
		};
	}
}
