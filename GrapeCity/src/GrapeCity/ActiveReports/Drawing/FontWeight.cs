namespace GrapeCity.ActiveReports.Drawing;

/// <summary>
/// Font weight as its CSS number (W0 and W1000 stand for Lighter and Bolder); callers compare (short)weight with 600
/// for bold.
/// </summary>
public enum FontWeight : short
{
	W0 = 0,
	W100 = 100,
	W200 = 200,
	W300 = 300,
	W400 = 400,
	W500 = 500,
	W600 = 600,
	W700 = 700,
	W800 = 800,
	W900 = 900,
	W1000 = 1000,
	Thin = W100,
	ExtraLight = W200,
	Light = W300,
	Normal = W400,
	Medium = W500,
	SemiBold = W600,
	Bold = W700,
	ExtraBold = W800,
	Heavy = W900,
	Lighter = W0,
	Bolder = W1000
}
