/*
 * Converts a generic view model to a plot model, plot view, series view or point view, using
 * queryInterface as the gate. Each method returns null when the model does not answer to the
 * interface name, and otherwise casts it with as.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _PlotViewModelUtility
    {
        public static IPlotModel _toPlotModel(IViewModel model)
        {
            // A null model throws here rather than returning null, because queryInterface is
            // called on it directly.
            if (model.queryInterface("IPlotModel") == null)
            {
                return null;
            }
            // If queryInterface answers but the object does not implement IPlotModel, the as cast
            // still yields null.
            return model as IPlotModel;
        }

        public static IPlotView _toPlotView(IViewModel model)
        {
            if (model.queryInterface("IPlotView") == null)
            {
                return null;
            }
            return model as IPlotView;
        }

        public static ISeriesView _toSeriesView(IViewModel model)
        {
            if (model.queryInterface("ISeriesView") == null)
            {
                return null;
            }
            return model as ISeriesView;
        }

        public static IPointView _toPointView(IViewModel model)
        {
            if (model.queryInterface("IPointView") == null)
            {
                return null;
            }
            return model as IPointView;
        }
    }
}
