/*
 * Byte-backed wrap modes; NoWrap is 0 and the default.
 */
using System;

namespace GrapeCity.ActiveReports.Drawing
{
	[CLSCompliant(true)]
	public enum WrapMode : byte
	{
		NoWrap,

		WordWrap,

		CharWrap
	}
}
