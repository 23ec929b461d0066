/*
 * Byte-backed horizontal alignments, from Left as 0 to Justify as 3.
 */
using System;

namespace GrapeCity.ActiveReports.Drawing
{
	[CLSCompliant(true)]
	public enum TextAlignment : byte
	{
		Left,

		Center,

		Right,

		Justify
	}
}
