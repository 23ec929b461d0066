using System;

namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// Describes decorations whether it can be viewed or not.
	/// </summary>
	[Flags]
	internal enum DecorationViewOptions
	{
		/// <summary>
		/// All decorations are hidden
		/// </summary>
		None = 0x00000000,
		/// <summary>
		/// Dimension lines are shown
		/// </summary>
		DimensionLines = 0x00000001,
		/// <summary>
		/// Boundaries are shown
		/// </summary>
		Boundaries = 0x00000002,
		/// <summary>
		/// All decorations are shown
		/// </summary>
		All = DimensionLines | Boundaries
	}
}
