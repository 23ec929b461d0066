/*
 * Decoration flags stored as a byte that can be combined; for example Underline | Overline is 6.
 */
using System;

namespace GrapeCity.ActiveReports.Drawing;

[CLSCompliant(true)]
[Flags]
public enum FontDecoration : byte
{
	None = 0x0,
	Linethrough = 0x1,
	Underline = 0x2,
	Overline = 0x4,
	DoubleUnderline = 0x8
}
