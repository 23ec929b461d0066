/*
 * Casts a view model to IHierarchicalPointModel only when its queryInterface reports that
 * interface, otherwise returns null.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public class _HierarchicalViewModelUtility
	{
		public static IHierarchicalPointModel _toHierarchicalPointModel(IViewModel model)
		{
			if(model.queryInterface("IHierarchicalPointModel")==null)
			{
				return null;
			}
			return model as IHierarchicalPointModel;
		}
	}
}
