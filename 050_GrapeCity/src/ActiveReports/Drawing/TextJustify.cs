/*
 * Byte-backed justify modes, with Auto as 0 and the default.
 */
using System;

namespace GrapeCity.ActiveReports.Drawing
{
	[CLSCompliant(true)]
	public enum TextJustify : byte
	{
		Auto,

		Distribute,

		DistributeAllLines,
	}
}
