/*
 * Draws a Sankey flow that leaves a source node view and has no target: the end point is cleared
 * and the shape is built from the start point alone. Its size comes from the flow's curve width
 * and a radius equal to a quarter of the source node's rectangle width. The same start and radius
 * feed both the drawn path and the four adorner points, so the two stay lined up.
 */
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Reuses the base start point and curve width but replaces the two-point ribbon geometry with
    /// a single-point shape.
    /// </summary>
    public class _SankeyDropOffView : _SankeyXyFlowView
    {
        public _SankeyDropOffView(
            ISankeyXyPlotView plotView,
            ISankeyFlowDataModel data,
            ISankeyXyNodeView source,
            IPointStyleBuilder pointStyleBuilder
        ) : base(plotView, data, source, null, pointStyleBuilder)
        {
            // The base constructor already receives a null target; this also clears the stored end
            // point through the setter that reports shape changes. Neither override here reads the
            // end point.
            this._setEnd(null);
        }

        /// <summary>
        /// Returns the corners of the box from start.x to start.x + r, with r =
        /// _getNodeViewWidth(), and from the band's top edge to its bottom edge. The order is
        /// clockwise from top-left. The tip that _buildPath1 draws below the band lies outside
        /// these points.
        /// </summary>
        protected override List<IPoint> _createAdornerLocations() {
            var start = this._getStart();
            var curveWidth = this._getCurveWidth();
            var point1 = new Point(start.x, start.y - curveWidth / 2);
            var point2 = new Point(start.x + this._getNodeViewWidth(), start.y - curveWidth / 2);
            var point3 = new Point(start.x + this._getNodeViewWidth(), start.y + curveWidth / 2);
            var point4 = new Point(start.x, start.y + curveWidth / 2);
            var adornerLocations = new List<IPoint>();
            ((List<IPoint>)adornerLocations).push(new IPoint[] {
                point1,
            });
            ((List<IPoint>)adornerLocations).push(new IPoint[] {
                point2,
            });
            ((List<IPoint>)adornerLocations).push(new IPoint[] {
                point3,
            });
            ((List<IPoint>)adornerLocations).push(new IPoint[] {
                point4,
            });
            return adornerLocations;
        }

        protected override void _drawView(IRender render, IRenderContext context)
        {
            render.beginTransform();
            IStyle style = this._calculateStyle(context);
            _StyleUtility._applyStyle(render, style);
            var nodeViewWidth = this._getNodeViewWidth();
            // The node view width is passed as the arc radius, so the shape's horizontal extent
            // matches the adorner box.
            this._flowPath = this._buildPath1(
                this._getStart(), this._getCurveWidth(), nodeViewWidth);
            // The path is filled with the even-odd rule, with butt caps and miter joins.
            render.drawPath(
                this._flowPath, GrapeCity.DataVisualization.Options.PathFillType.Evenodd,
                GrapeCity.DataVisualization.Options.LineCap.Butt, GrapeCity.DataVisualization.Options.LineJoin.Miter, null, null
            );
            render.restoreTransform();
        }

        /// <summary>
        /// A quarter of the source node's rectangle width; a 40-wide node gives 10.
        /// </summary>
        private double _getNodeViewWidth() {
            return this._source._getRectangle().width / 4;
        }

        /// <summary>
        /// Outline: top-left of the band, a quarter arc of radius r down and right, a line down to
        /// the bottom edge, a line to a tip r/2 in and r below, a line back to the start column,
        /// then close. Example: start (100,50), curveWidth 20, r 10 gives (100,40), arc to
        /// (110,50), (110,60), (105,70), (100,60), then back to (100,40).
        /// </summary>
        private IPath _buildPath1(IPoint start, double curveWidth, double startCurveRadius)
        {
            var  pathCommandBuilder = _PathCommandBuilder._defaultPathCommandBuilder;
            var pathCommands = new List<IPathCommand>();
            ((List<IPathCommand>)pathCommands).push(new IPathCommand[] {
                    pathCommandBuilder._buildMoveToPathCommand(
                        start.x, start.y - curveWidth / 2, false, 0, 0)});
            ((List<IPathCommand>)pathCommands).push(new IPathCommand[] {
                    pathCommandBuilder._buildSvgArcToPathCommand(
                        startCurveRadius, startCurveRadius, 0, 0, 1,
                        start.x + startCurveRadius, start.y - curveWidth / 2
                            + startCurveRadius, false, 0, 0
                    )});
            ((List<IPathCommand>)pathCommands).push(new IPathCommand[] {
                    pathCommandBuilder._buildLineToPathCommand(
                        start.x + startCurveRadius, start.y + curveWidth / 2, false, 0, 0)});
            ((List<IPathCommand>)pathCommands).push(new IPathCommand[] {
                    pathCommandBuilder._buildLineToPathCommand(start.x + startCurveRadius / 2,
                        start.y + curveWidth / 2 + startCurveRadius, false, 0, 0)});
            ((List<IPathCommand>)pathCommands).push(new IPathCommand[] {
                    pathCommandBuilder._buildLineToPathCommand(start.x, start.y
                        + curveWidth / 2, false, 0, 0)});
            ((List<IPathCommand>)pathCommands).push(new IPathCommand[] {
                    pathCommandBuilder._buildClosePathCommand()
            });
            return _PathBuilder._defaultPathBuilder._buildPath(pathCommands);
        }
    }
}
