/*
 * Pen dash styles from Solid (0) through Custom (5).
 */
using System;

namespace GrapeCity.ActiveReports.Drawing
{
	[CLSCompliant(true)]
	public enum PenStyleEx
	{
		Solid,

		Dash,

		Dot,

		DashDot,

		DashDotDot,

		Custom,
	}
}
