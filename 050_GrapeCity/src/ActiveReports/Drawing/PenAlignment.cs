using System;

namespace GrapeCity.ActiveReports.Drawing
{
	/// <summary>
	/// Pen alignments; only Center and Inset lack the Obsolete attribute.
	/// </summary>
	[CLSCompliant(true)]
	public enum PenAlignment
	{
		Center,

		Inset,

		[Obsolete("Not implemented")]
		Outset,

		[Obsolete("Not implemented")]
		Left,

		[Obsolete("Not implemented")]
		Right
	}
}
