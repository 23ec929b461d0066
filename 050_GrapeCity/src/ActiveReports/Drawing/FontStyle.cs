/*
 * Byte style values; Italic is 2, the same as Italic in FontStyleEx.
 */
using System;

namespace GrapeCity.ActiveReports.Drawing
{
	[CLSCompliant(true)]
	public enum FontStyle : byte
	{
		Normal = 0,

		Italic = 2,
	}
}
