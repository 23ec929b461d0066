/*
 * Represents one Sankey flow between a source and a target node view in x/y coordinates. Source
 * and target come from the constructor. The start point, end point and curve width are assigned
 * later through setters, each of which calls _afterShapeChanged. Adorner placement and drawing
 * both dereference these three values, so they must be set first. Drawing builds a closed band: a
 * cubic curve along the top edge, a vertical line at the end, and a cubic curve back along the
 * bottom edge. The result is stored in _flowPath.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// class SankeyXyFlowView extends SankeyFlowView implements ISankeyXyFlowView
	/// </summary>
	public class _SankeyXyFlowView : _SankeyFlowView, ISankeyXyFlowView
	{
		#region members

		/// <summary>
		/// 起始坐标
		/// </summary>
		private IPoint startPoint;
        /// <summary>
        /// 结束坐标
        /// </summary>
        private IPoint endPoint;
        /// <summary>
        /// 流量高度
        /// </summary>
        private double curveWidth;
        /// <summary>
        /// 起始节点
        /// </summary>
        private ISankeyXyNodeView sourceView;
        /// <summary>
        /// 目标节点
        /// </summary>
        private ISankeyXyNodeView targetView;
        #endregion

        #region constructor

        /// <summary>
        /// constructor
        /// </summary>
        public _SankeyXyFlowView(ISankeyXyPlotView plotView, ISankeyFlowDataModel data, ISankeyXyNodeView source, ISankeyXyNodeView target, IPointStyleBuilder pointStyleBuilder)
		  : base(plotView, data, pointStyleBuilder)
		{
            _source = source;
            _target = target;
        }
        #endregion

        #region methods

        /// <summary>
        /// _sankeyPlotView
        /// </summary>
        public ISankeyXyPlotView _sankeyPlotView()
		{
            // The as cast yields null when the owner view is not an ISankeyXyPlotView.
            return _ownerView as ISankeyXyPlotView;
        }

        ///<inheritdoc/>
        protected override List<IPoint> _createAdornerLocations()
        {
            // Order is start top, start bottom, end top, end bottom, which differs from the
            // clockwise order used by the drop-off view.
            var start = this.startPoint;
            var end = this.endPoint;
            var width = this.curveWidth;
            var location = new Point(start.x, start.y - width / 2);
            var location2 = new Point(start.x, start.y + width / 2);
            var location3 = new Point(end.x, end.y - width / 2);
            var location4 = new Point(end.x, end.y + width / 2);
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
            // The band is rebuilt from the current start, end and width on each draw, so setter
            // changes show up on the next render.
            this._flowPath = this.buildSankeyPath(this.startPoint, this.endPoint, this.curveWidth);
            render.drawPath(this._flowPath, Options.PathFillType.Evenodd, Options.LineCap.Butt, Options.LineJoin.Miter, null, null);
            render.restoreTransform();
        }
        #endregion

        /// <summary>
        /// source
        /// </summary>
        public ISankeyXyNodeView _source
        {
            get
            {
                return this.sourceView;
            }
            // The setter is private, so source and target can only be assigned inside this class,
            // as the constructor does.
            private set
            {
                this.sourceView = value;
            }
        }
        /// <summary>
        /// target
        /// </summary>
        public ISankeyXyNodeView _target
        {
            get
            {
                return this.targetView;
            }
            private set
            {
                this.targetView = value;
            }
        }

        /// <summary>
        /// start
        /// </summary>
        public IPoint _getStart()
        {
            return this.startPoint;
        }
        /// <summary>
        /// start
        /// </summary>
        public void _setStart(IPoint value)
        {
            this.startPoint = value;
            // Each of the three setters calls this hook after storing its value, so any change to
            // geometry is reported.
            this._afterShapeChanged();
        }

        /// <summary>
        /// end
        /// </summary>
        public IPoint _getEnd()
        {
            return this.endPoint;
        }
        /// <summary>
        /// end
        /// </summary>
        public void _setEnd(IPoint value)
        {
            this.endPoint = value;
            this._afterShapeChanged();
        }

        /// <summary>
        /// curveWidth
        /// </summary>
        public double _getCurveWidth()
        {
            return this.curveWidth;
        }
        /// <summary>
        /// curveWidth
        /// </summary>
        public void _setCurveWidth(double value)
        {
            this.curveWidth = value;
            this._afterShapeChanged();
        }

        ///<inheritdoc/>
        public override ISankeyPlotView _getSankeyPlotView()
        {
            return this._sankeyPlotView();
        }

        ///<inheritdoc/>
        public override ISankeyNodeView _getSourceNodeView()
        {
            return this._source;
        }

        ///<inheritdoc/>
        public override ISankeyNodeView _getTargetNodeView()
        {
            return this._target;
        }

        ///<inheritdoc/>
        public override int _getIndex()
        {
            // The index is this view's position in the owning plot's _flowViews list, found by
            // reference lookup.
            return this._sankeyPlotView()._flowViews.indexOf(this);
        }

        ///<inheritdoc/>
        public override IShape _shape()
        {
            // This view exposes no IShape; hit area and rendering rely on _flowPath instead.
            return null;
        }

        ///<inheritdoc/>
        public override IQueryInterface queryInterface(string name)
        {
            // Only the name "ISankeyXyFlowView" is answered here; every other name is passed to
            // the base class.
            switch (name)
            {
                case "ISankeyXyFlowView":
                    return this;
            }

            return base.queryInterface(name);
        }

        private IPath buildSankeyPath(IPoint start, IPoint end, double width)
        {
            IPathCommandBuilder pathBuilder = _PathCommandBuilder._defaultPathCommandBuilder;
            var pathCommands = new List<IPathCommand>();
            pathCommands.push(pathBuilder._buildMoveToPathCommand(start.x, start.y - width / 2, false));
            // Both control points sit at the horizontal midpoint, the first at the start's top y
            // and the second at the end's top y, which makes the curve leave and arrive
            // horizontally. With start (0,100), end (200,40) and width 20, the top edge runs from
            // (0,90) via (100,90) and (100,30) to (200,30).
            pathCommands.push(pathBuilder._buildCurveToPathCommand((start.x + end.x) / 2,
                                                               start.y - width / 2,
                                                               (start.x + end.x) / 2,
                                                               end.y - width / 2,
                                                               end.x, end.y - width / 2, false));
            // A vertical edge at the end point drops from the top edge to the bottom edge.
            pathCommands.push(pathBuilder._buildLineToPathCommand(end.x, end.y + width / 2, false));
            // The bottom edge mirrors the top edge in reverse. In the example, it runs from
            // (200,50) via (100,50) and (100,110) back to (0,110).
            pathCommands.push(pathBuilder._buildCurveToPathCommand((end.x + start.x) / 2,
                                                                   end.y + width / 2,
                                                                   (end.x + start.x) / 2,
                                                                   start.y + width / 2,
                                                                   start.x, start.y + width / 2, false));
            pathCommands.push(pathBuilder._buildClosePathCommand());
            return _PathBuilder._defaultPathBuilder._buildPath(pathCommands);
        }
    }
}
