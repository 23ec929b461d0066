/*
 * Two polygon fill rules, Alternate as 0 and Winding as 1.
 */
using System;

namespace GrapeCity.ActiveReports.Drawing
{
	[CLSCompliant(true)]
	public enum FillModeEx
	{
		Alternate,

		Winding
	}
}
