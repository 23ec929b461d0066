/*
 * Base encoding tied to a plot definition. Two encodings are equal when they are the same object
 * or refer to the very same plot instance.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _EncodingDefinition : IEncodingDefinition
    {
        public _EncodingDefinition(IPlotDefinition plotDefinition)
        {
            _plotDefinition = plotDefinition;
        }

        public IPlotDefinition _plotDefinition { get; set; }

        public virtual bool equalsWith(IEncodingDefinition definition)
        {
            if (((object)this) == definition)
            {
                return true;
            }
            return ((object)_plotDefinition) == definition._plotDefinition;
        }
    }
}
