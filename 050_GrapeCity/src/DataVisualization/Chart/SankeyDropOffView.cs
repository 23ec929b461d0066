/*
 * Draws a Sankey flow that leaves its source node without reaching a target. The shape starts at
 * the flow's start point, is as tall as the curve width, and extends to the right by a quarter of
 * the source node's rectangle width. It reuses the start point, curve width and _flowPath held by
 * the base flow view. It replaces the base class's start-to-end band with its own corner points
 * and path.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
	/// class SankeyDropOffView extends SankeyXyFlowView
	/// </summary>
    public class _SankeyDropOffView : _SankeyXyFlowView
	{
        /// <summary>
		/// constructor
		/// </summary>
		public _SankeyDropOffView(ISankeyXyPlotView plotView, ISankeyFlowDataModel data, ISankeyXyNodeView source, IPointStyleBuilder pointStyleBuilder)
            : base(plotView, data, source, null, pointStyleBuilder)
        {
            // The end point is cleared because adorners and drawing here read only the start
            // point. Setting it still runs the base shape-changed hook.
            this._setEnd(null);
        }
        ///<inheritdoc/>
        protected override List<IPoint> _createAdornerLocations()
        {
            IPoint source = this._getStart();
            double width = this._getCurveWidth();
            // Corners go top-left, top-right, bottom-right, bottom-left. For example, start
            // (100,50), curve width 20 and a source rectangle 40 wide give (100,40), (110,40),
            // (110,60) and (100,60).
            IPoint location = new Point(source.x, source.y - width / 2);
            IPoint location2 = new Point(source.x + this.dropOffRenderedWidth(), source.y - width / 2);
            IPoint location3 = new Point(source.x + this.dropOffRenderedWidth(), source.y + width / 2);
            IPoint location4 = new Point(source.x, source.y + width / 2);
            var locations = new List<IPoint>();
            locations.push(location);
            locations.push(location2);
            locations.push(location3);
            locations.push(location4);
            return locations;
        }
        ///<inheritdoc/>
        protected override void _drawView(IRender render, IRenderContext context)
        {
            render.beginTransform();
            IStyle style = this._calculateStyle(context);
            _StyleUtility._applyStyle(render, style);
            double dropOffRenderedWidth = this.dropOffRenderedWidth();
            // The path is rebuilt from the current start point and width on every draw and kept in
            // _flowPath.
            this._flowPath = this.buildSankeyDropOffPath(this._getStart(), this._getCurveWidth(), dropOffRenderedWidth);
            render.drawPath(this._flowPath, Options.PathFillType.Evenodd, Options.LineCap.Butt, Options.LineJoin.Miter, null, null);
            render.restoreTransform();
        }
        private double dropOffRenderedWidth()
        {
            // The same value serves as the shape's horizontal extent and as its arc radius. A
            // source rectangle 40 wide gives 10.
            return this._source._getRectangle().width / 4;
        }

        private IPath buildSankeyDropOffPath(IPoint p, double curveWidth, double radius)
        {
            IPathCommandBuilder pathBuilder = _PathCommandBuilder._defaultPathCommandBuilder;
            var pathCommands = new List<IPathCommand>();
            // From the top-left point, an arc of this radius runs to (x+r, top+r). A line then
            // drops to the bottom at x+r, goes to a point r below the bottom at x+r/2, and returns
            // to the bottom-left before closing.
            pathCommands.push(pathBuilder._buildMoveToPathCommand(p.x, p.y - curveWidth / 2, false));
            pathCommands.push(pathBuilder._buildSvgArcToPathCommand(radius, radius, 0, 0, 1, p.x + radius, p.y - curveWidth / 2 + radius, false));
            pathCommands.push(pathBuilder._buildLineToPathCommand(p.x + radius, p.y + curveWidth / 2, false));
            pathCommands.push(pathBuilder._buildLineToPathCommand(p.x + radius / 2, p.y + curveWidth / 2 + radius, false));
            pathCommands.push(pathBuilder._buildLineToPathCommand(p.x, p.y + curveWidth / 2, false));
            pathCommands.push(pathBuilder._buildClosePathCommand());
            return _PathBuilder._defaultPathBuilder._buildPath(pathCommands);
        }
    }
}
