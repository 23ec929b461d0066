using System;
using System.Linq;

namespace GrapeCity.ActiveReports.Internal
{
	/// <summary>
	/// Helper methods for padding values
	/// </summary>
	internal static class PaddingHelpers
	{
		/// <summary>
		/// Clamps negative padding values to zero.
		/// </summary>
		/// <param name="paddingEx">Padding value to check.</param>
		public static GrapeCity.ActiveReports.PaddingEx ClampNegativePaddingToZero(GrapeCity.ActiveReports.PaddingEx paddingEx)
		{
			// A non-negative All means the value is returned unchanged with no new instance.
			if (paddingEx.All >= 0)
				return paddingEx;

			// Each side is clamped on its own, so (-2, 3, 0, 5) becomes (0, 3, 0, 5) and positive
			// sides are kept.
			return new GrapeCity.ActiveReports.PaddingEx(
				Math.Max(0, paddingEx.Left),
				Math.Max(0, paddingEx.Top),
				Math.Max(0, paddingEx.Right),
				Math.Max(0, paddingEx.Bottom));
		}
	}
}
