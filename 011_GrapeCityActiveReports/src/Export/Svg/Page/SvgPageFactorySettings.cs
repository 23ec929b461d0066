using System;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Export.Svg.Page;
using GrapeCity.ActiveReports.Rendering.Export;

namespace GrapeCity.ActiveReports.Export.Svg.Page
{
	/// <summary>
	/// Contains generation settings.
	/// </summary>
	public class SvgPageFactorySettings
	{
		/// <summary>
		/// Embed fonts instead of using system fonts. Document may not be valid without embedded fonts.
		/// </summary>
		public bool EmbedFonts { get; set; }

		/// <summary>
		/// Convert text to shapes for preserving formatting. In that case you don't need to embed fonts.
		/// </summary>
		public bool DrawTextAsPath { get; set; }

		/// <summary>
		/// Line breaking algorithm.
		/// </summary>
		public LineBreakingAlgorithm LineBreakingAlgorithm { get; set; }
	}
}
