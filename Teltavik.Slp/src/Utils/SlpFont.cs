// Written for the build: the fonts that preset key texts are measured with (SlpAutomatedPreset).
namespace Teltavik.Slp.Utils
{
	public static class SlpFont
	{
		public const string FreeSansName = "FreeSans";

		public static System.Drawing.Font GetFreeSans(float fSize, System.Drawing.FontStyle style, System.Drawing.GraphicsUnit unit)
		{
			return new System.Drawing.Font(FreeSansName, fSize, style, unit);
		}
	}
}
