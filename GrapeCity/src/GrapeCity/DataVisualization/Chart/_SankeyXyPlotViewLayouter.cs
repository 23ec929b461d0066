/*
 * Lays out a Sankey-style plot. Node views are grouped into columns by their longest chain of
 * incoming flows, and one vertical scale is chosen so the fullest column fits the plot height.
 * Nodes are then placed column by column from left to right, and the start and end points of their
 * flows are set. _layout runs these steps in order: build the layers, derive the column gap and
 * the scale, size every flow's curve, place the nodes, then restack each node's flow endpoints in
 * sorted order. GetLayerCenter reads start points set while earlier columns were placed, so layers
 * must be processed in ascending index order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _SankeyXyPlotViewLayouter
	{
		/// <summary>
		/// Nodes of equal depth share one collection. Nodes without outgoing flows get depth -1,
		/// and that collection is renumbered to the last index before sorting, so they form the
		/// rightmost column. For example, depths 0, 1 and -1 give three layers, and -1 becomes 2.
		/// </summary>
		private List<SankeyXyNodeCollection> BuildLayers(ISankeyXyPlotView plotView)
		{
			List<SankeyXyNodeCollection> layers = new List<SankeyXyNodeCollection>();
			foreach (ISankeyXyNodeView nodeView in plotView._nodeViews)
			{
				int depth = this.GetDepth(nodeView);
				SankeyXyNodeCollection layer = _Util.find<SankeyXyNodeCollection>(layers, (SankeyXyNodeCollection candidate) => candidate.Index == depth);
				if (layer == null)
				{
					layer = new SankeyXyNodeCollection(depth);
					layers.push(layer);
				}
				layer.Nodes.push(nodeView);
			}
			this.MoveUnplacedToLast(layers);
			layers.sort((SankeyXyNodeCollection x, SankeyXyNodeCollection y) => x.Index - y.Index);
			return layers;
		}

		/// <summary>
		/// A node sits one column right of its deepest source, and a node with no incoming flows is
		/// at 0. For A→B→D plus A→D, where D has outgoing flows, D gets max(0, 1) + 1 = 2. Sources
		/// are recomputed on every call, with no caching.
		/// </summary>
		private int GetDepth(ISankeyXyNodeView nodeView)
		{
			if (nodeView._outcomes.Count == 0)
			{
				return -1;
			}
			int depth = 0;
			foreach (ISankeyXyFlowView flowView in nodeView._incomes)
			{
				int sourceDepth = this.GetDepth(flowView._source);
				if (sourceDepth >= depth)
				{
					depth = sourceDepth + 1;
				}
			}
			return depth;
		}

		private void MoveUnplacedToLast(List<SankeyXyNodeCollection> layers)
		{
			SankeyXyNodeCollection unplaced = _Util.find<SankeyXyNodeCollection>(layers, (SankeyXyNodeCollection layer) => layer.Index == -1);
			if (unplaced != null)
			{
				unplaced.Index = layers.Count - 1;
			}
		}

		/// <summary>
		/// Each layer yields the pixels per weight unit left after reserving gaps between its
		/// nodes, and the smallest value wins so the tallest layer fits. With height 300, 3 nodes,
		/// gap 10 and weight 140, this gives (300 - 20) / 140 = 2. Zero-weight layers are skipped,
		/// and if every layer is skipped the result is 0.
		/// </summary>
		private double ComputeScale(List<SankeyXyNodeCollection> layers, double height, double gap)
		{
			double? scale = null;
			foreach (SankeyXyNodeCollection layer in layers)
			{
				double totalWeight = layer.TotalWeight();
				if (totalWeight != 0.0)
				{
					double candidate = (height - (layer.Nodes.Count - 1) * gap) / totalWeight;
					if (scale == default(double?) || candidate < scale)
					{
						scale = candidate;
					}
				}
			}
			return scale.HasValue ? ((double)scale) : 0.0;
		}

		/// <summary>
		/// Each layer's nodes are stacked downward from a top edge placed around the layer's
		/// center. Flow endpoints are stacked along node edges in list order. These start points
		/// feed GetLayerCenter for the next layer, and AlignFlows later restacks all endpoints.
		/// </summary>
		private void LayoutNodes(IRender render, IRenderContext context, IRectangle area, List<SankeyXyNodeCollection> layers, double scale, double nodeGap, double nodeWidth, double layerGap)
		{
			double left = area.left;
			foreach (SankeyXyNodeCollection layer in layers)
			{
				double layerHeight = layer.TotalWeight() * scale + (double)(layer.Nodes.Count - 1) * nodeGap;
				double top = this.GetLayerCenter(layer, layerHeight, area) - layerHeight / 2.0;
				foreach (ISankeyXyNodeView nodeView in layer.Nodes)
				{
					Rect rect = new Rect(left, top, nodeWidth, nodeView._weight() * scale);
					nodeView._layout(render, rect, context);
					double incomeOffset = 0.0;
					foreach (ISankeyXyFlowView income in nodeView._incomes)
					{
						// The endpoint is the middle of this flow's band. At scale 2, a first flow
						// of weight 10 ends 10 below the top, and the next band begins at 20.
						income._setEnd(new Point(rect.left, rect.top + incomeOffset + scale * income._getShowWeight() / 2.0));
						incomeOffset += scale * income._getShowWeight();
					}
					double outcomeOffset = 0.0;
					foreach (ISankeyXyFlowView outcome in nodeView._outcomes)
					{
						outcome._setStart(new Point(rect.right, rect.top + outcomeOffset + scale * outcome._getShowWeight() / 2.0));
						outcomeOffset += scale * outcome._getShowWeight();
					}
					// Advances by the height the node actually took after _layout, not by the
					// computed rect.
					top += nodeView._getRectangle().height + nodeGap;
				}
				left += nodeWidth + layerGap;
			}
		}

		/// <summary>
		/// Incoming flows are reordered by the vertical position of their source, and outgoing
		/// flows by that of their target, so bands stack in the same order as the nodes they
		/// connect.
		/// </summary>
		private void AlignFlows(ISankeyXyPlotView plotView, double scale)
		{
			List<ISankeyXyNodeView> sourceNodes = plotView._getSourceNodeViews().slice().sort((ISankeyXyNodeView x, ISankeyXyNodeView y) => x._getRectangle().top - y._getRectangle().top);
			List<ISankeyXyNodeView> targetNodes = plotView._getTargetNodeViews().slice().sort((ISankeyXyNodeView x, ISankeyXyNodeView y) => x._getRectangle().top - y._getRectangle().top);
			foreach (ISankeyXyNodeView nodeView in plotView._nodeViews)
			{
				IRectangle rectangle = nodeView._getRectangle();
				List<ISankeyXyFlowView> incomes = this.SortFlows(nodeView._incomes, true, sourceNodes);
				double incomeOffset = 0.0;
				foreach (ISankeyXyFlowView income in incomes)
				{
					income._setEnd(new Point(rectangle.left, rectangle.top + incomeOffset + scale * income._getShowWeight() / 2.0));
					incomeOffset += scale * income._getShowWeight();
				}
				List<ISankeyXyFlowView> outcomes = this.SortFlows(nodeView._outcomes, false, targetNodes);
				double outcomeOffset = 0.0;
				foreach (ISankeyXyFlowView outcome in outcomes)
				{
					outcome._setStart(new Point(rectangle.right, rectangle.top + outcomeOffset + scale * outcome._getShowWeight() / 2.0));
					outcomeOffset += scale * outcome._getShowWeight();
				}
			}
		}

		/// <summary>
		/// Centers the layer on the vertical span of incoming flows whose start point is already
		/// set, clamped to keep the layer inside the area. For example, a span of 40..120 gives 80;
		/// with layerHeight 200 and top 0, 80 - 100 &lt; 0 returns 100.
		/// </summary>
		private double GetLayerCenter(SankeyXyNodeCollection layer, double layerHeight, IRectangle area)
		{
			double? min = null;
			double? max = null;
			foreach (ISankeyXyNodeView nodeView in layer.Nodes)
			{
				foreach (ISankeyXyFlowView flowView in nodeView._incomes)
				{
					IPoint start = flowView._getStart();
					if (start == null)
					{
						continue;
					}
					double flowTop = start.y - flowView._getCurveWidth() / 2.0;
					double flowBottom = flowTop + flowView._getCurveWidth();
					if (!min.HasValue || flowTop < min)
					{
						min = flowTop;
					}
					if (!max.HasValue || flowBottom > max)
					{
						max = flowBottom;
					}
				}
			}
			// If no incoming flow has a start point yet, as in the first layer, the layer is
			// centered in the area.
			if (!min.HasValue || !max.HasValue)
			{
				return area.center.y;
			}
			double center = ((double)min + (double)max) / 2.0;
			if (center - layerHeight / 2.0 < area.top)
			{
				return area.top + layerHeight / 2.0;
			}
			if (center + layerHeight / 2.0 > area.bottom)
			{
				return area.bottom - layerHeight / 2.0;
			}
			return center;
		}

		private double GetNodeWidth(ISankeyXyPlotDefinition definition)
		{
			return definition._nodeWidth;
		}

		private double GetNodeGap(ISankeyXyPlotDefinition definition)
		{
			return definition._nodeGap;
		}

		/// <summary>
		/// Sorts a copy, so the node's own list is left unchanged. For outgoing flows, those with a
		/// null target go after those with one.
		/// </summary>
		private List<ISankeyXyFlowView> SortFlows(List<ISankeyXyFlowView> flows, bool bySource, List<ISankeyXyNodeView> orderedNodes)
		{
			if (flows.Count < 2)
			{
				return flows;
			}
			List<ISankeyXyFlowView> list = flows.slice();
			if (bySource)
			{
				list.sort((ISankeyXyFlowView x, ISankeyXyFlowView y) => orderedNodes.indexOf(x._source) - orderedNodes.indexOf(y._source));
			}
			else
			{
				list.sort((ISankeyXyFlowView x, ISankeyXyFlowView y) =>
				{
					if (x._target != null)
					{
						if (y._target != null)
						{
							return orderedNodes.indexOf(x._target) - orderedNodes.indexOf(y._target);
						}
						return -1;
					}
					return 1;
				});
			}
			return list;
		}

		/// <summary>
		/// A shared instance, created once by the static constructor.
		/// </summary>
		public static readonly _SankeyXyPlotViewLayouter _defaultLayouter;

		public void _layout(IRender render, IRenderContext context, ISankeyXyPlotView plotView)
		{
			IRectangle rectangle = plotView._rectangle();
			List<SankeyXyNodeCollection> layers = this.BuildLayers(plotView);
			double nodeWidth = this.GetNodeWidth(plotView._sankeyPlotDefinition());
			// Splits the leftover width evenly between adjacent columns, rounded down. For
			// example, width 500, 3 layers and nodeWidth 20 give floor(440 / 2) = 220.
			double layerGap = TypeScript.Math.floor((rectangle.width - layers.Count * nodeWidth) / (layers.Count - 1));
			double nodeGap = this.GetNodeGap(plotView._sankeyPlotDefinition());
			double scale = this.ComputeScale(layers, rectangle.height, nodeGap);
			foreach (ISankeyXyFlowView flowView in plotView._flowViews)
			{
				// Uses the same scale as node heights, so a flow's thickness matches its band on
				// each node.
				flowView._setCurveWidth(flowView._getShowWeight() * scale);
			}
			if (layers.Count > 0)
			{
				this.LayoutNodes(render, context, rectangle, layers, scale, nodeGap, nodeWidth, layerGap);
				this.AlignFlows(plotView, scale);
			}
		}

		static _SankeyXyPlotViewLayouter()
		{
			_defaultLayouter = new _SankeyXyPlotViewLayouter();
		}
	}
}
