/*
 * Represents one point of a cartesian plot that keeps the first of its y dimension values and that
 * value's number. _generateValues fills these two fields from the y values. _generateItem then
 * copies the kept raw value into the point's item under the group's y field name, so it depends on
 * _generateValues having run first. The setters update the kept number and the dimension value
 * together.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System.Collections.Generic;
    using GrapeCity.DataVisualization.TypeScript;
    using GrapeCity.DataVisualization.Options;

    public class _XyValuePointDataModel : _ValuePointDataModel, IXyValuePointDataModel
    {
        public _XyValuePointDataModel(ICartesianPlotDataModel plot, ICartesianGroupDataModel group, IDataSlices dataSlices, IDimensionValue xValue, List<IDimensionValue> yValues, IDetailValue detailValue)
            : base(plot, group, dataSlices, xValue, yValues, detailValue)
        {
        }
        public override double? _value()
        {
            // Returns the same kept number as _getValue, which is null when the point has no y
            // values.
            return this.m_yValue;
        }
        public GrapeCity.DataVisualization.Options.DataValueType value
        {
            get { return this.m_yDimensionValue.rawValue; }
        }
        IDimensionValue m_yDimensionValue;
        double? m_yValue;
        public double? _getValue()
        {
            return this.m_yValue;
        }
        /// <summary>
        /// Changes both the kept number and, when a y dimension value exists, that dimension value
        /// itself.
        /// </summary>
        public void _setYValue(double? value)
        {
            this.m_yValue = value;
            if (this.m_yDimensionValue != null)
            {
                this.m_yDimensionValue._updatevalue(value);
            }
        }
        /// <summary>
        /// Unlike _setYValue, this changes only the dimension value and leaves the number returned
        /// by _value() and _getValue() as it was.
        /// </summary>
        public void _updateDimensionValue(double? value)
        {
            if (this.m_yDimensionValue != null)
            {
                this.m_yDimensionValue._updatevalue(value);
            }
        }
        protected override void _generateValues()
        {
            base._generateValues();
            // Only the first y value is kept, so for y values [a, b] only a is used. With none,
            // both fields become null.
            if (this._yValues().Count > 0)
            {
                this.m_yDimensionValue = ArrayExtension.get(this._yValues(), 0);
                this.m_yValue = this.m_yDimensionValue._value();
            }
            else
            {
                this.m_yDimensionValue = null;
                this.m_yValue = null;
            }
        }
        protected override void _generateItem()
        {
            base._generateItem();
            var yValueDefinition = this._group()._yValueDefinition();
            // Nothing is written to the item when the group has no y definition or the point has
            // no y value.
            if (yValueDefinition != null && this.m_yDimensionValue != null)
            {
                string field = null;
                // The field name is read from whichever of the two encoding definition types the y
                // definition is.
                if (yValueDefinition is IAggregateValueEncodingDefinition)
                {
                    field = (yValueDefinition as IAggregateValueEncodingDefinition)._getDataFieldDefinition()._dataField._name;
                }
                else if (yValueDefinition is IXyValueEncodingDefinition)
                {
                    field = (yValueDefinition as IXyValueEncodingDefinition)._getDataFieldDefinition()._dataField._name;
                }
                DictionaryExtension.set(this._item(), field, this.m_yDimensionValue.rawValue);
            }
        }
    }
}
