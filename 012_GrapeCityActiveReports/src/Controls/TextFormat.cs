using System;
using System.ComponentModel;
using System.Globalization;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.Rendering.Text;

namespace GrapeCity.ActiveReports.Controls
{
	/// <summary>
	/// Provides core formatting capabilities.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public static class TextFormat
	{
		/// <summary>
		/// Checks if the format argument is named format.
		/// </summary>
		public static bool FormatNamed(Object expression, string style, CultureInfo culture, ref string returnValue, ref Object convertedExpression, ref string convertedStyle)
		{
			// Passes straight through to ValueFormatter; returnValue, convertedExpression and
			// convertedStyle are filled by that call.
			return ValueFormatter.FormatNamed(expression, style, culture, ref returnValue, ref convertedExpression, ref convertedStyle);
		}

		/// <summary>
		/// Core value formatting function.
		/// </summary>
		/// <param name="expression">The expression to format</param>
		/// <param name="style">The format string.</param>
		/// <param name="culture">A CultureInfo to be used for some format string. If null, invariant culture will be used.</param>
		/// <param name="spaceDic">A list of spaces in the returned value that need to be printed with the specific font.</param>
		/// <returns>The formatted value.</returns>
		public static string Format(Object expression, string style, CultureInfo culture, out IDictionary<int, string> spaceDic)
		{
			// Passes straight through to ValueFormatter; spaceDic is always set by that call.
			return ValueFormatter.Format(expression, style, culture, out spaceDic);
		}
	}
}
