/*
 * Converts a view model to one of four chart interfaces, each in two steps. The model is first
 * asked through queryInterface whether it offers the interface, by its simple name, and only then
 * cast with as. Either a null answer from queryInterface or a failed cast gives null.
 */
using DC = GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// 图形模型和视图模型工具。
    /// </summary>
    public class _PlotViewModelUtility
    {
        /// <summary>
        /// 转换为<see cref="IPlotModel"/>。
        /// </summary>
        /// <param name="model">模型。</param>
        /// <returns>图形模型。</returns>
        static public IPlotModel _toPlotModel(IViewModel model)
        {
            // nameof yields the plain name "IPlotModel"; a null model throws here because it is
            // dereferenced.
            if (model.queryInterface(nameof(IPlotModel)) == null)
                return null;
            // Even after a non-null answer, the cast needs the model object itself to implement
            // the interface; whatever object queryInterface returned is not used.
            IPlotModel r = model as IPlotModel;
            return r;
        }

        /// <summary>
        /// 转换为<see cref="IPlotView"/>。
        /// </summary>
        /// <param name="model">模型。</param>
        /// <returns>图形视图。</returns>
        static public IPlotView _toPlotView(IViewModel model)
        {
            if (model.queryInterface(nameof(IPlotView)) == null)
                return null;
            IPlotView r = model as IPlotView;
            return r;
        }

        /// <summary>
        /// 转换为<see cref="ISeriesView"/>。
        /// </summary>
        /// <param name="model">模型。</param>
        /// <returns>系列视图。</returns>
        static public ISeriesView _toSeriesView(IViewModel model)
        {
            if (model.queryInterface(nameof(ISeriesView)) == null)
                return null;
            ISeriesView r = model as ISeriesView;
            return r;
        }

        /// <summary>
        /// 转换为<see cref="IPointView"/>。
        /// </summary>
        /// <param name="model">模型。</param>
        /// <returns>标记点视图。</returns>
        static public IPointView _toPointView(IViewModel model)
        {
            if (model.queryInterface(nameof(IPointView)) == null)
                return null;
            IPointView r = model as IPointView;
            return r;
        }
    }
}
