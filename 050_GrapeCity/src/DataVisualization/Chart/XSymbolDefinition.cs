/*
 * Creates X markers that span a given rectangle. createSymbol combines a base style with the
 * caller's style. It then builds two corner-to-corner diagonals. If an angle is given, it adds a
 * rotation about the rectangle's center. All of this is packaged into an XSymbol.
 */
using System;
using System.Collections.Generic;
using System.Runtime;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    public class XSymbolDefinition : ISymbolDefinition
    {
        string _type;

        public string type
        {
            get
            {
                return _type;
            }

            private set
            {
                _type = value;
            }
        }

        public XSymbolDefinition()
        {
            type = "X";
        }

        public ISymbol createSymbol(IRectangle rectangle, IStyle style, double? angle = default(double?), SymbolLayout? symbolLayout = default(SymbolLayout?))
        {
            // The base style's only set argument is 2.0; the caller's style is then combined into
            // it, and its strokeWidth feeds both lines.
            var symbolStyle = _StyleUtility._buildStyle(default(double?), default(string), default(double?), default(string), 2.0, default(string), default(bool?));
            _StyleUtility._applyAllStyle(symbolStyle, style);

            List<IPoint> points1 = new List<IPoint>();
            // Example: center (10,10), width 8, height 4 gives this line from (6,8) to (14,12) and
            // the second from (14,8) to (6,12).
            points1.push(new Point(rectangle.center.x - rectangle.width * 0.5, rectangle.center.y - rectangle.height * 0.5));
            points1.push(new Point(rectangle.center.x + rectangle.width * 0.5, rectangle.center.y + rectangle.height * 0.5));
            _PolylineShape line1 = new _PolylineShape(points1, symbolStyle.strokeWidth);
            List<IPoint> points2 = new List<IPoint>();
            points2.push(new Point(rectangle.center.x + rectangle.width * 0.5, rectangle.center.y - rectangle.height * 0.5));
            points2.push(new Point(rectangle.center.x - rectangle.width * 0.5, rectangle.center.y + rectangle.height * 0.5));
            _PolylineShape line2 = new _PolylineShape(points2, symbolStyle.strokeWidth);
            IMatrix matrix = default(IMatrix);
            // The angle is in degrees and is converted to radians, so 90 becomes PI/2. Without an
            // angle the matrix stays unset.
            if (angle.HasValue)
            {
                matrix = new Matrix(default(IMatrix));
                matrix.rotate((angle.Value * TypeScript.Math.PI / 180), rectangle.center);
            }

            return new XSymbol(line1, line2, symbolStyle, matrix, rectangle);
        }
    }
}
