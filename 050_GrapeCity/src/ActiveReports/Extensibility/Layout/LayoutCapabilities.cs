/*
 * Combinable bits with None as 0, e.g. CanGrowVertically|CanSplitVertically equals 0x14, which is
 * twenty.
 */
using System;

namespace GrapeCity.ActiveReports.Extensibility.Layout
{
	[Flags]
	public enum LayoutCapabilities
	{
		None = 0,

		CanShrinkVertically = 1,

		CanShrinkHorizontally = 2,

		CanGrowVertically = 4,

		CanGrowHorizontally = 8,

		CanSplitVertically = 0x10,

		CanSplitHorizontally = 0x20
	}
}
