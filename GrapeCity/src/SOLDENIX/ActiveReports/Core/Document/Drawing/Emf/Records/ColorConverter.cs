using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Emf.Records
{
	/// <summary>
	/// Turns an EMF COLORREF (0x00BBGGRR) into an opaque colour (written from its callers, the pen, brush and text
	/// colour records).
	/// </summary>
	internal static class ColorConverter
	{
		public static Color FromWin32(int colorRef)
		{
			return Color.FromArgb(colorRef & 0xFF, (colorRef >> 8) & 0xFF, (colorRef >> 16) & 0xFF);
		}
	}
}
