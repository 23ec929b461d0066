/*
 * Fixed inch values for pixel counts at 96 DPI, so a length of n pixels is n/96 inches. The values
 * are rounded to about five or six decimals. For example, 12/96 gives exactly 0.125, and 1/96 =
 * 0.0104166… is stored as 0.010417. The rounding error grows when a rounded value is multiplied,
 * so it is better to use the constant for the wanted count than to scale OnePixel.
 */
#nullable disable
namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;

internal static class InchesForPixelsAt96Dpi
{
	public const float ZeroPixels = 0f;

	/// <summary>
	/// 1/96 rounded; 96 of these add up to slightly more than one inch (about 1.000032).
	/// </summary>
	public const float OnePixel = 0.010417f;

	public const float TwoPixels = 0.020833f;

	public const float ThreePixels = 0.03125f;

	public const float FourPixels = 0.04167f;

	public const float FivePixels = 0.052083f;

	public const float SixPixels = 0.0625f;

	public const float SevenPixels = 0.072917f;

	public const float EightPixels = 0.083333f;

	public const float NinePixels = 0.09375f;

	public const float TenPixels = 0.10417f;

	public const float ElevenPixels = 0.114583f;

	/// <summary>
	/// 12/96 is exactly 0.125, and 3/96 = 0.03125 and 24/96 = 0.25 are exact too, because 96 = 3 ×
	/// 32.
	/// </summary>
	public const float TwelvePixels = 0.125f;

	public const float ThirteenPixels = 0.135417f;

	public const float FourteenPixels = 0.145833f;

	public const float FifteenPixels = 0.15625f;

	public const float SixteenPixels = 0.16667f;

	public const float NinteenPixels = 0.197917f;

	public const float TwentyPixels = 0.20833f;

	public const float TwentyOnePixels = 0.21875f;

	public const float TwentyTwoPixels = 0.229167f;

	public const float TwnetyThreePixels = 0.239583f;

	public const float TwentyFourPixels = 0.25f;

	public const float TwentyFivePixels = 0.260417f;

	public const float TwentySixPixels = 0.270833f;

	public const float ThirtyThreePixels = 0.34375f;

	public const float FortyFivePixels = 0.46875f;

	public const float FiftyPixels = 0.52083f;

	public const float SixtyPixels = 0.625f;

	public const float SeventyPixels = 0.72919f;

	public const float SixtyFourPixels = 0.666667f;

	public const float OneHundredTenPixels = 1.14583f;
}
