/*
 * Top, Middle and Bottom byte values; its attribute marks it obsolete.
 */
using System;

namespace GrapeCity.ActiveReports.Drawing
{
	[CLSCompliant(true)]
	[Obsolete("This is not used anywhere, and should be removed")]
	public enum VerticalTextAlignment : byte
	{
		Top,

		Middle,

		Bottom
	}
}
