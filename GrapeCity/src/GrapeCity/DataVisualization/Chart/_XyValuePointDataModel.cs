/*
 * Wraps a chart data point whose value comes from the first entry of its y-value list.
 * _generateValues keeps that entry in _xValue and caches its number in _yValue. _value and
 * _getValue return the cached number, while the value property returns the entry's raw value.
 * _generateItem then records that raw value under the field name of the group's y-value
 * definition.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _XyValuePointDataModel : _ValuePointDataModel, IXyValuePointDataModel
    {
        /// <summary>
        /// Holds the first y-value entry after _generateValues, or null when the list is empty.
        /// </summary>
        private IDimensionValue _xValue;
        /// <summary>
        /// Cached number from _xValue; _generateValues and _setYValue write it.
        /// </summary>
        private double? _yValue;

        public _XyValuePointDataModel(ICartesianPlotDataModel plot,
            ICartesianGroupDataModel group,
            IDataSlices dataSlices,
            IDimensionValue xValue,
            System.Collections.Generic.List<IDimensionValue> yValues,
            IDetailValue detailValue) : base(plot, group, dataSlices, xValue, yValues, detailValue)
        {
        }

        public override double? _value()
        {
            return _yValue;
        }

        public GrapeCity.DataVisualization.Options.DataValueType value
        {
            get
            {
                return _xValue.rawValue;
            }
        }

        public double? _getValue()
        {
            return _yValue;
        }

        /// <summary>
        /// Writes both the cache and the entry, so _value and value stay in step; with no entry
        /// only the cache changes.
        /// </summary>
        public void _setYValue(double? value)
        {
            _yValue = value;
            if (_xValue != null)
            {
                _xValue._updatevalue(value);
            }
        }

        /// <summary>
        /// Unlike _setYValue, leaves _yValue untouched, so _value returns the old number until
        /// values are regenerated.
        /// </summary>
        public void _updateDimensionValue(double? value)
        {
            if (_xValue != null)
            {
                _xValue._updatevalue(value);
            }
        }

        protected override void _generateValues()
        {
            base._generateValues();
            // Only index 0 is read; any further y values are ignored here.
            if (_yValues().Count > 0)
            {
                _xValue = _yValues()[0];
                _yValue = _xValue._value();
            }
            else
            {
                _xValue = null;
                _yValue = null;
            }
        }

        protected override void _generateItem()
        {
            base._generateItem();
            var valueDefinition = _group()._yValueDefinition();
            // Nothing is recorded without both a y definition and an entry; a definition of
            // neither interface leaves fieldName null.
            if (valueDefinition != null && _xValue != null)
            {
                string fieldName = null;
                if (valueDefinition is IAggregateValueEncodingDefinition)
                {
                    fieldName = (valueDefinition as IAggregateValueEncodingDefinition)._getDataFieldDefinition()._dataField._name;
                }
                else if (valueDefinition is IXyValueEncodingDefinition)
                {
                    fieldName = (valueDefinition as IXyValueEncodingDefinition)._getDataFieldDefinition()._dataField._name;
                }
                GetDataValueTypes()[fieldName] = _xValue.rawValue;
            }
        }
    }
}
