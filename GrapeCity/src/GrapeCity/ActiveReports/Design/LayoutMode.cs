using System;

namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// Describes layout modes used in the designer. 
	/// </summary>
	[Flags]
	public enum LayoutMode
	{
		/// <summary>
		/// no layout mode defined
		/// </summary>
		None = 0,
		/// <summary>
		/// Snapping the components to grid.
		/// </summary>
		SnapGrid = 0x0001,
		/// <summary>
		/// Alignment lines appears while component being moved on design surface.
		/// </summary>
		SnapLines = 0x0002,
		/// <summary>
		/// On duplicate creation a dimension line appears between the original and duplicate. 
		/// </summary>
		DimHelperLines = 0x0004
	}
}
