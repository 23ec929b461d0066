/*
 * Base encoding tied to a plot definition. Two encodings are equal when they are the same object
 * or refer to the same plot definition object.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _EncodingDefinition : IEncodingDefinition
    {
        public IPlotDefinition _plotDefinition { get; set; }

        public _EncodingDefinition(IPlotDefinition plotDefinition)
        {
            this._plotDefinition = plotDefinition;
        }

        public virtual bool equalsWith(IEncodingDefinition definition)
        {
            if(this == definition)
            {
                return true;
            }
            return this._plotDefinition == definition._plotDefinition;
        }
    }
}
