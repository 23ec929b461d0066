namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// _HierarchicalPlotDataBuilder class.
	/// @class
	/// </summary>
	public class _HierarchicalPlotDataBuilder : IPlotDataBuilder
	{
		/// <summary>
		/// _buildPlotData function.
		/// @public
		/// @param plotDefinition 
		/// @param dataSlices 
		/// @return 
		/// </summary>
		public IPlotDataModel _buildPlotData(IPlotDefinition plotDefinition, IDataSlices dataSlices)
		{
			// The model is initialized before it is returned, so callers always receive a ready
			// model.
			var ret = this._createData(plotDefinition,dataSlices);
			ret._initialize();
			return ret;
		}

		/// <summary>
		/// _createData function.
		/// @protected
		/// @param plotDefinition 
		/// @param dataSlices 
		/// @return 
		/// </summary>
		protected IPlotDataModel _createData(IPlotDefinition plotDefinition, IDataSlices dataSlices)
		{
			return new _HierarchicalPlotDataModel(dataSlices,plotDefinition);
		}
	}
}
