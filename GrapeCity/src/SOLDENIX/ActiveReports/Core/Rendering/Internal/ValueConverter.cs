/*
 * Converts a value to T. Null or DBNull gives defaultValue. Otherwise it tries, in order: a direct
 * cast, enum conversion, string parsing for Length and non-IConvertible types, invariant-culture
 * text for string targets, and finally Convert.ChangeType.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Globalization;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal static class ValueConverter
	{
		public static T ChangeType<T>(object value, T defaultValue)
		{
			if ((value == null) || (value == DBNull.Value))
			{
				return defaultValue;
			}

			var vt = typeof(T);

			if (vt == typeof(object))
				return (T)value;

			// Only an exact runtime type match is cast directly; a subclass of T falls through to
			// the later steps.
			if (value.GetType() == vt)
				return (T)value;

			var sValue = value as string;
			if (vt.IsEnum)
			{
				// A non-string value goes through Enum.ToObject, so 2 becomes the member whose
				// value is 2. A string is parsed by member name, case-sensitively.
				if (sValue == null)
				{
					return (T)Enum.ToObject(vt, value);
				}
				return (T)Enum.Parse(vt, sValue);
			}

			if (sValue != null)
			{
				if (vt == typeof(GrapeCity.ActiveReports.PageReportModel.Length))
				{
					return (T)(object)(GrapeCity.ActiveReports.PageReportModel.Length)sValue;
				}
				// Types without IConvertible are parsed with their TypeDescriptor converter.
				if (!typeof(IConvertible).IsAssignableFrom(vt))
				{
					var converter = TypeDescriptor.GetConverter(vt);
					return (T)converter.ConvertFromString(sValue);
				}
			}
			
			if (vt == typeof(string))
			{
				// Invariant culture keeps the format stable, so 1.5 becomes "1.5" whatever the
				// current culture.
				return (T)(object)Convert.ToString(value, CultureInfo.InvariantCulture);
			}

			// Every remaining case uses invariant culture; a failed conversion throws rather than
			// returning defaultValue.
			return (T)Convert.ChangeType(value, vt, CultureInfo.InvariantCulture);
		}

	}
}
