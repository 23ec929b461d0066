/*
 * Smoothing modes with explicit values; Invalid is -1 and Default is 0.
 */
using System;

namespace GrapeCity.ActiveReports.Drawing
{
	[CLSCompliant(true)]
	public enum SmoothingModeEx
	{
		AntiAlias = 4,

		Default = 0,

		HighQuality = 2,

		HighSpeed = 1,

		Invalid = -1,

		None = 3
	}
}
