/*
 * Snap direction flags; Both is 3, combining Horizontal and Vertical.
 */
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.SnapLines
{
	[Flags]
	internal enum SnapDirection
	{
		Horizontal = 0x01,
		Vertical = 0x02,
		Both = Horizontal | Vertical
	}
}
