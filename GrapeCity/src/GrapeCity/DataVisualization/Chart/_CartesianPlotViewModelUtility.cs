/*
 * Converts a generic view model to a cartesian series or point model, returning null unless the
 * model's queryInterface lookup reports the named interface.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianPlotViewModelUtility
    {
        public static ICartesianSeriesModel _toCartesianSeriesModel(IViewModel model)
        {
            // The string lookup gates the cast, so the as-cast runs only when the lookup returns
            // non-null.
            if (model.queryInterface("ICartesianSeriesModel") == null)
            {
                return null;
            }

            return model as ICartesianSeriesModel;
        }

        public static ICartesianPointModel _toCartesianPointModel(IViewModel model)
        {
            if (model.queryInterface("ICartesianPointModel") == null)
            {
                return null;
            }

            return model as ICartesianPointModel;
        }
    }
}
