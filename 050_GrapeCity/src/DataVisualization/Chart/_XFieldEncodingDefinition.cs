/*
 * Wraps one data field definition as the x-dimension encoding of a plot. Its identifier comes from
 * the field's name and its label from the field definition. The null-exclusion flag and sort
 * definition are handed to the base value encoding.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    [Implements(typeof(IXFieldEncodingDefinition))]
    public class _XFieldEncodingDefinition : _ValueEncodingDefinition, IXFieldEncodingDefinition
    {
        readonly IDataFieldDefinition _fieldDefinition;

        public _XFieldEncodingDefinition(IPlotDefinition plotDefinition, IDataFieldDefinition fieldDefinition,
            ISortDefinition sortDefinition, bool excludeNulls)
            : base(plotDefinition, excludeNulls, sortDefinition)
        {
            _fieldDefinition = fieldDefinition;
        }

        public IDataFieldDefinition _getXDataFieldDefinition()
        {
            return _fieldDefinition;
        }

        public override string _getIdentifier()
        {
            return _fieldDefinition._dataField._name;
        }

        public override string _getLabel()
        {
            return _fieldDefinition._label;
        }

        /// <summary>
        /// Returns no filter even when excludeNulls is set, so this encoding itself filters
        /// nothing.
        /// </summary>
        public override IFilter _getExcludeNullsFilter()
        {
            return null;
        }

        /// <summary>
        /// Two x encodings are equal when their field definitions match and the base comparison
        /// agrees. The field check runs first, so base.equalsWith is skipped on a field mismatch.
        /// An encoding that is not an x-field encoding is never equal.
        /// </summary>
        public override bool equalsWith(IEncodingDefinition definition)
        {
            if (this == definition)
            {
                return true;
            }
            else if (definition is IXFieldEncodingDefinition)
            {
                var value = (IXFieldEncodingDefinition)definition;
                if (!_getXDataFieldDefinition().equalsWith(value._getXDataFieldDefinition()))
                {
                    return false;
                }
                else if (!base.equalsWith(definition))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return false;
            }
        }
    }
}
