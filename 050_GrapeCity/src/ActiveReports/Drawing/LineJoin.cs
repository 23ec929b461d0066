/*
 * Line join styles, with Miter as 0 and the default.
 */
using System;

namespace GrapeCity.ActiveReports.Drawing
{
	[CLSCompliant(true)]
	public enum LineJoin
	{
		Miter,

		Bevel,

		Round,

		MiterClipped,
	}
}
