/*
 * Creates a sunburst plot view only when the definition is a _SunburstPlotDefinition, the data
 * model is hierarchical, the axis mode is Polygonal or Radial, and the detail encoding has field
 * definitions; any failed check returns null.
 */
using System;
using System.Linq;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;


class SunburstPlotViewBuilder : IPlotViewBuilder {
    public IPlotView _buildPlotView(IPlotListLayoutView layoutView, IPlotDefinition definition, IPlotDataModel dataModel) {
        var sunburst = definition as _SunburstPlotDefinition;
        if (sunburst == null || !(dataModel is IHierarchicalPlotDataModel)) {
            return null;
        }

        if (sunburst._plotConfigOption.axisMode != AxisMode.Polygonal && sunburst._plotConfigOption.axisMode != AxisMode.Radial) {
            return null;
        }

        IHierarchicalDetailEncodingDefinition detail = sunburst._detailDefinition();
        // Count <= 1 rejects a detail with a single field, so at least two data fields are
        // required.
        if (detail == null || detail._dataFieldDefinitions == null || detail._dataFieldDefinitions.Count <= 1) {
            return null;
        }

        return new _SunburstPlotView<IPlotListLayoutView>(layoutView, sunburst, dataModel as IHierarchicalPlotDataModel);
    }
}
