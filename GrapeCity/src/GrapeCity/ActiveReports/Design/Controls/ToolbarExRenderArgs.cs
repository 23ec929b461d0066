/*
 * Bundles the toolbar, the bounds to draw in and the Graphics surface handed to toolbar rendering
 * code, exposing them through read-only properties.
 */
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
namespace GrapeCity.ActiveReports.Design.Controls
{
    internal class ToolbarExRenderArgs
    {
        private readonly ToolbarEx _toolbar;
        private readonly Graphics _graphics;
        private readonly Rectangle _bounds;
        public ToolbarExRenderArgs(ToolbarEx toolbar, Rectangle bounds, Graphics graphics)
        {
            _bounds = bounds;
            _toolbar = toolbar;
            _graphics = graphics;
        }
        public Graphics Graphics
        {
            get
            {
                return _graphics;
            }
        }
        public Rectangle Bounds
        {
            get
            {
                return _bounds;
            }
        }
        public ToolbarEx Toolbar
        {
            get
            {
                return _toolbar;
            }
        }
        /// <summary>
        /// Not stored: it is read through Toolbar on every access, so it returns whatever rendering
        /// object the toolbar holds at that moment.
        /// </summary>
        public ControlRendering ControlRendering
        {
            get
            {
                return Toolbar.ControlRendering;
            }
        }
    }
}
