/*
 * Text rendering hints numbered 0 to 5, with SystemDefault as the default.
 */
using System;

namespace GrapeCity.ActiveReports.Drawing
{
	[CLSCompliant(true)]
	public enum TextRenderingHintEx
	{
		SystemDefault,

		SingleBitPerPixelGridFit,

		SingleBitPerPixel,

		AntiAliasGridFit,

		AntiAlias,

		ClearTypeGridFit,
	}
}
