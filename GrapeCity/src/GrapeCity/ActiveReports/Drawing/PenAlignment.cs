/*
 * Pen stroke alignment; Outset, Left and Right are marked obsolete, which leaves Center (0) and
 * Inset (1).
 */
using System;

namespace GrapeCity.ActiveReports.Drawing;

[CLSCompliant(true)]
public enum PenAlignment
{
	Center = 0,
	Inset = 1,
	[Obsolete("Not implemented")]
	Outset = 2,
	[Obsolete("Not implemented")]
	Left = 3,
	[Obsolete("Not implemented")]
	Right = 4
}
