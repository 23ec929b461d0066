/*
 * Converts a view model to a hierarchical point model, returning null unless the model's
 * queryInterface reports that interface.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _HierarchicalViewModelUtility {
		public static IHierarchicalPointModel _toHierarchicalPointModel(IViewModel model)
		{
		    if(model.queryInterface("IHierarchicalPointModel") == null) {
		        return null;
		    }
			return model as IHierarchicalPointModel;
		}
	}
}
