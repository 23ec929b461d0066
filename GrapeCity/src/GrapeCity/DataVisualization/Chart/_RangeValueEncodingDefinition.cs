/*
 * Base for range encodings that pair a lower and an upper field definition. It builds the
 * identifier and the label by joining the two bounds with a hyphen, and extends equality to
 * compare both bounds. It passes a null sort definition to its base, so range encodings built here
 * carry no sort.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _RangeValueEncodingDefinition : _ValueEncodingDefinition, IRangeValueEncodingDefinition
    {
        private IDataFieldDefinition _lowerFieldDefinition1;
        private IDataFieldDefinition _upperFieldDefinition1;

        public IDataFieldDefinition _lowerFieldDefinition
        {
            get
            {
                return _lowerFieldDefinition1;
            }
            private set
            {
                _lowerFieldDefinition1 = value;
            }
        }

        public IDataFieldDefinition _upperFieldDefinition
        {
            get
            {
                return this._upperFieldDefinition1;
            }
            private set
            {
                this._upperFieldDefinition1 = value;
            }
        }
        public _RangeValueEncodingDefinition(IPlotDefinition plotDefinition, IDataFieldDefinition lowerFieldDefinition, IDataFieldDefinition upperFieldDefinition, bool excludeNulls) : base(plotDefinition, excludeNulls, null)
        {
            _lowerFieldDefinition = lowerFieldDefinition;
            _upperFieldDefinition = upperFieldDefinition;
        }
        public override string _getIdentifier()
        {
            // For a lower field "start" and an upper field "end" this gives "start-end"; both
            // definitions must be non-null or this throws.
            return _lowerFieldDefinition._dataField._name + "-" + _upperFieldDefinition._dataField._name;
        }

        public override string _getLabel()
        {
            return this._lowerFieldDefinition._label + "-" + this._upperFieldDefinition._label;
        }

        public override bool equalsWith(IEncodingDefinition definition)
        {
            if (this == definition)
            {
                return true;
            }

            // The base check compares excludeNulls and the sort before the bounds are compared.
            if (!base.equalsWith(definition))
            {
                return false;
            }

            var rangeDefinition = definition as IRangeValueEncodingDefinition;

            if (rangeDefinition == null)
            {
                return false;
            }

            // Bounds are compared position by position, so swapping lower and upper makes two
            // ranges unequal.
            return this._lowerFieldDefinition.equalsWith(rangeDefinition._lowerFieldDefinition) &&
                this._upperFieldDefinition.equalsWith(rangeDefinition._upperFieldDefinition);
        }
    }
}
