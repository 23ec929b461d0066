using System;

namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// Enumeration defines the ID of points that can be 
	/// moved or Resized.
	/// </summary>
	[Flags]
	internal enum HitTestPoints
	{
		HitNull     = 0x0000,     // do not allow any movement
		HitLeft     = 0x0001,     // adjust left edge of rectangle
		HitTop      = 0x0002,     // adjust top edge of rectangle
		HitRight    = 0x0004,     // adjust right edge of rectangle
		HitBottom   = 0x0008,     // adjust bottom edge of rectangle
		/// <summary>
		/// Corners combine two edge bits, e.g. HitUpperLeft = HitTop | HitLeft = 0x0003, so testing
		/// one edge bit also matches the corners containing it.
		/// </summary>
		HitUpperLeft= HitTop | HitLeft, //adjust the upper left corner
		HitUpperRight=HitTop | HitRight,
		HitLowerRight=HitBottom | HitRight,
		HitLowerLeft= HitBottom | HitLeft,
		HitMove     = 0x0010,     // do not allow rectangle size change
		HitPointStart = 0x0020,	  // for use with Image and shape controls
		HitPointEnd = 0x0040,	  // for use with Image and shape controls
		HitBorder   = 0x0080      // corresponds to styled borders on control (AdjustTextRectangle)
	}
}
