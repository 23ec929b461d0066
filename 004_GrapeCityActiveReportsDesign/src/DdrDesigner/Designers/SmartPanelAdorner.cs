/*
 * Holds the smart panel's behavior service and owns a glyph collection that is created empty at
 * construction and exposed through Glyphs.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal sealed class SmartPanelAdorner
	{
		private readonly SmartPanelBehaviorService _behaviorService;
		private readonly GlyphCollection _glyphs;

		public SmartPanelAdorner(SmartPanelBehaviorService behaviorService)
		{
			_behaviorService = behaviorService;
			_glyphs = new GlyphCollection();
		}

		public GlyphCollection Glyphs
		{
			get
			{
				return _glyphs;
			}
		}
	}
}
