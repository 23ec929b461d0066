/*
 * Builds color legend definitions for hierarchical plots from an encoding option, as a plugin
 * whose name, type and priority are set in the constructor. The field string is split on ">" into
 * levels. Each level is resolved against the plot's data schema and paired by position with a
 * comma-separated label, and levels that don't resolve are dropped. Non-hierarchical plots and
 * non-color legend types yield null. A missing field, or one where no level resolves, yields a
 * color definition with no parent fields. Each definition carries a fresh
 * _HierarchicalColorLegendBuilder.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _HierarchicalLegendEncodingDefinitionBuilder : _LegendEncodingDefinitionBuilder, IPlugin
    {
        /// <summary>
        /// Single shared instance exposed as the default plugin.
        /// </summary>
        public static readonly _HierarchicalLegendEncodingDefinitionBuilder _defaultPlugin = new _HierarchicalLegendEncodingDefinitionBuilder();

        public _HierarchicalLegendEncodingDefinitionBuilder()
        {
            this.name = "HierarchicalLegend";
            this.type = "LegendDefinitionBuilder";
            this.priority = 1;
        }

        public override ILegendDefinition _buildLegendDefinition(IPlotDefinition plotDefinition, IEncodingOption option, ILegendAdopter adopter, IEncodingsDefinitionContext context, IConfigPluginOption pluginOption)
        {
            if (plotDefinition is _HierarchicalPlotDefinition)
            {
                var pd = plotDefinition as _HierarchicalPlotDefinition;
                var encodingOption = option;
                var fieldString = encodingOption.field;
                var parentDataFields = new List<IDataFieldDefinition>();

                var type = _legendType(encodingOption);
                // Only color legends are handled, so a null or any other legend type makes this
                // builder decline.
                if (type == null || type.Value != LegendType.Color)
                {
                    return null;
                }

                if (encodingOption.field == null)
                {
                    return new _HierarchicalLegendEncodingDefinition(pd, LegendType.Color, null, new _HierarchicalColorLegendBuilder());
                }

                // For example, "Region>City" gives two levels, Region first and then City.
                var fields = _EscapedCharacterStringUtility._split(fieldString, ">");

                var labelString = encodingOption.label;
                var labels = labelString != null ? labelString.split(",") : new List<string>();

                for (int i = 0; i < fields.Count; i++)
                {
                    // Labels pair with fields by index: with the label "A" and three fields, only
                    // the first field gets a label and the other two get null.
                    var df = _DataFieldDefinitionBuilder._dataFieldDefinitionBuilder._buildDataFieldDefinition(fields.get(i), pd._dataSchema, i < labels.Count ? labels.get(i) : null);
                    if (df == null)
                    {
                        continue;
                    }

                    parentDataFields.push(df);
                }

                // If every field failed to resolve, this falls back to the same result as a
                // missing field.
                if (parentDataFields.Count <= 0)
                {
                    return new _HierarchicalLegendEncodingDefinition(pd, LegendType.Color, null, new _HierarchicalColorLegendBuilder());
                }

                return new _HierarchicalLegendEncodingDefinition(pd, type.Value, parentDataFields, new _HierarchicalColorLegendBuilder());
            }

            return null;
        }

        /// <summary>
        /// These members hide the base members with new, so the constructor can set them through
        /// private setters.
        /// </summary>
        public new string name
        {
            get;
            private set;
        }


        public new string type
        {
            get;
            private set;
        }

        public double priority
        {
            get;
            private set;
        }

        /// <summary>
        /// Both the plugin query and the legend-definition-builder query return this instance, and
        /// any other name returns null.
        /// </summary>
        public override IQueryInterface queryInterface(string name)
        {
            if (name == "IPlugin")
            {
                return this;
            }
            else if (name == "ILegendEncodingDefinitionBuilder")
            {
                return this;
            }
            return null;
        }
    }
}
