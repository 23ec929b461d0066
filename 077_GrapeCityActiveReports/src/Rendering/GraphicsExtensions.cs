using System.Drawing;
using GrapeCity.ActiveReports.Core.Drawing.Gdi.Internals;

namespace GrapeCity.ActiveReports.Rendering
{
	/// <summary>Provides methods to support Graphics object</summary>
	public static class GraphicsExtensions
	{
		/// <summary>Twips, which correspond to the length of one page unit</summary>
		/// <param name="g">Graphics object</param>
		/// <returns>Twips, which correspond to 1 page unit</returns>
		public static float GetTwipsInUnit(this Graphics g)
		{
			return g.GetTwipsInUnit(g.PageUnit);
		}

		private const int TwipsPerInch = 1440;
		private const int TwipsPerPoint = 20;
		/// <summary>
		/// 1440 ÷ 25.4 = 56.692913 twips per millimetre.
		/// </summary>
		private const float TwipsPerMillimetr = 56.692913f;

		/// <summary>
		/// Calculates resolution of graphics in Dots Per Inch.
		/// </summary>
		/// <param name="graphics">The Graphics object.</param>
		/// <returns></returns>
		public static float GetDpi(this Graphics graphics)
		{
			// Gives page units per inch at the current PageScale. Device DpiX and DpiY are not
			// used. For 20-twip units at scale 1, this returns 72.
			var dpr = TwipsPerInch / graphics.GetTwipsInUnit() / graphics.PageScale;
			return dpr;
		}
	}
}
