namespace GrapeCity.DataVisualization.Chart
{
    public class _ParallelPlotDataBuilder : IPlotDataBuilder
    {
        /// <summary>
        /// Returns null when the definition is not a parallel plot or no data model fits its value
        /// settings; a model is initialized only after it has been created.
        /// </summary>
        public IPlotDataModel _buildPlotData(IPlotDefinition plotDefinition, IDataSlices dataSlices)
        {
            IPlotDataModel plotData = null;

            if (plotDefinition is IParallelPlotDefinition)
            {
                plotData = this._createData((IParallelPlotDefinition)plotDefinition, dataSlices);

                if (plotData is object)
                {
                    plotData._initialize();
                }
            }

            return plotData;
        }

        protected IPlotDataModel _createData(IParallelPlotDefinition plotDefinition, IDataSlices dataSlices)
        {
            // A data model is chosen only when exactly one value definition exists; zero, several
            // or a missing array all yield null.
            IValueEncodingDefinition valueDefinition = plotDefinition._getValueDefinitions() is object &&
                plotDefinition._getValueDefinitions().Length == 1 ? plotDefinition._getValueDefinitions()[0] : null;

            // The value encoding type decides the model: a parallel value encoding builds axes
            // from its fields, while an aggregate encoding also needs a category encoding.
            if (valueDefinition is IParallelValueEncodingDefinition)
            {
                //  data model for parallel chart with one multiple value axis.
                //  it generates polines according to detail and categroy definition.
                return new _ParallelValuePlotDataModel(dataSlices, plotDefinition, (IParallelValueEncodingDefinition)valueDefinition);
            }
            else if (valueDefinition is IAggregateValueEncodingDefinition &&
                plotDefinition._getCategoryEncodingDefinition() is object)
            {
                //  data model for parallel chart with additional aggregate value and usually a category(axis) value.
                //  it generates a plline for each data pointed with a valueaxis
                return new _ParallelCategoryPlotDataModel(dataSlices, plotDefinition, (IAggregateValueEncodingDefinition)valueDefinition, plotDefinition._getCategoryEncodingDefinition());
            }

            // An aggregate encoding with no category encoding, or any other encoding, gives no
            // model.
            return null;
        }
    }
}
