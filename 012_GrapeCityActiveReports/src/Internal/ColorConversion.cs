using System.Drawing;

namespace GrapeCity.ActiveReports.Internal
{
	/// <summary>
	/// Colour helpers of the CSS value parser (written from its caller: a system colour keyword
	/// gives the ARGB value of its KnownColor).
	/// </summary>
	internal static class ColorConversion
	{
		public static uint KnownColorToArgb(KnownColor color)
		{
			return (uint)Color.FromKnownColor(color).ToArgb();
		}
	}
}
