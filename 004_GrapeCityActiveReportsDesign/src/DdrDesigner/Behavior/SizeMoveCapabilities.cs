/*
 * Flags for how an item may be sized or moved; CanSize is 3 and CanMove is 12, so all four bits
 * together give 15.
 */
using System;
using Microsoft.Win32;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Behavior
{
	[Flags]
	internal enum SizeMoveCapabilities
	{
		None = 0,
		CanSizeVertically = 1,
		CanSizeHorizontally = 2,
		CanMoveHorizontally = 4,
		CanMoveVertically = 8,
		CanMove = CanMoveHorizontally | CanMoveVertically,
		CanSize = CanSizeVertically | CanSizeHorizontally,
	}
}
