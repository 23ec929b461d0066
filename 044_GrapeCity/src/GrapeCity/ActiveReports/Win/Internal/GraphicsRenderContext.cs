/*
 * Pairs a GDI+ Graphics surface with a fixed PointF offset and exposes both through
 * IRenderContext.
 */
using System.ComponentModel;
using System.Drawing;
using GrapeCity.ActiveReports.Core.Document.JaldaFen.Table;

namespace GrapeCity.ActiveReports.Win.Internal
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class GraphicsRenderContext : IRenderContext
    {
        private readonly Graphics _graphics;
        private readonly PointF _offset;

        /// <summary>
        /// Neither argument is checked; both are stored as given and cannot change afterward.
        /// </summary>
        public GraphicsRenderContext(Graphics graphics, PointF offset)
        {
            _graphics = graphics;
            _offset = offset;
        }

        public Graphics Graphics => _graphics;

        public PointF Offset => _offset;
    }
}
