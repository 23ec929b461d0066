/*
 * Font style flags that add DoubleUnderline at 0x10; for example Bold | Underline gives 5.
 */
using System;

namespace GrapeCity.ActiveReports.Drawing;

[CLSCompliant(true)]
[Flags]
public enum FontStyleEx
{
	Regular = 0x0,
	Bold = 0x1,
	Italic = 0x2,
	Underline = 0x4,
	Strikeout = 0x8,
	DoubleUnderline = 0x10
}
