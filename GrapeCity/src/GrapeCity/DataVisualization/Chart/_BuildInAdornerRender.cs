/*
 * Default adorner renderer that draws a small filled, outlined dot at each given point, using one
 * style shared by all calls.
 */
#pragma warning disable 1591
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BuildInAdornerRender : IAdornerRender
    {
        public static readonly _BuildInAdornerRender _buildInAdornerRender = new _BuildInAdornerRender();

        private static IStyle fill;

        /// <summary>
        /// Synchronized so that concurrent first calls build the shared style only once; later
        /// calls return the cached instance.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private static IStyle getFill()
        {
            if (_BuildInAdornerRender.fill == null)
            {
                _BuildInAdornerRender.fill = _StyleUtility._buildStyle(null, "#B3D6F2", null, "#047AD8", 1, null, null);
            }
            return _BuildInAdornerRender.fill;
        }

        public void render(IRender render, List<IPoint> points)
        {
            // The transform is saved before the style is applied and restored after drawing, so
            // the adorner style does not affect later drawing.
            render.beginTransform();
            // The same value is passed for both dimensions, so each dot is round.
            const double radius = 3;
            _StyleUtility._applyStyle(render, _BuildInAdornerRender.getFill());
            foreach (var point in points)
            {
                render.drawEllipse(point.x, point.y, radius, radius, null, null);
            }
            render.restoreTransform();
        }
    }
}
#pragma warning restore 1591
