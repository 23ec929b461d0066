/*
 * Turns a detail option whose field is a '>'-separated path into a hierarchical detail encoding
 * definition. Each segment is resolved against the plot's data schema, and segments that do not
 * resolve are dropped. The sort goes either to the detail or to the data fields, depending on
 * onlySortBeforeGrouping, and is keyed by the first resolved field's name in both cases.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Builder for build "_HierarchicalDetailEncodingDefinition".
    /// </summary>
    public class _HierarchicalDetailEncodingDefinitionBuilder : IDetailEncodingDefinitionBuilder
    {
        /// <summary>
        /// This is a shared instance; the builder has no fields, so one instance serves every call.
        /// </summary>
        public static readonly _HierarchicalDetailEncodingDefinitionBuilder _detailEncodingDefinitionBuilder = new _HierarchicalDetailEncodingDefinitionBuilder();

        /// implement "IDetailEncodingDefinitionBuilder._buildDetailEncodingDefinition".
        public IDetailEncodingDefinition _buildDetailEncodingDefinition(
            IPlotDefinition plotDefinition, 
            IDetailEncodingOption option)
        {
            List<IDataFieldDefinition> _dataFieldDefinitions = null;
            {
                // handle null.
                if (option.field == null)
                {
                    return null;
                }
                else
                {
                    _dataFieldDefinitions = new List<IDataFieldDefinition>();
                    // For example, 'Country>City' yields 'Country' then 'City', and the list keeps
                    // the path's order.
                    foreach (var fieldName in _EscapedCharacterStringUtility._split(option.field, ">"))
                    {
                        var dataSchema = plotDefinition._dataSchema;
                        // A null label is passed for every segment.
                        var _dataFieldDefinition = _DataFieldDefinitionBuilder._dataFieldDefinitionBuilder._buildDataFieldDefinition(fieldName, dataSchema, null);
                        if (_dataFieldDefinition == null)
                        {
                            continue;
                        }

                        _dataFieldDefinitions.push(_dataFieldDefinition);
                    }
                    // This is reached when no segment resolved, for example 'A>B' with neither
                    // name in the schema; the index 0 lookups below need at least one entry.
                    if (_dataFieldDefinitions.Count <= 0)
                    {
                        return null;
                    }
                }
            }

            ISortDefinition _sortDefinitionForDetail = null;
            ISortDefinition _sortDefinitionForDataFieldDefinition = null;
            
            // Only one of the two sort slots is filled, and the other stays null.
            if (option.onlySortBeforeGrouping)
            {
                _sortDefinitionForDataFieldDefinition = _SortDefinitionBuilder._sortDefinitionBuilder._buildSortDefinition(option.sort, plotDefinition._dataSchema, _dataFieldDefinitions[0]._dataField._name);
            }
            else
            {
                _sortDefinitionForDetail = _SortDefinitionBuilder._sortDefinitionBuilder._buildSortDefinition(option.sort, plotDefinition._dataSchema, _dataFieldDefinitions[0]._dataField._name);
            }

            return new _HierarchicalDetailEncodingDefinition(plotDefinition, _dataFieldDefinitions, option.group, _sortDefinitionForDetail, _sortDefinitionForDataFieldDefinition);
        }
    }
}
