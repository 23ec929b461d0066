/*
 * Dash cap styles; Flat is 0, and the value 1 is skipped.
 */
using System;

namespace GrapeCity.ActiveReports.Drawing
{
	[CLSCompliant(true)]
	public enum DashCap
	{
		Flat,

		Round = 2,

		Triangle = 3
	}
}
