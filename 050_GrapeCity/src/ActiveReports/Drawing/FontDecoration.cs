/*
 * Byte flags that combine per bit, e.g. Underline|Overline gives 6.
 */
using System;

namespace GrapeCity.ActiveReports.Drawing
{
	[CLSCompliant(true)]
	[Flags]
	public enum FontDecoration : byte
	{
		None = 0,

		Linethrough = 1,

		Underline = 2,

		Overline = 4,

		DoubleUnderline = 8,
	}
}
