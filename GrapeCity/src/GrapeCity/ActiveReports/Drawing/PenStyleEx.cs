/*
 * Pen dash style, from Solid at 0 to Custom.
 */
using System;

namespace GrapeCity.ActiveReports.Drawing;

[CLSCompliant(true)]
public enum PenStyleEx
{
	Solid,
	Dash,
	Dot,
	DashDot,
	DashDotDot,
	Custom
}
