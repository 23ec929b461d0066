/*
 * Combinable style bits, e.g. Bold|Italic|Underline equals 7.
 */
using System;

namespace GrapeCity.ActiveReports.Drawing
{
	[CLSCompliant(true)]
	[Flags]
	public enum FontStyleEx
	{
		Regular = 0,

		Bold = 1,

		Italic = 2,

		Underline = 4,

		Strikeout = 8,

		DoubleUnderline = 16
	}
}
