/*
 * Draws one major or minor grid line of a line axis between two fixed points. The same points
 * define its polyline shape and a wider rectangle used for hit testing. A gridline is hidden when
 * its position matches a line of another axis.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart {
    public class _HorizontalLineGridLineView : _BaseGridLineView {
        private readonly IPoint startPoint;
        private readonly IPoint endPoint;

        public _HorizontalLineGridLineView(ILineAxisView axisView, double tick, bool isMajor, IPoint startPoint, IPoint endPoint) : base(axisView, tick, isMajor) {
            this.startPoint = startPoint;
            this.endPoint = endPoint;
        }

        public override void _unvisualizeGridline(List<double> otherAxisLinePositions) {
            // The value checked is the start x when the axis orientation is horizontal, otherwise
            // the start y; for example, a start of (10, 40) on a non-horizontal axis checks 40,
            // and it hides the line only on an exact double match.
            double tick = (this.orientation == Orientation.Horizontal) ? this.startPoint.x : this.startPoint.y;
            if (ArrayExtension.indexOf<double>(otherAxisLinePositions, tick) != -1) {
                this._visible = false;
            }
        }

        protected override IShape _shape() {
            return new _PolylineShape(new List<IPoint>() { this.startPoint, this.endPoint }, this._width);
        }

        protected override _BaseShape _hitTestShape() {
            // Hit testing uses a band at least 5 wide, so a line of width 1 is tested as 5 wide.
            double width = (this._width < 5) ? 5 : this._width;
            // The rectangle is centred on the segment midpoint, spans the horizontal length and
            // has no rotation; for example, (0,20) to (100,20) gives centre (50,20) and size 100
            // by 5.
            return new _RectangleShape((this.startPoint.x + this.endPoint.x) / 2, (this.startPoint.y + this.endPoint.y) / 2, Math.abs(this.startPoint.x - this.endPoint.x), width, 0);
        }

        protected override void _drawView(IRender render, IRenderContext context) {
            render.beginTransform();

            if (this.isMajor) {
                // The default style is applied first and the configured option second, so the
                // option values are set after the defaults.
                _StyleUtility._applyStyle(render, this._defaultMajorGridStyle());
                _OptionUtility._applyLineStyleOption(render, this._majorGridStyle());
                // The group name marks the line as major or minor, and drawGridLine supplies the
                // group's content.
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
        /// Draws the group's content from the stored points, passing null for both style arguments.
        /// </summary>
        private void drawGridLine(IRender render) {
            render.drawLine(this.startPoint.x, this.startPoint.y, this.endPoint.x, this.endPoint.y, null, null);
        }
    }
}
