/*
 * Options read by the page generators for interactivity mode, text as paths, font embedding, page
 * metadata comments and line breaking.
 */
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Rendering.Export;

namespace GrapeCity.ActiveReports.Core.Export.Svg.Page.Generation
{
	internal class SvgGeneratorSettings
	{
		public InteractivityType InteractivityType;
		public bool DrawTextAsPath;
		public bool EmbedFonts;
		public bool WritePageInfo;
		public LineBreakingAlgorithm LineBreaking;
	}
}
