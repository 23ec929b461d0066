using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Layout;
using System.Drawing;

namespace GrapeCity.ActiveReports.Rendering.Tools
{
	/// <summary>
	/// Represents evaluation banner settings
	/// </summary>
	public struct EvaluationBannerSettings
	{
		/// <summary>
		/// The position of the evaluation banner on the pages
		/// </summary>
		public EvalPosition Position;

		/// <summary>
		/// The font of the text within the evaluation banner
		/// </summary>
		public FontInfo Font;

		/// <summary>
		/// The text color of the evaluation banner
		/// </summary>
		public Color Color;

		/// <summary>
		/// The text banner
		/// </summary>
		public string Text;
	}
}
