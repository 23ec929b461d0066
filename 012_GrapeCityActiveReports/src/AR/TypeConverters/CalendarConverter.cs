/*
 * Supplies the property grid with a fixed drop-down list of calendar names and shows a null
 * calendar value as the Gregorian default.
 */
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;

namespace GrapeCity.ActiveReports.AR.TypeConverters
{
	/// <summary>
	/// Converter for Calendar property
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class CalendarConverter : TypeConverter
	{
		private const string Default = "Gregorian";

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, System.Type destinationType)
		{
			if (value == null)
			{
				// Only a null converted to string gets the default name; non-null values and other
				// target types go to the base conversion.
				if (destinationType == typeof(string))
				{
					return Default;
				}
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			return new StandardValuesCollection(_calendarValues);
		}

		/// <summary>
		/// GetStandardValuesExclusive is not overridden, so the list is not exclusive and the grid
		/// also accepts text outside it.
		/// </summary>
		private static string[] _calendarValues =
		{
		"Gregorian", "Gregorian Arabic", "Gregorian Middle East French", "Gregorian Transliterated English",
		"Gregorian Transliterated French", "Gregorian US English", "Hebrew", "Hijri", "Japanese", "Korea", "Taiwan",
		"Thai Buddhist",
	};
	}
}
