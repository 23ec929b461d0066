/*
 * Draws the Sankey ribbon between a source and a target node view. The start point, end point and
 * curve width are set from outside, and each setter reports the shape change. At draw time a
 * closed path is built: a curve along the top edge, a straight drop at the end, a curve back along
 * the bottom edge, then close. The same three values also give the four adorner points. The owning
 * plot view must implement ISankeyXyPlotView for the index lookup to work.
 */
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _SankeyXyFlowView : _SankeyFlowView, ISankeyXyFlowView
    {
        /// <summary>
        /// Source and target are fixed in the constructor; the target may be null, as in the
        /// drop-off subclass.
        /// </summary>
        public ISankeyXyNodeView _source { get; private set; }
        public ISankeyXyNodeView _target { get; private set; }
        /// <summary>
        /// Centre of the ribbon's start and end edges; both must be assigned before drawing or
        /// building adorners, because they are dereferenced without a check.
        /// </summary>
        private IPoint _start;
        private IPoint _end;
        /// <summary>
        /// Full vertical thickness of the ribbon; each edge sits curveWidth / 2 above and below the
        /// start and end points.
        /// </summary>
        private double _curveWidth;

        public _SankeyXyFlowView(
            ISankeyXyPlotView plotView,
            ISankeyFlowDataModel data,
            ISankeyXyNodeView source,
            ISankeyXyNodeView target,
            IPointStyleBuilder pointStyleBuilder
        ) : base(plotView, data, pointStyleBuilder)
        {
            this._source = source;
            this._target = target;
        }

        /// <summary>
        /// The `as` cast yields null when the owner does not implement ISankeyXyPlotView.
        /// </summary>
        public ISankeyXyPlotView _sankeyPlotView()
        {
            return this._ownerView as ISankeyXyPlotView;
        }

        /// <summary>
        /// Corners in the order start-top, start-bottom, end-top, end-bottom, each offset by half
        /// the curve width.
        /// </summary>
        protected override List<IPoint> _createAdornerLocations() {
            var start = this._start;
            var end = this._end;
            var curveWidth = this._curveWidth;
            var point1 = new Point(start.x, start.y - curveWidth / 2);
            var point2 = new Point(start.x, start.y + curveWidth / 2);
            var point3 = new Point(end.x, end.y - curveWidth / 2);
            var point4 = new Point(end.x, end.y + curveWidth / 2);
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
            // The path is rebuilt from the current fields on every draw and kept in _flowPath, so
            // later setter changes show up on the next draw.
            this._flowPath = this._buildPath2(
                this._start, this._end, this._curveWidth);
            render.drawPath(
                this._flowPath, GrapeCity.DataVisualization.Options.PathFillType.Evenodd,
                GrapeCity.DataVisualization.Options.LineCap.Butt, GrapeCity.DataVisualization.Options.LineJoin.Miter, null, null
            );
            render.restoreTransform();
        }

        public IPoint _getStart() {
            return this._start;
        }

        /// <summary>
        /// Each setter stores the value and then calls _afterShapeChanged, so any change to the
        /// geometry goes through that hook.
        /// </summary>
        public void _setStart(IPoint value) {
            this._start = value;
            _afterShapeChanged();
        }

        public IPoint _getEnd() {
            return this._end;
        }

        public void _setEnd(IPoint value) {
            this._end = value;
            _afterShapeChanged();
        }

        public double _getCurveWidth() {
            return this._curveWidth;
        }

        public void _setCurveWidth(double value) {
            this._curveWidth = value;
            _afterShapeChanged();
        }

        public override ISankeyPlotView _getSankeyPlotView()
        {
            return this._sankeyPlotView();
        }

        public override ISankeyNodeView _getSourceNodeView()
        {
            return this._source;
        }

        public override ISankeyNodeView _getTargetNodeView()
        {
            return this._target;
        }

        /// <summary>
        /// Position of this flow in the plot view's _flowViews list. It goes through
        /// _sankeyPlotView, so it needs an owner of the XY plot type.
        /// </summary>
        public override int _getIndex()
        {
            return this._sankeyPlotView()._flowViews.indexOf((ISankeyXyFlowView)this);
        }

        /// <summary>
        /// This view has no IShape; its outline lives only in the path built at draw time.
        /// </summary>
        public override IShape _shape()
        {
            return null;
        }

        /// <summary>
        /// Answers the name "ISankeyXyFlowView" with itself and passes any other name to the base
        /// class.
        /// </summary>
        public override IQueryInterface queryInterface(string name)
        {
            if (name == "ISankeyXyFlowView")
            {
                return this;
            }
            return base.queryInterface(name);
        }

        /// <summary>
        /// Both curves are cubic, with control points at the horizontal midpoint and at the y of
        /// the nearer end, so the ribbon leaves and arrives horizontally. Example: start (0,100),
        /// end (200,40), width 20: move (0,90), curve via (100,90),(100,30) to (200,30), line to
        /// (200,50), curve via (100,50),(100,110) to (0,110), close.
        /// </summary>
        private IPath _buildPath2(IPoint start, IPoint end, double curveWidth)
        {
            var pathCommandBuilder = _PathCommandBuilder._defaultPathCommandBuilder;
            var pathCommands = new List<IPathCommand>();
            ((List<IPathCommand>)pathCommands).push(new IPathCommand[] {
                    pathCommandBuilder._buildMoveToPathCommand(
                        start.x, start.y - curveWidth / 2, false, 0, 0)});
            ((List<IPathCommand>)pathCommands).push(new IPathCommand[] {
                    pathCommandBuilder._buildCurveToPathCommand(
                        (start.x + end.x) / 2, start.y - curveWidth / 2, (start.x + end.x)
                            / 2, end.y - curveWidth / 2, end.x, end.y - curveWidth / 2, false,
                        0, 0
                    )});
            ((List<IPathCommand>)pathCommands).push(new IPathCommand[] {
                    pathCommandBuilder._buildLineToPathCommand(end.x, end.y + curveWidth / 2,
                        false, 0, 0)});
            ((List<IPathCommand>)pathCommands).push(new IPathCommand[] {
                    pathCommandBuilder._buildCurveToPathCommand(
                        (end.x + start.x) / 2, end.y + curveWidth / 2, (end.x + start.x) / 2,
                        start.y + curveWidth / 2, start.x, start.y + curveWidth / 2, false, 0, 0
                    )});
            ((List<IPathCommand>)pathCommands).push(new IPathCommand[] {
                    pathCommandBuilder._buildClosePathCommand()
            });
            return _PathBuilder._defaultPathBuilder._buildPath(pathCommands);
        }
    }
}
