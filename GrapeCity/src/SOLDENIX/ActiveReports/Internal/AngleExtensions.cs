/*
 * Converts an angle in degrees to radians, so 180 gives π.
 */
using System;

namespace GrapeCity.ActiveReports.Internal
{
	internal static class AngleExtensions
	{
		public static float ToRadians(this float a) => (float)(a / 180f * Math.PI);
	}
}
