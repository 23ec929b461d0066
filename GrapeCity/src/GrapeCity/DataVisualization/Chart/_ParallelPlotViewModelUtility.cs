/*
 * Casts a view model to a parallel series or point model, returning null unless queryInterface
 * reports that interface by name.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public class _ParallelPlotViewModelUtility
	{
		public static IParallelSeriesModel _toParallelSeriesModel(IViewModel model)
		{
			if (model.queryInterface("IParallelSeriesModel") != null)
			{
				return model as IParallelSeriesModel;
			}
			return null;
		}

		public static IParallelPointModel _toParallelPointModel(IViewModel model)
		{
			if (model.queryInterface("IParallelPointModel") != null)
			{
				return model as IParallelPointModel;
			}
			return null;
		}
	}
}
