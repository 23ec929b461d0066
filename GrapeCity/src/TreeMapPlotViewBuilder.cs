/*
 * Builds a tree map plot view when the definition is a _TreeMapPlotDefinition and the data model
 * is hierarchical, and returns null otherwise, with no axis or field checks.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;


class TreeMapPlotViewBuilder : IPlotViewBuilder {
    public IPlotView _buildPlotView(IPlotListLayoutView layoutView, IPlotDefinition definition, IPlotDataModel dataModel) {
        var plotDefinition = definition;
        if (plotDefinition is _TreeMapPlotDefinition && dataModel is IHierarchicalPlotDataModel) {
            return new _TreeMapPlotView<IPlotListLayoutView>(layoutView, plotDefinition as _TreeMapPlotDefinition, dataModel as IHierarchicalPlotDataModel);
        }

        return null;
    }
}
