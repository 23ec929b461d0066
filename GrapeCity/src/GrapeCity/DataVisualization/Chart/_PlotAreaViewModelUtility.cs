/*
 * Casts a view model to the plot area model or view interface, returning null when queryInterface
 * reports no support for that interface name.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public class _PlotAreaViewModelUtility
	{
		public static IPlotAreaModel _toPlotAreaModel(IViewModel model)
		{
			if (model.queryInterface("IPlotAreaModel") == null)
			{
				return null;
			}
			return model as IPlotAreaModel;
		}

		public static IPlotAreaView _toPlotAreaView(IViewModel model)
		{
			if (model.queryInterface("IPlotAreaView") == null)
			{
				return null;
			}
			return model as IPlotAreaView;
		}
	}
}
