using System.Collections.Generic;
using System.Globalization;
using System.Threading;

namespace GrapeCity.ActiveReports.Internal
{
	/// <summary>
	/// The output format of the section report's text controls (declared nowhere; written from its callers,
	/// TextBox, InputFieldText, ReportInfo and TextFormat): a value formatted as Visual Basic's Format function
	/// does (named formats such as "Currency" or "Short Date", or a format string such as "#,##0.00"), in the
	/// given culture.
	/// </summary>
	internal static class VbFunctions
	{
		public static string Format(object expression, string style, CultureInfo culture)
		{
			var thread = Thread.CurrentThread;
			var saved = thread.CurrentCulture;
			try
			{
				if (culture != null)
					thread.CurrentCulture = culture;
				return Microsoft.VisualBasic.Strings.Format(expression, style ?? string.Empty);
			}
			finally
			{
				thread.CurrentCulture = saved;
			}
		}

		/// <summary>
		/// Formats as above; spaceDic receives the texts that take width but are not printed, by character
		/// position. Visual Basic's format strings have none, so it is empty.
		/// </summary>
		public static string Format(object expression, string style, CultureInfo culture, out IDictionary<int, string> spaceDic)
		{
			spaceDic = new Dictionary<int, string>();
			return Format(expression, style, culture);
		}

		private static readonly HashSet<string> DateFormatNames = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase)
			{ "General Date", "Long Date", "Medium Date", "Short Date", "Long Time", "Medium Time", "Short Time" };

		private static readonly HashSet<string> NumberFormatNames = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase)
			{ "General Number", "Currency", "Fixed", "Standard", "Percent", "Scientific", "Yes/No", "True/False", "On/Off" };

		/// <summary>
		/// Formats with one of Visual Basic's named formats ("Currency", "Short Date", "Yes/No" ...): true, with the
		/// text in returnValue, the value the format read (a date or a number) in convertedExpression and the format
		/// name in convertedStyle. Any other style, or a value the named format cannot read, gives false and sets nothing.
		/// </summary>
		public static bool FormatNamed(object expression, string style, CultureInfo culture, ref string returnValue, ref object convertedExpression, ref string convertedStyle)
		{
			if (style == null || expression == null)
				return false;
			var name = style.Trim();
			object value;
			try
			{
				if (DateFormatNames.Contains(name))
					value = System.Convert.ToDateTime(expression, culture ?? CultureInfo.CurrentCulture);
				else if (NumberFormatNames.Contains(name))
					value = System.Convert.ToDouble(expression, culture ?? CultureInfo.CurrentCulture);
				else
					return false;
			}
			catch (System.FormatException) { return false; }
			catch (System.InvalidCastException) { return false; }
			returnValue = Format(value, name, culture);
			convertedExpression = value;
			convertedStyle = name;
			return true;
		}
	}
}
