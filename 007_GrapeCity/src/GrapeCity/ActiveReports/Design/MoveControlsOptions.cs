using System;

namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// Flags for a move; combine with bitwise OR, for example Copy | NoSnap = 0x0003.
	/// </summary>
	[Flags]
	internal enum MoveControlsOptions
	{
		None = 0,
		Copy = 0x0001,
		NoSnap = 0x0002,
		VolatileContainer = 0x0004,
		Resize = 0x0008
	}
}
