/*
 * Definition for a number field, built from an INumberDataField together with its format and
 * label.
 */
using GrapeCity.DataVisualization;
using System;

namespace GrapeCity.DataVisualization.Chart
{
    public class _NumberDataFieldDefinition : _DataFieldDefinition, INumberDataFieldDefinition, IDataFieldDefinition, IEquatable<IDataFieldDefinition>
    {
        public _NumberDataFieldDefinition(INumberDataField field, string format, string label) : base(field, format, label) { }

        /// <summary>
        /// The cast returns null if the stored field is not an INumberDataField.
        /// </summary>
        public INumberDataField numberDataField() { return _dataField as INumberDataField; }
    }
}
