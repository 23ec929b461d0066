/*
 * Provides a legend item for a hierarchical data point, identified by its path of names. The
 * item's key joins that path with hyphens. Its related point views are the hierarchical views
 * matched by the base class, each expanded to include all of its descendants.
 */
namespace GrapeCity.DataVisualization.Chart
{
	using System.Numerics;
	using System.Collections.Generic;
	using GrapeCity.DataVisualization.TypeScript;
	using GrapeCity.DataVisualization.Options;

	public class _ItemizedHierarchicalPointLegendItemDataModel : _ItemizedPointLegendItemDataModel
	{
		public List<string> _path
		{
			private set;
			get;
		}

		/// <summary>
		/// _ItemizedHierarchicalPointLegendItemDataModel constructor.
		/// @param legend 
		/// @param key 
		/// @param title 
		/// @param path 
		/// @param stringFormatting 
		/// </summary>
		public _ItemizedHierarchicalPointLegendItemDataModel(_HierarchicalDataPointItemizedLegendDataModel legend, string key, string title, List<string> path, IStringFormatting stringFormatting) : base(legend, title, stringFormatting)
		{
			// A slice of the given path is stored, and the key is always derived from this stored
			// list.
			this._path = GrapeCity.DataVisualization.TypeScript.ArrayExtension.slice(path);
		}

		/// <summary>
		/// _ItemizedHierarchicalPointLegendItemDataModel._dataPointKey 
		/// @return 
		/// </summary>
		/// <returns></returns>
		public override DataValueType _dataPointKey()
		{
			return _ItemizedHierarchicalPointLegendItemDataModel._generateKey(this._path);
		}

		/// <summary>
		/// _ItemizedHierarchicalPointLegendItemDataModel._generateKey 
		/// @param path 
		/// @return 
		/// </summary>
		/// <returns></returns>
		public static DataValueType _generateKey(List<string> path)
		{
			// Example: the path ["Europe", "France"] gives the key "Europe-France", and an empty
			// path gives an empty string.
			return (DataValueType)ArrayExtension.join(path, "-");
		}

		/// <summary>
		/// _ItemizedHierarchicalPointLegendItemDataModel.traverseVisibleParentHierarchicalPointView 
		/// @param pointView 
		/// @param callBack 
		/// @param context 
		/// </summary>
		private void traverseVisibleParentHierarchicalPointView<T>(IHierarchicalPointView pointView, ITraverseViewCallBack<IHierarchicalPointView, T> callBack, T context)
		{
			// Each node is passed to the callback before its children, so the traversal is depth
			// first and pre-order. Every descendant is reached, with recursion depth equal to the
			// tree depth.
			callBack(pointView, context);
			foreach (var childPointView in pointView._children)
			{
				this.traverseVisibleParentHierarchicalPointView(childPointView, callBack, context);
			}
		}

		/// <summary>
		/// _ItemizedHierarchicalPointLegendItemDataModel._getRelatedPointViews 
		/// @param plotAreaView 
		/// @return 
		/// </summary>
		/// <returns></returns>
		public override List<IPointView> _getRelatedPointViews(IPlotAreaView plotAreaView)
		{
			var ret = new List<IPointView>();
			var pointViews =base._getRelatedPointViews(plotAreaView);
			foreach (var pointView in pointViews)
			{
				if(pointView is IHierarchicalPointView)
				{
					// Point views that are not hierarchical are left out of the result. The null
					// context is ignored by the callback, which only appends each visited view to
					// ret.
					this.traverseVisibleParentHierarchicalPointView<ITraverseContext>(pointView as IHierarchicalPointView, new ITraverseViewCallBack<IHierarchicalPointView,ITraverseContext>(
						(pointView1, context) => 
						{
							ret.Add(pointView1);
						}
					)
					,null);
				}
			}
			return ret;
		}
	}
}
