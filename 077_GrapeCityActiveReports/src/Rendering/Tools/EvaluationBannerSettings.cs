using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Layout;
using System.Drawing;

namespace GrapeCity.ActiveReports.Rendering.Tools
{
	/// <summary>
	/// Represents the settings for the evaluation version banner.
	/// </summary>
	public struct EvaluationBannerSettings
	{
		/// <summary>
		/// The position for the evaluation version banner.
		/// </summary>
		public EvalPosition Position;

		/// <summary>
		/// The font of the evaluation version banner. 
		/// </summary>
		public FontInfo Font;

		/// <summary>
		/// The color of the evaluation version banner.
		/// </summary>
		public Color Color;

		/// <summary>
		/// The text of the evaluation version banner.
		/// </summary>
		public string Text;
	}
}
