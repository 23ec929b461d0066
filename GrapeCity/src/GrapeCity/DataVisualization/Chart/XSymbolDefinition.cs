/*
 * Builds X symbols that fit a given rectangle. One diagonal runs from corner to opposite corner
 * and a second crosses it. The caller's style is layered over a base style, and an optional
 * rotation turns the whole X about the rectangle's center.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System.Collections.Generic;
    using GrapeCity.DataVisualization.TypeScript;

    using module_Drawing = GrapeCity.DataVisualization.Chart;

    public class XSymbolDefinition : ISymbolDefinition
    {
        public string type { get; private set; }

        public XSymbolDefinition()
        {
            this.type = "X";
        }

        public ISymbol createSymbol(module_Drawing.IRectangle rectangle, module_Drawing.IStyle style, double? angle = null, SymbolLayout? symbolLayout = null)
        {
            // Base style is built first, then the caller's style is applied over it. The resulting
            // strokeWidth sets the thickness of both lines.
            var style2 = _StyleUtility._buildStyle(null, null, null, null, 2);
            _StyleUtility._applyAllStyle(style2, style);

            var points1 = new List<module_Drawing.IPoint>();
            // First diagonal: from (center - half size) to (center + half size). With center
            // (10,10), width 4 and height 6, it runs from (8,7) to (12,13).
            points1.push(new module_Drawing.Point(rectangle.center.x - rectangle.width * 0.5, rectangle.center.y - rectangle.height * 0.5));
            points1.push(new module_Drawing.Point(rectangle.center.x + rectangle.width * 0.5, rectangle.center.y + rectangle.height * 0.5));
            var line1 = new module_Drawing._PolylineShape(points1, style2.strokeWidth);

            var points2 = new List<module_Drawing.IPoint>();
            // Second diagonal mirrors the first horizontally. With the same numbers it runs from
            // (12,7) to (8,13).
            points2.push(new module_Drawing.Point(rectangle.center.x + rectangle.width * 0.5, rectangle.center.y - rectangle.height * 0.5));
            points2.push(new module_Drawing.Point(rectangle.center.x - rectangle.width * 0.5, rectangle.center.y + rectangle.height * 0.5));
            var line2 = new module_Drawing._PolylineShape(points2, style2.strokeWidth);

            module_Drawing.IMatrix matrix = null;
            // With no angle the matrix stays null and the X is drawn unrotated.
            if (angle != null)
            {
                matrix = new module_Drawing.Matrix();
                // The angle is given in degrees and turned into radians: 90 becomes π/2. The
                // rotation pivots on the rectangle's center.
                matrix.rotate((double)(angle) * Math.PI / 180, rectangle.center);
            }

            return new GrapeCity.DataVisualization.Chart.XSymbol(line1, line2, style2, matrix, rectangle);
        }
    }
}
