/*
 * Pairs a SmartPanelBehaviorService with the glyph collection it draws and hit-tests.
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
            // The collection is created once and returned by Glyphs, so every caller adds to and
            // removes from the same instance.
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
