/*
 * Turns a fields value-encoding option into an aggregate value encoding definition. It returns
 * null when the option is missing, is of another type, names no field, or its first field cannot
 * be resolved against the plot's data schema. Only the first comma-separated field, the first
 * label and the first sort option are used. The aggregate comes from the option when it is set and
 * from the constructor's default otherwise, and that same aggregate goes to both the sort builder
 * and the resulting definition.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _AggregateValueEncodingDefinitionBuilder : IValueEncodingDefinitionBuilder
    {
        /// <summary>
        /// Fallback used only when the option carries no aggregate of its own; it may itself be
        /// null.
        /// </summary>
        private readonly Aggregate? _defaultAggregate;
        public _AggregateValueEncodingDefinitionBuilder(Aggregate? defaultAggregate)
        {
            _defaultAggregate = defaultAggregate;
        }
        public IValueEncodingDefinition _buildValueEncodingDefinition(IPlotDefinition plotDefinition, IValueEncodingOption option)
        {
            if (option == null)
            {
                return null;
            }

            if (option.type != nameof(IFieldsValueEncodingOption))
            {
                return null;
            }

            IFieldsValueEncodingOption fieldOption = (IFieldsValueEncodingOption)option;
            List<ISortEncodingOption> sortEncodingOptions = fieldOption.sort;
            List<string> _fields = _EscapedCharacterStringUtility._split(fieldOption.field, ",");
            List<string> fields;
            IDataFieldDefinition dataFieldDefinition;
            Aggregate? aggregate;
            ISortDefinition sortDefinition = null;

            if (fieldOption.label != null)
            {
                fields = fieldOption.label.split(",");
            }
            else
            {
                fields = new List<string>();
            }

            // An empty split result leaves no field to resolve, so no definition is built.
            if (_fields.Count <= 0)
            {
                return null;
            }

            dataFieldDefinition = _DataFieldDefinitionBuilder._dataFieldDefinitionBuilder._buildDataFieldDefinition(_fields[0], plotDefinition._dataSchema, fields.Count > 0 ? fields[0] : null);

            if (dataFieldDefinition == null)
            {
                return null;
            }

            aggregate = fieldOption.aggregate.HasValue ? fieldOption.aggregate : _defaultAggregate;

            if (sortEncodingOptions != null && sortEncodingOptions.Count > 0)
            {
                sortDefinition = _SortDefinitionBuilder._sortDefinitionBuilder._buildSortDefinition(sortEncodingOptions[0], plotDefinition._dataSchema, dataFieldDefinition._dataField._name, aggregate);
            }

            return new _AggregateValueEncodingDefinition(plotDefinition, dataFieldDefinition, sortDefinition, fieldOption.excludeNulls, aggregate);

        }
    }
}
