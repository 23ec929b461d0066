/*
 * Encodes a y value field paired with an x dimension encoding. Its identity and label come from
 * the value field, and its aggregate is fixed at List. Equality compares the base settings, the
 * value field, the aggregate and finally the nested x encoding.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _XyValueEncodingDefinition : _ValueEncodingDefinition, IXyValueEncodingDefinition
    {
        private readonly IXFieldEncodingDefinition _xyValueEncodingDefinition_dimension;
        private readonly IDataFieldDefinition _xyValueEncodingDefinition_valueField;

        public _XyValueEncodingDefinition(
            IPlotDefinition plotDefinition,
            IXFieldEncodingDefinition dimensionDefinition,
            IDataFieldDefinition fieldDefinition,
            ISortDefinition sortDefinition,
            bool excludeNulls
        ) : base(
            plotDefinition,
            excludeNulls,
            sortDefinition
        )
        {
            this._xyValueEncodingDefinition_dimension = dimensionDefinition;
            this._xyValueEncodingDefinition_valueField = fieldDefinition;
        }

        public IDataFieldDefinition _getDataFieldDefinition()
        {
            return this._xyValueEncodingDefinition_valueField;
        }

        public IXFieldEncodingDefinition _getXFieldEncodingDefinition()
        {
            return this._xyValueEncodingDefinition_dimension;
        }

        /// <summary>
        /// Fixed at List whatever the options say. Equality still compares it, so this encoding
        /// never equals another IXyValueEncodingDefinition that reports a different aggregate.
        /// </summary>
        public GrapeCity.DataVisualization.Options.Aggregate _getAggregate()
        {
            return GrapeCity.DataVisualization.Options.Aggregate.List;
        }

        public override string _getIdentifier()
        {
            // The identifier uses the value (y) field's name, not the x field's. Two encodings
            // with the same y field but different x fields therefore share an identifier, while
            // equalsWith still tells them apart.
            return this._xyValueEncodingDefinition_valueField._dataField._name;
        }

        public override string _getLabel()
        {
            return this._xyValueEncodingDefinition_valueField._label;
        }

        public override bool equalsWith(
            IEncodingDefinition definition
        )
        {
            if (this == definition)
            {
                return true;
            }
            else if (definition is IXyValueEncodingDefinition)
            {
                var _definition = definition as IXyValueEncodingDefinition;
                if (base.equalsWith(_definition))
                {
                    // Checks stop at the first mismatch: base settings, then value field, then
                    // aggregate, then the x encoding. The x encoding's own equalsWith compares its
                    // field and its base settings.
                    if (!this._getDataFieldDefinition().equalsWith(_definition._getDataFieldDefinition()))
                    {
                        return false;
                    }

                    if (this._getAggregate() != _definition._getAggregate())
                    {
                        return false;
                    }

                    return this._getXFieldEncodingDefinition().equalsWith(_definition._getXFieldEncodingDefinition());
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
