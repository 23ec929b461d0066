/*
 * Byte flags; Both is 3, the union of Horizontal and Vertical.
 */
using System;

namespace GrapeCity.ActiveReports.Extensibility.Layout
{
	[Flags]
	public enum LayoutDirection : byte
	{
		None = 0,

		Horizontal = 1,

		Vertical = 2,

		Both = 3,
	}
}
