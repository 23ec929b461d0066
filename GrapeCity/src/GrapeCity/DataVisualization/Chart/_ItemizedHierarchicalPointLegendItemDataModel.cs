/*
 * A legend item for one node of a hierarchy, identified by its path of names. Its key joins the
 * path with hyphens. Its related point views are the hierarchical point views among the base
 * class's related views, each followed by all its descendants.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public class _ItemizedHierarchicalPointLegendItemDataModel: _ItemizedPointLegendItemDataModel {
		public List<string> _path {get;private set;}
		public _ItemizedHierarchicalPointLegendItemDataModel(_HierarchicalDataPointItemizedLegendDataModel legend, string key, string title, List<string> path, IStringFormatting stringFormatting): base(legend, title, stringFormatting){
			this._path = ArrayExtension.slice(path);
		}

		public override DataValueType _dataPointKey()
		{
			return _generateKey(this._path);
		}

		/// <summary>
		/// For example, the path ["A", "B"] gives the key "A-B".
		/// </summary>
		public static DataValueType _generateKey(List<string> path)
		{
			return ArrayExtension.join(path, "-");
		}

		/// <summary>
		/// Depth-first and pre-order: the callback sees each node before any of its children.
		/// </summary>
		private void Traverse<TContext>(IHierarchicalPointView pointView, ITraverseViewCallBack<IHierarchicalPointView, TContext> callback, TContext context)
		{
			callback.Invoke(pointView, context);
			foreach (var child in pointView._children)
			{
				this.Traverse(child, callback, context);
			}
			return;
		}

		/// <summary>
		/// Base views that are not hierarchical are dropped. The callback is created once and
		/// reused for every traversal, appending into the same list.
		/// </summary>
		public override List<IPointView> _getRelatedPointViews(IPlotAreaView plotAreaView)
		{
			var collector = new PointCollector();
			List<IPointView> basePointViews = base._getRelatedPointViews(plotAreaView);
			collector.Points = new List<IPointView>();
			foreach (var pointView in basePointViews)
			{
				if (pointView is IHierarchicalPointView hierarchicalPointView)
				{
					if (collector.Callback == null)
					{
						collector.Callback = new ITraverseViewCallBack<IHierarchicalPointView, ITraverseContext>(collector.Collect);
					}
					this.Traverse<ITraverseContext>(hierarchicalPointView, collector.Callback, null);
				}
			}
			return collector.Points;
		}

		/// <summary>
		/// Holds the result list that the traversal callback appends each visited point to.
		/// </summary>
		private sealed class PointCollector {
			public List<IPointView> Points;
			public ITraverseViewCallBack<IHierarchicalPointView, ITraverseContext> Callback;

			internal void Collect(IHierarchicalPointView point, ITraverseContext context)
			{
				ArrayExtension.push(this.Points, new IPointView[]{point});
			}
		}
	}
}
