/*
 * Builds plot data for hierarchical plots by creating a _HierarchicalPlotDataModel from the
 * definition and data slices, then initializing it before returning it.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _HierarchicalPlotDataBuilder:IPlotDataBuilder {
		public IPlotDataModel _buildPlotData(IPlotDefinition plotDefinition, IDataSlices dataSlices)
		{
			IPlotDataModel plotData = this._createData(plotDefinition, dataSlices);
			plotData._initialize();
			return plotData;
		}

		protected IPlotDataModel _createData(IPlotDefinition plotDefinition, IDataSlices dataSlices)
		{
			return new _HierarchicalPlotDataModel(dataSlices, plotDefinition);
		}

	}
}
