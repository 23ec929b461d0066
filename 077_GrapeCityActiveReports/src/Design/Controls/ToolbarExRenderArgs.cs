/*
 * Carries the toolbar, target bounds and Graphics needed for one toolbar render call, all fixed at
 * construction.
 */
using System.Drawing;

using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;

namespace GrapeCity.ActiveReports.Design.Controls
{
    internal class ToolbarExRenderArgs
    {
        #region Constructors and Destructors

        public ToolbarExRenderArgs(ToolbarEx toolbarEx, Rectangle bounds, Graphics graphics)
        {
            _bounds = bounds;
            _toolbar = toolbarEx;
            _graphics = graphics;
        }

        #endregion

        #region Public Properties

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
        /// Not cached: each read goes through the toolbar, so it reflects the toolbar's current
        /// rendering object.
        /// </summary>
        public ControlRendering ControlRendering
        {
            get
            {
                return Toolbar.ControlRendering;
            }
        }

        #endregion

        #region private fields

        private readonly ToolbarEx _toolbar;

        private readonly Graphics _graphics;

        private readonly Rectangle _bounds;

        #endregion
    }
}
