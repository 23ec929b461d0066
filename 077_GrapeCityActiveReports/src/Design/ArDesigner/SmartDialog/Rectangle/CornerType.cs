/*
 * Bit flags for the corners of a rectangle. Corners combine, and All sets all four bits, which is
 * 15.
 */
using System;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Rectangle
{
	[Flags]
	internal enum CornerType
	{
		None = 0x0,
		TopLeft = 0x1,
		TopRight = 0x2,
		BottomLeft = 0x4,
		BottomRight = 0x8,
		All = TopLeft | TopRight | BottomLeft | BottomRight,
	}
}
