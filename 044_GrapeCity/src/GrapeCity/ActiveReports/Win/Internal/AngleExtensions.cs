/*
 * Converts an angle in degrees to radians, as a float.
 */
using System;

namespace GrapeCity.ActiveReports.Win.Internal
{
	internal static class AngleExtensions
	{
		public static float ToRadians(this float angle)
		{
			return (float)(angle / 180f * Math.PI);
		}
	}
}
