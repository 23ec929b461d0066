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
		Resize = 0x0008,
		/// <summary>Resizing with Alt held: the rulers keep their offsets.</summary>
		DisableRulersOffset = 0x0010,
		/// <summary>A control dropped with Alt held keeps its own size.</summary>
		KeepSize = 0x0020,
		/// <summary>A control drag-created with Alt held is not held to the designer's constraints.</summary>
		IgnoreDesignerConstraints = 0x0040,
		/// <summary>A control drag-created with Alt held moves freely (no snapping to the grid).</summary>
		FreeMove = 0x0080,
		/// <summary>Controls dropped with Shift held are aligned to their neighbours.</summary>
		AlignToNeighbor = 0x0100
	}
}
