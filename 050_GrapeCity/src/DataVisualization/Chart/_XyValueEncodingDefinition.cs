/*
 * Pairs a y data field with the x-field encoding it is plotted against, forming an x-y value
 * encoding for a plot. Identifier and label come from the y field, while the x dimension is
 * reached through the nested x-field encoding. The aggregate is always List.
 */
using GrapeCity.DataVisualization.Chart.Cartesian;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    [Implements(typeof(IXyValueEncodingDefinition))]
    public class _XyValueEncodingDefinition : _ValueEncodingDefinition, IXyValueEncodingDefinition
    {
        readonly IXFieldEncodingDefinition _dimensionDefinition;
        readonly IDataFieldDefinition _fieldDefinition;

        public _XyValueEncodingDefinition(IPlotDefinition plotDefinition,
            IXFieldEncodingDefinition dimensionDefinition, IDataFieldDefinition fieldDefinition,
            ISortDefinition sortDefinition, bool excludeNulls) : base(plotDefinition, excludeNulls, sortDefinition)
        {
            _dimensionDefinition = dimensionDefinition;
            _fieldDefinition = fieldDefinition;
        }

        public IDataFieldDefinition _getDataFieldDefinition()
        {
            return _fieldDefinition;
        }

        public IXFieldEncodingDefinition _getXFieldEncodingDefinition()
        {
            return _dimensionDefinition;
        }

        /// <summary>
        /// This is constant for every instance, so the aggregate check in equalsWith can only fail
        /// against another implementation of the interface.
        /// </summary>
        public Aggregate _getAggregate()
        {
            return Aggregate.List;
        }

        /// <summary>
        /// Only the y field's name forms the identifier; the x field plays no part in it.
        /// </summary>
        public override string _getIdentifier()
        {
            return _fieldDefinition._dataField._name;
        }

        public override string _getLabel()
        {
            return _fieldDefinition._label;
        }

        /// <summary>
        /// Checks run in order: same reference, aggregate, y field definition, base comparison,
        /// then the nested x-field encodings. The first mismatch returns false, and the x
        /// comparison runs only when all earlier checks pass.
        /// </summary>
        public override bool equalsWith(IEncodingDefinition definition)
        {
            if (this == definition)
            {
                return true;
            }
            else if (definition is IXyValueEncodingDefinition)
            {
                var value = (IXyValueEncodingDefinition)definition;
                if (_getAggregate() != value._getAggregate())
                {
                    return false;
                }
                else if (!_getDataFieldDefinition().equalsWith(value._getDataFieldDefinition()))
                {
                    return false;
                }
                else if (base.equalsWith(definition))
                {
                    return _getXFieldEncodingDefinition().equalsWith(value._getXFieldEncodingDefinition());
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
    }
}
