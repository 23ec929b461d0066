/*
 * Wraps a Graphics in an IRenderContext value so SectionSurface can pass it to the Render and
 * RenderAdornments calls of control views.
 */
namespace GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems
{
using System.Drawing;

partial class SectionSurface
{
    // Embedded Types

    #region RenderContext helper struct

    internal struct RenderContext : IRenderContext
    {
        // Private Fields
        private readonly Graphics _graphics;

        // Constructor

        public RenderContext(Graphics graphics)
        {
            _graphics = graphics;
        }

        // Public Properties

        public Graphics Graphics
        {
            get { return _graphics; }
        }

    }

    #endregion RenderContext struct
}
}
