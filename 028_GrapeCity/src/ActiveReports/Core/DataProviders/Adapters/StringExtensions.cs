/*
 * Formats strings with an explicit format provider. Each FormatWith overload packs one to four
 * arguments into an array for FormatWithCore, which rejects a null format and then calls
 * String.Format.
 */
using System;

namespace GrapeCity.ActiveReports.Core.DataProviders.Adapters
{
    internal static class StringExtensions
    {
		public static string FormatWith(this string format, IFormatProvider provider, object arg0)
		{
			return format.FormatWithCore(provider, new Object[] { arg0 });
		}

		public static string FormatWith(this string format, IFormatProvider provider, object arg0, object arg1)
		{
			return format.FormatWithCore(provider, new Object[] { arg0, arg1 });
		}

		public static string FormatWith(this string format, IFormatProvider provider, object arg0, object arg1, object arg2)
		{
			return format.FormatWithCore(provider,
				new Object[] { arg0, arg1, arg2 });
		}

		public static string FormatWith(this string format, IFormatProvider provider, object arg0, object arg1, object arg2, object arg3)
		{
			return format.FormatWithCore(provider,
				new Object[] { arg0, arg1, arg2, arg3 });
		}

		private static string FormatWithCore(this string format, IFormatProvider provider, params object[] args)
		{
			Guard.ArgumentNotNull(format, "format");
			// With InvariantCulture, '{0:N1}' and 1234.5 give '1,234.5'. A placeholder index
			// beyond the supplied arguments throws FormatException.
			return String.Format(provider, format, args);
		}
    }

	internal static class Guard
	{
		/// <summary>
		/// Throws ArgumentNullException carrying the given parameter name when the value is null.
		/// </summary>
		public static void ArgumentNotNull(object value, string parameterName)
		{
			if (value == null)
			{
				throw new ArgumentNullException(parameterName);
			}
		}
	}
}
