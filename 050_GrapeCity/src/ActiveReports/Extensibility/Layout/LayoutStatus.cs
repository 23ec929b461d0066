/*
 * Byte flags; the bit with value 8 is unused, so ContinueVertically|Complete equals 36.
 */
using System;

namespace GrapeCity.ActiveReports.Extensibility.Layout
{
	[Flags]
	public enum LayoutStatus : byte
	{
		None = 0,

		NoContent = 1,

		SomeContent = 2,

		Complete = 4,

		ContinueHorizontally = 16,

		ContinueVertically = 32,

		ForcedVerticalPageBreak = 64
	}
}
