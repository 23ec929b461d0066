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
	}
}
