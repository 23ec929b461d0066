/*
 * Holds a color legend definition carrying a list of value encodings, a list of data fields and a
 * sort definition, with fixed settings handed to the base class. All three are set once by the
 * constructor through private setters and are read-only to callers.
 */
using GrapeCity.DataVisualization.Options;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ValuesNameLegendEncodingDefinition : _LegendEncodingDefinition, IValuesNameLegendEncodingDefinition
    {
        private List<IValueEncodingDefinition> _automaticName;
        private List<IDataFieldDefinition> _dataFieldDefinitionList;
        private ISortDefinition _sortDefinitionValue;
        /// <summary>
        /// The base always gets LegendType.Color, the literal "Default", an empty string and null;
        /// only the builder varies.
        /// </summary>
        public _ValuesNameLegendEncodingDefinition(IPlotDefinition plotDefinition, List<IValueEncodingDefinition> valueEncodingDefinitions, List<IDataFieldDefinition> dataFieldDefinitions, ISortDefinition sortDefinition, ILegendDataModelBuilder legendDataModelBuilder)
             : base(plotDefinition, LegendType.Color, "Default", "", legendDataModelBuilder, null)
        {
            // References are stored as given, without copying, so later changes to the caller's
            // lists show through these properties.
            _valueEncodingDefinitions = valueEncodingDefinitions;
            _dataFieldDefinitions = dataFieldDefinitions;
            _sortDefinition = sortDefinition;
        }

        public List<IValueEncodingDefinition> _valueEncodingDefinitions
        {
            get
            {
                return _automaticName;
            }
            private set
            {
                _automaticName = value;
            }
        }

        public List<IDataFieldDefinition> _dataFieldDefinitions
        {
            get
            {
                return _dataFieldDefinitionList;
            }

            private set
            {
                this._dataFieldDefinitionList = value;
            }
        }

        public ISortDefinition _sortDefinition
        {
            get
            {
                return _sortDefinitionValue;
            }

            private set
            {
                this._sortDefinitionValue = value;
            }
        }

        public override bool equalsWith(ILegendDefinition definition)
        {
            if (!base.equalsWith(definition))
            {
                return false;
            }
            // The stored encodings, fields and sort are not compared, so any two such definitions
            // passing the base check count as equal.
            return definition is IValuesNameLegendEncodingDefinition;
        }
    }
}
