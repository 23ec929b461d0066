/*
 * Turns a detail option into a single-field detail encoding definition and picks the concrete
 * class from the option's group. It builds the sort from the whole field string, splits the field
 * on '>' and resolves only the first segment, pairing it with the first comma-separated label when
 * one is given. A null field, an empty split or an unresolved field yields null. Cluster, Stack
 * and Mirror map to their own subclasses, and any other group falls back to this base class.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Builder for build "_SingleDataFieldDetailEncodingDefinition".
    /// </summary>
    public class _SingleDataFieldDetailEncodingDefinitionBuilder : IDetailEncodingDefinitionBuilder
    {
        /// <summary>
        /// This is a shared instance; the builder has no fields, so one instance serves every call.
        /// </summary>
        public static readonly _SingleDataFieldDetailEncodingDefinitionBuilder _detailEncodingDefinitionBuilder = new _SingleDataFieldDetailEncodingDefinitionBuilder();

        /// implement "IDetailEncodingDefinitionBuilder._buildDetailEncodingDefinition".
        public IDetailEncodingDefinition _buildDetailEncodingDefinition(
            IPlotDefinition plotDefinition, 
            IDetailEncodingOption option)
        {
            ISortDefinition _sortDefinition = null;
            List<string> _fieldNames = null, _labels = null;
            IDataFieldDefinition _dataFieldDefinition = null;
            Group _group = Group.Cluster;
            
            {
                // handle null.
                if (option.field == null)
                {
                    return null;
                }
                else
                {
                    var _sortDefinitionEncoding = option.sort;
                    // The sort key is the raw option.field, so for 'A>B' the sort is built for
                    // 'A>B' rather than for 'A' as the hierarchical builder would do.
                    _sortDefinition = _SortDefinitionBuilder._sortDefinitionBuilder._buildSortDefinition(
                        _sortDefinitionEncoding,
                        plotDefinition._dataSchema,
                        option.field);

                    _fieldNames = _EscapedCharacterStringUtility._split(option.field, ">");
                }
            }

            {
                var labels = option.label;
                // A missing label gives an empty list, so the label branch below is skipped.
                // 'Sales,Cost' gives two labels, of which only 'Sales' is used.
                _labels = labels == null ? new List<string>() : labels.split(",");
            }

            if (_fieldNames.Count <= 0)
            {
                return null;
            }

            {
                var dataFieldDefinitionBuilder = _DataFieldDefinitionBuilder._dataFieldDefinitionBuilder;
                var dataSchema = plotDefinition._dataSchema;
                // Extra path segments are ignored, so 'Region>City' resolves only 'Region'.
                var fieldName = _fieldNames[0];

                if (_labels.Count > 0)
                {
                    var label = _labels[0];
                    _dataFieldDefinition = dataFieldDefinitionBuilder._buildDataFieldDefinition(fieldName, dataSchema, label);
                }
                else
                {
                    _dataFieldDefinition = dataFieldDefinitionBuilder._buildDataFieldDefinition(fieldName, dataSchema);
                }

                // An unresolved field name aborts the build, even though a sort was already built.
                if (_dataFieldDefinition == null)
                {
                    return null;
                }
            }

            // This overwrites the initial Cluster value, so the option's group alone decides which
            // class is created.
            _group = option.group;

            if (_group == Group.Cluster)
            {
                return new _ClusterGroupDetailEncodingDefinition(plotDefinition, _dataFieldDefinition, option.group, option.excludeNulls, _sortDefinition);
            }
            else if (_group == Group.Stack)
            {
                return new _StackGroupDetailEncodingDefinition(plotDefinition, _dataFieldDefinition, option.group, option.excludeNulls, _sortDefinition);
            }
            else if (_group == Group.Mirror)
            {
                return new _MirrorGroupDetailEncodingDefinition(plotDefinition, _dataFieldDefinition, option.group, option.excludeNulls, _sortDefinition);
            }
            else
            {
                return new _SingleDataFieldDetailEncodingDefinition(plotDefinition, _dataFieldDefinition, option.group, option.excludeNulls, _sortDefinition);
            }
        }
    }
}
