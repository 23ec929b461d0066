/*
 * Builds a single-field detail encoding definition from an option, choosing the concrete class by
 * the option's group. It returns null when the field is missing or its first segment does not
 * resolve against the plot's data schema. Otherwise it pairs the resolved field with the first
 * label, the option's null-exclusion flag and a sort.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _SingleDataFieldDetailEncodingDefinitionBuilder : IDetailEncodingDefinitionBuilder
    {
        public static readonly _SingleDataFieldDetailEncodingDefinitionBuilder _detailEncodingDefinitionBuilder = new _SingleDataFieldDetailEncodingDefinitionBuilder();
        public IDetailEncodingDefinition _buildDetailEncodingDefinition(IPlotDefinition plotDefinition, IDetailEncodingOption option)
        {
            List<string> labels = default;
            ISortDefinition sortDefinition = default;
            List<string> fieldNames = default;
            string fieldName, label;
            IDataFieldDefinition dataFieldDefinition;
            Group group;

            if (option.@field == null)
            {
                return null;
            }

            // Labels are comma-separated, but only the first one is used below; with no labels,
            // the field definition's label stays unset.
            if (option.label != null)
            {
                labels = StringExtension.split(option.label, ",");
            }
            else
            {
                labels = new List<string>();
            }

            // Unlike the hierarchical builder, the sort is built from the whole raw field string,
            // e.g. "Year>Quarter" rather than "Year".
            sortDefinition = _SortDefinitionBuilder._sortDefinitionBuilder._buildSortDefinition(option.sort, plotDefinition._dataSchema, option.@field, null);

            fieldNames = _EscapedCharacterStringUtility._split(option.@field, ">");

            if (fieldNames.Count <= 0)
            {
                return null;
            }

            // Only the first '>' segment is used, so "Year>Quarter" encodes just "Year".
            fieldName = ArrayExtension.@get(fieldNames, 0);
            if (labels.Count > 0)
            {
                label = ArrayExtension.@get(labels, 0);
            }
            else
            {
                label = default;
            }
            dataFieldDefinition = _DataFieldDefinitionBuilder._dataFieldDefinitionBuilder._buildDataFieldDefinition(fieldName, plotDefinition._dataSchema, label);

            if (dataFieldDefinition is null)
            {
                return null;
            }

            group = option.group;

            // Cluster, stack and mirror groups get their own subclasses; any other group value
            // falls through to the plain single-field definition.
            switch (group)
            {
                case Group.Cluster:
                    return new _ClusterGroupDetailEncodingDefinition(plotDefinition, dataFieldDefinition, option.group, option.excludeNulls, sortDefinition);
                case Group.Stack:
                    return new _StackGroupDetailEncodingDefinition(plotDefinition, dataFieldDefinition, option.group, option.excludeNulls, sortDefinition);
                case Group.Mirror:
                    return new _MirrorGroupDetailEncodingDefinition(plotDefinition, dataFieldDefinition, option.group, option.excludeNulls, sortDefinition);
            }
            return new _SingleDataFieldDetailEncodingDefinition(plotDefinition, dataFieldDefinition, option.group, option.excludeNulls, sortDefinition);
        }
    }
}
