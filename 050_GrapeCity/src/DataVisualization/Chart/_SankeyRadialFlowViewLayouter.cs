/*
 * Places the two ends of a radial Sankey flow on the arcs of its source and target nodes. Each
 * end's angle starts at the node arc's start edge, adds the angular widths of the flows ordered
 * before it on that node, then adds half its own width. Flow widths come from a single
 * radians-per-weight factor derived from the configured sweep, node gaps and total node weight.
 * That factor and both flow orders are computed on first use and then reused.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Chart.Options;
using GrapeCity.DataVisualization.ComponentModel;
using GrapeCity.DataVisualization.Infrastructure;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _SankeyRadialFlowViewLayouter : ISankeyRadialFlowViewLayouter
	{
		ISankeyRadialNodeView _sourceNode;

		ISankeyRadialNodeView _targetNode;

		double? _sweep;

		List<ISankeyRadialFlowView> _sourceFlows;

		List<ISankeyRadialFlowView> _targetFlows;

		public _SankeyRadialFlowViewLayouter(ISankeyRadialNodeView sourceNode, ISankeyRadialNodeView targetNode)
		{
			_sourceNode = sourceNode;
			_targetNode = targetNode;
			_sweep = null;
			_sourceFlows = null;
			_targetFlows = null;
		}

		public IPolarCoordinateValue _getStartCoordinateValue(ISankeyRadialFlowView flowView)
		{
			return calculatePolarValue(flowView, flowView._source, getSourceFlows());
		}

		public IPolarCoordinateValue _getEndCoordinateValue(ISankeyRadialFlowView flowView)
		{
			return calculatePolarValue(flowView, flowView._target, getTargetFlows());
		}

		public double _getCurveWidthInRadian(ISankeyRadialFlowView flowView)
		{
			var sweep = getSweep();

			// A flow from a node back to itself is given double width.
			if ((object)flowView._source == (object)flowView._target)
			{
				return flowView._getShowWeight() * 2 * sweep;
			}

			return flowView._getShowWeight() * sweep;
		}

		IPolarCoordinateValue calculatePolarValue(ISankeyRadialFlowView flowView, ISankeyRadialNodeView thisNode, List<ISankeyRadialFlowView> flows)
		{
			var polarValue = thisNode._getLocation().clone();

			// Ends sit on the node's inner edge: the plot radius minus the node's height.
			polarValue._radius = thisNode._sankeyPlotView()._sankeyCoordinateSystemView()._getRadius() - thisNode._getHeightInRadius();

			polarValue._radian -= thisNode._getWidthInRadian() / 2;

			// A flow absent from this node's ordered list gets a null coordinate.
			var index = flows.indexOf(flowView);

			if (index < 0)
			{
				return null;
			}

			for (var i = 0; i < index; i++)
			{
				polarValue._radian += _getCurveWidthInRadian(flows.get(i));
			}

			polarValue._radian += _getCurveWidthInRadian(flows.get(index)) / 2;

			return polarValue;
		}

		List<ISankeyRadialFlowView> getSourceFlows()
		{
			if (this._sourceFlows == null)
			{
				this._sourceFlows = findFlows(_sourceNode);
			}

			return this._sourceFlows;
		}

		List<ISankeyRadialFlowView> getTargetFlows()
		{
			if (this._targetFlows == null)
			{
				this._targetFlows = findFlows(_targetNode);
			}

			return this._targetFlows;
		}

		List<ISankeyRadialFlowView> findFlows(ISankeyRadialNodeView thisNode)
		{
			var value = thisNode._value;

			var nodeViews = thisNode._sankeyPlotView()._nodeViews;

			var index = nodeViews.indexOf(thisNode);

			// Walks from this node backwards to the first, then from the last down to the one
			// after it. Example: nodes [A,B,C,D] with this node C give C,B,A,D.
			var sortedNodeViews = nodeViews.slice(0, index + 1).reverse().concat(nodeViews.slice(index + 1).reverse());

			var flows = new List<ISankeyRadialFlowView>();

			foreach (var nodeView in sortedNodeViews)
			{
				nodeView._outcomes.forEach(flow =>
				{
					// Ends are matched by node value, not by reference, and a flow already
					// collected is not added twice.
					if (flow._target._value == value && flows.indexOf(flow) < 0)
					{
						flows.push(flow);
					}
				});

				nodeView._incomes.forEach(flow =>
				{
					if (flow._source._value == value && flows.indexOf(flow) < 0)
					{
						flows.push(flow);
					}
				});
			}

			return flows;
		}

		double getSweep()
		{
			if (_sweep == null)
			{
				var plotView = _sourceNode._sankeyPlotView();

				var sweep = checkSweepBoundary(plotView._sankeyPlotDefinition()._plotOption.config.sweep);
				this._sweep = _calculateSweep(plotView, sweep);
			}

			return (double)this._sweep;
		}

		double _calculateSweep(ISankeyRadialPlotView plotView, double? sweep)
		{
			var nodeViews = plotView._nodeViews;

			var gap = _calculateGap(plotView);

			// With a total weight of zero the factor is zero, so every flow has no width.
			var max = nodeViews.reduce((total, nodeView) => total + nodeView._weight(), 0d);

			if (max == 0)
			{
				return 0;
			}

			double result;

			// A full circle keeps a gap after every node; a partial arc needs gaps only between
			// nodes. Example: 2π, 4 nodes, gap 0.1, total weight 20 gives (6.283 - 0.4) / 20 ≈
			// 0.294 radians per unit of weight.
			if (sweep == null || sweep >= _Utility._PI2)
			{
				result = (_Utility._PI2 - nodeViews.Count * gap) / max;
			}
			else
			{
				result = ((double)sweep - (nodeViews.Count - 1) * gap) / max;
			}

			// Gaps that use up the whole sweep clamp the factor to zero instead of going negative.
			if (result <= 0)
			{
				return 0;
			}

			return result;
		}

		double _calculateGap(ISankeyRadialPlotView plotView)
		{
			return plotView._sankeyPlotDefinition()._nodeGapInRadian;
		}

		/// <summary>
		/// The sweep is set in degrees; 360 or more becomes a full circle.
		/// </summary>
		double checkSweepBoundary(double degree)
		{
			if (degree >= 360)
			{
				return _Utility._PI2;
			}

			return _Util.degree2Rad(degree);
		}
	}
}
