/*
 * Describes an encoding that applies an aggregate to one data field within a plot, and decides
 * whether two such encodings are equivalent by checking the plot first, then the type, then the
 * aggregate kind, then the field definition.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _AggregateContentEncodingDefinition : _EncodingDefinition, IAggregateContentEncodingDefinition
    {
        public _AggregateContentEncodingDefinition(IPlotDefinition plotDefinition, IDataFieldDefinition dataFieldDefinition, GrapeCity.DataVisualization.Options.Aggregate aggregate)
            : base(plotDefinition)
        {
            _dataFieldDefinition = dataFieldDefinition;
            _aggregate = aggregate;
        }

        public IDataFieldDefinition _dataFieldDefinition { get; private set; }

        public GrapeCity.DataVisualization.Options.Aggregate _aggregate { get; private set; }

        public override bool equalsWith(IEncodingDefinition definition)
        {
            if (!base.equalsWith(definition))
            {
                return false;
            }
            if (!(definition is IAggregateContentEncodingDefinition))
            {
                return false;
            }
            IAggregateContentEncodingDefinition aggregateContentEncodingDefinition = definition as IAggregateContentEncodingDefinition;
            if (_aggregate != aggregateContentEncodingDefinition._aggregate)
            {
                return false;
            }
            // The field check uses the field definition's own equalsWith, which weighs format and
            // underlying field but not label, so two encodings that differ only in label compare
            // equal.
            return _dataFieldDefinition.equalsWith(aggregateContentEncodingDefinition._dataFieldDefinition);
        }
    }
}
