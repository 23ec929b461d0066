/*
 * Offers two public formatting entry points that pass every argument, including the ref and out
 * results, straight to VbFunctions and return its result unchanged.
 */
using System.Collections.Generic;
using System.Globalization;
using GrapeCity.ActiveReports.Internal;

namespace GrapeCity.ActiveReports.Controls
{
	/// <summary>
	/// Formats field values, or evaluated expressions, using standard .NET format strings.
	/// </summary>
	[
		System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)
	]
	public static class TextFormat
	{
		/// <summary>
		/// Returns VbFunctions' success flag; the text and the converted expression and style come
		/// back through the ref parameters.
		/// </summary>
		public static bool FormatNamed(object expression, string style, CultureInfo culture, ref string returnValue, ref object convertedExpression, ref string convertedStyle)
		{
			return VbFunctions.FormatNamed(expression, style, culture, ref returnValue, ref convertedExpression, ref convertedStyle);
		}

		/// <summary>
		/// The formatted string is returned, and spaceDic is whatever VbFunctions produces.
		/// </summary>
		public static string Format(object expression, string style, CultureInfo culture, out IDictionary<int, string> spaceDic)
		{
			return VbFunctions.Format(expression, style, culture, out spaceDic);
		}
	}
}
