/*
 * Font slant stored as a byte: Normal is 0 and Italic is 2, the same bit as Italic in FontStyleEx.
 */
using System;

namespace GrapeCity.ActiveReports.Drawing;

[CLSCompliant(true)]
public enum FontStyle : byte
{
	Normal,
	Italic = 2
}
