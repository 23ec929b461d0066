/*
 * Definition for a date field, built from an IDateDataField together with its format and label.
 */
using GrapeCity.DataVisualization;
using System;

namespace GrapeCity.DataVisualization.Chart
{
    public class _DateDataFieldDefinition : _DataFieldDefinition, IDateDataFieldDefinition, IDataFieldDefinition, IEquatable<IDataFieldDefinition>
    {
        public _DateDataFieldDefinition(IDateDataField field, string format, string label) : base(field, format, label) { }

        /// <summary>
        /// The cast returns null if the stored field is not an IDateDataField.
        /// </summary>
        public IDateDataField dateDataField() { return _dataField as IDateDataField; }
    }
}
