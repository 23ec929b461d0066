/*
 * Chart palette kinds and evaluation banner settings.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Layout;

namespace GrapeCity.ActiveReports.Rendering.Tools
{
	public enum ChartPaletteType
	{
		Standard = 0,
		Custom = 1,
		Theme = 2
	}

	/// <summary>
	/// Because this is a struct with public fields, assigning it copies all four fields, and
	/// editing a copy leaves the source unchanged.
	/// </summary>
	public struct EvaluationBannerSettings
	{
		public EvalPosition Position;
		public FontInfo Font;
		public Color Color;
		public string Text;
	}
}
