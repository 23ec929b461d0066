/*
 * Draws one straight gridline between two fixed points at a tick of a radial axis. The stored
 * angle is used only to orient the rectangular hit area. `_drawView` draws the segment inside a
 * group whose style and class name depend on `isMajor`.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _RadialGridLineView : _BaseGridLineView
    {
        private readonly IPoint start;
        private readonly IPoint end;
        private readonly double angle;

        public _RadialGridLineView(IAxisView axisView, double tick, bool isMajor, IPoint startPoint, IPoint endPoint, double angle)
            : base(axisView, tick, isMajor)
        {
            this.start = startPoint;
            this.end = endPoint;
            this.angle = angle;
        }

        public override void _unvisualizeGridline(List<double> otherAxisLinePositions)
        {
        }

        protected override IShape _shape()
        {
            return new _PolylineShape(new List<IPoint>() { this.start, this.end }, this._width);
        }

        protected override _BaseShape _hitTestShape()
        {
            // The hit rectangle is centered on the segment's midpoint.
            var midX = (this.start.x + this.end.x) / 2;
            var midY = (this.start.y + this.end.y) / 2;
            // Rotates the rectangle by the line angle minus 3π/2, a three-quarter turn, as
            // `_RectangleShape` expects.
            var angle = this.angle - Math.PI * 3 / 2;
            // The rectangle's length is the Euclidean distance between the ends. For example,
            // (0,0) to (3,4) gives 5, with the center at (1.5,2).
            var distance = Math.sqrt(Math.pow(Math.abs(this.start.x - this.end.x), 2) + Math.pow(Math.abs(this.start.y - this.end.y), 2));
            // The rectangle is at least 5 thick, so thin lines stay easy to hit.
            var width = this._width < 5 ? 5 : this._width;
            return new _RectangleShape(midX, midY, distance, width, angle);
        }

        protected override void _drawView(IRender render, IRenderContext context)
        {
            render.beginTransform();
            string className;
            if (!this.isMajor)
            {
                _StyleUtility._applyStyle(render, this._defaultMinorGridStyle());
                _OptionUtility._applyLineStyleOption(render, this._minorGridStyle());
                className = "gcdv-gridline-minor";
            }
            else
            {
                _StyleUtility._applyStyle(render, this._defaultMajorGridStyle());
                _OptionUtility._applyLineStyleOption(render, this._majorGridStyle());
                className = "gcdv-gridline-major";
            }
            render.drawGroup(className, null, null, (render) =>
            {
                // A single open segment is drawn, so no fill is saved or cleared here.
                render.drawLine(this.start.x, this.start.y, this.end.x, this.end.y);
            });
            render.restoreTransform();
        }
    }
}
