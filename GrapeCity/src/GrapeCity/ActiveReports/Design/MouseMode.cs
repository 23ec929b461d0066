using System;

namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// This enumeration specifies the various behaviors the mouse can have in the designer.
	/// </summary>
	[
	Flags
	]
	public enum MouseMode
	{
		/// <summary>
		/// Mouse behavior is select
		/// </summary>
		Select = 0x0000, 
		/// <summary>
		/// Mouse behavior is panning
		/// </summary>
		Pan = 0x0001,
		/// <summary>
		/// Mouse behavior is zooming to a dragged rectangle
		/// </summary>
		MarqueeZoom = 0x0002
	}
}
