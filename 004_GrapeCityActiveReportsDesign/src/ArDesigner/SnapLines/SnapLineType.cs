/*
 * Declares snap line kinds and snap directions; Both is 3.
 */
using System;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SnapLines
{
	internal enum SnapLineType
	{
		BoundLeft,
		BoundRight,
		BoundTop,
		BoundBottom,
		Control,
		SizeBorder,
		Baseline,
		/// <summary>
		/// Section kinds start at 128, so SectionLeft through SectionBottom are 128 to 131, apart
		/// from the kinds 0 to 6.
		/// </summary>
		__Section = 128,
		SectionLeft = __Section,
		SectionRight,
		SectionTop,
		SectionBottom
	}

	[Flags]
	internal enum SnapDirection
	{
		Horizontal = 1,
		Vertical = 2,
		Both = Horizontal | Vertical
	}
}
