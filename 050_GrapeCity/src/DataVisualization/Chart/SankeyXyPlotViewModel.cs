/*
 * Turns a Sankey flow data model into node and flow views for an xy Sankey plot, and supplies the
 * builder that creates such a plot. The constructor first checks that the flows form an acyclic
 * graph: it indexes each distinct node value, adds an edge for each flow that has both ends, and
 * throws a cyclic-data error if the matrix's topological ordering fails. It then walks the flows
 * again, reusing or creating one node view per value. Flows with a usable target become flow views
 * linked to both nodes; the rest become drop-off views linked to their source only. Layout runs
 * the base layout first and then hands this view to the default xy layouter.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// Represents an implementation of a Sankey xy plot view.
	/// </summary>
	public class _SankeyXyPlotView<TOwnerView> : _SankeyPlotView<TOwnerView, ISankeyXyPlotDefinition, ISankeyXyNodeView, ISankeyXyFlowView>, ISankeyXyPlotView where TOwnerView : IPlotListLayoutView
	{
		public _SankeyXyPlotView(TOwnerView layoutView, ISankeyXyPlotDefinition definition, ISankeyPlotDataModel plotData)
			:
			base(layoutView, definition, plotData)
		{
			this._dropOffPointStyleBuilder = new _SankeyDropOffPointStyleBuilder(false, null);
			this._sourceNodeViews = new List<ISankeyXyNodeView>();
			this._targetNodeViews = new List<ISankeyXyNodeView>();

			// Validation runs before any view is built, so cyclic data throws without leaving
			// partial node or flow lists.
			this._validateFlows(plotData._flows);

			this._buildViews(plotData);
		}
		/// <summary>
		/// Every node that starts a flow or drop-off, once each; these are the same instances held
		/// in the shared node view list, and a node may also appear in the target list.
		/// </summary>
		private readonly List<ISankeyXyNodeView> _sourceNodeViews;
		/// <summary>
		/// Every node that ends a flow view; drop-offs never add to it.
		/// </summary>
		private readonly List<ISankeyXyNodeView> _targetNodeViews;
		private readonly IPointStyleBuilder _dropOffPointStyleBuilder;

		/// <summary>
		/// Returns the Sankey xy plot definition.
		/// </summary>
		public ISankeyXyPlotDefinition _sankeyPlotDefinition()
		{
			return _definition;
		}

		/// <summary>
		/// Returns the list of source node views.
		/// </summary>
		public List<ISankeyXyNodeView> _getSourceNodeViews()
		{
			return this._sourceNodeViews;
		}

		/// <summary>
		/// Returns the list of target node views.
		/// </summary>
		public List<ISankeyXyNodeView> _getTargetNodeViews()
		{
			return this._targetNodeViews;
		}

		public override ISankeyPlotDefinition _getSankeyPlotDefinition()
		{
			return this._definition;
		}

		/// <summary>
		/// Visits node views in the order their values first appear in the flows.
		/// </summary>
		public override void _traverseNodeViews<TContext>(ITraverseViewCallBack<ISankeyNodeView, TContext> callback, TContext context)
		{
			foreach (var nodeView in this._nodeViews)
			{
				callback(nodeView, context);
			}
		}

		public override void _traverseFlowViews<TContext>(ITraverseViewCallBack<ISankeyFlowView, TContext> callback, TContext context)
		{
			foreach (var flowView in this._flowViews)
			{
				callback(flowView, context);
			}
		}

		/// <summary>
		/// The base layout runs first, then the default layouter positions this view's content.
		/// </summary>
		protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
		{
			base._layoutContent(render, rectangle, context);
			_SankeyXyPlotViewLayouter._defaultLayouter._layout(render, context, this);
		}

		private void _validateFlows(List<ISankeyFlowDataModel> flows)
		{
			if (!(this._buildAdjacencyMatrix(flows)._topologicalOrder()))
				throw new RuntimeError(ErrorCode.CyclicDataExisted);
		}

		/// <summary>
		/// A flow's node index is the position of its value in the collected list. Flows with a
		/// missing source or a null or NaN target add no edge. For example, the flows A→B, B→C, C→A
		/// give the edges 0→1, 1→2 and 2→0, which form a cycle, so validation throws.
		/// </summary>
		private _KahnAlgorithmAdjacencyMatrix _buildAdjacencyMatrix(List<ISankeyFlowDataModel> flows)
		{
			var values = this._collectNodeValues(flows);

			var matrix = new _KahnAlgorithmAdjacencyMatrix(values.Count);

			foreach (var flow in flows)
			{
				if (flow._source == null || flow._target == null || _DataValueTypeUtility._isNaN(flow._target))
				{
					continue;
				}
				var sourceIndex = TypeScript.ArrayExtension.indexOf(values, flow._source);
				var targetIndex = TypeScript.ArrayExtension.indexOf(values, flow._target);
				matrix._addEdge(sourceIndex, targetIndex);
			}

			return matrix;
		}

		/// <summary>
		/// Nothing is filtered here, so null sources and null or NaN targets each take one slot in
		/// the matrix size but never receive an edge.
		/// </summary>
		private List<DataValueType> _collectNodeValues(List<ISankeyFlowDataModel> flows)
		{
			var values = new List<DataValueType>();

			foreach (var flow in flows)
			{
				var source = flow._source;
				var target = flow._target;

				if (TypeScript.ArrayExtension.indexOf(values, source) < 0)
				{
					TypeScript.ArrayExtension.push(values, source);
				}

				if (TypeScript.ArrayExtension.indexOf(values, target) < 0)
				{
					TypeScript.ArrayExtension.push(values, target);
				}
			}

			return values;
		}

		private void _buildViews(ISankeyPlotDataModel plotData)
		{
			foreach (var _data in plotData._flows)
			{
				// A flow without a source produces no view at all.
				if (_data._source == null)
				{
					continue;
				}
				else if (_data._target != null && !_DataValueTypeUtility._isNaN(_data._target))
				{
					// Both ends are resolved by value, so repeated values share one node view and
					// collect all of its incoming and outgoing flows.
					var source = this._getOrCreateNodeView(this._nodeViews, _data._source);
					var target = this._getOrCreateNodeView(this._nodeViews, _data._target);

					var flowView = new _SankeyXyFlowView(this, _data, source, target, this._sankeyFlowPointStyleBuilder);

					TypeScript.ArrayExtension.push(source._outcomes, flowView);
					TypeScript.ArrayExtension.push(target._incomes, flowView);
					TypeScript.ArrayExtension.push(this._flowViews, flowView);

					this._addNodeView(source, this._sourceNodeViews);
					this._addNodeView(target, this._targetNodeViews);
				}
				else
				{
					// The target is null or NaN, so the flow becomes a drop-off attached only to
					// its source.
					var source = this._getOrCreateNodeView(this._nodeViews, _data._source);

					var dropOffView = new _SankeyDropOffView(this, _data, source, this._dropOffPointStyleBuilder);

					TypeScript.ArrayExtension.push(source._outcomes, dropOffView);
					TypeScript.ArrayExtension.push(this._flowViews, dropOffView);

					this._addNodeView(source, this._sourceNodeViews);

				}
			}


			// Flow views are appended before node views, so in the visual list every flow comes
			// ahead of every node.
			TypeScript.ArrayExtension.push<IView>(this._visualViews, TypeScript.ArrayExtension.toArray(TypeScript.ArrayExtension.asArray(this._flowViews)));
			TypeScript.ArrayExtension.push<IView>(this._visualViews, TypeScript.ArrayExtension.toArray(TypeScript.ArrayExtension.asArray(this._nodeViews)));
		}


		/// <summary>
		/// Does a linear search using the data-value equality comparer. If no node view matches, it
		/// creates one and appends it to the given list, so the same value always returns the same
		/// instance.
		/// </summary>
		private ISankeyXyNodeView _getOrCreateNodeView(List<ISankeyXyNodeView> nodeViews, DataValueType value)
		{
			ISankeyXyNodeView result = null;

			foreach (var _sankeyNodeView in nodeViews)
			{
				if (((IEqualityComparer<DataValueType>)_DataValueTypeEqualityComparer._dataValueTypeEqualityComparer)._equalsWith(_sankeyNodeView._value, value))
				{
					result = _sankeyNodeView;
					break;
				}
			}

			if (result == null)
			{
				result = new _SankeyXyNodeView(this, value, this._sankeyNodeStyleBuilder);
				TypeScript.ArrayExtension.push(nodeViews, result);
			}

			return result;
		}

		/// <summary>
		/// Removes repeats by the view instance, which works because _getOrCreateNodeView returns
		/// one instance per value.
		/// </summary>
		private void _addNodeView(ISankeyXyNodeView nodeView, List<ISankeyXyNodeView> nodeViews)
		{
			if (TypeScript.ArrayExtension.indexOf(nodeViews, nodeView) < 0)
			{
				TypeScript.ArrayExtension.push(nodeViews, nodeView);
			}
		}

		protected override void _prepareDataLabelOverlay()
		{
			base._prepareDataLabelOverlay();

			// The node label overlay is added after the base overlays, and only when the
			// definition provides one.
			var overlayDefinition = this._getSankeyPlotDefinition()._nodeLabelOverlayDefinition;

			if (overlayDefinition == null)
				return;

			TypeScript.ArrayExtension.push(this._getOverlayViews(), new _SankeyNodeLabelOverlayView<ISankeyXyPlotView>(this, overlayDefinition, new _PointStyleBuilder()));
		}
	}

	/// <summary>
	/// Represents an implementation of a Sankey xy plot view builder.
	/// </summary>
	public class _SankeyXyPlotViewBuilder : IPlotViewBuilder
	{
		/// <summary>
		/// Represents the default Sankey xy plot view builder.
		/// </summary>
		public static readonly _SankeyXyPlotViewBuilder _defaultBuilder = new _SankeyXyPlotViewBuilder();

		/// <summary>
		/// Builds the plot view.
		/// </summary>
		/// <param name="layoutView">The layout view that contains this plot view.</param>
		/// <param name="plotDefinition">The definition of the plot view.</param>
		/// <param name="plotData">The data source of the plot view.</param>
		public IPlotView _buildPlotView(IPlotListLayoutView layoutView, IPlotDefinition plotDefinition, IPlotDataModel plotData)
		{
			// Returns null for any definition that is not an xy Sankey definition.
			if (plotDefinition is ISankeyPlotDefinition)
			{
				if (plotDefinition is ISankeyXyPlotDefinition)
				{
					return new _SankeyXyPlotView<IPlotListLayoutView>(layoutView, plotDefinition as ISankeyXyPlotDefinition, plotData as ISankeyPlotDataModel);
				}
			}
			return null;
		}
	}
}
