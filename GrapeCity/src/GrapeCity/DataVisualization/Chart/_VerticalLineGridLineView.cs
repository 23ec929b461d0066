/*
 * Draws one major or minor grid line between two fixed points for an axis. The same points define
 * its polyline shape and a rectangle of at least width 5 used for hit testing. A gridline is
 * hidden when its position equals a line position of another axis.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart {
    public class _VerticalLineGridLineView : _BaseGridLineView {
        private readonly IPoint startPoint;
        private readonly IPoint endPoint;

        public _VerticalLineGridLineView(IAxisView axisView, double tick, bool isMajor, IPoint startPoint, IPoint endPoint) : base(axisView, tick, isMajor) {
            this.startPoint = startPoint;
            this.endPoint = endPoint;
        }

        public override void _unvisualizeGridline(List<double> otherAxisLinePositions) {
            // For a horizontal orientation the start x is checked, otherwise the start y; only an
            // exact double match in the list clears visibility.
            double tick = (this.orientation == Orientation.Horizontal) ? this.startPoint.x : this.startPoint.y;
            if (ArrayExtension.indexOf<double>(otherAxisLinePositions, tick) != -1) {
                this._visible = false;
            }
        }

        protected override IShape _shape() {
            return new _PolylineShape(new List<IPoint>() { this.startPoint, this.endPoint }, this._width);
        }

        protected override _BaseShape _hitTestShape() {
            // A minimum width of 5 keeps thin lines hittable, so a width of 1 becomes 5.
            double width = (this._width < 5) ? 5 : this._width;
            // The rectangle is centred on the midpoint, with the given width and the vertical span
            // as its height; for example, (30,0) to (30,80) with width 2 gives centre (30,40) and
            // size 5 by 80.
            return new _RectangleShape((this.startPoint.x + this.endPoint.x) / 2, (this.startPoint.y + this.endPoint.y) / 2, width, Math.abs(this.startPoint.y - this.endPoint.y), 0);
        }

        protected override void _drawView(IRender render, IRenderContext context) {
            render.beginTransform();

            // The default style goes first and the configured line-style option second, so the
            // option values are set after the defaults; the group name separates major from minor
            // lines.
            if (this.isMajor) {
                _StyleUtility._applyStyle(render, this._defaultMajorGridStyle());
                _OptionUtility._applyLineStyleOption(render, this._majorGridStyle());
                render.drawGroup("gcdv-gridline-major", null, null, new CallbackGroupContentDraw(this.drawGridLine));
            }
            else {
                _StyleUtility._applyStyle(render, this._defaultMinorGridStyle());
                _OptionUtility._applyLineStyleOption(render, this._minorGridStyle());
                render.drawGroup("gcdv-gridline-minor", null, null, new CallbackGroupContentDraw(this.drawGridLine));
            }

            render.restoreTransform();
        }

        /// <summary>
        /// Supplies the group content as one line between the stored points, with null style
        /// arguments.
        /// </summary>
        private void drawGridLine(IRender render) {
            render.drawLine(this.startPoint.x, this.startPoint.y, this.endPoint.x, this.endPoint.y, null, null);
        }
    }
}
