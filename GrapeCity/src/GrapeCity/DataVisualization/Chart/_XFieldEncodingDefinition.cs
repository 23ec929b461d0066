/*
 * Encodes a single data field as the x dimension of a plot. The plot, sort and null-exclusion
 * settings pass through to the base class. The encoding is identified and labelled by its field,
 * and it equals another x field encoding when the base settings and the field definitions both
 * match.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _XFieldEncodingDefinition : _ValueEncodingDefinition, IXFieldEncodingDefinition
    {
        private readonly IDataFieldDefinition _xFieldEncodingDefinition_xfield;

        public _XFieldEncodingDefinition(
            IPlotDefinition plotDefinition,
            IDataFieldDefinition fieldDefinition,
            ISortDefinition sortDefinition,
            bool excludeNulls
        ) : base(
            plotDefinition,
            excludeNulls,
            sortDefinition
        )
        {
            this._xFieldEncodingDefinition_xfield = fieldDefinition;
        }

        public IDataFieldDefinition _getXDataFieldDefinition()
        {
            return this._xFieldEncodingDefinition_xfield;
        }

        public override string _getIdentifier()
        {
            // The identifier is the field's name, so two x encodings on the same field share an
            // identifier even if their sort or null settings differ.
            return this._xFieldEncodingDefinition_xfield._dataField._name;
        }

        public override string _getLabel()
        {
            return this._xFieldEncodingDefinition_xfield._label;
        }

        /// <summary>
        /// Returns no filter even when excludeNulls is set, so this encoding adds no null-excluding
        /// filter of its own.
        /// </summary>
        public override IFilter _getExcludeNullsFilter()
        {
            return default;
        }

        /// <summary>
        /// Reference-equal instances return true at once. Anything that is not an
        /// IXFieldEncodingDefinition is never equal.
        /// </summary>
        public override bool equalsWith(IEncodingDefinition definition)
        {
            if (this == definition)
            {
                return true;
            }
            else if (definition is IXFieldEncodingDefinition)
            {
                var _definition = definition as IXFieldEncodingDefinition;
                if (base.equalsWith(_definition))
                {
                    return this._getXDataFieldDefinition().equalsWith(_definition._getXDataFieldDefinition());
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
