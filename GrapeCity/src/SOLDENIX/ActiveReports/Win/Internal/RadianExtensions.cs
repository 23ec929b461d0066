using System;

namespace GrapeCity.ActiveReports.Win.Internal
{
	/// <summary>
	/// Class contains utility methods for the <see cref="RegionTrackingCanvas"/>.
	/// </summary>
	internal static class RadianExtensions
	{
		/// <summary>
		/// Converts degrees to radians: 90 becomes about 1.5708.
		/// </summary>
		public static float ToRadians(this float angle) => (float)((angle / 180f) * Math.PI);
	}
}
