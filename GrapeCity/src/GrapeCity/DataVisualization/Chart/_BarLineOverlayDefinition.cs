/*
 * Defines the bar-line overlay, which builds its view only for bar cartesian plots with category
 * data. Any other overlay type or plot gets null, so no view is produced for them.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <exclude/>
    public class _BarLineOverlayDefinition : _BaseOverlayDefinition<IBarLineOverlayOption>, IBarLineOverlayDefinition
    {
        /// <summary>
        /// The display value comes from option.display, with OverlayDisplay.Front passed as the
        /// default. The option must be non-null because its display is read before the base
        /// constructor runs.
        /// </summary>
        public _BarLineOverlayDefinition(IPlotDefinition plotDefinition, IBarLineOverlayOption option)
            : base(plotDefinition, option, _NativeExtension._toNonNullEnum(option.display, OverlayDisplay.Front))
        {
        }

        public override IOverlayView _buildOverlayView(IPlotView plotView)
        {
            // All of these must hold: the type is exactly "BarLine" (case-sensitive), the plot
            // view is cartesian and bar, and its data model is category-based.
            if (_option.type == "BarLine" && plotView is ICartesianPlotView
                && plotView is IBarCartesianPlotView barPlotView && barPlotView._getCartesianPlotDataModel() is ICartesianCategoryPlotDataModel)
            {
                return new _BarLineCartesianOverlayView(barPlotView, this);
            }
            return null;
        }
    }
}
