using GrapeCity.ActiveReports.Drawing;
using System;

namespace GrapeCity.ActiveReports.Rendering.Tools
{
	/// <summary>
	/// Provides static methods.
	/// </summary>
	public class Converters
	{
		/// <summary>
		/// Converts the string representation of a <see cref="GrapeCity.ActiveReports.Drawing.WrapMode"/> enumeration value into the enumeration value.
		/// </summary>
		/// <param name="wrapMode">The string representation of a wrap mode.</param>
		/// <returns>An enumeration value of the <see cref="GrapeCity.ActiveReports.Drawing.WrapMode"/> type.</returns>
		/// <remarks>
		/// If the <c>wrapMode</c> parameter does not represent a valid element of the enumeration
		/// the <see cref="GrapeCity.ActiveReports.Drawing.WrapMode.WordWrap"/> value is returned.
		/// </remarks>
		public static WrapMode WrapModeFromString(string wrapMode)
		{
			// Matching ignores case, so "NoWrap" and "NOWRAP" both work; null, empty or unknown
			// text falls through to WordWrap.
			if (string.Equals(wrapMode, "nowrap", StringComparison.InvariantCultureIgnoreCase))
				return WrapMode.NoWrap;
			if (string.Equals(wrapMode, "charwrap", StringComparison.InvariantCultureIgnoreCase))
				return WrapMode.CharWrap;
			return WrapMode.WordWrap;
		}

		/// <summary>
		/// Converts the string representation of a <see cref="GrapeCity.ActiveReports.Drawing.TextJustify"/> enumeration value into the enumeration value.
		/// </summary>
		/// <param name="textJustify">The string representation of a text justify value.</param>
		/// <returns>An enumeration value of the <see cref="GrapeCity.ActiveReports.Drawing.TextJustify"/> type.</returns>
		/// <remarks>
		/// If the <c>textJustify</c> parameter does not represent a valid element of the enumeration
		/// the <see cref="GrapeCity.ActiveReports.Drawing.TextJustify.Auto"/> value is returned.
		/// </remarks>
		public static TextJustify TextJustifyFromString(string textJustify)
		{
			// Only these two names are recognised, ignoring case; any other value, including null,
			// yields Auto.
			if (string.Equals(textJustify, "distribute", StringComparison.InvariantCultureIgnoreCase))
				return TextJustify.Distribute;
			if (string.Equals(textJustify, "distributealllines", StringComparison.InvariantCultureIgnoreCase))
				return TextJustify.DistributeAllLines;
			return TextJustify.Auto;
		}
	}
}
