/*
 * Keeps one glyph collection for the behavior service that created it. The service's adorner
 * window paints these glyphs and hit-tests them for mouse input.
 */
using System.Windows.Forms;
using System.ComponentModel.Design;
using Microsoft.Win32;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    sealed class SmartPanelAdorner
    {
        private readonly SmartPanelBehaviorService _behaviorService;
        private readonly GlyphCollection _glyphs;

        public SmartPanelAdorner(SmartPanelBehaviorService a)
        {
            _behaviorService = a;
            _glyphs = new GlyphCollection();
        }

        public GlyphCollection Glyphs { get { return _glyphs; } }
    }
}
