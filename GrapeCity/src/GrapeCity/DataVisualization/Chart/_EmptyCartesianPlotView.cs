namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Represents an empty cartesian plot view.
    /// </summary>
    public class _EmptyCartesianPlotView : _BaseCartesianPlotView<IPlotListLayoutView, ICartesianGroupView, ICartesianSeriesView, ICartesianPointView>
    {
        /// <summary>
        /// Create a default empty scatter plot view which holds the information needed by a
        /// renderer to draw the corresponding data.
        /// </summary>
        /// <param name="layoutView">The layout view where this plot view belongs to.</param>
        /// <param name="definition">The empty scatter plot definition.</param>
        /// <param name="plotData">The empty scatter plot data model.</param>
        public _EmptyCartesianPlotView(IPlotListLayoutView layoutView, ICartesianPlotDefinition definition, ICartesianPlotDataModel plotData) :
            base(layoutView, definition, plotData)
        {
        }

        /// <inheritdoc/>
        protected override ICartesianGroupView _createCartesianGroupView(ICartesianGroupDataModel data)
        {
            // Returning null means this view creates no group views, so an empty plot has no
            // series or points to draw.
            return null;
        }
    }
}
